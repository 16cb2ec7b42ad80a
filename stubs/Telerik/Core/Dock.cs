// Stand-in for the control library's dock: the main window's MDI children shown as tabs of a document container.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls.UI.Docking
{
    public enum DockType { ToolWindow, Document }
    public enum AutoHideAnimateMode { None, AnimateShow, AnimateHide, Both }

    /// <summary>Holds the tabs that the dock's windows show in.</summary>
    public class DocumentContainer : SplitPanel
    {
        internal readonly TabControl Tabs = new TabControl { Dock = DockStyle.Fill };

        public DocumentContainer()
        {
            Controls.Add(Tabs);
        }

        public int SplitterWidth { get; set; }
    }

    /// <summary>
    /// Takes the forms whose MdiParent is its own form into tabs of its main document container (the MDI client
    /// area of that form stays hidden behind the form's panels), and gives them back through MdiChildren.
    /// </summary>
    public class RadDock : RadSplitContainer
    {
        private readonly Dictionary<Form, TabPage> hosted = new Dictionary<Form, TabPage>();
        private DocumentContainer mainDocumentContainer;
        private Form mdiForm;

        public bool AutoDetectMdiChildren { get; set; }
        public DockType MdiChildrenDockType { get; set; }
        public bool AllowShowFocusCues { get; set; }
        public AutoHideAnimateMode AutoHideAnimation { get; set; }
        public bool IsCleanUpTarget { get; set; }

        public DocumentContainer MainDocumentContainer
        {
            get
            {
                if (mainDocumentContainer == null)
                {
                    mainDocumentContainer = new DocumentContainer();
                    Controls.Add(mainDocumentContainer);
                }
                return mainDocumentContainer;
            }
            set => mainDocumentContainer = value;
        }

        /// <summary>A copy of the hosted forms, so callers may close them while going through it.</summary>
        public Form[] MdiChildren => hosted.Keys.ToArray();

        public void ActivateMdiChild(Form form)
        {
            if (form == null || form.IsDisposed) return;
            Host(form);
            if (hosted.TryGetValue(form, out TabPage page)) MainDocumentContainer.Tabs.SelectedTab = page;
            form.Activate();
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            Form form = FindForm();
            if (form == null || form == mdiForm) return;
            if (mdiForm != null) mdiForm.MdiChildActivate -= OnMdiChildActivate;
            mdiForm = form;
            mdiForm.MdiChildActivate += OnMdiChildActivate;
        }

        private void OnMdiChildActivate(object sender, EventArgs e)
        {
            Form child = mdiForm.ActiveMdiChild;
            if (AutoDetectMdiChildren && child != null) BeginInvoke(new Action(() => Host(child)));
        }

        private void Host(Form form)
        {
            if (hosted.ContainsKey(form) || form.IsDisposed || form.MdiParent == null || form.MdiParent != FindForm()) return;
            var page = new TabPage(form.Text);
            hosted[form] = page;
            bool visible = form.Visible;
            form.MdiParent = null;
            form.TopLevel = false;
            form.WindowState = FormWindowState.Normal;
            form.Dock = DockStyle.Fill;
            page.Controls.Add(form);
            MainDocumentContainer.Tabs.TabPages.Add(page);
            MainDocumentContainer.Tabs.SelectedTab = page;
            form.TextChanged += (s, e) => page.Text = form.Text;
            form.FormClosed += (s, e) =>
            {
                hosted.Remove(form);
                MainDocumentContainer.Tabs.TabPages.Remove(page);
                page.Dispose();
            };
            if (visible) form.Show();
        }
    }
}

// The files name these namespaces in usings only; a namespace shows in an assembly only through a type in it.
namespace Telerik.WinControls.UI.Data
{
    internal static class NamespaceMarker { }
}

namespace Telerik.WinControls.Paint
{
    internal static class NamespaceMarker { }
}
