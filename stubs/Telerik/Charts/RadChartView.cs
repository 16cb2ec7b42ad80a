// Stand-in for the Telerik chart view control: a cartesian area of line series drawn with GDI+, with palette, trackball, printing and a visible range for the range selector.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public interface IChartView
    {
        double PlotOriginX { get; }
        double PlotOriginY { get; }
    }

    /// <summary>The view an area belongs to: its palette and where the plot starts.</summary>
    public class ChartView : IChartView
    {
        private ChartPalette palette;

        internal ChartView(RadChartView owner)
        {
            Owner = owner;
        }

        internal RadChartView Owner { get; }

        public ChartPalette Palette
        {
            get => palette;
            set
            {
                palette = value;
                foreach (ChartSeries series in Owner.Series)
                {
                    series.PaletteApplied = false;
                    Owner.ApplyPalette(series);
                }
                Owner.Invalidate();
            }
        }

        /// <summary>The plot is not panned, so it starts at the origin.</summary>
        public double PlotOriginX => 0;
        public double PlotOriginY => 0;
    }

    public abstract class ChartArea
    {
        public ChartView View { get; internal set; }
    }

    public class CartesianArea : ChartArea
    {
        public bool ShowGrid { get; set; }
        public CartesianGrid GridDesign { get; } = new CartesianGrid();

        public T GetGrid<T>() where T : CartesianGrid => (T)GridDesign;
    }

    public class CartesianGrid
    {
        public bool DrawHorizontalFills { get; set; }
        public bool DrawVerticalFills { get; set; }
        public DashStyle BorderDashStyle { get; set; } = DashStyle.Solid;
        public Color BorderColor { get; set; } = Color.FromArgb(215, 215, 215);
        public Color AlternatingBackColor { get; set; } = Color.FromArgb(243, 243, 243);
    }

    public class AxisCollection : Collection<Axis>
    {
        public void AddRange(IEnumerable<Axis> axes)
        {
            foreach (Axis axis in axes)
            {
                Add(axis);
            }
        }
    }

    public class ChartViewCreateRendererEventArgs : EventArgs
    {
        internal ChartViewCreateRendererEventArgs(ChartArea area)
        {
            Area = area;
        }

        public ChartArea Area { get; }
        public ChartRenderer Renderer { get; set; }
    }

    public delegate void ChartViewCreateRendererEventHandler(object sender, ChartViewCreateRendererEventArgs e);

    public class ChartViewContextMenuOpeningEventArgs : CancelEventArgs
    {
    }

    public delegate void ChartViewContextMenuOpeningEventHandler(object sender, ChartViewContextMenuOpeningEventArgs e);

    /// <summary>Something that takes part in the view's mouse handling and drawing.</summary>
    public abstract class ChartViewController
    {
        internal RadChartView View;

        internal virtual void OnMouseMove(Point location)
        {
        }

        internal virtual void OnMouseLeave()
        {
        }

        internal virtual void Paint(Graphics g)
        {
        }
    }

    public class ChartControllerCollection : Collection<ChartViewController>
    {
        private readonly RadChartView owner;

        internal ChartControllerCollection(RadChartView owner)
        {
            this.owner = owner;
        }

        protected override void InsertItem(int index, ChartViewController item)
        {
            base.InsertItem(index, item);
            item.View = owner;
        }
    }

    public class RadChartView : Control, ISupportInitialize
    {
        private CartesianArea area;
        private ChartRenderer renderer;
        private int suspendCount;
        private ChartPalette defaultPalette;
        private int paletteIndex;
        private readonly ChartTrackballController defaultTrackball = new ChartTrackballController();

        public RadChartView()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor, true);
            View = new ChartView(this);
            Series = new ChartSeriesCollection(this);
            Controllers = new ChartControllerCollection(this);
            defaultTrackball.View = this;
            AreaDesign = new CartesianArea();
        }

        internal ChartView View { get; }
        public ChartArea Area => area;
        public AxisCollection Axes { get; } = new AxisCollection();
        public ChartSeriesCollection Series { get; }
        public ChartControllerCollection Controllers { get; }
        public bool ShowLegend { get; set; }
        public bool ShowPanZoom { get; set; }
        public bool ShowTrackBall { get; set; }
        public bool EnableCodedUITests { get; set; }

        public ChartArea AreaDesign
        {
            get => area;
            set
            {
                area = (CartesianArea)value;
                area.View = View;
                renderer = null;
                Invalidate();
            }
        }

        /// <summary>The fraction (0 to 1) of the horizontal range in view; the range selector sets it.</summary>
        internal double VisibleStart;
        internal double VisibleEnd = 1;
        internal RectangleF PlotRectangle;
        internal float LegendLeft;

        /// <summary>Raised whenever series or points change, for the range selector.</summary>
        internal event EventHandler DataChanged;

        public event ChartViewCreateRendererEventHandler CreateRenderer;
        public event ChartViewContextMenuOpeningEventHandler ContextMenuOpening;

        public T GetArea<T>() where T : ChartArea => (T)(ChartArea)area;

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        /// <summary>Holds back redrawing until ResumeUpdate, while many points are added.</summary>
        public void SuspendUpdate()
        {
            suspendCount++;
        }

        public void ResumeUpdate()
        {
            if (suspendCount > 0)
            {
                suspendCount--;
            }
            OnDataChanged();
        }

        /// <summary>Redraws the chart at its next paint; callers may be on any thread (settings changes).</summary>
        public new void Update()
        {
            if (!IsDisposed)
            {
                Invalidate();
            }
        }

        public void PrintPreview(RadPrintDocument document)
        {
            if (document.AssociatedObject == null)
            {
                document.AssociatedObject = this;
            }
            if (System.Drawing.Printing.PrinterSettings.InstalledPrinters.Count > 0)
            {
                using (var dialog = new PrintPreviewDialog { Document = document })
                {
                    dialog.ShowDialog(FindForm());
                }
                return;
            }

            // Without a printer the page can't be laid out by the print system, so a letter-size
            // page (hundredths of an inch, one-inch margins) is drawn here and shown as a picture.
            using (var page = new Bitmap(850, 1100))
            using (var form = new Form { Text = document.DocumentName, Size = new Size(640, 800), StartPosition = FormStartPosition.CenterParent })
            {
                document.RenderPage(page);
                form.Controls.Add(new PictureBox { Dock = DockStyle.Fill, Image = page, SizeMode = PictureBoxSizeMode.Zoom });
                form.ShowDialog(FindForm());
            }
        }

        internal void OnDataChanged()
        {
            if (suspendCount > 0)
            {
                return;
            }
            Invalidate();
            DataChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Once the view is emptied, the next series takes the palette's first colour again.</summary>
        internal void OnSeriesCleared()
        {
            paletteIndex = 0;
        }

        /// <summary>A series joining the view takes the next palette colour once, so it keeps its colour when shown again.</summary>
        internal void ApplyPalette(ChartSeries series)
        {
            ChartPalette palette = View.Palette;
            if (series.PaletteApplied || (palette == null && !series.BorderColor.IsEmpty && series.BorderColor.A != 0))
            {
                return;
            }
            palette = palette ?? (defaultPalette = defaultPalette ?? KnownPalette.Metro);
            if (palette.GlobalEntries.Count == 0)
            {
                return;
            }
            PaletteEntry entry = palette.GlobalEntries[paletteIndex++ % palette.GlobalEntries.Count];
            series.BorderColor = entry.Stroke;
            series.BackColor = entry.Fill;
            series.PaletteApplied = true;
        }

        internal ChartTrackballController Trackball =>
            Controllers.OfType<ChartTrackballController>().LastOrDefault() ?? (ShowTrackBall ? defaultTrackball : null);

        protected override void OnPaint(PaintEventArgs e)
        {
            if (suspendCount > 0)
            {
                return;
            }
            PaintChart(e.Graphics, ClientRectangle);
            Trackball?.Paint(e.Graphics);
        }

        /// <summary>Draws the chart into a rectangle of any surface (the screen or a printed page).</summary>
        internal void PaintChart(Graphics g, Rectangle bounds)
        {
            using (var back = new SolidBrush(BackColor.A == 0 ? Color.White : BackColor))
            {
                g.FillRectangle(back, bounds);
            }
            if (renderer == null)
            {
                var args = new ChartViewCreateRendererEventArgs(area);
                CreateRenderer?.Invoke(this, args);
                renderer = args.Renderer ?? new CartesianRenderer(area);
            }
            renderer.Draw(g, bounds);

            if (ShowLegend)
            {
                float y = PlotRectangle.Top;
                foreach (ChartSeries series in Series)
                {
                    using (var brush = new SolidBrush(series.BorderColor))
                    {
                        g.FillRectangle(brush, LegendLeft, y + 3, 10, 10);
                    }
                    g.DrawString(series.LegendTitle ?? series.Name ?? string.Empty, Font, Brushes.Black, LegendLeft + 14, y);
                    y += Font.GetHeight(g) + 4;
                }
            }
        }

        /// <summary>Draws every series over its whole horizontal range, without axes, for the range selector.</summary>
        internal void PaintOverview(Graphics g, Rectangle bounds)
        {
            double start = VisibleStart, end = VisibleEnd;
            VisibleStart = 0;
            VisibleEnd = 1;
            new CartesianRenderer(area).DrawOverview(g, bounds);
            VisibleStart = start;
            VisibleEnd = end;
            // The overview moved the axes' scales; the chart lays them out again when it redraws.
            Invalidate();
        }

        internal void SetVisibleRange(double start, double end)
        {
            VisibleStart = Math.Max(0, Math.Min(1, start));
            VisibleEnd = Math.Max(VisibleStart, Math.Min(1, end));
            Invalidate();
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Trackball?.OnMouseMove(e.Location);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            Trackball?.OnMouseLeave();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (e.Button == MouseButtons.Right)
            {
                // This view has no menu of its own; handlers may still cancel its opening.
                ContextMenuOpening?.Invoke(this, new ChartViewContextMenuOpeningEventArgs());
            }
        }
    }
}
