using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace DALLEVIK.SCL
{
	/// <summary>
	/// Class containing all of the statistic data associated with a particular station
	///  on the master only.
	/// </summary>
	public class DALLEVIKSessionStatData
    : IDisposable
    {
        /// <summary>
        /// The type of statistic this class holds
        /// </summary>
        public enum STAT_TYPE : int
        {
            /// <summary>
            /// Indicates that the object was asdu sent
            /// </summary>
            ASDU_SENT = 3,
            /// <summary>
            /// Indicates that the object was asdu received
            /// </summary>
            ASDU_RCVD = 4,
            /// <summary>
            /// Indicates that the object was a timeout
            /// </summary>
            TIMEOUT = 9,
            /// <summary>
            /// Indicates that the object was a request failed
            /// </summary>
            REQUEST_FAILED = 10,
            /// <summary>
            /// Indicates that the object was an eventoverflow
            /// </summary>
            EVENTOVERFLOW = 5,
            /// <summary>
            /// Indicates that the object was an eventsent
            /// </summary>
            EVENTSENT = 6,
            /// <summary>
            /// Indicates that the object was an event confirm
            /// </summary>
            EVENTCONFIRM = 7,
            /// <summary>
            /// Indicates that the object was an unsol timer
            /// </summary>
            UNSOLTIMER_START = 8,
            /// <summary>
            /// Indicates that the object was an exception response
            /// </summary>
            EXCEPTION_RESP = 12,
            /// <summary>
            /// Indicates that the object was a dnp3 no response field
            /// </summary>
            NO_RESPONSE = 13,
            /// <summary>
            /// Indicates that the object was an authentication message sent
            /// </summary>
            AUTH_SENT = 14,
            /// <summary>
            /// Indicates that the object was an authentication message received
            /// </summary>
            AUTH_RCVD = 15,
            /// <summary>
            /// Indicates that the object was an authentication response timeout
            /// </summary>
            AUTH_RESPTIMEOUT = 16,
            /// <summary>
            /// Indicates that the object was an authentication key change
            /// </summary>
            AUTH_KEYCHANGE = 17,
            /// <summary>
            /// This statistic can not be mapped to any of the preset conditions above.
            /// </summary>
            UNKNOWN = 65535,
        }

        /// <summary>
        /// Point index and delay are unsigned, so negative values cannot be represented and a
        /// caller converting from a signed source must guard against wraparound.
        /// </summary>
        uint m_pointIndex;
        STAT_TYPE m_statType;
        /// <summary>
        /// Type id, variation and event class each fit in one byte; values from wider sources must
        /// be range checked before assignment or they will be truncated.
        /// </summary>
        byte m_typeId;
        byte m_variation;
        byte m_eventClass;
        uint m_delay;

        /// <summary>
        /// Constructor for this class, this class has nothing special to do.
        /// </summary>
        public DALLEVIKSessionStatData()
        {
            m_pointIndex = 0;
            // A new instance reports UNKNOWN (65535) until a caller assigns a real statistic type,
            // so consumers can tell an unset record from one of the mapped kinds.
            m_statType = STAT_TYPE.UNKNOWN;
            m_typeId = 0;
            m_variation = 0;
            m_eventClass = 0;
            m_delay = 0;
        }

        /// <summary>
        /// Property access to the STAT_TYPE enumeration.
        /// </summary>
        public STAT_TYPE StatType
        {
            get
            {
                // Enum values are not contiguous: 3 through 10, then 12 through 17, so code
                // indexing arrays by StatType must allow for the gaps.
                return m_statType;
            }
            set
            {
                m_statType = value;
            }
        }

        /// <summary>
        /// Property access for the TypeId for this class.
        /// </summary>
        public byte TypeId
        {
            get
            {
                return m_typeId;
            }
            set
            {
                m_typeId = value;
            }
        }

        /// <summary>
        /// Property access for the variation for this class.
        /// </summary>
        public byte Variation
        {
            get
            {
                return m_variation;
            }
            set
            {
                m_variation = value;
            }
        }

        /// <summary>
        /// Property access to the PointIndex for this class.
        /// </summary>
        public uint PointIndex
        {
            get
            {
                return m_pointIndex;
            }
            set
            {
                m_pointIndex = value;
            }
        }

        /// <summary>
        /// Property access to the delay for this class.
        /// </summary>
        public uint Delay
        {
            get
            {
                return m_delay;
            }
            set
            {
                m_delay = value;
            }
        }

        /// <summary>
        /// Property access for the time event class of this class.
        /// </summary>
        public DALLEVIK_CLASS_MASK EventClass
        {
            get
            {
                // The stored byte is widened back to the mask type unchanged, so a value set as
                // 0x05 reads back as the same two flags, 0x01 and 0x04.
                return (DALLEVIK_CLASS_MASK)m_eventClass;
            }
            set
            {
                // Only the low 8 bits of the mask value are stored, so any class mask flag above
                // 0xFF is silently dropped by this cast and will not come back from the getter.
                m_eventClass = (byte)value;
            }
        }

        #region IDisposable Members

        /// <summary>
        /// inheriting from IDisposable (using block)
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)]  Boolean disposing)
        {
            // The class holds no unmanaged or disposable resources, so neither branch releases
            // anything; this override exists only as the hook a derived class can extend.
            if (!disposing)
            {
                
            }
        }

        /// <summary>
        /// Inheriting from IDisposable
        /// </summary>
        public void Dispose()
        {
            // Derived classes that override Dispose(bool) receive true here, meaning managed
            // members may still be touched.
            Dispose(true);
            // Suppressing finalization is harmless even though this class declares no finalizer,
            // and it keeps a derived finalizer from running after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        #endregion IDisposable Members

    }
}
