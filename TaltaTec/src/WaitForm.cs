/*
 * Shows one shared status window with a waiting bar while the program works, and removes it on
 * request from any thread. StartWaiting creates the instance under a lock, optionally sizes and
 * places it over a parent form, and disables that parent from when the window is shown until it is
 * disposed. StopWaiting disposes the window, on its own thread when called from elsewhere. Prompt
 * reads or changes the bar text, and IsWaiting reports whether a window exists; the Disposed
 * handler clears the shared field so a later start can create a new window.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using JetBrains.Annotations;
using Telerik.WinControls.UI;

namespace TaltaTec
{
    /// <summary>
    /// A form that is shown as a status indicator while QL is doing something.
    /// </summary>
    public partial class WaitForm : RadForm
    {
        #region Support for multiple close actions, locking on the singleton.

        /// <summary>
        /// Serializes creating and disposing the shared window between StartWaiting and
        /// StopWaiting.
        /// </summary>
        private static readonly object LockThis = new object();

        #endregion Support for multiple close actions, locking on the singleton.

        #region Singleton.

        /// <summary>
        /// Holds the shown window or null; volatile so IsWaiting and Prompt, which read it without
        /// the lock, see the latest value.
        /// </summary>
        private static volatile WaitForm instance;

        #endregion Singleton.

        private System.ComponentModel.IContainer components;
        private RadWaitingBar WaitingBar;
        private PictureBox logoPictureBox;
        private RadLabel CloseBoxLabel;
        private RadPanel radPanel1;

        private WaitForm()
        {
            InitializeComponent();
        }

        #region Properties.

        public static bool IsWaiting
        {
            get { return (instance != null); }
        }

        public static string Prompt
        {
            get { return ((instance != null) && (instance.WaitingBar != null)) ? instance.WaitingBar.Text : string.Empty; }
            set
            {
                // Does nothing when no window exists or the text is ordinally equal; from another
                // thread the change is queued with BeginInvoke and applied later.
                if ((instance != null) && (instance.WaitingBar != null) && (string.CompareOrdinal(value, instance.WaitingBar.Text) != 0))
                {
                    if (instance.InvokeRequired)
                    {
                        instance.BeginInvoke((MethodInvoker) (() => instance.WaitingBar.Text = value));
                    }
                    else
                    {
                        instance.WaitingBar.Text = value;
                    }
                }
            }
        }

        #endregion Properties.

        #region Methods.

        public static void StartWaiting([NotNull] string prompt, [CanBeNull] Form parentForm = null, bool closeBoxEnabled = false)
        {
            if (prompt == null)
            {
                throw new ArgumentNullException("prompt");
            }

            bool haveLock = false;

            try
            {
                // A zero timeout means a start that finds the lock taken returns at once without
                // showing anything, and a start while a window already exists changes neither the
                // window nor its prompt.
                Monitor.TryEnter(LockThis, 0, ref haveLock);

                if (haveLock && (instance == null))
                {
                    instance = new WaitForm();

                    // Clearing the field on dispose turns IsWaiting false and lets the next
                    // StartWaiting build a fresh window, whether the window went away through
                    // StopWaiting or the close box.
                    instance.Disposed += (sender, args) => instance = null;

                    Form owner = null;

                    instance.StartPosition = FormStartPosition.CenterScreen;

                    if ((parentForm != null) && !parentForm.IsDisposed && !parentForm.Disposing)
                    {
                        if (parentForm.InvokeRequired)
                        {
                            // Such a parent is ignored, so the window is centered on screen with
                            // no owner, and the parent stays enabled.
                            TaltaTecTrace.TraceDebug("StartWaiting called with parent not on its own thread");
                        }
                        else
                        {
                            owner = parentForm;

                            instance.Shown += (o, args) => parentForm.Enabled = false;
                            instance.Disposed += (o, args) => parentForm.Enabled = true;

                            // Match the parent form width, at least to our minimum size.
                            instance.Width = parentForm.Width <= instance.MinimumSize.Width ? instance.MinimumSize.Width : parentForm.Width;

                            // Start centered in the parent form.
                            instance.StartPosition = FormStartPosition.Manual;
                            // Centers vertically on the parent; for a parent at Y=100 with height
                            // 600 and a window 100 high, y = 100 + (300 - 50) = 350.
                            int y = parentForm.Location.Y + ((parentForm.Height / 2) - (instance.Height / 2));
                            instance.Location = new Point(parentForm.Location.X, y);
                        }
                    }

                    instance.CloseBoxLabel.Visible = closeBoxEnabled;
                    instance.WaitingBar.Text = prompt;
                    instance.Show(owner);
                }
            }
            finally
            {
                if (haveLock)
                {
                    Monitor.Exit(LockThis);
                }
            }
        }

        public static void StopWaiting()
        {
            bool haveLock = false;

            try
            {
                // Wait for the lock, so a stop that overlaps a start on another thread closes
                // the window once the start has shown it.
                Monitor.Enter(LockThis, ref haveLock);

                if (haveLock && (instance != null))
                {
                    // Disposed, not closed: Mono closes no form while another modal one, such as the
                    // parent dialog, is the active window, so the window stayed and its parent disabled.
                    if (instance.InvokeRequired)
                    {
                        // BeginInvoke returns at once, so the lock is released before the disposal
                        // runs on the window's thread.
                        instance.BeginInvoke((MethodInvoker) (instance.Dispose));
                    }
                    else
                    {
                        instance.Dispose();
                    }
                }
            }
            finally
            {
                if (haveLock)
                {
                    Monitor.Exit(LockThis);
                }
            }
        }

        #endregion Methods.

        #region Event handlers.

        private void WaitForm_Load(object sender, EventArgs e)
        {
            Text = Properties.Settings.Default.ApplicationName;
        }

        /// <summary>
        /// Runs the bar's animation only while the form is visible.
        /// </summary>
        private void WaitForm_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                WaitingBar.StartWaiting();
            }
            else
            {
                WaitingBar.StopWaiting();
            }
        }

        private void CloseBoxLabel_Click(object sender, EventArgs e)
        {
            // Closing a form shown without ShowDialog also disposes it, so the Disposed handlers
            // clear the shared field and re-enable the parent.
            Close();
        }

        #endregion Event handlers.

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on explicit disposal, not when finalizing.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }
    }
}
