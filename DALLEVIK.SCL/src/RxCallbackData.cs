using System;
using System.Runtime.InteropServices;

namespace DALLEVIK.SCL
{
    /// <summary>
    /// C# wrapper for C Rx_Callback_Data structure.
    /// </summary>
    public sealed class RxCallbackData
    {
      /// <summary>
      /// First byte receive time
      /// </summary>
      public uint m_firstByteTime;

      /// <summary>
      /// Valid bytes in m_RxBuf; SetRxBuf keeps it no larger than m_maxBytes, but the public setter
      /// does not.
      /// </summary>
      private UInt16 m_numBytes;

      private UInt16 m_maxBytes;

      private Byte[] m_RxBuf;

        /// <summary>
        /// Constructor
        /// </summary>
        public RxCallbackData(UInt16 maxBytes,uint firstByteTime)
        {
            m_numBytes  = 0;
            m_maxBytes  = maxBytes;
            // The array holds two bytes more than maxBytes, e.g. 257 for maxBytes 255; copies
            // never use those two extra bytes.
            m_RxBuf     = new Byte[maxBytes + 2];
            m_firstByteTime = firstByteTime;
        }

        /// <summary>
        /// Property: Number of bytes
        /// </summary>
        public UInt16 NumBytes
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
        public UInt16 MaxBytes
        {
            get
            {
                return m_maxBytes;
            }
        }

        /// <summary>
        /// IEC frame copy to internal buffer
        /// </summary>
        /// <param name="rxBuf">IEC frame</param>
        /// <param name="length">IEC frame length</param>
        unsafe public void SetRxBuf(Byte* rxBuf, UInt16 length)
        {
            // Longer frames are cut to m_maxBytes and the rest is dropped with no error, so
            // NumBytes shows the bytes kept, not the frame length.
            UInt16 uiMax = m_maxBytes;

            if (length > uiMax)
            {
                length = uiMax;
            }

            m_numBytes = length;

            // rxBuf must point to at least length readable bytes; the copy is not bounds-checked
            // on the native side.
            Marshal.Copy((IntPtr)rxBuf, m_RxBuf, 0, length);
        }

        /// <summary>
        /// Copy IEC frame to the given IEC frame buffer
        /// </summary>
        /// <param name="rxBuf">IEC frame buffer</param>
        /// <returns>Number of bytes</returns>
        unsafe public UInt16 GetRxBuf(Byte* rxBuf)
        {
            IntPtr dst = (IntPtr)rxBuf;

            // The caller's buffer must hold at least NumBytes bytes. If NumBytes was set above the
            // array length, Marshal.Copy throws.
            Marshal.Copy(m_RxBuf, 0, dst, m_numBytes);

            return m_numBytes;
        }

        /// <summary>
        /// Get internal frame buffer.
        /// </summary>
        /// <returns>IEC frame buffer</returns>
        public Byte[] GetRxArray()
        {
            // Returns the internal array itself, so callers see and can change the stored frame;
            // its length is MaxBytes + 2, not NumBytes.
            return m_RxBuf;
        }
    }
}
