// Stand-in for the Telerik chart renderer: lays out the cartesian area and draws it in parts (grid, series, axes, axis labels) with GDI+.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using Telerik.Charting;

namespace Telerik.WinControls.UI
{
    /// <summary>A drawn piece of the chart with its own colours and font.</summary>
    public class UIChartElement
    {
        public Font Font { get; set; } = System.Windows.Forms.Control.DefaultFont;
        public Color ForeColor { get; set; } = Color.Black;
        public Color BackColor { get; set; } = Color.Transparent;
        public Color BorderColor { get; set; } = Color.Transparent;
        public List<UIChartElement> Children { get; } = new List<UIChartElement>();
    }

    public class AxisLabelElement : UIChartElement
    {
        private RadRect layoutSlot;

        internal AxisLabelElement(string text, RadRect layoutSlot, Font font, Color foreColor)
        {
            Text = text;
            this.layoutSlot = layoutSlot;
            Font = font;
            ForeColor = foreColor;
        }

        public string Text { get; set; }
        public bool IsVisible { get; set; } = true;
        public RadImageShape BackgroundShape { get; set; }

        public RadRect GetLayoutSlot() => layoutSlot;

        /// <summary>The place where label-formatting handlers would restyle the label; this view has none, so the label stays as laid out.</summary>
        public void OnAxisLabelFormatting(ChartAxisLabelFormattingEventArgs args)
        {
        }
    }

    public class ChartAxisLabelFormattingEventArgs : EventArgs
    {
        public ChartAxisLabelFormattingEventArgs(AxisLabelElement labelElement)
        {
            LabelElement = labelElement;
        }

        public AxisLabelElement LabelElement { get; }
    }

    public abstract class ChartRenderer
    {
        public static RectangleF ToRectangleF(RadRect rect) => new RectangleF((float)rect.X, (float)rect.Y, (float)rect.Width, (float)rect.Height);

        internal abstract void Draw(Graphics graphics, Rectangle bounds);
    }

    public abstract class ChartDrawPart
    {
        public abstract void Draw();
    }

    public class CartesianRenderer : ChartRenderer
    {
        private readonly CartesianArea area;

        public CartesianRenderer(CartesianArea area)
        {
            this.area = area;
        }

        public List<ChartDrawPart> DrawParts { get; } = new List<ChartDrawPart>();

        /// <summary>The Graphics being drawn on.</summary>
        public object Surface { get; private set; }

        internal RectangleF Plot;
        internal List<ChartSeries> Series = new List<ChartSeries>();
        internal List<Axis> Axes = new List<Axis>();
        internal CartesianArea Area => area;

        /// <summary>Makes the parts for the current series and axes, in drawing order.</summary>
        protected virtual void Initialize()
        {
            DrawParts.Clear();
            DrawParts.Add(new GridDrawPart(this));
            foreach (ChartSeries series in Series)
            {
                DrawParts.Add(new LineSeriesDrawPart(series, this));
            }
            foreach (Axis axis in Axes)
            {
                DrawParts.Add(new AxisLineDrawPart(axis, this));
                DrawParts.Add(new AxisLabelDrawPart(axis, this));
            }
        }

        internal override void Draw(Graphics graphics, Rectangle bounds)
        {
            Surface = graphics;
            Layout(graphics, bounds);
            Initialize();
            foreach (ChartDrawPart part in DrawParts)
            {
                part.Draw();
            }
        }

        /// <summary>Draws only the series lines, filling the bounds (the range selector's overview).</summary>
        internal void DrawOverview(Graphics graphics, Rectangle bounds)
        {
            Surface = graphics;
            Layout(graphics, bounds, true);
            foreach (ChartSeries series in Series)
            {
                new LineSeriesDrawPart(series, this).Draw();
            }
        }

