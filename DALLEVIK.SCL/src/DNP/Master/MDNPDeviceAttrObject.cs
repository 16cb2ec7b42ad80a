/*
 * Plain public-field holder for one device attribute seen by a master, pairing its variation and
 * property bytes with a disposable value wrapper.
 */
namespace DALLEVIK.SCL.DNP.Master
{
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Security;

    public sealed class MDNPDeviceAttrObject
    {
        public ushort m_attrVariationQuantity;
        public byte[] m_attrVariations;
        public byte[] m_attrProperties;

        public DNPDataDeviceAttrValue m_attrValue;
    }
}
