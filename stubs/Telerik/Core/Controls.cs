// Stand-in for the control library's simple controls, each over its nearest System.Windows.Forms control.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.UI
{
    public class RadLabel : Label, ISupportInitialize
    {
        private RootRadElement root;
        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        /// <summary>
        /// ThemeName is only stored in this stub and changes no colours or drawing, unlike the
        /// control library, which styles the control by the named theme; the same holds for
        /// ThemeName on every control here.
        /// </summary>
        public string ThemeName { get; set; }
        /// <summary>
        /// TextWrap is only stored in this stub and does not change how the label lays out its
        /// text, unlike the control library, where it decides whether long text breaks onto more
        /// lines.
        /// </summary>
        public bool TextWrap { get; set; }
        public ContentAlignment TextAlignment { get => TextAlign; set => TextAlign = value; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadTextBox : TextBox, ISupportInitialize
    {
        private RootRadElement root;
        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadCheckBox : CheckBox, ISupportInitialize
    {
        private RootRadElement root;
        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public bool TextWrap { get; set; }
        public ContentAlignment TextAlignment { get => TextAlign; set => TextAlign = value; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadGroupBox : GroupBox, ISupportInitialize
    {
        private RootRadElement root;
        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public string HeaderText { get => Text; set => Text = value; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadPanelElement : RadItem
    {
        public FillPrimitive PanelFill { get; private set; }

        protected override void CreateChildElements()
        {
            PanelFill = new FillPrimitive();
            Children.Add(PanelFill);
            Children.Add(new TextPrimitive());
            Children.Add(new BorderPrimitive());
        }
    }

    /// <summary>A panel whose background is painted by its fill primitive (GetChildAt(0).GetChildAt(0)).</summary>
    public class RadPanel : Panel, ISupportInitialize
    {
        private readonly RadPanelElement panelElement = new RadPanelElement();

        public RadPanel()
        {
            RootElement = RadControlHelper.CreateRoot(this, panelElement);
            panelElement.PanelFill.Changed += (s, e) => RadControlHelper.OnUiThread(this, Invalidate);
        }

        public RootRadElement RootElement { get; }
        public RadElement GetChildAt(int index) => RootElement.GetChildAt(index);
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            panelElement.PanelFill.Paint(e.Graphics, ClientRectangle);
        }

        private Size laidOutSize;

        /// <summary>
        /// Mono lays out only a panel's shown children, then (reckoning its scroll bars) takes the places all of them stand
        /// in as their anchored places: a child hidden while the panel changed size came back where it was. Hidden children
        /// follow the edges they are anchored to here, as in the control library.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            if (Visible)
            {
                Size change = laidOutSize.IsEmpty ? Size.Empty : ClientSize - laidOutSize;
                laidOutSize = ClientSize;
                foreach (Control child in Controls)
                {
                    if (child.Visible || child.Dock != DockStyle.None) continue;
                    bool left = (child.Anchor & AnchorStyles.Left) != 0, right = (child.Anchor & AnchorStyles.Right) != 0;
                    bool top = (child.Anchor & AnchorStyles.Top) != 0, bottom = (child.Anchor & AnchorStyles.Bottom) != 0;
                    child.SetBounds(child.Left + (right && !left ? change.Width : 0), child.Top + (bottom && !top ? change.Height : 0),
                        child.Width + (right && left ? change.Width : 0), child.Height + (bottom && top ? change.Height : 0));
                }
            }
            base.OnLayout(e);
        }
    }

    public class TrackBarPrimitive : RadElement
    {
    }

    public class RadTrackBarElement : RadElement
    {
        public Font Font { get; set; }
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public double Value { get; set; }
        public TrackBarPrimitive TrackPrimitive { get; } = new TrackBarPrimitive();
    }

    /// <summary>A track bar whose range and value are floats, kept on the WinForms track bar's whole steps.</summary>
    public class RadTrackBar : TrackBar
    {
        private RootRadElement root;
        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public RadTrackBarElement TrackBarElement { get; } = new RadTrackBarElement();

        public new float Value { get => base.Value; set => base.Value = (int)Math.Round(value); }
        public new float Minimum { get => base.Minimum; set => base.Minimum = (int)Math.Round(value); }
        public new float Maximum { get => base.Maximum; set => base.Maximum = (int)Math.Round(value); }
        public int LargeTickFrequency { get => TickFrequency; set => TickFrequency = value; }
    }

    public class RadSpinEditor : NumericUpDown
    {
        private RootRadElement root;
        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
    }

    public class RadDropDownList : ComboBox, ISupportInitialize
    {
        private RootRadElement root;

        public RadDropDownList()
        {
            // This stub starts as a list the user can only pick from, while the control library's
            // drop-down list starts with an editable text part.
            DropDownStyle = ComboBoxStyle.DropDownList;
        }

        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadProgressBar : ProgressBar, ISupportInitialize
    {
        private RootRadElement root;
        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public int Value1 { get => Value; set => Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            PaintText(this, e.Graphics);
        }

        /// <summary>Draws the bar's text across its middle.</summary>
        internal static void PaintText(ProgressBar bar, Graphics g)
        {
            if (string.IsNullOrEmpty(bar.Text)) return;
            TextRenderer.DrawText(g, bar.Text, bar.Font, bar.ClientRectangle, bar.ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
        }
    }

    public class RadWaitingBar : ProgressBar, ISupportInitialize
    {
        private RootRadElement root;
        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public bool ShowText { get; set; }
        public void StartWaiting() => Style = ProgressBarStyle.Marquee;
        public void StopWaiting() => Style = ProgressBarStyle.Blocks;
        public void BeginInit() { }
        public void EndInit() { }

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (ShowText) RadProgressBar.PaintText(this, e.Graphics);
        }
    }

    public enum SplitPanelSizeMode { Auto, Absolute, Relative, Fill }

    public class SplitPanelSizeInfo
    {
        public SizeF AutoSizeScale { get; set; }
        public Size SplitterCorrection { get; set; }
        public SplitPanelSizeMode SizeMode { get; set; }
    }

    public class SplitPanel : Panel, ISupportInitialize
    {
        private RootRadElement root;
        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public SplitPanelSizeInfo SizeInfo { get; } = new SplitPanelSizeInfo();
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>
    /// Lays its split panels side by side (Vertical) or one above the other (Horizontal), each taking an even share
    /// changed by its AutoSizeScale; dragging the gap between two panels moves share from one to the other.
    /// </summary>
    public class RadSplitContainer : Panel, ISupportInitialize
    {
        private RootRadElement root;
        private int dragged = -1, dragStart;

        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public Orientation Orientation { get; set; } = Orientation.Vertical;
        public int SplitterWidth { get; set; } = 4;
        public void BeginInit() { }
        public void EndInit() { }

        private bool SideBySide => Orientation == Orientation.Vertical;
        private System.Collections.Generic.List<SplitPanel> Panels => Controls.OfType<SplitPanel>().Where(p => p.Visible).ToList();
        private int Total(int count) => (SideBySide ? DisplayRectangle.Width : DisplayRectangle.Height) - SplitterWidth * (count - 1);

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            var panels = Panels;
            if (panels.Count == 0) return;
            Rectangle area = DisplayRectangle;
            int total = Total(panels.Count);
            int pos = SideBySide ? area.Left : area.Top;
            for (int i = 0; i < panels.Count; i++)
            {
                SizeF scale = panels[i].SizeInfo.AutoSizeScale;
                int length = i == panels.Count - 1
                    ? (SideBySide ? area.Right : area.Bottom) - pos
                    : (int)(total * (1f / panels.Count + (SideBySide ? scale.Width : scale.Height)));
                length = Math.Max(0, length);
                panels[i].Bounds = SideBySide ? new Rectangle(pos, area.Top, length, area.Height) : new Rectangle(area.Left, pos, area.Width, length);
                pos += length + SplitterWidth;
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            var panels = Panels;
            int at = SideBySide ? e.X : e.Y;
            dragged = panels.FindIndex(p => (SideBySide ? p.Right : p.Bottom) <= at && at < (SideBySide ? p.Right : p.Bottom) + SplitterWidth);
            if (dragged == panels.Count - 1) dragged = -1;
            dragStart = at;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            Cursor = SideBySide ? Cursors.VSplit : Cursors.HSplit;
            if (dragged < 0 || e.Button != MouseButtons.Left) return;
            var panels = Panels;
            int at = SideBySide ? e.X : e.Y;
            float moved = (float)(at - dragStart) / Math.Max(1, Total(panels.Count));
            dragStart = at;
            Move(panels[dragged].SizeInfo, moved);
            Move(panels[dragged + 1].SizeInfo, -moved);
            PerformLayout();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            dragged = -1;
        }

        private void Move(SplitPanelSizeInfo info, float moved)
        {
            SizeF scale = info.AutoSizeScale;
            info.AutoSizeScale = SideBySide ? new SizeF(scale.Width + moved, scale.Height) : new SizeF(scale.Width, scale.Height + moved);
        }
    }

    public enum RadDirection { Left, Right, Up, Down }
    public enum CollapsiblePanelAnimationType { Reveal, Slide }

    public class RadCollapsiblePanelElement : RadElement
    {
        private bool isExpanded = true;

        public RadDirection ExpandDirection { get; set; } = RadDirection.Down;
        public bool IsExpanded { get => isExpanded; set => Set(ref isExpanded, value); }
        public int AnimationInterval { get; set; }
        public RadEasingType AnimationEasingType { get; set; }
        public CollapsiblePanelAnimationType AnimationType { get; set; }
    }

    /// <summary>A panel with a header button that hides or shows its PanelContainer, shrinking the panel to the header.</summary>
    public class RadCollapsiblePanel : Panel, ISupportInitialize
    {
        private const int HeaderSize = 24;
        private readonly Button header = new Button { FlatStyle = FlatStyle.Flat, TextAlign = ContentAlignment.MiddleLeft };
        private readonly RadCollapsiblePanelElement element = new RadCollapsiblePanelElement();
        private Size expandedSize;

        public RadCollapsiblePanel()
        {
            RootElement = RadControlHelper.CreateRoot(this, element);
            PanelContainer = new Panel { Dock = DockStyle.Fill };
            header.Height = HeaderSize;
            header.Dock = DockStyle.Top;
            header.Click += (s, e) => element.IsExpanded = !element.IsExpanded;
            element.Changed += (s, e) => RadControlHelper.OnUiThread(this, ShowState);
            Controls.Add(PanelContainer);
            Controls.Add(header);
        }

        public RootRadElement RootElement { get; }
        public RadElement GetChildAt(int index) => RootElement.GetChildAt(index);
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public Panel PanelContainer { get; }
        public string HeaderText { get => header.Text; set => header.Text = value; }
        public int AnimationInterval { get => element.AnimationInterval; set => element.AnimationInterval = value; }
        public CollapsiblePanelAnimationType AnimationType { get => element.AnimationType; set => element.AnimationType = value; }
        public RadDirection ExpandDirection { get => element.ExpandDirection; set => element.ExpandDirection = value; }
        public bool IsExpanded => element.IsExpanded;
        public Rectangle OwnerBoundsCache { get; set; }
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// The panel snaps straight to its new size in this stub, and AnimationInterval and
        /// AnimationType are stored but never used, unlike the control library, which animates the
        /// panel as it expands or collapses.
        /// </summary>
        private void ShowState()
        {
            if (PanelContainer.Visible == element.IsExpanded) return;
            bool sideways = ExpandDirection == RadDirection.Left || ExpandDirection == RadDirection.Right;
            if (!element.IsExpanded)
            {
                expandedSize = Size;
                PanelContainer.Visible = false;
                if (sideways) Width = HeaderSize * 4; else Height = HeaderSize;
            }
            else
            {
                PanelContainer.Visible = true;
                if (sideways) Width = expandedSize.Width; else Height = expandedSize.Height;
            }
        }
    }

    public enum RadMessageIcon { None, Info, Question, Exclamation, Error }

    /// <summary>The form a message box shows in.</summary>
    public class RadMessageBoxForm : RadForm
    {
        internal RadMessageBoxForm(string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon, MessageBoxDefaultButton defaultButton)
        {
            Text = caption ?? string.Empty;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            var layout = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Padding = new Padding(10) };
            var row = new FlowLayoutPanel { AutoSize = true };
            Icon symbol = icon == RadMessageIcon.Info ? SystemIcons.Information : icon == RadMessageIcon.Question ? SystemIcons.Question
                : icon == RadMessageIcon.Exclamation ? SystemIcons.Exclamation : icon == RadMessageIcon.Error ? SystemIcons.Error : null;
            if (symbol != null) row.Controls.Add(new PictureBox { Image = symbol.ToBitmap(), Size = new Size(32, 32) });
            row.Controls.Add(new Label { Text = text ?? string.Empty, AutoSize = true, MaximumSize = new Size(500, 0) });
            var buttonRow = new FlowLayoutPanel { AutoSize = true };
            DialogResult[] results = ResultsOf(buttons);
            for (int i = 0; i < results.Length; i++)
            {
                var button = new Button { Text = results[i].ToString(), DialogResult = results[i] };
                buttonRow.Controls.Add(button);
                if (i == (int)defaultButton >> 8) AcceptButton = button;
                if (results[i] == DialogResult.Cancel || results.Length == 1) CancelButton = button;
            }
            layout.Controls.Add(row);
            layout.Controls.Add(buttonRow);
            Controls.Add(layout);
        }

        private static DialogResult[] ResultsOf(MessageBoxButtons buttons)
        {
            switch (buttons)
            {
                case MessageBoxButtons.OKCancel: return new[] { DialogResult.OK, DialogResult.Cancel };
                case MessageBoxButtons.AbortRetryIgnore: return new[] { DialogResult.Abort, DialogResult.Retry, DialogResult.Ignore };
                case MessageBoxButtons.YesNoCancel: return new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel };
                case MessageBoxButtons.YesNo: return new[] { DialogResult.Yes, DialogResult.No };
                case MessageBoxButtons.RetryCancel: return new[] { DialogResult.Retry, DialogResult.Cancel };
                default: return new[] { DialogResult.OK };
            }
        }
    }

    public static class RadMessageBox
    {
        private static RadMessageBoxForm instance;

        /// <summary>The form of the last message box; Visible while one is showing.</summary>
        public static RadMessageBoxForm Instance => instance ?? (instance = new RadMessageBoxForm(string.Empty, string.Empty, MessageBoxButtons.OK, RadMessageIcon.None, MessageBoxDefaultButton.Button1));

        public static DialogResult Show(IWin32Window owner, string text) => Show(owner, text, string.Empty, MessageBoxButtons.OK, RadMessageIcon.None, MessageBoxDefaultButton.Button1);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => Show(null, text, caption, buttons, RadMessageIcon.None, MessageBoxDefaultButton.Button1);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon) => Show(null, text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon, MessageBoxDefaultButton defaultButton) => Show(null, text, caption, buttons, icon, defaultButton);

        private static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, RadMessageIcon icon, MessageBoxDefaultButton defaultButton)
        {
            instance?.Dispose();
            instance = new RadMessageBoxForm(text, caption, buttons, icon, defaultButton);
            return owner == null ? instance.ShowDialog() : instance.ShowDialog(owner);
        }
    }
}
