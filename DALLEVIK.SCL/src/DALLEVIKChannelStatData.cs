using System;

namespace DALLEVIK.SCL
{
    /// <summary>
    /// Wrapper for channel statistics callback data, which is used by diagnose tool.
    /// </summary>
    public class DALLEVIKChannelStatData : IDisposable
    {
        /// <summary>
        /// The error code, which causes the call of the statistic callback function.
        /// </summary>
        public enum ERROR_CODE:int
        {
            /// <summary>
            /// Transmission error
            /// </summary>
            PHYS_TRANSMIT = 0,
            /// <summary>
            /// Character timeout
            /// </summary>
            PHYS_CHAR_TIMEOUT,
            /// <summary>
            /// Remote closed communication path
            /// </summary>
            PHYS_REMOTE_CLOSE,
            /// <summary>
            /// Invalid frame length
            /// </summary>
            LINK_FRAME_LENGTH,
            /// <summary>
            /// Unknown address in frame
            /// </summary>
            LINK_ADDRESS_UNKNOWN,
            /// <summary>
            /// Unsupported function code in frame
            /// </summary>
            LINK_ILLEGAL_FUNCTION,
            /// <summary>
            /// Checksum error in frame
            /// </summary>
            LINK_INVALID_CHECKSUM,
            /// <summary>
            /// RESET
            /// </summary>
            LINK_NOT_RESE,
            /// <summary>
            /// FCB
            /// </summary>
            LINK_FCB,
            /// <summary>
            /// Invalid start character
            /// </summary>
            LINK_INVALID_START_CHAR,
            /// <summary>
            /// No confirm or response frame received when expected
            /// </summary>
            LINK_FRAME_TIMEOUT,
            /// <summary>
            /// no confirmation received when waiting for confirm before sending more data
            /// </summary>
            LINK_CNFM_TIMEOUT,
            /// <summary>
            /// No response frame received when link status request pending
            /// </summary>
            LINK_STATUS_TIMEOUT,
            /// <summary>
            /// Received response with incorrect session number
            /// </summary>
            LINK_WRONG_SESN,
            /// <summary>
            /// Received unexpected confirm or response frame
            /// </summary>
            LINK_WRONG_REPLY,
            /// <summary>
            /// Invalid second start character
            /// </summary>
            LINK_INVALID_2ND_CHAR,
            /// <summary>
            /// Invalid end character
            /// </summary>
            LINK_INVALID_END_CHAR,
            /// <summary>
            /// Length does not equal 2nd length
            /// </summary>
            LINK_MISMATCHING_LENGTH,
            /// <summary>
            /// Invalid link direction bit received
            /// </summary>
            LINK_INV_DIR,
            /// <summary>
            /// Data sent but not confirm frame received
            /// </summary>
            LINK_NO_CNFM_RECEIVED,
            /// <summary>
            /// Data sent but no ACK received
            /// </summary>
            LINK_NO_ACK_RECEIVED,
            /// <summary>
            /// unknown sequence number received
            /// </summary>
            LINK_SEQUENCE_UNKNOWN,
            /// <summary>
            /// invalid sequence number
            /// </summary>
            TPRT_SEQUENCE_ERROR = 23,
            /// <summary>
            /// uknown error code
            /// </summary>
            UNKNOWN = 65535
        }

        /// <summary>
        /// The statistic index, which identifies the statistics record that is being updated.
        /// </summary>
        public enum STAT_TYPE:int
        {
            /// <summary>
            /// Errors
            /// </summary>
            ERROR = 0,
            /// <summary>
            /// Bytes of data sent
            /// </summary>
            BYTES_SENT = 3,
            /// <summary>
            /// Bytes of data received
            /// </summary>
            BYTES_RCVD = 4,
            /// <summary>
            /// Link layer or physical layer frames sent
            /// </summary>
            FRAME_SENT = 5,
            /// <summary>
            /// Link layer or physical layer frames received
            /// </summary>
            FRAME_RCVD = 6,
            /// <summary>
            /// Transport layer fragments sent
            /// </summary>
            FRAGMENT_SENT = 7,
            /// <summary>
            /// Transport layer fragments received
            /// </summary>
            FRAGMENT_RCVD = 8,
            /// <summary>
            /// Duration of Link layer request in milliseconds
            /// </summary>
            T1_ELAPSED = 9,
            /// <summary>
            /// Active channel, bytes sent/received.
            /// </summary>
            ACTIVE=10,
            /// <summary>
            /// STAT_CB_ERROR. Else uknown type
            /// </summary>
            UNKNOWN = 65535
        }

        /// <summary>
        /// Both enums start at UNKNOWN (65535) until a callback sets them, so a default instance
        /// never looks like ERROR (0) or PHYS_TRANSMIT (0).
        /// </summary>
        private STAT_TYPE m_statType;
        private ERROR_CODE m_errorCode;
        private UInt32 m_quantity;

        /// <summary>
        /// Constructor.
        /// </summary>
        public DALLEVIKChannelStatData()
        {
            this.m_statType = STAT_TYPE.UNKNOWN;
            this.m_errorCode  = ERROR_CODE.UNKNOWN;
            this.m_quantity   = 0;
        }

        /// <summary>
        /// Property: STAT_TYPE.
        /// </summary>
        public STAT_TYPE StatType
        {
            get
            {
                return m_statType;
            }
            set
            {
                m_statType = value;
            }
        }

        /// <summary>
        /// Property: ERROR_CODE.
        /// </summary>
        public ERROR_CODE ErrorCode
        {
            get
            {
                return m_errorCode;
            }
            set
            {
                m_errorCode = value;
            }
        }

        /// <summary>
        /// Property: quantity.
        /// </summary>
        public UInt32 Quantity
        {
            get
            {
                return m_quantity;
            }
            set
            {
                m_quantity = value;
            }
        }

        /// <summary>
        /// To protect derived classes from backwards incompatible changes across releases, 
        /// methods were introduced at version 2.0 that ensure v2.0 and later classes will 
        /// be compatible with later releases.
        /// </summary>
        /// <param name="disposing">disposing flag</param>
        [System.Diagnostics.DebuggerStepThrough()]
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// Free DALLEVIK SCL lib resource
        /// </summary>
        [System.Diagnostics.DebuggerStepThrough()]
        public void Dispose()
        {
           // Dispose(bool) frees nothing, but derived classes override it to release their own
           // resources while this entry point stays fixed.
           Dispose(true);

           // Prevent finalization of this object since the necessary cleanup has already been performed.
           // Having multiple calls to GC.SuppressFinalize(object) has no effect on the object's ability to be moved 
           // to the finalization queue.
           GC.SuppressFinalize(this);
        }
   }
}
