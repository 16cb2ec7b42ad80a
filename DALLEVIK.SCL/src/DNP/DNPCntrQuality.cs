/*
 * Gives counter points their own quality text. It matches the generic DNP3 wording except that the
 * chatter test is replaced by rollover and discontinuity checks, and ToString is sealed so no
 * subclass can change it.
 */
namespace DALLEVIK.SCL.DNP
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Security;

    public sealed class DNPCntrQuality : DNP3Quality
    {
        internal unsafe DNPCntrQuality(TMWSIMPointStruct* p) : base(p) { }

        public override sealed string ToString()
        {
            string text = "";
            byte b = Flags;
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
            // These counter-specific bits come from the same flags byte as the common bits above.
            // For example, ON_LINE with CNTR_ROLLOVER reads "Online, Roll Over", and adding
            // DISCONTINUITY gives "Online, Roll Over, Discontinuity".
            if ((b & DNPDatabaseFlags.CNTR_ROLLOVER) != 0)
            {
                text = text + ", Roll Over";
            }
            if ((b & DNPDatabaseFlags.DISCONTINUITY) != 0)
            {
                text = text + ", Discontinuity";
            }
            return text;
        }


    }
}
