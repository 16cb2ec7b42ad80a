// Stand-in for the control library's print document, handed on to System.Drawing.Printing.
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class RadPrintWatermark
    {
        public string Text { get; set; }
    }

    /// <summary>Prints one page: the middle header at the top, then a picture of the associated control scaled to the rest of the page.</summary>
    public class RadPrintDocument : PrintDocument
    {
        public object AssociatedObject { get; set; }
        public string MiddleHeader { get; set; }
        public Font HeaderFont { get; set; } = SystemFonts.DefaultFont;
        public Font FooterFont { get; set; } = SystemFonts.DefaultFont;
        public RadPrintWatermark Watermark { get; set; }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);
            Rectangle area = e.MarginBounds;
            if (!string.IsNullOrEmpty(MiddleHeader))
            {
                SizeF size = e.Graphics.MeasureString(MiddleHeader, HeaderFont, area.Width);
                var format = new StringFormat { Alignment = StringAlignment.Center };
                e.Graphics.DrawString(MiddleHeader, HeaderFont, Brushes.Black, new RectangleF(area.Left, area.Top, area.Width, size.Height), format);
                int used = (int)Math.Ceiling(size.Height) + 10;
                area = new Rectangle(area.Left, area.Top + used, area.Width, Math.Max(1, area.Height - used));
            }
            if (AssociatedObject is Control control && control.Width > 0 && control.Height > 0)
            {
                using (var picture = new Bitmap(control.Width, control.Height))
                {
                    control.DrawToBitmap(picture, new Rectangle(Point.Empty, control.Size));
                    float scale = Math.Min((float)area.Width / picture.Width, (float)area.Height / picture.Height);
                    e.Graphics.DrawImage(picture, area.Left, area.Top, picture.Width * scale, picture.Height * scale);
                }
            }
            e.HasMorePages = false;
        }
    }
}
