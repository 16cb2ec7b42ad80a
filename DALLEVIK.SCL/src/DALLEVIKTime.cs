/*
 * Wraps a 24-byte native date-time block and reads and writes its fields at fixed byte offsets.
 * The constructor allocates the block with Module1.@new and fills it from the local clock through
 * InitToNow, and SetToNow refills it. Each property accessor touches one offset, and ToDateTime
 * gathers the calendar fields into a System.DateTime. Dispose releases the block through
 * Module1.delete, and the time format lives in a managed field outside the block.
 */
using System;
using System.Runtime.ExceptionServices;
using DALLEVIKDefsTimeFormat = DALLEVIK.SCL.DALLEVIKTime.TIME_FORMAT;

namespace DALLEVIK.SCL
{
    /**
    * DALLEVIKTime provides a central mechanism for getting and setting time.
    * The time data is held in native memory.
    */
    public partial class DALLEVIKTime : IDisposable
    {
        /// <summary>
        /// Layout as used here: offset 0 is a ushort of seconds times 1000 plus milliseconds; 2 is
        /// the minute, 3 the hour, 4 the day of week, 5 the day and 6 the month; 8 is a ushort
        /// year; 10, 11 and 12 are the DST, invalid and genuine flags; 16 is an int qualifier.
        /// InitToNow only zeroes offsets 13 to 15 and 20.
        /// </summary>
        unsafe protected DALLEVIKDateTime* m_pTime;

        protected DALLEVIKDefsTimeFormat m_timeFormat;

        unsafe public DALLEVIKTime()
        {
            m_timeFormat = DALLEVIKDefsTimeFormat.TMWDEFS_TIME_FORMAT_NONE;
            DALLEVIKDateTime* dateTime = (DALLEVIKDateTime*)Module1.@new(24u);
            this.m_pTime = dateTime;
            this.InitToNow(dateTime);
        }

        private void Destroy()
        {
            this.FreeTime();
        }

        unsafe private void FreeTime()
        {
            Module1.delete(this.m_pTime);
            this.m_pTime = null;
        }

        unsafe public void SetToNow()
        {
            DALLEVIKDateTime* pTime = this.m_pTime;
            this.InitToNow(pTime);
        }

        /**
        * External attribute accessors
        */
        unsafe public ushort Year
        {
            get
            {
                return *(ushort*)((long)this.m_pTime + 8L);
            }
            set
            {
                *(short*)((long)this.m_pTime + 8L) = (short)value;
            }
        }

        unsafe public byte Month
        {
            get
            {
                return *(byte*)((long)this.m_pTime + 6L);
            }
            set
            {
                *(sbyte*)((long)this.m_pTime + 6L) = (sbyte)value;
            }
        }

        unsafe public byte Day
        {
            get
            {
                return *(byte*)((long)this.m_pTime + 5L);
            }
            set
            {
                *(sbyte*)((long)this.m_pTime + 5L) = (sbyte)value;
            }
        }

        /// <summary>
        /// Uses the numbering written by InitToNow, Monday 1 through Sunday 7, not
        /// System.DayOfWeek, where Sunday is 0. The setter stores any byte without checking it.
        /// </summary>
        unsafe public byte DayOfWeek
        {
            get
            {
                return *(byte*)((long)this.m_pTime + 4L);
            }
            set
            {
                *(sbyte*)((long)this.m_pTime + 4L) = (sbyte)value;
            }
        }

        unsafe public byte Hour
        {
            get
            {
                return *(byte*)((long)this.m_pTime + 3L);
            }
            set
            {
                *(sbyte*)((long)this.m_pTime + 3L) = (sbyte)value;
            }
        }

        unsafe public byte Minute
        {
            get
            {
                return *(byte*)((long)this.m_pTime + 2L);
            }
            set
            {
                *(sbyte*)((long)this.m_pTime + 2L) = (sbyte)value;
            }
        }

