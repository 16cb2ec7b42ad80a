// Stand-in for the control library's list view: one row control per data item, built from the row's visual item elements.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public class ListViewDataItem
    {
        private string text;
        private Image image;

        public ListViewDataItem() { }
        public ListViewDataItem(string text) { this.text = text; }

        public string Text { get => text; set { text = value; VisualItem?.Synchronize(); } }
        public Image Image { get => image; set { image = value; VisualItem?.Synchronize(); } }
        public object Tag { get; set; }

        /// <summary>The row element showing this item, while it is in a list view.</summary>
        internal SimpleListViewVisualItem VisualItem { get; set; }
        internal Control Row { get; set; }
    }

    /// <summary>A row: shows its own image and text (unless cleared) and then its child elements.</summary>
    public class SimpleListViewVisualItem : LightVisualElement
    {
        public ListViewDataItem Data { get; private set; }

        internal void Attach(ListViewDataItem data)
        {
            Data = data;
            data.VisualItem = this;
            Synchronize();
        }

        internal void Synchronize()
        {
            if (Data != null) SynchronizeProperties();
        }

        protected virtual void SynchronizeProperties()
        {
            Text = Data.Text;
            Image = Data.Image;
        }

        internal override Control CreateView(ToolTip toolTip)
        {
            var row = new FlowLayoutPanel { AutoSize = true, AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink, WrapContents = false };
            var ownImage = new PictureBox { SizeMode = PictureBoxSizeMode.AutoSize };
            var ownText = new Label { AutoSize = true };
            row.Controls.Add(ownImage);
            row.Controls.Add(ownText);
            AddChildViews(row, toolTip);
            Bind(row, null, () =>
            {
                ownText.Text = Text;
                ownText.Visible = !string.IsNullOrEmpty(Text);
                ownImage.Image = Image;
                ownImage.Visible = Image != null;
                row.BackColor = DrawFill && !BackColor.IsEmpty ? BackColor : Color.Transparent;
                row.BorderStyle = DrawBorder ? BorderStyle.FixedSingle : BorderStyle.None;
            });
            return row;
        }
    }

    public class ListViewVisualItemCreatingEventArgs : EventArgs
    {
        public ListViewVisualItemCreatingEventArgs(SimpleListViewVisualItem visualItem) { VisualItem = visualItem; }
        public SimpleListViewVisualItem VisualItem { get; set; }
    }

    public delegate void ListViewVisualItemCreatingEventHandler(object sender, ListViewVisualItemCreatingEventArgs e);

    public class ToolTipTextNeededEventArgs : EventArgs
    {
        public ToolTipTextNeededEventArgs(string toolTipText) { ToolTipText = toolTipText; }
        public string ToolTipText { get; set; }
    }

    public delegate void ToolTipTextNeededEventHandler(object sender, ToolTipTextNeededEventArgs e);

    public class ListViewDataItemCollection : Collection<ListViewDataItem>
    {
        private readonly RadListView owner;

        internal ListViewDataItemCollection(RadListView owner) { this.owner = owner; }

        public void AddRange(params ListViewDataItem[] items)
        {
            foreach (var item in items) Add(item);
        }

        protected override void InsertItem(int index, ListViewDataItem item)
        {
            base.InsertItem(index, item);
            owner.AddRow(item, index);
        }

        protected override void RemoveItem(int index)
        {
            owner.RemoveRow(this[index]);
            base.RemoveItem(index);
        }

        protected override void ClearItems()
        {
            foreach (var item in this) owner.RemoveRow(item);
            base.ClearItems();
        }
    }

    public class ComponentBehavior
    {
        public ToolTip ToolTip { get; } = new ToolTip();
    }

    public class ComponentTreeHandler
    {
        public ComponentBehavior Behavior { get; } = new ComponentBehavior();
    }

    public class RadElementTree
    {
        public ComponentTreeHandler ComponentTreeHandler { get; } = new ComponentTreeHandler();
    }

    /// <summary>A scrolling column of rows. Each data item gets a visual item (VisualItemCreating may give its own), shown as controls.</summary>
    public class RadListView : FlowLayoutPanel, ISupportInitialize
    {
        private RootRadElement root;
        private ListViewDataItem selectedItem;

        public RadListView()
        {
            // Each data item gets its own WinForms row control here, and every row is kept alive;
            // the library's RadListView draws its rows and reuses a small set of visual items as
            // the list scrolls.
            FlowDirection = FlowDirection.TopDown;
            WrapContents = false;
            AutoScroll = true;
            Items = new ListViewDataItemCollection(this);
        }

        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public ListViewDataItemCollection Items { get; }
        public RadElementTree ElementTree { get; } = new RadElementTree();
        public bool ShowItemToolTips { get; set; }
        public Size ItemSize { get; set; } = new Size(200, 20);
        public int ItemSpacing { get; set; }
        /// <summary>
        /// AllowEdit, AllowRemove and the column and grid-line settings are only stored; in the
        /// library, AllowEdit lets the user edit an item's text and AllowRemove lets the Delete key
        /// remove the selected item, which never happens here.
        /// </summary>
        public bool AllowEdit { get; set; }
        public bool AllowRemove { get; set; }
        public bool AllowColumnReorder { get; set; }
        public bool AllowColumnResize { get; set; }
        public bool ShowColumnHeaders { get; set; }
        public bool ShowGridLines { get; set; }
        public bool SelectLastAddedItem { get; set; }

        public ListViewDataItem SelectedItem
        {
            get => selectedItem;
            set
            {
                if (selectedItem?.Row != null) selectedItem.Row.BackColor = Color.Transparent;
                selectedItem = value;
                if (selectedItem?.Row != null) selectedItem.Row.BackColor = SystemColors.Highlight;
            }
        }

        public event ListViewVisualItemCreatingEventHandler VisualItemCreating;
        public event ToolTipTextNeededEventHandler ToolTipTextNeeded;

        public void BeginInit() { }
        public void EndInit() { }

        internal void AddRow(ListViewDataItem item, int index)
        {
            // A new visual item is made for every data item added, so VisualItemCreating fires
            // once per item here, while the library raises it only when it needs another row
            // element for display.
            var args = new ListViewVisualItemCreatingEventArgs(new SimpleListViewVisualItem());
            VisualItemCreating?.Invoke(this, args);
            SimpleListViewVisualItem visual = args.VisualItem;
            visual.Attach(item);
            Control row = visual.CreateView(ElementTree.ComponentTreeHandler.Behavior.ToolTip);
            row.MinimumSize = new Size(ItemSize.Width, ItemSize.Height);
            row.Margin = new Padding(0, 0, 0, ItemSpacing);
            item.Row = row;
            WireRow(row, item, visual);
            Controls.Add(row);
            Controls.SetChildIndex(row, index);
            if (SelectLastAddedItem) SelectedItem = item;
        }

        internal void RemoveRow(ListViewDataItem item)
        {
            if (item == selectedItem) SelectedItem = null;
            if (item.Row != null)
            {
                Controls.Remove(item.Row);
                item.Row.Dispose();
            }
            item.Row = null;
            item.VisualItem = null;
        }

        /// <summary>Clicks on the row and its labels select the item; hovering asks for the row's tool tip.</summary>
        private void WireRow(Control control, ListViewDataItem item, SimpleListViewVisualItem visual)
        {
            if (control is ButtonBase) return;
            control.MouseDown += (s, e) => SelectedItem = item;
            control.MouseEnter += (s, e) =>
            {
                if (!ShowItemToolTips || ToolTipTextNeeded == null) return;
                var args = new ToolTipTextNeededEventArgs(null);
                ToolTipTextNeeded(visual, args);
                ElementTree.ComponentTreeHandler.Behavior.ToolTip.SetToolTip(control, args.ToolTipText);
            };
            foreach (Control child in control.Controls) WireRow(child, item, visual);
        }
    }
}
