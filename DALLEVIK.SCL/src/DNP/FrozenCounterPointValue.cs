/*
 * Exposes a frozen counter's 32-bit value and reads it back from the owning simulated point on
 * each get. Each set writes it to the owner through the base class helpers, and ToString refreshes
 * the value first and prints the plain number.
 */
namespace DALLEVIK.SCL.DNP
{
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Security;

    public sealed class FrozenCounterPointValue : DALLEVIK.SCL.DALLEVIKPointValue
    {
        internal FrozenCounterPointValue(DALLEVIK.SCL.DALLEVIKSimPoint owner) : base(owner) { }

        public uint Value
        {
            get
            {
                GetOwnerValue();
                return m_value;
            }
            set
            {
                m_value = value;
                SetOwnerValue();
            }
        }

        public override sealed string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }



        internal uint m_value;
    }
}