        /// <summary>
        /// Seconds and milliseconds share the ushort at offset 0; for a stored 42123 the getter
        /// gives 42123 / 1000 = 42.
        /// </summary>
        unsafe public ushort Second
        {
            get
            {
                return (ushort)((ushort)*(ushort*)this.m_pTime / 1000);
            }
            // Keeps the millisecond remainder and replaces the seconds: from 42123, setting 5
            // gives 123 + 5000 = 5123. The sum is cut to 16 bits, so a total above 65535, such as
            // 66 seconds, wraps.
            set
            {
                DALLEVIKDateTime *timePtr = this.m_pTime;
                *(short*)timePtr = (short)((ushort)((ushort)((ushort)*(ushort*)timePtr % 1000) + (ushort)value * 1000));
            }
        }

        unsafe public ushort Millisecond
        {
            get
            {
                return (ushort)((ushort)*(ushort*)this.m_pTime % 1000);
            }
            // Keeps the whole seconds and adds the new value: from 42123, setting 7 gives 42000 +
            // 7 = 42007. A value of 1000 or more spills into the seconds, so 1500 gives 43500.
            set
            {
                DALLEVIKDateTime *timePtr = this.m_pTime;
                *(short*)timePtr = (short)((ushort)* (ushort*)timePtr / 1000 * 1000 + (ushort)value);
            }
        }

        /// <summary>
        /// Read and written as a raw int, so a number outside TIME_QUAL comes back as an unnamed
        /// enum value. InitToNow writes 0, which is UNKNOWN.
        /// </summary>
        unsafe public DALLEVIKTime.TIME_QUAL Qualifier
        {
            get
            {
                return (DALLEVIKTime.TIME_QUAL)(*(int*)((long)this.m_pTime + 16L));
            }
            set
            {
                *(int*)((long)this.m_pTime + 16L) = (int)value;
            }
        }

        /// <summary>
        /// Held only in m_timeFormat and never written to the native block; the casts change
        /// nothing because DALLEVIKDefsTimeFormat is an alias of TIME_FORMAT.
        /// </summary>
        public DALLEVIKTime.TIME_FORMAT TimeFormat
        {
            get
            {
                return (DALLEVIKTime.TIME_FORMAT)this.m_timeFormat;
            }
            set
            {
                this.m_timeFormat = (DALLEVIKDefsTimeFormat)value;
            }
        }

        /// <summary>
        /// Each flag is one byte, and any nonzero byte reads as true.
        /// </summary>
        unsafe public bool Invalid
        {
            set
            {
                *(sbyte*)((long)this.m_pTime + 11L) = (sbyte)(Convert.ToBoolean(value) ? 1 : 0);
            }
            get
            {
                return *(byte*)((long)this.m_pTime + 11L) != 0;
            }
        }

        unsafe public bool GenuineTime
        {
            set
            {
                *(sbyte*)((long)this.m_pTime + 12L) = (sbyte)(Convert.ToBoolean(value) ? 1 : 0);
            }
            get
            {
                return *(byte*)((long)this.m_pTime + 12L) != 0;
            }
        }

        unsafe public bool DstInEffect
        {
            set
            {
                *(sbyte*)((long)this.m_pTime + 10L) = (sbyte)(Convert.ToBoolean(value) ? 1 : 0);
            }
            get
            {
                return *(byte*)((long)this.m_pTime + 10L) != 0;
            }
        }

