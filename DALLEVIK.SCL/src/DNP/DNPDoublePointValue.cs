/*
 * Exposes a double-bit point's state byte and keeps it in step with the owning simulated point
 * through the base class. Each get pulls the value with GetOwnerValue, and each set pushes it with
 * SetOwnerValue. ToString refreshes the value first, then maps the four known states to words and
 * falls back to the number.
 */
namespace DALLEVIK.SCL.DNP
{
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Security;

    public sealed class DNPDoublePointValue : DALLEVIK.SCL.DALLEVIKPointValue
    {
        internal DNPDoublePointValue(DALLEVIK.SCL.DALLEVIKSimPoint owner) : base(owner) { }

        public byte Value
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

            string text = m_value.ToString();
            switch (m_value)
            {
                case (int)DNP_DOUBLEPOINT_STATE.dnp_DoublePoint_Intermediate:
                    return "intermediate";
                case (int)DNP_DOUBLEPOINT_STATE.dnp_DoublePoint_Off:
                    return "off";
                case (int)DNP_DOUBLEPOINT_STATE.dnp_DoublePoint_On:
                    return "on";
                // Undefined prints as "indeterminate". Any byte outside the four states, for
                // example 7, prints as its number, "7".
                case (int)DNP_DOUBLEPOINT_STATE.dnp_DoublePoint_Undefined:
                    return "indeterminate";
            }
            return text;
        }


        internal byte m_value;
    }
}
