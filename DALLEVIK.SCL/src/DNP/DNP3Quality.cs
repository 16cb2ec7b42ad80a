/*
 * Turns the quality flags byte of a simulated DNP3 point into a readable, comma-separated status
 * string. The constructor passes the native point pointer to the base quality class, which
 * supplies Flags. ToString then tests each flag bit in a fixed order.
 */
namespace DALLEVIK.SCL.DNP
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Security;

    public class DNP3Quality : DALLEVIK.SCL.DALLEVIKQuality
    {
        internal unsafe DNP3Quality(TMWSIMPointStruct* p) : base(p) { }

        public override string ToString()
        {
            string text = "";
            byte b = Flags;
            // Online or Offline always starts the text, so each later flag is appended with a
            // leading comma. For example, a byte with ON_LINE and CHATTER set reads "Online,
            // Chatter", and a zero byte reads "Offline".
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
            if ((b & DNPDatabaseFlags.CHATTER) != 0)
            {
                text = text + ", Chatter";
            }
            return text;
        }


    }
}