        private void Layout(Graphics g, Rectangle bounds, bool overview = false)
        {
            RadChartView view = area.View?.Owner;
            Series = view?.Series.Where(s => s.HorizontalAxis != null && s.VerticalAxis != null).ToList() ?? new List<ChartSeries>();
            Axes = Series.SelectMany(s => new Axis[] { s.HorizontalAxis, s.VerticalAxis }).Distinct().ToList();

            foreach (Axis axis in Axes)
            {
                axis.View = area.View;
                axis.Prepare(Series.Where(s => s.HorizontalAxis == axis || s.VerticalAxis == axis)
                                   .SelectMany(s => s.DataPoints.OfType<CategoricalDataPoint>()).ToList());
                axis.VisibleMinimum = axis.RangeMinimum;
                axis.VisibleMaximum = axis.RangeMaximum;
                if (axis.AxisType == AxisType.First && view != null)
                {
                    double span = axis.RangeMaximum - axis.RangeMinimum;
                    axis.VisibleMinimum = axis.RangeMinimum + span * view.VisibleStart;
                    axis.VisibleMaximum = axis.RangeMinimum + span * Math.Max(view.VisibleEnd, view.VisibleStart + 0.001);
                }
                axis.Children.Clear();
            }

            float fontHeight = System.Windows.Forms.Control.DefaultFont.GetHeight(g);
            float legendWidth = view != null && view.ShowLegend && Series.Count > 0
                ? Series.Max(s => g.MeasureString(s.LegendTitle ?? s.Name ?? string.Empty, view.Font).Width) + 24 : 0;

            var sizes = new Dictionary<Axis, float>();
            foreach (Axis axis in Axes)
            {
                List<KeyValuePair<double, string>> ticks = axis.Ticks(axis.VisibleMinimum, axis.VisibleMaximum);
                float title = string.IsNullOrEmpty(axis.Title) ? 0 : axis.Font.GetHeight(g) + 4;
                float labels = 0;
                if (axis.ShowLabels && ticks.Count > 0)
                {
                    SizeF largest = new SizeF(ticks.Max(t => g.MeasureString(t.Value, axis.Font).Width), axis.Font.GetHeight(g));
                    if (axis.AxisType == AxisType.Second)
                    {
                        labels = largest.Width;
                    }
                    else if (axis.FitMode == AxisLabelFitMode.Rotate)
                    {
                        double angle = axis.LabelRotationAngle * Math.PI / 180;
                        labels = (float)(Math.Abs(largest.Width * Math.Sin(angle)) + Math.Abs(largest.Height * Math.Cos(angle)));
                    }
                    else
                    {
                        labels = largest.Height;
                    }
                }
                sizes[axis] = labels + title + 8;
            }

            IEnumerable<CartesianAxis> vertical = Axes.OfType<CartesianAxis>().Where(a => a.AxisType == AxisType.Second);
            float left = vertical.Where(a => a.HorizontalLocation == AxisHorizontalLocation.Left).Sum(a => sizes[a]);
            float right = vertical.Where(a => a.HorizontalLocation == AxisHorizontalLocation.Right).Sum(a => sizes[a]);
            float bottom = Axes.Where(a => a.AxisType == AxisType.First).Sum(a => sizes[a]);
            Plot = RectangleF.FromLTRB(bounds.Left + left + 6, bounds.Top + fontHeight / 2 + 6,
                                       bounds.Right - right - legendWidth - 12, bounds.Bottom - bottom - 4);
            if (overview || Plot.Width < 1 || Plot.Height < 1)
            {
                Plot = new RectangleF(bounds.Left, bounds.Top, Math.Max(1, bounds.Width), Math.Max(1, bounds.Height));
            }
            if (view != null && !overview)
            {
                view.PlotRectangle = Plot;
                view.LegendLeft = Plot.Right + right + 12;
            }

            float leftEdge = Plot.Left, rightEdge = Plot.Right, bottomEdge = Plot.Bottom;
            foreach (Axis axis in Axes)
            {
                axis.Plot = Plot;
                float size = sizes[axis];
                if (axis.AxisType == AxisType.First)
                {
                    axis.LayoutSlot = new RadRect(Plot.Left, bottomEdge, Plot.Width, size);
                    bottomEdge += size;
                }
                else if (((CartesianAxis)axis).HorizontalLocation == AxisHorizontalLocation.Right)
                {
                    axis.LayoutSlot = new RadRect(rightEdge, Plot.Top, size, Plot.Height);
                    rightEdge += size;
                }
                else
                {
                    leftEdge -= size;
                    axis.LayoutSlot = new RadRect(leftEdge, Plot.Top, size, Plot.Height);
                }
                MakeLabels(g, axis);
            }
        }

