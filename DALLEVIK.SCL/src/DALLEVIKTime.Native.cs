using System;

namespace DALLEVIK.SCL
{
    public partial class DALLEVIKTime
    {
        /// <summary>
        /// A copy of a native time stamp (the caller's buffer is not kept).
        /// </summary>
        unsafe internal DALLEVIKTime(DALLEVIKDateTime* pTime)
        {
            m_timeFormat = TIME_FORMAT.TMWDEFS_TIME_FORMAT_NONE;
            m_pTime = (DALLEVIKDateTime*)Module1.@new(24u);
            *m_pTime = *pTime;
        }

        /// <summary>
        /// The time as the protocol log writes it, e.g. "2024-03-05 14:07:09.250".
        /// </summary>
        public string ToLogString()
        {
            return string.Format("{0:D4}-{1:D2}-{2:D2} {3:D2}:{4:D2}:{5:D2}.{6:D3}", Year, Month, Day, Hour, Minute, Second, Millisecond);
        }
    }
}
