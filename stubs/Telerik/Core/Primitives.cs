// Stand-in for the control library's primitives (fill, border, image, text) and layout panels.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;

namespace Telerik.WinControls.Enumerations
{
    public enum ImageScaling { None, SizeToFit }
}

namespace Telerik.WinControls.Primitives
{
    public class FillPrimitive : RadItem
    {
        private Color backColor2, backColor3, backColor4;
        private int numberOfColors = 1;
        private GradientStyles gradientStyle = GradientStyles.Solid;

        public Color BackColor2 { get => backColor2; set => Set(ref backColor2, value); }
        public Color BackColor3 { get => backColor3; set => Set(ref backColor3, value); }
        public Color BackColor4 { get => backColor4; set => Set(ref backColor4, value); }
        public int NumberOfColors { get => numberOfColors; set => Set(ref numberOfColors, value); }
        public GradientStyles GradientStyle { get => gradientStyle; set => Set(ref gradientStyle, value); }
        /// <summary>
        /// Both percentages are ignored: Paint spreads the colours at even steps from top to
        /// bottom, while in the library these percentages place the inner colour stops.
        /// </summary>
        public float GradientPercentage { get; set; }
        public float GradientPercentage2 { get; set; }

        /// <summary>Paints the fill over the rectangle: one colour, or a top-to-bottom blend of the first NumberOfColors colours.</summary>
        internal void Paint(Graphics g, Rectangle rect)
        {
            if (!IsShown || BackColor.IsEmpty || rect.Width <= 0 || rect.Height <= 0) return;
            var colors = new[] { BackColor, backColor2, backColor3, backColor4 };
            int n = Math.Max(1, Math.Min(4, numberOfColors));
            if (gradientStyle == GradientStyles.Solid || n == 1)
            {
                using (var b = new SolidBrush(BackColor)) g.FillRectangle(b, rect);
                return;
            }
            using (var b = new LinearGradientBrush(rect, BackColor, colors[n - 1], LinearGradientMode.Vertical))
            {
                var blend = new ColorBlend(n);
                for (int i = 0; i < n; i++)
                {
                    blend.Colors[i] = colors[i];
                    blend.Positions[i] = (float)i / (n - 1);
                }
                b.InterpolationColors = blend;
                g.FillRectangle(b, rect);
            }
        }

        internal override Control CreateView(ToolTip toolTip)
        {
            var view = new Panel { Margin = new Padding(2) };
            Bind(view, toolTip, () => view.Size = Size.IsEmpty ? new Size(12, 12) : Size);
            return view;
        }
    }

    /// <summary>
    /// Draws nothing here, unlike the library, where this primitive paints the element's border.
    /// </summary>
    public class BorderPrimitive : RadItem
    {
    }

    public class ImagePrimitive : RadItem
    {
        /// <summary>
        /// These settings are only stored, and the class has no view of its own, so its Image is
        /// never shown, unlike the library, which draws it.
        /// </summary>
        public ImageScaling ImageScaling { get; set; }
        public ImageLayout ImageLayout { get; set; }
    }

    public class TextPrimitive : RadItem
    {
        private ContentAlignment textAlignment = ContentAlignment.MiddleLeft;

        public ContentAlignment TextAlignment { get => textAlignment; set => Set(ref textAlignment, value); }

        internal override Control CreateView(ToolTip toolTip)
        {
            var view = new Label { AutoSize = true, Margin = new Padding(2) };
            Bind(view, toolTip, () =>
            {
                view.Text = Text;
                view.TextAlign = textAlignment;
            });
            return view;
        }
    }
}

namespace Telerik.WinControls.Layouts
{
    /// <summary>Lays its children out in a row or a column.</summary>
    public class StackLayoutPanel : RadElement
    {
        public Orientation Orientation { get; set; }
        /// <summary>
        /// Ignored here, while in the library it makes every child as wide as the widest one.
        /// </summary>
        public bool EqualChildrenWidth { get; set; }

        internal override Control CreateView(ToolTip toolTip)
        {
            var panel = new FlowLayoutPanel
            {
                AutoSize = true,
                AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink,
                WrapContents = false,
                Margin = Margin,
                Padding = Padding,
                FlowDirection = Orientation == Orientation.Horizontal ? FlowDirection.LeftToRight : FlowDirection.TopDown
            };
            AddChildViews(panel, toolTip);
            Bind(panel, toolTip, null);
            return panel;
        }
    }
}

namespace Telerik.WinControls.UI
{
    using Telerik.WinControls.Layouts;

    public class StackLayoutElement : StackLayoutPanel
    {
    }

    /// <summary>An element showing an image and a text, or its children.</summary>
    public class LightVisualElement : VisualElement
    {
        private bool drawFill = true, drawBorder = true;

        public bool DrawFill { get => drawFill; set => Set(ref drawFill, value); }
        public bool DrawBorder { get => drawBorder; set => Set(ref drawBorder, value); }

        internal override Control CreateView(ToolTip toolTip)
        {
            if (Children.Count > 0) return base.CreateView(toolTip);
            var view = new Label { Margin = new Padding(2), ImageAlign = ContentAlignment.MiddleCenter };
            Bind(view, toolTip, () =>
            {
                view.Text = Text;
                view.Image = Fit(Image, Size);
                view.AutoSize = Size.IsEmpty;
                if (!Size.IsEmpty) view.Size = Size;
            });
            return view;
        }

        /// <summary>The image, scaled down to fit the size when it is larger.</summary>
        private static Image Fit(Image image, Size size)
        {
            if (image == null || size.IsEmpty || (image.Width <= size.Width && image.Height <= size.Height)) return image;
            float scale = Math.Min((float)size.Width / image.Width, (float)size.Height / image.Height);
            return new Bitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)));
        }
    }
}
