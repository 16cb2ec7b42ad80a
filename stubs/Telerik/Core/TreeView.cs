// Stand-in for the control library's tree view with check boxes: nodes shown by a WinForms TreeView, each drawn from its node element.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Telerik.WinControls.Primitives;

namespace Telerik.WinControls.UI
{
    public enum CheckType { None, CheckBox, RadioButton }

    public class RadTreeNodeCollection : Collection<RadTreeNode>
    {
        private readonly RadTreeNode ownerNode;
        private readonly RadTreeView ownerTree;

        internal RadTreeNodeCollection(RadTreeNode ownerNode, RadTreeView ownerTree)
        {
            this.ownerNode = ownerNode;
            this.ownerTree = ownerTree;
        }

        /// <summary>The node with this name, or null.</summary>
        public RadTreeNode this[string name] => this.FirstOrDefault(n => n.Name == name);

        private TreeNodeCollection Shown => ownerTree != null ? ownerTree.ViewNodes : ownerNode.View?.Nodes;

        protected override void InsertItem(int index, RadTreeNode item)
        {
            base.InsertItem(index, item);
            item.Parent = ownerNode;
            RadTreeView tree = ownerTree ?? ownerNode.TreeView;
            if (tree != null) tree.Attach(item, Shown, index);
        }

        protected override void RemoveItem(int index)
        {
            RadTreeNode item = this[index];
            base.RemoveItem(index);
            item.Parent = null;
            item.Detach();
        }

        protected override void ClearItems()
        {
            foreach (RadTreeNode item in this.ToList())
            {
                item.Parent = null;
                item.Detach();
            }
            base.ClearItems();
        }
    }

    public class RadTreeNode
    {
        private bool isChecked, expanded, enabled = true;
        private string text = string.Empty;

