// Stand-in for the library maker's error dialog: shows the exception in a plain message box.
using System;
using System.Windows.Forms;

namespace DALLEVIK.BugReporter
{
    public static class ShowExceptionDialog
    {
        /// <summary>When set, errors go to the trace instead of a dialog.</summary>
        public static bool Quiet { get; set; }

        public static void Display(Exception e, string title, bool fatal)
        {
            if (Quiet)
            {
                System.Diagnostics.Trace.TraceError("{0}: {1}", title, e);
                return;
            }

            MessageBox.Show(e.ToString(), title, MessageBoxButtons.OK, fatal ? MessageBoxIcon.Stop : MessageBoxIcon.Error);
        }
    }
}
