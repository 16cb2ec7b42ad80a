// Stand-in for the DataVisualization charting enums: the values the program's chart sets.
namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum GradientStyle { None, LeftRight, TopBottom, Center, DiagonalLeft, DiagonalRight, HorizontalCenter, VerticalCenter }

    [Flags]
    public enum AreaAlignmentOrientations { None = 0, Vertical = 1, Horizontal = 2, All = 3 }

    public enum IntervalAutoMode { FixedCount, VariableCount }

    public enum DateTimeIntervalType { Auto, Number, Years, Months, Weeks, Days, Hours, Minutes, Seconds, Milliseconds, NotSet }

    public enum Docking { Top, Right, Bottom, Left }

    public enum TextAntiAliasingQuality { Normal, High, SystemDefault }

    /// <summary>
    /// This stub has only five chart types; the library has many more, numbered differently.
    /// </summary>
    public enum SeriesChartType { Point, FastPoint, Line, Spline, FastLine }

    public enum ChartValueType { Auto, Double, Single, Int32, Int64, UInt32, UInt64, String, DateTime, Date, Time, DateTimeOffset }
}