        public RadTreeNode()
        {
            Nodes = new RadTreeNodeCollection(this, null);
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public CheckType CheckType { get; set; }
        /// <summary>
        /// Only stored: node text is drawn from the left of the line here, while the library aligns
        /// it by this value.
        /// </summary>
        public ContentAlignment TextAlignment { get; set; }
        public RadTreeNode Parent { get; internal set; }
        public RadTreeNodeCollection Nodes { get; }

        internal TreeNode View { get; private set; }
        internal RadTreeView TreeView { get; private set; }
        internal TreeNodeElement Element { get; private set; }

        public string Text
        {
            get => text;
            set
            {
                text = value ?? string.Empty;
                TreeView?.Refresh(this);
            }
        }

        /// <summary>Setting a new value raises the tree's NodeCheckedChanged.</summary>
        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value) return;
                isChecked = value;
                if (TreeView == null) return;
                TreeView.OnUiThread(() => View.Checked = value);
                TreeView.OnNodeChecked(this);
            }
        }

        public bool Expanded
        {
            get => expanded;
            set
            {
                expanded = value;
                if (View != null) TreeView.OnUiThread(() => { if (value) View.Expand(); else View.Collapse(); });
            }
        }

        public bool Enabled
        {
            get => enabled;
            set
            {
                enabled = value;
                if (View != null) TreeView.OnUiThread(() => View.ForeColor = value ? Color.Empty : SystemColors.GrayText);
            }
        }

        internal void Attach(RadTreeView tree, TreeNode view, TreeNodeElement element)
        {
            TreeView = tree;
            View = view;
            Element = element;
            view.Tag = this;
            view.Checked = isChecked;
            if (!enabled) view.ForeColor = SystemColors.GrayText;
        }

        internal void Detach()
        {
            foreach (RadTreeNode child in Nodes) child.Detach();
            if (View != null && TreeView != null) TreeView.OnUiThread(View.Remove);
            View = null;
            TreeView = null;
            Element = null;
        }
    }

    /// <summary>Shows a node: its content element draws it.</summary>
    public class TreeNodeElement : LightVisualElement
    {
        public RadTreeNode Data { get; internal set; }
        public TreeNodeContentElement ContentElement { get; private set; }

        protected override void CreateChildElements()
        {
            ContentElement = CreateContentElement();
            ContentElement.NodeElement = this;
            Children.Add(ContentElement);
        }

        protected virtual TreeNodeContentElement CreateContentElement() => new TreeNodeContentElement();
    }

    public class TreeNodeContentElement : LightVisualElement
    {
        public TreeNodeElement NodeElement { get; internal set; }

        /// <summary>Takes the node's values into the elements; by default the node's Text.</summary>
        public virtual void Synchronize()
        {
            Text = NodeElement.Data.Text;
        }
    }

    public class TreeNodeCheckedEventArgs : EventArgs
    {
        public TreeNodeCheckedEventArgs(RadTreeNode node) { Node = node; }
        public RadTreeNode Node { get; }
    }

    public delegate void TreeNodeCheckedEventHandler(object sender, TreeNodeCheckedEventArgs e);

    public class CreateTreeNodeElementEventArgs : EventArgs
    {
        public CreateTreeNodeElementEventArgs(RadTreeNode node) { Node = node; }
        public RadTreeNode Node { get; }
        public TreeNodeElement NodeElement { get; set; }
    }

    public delegate void CreateTreeNodeElementEventHandler(object sender, CreateTreeNodeElementEventArgs e);

    /// <summary>
    /// A WinForms tree view with check boxes. Each node gets a node element (CreateNodeElement may give its own);
    /// the node's line shows the content element's colour boxes and texts.
    /// </summary>
    public class RadTreeView : TreeView, ISupportInitialize
    {
        private RootRadElement root;

        public RadTreeView()
        {
            Nodes = new RadTreeNodeCollection(null, this);
            DrawMode = TreeViewDrawMode.OwnerDrawText;
        }

        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public new RadTreeNodeCollection Nodes { get; }
        /// <summary>
        /// Only stored: nodes get no extra spacing here, unlike the library's tree, which spaces
        /// nodes by this value.
        /// </summary>
        public int SpacingBetweenNodes { get; set; }

        internal TreeNodeCollection ViewNodes => base.Nodes;

        public event TreeNodeCheckedEventHandler NodeCheckedChanged;
        public event CreateTreeNodeElementEventHandler CreateNodeElement;

        public void BeginInit() { }
        public void EndInit() { }

        internal void OnUiThread(Action action) => RadControlHelper.OnUiThread(this, action);

        internal void OnNodeChecked(RadTreeNode node) => NodeCheckedChanged?.Invoke(this, new TreeNodeCheckedEventArgs(node));

        internal void Attach(RadTreeNode node, TreeNodeCollection into, int index)
        {
            var args = new CreateTreeNodeElementEventArgs(node);
            // Here the event is raised once for each node as it is attached, and the element stays
            // with that node; the library reuses elements for the nodes in view.
            CreateNodeElement?.Invoke(this, args);
            TreeNodeElement element = args.NodeElement ?? new TreeNodeElement();
            element.Data = node;
            var view = new TreeNode();
            // Only CheckBox turns check boxes on, and then for every node, because the WinForms
            // switch covers the whole tree; the library shows each node's own check type, radio
            // buttons too.
            if (node.CheckType == CheckType.CheckBox) CheckBoxes = true;
            node.Attach(this, view, element);
            into.Insert(index, view);
            for (int i = 0; i < node.Nodes.Count; i++) Attach(node.Nodes[i], view.Nodes, i);
            Refresh(node);
            if (node.Expanded) view.Expand();
        }

        /// <summary>Lets the content element take the node's values, and sizes the line for what it shows.</summary>
        internal void Refresh(RadTreeNode node)
        {
            if (node.View == null) return;
            OnUiThread(() =>
            {
                if (node.View == null) return;
                node.Element.ContentElement.Synchronize();
                node.View.Text = new string(' ', 6) + string.Join("  ", ShownTexts(node.Element.ContentElement));
                Invalidate();
            });
        }

        private static System.Collections.Generic.IEnumerable<string> ShownTexts(RadElement element)
        {
            if (!element.IsShown) yield break;
            if (!string.IsNullOrEmpty(element.Text)) yield return element.Text;
            foreach (RadElement child in element.Children)
                foreach (string text in ShownTexts(child)) yield return text;
        }

        protected override void OnAfterCheck(TreeViewEventArgs e)
        {
            base.OnAfterCheck(e);
            if (e.Node.Tag is RadTreeNode node) node.Checked = e.Node.Checked;
        }

        /// <summary>
        /// Here only fill boxes and texts are drawn, in one row; element layout, images and
        /// alignment are not used, whereas the library lays out and paints the whole element tree.
        /// </summary>
        protected override void OnDrawNode(DrawTreeNodeEventArgs e)
        {
            var node = e.Node.Tag as RadTreeNode;
            if (node?.Element == null || e.Bounds.IsEmpty)
            {
                e.DrawDefault = true;
                return;
            }
            Rectangle bounds = e.Bounds;
            bool selected = (e.State & TreeNodeStates.Selected) != 0;
            using (var back = new SolidBrush(selected ? SystemColors.Highlight : BackColor)) e.Graphics.FillRectangle(back, bounds);
            Color fore = selected ? SystemColors.HighlightText : node.Enabled ? ForeColor : SystemColors.GrayText;
            int x = bounds.Left + 2;
            Paint(e.Graphics, node.Element.ContentElement, ref x, bounds, fore);
        }

        /// <summary>Draws the shown elements left to right: fills as boxes, texts as text.</summary>
        private void Paint(Graphics g, RadElement element, ref int x, Rectangle bounds, Color fore)
        {
            if (!element.IsShown) return;
            if (element is FillPrimitive fill)
            {
                Size size = fill.Size.IsEmpty ? new Size(12, 12) : fill.Size;
                var box = new Rectangle(x, bounds.Top + (bounds.Height - size.Height) / 2, size.Width, size.Height);
                fill.Paint(g, box);
                x += size.Width + 4;
                return;
            }
            if (!string.IsNullOrEmpty(element.Text))
            {
                Color color = element.ForeColor.IsEmpty ? fore : element.ForeColor;
                TextRenderer.DrawText(g, element.Text, Font, new Point(x, bounds.Top + (bounds.Height - Font.Height) / 2), color);
                x += TextRenderer.MeasureText(element.Text, Font).Width + 4;
            }
            foreach (RadElement child in element.Children) Paint(g, child, ref x, bounds, fore);
        }
    }
}
