/*
 * SetFromDateTime copies the parts of a DateTime into a point's time stamp. The rest of the file
 * gives each point value class an internal constructor that takes the owning simulated point. Only
 * code inside this assembly can therefore create a value bound to a point. Every one of these
 * constructors just passes the owner to its base and does nothing more.
 */
using System;

namespace DALLEVIK.SCL
{
    public sealed partial class DALLEVIKPointTime
    {
        /// <summary>
        /// Stores a time in the point's time stamp, as genuine time.
        /// </summary>
        public void SetFromDateTime(DateTime time)
        {
            // The DateTime is copied as it is, so its Kind, local or UTC, is not converted. Years
            // 1 to 9999 fit in UInt16.
            Year = (UInt16)time.Year;
            Month = (byte)time.Month;
            Day = (byte)time.Day;
            Hour = (byte)time.Hour;
            Minute = (byte)time.Minute;
            // Seconds and milliseconds share one field, for example 09.250 becomes 9250.
            MSecsAndSecs = (UInt16)(time.Second * 1000 + time.Millisecond);
            // This is set after the fields, so the stamp is marked genuine only once every part is
            // filled in.
            GenuineTime = true;
        }
    }

    public partial class BytePointValue
    {
        /// <summary>
        /// Passes the owning point to the base constructor. The classes below follow the same
        /// pattern.
        /// </summary>
        internal BytePointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class ByteArrayPointValue
    {
        internal ByteArrayPointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class CharPointValue
    {
        internal CharPointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class BoolPointValue
    {
        internal BoolPointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class UInt16PointValue
    {
        internal UInt16PointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class UInt32PointValue
    {
        internal UInt32PointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class Int16PointValue
    {
        internal Int16PointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class Int16HexPointValue
    {
        internal Int16HexPointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class Int32PointValue
    {
        internal Int32PointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class SinglePointValue
    {
        internal SinglePointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class DoublePointValue
    {
        internal DoublePointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class RunningCounterPointValue
    {
        internal RunningCounterPointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class StatisticPointValue
    {
        internal StatisticPointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class StepPositionPointValue
    {
        internal StepPositionPointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public partial class IntegratedTotalPointValue
    {
        internal IntegratedTotalPointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }

    public sealed partial class StringPointValue
    {
        /// <summary>
        /// Like the rest, this passes the owner on; the class is sealed, so nothing can derive from
        /// this value type.
        /// </summary>
        internal StringPointValue(DALLEVIKSimPoint owner) : base(owner)
        {
        }
    }
}
