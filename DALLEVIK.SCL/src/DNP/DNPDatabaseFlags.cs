using System;

namespace DALLEVIK.SCL.DNP
{
    /// <summary>
    /// Quality bits of a DNP point; several names share a bit value because that bit means
    /// something different for each point type.
    /// </summary>
    public sealed class DNPDatabaseFlags  
    {
        public static byte OFF_LINE = 0x00;
        public static byte ON_LINE = 0x01;
        public static byte RESTART = 0x02;
        public static byte COMM_LOST = 0x04;
        public static byte REMOTE_FORCED = 0x08;
        public static byte LOCAL_FORCED = 0x10;
        public static byte CHATTER = 0x20;
        public static byte CNTR_ROLLOVER = 0x20;
        public static byte STAT_ROLLOVER = 0x20;
        public static byte OVER_RANGE = 0x20;

        /* Analog Input Flags */ 
        public static byte REFERENCE_CHK = 0x40;
        /* Counter, Frozen Counter, and Class 0 flags */
        public static byte DISCONTINUITY = 0x40;
        /* Flags for Binary Input, Class 0 packed Binary Input, Binary Output Status,
         * Class 0 packed Binary Output Status */
        public static byte BINARY_ON = 0x80;
        public static byte BINARY_OFF = 0x00;

        /* Flags for Double Bit Input, Class 0 packed Double Bit Input */
        /* DOUBLE_OFF, DOUBLE_ON, and DOUBLE_INDET cannot be present simultaneously */
        public static byte DOUBLE_INTER = 0x00;   // 0 0
        public static byte DOUBLE_OFF = 0x40;     // 0 1
        public static byte DOUBLE_ON = 0x80;      // 1 0
        public static byte DOUBLE_INDET = 0xC0;   // 1 1

        private byte m_value = 0;

        public DNPDatabaseFlags(byte f)
        {
            m_value = f;
        }

        public byte Value
        {
            get { return m_value; }
            set { m_value = value; }
        }

        public override string ToString()
        {
            byte f = m_value;
            String str = "";

            /****************************************************/
            /* First check all flags shared by multiple types   */
            /****************************************************/
            if ((f & ON_LINE) != 0)
                str += "Online";
            else
                str += "Offline";

            if ((f & RESTART) != 0)
                str += ", Restart";

            if ((f & COMM_LOST) != 0)
                str += ", Comm Lost";

            if ((f & REMOTE_FORCED) != 0)
                str += ", Forced Remote";

            if ((f & LOCAL_FORCED) != 0)
                str += ", Forced Local";

            // CHATTER, CNTR_ROLLOVER and OVER_RANGE share bit 0x20, so a value with that bit set
            // prints all three labels; for example 0x21 gives "Online, Chatter, Counter Rollover,
            // Over Range".
            if ((f & (CHATTER | CNTR_ROLLOVER | OVER_RANGE)) != 0)
                str += ", Chatter";

            if ((f & (CHATTER | CNTR_ROLLOVER | OVER_RANGE)) != 0)
                str += ", Counter Rollover";

            if ((f & (CHATTER | CNTR_ROLLOVER | OVER_RANGE)) != 0)
                str += ", Over Range";

            // DISCONTINUITY shares bit 0x40, so it prints as Reference Check.
            if ((f & REFERENCE_CHK) != 0)
                str += ", Reference Check";

            /* No need to check 'DISCONTINUITY', it is encoded in 'REFERENCE_CHK' */ 
            return str;
        }
    }
}
