// Stand-in for the Telerik chart trackball: follows the mouse over the plot, marks the points under it and shows their text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using Telerik.Charting;

namespace Telerik.WinControls.UI
{
    /// <summary>The box the trackball text is shown in.</summary>
    public class TrackballInfoElement : UIChartElement
    {
        public TrackballInfoElement()
        {
            BackColor = Color.White;
        }

        /// <summary>
        /// These are stored only. Paint fills the text box with BackColor as one solid colour and
        /// never reads them, while Telerik's element can blend BackColor through BackColor4 into a
        /// gradient.
        /// </summary>
        public Color BackColor2 { get; set; }
        public Color BackColor3 { get; set; }
        public Color BackColor4 { get; set; }
    }

    public class DataPointInfo
    {
        internal DataPointInfo(DataPoint dataPoint, ChartSeries series)
        {
            DataPoint = dataPoint;
            Series = series;
        }

        public DataPoint DataPoint { get; }
        public ChartSeries Series { get; }
    }

    public class TextNeededEventArgs : EventArgs
    {
        internal TextNeededEventArgs(List<DataPointInfo> points, string text)
        {
            Points = points;
            Text = text;
        }

        public List<DataPointInfo> Points { get; }
        public string Text { get; set; }
    }

    public delegate void TextNeededEventHandler(object sender, TextNeededEventArgs e);

    public class ChartTrackballController : ChartViewController
    {
        private float lineX = float.NaN;
        private string text;
        private readonly List<KeyValuePair<PointF, Color>> marks = new List<KeyValuePair<PointF, Color>>();

        public TrackballInfoElement Element { get; } = new TrackballInfoElement();

        /// <summary>Raised with the points under the mouse; the handler may replace the text shown.</summary>
        public event TextNeededEventHandler TextNeeded;

        /// <summary>The line a point adds to the trackball text: its series and value.</summary>
        protected virtual string GetPointText(DataPoint point)
        {
            ChartSeries series = point?.Presenter as ChartSeries;
            return point is CategoricalDataPoint categorical && categorical.Value.HasValue
                ? $"{series?.LegendTitle ?? series?.Name}: {categorical.Value}"
                : string.Empty;
        }

        internal override void OnMouseMove(Point location)
        {
            RectangleF plot = View.PlotRectangle;
            List<ChartSeries> seriesList = View.Series.Where(s => s.HorizontalAxis != null && s.VerticalAxis != null).ToList();
            if (!plot.Contains(location) || seriesList.Count == 0)
            {
                OnMouseLeave();
                return;
            }

            // The point nearest the mouse picks the category; every series' point there is shown.
            var candidates = seriesList.SelectMany(s => s.DataPoints.OfType<CategoricalDataPoint>()
                                                          .Where(p => p.Value.HasValue && s.HorizontalAxis.Scale(p).HasValue)
                                                          .Select(p => new { Series = s, Point = p, X = s.HorizontalAxis.ToPixel(s.HorizontalAxis.Scale(p).Value) }))
                                       .Where(c => c.X >= plot.Left && c.X <= plot.Right).ToList();
            if (candidates.Count == 0)
            {
                OnMouseLeave();
                return;
            }
            object category = candidates.OrderBy(c => Math.Abs(c.X - location.X)).First().Point.Category;
            var under = candidates.Where(c => Equals(c.Point.Category, category)).ToList();

            var points = under.Select(c => new DataPointInfo(c.Point, c.Series)).ToList();
            var builder = new StringBuilder();
            foreach (DataPointInfo info in points)
            {
                builder.AppendLine(GetPointText(info.DataPoint));
            }
            var args = new TextNeededEventArgs(points, builder.ToString().TrimEnd());
            TextNeeded?.Invoke(this, args);

            text = args.Text;
            lineX = under[0].X;
            marks.Clear();
            foreach (var c in under)
            {
                marks.Add(new KeyValuePair<PointF, Color>(new PointF(c.X, c.Series.VerticalAxis.ToPixel(c.Point.Value.Value)), c.Series.BorderColor));
            }
            View.Invalidate();
        }

        internal override void OnMouseLeave()
        {
            if (!float.IsNaN(lineX))
            {
                lineX = float.NaN;
                View.Invalidate();
            }
        }

        internal override void Paint(Graphics g)
        {
            if (float.IsNaN(lineX))
            {
                return;
            }
            RectangleF plot = View.PlotRectangle;
            g.DrawLine(Pens.DimGray, lineX, plot.Top, lineX, plot.Bottom);
            foreach (KeyValuePair<PointF, Color> mark in marks)
            {
                using (var pen = new Pen(mark.Value, 2))
                {
                    g.DrawEllipse(pen, mark.Key.X - 4, mark.Key.Y - 4, 8, 8);
                }
            }
            if (string.IsNullOrEmpty(text))
            {
                return;
            }
            SizeF size = g.MeasureString(text, View.Font);
            float x = lineX + 8 + size.Width + 6 > plot.Right ? lineX - 8 - size.Width - 6 : lineX + 8;
            var box = new RectangleF(x, plot.Top + 4, size.Width + 6, size.Height + 4);
            using (var back = new SolidBrush(Element.BackColor))
            using (var fore = new SolidBrush(Element.ForeColor))
            {
                g.FillRectangle(back, box);
                g.DrawString(text, View.Font, fore, box.X + 3, box.Y + 2);
            }
        }
    }
}