        private static void MakeLabels(Graphics g, Axis axis)
        {
            if (!axis.ShowLabels)
            {
                return;
            }
            RadRect slot = axis.LayoutSlot;
            bool titleFirst = axis.AxisType == AxisType.Second && ((CartesianAxis)axis).HorizontalLocation == AxisHorizontalLocation.Left;
            foreach (KeyValuePair<double, string> tick in axis.Ticks(axis.VisibleMinimum, axis.VisibleMaximum))
            {
                SizeF size = g.MeasureString(tick.Value, axis.Font);
                float position = axis.ToPixel(tick.Key);
                RadRect labelSlot = axis.AxisType == AxisType.First
                    ? new RadRect(position - size.Width / 2, slot.Y + 4, size.Width, size.Height)
                    : new RadRect(titleFirst ? slot.X + slot.Width - 4 - size.Width : slot.X + 4, position - size.Height / 2, size.Width, size.Height);
                axis.Children.Add(new AxisLabelElement(tick.Value, labelSlot, axis.Font, axis.ForeColor));
            }
        }
    }

    /// <summary>Draws the labels of one axis.</summary>
    public class AxisLabelDrawPart : ChartDrawPart
    {
        public AxisLabelDrawPart(Axis axis, CartesianRenderer renderer)
        {
            Element = axis;
            Renderer = renderer;
        }

        public Axis Element { get; }
        public CartesianRenderer Renderer { get; }
        /// <summary>How far the plot is scrolled; this view does not pan, the range selector rescales instead.</summary>
        public double ViewportOffsetX => 0;
        public double ViewportOffsetY => 0;

        public override void Draw()
        {
            if (Element.FitMode == AxisLabelFitMode.Rotate && Element.AxisType == AxisType.First)
            {
                DrawRotatedLabelElements();
                return;
            }
            DrawNoneAndMultiLineLabelElements();
        }

        /// <summary>Draws each label upright in its slot.</summary>
        protected virtual void DrawNoneAndMultiLineLabelElements()
        {
            if (!Element.ShowLabels || !(Renderer.Surface is Graphics g))
            {
                return;
            }
            foreach (AxisLabelElement label in Element.Children.OfType<AxisLabelElement>().Where(l => l.IsVisible && !string.IsNullOrEmpty(l.Text)))
            {
                label.OnAxisLabelFormatting(new ChartAxisLabelFormattingEventArgs(label));
                using (var brush = new SolidBrush(label.ForeColor))
                {
                    g.DrawString(label.Text, label.Font, brush, ToRectangleF(label.GetLayoutSlot()).Location);
                }
            }
        }

        private void DrawRotatedLabelElements()
        {
            if (!Element.ShowLabels || !(Renderer.Surface is Graphics g))
            {
                return;
            }
            foreach (AxisLabelElement label in Element.Children.OfType<AxisLabelElement>().Where(l => l.IsVisible && !string.IsNullOrEmpty(l.Text)))
            {
                label.OnAxisLabelFormatting(new ChartAxisLabelFormattingEventArgs(label));
                RectangleF slot = ToRectangleF(label.GetLayoutSlot());
                GraphicsState state = g.Save();
                // The label ends at its tick and runs up-left from it by the rotation angle.
                g.TranslateTransform(slot.X + slot.Width / 2, slot.Y);
                g.RotateTransform((float)Element.LabelRotationAngle);
                using (var brush = new SolidBrush(label.ForeColor))
                {
                    g.DrawString(label.Text, label.Font, brush, -slot.Width, -slot.Height / 2);
                }
                g.Restore(state);
            }
        }

        private static RectangleF ToRectangleF(RadRect rect) => ChartRenderer.ToRectangleF(rect);
    }

    internal class AxisLineDrawPart : ChartDrawPart
    {
        private readonly Axis axis;
        private readonly CartesianRenderer renderer;

        internal AxisLineDrawPart(Axis axis, CartesianRenderer renderer)
        {
            this.axis = axis;
            this.renderer = renderer;
        }

