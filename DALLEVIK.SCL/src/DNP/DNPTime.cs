/*
 * Holds a DNP time as milliseconds since 1970, split into a 32-bit high part and a 16-bit low part
 * in a natively allocated record. On demand it converts that value into the date-time the base
 * DALLEVIKTime keeps at m_pTime. ConvertMsToDateTime converts only once and then sets m_converted,
 * so parts changed afterwards never reach the date-time. AddOffset works on the date-time, so an
 * offset added before conversion is overwritten by it. Disposal deletes the record and then lets
 * the base release its own state.
 */
namespace DALLEVIK.SCL.DNP
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;
    using System.Security;
    using TMWTYPES_DATETIME = DALLEVIK.SCL.DALLEVIKDateTime;

    public sealed class DNPTime : DALLEVIKTime
    {

        public DNPTime(uint mostSignificant, ushort leastSignificant)
        {
            // constructed stays false if the allocation or the writes throw. The finally block
            // then disposes the base before the exception leaves the constructor.
            bool constructed = false;
            try
            {
                unsafe
                {
                    this.m_pMSSince70Time = (DALLEVIKTypesMsSince70*)(Module1.@new(((uint)8)));
                    this.m_pMSSince70Time->MostSignificant = mostSignificant;
                    this.m_pMSSince70Time->LeastSignificant = leastSignificant;
                }
                this.m_converted = false;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        public unsafe void AddOffset(ushort offset)
        {
            Module1.tmwdtime_addOffset((TMWTYPES_DATETIME*)m_pTime, offset);
        }

        public unsafe void ConvertMsToDateTime()
        {
            // Later calls do nothing, even after MostSignificant or LeastSignificant have changed.
            if (!m_converted)
            {
                Module1.dnpdtime_msSince70ToDateTime(m_pTime, m_pMSSince70Time);
                m_converted = true;
            }
        }

        /// <summary>
        /// These setters change only the millisecond parts; the converted date-time is not
        /// recomputed.
        /// </summary>
        public unsafe uint MostSignificant
        {
            get
            {
                return this.m_pMSSince70Time->MostSignificant;
            }
            set
            {
                this.m_pMSSince70Time->MostSignificant = value;
            }
        }

        public unsafe ushort LeastSignificant
        {
            get
            {
                return this.m_pMSSince70Time->LeastSignificant;
            }
            set
            {
                this.m_pMSSince70Time->LeastSignificant = value;
            }
        }

        private unsafe void FreeMsSince70Time()
        {
            Module1.delete(this.m_pMSSince70Time);
            this.m_pMSSince70Time = null;

        }

        private bool m_converted;

        private unsafe DALLEVIKTypesMsSince70* m_pMSSince70Time;

        [HandleProcessCorruptedStateExceptions]
        protected sealed override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both paths delete the record first and call the base in finally, so the base is
            // released even if the delete throws.
            if (disposing)
            {
                try
                {
                    this.FreeMsSince70Time();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    this.FreeMsSince70Time();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }


    }
}
