namespace DALLEVIK.SCL.DNP
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Security;

    /// <summary>
    /// Counter quality labels bit 5 as Roll Over and bit 6 as Discontinuity; bits 0 to 4 read the
    /// same as in the base class.
    /// </summary>
    public sealed class DNPCntrQuality : DNP3Quality
    {
        internal unsafe DNPCntrQuality(TMWSIMPointStruct* p) : base(p) { }

        public override sealed string ToString()
        {
            string text = "";
            // For example, flags 0x21 give "Online, Roll Over", and 0x00 gives "Offline".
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
                text = text + ", Roll Over";
            }
            if ((b & 64) != 0)
            {
                text = text + ", Discontinuity";
            }
            return text;
        }


    }
}