        public override void Draw()
        {
            if (!(renderer.Surface is Graphics g))
            {
                return;
            }
            RectangleF slot = ChartRenderer.ToRectangleF(axis.LayoutSlot);
            bool horizontal = axis.AxisType == AxisType.First;
            bool right = !horizontal && ((CartesianAxis)axis).HorizontalLocation == AxisHorizontalLocation.Right;
            using (var pen = new Pen(Color.Gray))
            {
                if (horizontal)
                {
                    g.DrawLine(pen, slot.Left, slot.Top, slot.Right, slot.Top);
                }
                else
                {
                    float x = right ? slot.Left : slot.Right;
                    g.DrawLine(pen, x, slot.Top, x, slot.Bottom);
                }
            }
            if (string.IsNullOrEmpty(axis.Title))
            {
                return;
            }
            using (var brush = new SolidBrush(axis.ForeColor))
            {
                SizeF size = g.MeasureString(axis.Title, axis.Font);
                if (horizontal)
                {
                    g.DrawString(axis.Title, axis.Font, brush, slot.Left + (slot.Width - size.Width) / 2, slot.Bottom - size.Height - 2);
                    return;
                }
                GraphicsState state = g.Save();
                g.TranslateTransform(right ? slot.Right - size.Height - 2 : slot.Left + 2, slot.Top + (slot.Height + size.Width) / 2);
                g.RotateTransform(-90);
                g.DrawString(axis.Title, axis.Font, brush, 0, 0);
                g.Restore(state);
            }
        }
    }

    internal class GridDrawPart : ChartDrawPart
    {
        private readonly CartesianRenderer renderer;

        internal GridDrawPart(CartesianRenderer renderer)
        {
            this.renderer = renderer;
        }

        public override void Draw()
        {
            CartesianGrid grid = renderer.Area.GridDesign;
            if (!renderer.Area.ShowGrid || !(renderer.Surface is Graphics g))
            {
                return;
            }
            RectangleF plot = renderer.Plot;
            Axis horizontal = renderer.Axes.FirstOrDefault(a => a.AxisType == AxisType.First);
            Axis vertical = renderer.Axes.FirstOrDefault(a => a.AxisType == AxisType.Second);
            List<float> xs = horizontal?.Ticks(horizontal.VisibleMinimum, horizontal.VisibleMaximum).Select(t => horizontal.ToPixel(t.Key)).ToList() ?? new List<float>();
            List<float> ys = vertical?.Ticks(vertical.RangeMinimum, vertical.RangeMaximum).Select(t => vertical.ToPixel(t.Key)).OrderBy(y => y).ToList() ?? new List<float>();

            using (var fill = new SolidBrush(grid.AlternatingBackColor))
            {
                for (int i = 0; grid.DrawHorizontalFills && i + 1 < ys.Count; i += 2)
                {
                    g.FillRectangle(fill, plot.Left, ys[i], plot.Width, ys[i + 1] - ys[i]);
                }
                for (int i = 0; grid.DrawVerticalFills && i + 1 < xs.Count; i += 2)
                {
                    g.FillRectangle(fill, xs[i], plot.Top, xs[i + 1] - xs[i], plot.Height);
                }
            }
            using (var pen = new Pen(grid.BorderColor) { DashStyle = grid.BorderDashStyle })
            {
                foreach (float y in ys)
                {
                    g.DrawLine(pen, plot.Left, y, plot.Right, y);
                }
                foreach (float x in xs)
                {
                    g.DrawLine(pen, x, plot.Top, x, plot.Bottom);
                }
            }
        }
    }

    internal class LineSeriesDrawPart : ChartDrawPart
    {
        private readonly ChartSeries series;
        private readonly CartesianRenderer renderer;

        internal LineSeriesDrawPart(ChartSeries series, CartesianRenderer renderer)
        {
            this.series = series;
            this.renderer = renderer;
        }

