// Stand-in for the Telerik print document: prints its associated chart on one page under a centred header.
using System.Drawing;
using System.Drawing.Printing;

namespace Telerik.WinControls.UI
{
    public class RadPrintDocument : PrintDocument
    {
        public object AssociatedObject { get; set; }
        public string MiddleHeader { get; set; }
        public Font HeaderFont { get; set; }
        public Font FooterFont { get; set; }
        public RadPrintWatermark Watermark { get; set; }

        /// <summary>Draws the page on a bitmap, one pixel to a hundredth of an inch, with one-inch margins.</summary>
        internal void RenderPage(Bitmap page)
        {
            using (Graphics g = Graphics.FromImage(page))
            {
                g.Clear(Color.White);
                var bounds = new Rectangle(0, 0, page.Width, page.Height);
                OnPrintPage(new PrintPageEventArgs(g, Rectangle.Inflate(bounds, -100, -100), bounds, null));
            }
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            Rectangle margins = e.MarginBounds;
            float top = margins.Top;
            if (!string.IsNullOrEmpty(MiddleHeader))
            {
                Font font = HeaderFont ?? System.Windows.Forms.Control.DefaultFont;
                SizeF size = e.Graphics.MeasureString(MiddleHeader, font);
                e.Graphics.DrawString(MiddleHeader, font, Brushes.Black, margins.Left + (margins.Width - size.Width) / 2, top);
                top += size.Height + 10;
            }
            if (AssociatedObject is RadChartView chart)
            {
                chart.PaintChart(e.Graphics, Rectangle.FromLTRB(margins.Left, (int)top, margins.Right, margins.Bottom));
                // The page layout moved the chart's scales; it lays them out again on screen.
                chart.Invalidate();
            }
            e.HasMorePages = false;
        }
    }

    /// <summary>A watermark for printed pages; the reports print none.</summary>
    public class RadPrintWatermark
    {
    }
}
