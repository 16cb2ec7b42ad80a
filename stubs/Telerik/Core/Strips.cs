// Stand-in for the control library's status strip, its items, menus, context menu and desktop alert, over WinForms tool strips.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    /// <summary>Items of a strip or drop-down; each one is shown by the tool strip item it builds.</summary>
    public class RadItemOwnerCollection : IEnumerable<RadItem>
    {
        private readonly List<RadItem> items = new List<RadItem>();
        private readonly Dictionary<RadItem, ToolStripItem> shown = new Dictionary<RadItem, ToolStripItem>();
        private readonly Func<ToolStripItemCollection> target;

        internal RadItemOwnerCollection(Func<ToolStripItemCollection> target)
        {
            this.target = target;
        }

        public int Count => items.Count;

        public void Add(RadItem item)
        {
            items.Add(item);
            ToolStripItem stripItem = item.CreateToolStripItem();
            shown[item] = stripItem;
            target().Add(stripItem);
        }

        public void AddRange(params RadItem[] newItems)
        {
            foreach (RadItem item in newItems) Add(item);
        }

        public bool Remove(RadItem item)
        {
            if (!items.Remove(item)) return false;
            target().Remove(shown[item]);
            shown.Remove(item);
            return true;
        }

        internal ToolStripItem ShownBy(RadItem item) => shown[item];

        public IEnumerator<RadItem> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class RadLabelElement : RadItem
    {
        private ContentAlignment textAlignment = ContentAlignment.MiddleLeft;

        public ContentAlignment TextAlignment { get => textAlignment; set => Set(ref textAlignment, value); }
        /// <summary>
        /// Only stored: the status label here stays on one line, while the library's element wraps
        /// its text when this is set.
        /// </summary>
        public bool TextWrap { get; set; }

        internal override ToolStripItem CreateToolStripItem()
        {
            var item = new ToolStripStatusLabel();
            BindToolStripItem(item);
            item.TextAlign = textAlignment;
            Changed += (s, e) => item.TextAlign = textAlignment;
            return item;
        }
    }

    public class RadMenuItem : RadItem
    {
        private bool isChecked;

        public RadMenuItem() { }
        public RadMenuItem(string text) { Text = text; }

        public bool IsChecked { get => isChecked; set => Set(ref isChecked, value); }

        internal override ToolStripItem CreateToolStripItem()
        {
            var item = new ToolStripMenuItem();
            BindToolStripItem(item);
            item.Checked = isChecked;
            Changed += (s, e) => item.Checked = isChecked;
            return item;
        }
    }

    public class CommandBarSeparator : RadItem
    {
        public bool VisibleInOverflowMenu { get; set; }

        internal override ToolStripItem CreateToolStripItem() => new ToolStripSeparator();
    }

    public class CommandBarRowElement : RadItem
    {
    }

    public class RadSplitButtonElement : RadButtonElement
    {
        private ToolStripSplitButton button;

        public RadSplitButtonElement()
        {
            Items = new RadItemOwnerCollection(() => (button ?? (button = new ToolStripSplitButton())).DropDownItems);
        }

        public RadItemOwnerCollection Items { get; }
        /// <summary>
        /// These four are only stored; the library's element uses them for its arrow and drop-down,
        /// but the WinForms split button here does not.
        /// </summary>
        public RadDirection DropDownDirection { get; set; }
        public bool ExpandArrowButton { get; set; }
        public bool ShowArrow { get; set; }
        public Size ArrowButtonMinSize { get; set; }
        public RadItem DefaultItem { get; set; }

        internal override ToolStripItem CreateToolStripItem()
        {
            if (button == null) button = new ToolStripSplitButton();
            BindToolStripItem(button);
            ApplyToToolStripItem(button);
            Changed += (s, e) => ApplyToToolStripItem(button);
            // Here a click on the button part opens the drop-down and DefaultItem is unused; in
            // the library that click performs DefaultItem's click.
            button.ButtonClick += (s, e) => button.ShowDropDown();
            return button;
        }
    }

    public class RadStatusStrip : StatusStrip, ISupportInitialize
    {
        private RootRadElement root;

        public RadStatusStrip()
        {
            Items = new RadItemOwnerCollection(() => base.Items);
        }

        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public new RadItemOwnerCollection Items { get; }

        /// <summary>A sprung item takes the width the others leave.</summary>
        public void SetSpring(RadItem item, bool spring)
        {
            // Only a label springs here; other items are left as they are, while the library lets
            // any item spring.
            if (Items.ShownBy(item) is ToolStripStatusLabel label) label.Spring = spring;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class RadContextMenu : Component
    {
        private readonly ContextMenuStrip menu = new ContextMenuStrip();

        public RadContextMenu() { Items = new RadItemOwnerCollection(() => menu.Items); }
        public RadContextMenu(IContainer container) : this() { container.Add(this); }

        public RadItemOwnerCollection Items { get; }

        public void Show(Control control, Point location) => menu.Show(control, location);

        protected override void Dispose(bool disposing)
        {
            if (disposing) menu.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A small borderless window at the bottom right of the screen with a caption and a text; it closes on click or after a while.</summary>
    public class RadDesktopAlert : Component
    {
        private Form shown;

        public RadDesktopAlert() { }
        public RadDesktopAlert(IContainer container) { container.Add(this); }

        public float Opacity { get; set; } = 1;
        /// <summary>
        /// Both are only stored: no options or pin button is shown here, while the library's alert
        /// shows them when set.
        /// </summary>
        public bool ShowOptionsButton { get; set; }
        public bool ShowPinButton { get; set; }
        public string CaptionText { get; set; }
        public string ContentText { get; set; }
        public int AutoCloseDelay { get; set; } = 10;

        public void Show()
        {
            shown?.Dispose();
            var form = new Form
            {
                FormBorderStyle = FormBorderStyle.FixedToolWindow,
                ShowInTaskbar = false,
                TopMost = true,
                StartPosition = FormStartPosition.Manual,
                Size = new Size(330, 120),
                Text = CaptionText ?? string.Empty,
                Opacity = Opacity
            };
            var label = new Label { Text = ContentText ?? string.Empty, Dock = DockStyle.Fill, Padding = new Padding(8) };
            label.Click += (s, e) => form.Close();
            form.Controls.Add(label);
            Rectangle area = Screen.PrimaryScreen.WorkingArea;
            form.Location = new Point(area.Right - form.Width - 10, area.Bottom - form.Height - 10);
            var timer = new Timer { Interval = AutoCloseDelay * 1000 };
            timer.Tick += (s, e) => form.Close();
            form.FormClosed += (s, e) => timer.Dispose();
            shown = form;
            form.Show();
            timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) shown?.Dispose();
            base.Dispose(disposing);
        }
    }
}
