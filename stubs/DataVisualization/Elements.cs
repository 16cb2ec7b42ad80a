// Stand-in for the DataVisualization chart parts (areas, axes, legend, series, points) that the program sets.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Globalization;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class ChartArea
    {
        public string Name { get; set; }
        public bool Visible { get; set; } = true;
        public AreaAlignmentOrientations AlignmentOrientation { get; set; }
        public Area3DStyle Area3DStyle { get; } = new Area3DStyle();
        public Axis AxisX { get; } = new Axis();
        public Axis AxisY { get; } = new Axis();
        public Color BackColor { get; set; } = Color.White;
        public GradientStyle BackGradientStyle { get; set; }
        public Color BackSecondaryColor { get; set; }
        public Cursor CursorX { get; } = new Cursor();

        /// <summary>Where the plot was last drawn, for the cursor's mouse handling.</summary>
        internal RectangleF PlotRectangle;
        internal double MinimumX, MaximumX;
    }

    /// <summary>3-D settings: kept, the chart is drawn flat.</summary>
    public class Area3DStyle
    {
        /// <summary>
        /// Every setting here starts at 0 or false; the library starts Inclination and Rotation at
        /// 30, WallWidth at 7 and IsRightAngleAxes at true.
        /// </summary>
        public int Inclination { get; set; }
        public bool IsClustered { get; set; }
        public bool IsRightAngleAxes { get; set; }
        public int Perspective { get; set; }
        public int Rotation { get; set; }
        public int WallWidth { get; set; }
    }

    public class Axis
    {
        public IntervalAutoMode IntervalAutoMode { get; set; }
        public bool IsStartedFromZero { get; set; } = true;
        public LabelStyle LabelStyle { get; } = new LabelStyle();
        public Grid MajorGrid { get; } = new Grid();
        public TickMark MajorTickMark { get; } = new TickMark();
        /// <summary>
        /// This stub starts it at 0; the library starts it at 75 (percent of the chart area).
        /// </summary>
        public float MaximumAutoSize { get; set; }
        public AxisScaleBreakStyle ScaleBreakStyle { get; } = new AxisScaleBreakStyle();

        /// <summary>Filled with the axis' own labels before <see cref="Chart.Customize"/> is raised; drawn as they stand after it.</summary>
        public CustomLabelsCollection CustomLabels { get; } = new CustomLabelsCollection();
    }

    public class LabelStyle
    {
        public bool Enabled { get; set; } = true;
        public double Interval { get; set; }
        public double IntervalOffset { get; set; }
        public DateTimeIntervalType IntervalOffsetType { get; set; }
        public DateTimeIntervalType IntervalType { get; set; }
    }

    public class Grid
    {
        public bool Enabled { get; set; } = true;
        public double Interval { get; set; }
        public double IntervalOffset { get; set; }
        public DateTimeIntervalType IntervalOffsetType { get; set; }
        public DateTimeIntervalType IntervalType { get; set; }
    }

    public class TickMark : Grid
    {
    }

    public class AxisScaleBreakStyle
    {
        public int MaxNumberOfBreaks { get; set; }
    }

    public class CustomLabel
    {
        public string Text { get; set; }
        internal double Value;
    }

    public class CustomLabelsCollection : Collection<CustomLabel>
    {
    }

    /// <summary>The cursor line a click puts on the X axis; a drag selects a range.</summary>
    public class Cursor
    {
        public bool IsUserEnabled { get; set; }
        public bool IsUserSelectionEnabled { get; set; }
        public int LineWidth { get; set; } = 1;
        public double Position { get; set; } = double.NaN;
        public double SelectionStart { get; set; } = double.NaN;
        public double SelectionEnd { get; set; } = double.NaN;
    }

    public class Legend
    {
        public string Name { get; set; }
        public bool Enabled { get; set; } = true;
        public StringAlignment Alignment { get; set; }
        /// <summary>
        /// This stub starts it at Top, the enum's first member; the library docks a legend Right by
        /// default.
        /// </summary>
        public Docking Docking { get; set; }
        /// <summary>
        /// This stub starts it at false; the library starts it at true.
        /// </summary>
        public bool IsTextAutoFit { get; set; }
    }

    public class Series
    {
        public string Name { get; set; }
        public string ChartArea { get; set; }
        /// <summary>
        /// This stub starts it at Point; the library's default is Column, which this enum lacks.
        /// </summary>
        public SeriesChartType ChartType { get; set; }
        /// <summary>Name=value pairs, comma separated; the spline reads LineTension.</summary>
        public string CustomProperties { get; set; } = string.Empty;
        public string Legend { get; set; }
        public string LegendText { get; set; }
        public bool Enabled { get; set; } = true;
        public bool IsVisibleInLegend { get; set; } = true;
        public int BorderWidth { get; set; } = 1;
        public Color Color { get; set; }
        public ChartValueType XValueType { get; set; }
        public ChartValueType YValueType { get; set; }
        public string XValueMember { get; set; }
        public string YValueMembers { get; set; }
        public DataPointCollection Points { get; } = new DataPointCollection();

        internal float LineTension
        {
            get
            {
                foreach (string pair in (CustomProperties ?? string.Empty).Split(','))
                {
                    string[] parts = pair.Split('=');
                    if (parts.Length == 2 && parts[0].Trim() == "LineTension" &&
                        float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float tension))
                    {
                        return tension;
                    }
                }
                return 0.8f;
            }
        }
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; } = { double.NaN };
        public bool IsEmpty { get; set; }
    }

    public class DataPointCollection : Collection<DataPoint>
    {
        /// <summary>The chart that shows these points, redrawn when one is added.</summary>
        internal Control Owner;

        protected override void InsertItem(int index, DataPoint item)
        {
            base.InsertItem(index, item);
            Owner?.Invalidate();
        }

        /// <summary>Adds a point; a date X is kept as an OLE date, a null or NaN Y makes an empty point (a gap).</summary>
        public int AddXY(object xValue, params object[] yValue)
        {
            double y = yValue == null || yValue.Length == 0 || yValue[0] == null ? double.NaN : ToDouble(yValue[0]);
            Add(new DataPoint { XValue = ToDouble(xValue), YValues = new[] { y }, IsEmpty = double.IsNaN(y) });
            return Count - 1;
        }

        internal static double ToDouble(object value)
        {
            if (value == null)
            {
                return double.NaN;
            }
            return value is DateTime time ? time.ToOADate() : Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
    }

    public class ChartAreaCollection : Collection<ChartArea>
    {
        /// <summary>
        /// A name that matches no area gives null in this stub, unlike the library, which throws
        /// ArgumentException.
        /// </summary>
        public ChartArea this[string name] => this.FirstOrDefault(area => area.Name == name);
    }

    public class LegendCollection : Collection<Legend>
    {
        /// <summary>
        /// A missing legend name gives null in this stub; the library throws ArgumentException.
        /// </summary>
        public Legend this[string name] => this.FirstOrDefault(legend => legend.Name == name);
    }

    public class SeriesCollection : Collection<Series>
    {
        /// <summary>
        /// A missing series name gives null in this stub; the library throws ArgumentException.
        /// </summary>
        public Series this[string name] => this.FirstOrDefault(series => series.Name == name);
    }
}
