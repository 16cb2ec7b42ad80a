// Stand-in for the control library's button element and button control, shown through WinForms buttons.
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.Layouts;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.UI
{
    /// <summary>Children: [0] fill, [1] image-and-text layout ([0] image, [1] text), [2] border.</summary>
    public class RadButtonElement : RadItem
    {
        private ContentAlignment imageAlignment = ContentAlignment.MiddleCenter;
        private DisplayStyle displayStyle = DisplayStyle.ImageAndText;
        private TextImageRelation textImageRelation = TextImageRelation.Overlay;

        public FillPrimitive ButtonFillElement { get; private set; }
        public BorderPrimitive BorderElement { get; private set; }
        public ImagePrimitive ImagePrimitive { get; private set; }
        public TextPrimitive TextElement { get; private set; }

        public ContentAlignment ImageAlignment { get => imageAlignment; set => Set(ref imageAlignment, value); }
        public DisplayStyle DisplayStyle { get => displayStyle; set => Set(ref displayStyle, value); }
        public TextImageRelation TextImageRelation { get => textImageRelation; set => Set(ref textImageRelation, value); }
        /// <summary>
        /// This is stored only. Clicks come from the WinForms button, which raises Click when the
        /// mouse is released, so unlike in Telerik a setting that should fire on press has no
        /// effect.
        /// </summary>
        public ClickMode ClickMode { get; set; }

        protected override void CreateChildElements()
        {
            ButtonFillElement = new FillPrimitive();
            ImagePrimitive = new ImagePrimitive();
            TextElement = new TextPrimitive();
            BorderElement = new BorderPrimitive();
            var layout = new StackLayoutPanel();
            layout.Children.Add(ImagePrimitive);
            layout.Children.Add(TextElement);
            Children.Add(ButtonFillElement);
            Children.Add(layout);
            Children.Add(BorderElement);
            foreach (var part in new RadElement[] { ButtonFillElement, ImagePrimitive, BorderElement })
            {
                part.Changed += (s, e) => OnChanged();
            }
        }

        internal string ShownText => displayStyle == DisplayStyle.Image ? string.Empty : Text;

        /// <summary>Copies what shows of this element onto a WinForms button.</summary>
        internal void ApplyTo(ButtonBase button)
        {
            Image img = ImagePrimitive.IsShown && displayStyle != DisplayStyle.Text ? Image : null;
            if (ImagePrimitive.ImageScaling == ImageScaling.SizeToFit)
            {
                button.BackgroundImage = img;
                button.BackgroundImageLayout = ImageLayout.Zoom;
                button.Image = null;
            }
            else
            {
                button.Image = img;
                button.ImageAlign = imageAlignment;
            }
            button.TextImageRelation = textImageRelation;
            if (!ButtonFillElement.IsShown || ButtonFillElement.BackColor == Color.Transparent || !BorderElement.IsShown)
            {
                button.FlatStyle = FlatStyle.Flat;
                button.FlatAppearance.BorderSize = BorderElement.IsShown ? 1 : 0;
                if (!ButtonFillElement.IsShown || ButtonFillElement.BackColor == Color.Transparent)
                {
                    button.BackColor = Color.Transparent;
                    button.FlatAppearance.MouseOverBackColor = Color.Transparent;
                    button.FlatAppearance.MouseDownBackColor = Color.Transparent;
                }
            }
        }

        internal override Control CreateView(ToolTip toolTip)
        {
            var view = new Button { Margin = new Padding(2), UseVisualStyleBackColor = false };
            Bind(view, toolTip, () =>
            {
                ApplyTo(view);
                view.Text = ShownText;
                if (!Size.IsEmpty) view.Size = Size;
            });
            view.MouseDown += (s, e) => RaiseMouseDown(e);
            view.MouseUp += (s, e) => RaiseMouseUp(e);
            view.Click += (s, e) => RaiseClick();
            return view;
        }

        internal override ToolStripItem CreateToolStripItem()
        {
            var item = new ToolStripButton();
            BindToolStripItem(item);
            ApplyToToolStripItem(item);
            Changed += (s, e) => ApplyToToolStripItem(item);
            return item;
        }

        internal void ApplyToToolStripItem(ToolStripItem item)
        {
            item.DisplayStyle = displayStyle == DisplayStyle.Image ? ToolStripItemDisplayStyle.Image
                : displayStyle == DisplayStyle.Text ? ToolStripItemDisplayStyle.Text : ToolStripItemDisplayStyle.ImageAndText;
            if (!AutoSize && !Size.IsEmpty)
            {
                item.AutoSize = false;
                item.Size = Size;
            }
        }
    }

    /// <summary>
    /// This derives from the WinForms Button, which does the painting. Telerik's RadButton is a
    /// RadControl that paints its own element tree; here RootElement only holds the elements whose
    /// changes Sync copies onto the button.
    /// </summary>
    public class RadButton : Button, ISupportInitialize
    {
        public RadButton()
        {
            ButtonElement = new RadButtonElement();
            RootElement = RadControlHelper.CreateRoot(this, ButtonElement);
            ButtonElement.Changed += (s, e) => RadControlHelper.OnUiThread(this, Sync);
            UseVisualStyleBackColor = false;
        }

        public RadButtonElement ButtonElement { get; }
        public RootRadElement RootElement { get; }
        public RadElement GetChildAt(int index) => RootElement.GetChildAt(index);
        public bool EnableCodedUITests { get; set; }
        /// <summary>
        /// ThemeName, TextWrap and EnableCodedUITests are stored only. No theme is loaded and
        /// wrapping is left to the WinForms button, while in Telerik ThemeName picks the theme the
        /// control is drawn with.
        /// </summary>
        public string ThemeName { get; set; }
        public bool TextWrap { get; set; }

        /// <summary>The element's text; the button paints it only when the display style shows text.</summary>
        public new string Text { get => ButtonElement.Text; set => ButtonElement.Text = value; }
        public new Image Image { get => ButtonElement.Image; set => ButtonElement.Image = value; }
        public ContentAlignment ImageAlignment { get => ButtonElement.ImageAlignment; set => ButtonElement.ImageAlignment = value; }
        public DisplayStyle DisplayStyle { get => ButtonElement.DisplayStyle; set => ButtonElement.DisplayStyle = value; }
        public new TextImageRelation TextImageRelation { get => ButtonElement.TextImageRelation; set => ButtonElement.TextImageRelation = value; }

        private void Sync()
        {
            ButtonElement.ApplyTo(this);
            base.Text = ButtonElement.ShownText;
            Enabled = ButtonElement.Enabled;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
