/*
 * Builds a readable quality label for an analog point from the flag byte that the base class reads
 * through a native simulated-point struct. The online test always writes either Online or Offline
 * first. Each further set flag then appends a comma-separated name in a fixed order.
 */
namespace DALLEVIK.SCL.DNP
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Security;

    /// <summary>
    /// Analog quality labels bit 5 as Over Range and bit 6 as Reference Check; bit 7 is never
    /// shown.
    /// </summary>
    public sealed class DNPAnlgQuality : DNP3Quality
    {
        /// <summary>
        /// The pointer is only passed on to the base; this class keeps no state of its own.
        /// </summary>
        internal unsafe DNPAnlgQuality(TMWSIMPointStruct* p) : base(p) { }

        public override sealed string ToString()
        {
            string text = "";
            // For example, flags 0x23 give "Online, Restart, Over Range".
            byte b = Flags;
            // Flags is read once into b, so every test below checks the same byte.
            if ((b & DNPDatabaseFlags.ON_LINE) != 0)
            {
                text = text + "Online";
            }
            else
            {
                text = text + "Offline";
            }
            if ((b & DNPDatabaseFlags.RESTART) != 0)
            {
                text = text + ", Restart";
            }
            if ((b & DNPDatabaseFlags.COMM_LOST) != 0)
            {
                text = text + ", Comm Lost";
            }
            if ((b & DNPDatabaseFlags.REMOTE_FORCED) != 0)
            {
                text = text + ", Remote";
            }
            if ((b & DNPDatabaseFlags.LOCAL_FORCED) != 0)
            {
                text = text + ", Local";
            }
            if ((b & DNPDatabaseFlags.OVER_RANGE) != 0)
            {
                text = text + ", Over Range";
            }
            if ((b & DNPDatabaseFlags.REFERENCE_CHK) != 0)
            {
                text = text + ", Reference Check";
            }
            // The result is never empty, because the online test always adds one word.
            return text;
        }

    }
}
