using System;

namespace DALLEVIK.SCL
{
    public unsafe partial class DALLEVIKAnalogVal
    {
        /// <summary>
        /// Wraps a native analog value. With copy false the buffer stays with its owner (a value
        /// handed to a database callback); with copy true this object keeps and frees its own copy.
        /// </summary>
        internal DALLEVIKAnalogVal(DALLEVIKAnalogValue* pValue, bool copy)
        {
            if (copy)
            {
                m_pValue = (DALLEVIKAnalogValue*)Module1.@new((uint)sizeof(DALLEVIKAnalogValue));
                *m_pValue = *pValue;
                m_allocated = true;
            }
            else
            {
                m_pValue = pValue;
            }
        }
    }
}