        public override void Draw()
        {
            if (!(renderer.Surface is Graphics g))
            {
                return;
            }
            LineSeries line = series as LineSeries;
            GraphicsState state = g.Save();
            g.SetClip(renderer.Plot);
            g.SmoothingMode = SmoothingMode.AntiAlias;
            using (var pen = new Pen(series.BorderColor, Math.Max(1, series.BorderWidth)))
            using (var brush = new SolidBrush(series.BackColor))
            {
                // A point without a value breaks the line.
                var run = new List<PointF>();
                foreach (CategoricalDataPoint point in series.DataPoints.OfType<CategoricalDataPoint>().Concat(new[] { new CategoricalDataPoint() }))
                {
                    double? x = series.HorizontalAxis.Scale(point);
                    double? y = series.VerticalAxis.Scale(point);
                    if (x.HasValue && y.HasValue && !double.IsNaN(y.Value))
                    {
                        run.Add(new PointF(series.HorizontalAxis.ToPixel(x.Value), series.VerticalAxis.ToPixel(y.Value)));
                        continue;
                    }
                    if (run.Count > 1)
                    {
                        if (line != null && line.Spline)
                        {
                            g.DrawCurve(pen, run.ToArray(), line.SplineTension);
                        }
                        else
                        {
                            g.DrawLines(pen, run.ToArray());
                        }
                    }
                    if (!series.PointSize.IsEmpty)
                    {
                        foreach (PointF p in run)
                        {
                            g.FillEllipse(brush, p.X - series.PointSize.Width / 2, p.Y - series.PointSize.Height / 2, series.PointSize.Width, series.PointSize.Height);
                        }
                    }
                    run.Clear();
                }
            }
            g.Restore(state);
        }
    }
}

namespace Telerik.WinControls
{
    /// <summary>An image stretched over a rectangle.</summary>
    public class RadImageShape
    {
        public Image Image { get; set; }

        /// <summary>
        /// This stub stretches the whole image over the bounds; Telerik's image shape can also keep
        /// margin slices of the image from stretching.
        /// </summary>
        public void Paint(Graphics g, RectangleF bounds)
        {
            if (Image != null)
            {
                g.DrawImage(Image, bounds);
            }
        }
    }
}

namespace Telerik.WinControls.Paint
{
    /// <summary>Wraps a GDI+ Graphics for the fill and border painters.</summary>
    public class RadGdiGraphics
    {
        public RadGdiGraphics(Graphics graphics)
        {
            Graphics = graphics;
        }

        public Graphics Graphics { get; }

        /// <summary>The Graphics drawn on (an object, as shapes take it).</summary>
        public object UnderlayGraphics => Graphics;
    }
}

namespace Telerik.WinControls.Primitives
{
    using Telerik.WinControls.Paint;
    using Telerik.WinControls.UI;

    /// <summary>Fills a rectangle with an element's back colour.</summary>
    public class FillPrimitiveImpl
    {
        private readonly UIChartElement element;

        public FillPrimitiveImpl(UIChartElement element, object owner)
        {
            this.element = element;
        }

        /// <summary>
        /// This stub ignores angle, scale and the owner, and paints only a solid back colour;
        /// Telerik's fill primitive can also paint gradient fills.
        /// </summary>
        public void PaintFill(RadGdiGraphics graphics, float angle, SizeF scale, RectangleF rectangle)
        {
            if (element.BackColor.A == 0)
            {
                return;
            }
            using (var brush = new SolidBrush(element.BackColor))
            {
                graphics.Graphics.FillRectangle(brush, rectangle);
            }
        }
    }

    /// <summary>Outlines a rectangle with an element's border colour.</summary>
    public class BorderPrimitiveImpl
    {
        private readonly UIChartElement element;

        public BorderPrimitiveImpl(UIChartElement element, object owner)
        {
            this.element = element;
        }

        /// <summary>
        /// This stub ignores angle and scale and draws a one-pixel outline in the border colour;
        /// Telerik's border primitive also supports other border widths and styles.
        /// </summary>
        public void PaintBorder(RadGdiGraphics graphics, float angle, SizeF scale, RectangleF rectangle)
        {
            if (element.BorderColor.A == 0)
            {
                return;
            }
            using (var pen = new Pen(element.BorderColor))
            {
                graphics.Graphics.DrawRectangle(pen, rectangle.X, rectangle.Y, rectangle.Width, rectangle.Height);
            }
        }
    }
}
