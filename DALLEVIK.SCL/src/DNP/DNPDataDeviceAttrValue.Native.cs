using System;

namespace DALLEVIK.SCL.DNP
{
    public sealed partial class DNPDataDeviceAttrValue
    {
        /// <summary>
        /// Copies a native attribute record handed to a database callback; the string it points to
        /// stays with the native side.
        /// </summary>
        internal unsafe DNPDataDeviceAttrValue(DNPDATA_ATTRIBUTE_VALUE* pData)
        {
            m_pAttrValue = (DNPDATA_ATTRIBUTE_VALUE*)Module1.@new((uint)sizeof(DNPDATA_ATTRIBUTE_VALUE));
            *m_pAttrValue = *pData;
        }
    }
}
