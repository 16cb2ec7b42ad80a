/*
 * Parameter holders for DNP master commands: CROBInfo carries one control relay output operation
 * for a point, and AnalogInfo pairs a point number with a double value. Both hold only value
 * fields, so their Dispose methods release nothing.
 */
using System;

namespace DALLEVIK.SCL.DNP.Master
{
    public sealed class CROBInfo : IDisposable
    {
        /// <summary>
        /// Values 1 to 4 are small operation codes, while 16, 32, 64 and 128 each sit on their own
        /// higher bit, so the enum is not marked Flags and combined values need explicit casts.
        /// </summary>
        public enum CROB_CTRL
        {
            NUL = 0,
            PON = 1,
            POFF = 2,
            LON = 3,
            LOFF = 4,
            QUEUE = 16,
            CLEAR = 32,
            PAIRED_CLOSE = 64,
            PAIRED_TRIP = 128   
        };
    
        public UInt16 m_pointNumber;
        public CROB_CTRL  m_control;
        /// <summary>
        /// The number of times the operation is carried out; the four-argument constructor fixes it
        /// at 1.
        /// </summary>
        public Byte m_count;
        public UInt32 m_onTime;
        public UInt32 m_offTime;

        public CROBInfo(UInt16 pointNumber, CROB_CTRL control, Byte count, UInt32 onTime, UInt32 offTime)
        {
            this.m_pointNumber = pointNumber;
            this.m_control = control;
            this.m_count = count;
            this.m_onTime = onTime;
            this.m_offTime = offTime;
        }

        public CROBInfo(UInt16 pointNumber, CROB_CTRL control, UInt32 onTime, UInt32 offTime)
        {
            this.m_pointNumber = pointNumber;
            this.m_control = control;
            this.m_count = 1;
            this.m_onTime = onTime;
            this.m_offTime = offTime;
        }
    
        /// <summary>
        /// Empty, because no field needs releasing.
        /// </summary>
        protected void Dispose(Boolean disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    };

    /// <summary>
    /// Same disposal pattern as CROBInfo, with only a point number and a value.
    /// </summary>
    public sealed class AnalogInfo : IDisposable
    {
        public UInt16 m_pointNumber;
        public System.Double m_value;

        public AnalogInfo(UInt16 pointNumber, Double value)
        {
            this.m_pointNumber = pointNumber;
            this.m_value = value;
        }

        protected void Dispose(Boolean disposing)
        {
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    };
}
