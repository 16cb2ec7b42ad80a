// Stand-in for the control library's element tree: settable element objects whose values reach WinForms controls.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace Telerik.WinControls
{
    public enum ElementVisibility { Visible, Hidden, Collapsed }
    /// <summary>
    /// Only two styles here, while the library's GradientStyles also has others such as Radial and
    /// Glass.
    /// </summary>
    public enum GradientStyles { Solid, Linear }
    public enum DisplayStyle { None, Image, Text, ImageAndText }
    public enum RadAutoSizeMode { Auto, WrapAroundChildren, FitToAvailableSize }
    public enum ClickMode { Release, Press, Hover }
    public enum RadEasingType { Linear, InOutBounce }

    /// <summary>A node of an element tree. Setting a value raises Changed, which the control showing it listens to.</summary>
    public class RadElement
    {
        private ElementVisibility visibility;
        private Size size, minSize, maxSize;
        private Padding margin, padding;
        private ContentAlignment alignment = ContentAlignment.MiddleLeft;
        private bool enabled = true;
        private Color foreColor, backColor;
        private string text = string.Empty, toolTipText;
        private Image image;

        public RadElement()
        {
            Children = new RadElementCollection(this);
            InitializeFields();
            CreateChildElements();
        }

        public RadElementCollection Children { get; }
        public RadElement Parent { get; internal set; }
        public RadElement GetChildAt(int index) => Children[index];

        /// <summary>
        /// Hidden and Collapsed both just hide the view here, so either one frees the element's
        /// layout space; in the library, Hidden keeps the space and only Collapsed gives it up.
        /// </summary>
        public ElementVisibility Visibility { get => visibility; set => Set(ref visibility, value); }
        public Size Size { get => size; set => Set(ref size, value); }
        public Size MinSize { get => minSize; set => Set(ref minSize, value); }
        public Size MaxSize { get => maxSize; set => Set(ref maxSize, value); }
        public Padding Margin { get => margin; set => Set(ref margin, value); }
        public Padding Padding { get => padding; set => Set(ref padding, value); }
        public ContentAlignment Alignment { get => alignment; set => Set(ref alignment, value); }
        public Color ForeColor { get => foreColor; set => Set(ref foreColor, value); }
        public Color BackColor { get => backColor; set => Set(ref backColor, value); }
        public string ToolTipText { get => toolTipText; set => Set(ref toolTipText, value); }
        public virtual string Text { get => text; set => Set(ref text, value ?? string.Empty); }
        public virtual Image Image { get => image; set => Set(ref image, value); }

        public bool Enabled
        {
            get => enabled;
            set
            {
                if (enabled == value) return;
                enabled = value;
                OnChanged();
                EnabledChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// These settings are only stored and reach no view, unlike the library, where they shape
        /// the element's layout and drawing.
        /// </summary>
        public bool StretchHorizontally { get; set; }
        public bool StretchVertically { get; set; }
        public bool AutoSize { get; set; }
        public RadAutoSizeMode AutoSizeMode { get; set; }
        /// <summary>
        /// Setting Bounds keeps only the size, and the getter always reports location zero; the
        /// library's Bounds carry the element's laid-out location.
        /// </summary>
        public Rectangle Bounds { get => new Rectangle(Point.Empty, Size); set => Size = value.Size; }
        public SizeF PositionOffset { get; set; }
        public SmoothingMode SmoothingMode { get; set; }
        public double Opacity { get; set; } = 1;
        public string Name { get; set; }
        public string AccessibleName { get; set; }
        public string AccessibleDescription { get; set; }
        public bool ShouldHandleMouseInput { get; set; } = true;
        public bool NotifyParentOnMouseInput { get; set; }

        protected virtual Type ThemeEffectiveType => GetType();

        /// <summary>
        /// Clicking an element's view raises none of these events here, since Bind wires no mouse
        /// input, and only a tool strip item's Click reaches Click; the library raises them on
        /// mouse input over the element.
        /// </summary>
        public event EventHandler Click;
        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event EventHandler EnabledChanged;

        /// <summary>Raised after a value that shows has changed.</summary>
        internal event EventHandler Changed;

        protected virtual void InitializeFields() { }
        protected virtual void CreateChildElements() { }

        public void Invalidate() => OnChanged();

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
        internal void RaiseClick() => Click?.Invoke(this, EventArgs.Empty);
        internal void RaiseMouseDown(MouseEventArgs e) => MouseDown?.Invoke(this, e);
        internal void RaiseMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);

        protected void Set<T>(ref T field, T value)
        {
            if (Equals(field, value)) return;
            field = value;
            OnChanged();
        }

        internal bool IsShown => visibility == ElementVisibility.Visible;

        /// <summary>Builds a WinForms control showing this element and its children, kept current through Changed.</summary>
        internal virtual Control CreateView(ToolTip toolTip)
        {
            var panel = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = Padding.Empty };
            AddChildViews(panel, toolTip);
            Bind(panel, toolTip, null);
            return panel;
        }

        internal void AddChildViews(Control panel, ToolTip toolTip)
        {
            foreach (RadElement child in Children)
            {
                panel.Controls.Add(child.CreateView(toolTip));
            }
        }

        /// <summary>Keeps visibility, enabled state, colours and tool tip of the view in step with this element; apply does the rest.</summary>
        internal void Bind(Control view, ToolTip toolTip, Action apply)
        {
            Action sync = () =>
            {
                view.Visible = IsShown;
                view.Enabled = enabled;
                if (!foreColor.IsEmpty) view.ForeColor = foreColor;
                if (!backColor.IsEmpty) view.BackColor = backColor;
                if (toolTip != null && toolTipText != null) toolTip.SetToolTip(view, toolTipText);
                apply?.Invoke();
            };
            sync();
            Changed += (s, e) => RadControlHelper.OnUiThread(view, sync);
        }
    }

    public class RadElementCollection : Collection<RadElement>
    {
        private readonly RadElement owner;

        internal RadElementCollection(RadElement owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// Only sets Parent: a child added after the owner's view was built gets no control and
        /// never shows, while the library lays out children added at any time.
        /// </summary>
        protected override void InsertItem(int index, RadElement item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    /// <summary>An element that can stand in item lists (status strip, menus).</summary>
    public class RadItem : RadElement
    {
        /// <summary>Builds the tool strip item that shows this element in a strip or a drop-down.</summary>
        internal virtual ToolStripItem CreateToolStripItem()
        {
            var item = new ToolStripLabel();
            BindToolStripItem(item);
            return item;
        }

        internal void BindToolStripItem(ToolStripItem item)
        {
            Action sync = () =>
            {
                item.Text = Text;
                item.Image = Image;
                item.Enabled = Enabled;
                item.Visible = IsShown;
                item.ToolTipText = ToolTipText;
                if (!ForeColor.IsEmpty) item.ForeColor = ForeColor;
            };
            sync();
            Changed += (s, e) =>
            {
                var strip = item.Owner;
                if (strip != null) RadControlHelper.OnUiThread(strip, sync); else sync();
            };
            item.Click += (s, e) => RaiseClick();
        }
    }

    /// <summary>The element at the top of every control's tree.</summary>
    public class RootRadElement : RadElement
    {
        public bool ApplyShapeToControl { get; set; }
        public Rectangle ControlBounds { get; set; }
    }

    public class VisualElement : RadItem
    {
    }

    internal static class RadControlHelper
    {
        /// <summary>Runs the action on the control's thread when the control has a handle on another thread.</summary>
        internal static void OnUiThread(Control control, Action action)
        {
            if (control.IsDisposed) return;
            if (control.IsHandleCreated && control.InvokeRequired) control.BeginInvoke(action);
            else action();
        }

        /// <summary>Gives a control a root element, and shows the root's tool tip on the control.</summary>
        internal static RootRadElement CreateRoot(Control control, params RadElement[] children)
        {
            var root = new RootRadElement();
            foreach (var child in children) root.Children.Add(child);
            ToolTip tip = null;
            root.Changed += (s, e) =>
            {
                if (root.ToolTipText == null) return;
                if (tip == null) tip = new ToolTip();
                tip.SetToolTip(control, root.ToolTipText);
            };
            return root;
        }
    }
}
