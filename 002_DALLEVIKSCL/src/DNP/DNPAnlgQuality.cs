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
            string text = "";
            // For example, flags 0x23 give "Online, Restart, Over Range".
            byte b = Flags;
            if ((b & 1) != 0)
            {
                text = text + "Online";
            }
            else
            {
                text = text + "Offline";
            }
            if ((b & 2) != 0)
            {
                text = text + ", Restart";
            }
            if ((b & 4) != 0)
            {
                text = text + ", Comm Lost";
            }
            if ((b & 8) != 0)
            {
                text = text + ", Remote";
            }
            if ((b & 16) != 0)
            {
                text = text + ", Local";
            }
            if ((b & 32) != 0)
            {
                text = text + ", Over Range";
            }
            if ((b & 64) != 0)
            {
                text = text + ", Reference Check";
            }
            return text;
        }

    }
}
