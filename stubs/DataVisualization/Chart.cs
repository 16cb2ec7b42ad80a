// Stand-in for the DataVisualization Chart control: stacked chart areas of spline series drawn with GDI+, bound to a list or fed point by point.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Linq;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public class Chart : Control, ISupportInitialize
    {
        private static readonly Color[] DefaultColors =
        {
            Color.FromArgb(65, 140, 240), Color.FromArgb(252, 180, 65), Color.FromArgb(224, 64, 10), Color.FromArgb(5, 100, 146),
            Color.FromArgb(191, 191, 191), Color.FromArgb(26, 59, 105), Color.FromArgb(255, 227, 130), Color.FromArgb(18, 156, 221),
        };

        private object dataSource;
        private bool isDataBound;
        private ChartArea dragArea;

        public Chart()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            BackColor = Color.White;
            Series = new ChartSeriesCollection(this);
        }

        public ChartAreaCollection ChartAreas { get; } = new ChartAreaCollection();
        public LegendCollection Legends { get; } = new LegendCollection();
        public SeriesCollection Series { get; }
        public GradientStyle BackGradientStyle { get; set; }
        public Color BackSecondaryColor { get; set; }
        public int BorderlineWidth { get; set; }
        public bool IsSoftShadows { get; set; }
        public TextAntiAliasingQuality TextAntiAliasingQuality { get; set; }

        /// <summary>
        /// A list whose items give each series its points through XValueMember and YValueMembers. The
        /// points are taken from it when the chart is next drawn; points added after that are kept.
        /// </summary>
        public object DataSource
        {
            get => dataSource;
            set
            {
                dataSource = value;
                isDataBound = false;
                Invalidate();
            }
        }

        /// <summary>Raised before drawing, after each axis' labels are in its CustomLabels.</summary>
        public event EventHandler Customize;

        /// <summary>Redraws the chart at its next paint; callers may be on any thread (settings changes).</summary>
        public new void Update()
        {
            Invalidate();
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        private void DataBind()
        {
            isDataBound = true;
            // A source that is not IEnumerable, such as a DataTable, binds no points here, while
            // the library's chart binds DataTable sources too.
            if (!(dataSource is IEnumerable items))
            {
                return;
            }

            foreach (Series series in Series.Where(s => !string.IsNullOrEmpty(s.YValueMembers)))
            {
                series.Points.Clear();
                foreach (object item in items)
                {
                    // YValueMembers is looked up as one property name, so a comma-separated list
                    // of members, which the library accepts for multi-value series, finds no
                    // property here.
                    series.Points.AddXY(ReadMember(item, series.XValueMember), ReadMember(item, series.YValueMembers));
                }
            }
        }

        private static object ReadMember(object item, string member)
        {
            if (string.IsNullOrEmpty(member))
            {
                return null;
            }
            return TypeDescriptor.GetProperties(item)[member]?.GetValue(item);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (dataSource != null && !isDataBound)
            {
                DataBind();
            }

            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Rectangle bounds = ClientRectangle;
            if (bounds.Width < 2 || bounds.Height < 2)
            {
                return;
            }

            FillBack(g, bounds, BackColor, BackSecondaryColor, BackGradientStyle);

            List<Series> legendSeries = Series.Where(s => s.Enabled && s.IsVisibleInLegend).ToList();
            float top = bounds.Top;
            // Only the first legend is drawn, as one row across the top, while the library draws
            // every enabled legend and docks it to the right by default.
            if (Legends.Count > 0 && Legends[0].Enabled && legendSeries.Count > 0)
            {
                top += DrawLegend(g, bounds, legendSeries);
            }

            List<ChartArea> areas = ChartAreas.Where(a => a.Visible).ToList();
            if (areas.Count == 0)
            {
                return;
            }

            foreach (ChartArea area in areas)
            {
                MakeYLabels(area);
            }
            Customize?.Invoke(this, EventArgs.Empty);

            float height = (bounds.Bottom - top) / areas.Count;
            for (int i = 0; i < areas.Count; i++)
            {
                DrawArea(g, areas[i], new RectangleF(bounds.Left, top + i * height, bounds.Width, height));
            }
        }

        private static void FillBack(Graphics g, RectangleF rect, Color color, Color secondColor, GradientStyle style)
        {
            // Only TopBottom gets a gradient; every other GradientStyle falls back to a solid fill
            // here, while the library draws each style.
            if (style == GradientStyle.TopBottom && !secondColor.IsEmpty && rect.Height > 0)
            {
                using (var brush = new LinearGradientBrush(rect, color, secondColor, LinearGradientMode.Vertical))
                {
                    g.FillRectangle(brush, rect);
                }
                return;
            }
            using (var brush = new SolidBrush(color))
            {
                g.FillRectangle(brush, rect);
            }
        }

        private float DrawLegend(Graphics g, Rectangle bounds, List<Series> legendSeries)
        {
            float lineHeight = Font.GetHeight(g) + 4;
            float width = legendSeries.Sum(s => g.MeasureString(s.LegendText ?? s.Name, Font).Width + 20);
            float x = bounds.Left + Math.Max(0, (bounds.Width - width) / 2);
            foreach (Series series in legendSeries)
            {
                using (var brush = new SolidBrush(ColorOf(series)))
                {
                    g.FillRectangle(brush, x, bounds.Top + lineHeight / 2 - 4, 10, 8);
                }
                string text = series.LegendText ?? series.Name;
                g.DrawString(text, Font, Brushes.Black, x + 12, bounds.Top + 2);
                x += g.MeasureString(text, Font).Width + 20;
            }
            return lineHeight;
        }

        private Color ColorOf(Series series)
        {
            return series.Color.IsEmpty ? DefaultColors[Math.Max(0, Series.IndexOf(series)) % DefaultColors.Length] : series.Color;
        }

        private IEnumerable<Series> SeriesOf(ChartArea area)
        {
            return Series.Where(s => s.Enabled && (s.ChartArea ?? ChartAreas.FirstOrDefault()?.Name) == area.Name);
        }

        private void MakeYLabels(ChartArea area)
        {
            double[] values = SeriesOf(area).SelectMany(s => s.Points).Select(p => p.YValues[0]).Where(IsFinite).ToArray();
            // Labels a caller put in CustomLabels before drawing are cleared and rebuilt from the
            // data, whereas the library shows a caller's custom labels on the axis.
            area.AxisY.CustomLabels.Clear();
            if (values.Length == 0)
            {
                return;
            }

            double min = values.Min(), max = values.Max();
            if (area.AxisY.IsStartedFromZero)
            {
                min = Math.Min(0, min);
                max = Math.Max(0, max);
            }
            double step = NiceStep(max - min);
            for (double value = Math.Floor(min / step) * step; value <= max + step * 0.999; value += step)
            {
                area.AxisY.CustomLabels.Add(new CustomLabel { Value = value, Text = Math.Round(value, 10).ToString("0.##", CultureInfo.CurrentCulture) });
            }
        }

        private static bool IsFinite(double value) => !double.IsNaN(value) && !double.IsInfinity(value);

        private static double NiceStep(double range)
        {
            if (range <= 0 || !IsFinite(range))
            {
                return 1;
            }
            double raw = range / 5;
            double magnitude = Math.Pow(10, Math.Floor(Math.Log10(raw)));
            double fraction = raw / magnitude;
            return (fraction <= 1 ? 1 : fraction <= 2 ? 2 : fraction <= 5 ? 5 : 10) * magnitude;
        }

        private void DrawArea(Graphics g, ChartArea area, RectangleF rect)
        {
            List<Series> seriesList = SeriesOf(area).ToList();
            CustomLabelsCollection yLabels = area.AxisY.CustomLabels;
            float fontHeight = Font.GetHeight(g);
            float labelWidth = area.AxisY.LabelStyle.Enabled && yLabels.Count > 0 ? yLabels.Max(l => g.MeasureString(l.Text ?? string.Empty, Font).Width) : 0;
            var plot = new RectangleF(rect.Left + labelWidth + 8, rect.Top + fontHeight / 2 + 2, 0, 0);
            plot.Width = Math.Max(1, rect.Right - 8 - plot.Left);
            plot.Height = Math.Max(1, rect.Bottom - fontHeight - 6 - plot.Top);
            area.PlotRectangle = plot;

            FillBack(g, plot, area.BackColor, area.BackSecondaryColor, area.BackGradientStyle);
            g.DrawRectangle(Pens.DimGray, plot.X, plot.Y, plot.Width, plot.Height);

            // Aligned areas share one time range.
            IEnumerable<Series> xSeries = area.AlignmentOrientation == AreaAlignmentOrientations.None
                ? seriesList : ChartAreas.Where(a => a.Visible && a.AlignmentOrientation != AreaAlignmentOrientations.None).SelectMany(SeriesOf);
            double[] xs = xSeries.SelectMany(s => s.Points).Select(p => p.XValue).Where(IsFinite).ToArray();
            if (xs.Length == 0 || yLabels.Count == 0)
            {
                return;
            }

            double minX = xs.Min(), maxX = xs.Max();
            if (maxX <= minX)
            {
                maxX = minX + 1.0 / 24;
            }
            area.MinimumX = minX;
            area.MaximumX = maxX;
            double minY = yLabels.Min(l => l.Value), maxY = yLabels.Max(l => l.Value);
            if (maxY <= minY)
            {
                maxY = minY + 1;
            }

            Func<double, float> toX = x => (float)(plot.Left + (x - minX) / (maxX - minX) * plot.Width);
            Func<double, float> toY = y => (float)(plot.Bottom - (y - minY) / (maxY - minY) * plot.Height);

            // Value axis: grid lines and its labels, as Customize left them.
            foreach (CustomLabel label in yLabels)
            {
                float y = toY(label.Value);
                if (area.AxisY.MajorGrid.Enabled)
                {
                    g.DrawLine(Pens.LightGray, plot.Left, y, plot.Right, y);
                }
                if (area.AxisY.LabelStyle.Enabled)
                {
                    g.DrawString(label.Text, Font, Brushes.Black, plot.Left - 4 - g.MeasureString(label.Text, Font).Width, y - fontHeight / 2);
                }
            }

            // Time axis: four labels across the plot.
            for (int i = 0; i <= 4; i++)
            {
                double x = minX + (maxX - minX) * i / 4;
                // Every X value is read as an OLE Automation date, whatever the series' X value
                // type, while the library formats axis labels by that type.
                string text = DateTime.FromOADate(x).ToString(maxX - minX < 1 ? "t" : "g", CultureInfo.CurrentCulture);
                float width = g.MeasureString(text, Font).Width;
                float left = Math.Min(Math.Max(rect.Left, toX(x) - width / 2), rect.Right - width);
                g.DrawString(text, Font, Brushes.Black, left, plot.Bottom + 2);
                if (area.AxisX.MajorGrid.Enabled)
                {
                    g.DrawLine(Pens.LightGray, toX(x), plot.Top, toX(x), plot.Bottom);
                }
            }

            Region clip = g.Clip;
            g.SetClip(plot);
            foreach (Series series in seriesList)
            {
                using (var pen = new Pen(ColorOf(series), Math.Max(1, series.BorderWidth)))
                {
                    // Empty points break the line into runs.
                    var run = new List<PointF>();
                    foreach (DataPoint point in series.Points.Concat(new[] { new DataPoint { IsEmpty = true } }))
                    {
                        if (!point.IsEmpty && IsFinite(point.YValues[0]) && IsFinite(point.XValue))
                        {
                            run.Add(new PointF(toX(point.XValue), toY(point.YValues[0])));
                            continue;
                        }
                        DrawRun(g, pen, run, series);
                        run.Clear();
                    }
                }
            }

            Cursor cursor = area.CursorX;
            if (IsFinite(cursor.SelectionStart) && IsFinite(cursor.SelectionEnd) && cursor.SelectionStart != cursor.SelectionEnd)
            {
                float left = toX(Math.Min(cursor.SelectionStart, cursor.SelectionEnd));
                float right = toX(Math.Max(cursor.SelectionStart, cursor.SelectionEnd));
                using (var brush = new SolidBrush(Color.FromArgb(60, Color.SteelBlue)))
                {
                    g.FillRectangle(brush, left, plot.Top, right - left, plot.Height);
                }
            }
            if (IsFinite(cursor.Position))
            {
                using (var pen = new Pen(Color.Red, Math.Max(1, cursor.LineWidth)))
                {
                    g.DrawLine(pen, toX(cursor.Position), plot.Top, toX(cursor.Position), plot.Bottom);
                }
            }
            g.Clip = clip;
        }

        private static void DrawRun(Graphics g, Pen pen, List<PointF> run, Series series)
        {
            if (run.Count == 1)
            {
                g.DrawLine(pen, run[0].X - 1, run[0].Y, run[0].X + 1, run[0].Y);
            }
            else if (run.Count > 1 && series.ChartType == SeriesChartType.Spline)
            {
                g.DrawCurve(pen, run.ToArray(), series.LineTension);
            }
            else if (run.Count > 1)
            {
                // Each chart type other than Spline, such as Column or Point, is drawn here as
                // joined straight lines, while the library draws each type in its own form.
                g.DrawLines(pen, run.ToArray());
            }
        }

        private ChartArea AreaAt(Point location, out double x)
        {
            x = double.NaN;
            foreach (ChartArea area in ChartAreas.Where(a => a.Visible && a.CursorX.IsUserEnabled && a.PlotRectangle.Contains(location)))
            {
                RectangleF plot = area.PlotRectangle;
                x = area.MinimumX + (location.X - plot.Left) / plot.Width * (area.MaximumX - area.MinimumX);
                return area;
            }
            return null;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            dragArea = AreaAt(e.Location, out double x);
            if (dragArea != null)
            {
                dragArea.CursorX.Position = x;
                dragArea.CursorX.SelectionStart = dragArea.CursorX.SelectionEnd = double.NaN;
                if (dragArea.CursorX.IsUserSelectionEnabled)
                {
                    dragArea.CursorX.SelectionStart = dragArea.CursorX.SelectionEnd = x;
                }
                Invalidate();
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragArea != null && e.Button == MouseButtons.Left && dragArea.CursorX.IsUserSelectionEnabled && AreaAt(e.Location, out double x) == dragArea)
            {
                dragArea.CursorX.SelectionEnd = dragArea.CursorX.Position = x;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragArea = null;
        }

        public class ChartSeriesCollection : SeriesCollection
        {
            private readonly Chart owner;

            internal ChartSeriesCollection(Chart owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, Series item)
            {
                base.InsertItem(index, item);
                item.Points.Owner = owner;
                owner.Invalidate();
            }

            protected override void RemoveItem(int index)
            {
                base.RemoveItem(index);
                owner.Invalidate();
            }

            protected override void ClearItems()
            {
                base.ClearItems();
                owner.Invalidate();
            }
        }
    }
}
