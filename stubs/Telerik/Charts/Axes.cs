// Stand-in for the Telerik chart axes (categorical, date-time and linear): each one scales its series' points and lays out its labels.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Telerik.Charting;

namespace Telerik.WinControls.UI
{
    /// <summary>What an axis keeps of its last layout: the strip beside the plot where its labels go.</summary>
    public class AxisModel
    {
        public RadRect LayoutSlot { get; set; }
    }

    public abstract class Axis : UIChartElement
    {
        public AxisType AxisType { get; set; }
        public bool IsPrimary { get; set; }
        public double LabelRotationAngle { get; set; } = 300d;
        public bool ShowLabels { get; set; } = true;
        public string Title { get; set; } = string.Empty;
        /// <summary>A composite format ("{0:t}") or a plain one ("t") for the label values.</summary>
        public string LabelFormat { get; set; }
        public IFormatProvider LabelFormatProvider { get; set; }

        public ChartView View { get; internal set; }

        /// <summary>Not public: ReportsForm's label drawing reads it by name.</summary>
        internal AxisModel Model { get; } = new AxisModel();

        /// <summary>The scaled range of the axis (category index, date ticks or value).</summary>
        internal double RangeMinimum, RangeMaximum;

        /// <summary>The part of the range in view (the range selector narrows a horizontal axis) and the plot it maps onto.</summary>
        internal double VisibleMinimum, VisibleMaximum;
        internal RectangleF Plot;

        internal float ToPixel(double value)
        {
            double fraction = VisibleMaximum > VisibleMinimum ? (value - VisibleMinimum) / (VisibleMaximum - VisibleMinimum) : 0;
            return AxisType == AxisType.First
                ? (float)(Plot.Left + fraction * Plot.Width)
                : (float)(Plot.Bottom - fraction * Plot.Height);
        }

        internal virtual AxisLabelFitMode FitMode => AxisLabelFitMode.None;

        internal RadRect LayoutSlot
        {
            get => Model.LayoutSlot;
            set => Model.LayoutSlot = value;
        }

        /// <summary>Scales the points of the axis' series; each axis reads the part of a point it stands for.</summary>
        internal abstract void Prepare(IList<CategoricalDataPoint> points);

        internal abstract double? Scale(CategoricalDataPoint point);

        /// <summary>The values that get a label and a grid line, with their label text, inside the range given.</summary>
        internal abstract List<KeyValuePair<double, string>> Ticks(double minimum, double maximum);

        internal string FormatLabel(object value)
        {
            IFormatProvider provider = LabelFormatProvider ?? CultureInfo.CurrentCulture;
            string format = string.IsNullOrEmpty(LabelFormat) ? "{0}" : LabelFormat.Contains("{") ? LabelFormat : "{0:" + LabelFormat + "}";
            return string.Format(provider, format, value);
        }
    }

    public abstract class CartesianAxis : Axis
    {
        public AxisHorizontalLocation HorizontalLocation { get; set; }
        public AxisLabelFitMode LabelFitMode { get; set; }

        internal override AxisLabelFitMode FitMode => LabelFitMode;
    }

    /// <summary>One slot per distinct category, in the order the points bring them.</summary>
    public class CategoricalAxis : CartesianAxis
    {
        private readonly List<object> categories = new List<object>();

        internal override void Prepare(IList<CategoricalDataPoint> points)
        {
            categories.Clear();
            foreach (CategoricalDataPoint point in points.Where(p => p.Category != null && !categories.Contains(p.Category)))
            {
                categories.Add(point.Category);
            }
            RangeMinimum = -0.5;
            RangeMaximum = Math.Max(1, categories.Count) - 0.5;
        }

        internal override double? Scale(CategoricalDataPoint point)
        {
            int index = categories.IndexOf(point.Category);
            return index < 0 ? (double?)null : index;
        }

        internal override List<KeyValuePair<double, string>> Ticks(double minimum, double maximum)
        {
            return categories.Select((category, index) => new KeyValuePair<double, string>(index, FormatLabel(category)))
                             .Where(tick => tick.Key >= minimum && tick.Key <= maximum).ToList();
        }
    }

