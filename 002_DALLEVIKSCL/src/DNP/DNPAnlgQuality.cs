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
        internal unsafe DNPAnlgQuality(TMWSIMPointStruct* p) : base(p) { }

        public override sealed string ToString()
        {
            string text1 = "";
            // For example, flags 0x23 give "Online, Restart, Over Range".
            byte b = Flags;
            if ((b & 1) != 0)
            {
                text1 = text1 + "Online";
            }
            else
            {
                text1 = text1 + "Offline";
            }
            if ((b & 2) != 0)
            {
                text1 = text1 + ", Restart";
            }
            if ((b & 4) != 0)
            {
                text1 = text1 + ", Comm Lost";
            }
            if ((b & 8) != 0)
            {
                text1 = text1 + ", Remote";
            }
            if ((b & 16) != 0)
            {
                text1 = text1 + ", Local";
            }
            if ((b & 32) != 0)
            {
                text1 = text1 + ", Over Range";
            }
            if ((b & 64) != 0)
            {
                text1 = text1 + ", Reference Check";
            }
            return text1;
        }

    }
}
