using System;
using System.Windows.Forms;

namespace TaltaTec
{
    /// <summary>
    /// Window helpers, done through Windows Forms so that they also work where the Windows API is absent.
    /// </summary>
    internal static class WinApi
    {
        /// <summary>
        /// Restores the window if it is minimized and brings it to the front.
        /// </summary>
        public static void ShowToFront(IntPtr window)
        {
            Form form = Control.FromHandle(window) as Form;
            if (form == null)
            {
                return;
            }

            if (form.WindowState == FormWindowState.Minimized)
            {
                form.WindowState = FormWindowState.Normal;
            }
            form.Show();
            form.BringToFront();
            form.Activate();
        }
    }
}
