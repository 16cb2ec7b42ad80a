using System;
using System.Runtime.InteropServices;

namespace DALLEVIK.SCL
{
    /// <summary>
    /// C# wrapper for C Tx_Callback_Data structure.
    /// </summary>
    public class TxCallbackData
    {
      /// <summary>
      /// Valid bytes in m_TxBuf; setTxBuf keeps it within m_maxBytes, but the public numBytes
      /// setter does not.
      /// </summary>
      private UInt16 m_numBytes;

      private UInt16 m_maxBytes;

      private Byte[] m_TxBuf;

        /// <summary>
        /// Constructor.
        /// </summary>
        public TxCallbackData(UInt16 maxBytes)
        {
            m_numBytes  = 0;
            
            m_maxBytes  = maxBytes;
            
            // Two bytes beyond maxBytes are allocated; for maxBytes 255 the array has 257 entries.
            m_TxBuf     = new Byte[maxBytes + 2];
        }

        /// <summary>
        /// Property: Number of bytes
        /// </summary>
        public UInt16 numBytes
        {
            get
            {
                return m_numBytes;
            }
            set
            {
                m_numBytes = value;
            }
        }

        /// <summary>
        /// Property: Max. Number of bytes
        /// </summary>
        public UInt16 maxBytes
        {
            get
            {
                return m_maxBytes;
            }
        }

        /// <summary>
        ///  IEC frame copy to internal buffer
        /// </summary>
        /// <param name="txBuf">IEC frame</param>
        /// <param name="length">IEC frame length</param>
        unsafe public void setTxBuf(Byte *txBuf,UInt16 length)
        {
            // Frames longer than m_maxBytes are cut with no error, so numBytes reports the bytes
            // kept.
            UInt16 uiMax = m_maxBytes;
            
            if (length > uiMax) 
            {
                length = uiMax;
            }

            m_numBytes = length;
            
            // txBuf must point to at least length readable native bytes.
            Marshal.Copy((IntPtr)txBuf,m_TxBuf,0,length);
        }

        /// <summary>
        /// Copy IEC frame from internal buffer to the given IEC frame buffer
        /// </summary>
        /// <param name="txBuf">IEC frame buffer</param>
        /// <returns>Number of bytes</returns>
        unsafe public UInt16 getTxBuf(Byte *txBuf)
        {
            IntPtr src = (IntPtr)txBuf;

            // This copies managed data out to the native pointer, which must have room for
            // numBytes bytes.
            Marshal.Copy(m_TxBuf, 0, src, m_numBytes);

            return m_numBytes;
        }

        /// <summary>
        /// Get internal frame buffer.
        /// </summary>
        /// <returns>IEC frame buffer</returns>
        public Byte[] getTxArray()
        {
            // Returns the live internal array, so writes through it change the frame getTxBuf
            // sends.
            return m_TxBuf;
        }
    }
}