    /// <summary>A continuous time line over the dates of the points' categories.</summary>
    public class DateTimeContinuousAxis : CartesianAxis
    {
        public int MaximumTicks { get; set; } = 31;
        public AxisPlotMode PlotMode { get; set; }
        public AxisLastLabelVisibility LastLabelVisibility { get; set; }

        internal override void Prepare(IList<CategoricalDataPoint> points)
        {
            List<double> ticks = points.Select(Scale).Where(t => t.HasValue).Select(t => t.Value).ToList();
            RangeMinimum = ticks.Count > 0 ? ticks.Min() : DateTime.Today.Ticks;
            RangeMaximum = ticks.Count > 0 ? ticks.Max() : RangeMinimum;
            if (RangeMaximum <= RangeMinimum)
            {
                RangeMaximum = RangeMinimum + TimeSpan.TicksPerHour;
            }
        }

        internal override double? Scale(CategoricalDataPoint point)
        {
            return point.Category is DateTime time ? time.Ticks : (double?)null;
        }

        internal override List<KeyValuePair<double, string>> Ticks(double minimum, double maximum)
        {
            int count = Math.Max(2, MaximumTicks);
            var result = new List<KeyValuePair<double, string>>();
            for (int i = 0; i < count; i++)
            {
                if (i == count - 1 && LastLabelVisibility == AxisLastLabelVisibility.Hidden)
                {
                    break;
                }
                double value = minimum + (maximum - minimum) * i / (count - 1);
                result.Add(new KeyValuePair<double, string>(value, FormatLabel(new DateTime((long)value))));
            }
            return result;
        }
    }

    /// <summary>A value scale: fixed ends where Minimum and Maximum are finite, otherwise from the points.</summary>
    public class LinearAxis : CartesianAxis
    {
        private double step = 1;

        public double MajorStep { get; set; }
        public double Minimum { get; set; } = double.NegativeInfinity;
        public double Maximum { get; set; } = double.PositiveInfinity;
        public NumericalAxisRangeExtendDirection RangeExtendDirection { get; set; } = NumericalAxisRangeExtendDirection.Both;

        internal override void Prepare(IList<CategoricalDataPoint> points)
        {
            List<double> values = points.Where(p => p.Value.HasValue && !double.IsNaN(p.Value.Value)).Select(p => p.Value.Value).ToList();
            double minimum = IsFinite(Minimum) ? Minimum : values.Count > 0 ? values.Min() : 0;
            double maximum = IsFinite(Maximum) ? Maximum : values.Count > 0 ? values.Max() : 1;
            if (maximum <= minimum)
            {
                maximum = minimum + 1;
            }

            step = MajorStep > 0 ? MajorStep : NiceStep(maximum - minimum);
            if (RangeExtendDirection != NumericalAxisRangeExtendDirection.None)
            {
                if (!IsFinite(Minimum))
                {
                    minimum = Math.Floor(minimum / step) * step;
                }
                if (!IsFinite(Maximum))
                {
                    maximum = Math.Ceiling(maximum / step) * step;
                }
            }
            RangeMinimum = minimum;
            RangeMaximum = maximum;
        }

        private static bool IsFinite(double value) => !double.IsNaN(value) && !double.IsInfinity(value);

        private static double NiceStep(double range)
        {
            double raw = range / 8;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double fraction = raw / magnitude;
            return (fraction <= 1 ? 1 : fraction <= 2 ? 2 : fraction <= 5 ? 5 : 10) * magnitude;
        }

        internal override double? Scale(CategoricalDataPoint point) => point.Value;

        internal override List<KeyValuePair<double, string>> Ticks(double minimum, double maximum)
        {
            var result = new List<KeyValuePair<double, string>>();
            for (double value = Math.Ceiling(minimum / step - 1e-9) * step; value <= maximum + step * 1e-9; value += step)
            {
                double rounded = Math.Round(value, 10);
                result.Add(new KeyValuePair<double, string>(rounded, FormatLabel(rounded)));
            }
            return result;
        }
    }
}
