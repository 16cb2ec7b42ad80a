// Stand-in for the control library's dock: the main window's MDI children shown filling the dock's area, one in front.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Telerik.WinControls.UI.Docking
{
    public enum DockType { ToolWindow, Document }
    public enum AutoHideAnimateMode { None, AnimateShow, AnimateHide, Both }

    /// <summary>The area the dock's windows show in.</summary>
    public class DocumentContainer : SplitPanel
    {
        public int SplitterWidth { get; set; }
    }

    /// <summary>
    /// Shows the MDI children of its form over its own area: the form's MDI client area, which the form's panels
    /// would cover, is kept on top with the dock's bounds. MdiChildren gives those children back.
    /// </summary>
    public class RadDock : RadSplitContainer
    {
        private DocumentContainer mainDocumentContainer;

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

        /// <summary>A copy of the children, so callers may close them while going through it.</summary>
        public Form[] MdiChildren => FindForm()?.MdiChildren ?? new Form[0];

        public void ActivateMdiChild(Form form)
        {
            if (form == null || form.IsDisposed) return;
            PlaceMdiClient();
            // A window the dock takes in fills its area, as a docked window does.
            if (AutoDetectMdiChildren) form.WindowState = FormWindowState.Maximized;
            form.Activate();
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            PlaceMdiClient();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            PlaceMdiClient();
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            PlaceMdiClient();
        }

        private Form watchedForm;

        /// <summary>Puts the form's MDI client over the dock, now and whenever the form lays out or gets a control.</summary>
        private void PlaceMdiClient()
        {
            Form form = FindForm();
            if (form == null || !form.IsMdiContainer) return;
            if (watchedForm != form)
            {
                watchedForm = form;
                form.Layout += (s, e) => PlaceMdiClient();
                form.ControlAdded += (s, e) => PlaceMdiClient();
            }
            MdiClient client = form.Controls.OfType<MdiClient>().FirstOrDefault();
            if (client == null) return;
            Point offset = Point.Empty;
            for (Control c = this; c != null && c != form; c = c.Parent) offset.Offset(c.Left, c.Top);
            client.Dock = DockStyle.None;
            if (client.Bounds != new Rectangle(offset, Size)) client.Bounds = new Rectangle(offset, Size);
            if (form.Controls.GetChildIndex(client) != 0) client.BringToFront();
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