        /**
        * @return a System.DateTime object populated from the data in this DALLEVIKTime,
        * or null if the data does not form a valid date.
        */
        unsafe public System.ValueType ToDateTime()
        {
            // The DateTime constructor throws for out-of-range parts such as month 0, 31 April or
            // second 60, and the catch turns that into null. Day of week, DST and qualifier are
            // ignored, and the boxed result has DateTimeKind.Unspecified.
            try
            {
                DALLEVIKDateTime *timePtr = this.m_pTime;
                ushort uTime = *(ushort*)timePtr;
                ushort millisecond = (ushort)(uTime % 1000);
                ushort second = (ushort)(uTime / 1000);
                byte minute = *(byte*)((long)timePtr + 2L);
                byte hour = *(byte*)((long)timePtr + 3L);
                byte day = *(byte*)((long)timePtr + 5L);
                byte month = *(byte*)((long)timePtr + 6L);
                ushort year = *(ushort*)((long)timePtr + 8L);
                return new DateTime(year, month, day, hour, minute, second, millisecond);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the block's own address, so writes through it change this object; it is null
        /// after disposal.
        /// </summary>
        unsafe internal DALLEVIKDateTime* DallevikTimeStamp
        {
            get
            {
                return this.m_pTime;
            }
        }

        /// <summary>
        /// Uses local time from DateTime.Now and marks the time as genuine and not invalid. At
        /// 14:05:42.123 the offset-0 value is 42 * 1000 + 123 = 42123.
        /// </summary>
        unsafe private void InitToNow(DALLEVIKDateTime* pTime)
        {
            System.DateTime now = System.DateTime.Now;
            int secondsInMilliseconds = now.Second * 1000;
            *(short*)pTime = (short)((now.Millisecond + secondsInMilliseconds));
            *(sbyte*)((long)pTime + 2L) = (sbyte)now.Minute;
            *(sbyte*)((long)pTime + 3L) = (sbyte)now.Hour;
            // DateTime.Now always yields one of the seven named days, so the default branch is
            // never reached from here.
            switch (now.DayOfWeek)
            {
                case System.DayOfWeek.Sunday:
                    *(sbyte*)((long)pTime + 4L) = (sbyte)7;
					break;
				case System.DayOfWeek.Monday:
					*(sbyte*)((long)pTime + 4L) = (sbyte)1;
					break;
				case System.DayOfWeek.Tuesday:
					*(sbyte*)((long)pTime + 4L) = (sbyte)2;
					break;
				case System.DayOfWeek.Wednesday:
					*(sbyte*)((long)pTime + 4L) = (sbyte)3;
					break;
				case System.DayOfWeek.Thursday:
					*(sbyte*)((long)pTime + 4L) = (sbyte)4;
					break;
				case System.DayOfWeek.Friday:
					*(sbyte*)((long)pTime + 4L) = (sbyte)5;
					break;
				case System.DayOfWeek.Saturday:
					*(sbyte*)((long)pTime + 4L) = (sbyte)6;
					break;
				default:
					*(sbyte*)((long)pTime + 4L) = (sbyte)0;
					break;
            }
            *(sbyte*)((long)pTime + 5L) = (sbyte)now.Day;
            *(sbyte*)((long)pTime + 6L) = (sbyte)now.Month;
            *(short*)((long)pTime + 8L) = (short)now.Year;
            *(sbyte*)((long)pTime + 10L) = (sbyte)(Convert.ToBoolean(now.IsDaylightSavingTime()) ? 1 : 0);
            *(sbyte*)((long)pTime + 11L) = (sbyte)0;
            *(sbyte*)((long)pTime + 12L) = (sbyte)1;
            *(sbyte*)((long)pTime + 13L) = (sbyte)0;
            *(sbyte*)((long)pTime + 14L) = (sbyte)0;
            *(sbyte*)((long)pTime + 15L) = (sbyte)0;
            *(int*)((long)pTime + 16L) = 0;
            *(int*)((long)pTime + 20L) = 0;
        }


        /// <summary>
        /// Both branches free the block: disposing true goes through Destroy, and false calls
        /// FreeTime directly.
        /// </summary>
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing == true)
            {
                this.Destroy();
            }
            else
            {
                this.FreeTime();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /**
		* enum values for msg elements.
		*/
		public enum TIME_FORMAT : int
		{
			FORMAT_NONE,
			/// <summary>
			/// Shares value 0 with FORMAT_NONE; the constructor starts m_timeFormat here.
			/// </summary>
			TMWDEFS_TIME_FORMAT_NONE = FORMAT_NONE,
			FORMAT_24,
			FORMAT_32,
			FORMAT_40,
			FORMAT_56,
			FORMAT_XML,
			FORMAT_LOG,
			FORMAT_UNKNOWN,
		}
		/**
  * This is used to indicate the source of the time information.
  */
		public enum TIME_QUAL : int
		{
			ABSOLUTE = 1,
			SYNC = 2,
			UNSYNC = 3,
			UNKNOWN = 0,
		}
	}
}
