/*
 * Fills a native date-time from the machine clock, local or UTC, moved by the offset in minutes.
 * The first call creates the session's native time object, and later calls update that same
 * object.
 */
using System;

namespace DALLEVIK.SCL
{
    public abstract partial class DALLEVIKSession
    {
        /// <summary>
        /// Runs this session's clock MinutesOffset minutes away from the machine's (local or UTC).
        /// </summary>
        private unsafe void SetDateTimeOffset()
        {
            DateTime time = (m_useUTC ? DateTime.UtcNow : DateTime.Now).AddMinutes(m_minutesOffset);
            DALLEVIKDateTime dateTime = new DALLEVIKDateTime();
            // Seconds and milliseconds share one field. For example, 14:07:09.250 gives 9*1000+250
            // = 9250, and the largest possible value is 59999.
            dateTime.mSecsAndSecs = (ushort)(time.Second * 1000 + time.Millisecond);
            dateTime.minutes = (byte)time.Minute;
            dateTime.hour = (byte)time.Hour;
            // .NET numbers Sunday as 0; this maps the days to Monday 1 through Sunday 7.
            dateTime.dayOfWeek = (byte)(time.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)time.DayOfWeek);
            dateTime.dayOfMonth = (byte)time.Day;
            dateTime.month = (byte)time.Month;
            dateTime.year = (ushort)time.Year;
            dateTime.genuineTime = 1;
            if (m_dateTimeObject != null)
                Module1.WinIoTarg_SetSessionDateTime(m_dateTimeObject, &dateTime);
            else
                m_dateTimeObject = Module1.WinIoTarg_CreateSessionTimeObject(&dateTime);
        }
    }
}
