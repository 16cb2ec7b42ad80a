// Stand-in for the chart data types (data points, enums, layout rectangle) of the Telerik chart view, written from the program's calls.
namespace Telerik.Charting
{
    public enum AxisType { First, Second }

    public enum AxisPlotMode { BetweenTicks, OnTicks }

    public enum AxisLastLabelVisibility { Visible, Hidden, Clip }

    public enum AxisLabelFitMode { None, MultiLine, Rotate }

    public enum AxisHorizontalLocation { Left, Right }

    public enum NumericalAxisRangeExtendDirection { None, Positive, Negative, Both }

    public enum ChartSeriesCombineMode { None, Cluster, Stack, Stack100 }

    /// <summary>A rectangle in chart coordinates (pixels of the chart surface).</summary>
    public struct RadRect
    {
        public double X;
        public double Y;
        public double Width;
        public double Height;

        public RadRect(double x, double y, double width, double height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }
    }

    public abstract class DataPoint
    {
        /// <summary>The text shown for the point; designers give the value again.</summary>
        public object Label { get; set; }

        /// <summary>The series that shows the point, set when the point joins a series.</summary>
        public object Presenter { get; internal set; }
    }

    public class CategoricalDataPoint : DataPoint
    {
        public CategoricalDataPoint()
        {
        }

        /// <param name="value">The value, or null for a gap in the line.</param>
        /// <param name="category">The place on the horizontal axis (a name or a date).</param>
        public CategoricalDataPoint(double? value, object category)
        {
            Value = value;
            Category = category;
        }

        public double? Value { get; set; }

        public object Category { get; set; }
    }
}
