/*
 * Main window that finds attached instruments on a background timer, lists them in a side panel,
 * and opens download, configuration and file-view windows as children hosted in a dock. Load
 * registers the transport types named in settings with a serial-port manager, then a one-shot
 * timer runs discovery. Each pass finds transports until every registered type is present, then
 * finds instruments, and re-arms itself. Every pass pushes its results into the list on the UI
 * thread, adding or updating rows but never removing them. Spreadsheet and CSV exports are parsed
 * on a task into recorder readings and shown in their own windows. Closing stops the timer pass,
 * drains any file task, closes helper and child windows and saves window placement and known-good
 * ports.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using JetBrains.Annotations;
using LINQtoCSV;
using TaltaTec.Common;
using TaltaTec.Protocol.SLAP;
using Telerik.WinControls;
using Telerik.WinControls.Enumerations;
using Telerik.WinControls.Primitives;
using Telerik.WinControls.Themes;
using Telerik.WinControls.UI;
using Telerik.WinControls.UI.Docking;
using XlsFile = FlexCel.XlsAdapter.XlsFile;

#endregion

namespace TaltaTec
{
    /// <summary>
    /// A single live instance is published through staticInstance so background threads and other
    /// forms can reach it via GetInstance; most UI work that starts in discovery or file tasks is
    /// marshalled back onto its thread with Invoke or BeginInvoke.
    /// </summary>
    public class InstrumentDisplayForm : RadForm
    {
        #region Implementation

        // This class represents a row in the CSV file; a list of name/value pairs
        // Required by LINQtoCSV
        private class CsvDataRow : List<DataRowItem>, IDataRow { }

        /// <summary>
        /// Used as the re-arm interval of the discovery timer after its first pass, and as the
        /// millisecond wait limit for the file task and the stop task, both when closing and after
        /// opening a file.
        /// </summary>
        private const int DiscoverTimerFrequency = 10000; // ms

        /// <summary>
        /// Guards only the reads in GetInstance; OnFormClosingOrDisposing clears staticInstance
        /// without taking it.
        /// </summary>
        private static readonly object LockThis = new object();

        /// <summary>
        /// Set in the constructor and cleared when the form starts closing, has closed or is
        /// disposed; other code reads it only through GetInstance.
        /// </summary>
        private static InstrumentDisplayForm staticInstance;

        // The Debug Trace Listener Form
        private volatile DebugTraceListenerForm debugTraceListenerForm;

        // Set to true when all transports have been found
        // (prevents useless scanning / sleeping)
        private bool allTransportTypesFound;

        /// <summary>
        /// Single-shot (AutoReset false): each Elapsed pass restarts the timer itself at its end,
        /// so one pass never overlaps the next; Dispose disposes and nulls it, and the handler
        /// checks for null before re-arming.
        /// </summary>
        private System.Timers.Timer discoverInstrumentsTimer;

        // Set to true when the first instrument is found
        // (causes us to stop the splash screen)
        private bool initialInstrumentScanComplete;

        /// <summary>
        /// Created in Load from the serial-port manager; it stays null if transport setup throws
        /// there.
        /// </summary>
        private InstrumentManager instrumentManager;

        /// <summary>
        /// Counts every timer pass, including passes skipped because InUse is true; it is used only
        /// in trace messages.
        /// </summary>
        private int numScans;

        /// <summary>
        /// Holds the latest background file load or IR refresh so FormClosing can wait for it; each
        /// new one replaces the reference.
        /// </summary>
        private Task openDataFileTask;

        // Set to true when the timer thread is requested to stop
        private volatile bool stopTimerThread;

        // Set to true while the timer thread is running
        private volatile bool timerThreadActive;

        // Set to true when we are in the process of updating the instrument list
        // (causes us to ignore redundant update requests)
        private volatile bool updatingInstrumentList;

        #region Constructors

        /// <summary>
        /// The designer's mock rows are cleared here and the custom tooltip and visual-item
        /// handlers hooked. All three lifetime events clear the static instance, so GetInstance
        /// returns null from the first FormClosing on, even if that close is later cancelled.
        /// </summary>
        public InstrumentDisplayForm()
        {
            // Must come first: every control used below is created by this call.
            InitializeComponent();
            // Published before anything else runs, so GetInstance works for the rest of
            // construction and for everything that follows.
            staticInstance = this;
            staticInstance.FormClosed += (sender, args) => OnFormClosingOrDisposing();
            staticInstance.FormClosing += (sender, args) => OnFormClosingOrDisposing();
            staticInstance.Disposed += (sender, args) => OnFormClosingOrDisposing();
            ReportsButton.ButtonElement.ToolTipText = Properties.Resources.InstrumentDisplayForm_GraphButtonTooltip;
            // The icon follows the product mode; SteelheadOnly is tested first, so it wins if both
            // flags are set.
            if (Program.SteelheadOnly)
            {
                Icon = Properties.Resources.Common_Icon_Steelhead;
            }
            else if (Program.RadioOhmstikOnly)
            {
                Icon = Properties.Resources.Common_Icon_Ohmstik;
            }
            else
            {
                Icon = Properties.Resources.Common_Icon_Softlink;
            }
            StatusLabel.Text = string.Empty;
            // Removes the three mock rows that InitializeComponent adds for the designer.
            instrumentListView.Items.Clear();
            instrumentListView.ShowItemToolTips = true;
            instrumentListView.ToolTipTextNeeded += instrumentListView_ToolTipTextNeeded;
            instrumentListView.VisualItemCreating += instrumentListView_VisualItemCreating;
            // With auto-detect on, any form given this window as MdiParent is hosted by the dock,
            // as a tool window rather than a document.
            IsMdiContainer = true;
            dataDisplayDock.AutoDetectMdiChildren = true;
            dataDisplayDock.MdiChildrenDockType = DockType.ToolWindow;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Exposes the list to other classes; its rows are InstrumentUiDataItem objects whose Tag
        /// is the instrument or UI element they show.
        /// </summary>
        internal RadListView InstrumentListView => instrumentListView;

        /// <summary>
        /// True if any child form (i.e. a download is in progress)
        /// </summary>
        internal bool InUse
        {
            // Only RecorderDisplayForm children count, so an open Ohmstik window or any other
            // child never makes this true; while it is true, each discovery pass skips scanning
            // entirely and only re-arms the timer.
            get { return dataDisplayDock.MdiChildren.Any(child => child is RecorderDisplayForm && ((RecorderDisplayForm) child).InUse); }
        }

        #endregion

        /// <summary>
        /// Override WndProc to attempt activate the form when another instance of
        /// QuickLink is attempted to start.
        /// </summary>
        /// <param name="message"></param>
        protected override void WndProc(ref Message message)
        {
            //Respond to the intercepted message
            if (message.Msg == SingleInstance.WM_SHOWFIRSTINSTANCE)
            {
                // NOTE: There is still some garbage left over with this technique.
                // When a second instance of the application is started (using Explorer), it first
                // puts the "Application is already running" message box on top, but then the message box is
                // automatically closed and the first instance is activated.
                TaltaTecTrace.TraceInformation("Application opened again - activating window");

                Program.Activated = true;
                WinApi.ShowToFront(this.Handle);
            }

            // Base processing still runs for the show message as well as for every other message.
            base.WndProc(ref message);
        }

        // Get the instance of the user interface
        // This will return null if the window has been disposed, ensuring that this property
        // will never return a partially disposed instance
        internal static InstrumentDisplayForm GetInstance
        {
            // Returns null once the form is disposing or disposed, or after any closing event has
            // cleared the field, so callers must check for null on every use and must not assume
            // two reads return the same object.
            get
            {
                lock (LockThis)
                {
                    // Both checks are needed: Disposing is true while Dispose runs, IsDisposed
                    // only after it has finished.
                    if (staticInstance != null && !staticInstance.Disposing && !staticInstance.IsDisposed)
                    {
                        return staticInstance;
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Shared by FormClosing, FormClosed and Disposed; clearing the field is what turns
        /// GetInstance, ShowMessageBox and SetEnableStateForInstrumentsOnTransport into no-ops
        /// during shutdown.
        /// </summary>
        private static void OnFormClosingOrDisposing()
        {
            staticInstance = null;
        }

        /// <summary>
        /// Order matters: placement is restored, the theme menu built, and transports registered
        /// and the manager created before the wait form appears and the discovery timer starts,
        /// because every timer pass uses instrumentManager.
        /// </summary>
        private void InstrumentDisplayForm_Load(object sender, EventArgs e)
        {
            TaltaTecTrace.TraceDebug("InstrumentDisplayForm_Load START");

            Text = Properties.Settings.Default.ApplicationName;
            // Restores the saved bounds, falling back to centring when the saved rectangle does
            // not lie wholly inside one screen.
            RestoreLocation();

            // Setup the theme selection control
            foreach (string themeName in Program.GetAvailableThemes())
            {
                RadMenuItem menuItem = new RadMenuItem();
                menuItem.Text = themeName;
                menuItem.Click += ThemeSelectorMenuItem_Click;
                // Ordinal comparison, so a theme name that differs from the saved setting only in
                // case is left unchecked.
                menuItem.IsChecked = (String.CompareOrdinal(themeName, Properties.Settings.Default.TelerikThemeName) == 0);
                ThemeSelectorSplitButton.Items.Add(menuItem);
            }

            if (!Properties.Settings.Default.ShowThemeSelector)
            {
                // The split button is removed rather than hidden, so its theme items still exist
                // but cannot be reached.
                radStatusStrip1.Items.Remove(ThemeSelectorSplitButton);
            }

            // Configure transports
            try
            {
                TaltaTecTrace.TraceDebug("InstrumentDisplayForm_Load: Initializing SerialPortDeviceManager");
                // A missing setting becomes an empty list, so neither the manager nor the trace
                // loop below sees null; FormClosing writes the manager's list back into it.
                if (Properties.Settings.Default.KnownGoodComPorts == null)
                {
                    Properties.Settings.Default.KnownGoodComPorts = new StringCollection();
                }

                foreach (string port in Properties.Settings.Default.KnownGoodComPorts)
                {
                    TaltaTecTrace.TraceDebug(string.Format("Known-good port: {0}", port));
                }

                // The manager starts from the saved list of ports that answered before;
                // FormClosing reads its KnownGoodComPorts back into the settings.
                SerialPortDeviceManager serialPortDeviceManager = new SerialPortDeviceManager(Properties.Settings.Default.KnownGoodComPorts);

                // Every concrete subclass of TaltaTecTransport in that assembly is a candidate, but
                // only those whose simple type name appears in TransportsToLoad are registered.
                foreach (
                    Type type in
                        Assembly.GetAssembly(typeof (TaltaTecTransport)).GetTypes().Where(
                            t => (t.BaseType != null) && t.IsSubclassOf(typeof (TaltaTecTransport))))
                {
                    // Matching is on the simple type name; types with no entry are skipped
                    // silently, and an empty TransportsToLoad registers no transport types at all.
                    if (Properties.Settings.Default.TransportsToLoad.Contains(type.Name))
                    {
                        serialPortDeviceManager.AvailableDeviceTypes.Add(type);
                        TaltaTecTrace.TraceInformation(string.Format(Properties.Resources.InstrumentDisplayForm_Loading_support_for_transport, type));
                    }
                }

                // Reached only if everything above succeeded; any exception leaves
                // instrumentManager null.
                instrumentManager = new InstrumentManager(serialPortDeviceManager);
            }
            catch (ReflectionTypeLoadException exception)
            {
                // GetTypes throws ReflectionTypeLoadException when a dependency cannot load; each
                // loader message, plus the fusion log for a missing file when one exists, is
                // gathered into a single trace entry.
                StringBuilder errorInformation = new StringBuilder();
                foreach (Exception loaderException in exception.LoaderExceptions)
                {
                    errorInformation.AppendLine(loaderException.Message);
                    FileNotFoundException fileNotFoundException = loaderException as FileNotFoundException;
                    if (fileNotFoundException != null)
                    {
                        if (!string.IsNullOrEmpty(fileNotFoundException.FusionLog))
                        {
                            errorInformation.AppendLine("Fusion Log:");
                            errorInformation.AppendLine(fileNotFoundException.FusionLog);
                        }
                    }

                    errorInformation.AppendLine();
                }

                TaltaTecTrace.TraceError(errorInformation.ToString());
            }
            catch (Exception exception)
            {
                // Other failures are logged as critical, and loading still goes on to start the
                // timer.
                TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
            }

            // In Ohmstik-only mode the form is reduced to a host for the single RadioOhmstikForm
            // that UpdateInstrumentList opens.
            if (Program.RadioOhmstikOnly)
            {
                // Hide controls that are not relevant for Ohmstik
                radStatusStrip1.Visible = false; // No status strip
                InstrumentListCollapsiblePanel.Visible = false; // No instrument list
                InstrumentContextMenuStrip.Visible = false; // no download/configure options
                ReportsButton.Visible = false; // no reports button
            }

            // Spin until instruments are identified
            WaitForm.StartWaiting(Properties.Resources.InstrumentDisplayForm_Discovering_ports_and_instruments__Please_wait_a_moment, this, true);
            TaltaTecTrace.TraceDebug("InstrumentDisplayForm_Load: Starting timer");

            // The first pass fires after 100 ms so the form can finish loading; the handler sets
            // later passes to DiscoverTimerFrequency.
            discoverInstrumentsTimer = new System.Timers.Timer
            {
                Interval = 100, // 100 ms
                AutoReset = false
            };
            // Elapsed runs on a thread-pool thread rather than the UI thread, which is why list
            // updates go through InvokeUpdateInstrumentList.
            discoverInstrumentsTimer.Elapsed += DiscoverInstrumentsTimerOnElapsed;
            discoverInstrumentsTimer.Start();
        }

        /// <summary>
        /// Save the last known location of the window
        /// </summary>
        private void SaveLocation()
        {
            // When maximized or minimized, Location and Size describe that state, so RestoreBounds
            // is stored instead to keep the normal-state rectangle.
            switch (WindowState)
            {
                case FormWindowState.Normal:
                    Properties.Settings.Default.InstrumentDisplayForm_Location = Location;
                    Properties.Settings.Default.InstrumentDisplayForm_Size = Size;
                    Properties.Settings.Default.InstrumentDisplayForm_Maximized = false;
                    Properties.Settings.Default.InstrumentDisplayForm_Minimized = false;
                    break;
                case FormWindowState.Maximized:
                    Properties.Settings.Default.InstrumentDisplayForm_Location = RestoreBounds.Location;
                    Properties.Settings.Default.InstrumentDisplayForm_Size = RestoreBounds.Size;
                    Properties.Settings.Default.InstrumentDisplayForm_Maximized = true;
                    Properties.Settings.Default.InstrumentDisplayForm_Minimized = false;
                    break;
                default:
                    Properties.Settings.Default.InstrumentDisplayForm_Location = RestoreBounds.Location;
                    Properties.Settings.Default.InstrumentDisplayForm_Size = RestoreBounds.Size;
                    Properties.Settings.Default.InstrumentDisplayForm_Maximized = false;
                    Properties.Settings.Default.InstrumentDisplayForm_Minimized = true;
                    break;
            }

            // remember we have a saved location to restore from
            Properties.Settings.Default.InstrumentDisplayForm_LocationSaved = true;
            // Persists immediately instead of waiting for another save elsewhere.
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Restore the window to its last known position
        /// </summary>
        private void RestoreLocation()
        {
            // With nothing saved, the designer's size and centre-screen start position are kept,
            // unless the visibility check below fails.
            if (Properties.Settings.Default.InstrumentDisplayForm_LocationSaved)
            {
                // Normal bounds are applied before maximizing, so restoring the window later
                // returns it to the saved rectangle.
                if (Properties.Settings.Default.InstrumentDisplayForm_Maximized)
                {
                    Location = Properties.Settings.Default.InstrumentDisplayForm_Location;
                    Size = Properties.Settings.Default.InstrumentDisplayForm_Size;
                    WindowState = FormWindowState.Maximized;
                }
                else if (Properties.Settings.Default.InstrumentDisplayForm_Minimized)
                {
                    // A window saved while minimized comes back as Normal, so the application
                    // never starts minimized.
                    Location = Properties.Settings.Default.InstrumentDisplayForm_Location;
                    Size = Properties.Settings.Default.InstrumentDisplayForm_Size;
                    WindowState = FormWindowState.Normal;
                }
                else
                {
                    Location = Properties.Settings.Default.InstrumentDisplayForm_Location;
                    Size = Properties.Settings.Default.InstrumentDisplayForm_Size;
                    WindowState = FormWindowState.Normal;
                }
            }

            // Runs even when nothing was saved; a rectangle saved on a monitor that is no longer
            // attached fails the check and the window is centred.
            if (!EnsureVisible())
            {
                CenterToScreen();
            }
        }

        /// <summary>
        /// Check if form is visible on one of the screens
        /// </summary>
        /// <returns></returns>
        protected bool EnsureVisible()
        {
            // Requires the whole form inside a single screen's bounds, so a window straddling two
            // monitors counts as not visible and gets centred.
            return Screen.AllScreens.Any(screen => screen.Bounds.Contains(Bounds));
        }

        /// <summary>
        /// Shutdown order: keep the known-good ports, request the timer stop on a task, drain any
        /// file task, close helper and child windows, save placement, hide, then wait up to
        /// DiscoverTimerFrequency for the stop task. Any exception is logged and the close
        /// continues.
        /// </summary>
        private void InstrumentDisplayForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            try
            {
                // Only a SerialPortDeviceManager has a known-good port list to keep.
                SerialPortDeviceManager serialPortDeviceManager = instrumentManager.TransportManager as SerialPortDeviceManager;
                if (serialPortDeviceManager != null)
                {
                    Properties.Settings.Default.KnownGoodComPorts = ((SerialPortDeviceManager) instrumentManager.TransportManager).KnownGoodComPorts;
                    foreach (string port in Properties.Settings.Default.KnownGoodComPorts)
                    {
                        TaltaTecTrace.TraceDebug(string.Format("Saving known-good port: {0}", port));
                    }
                }

                // The stop runs on a task because StopTimerThread can poll for up to 20 s; the UI
                // thread tidies up meanwhile and waits for it at the end.
                Task stopThreadTask = Task.Factory.StartNew(StopTimerThread);

                // Gives a pending file load or IR refresh up to DiscoverTimerFrequency; the
                // reference is dropped on the next line either way.
                Utilities.WaitForTaskToComplete(openDataFileTask, "openDataFileTask", DiscoverTimerFrequency);
                openDataFileTask = null;
                StatusLabel.Text = Properties.Resources.InstrumentDisplayForm_Closing_serial_ports_and_cleaning_up;

                ReportsForm.CloseReportsForm();

                WaitForm.StopWaiting();

                if (debugTraceListenerForm != null)
                {
                    debugTraceListenerForm.Close();
                    debugTraceListenerForm = null;
                }

                // Children are left alone in Ohmstik-only mode: the Ohmstik window cancels its own
                // closing and calls Close on this form, so closing it here would only call Close
                // on this form again.
                if (!Program.RadioOhmstikOnly) {
                    foreach (Form childForm in dataDisplayDock.MdiChildren)
                    {
                        TaltaTecTrace.TraceInformation(string.Format("Closing form {0}", childForm.Name));
                        childForm.Close();
                    }
                }

                SaveLocation();

                // Hidden so the window disappears while the final wait for the timer runs.
                Hide();

                // Wait (for up to the timer frequency) for any timers to stop
                TaltaTecTrace.TraceDebug("Waiting for timer to stop...");
                // Returns after DiscoverTimerFrequency even if StopTimerThread is still polling;
                // the form then closes regardless.
                stopThreadTask.Wait(DiscoverTimerFrequency);
                TaltaTecTrace.TraceDebug("Timer stopped");
            }
            catch (Exception exception)
            {
                TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
            }
        }

        /// <summary>
        /// Subscribed only for the length of each timer pass, so additions or removals reported
        /// outside a pass do not reach the list.
        /// </summary>
        private void serialPortDeviceManager_InstrumentAdded([UsedImplicitly] object sender, EventArgs e)
        {
            TaltaTecTrace.TraceInformation(string.Format("serialPortDeviceManager_InstrumentAdded: {0}", e));
            InvokeUpdateInstrumentList();
        }

        private void serialPortDeviceManager_InstrumentRemoved([UsedImplicitly] object sender, EventArgs e)
        {
            TaltaTecTrace.TraceInformation(string.Format("serialPortDeviceManager_InstrumentRemoved: {0}", e));
            InvokeUpdateInstrumentList();
        }

        /// <summary>
        /// Callable from any thread: from a worker, Invoke blocks until the UI update finishes, so
        /// a timer pass sees the refreshed row count right after this returns.
        /// </summary>
        internal void InvokeUpdateInstrumentList()
        {
            if (instrumentListView.InvokeRequired)
            {
                instrumentListView.Invoke(new MethodInvoker(UpdateInstrumentList));
            }
            else
            {
                UpdateInstrumentList();
            }
        }

        private void UpdateInstrumentList()
        {
            // Guard against re-entry: a call that arrives while another is running returns at once
            // and is dropped, not queued; the next timer pass refreshes again.
            if (updatingInstrumentList)
            {
                // If we're updating the instrument list already, skip this operation
                return;
            }

            updatingInstrumentList = true;
            try
            {
                // The first GPS transport's first GpsInstrument, if there is one, is handed to
                // every Ohmstik instrument below that has none yet.
                GpsSerialPortDevice gpsSerialPortDevice = instrumentManager.TransportManager.Transports.ToList().OfType<GpsSerialPortDevice>().Select(transport => transport).FirstOrDefault();
                GpsInstrument gpsInstrument = gpsSerialPortDevice?.Instruments.OfType<GpsInstrument>().Select(instrument => instrument).FirstOrDefault();

                // ToList takes snapshots, so the loops iterate copies rather than the live
                // collections. Rows are added or updated here but never removed, so an instrument
                // that disappears keeps its row.
                foreach (TaltaTecTransport transport in instrumentManager.TransportManager.Transports.ToList())
                {
                    if (transport is RecorderXStickSerialPortDevice)
                    {
                        // Each radio instrument on an Xstick gets its own row and also
                        // synchronises its database on every refresh.
                        foreach (RadioInstrument radioInstrument in ((RecorderXStickSerialPortDevice) transport).RadioInstruments.ToList())
                        {
                            UpdateInstrumentListItem(radioInstrument);
                            radioInstrument.SynchRadioInstrumentDatabase();
                        }
                    }
                    else if (transport is IrSerialPortDevice)
                    {
                        // An IR port contributes at most one row, and none until an instrument has
                        // been resolved on it.
                        IrSerialPortDevice irSerialPortDevice = (IrSerialPortDevice) transport;
                        if(irSerialPortDevice.IrInstrument != null)
                            UpdateInstrumentListItem(irSerialPortDevice.IrInstrument);
                    }
                    else
                    {
                        // On the remaining transports only RadioOhmstikUi instruments get a row;
                        // other instrument types there are not listed by this loop.
                        foreach (TaltaTecInstrument instrument in transport.Instruments.ToList())
                        {
                            if (instrument is RadioOhmstikUi)
                            {
                                RadioOhmstikUi radioOhmstikUi = (RadioOhmstikUi)instrument;
                                // An existing Gps assignment is never replaced, only filled in
                                // when missing.
                                if ((gpsInstrument != null) && (radioOhmstikUi.Gps == null))
                                {
                                    radioOhmstikUi.Gps = gpsInstrument;
                                }

                                UpdateInstrumentListItem(instrument);

							    // In Ohmstik-only mode each refresh that lists an Ohmstik closes
							    // the wait form and opens its window or, once one is open, just
							    // activates it.
							    if (Program.RadioOhmstikOnly)
                            	{
                                	WaitForm.StopWaiting();
                                	ShowRadioOhmstikForm(instrument as RadioOhmstikUi);
                            	}
							}
						}
                    }
                }

                // The header follows the row count: 0 and 1 have their own strings, and 3 rows,
                // for example, format the plural string with 3.
                if (instrumentListView.Items.Count == 0)
                {
                    InstrumentListCollapsiblePanel.HeaderText = Properties.Resources.InstrumentDisplayForm_No_instruments_found_yet;
                }
                else if (instrumentListView.Items.Count == 1)
                {
                    InstrumentListCollapsiblePanel.HeaderText = Properties.Resources.InstrumentDisplayForm_One_instrument_found;
                }
                else
                {
                    InstrumentListCollapsiblePanel.HeaderText = string.Format(Properties.Resources.InstrumentDisplayForm__0__instruments_found, instrumentListView.Items.Count);
                }
            }
            catch (Exception exception)
            {
                TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
            }
            finally
            {
                updatingInstrumentList = false;
            }
        }

        /// <summary>
        /// Looks the row up by Tag; a new object gets a new row tagged with it, while a known one
        /// only has its data refreshed. A new object that is neither an InstrumentUiElement nor a
        /// TaltaTecInstrument is rejected with an exception.
        /// </summary>
        private void UpdateInstrumentListItem([NotNull] object instrument)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }

            InstrumentUiDataItem dataItem = InstrumentListItemFromInstrument(instrument);

            if (dataItem == null)
            {
                if (instrument is InstrumentUiElement)
                {
                    dataItem = new InstrumentUiDataItem((InstrumentUiElement) instrument);
                }
                else if (instrument is TaltaTecInstrument)
                {
                    dataItem = new InstrumentUiDataItem((TaltaTecInstrument) instrument);
                }
                else
                {
                    throw new TaltaTecIncorrectTypeException("instrument", "TaltaTecInstrument or InstrumentUiElement");
                }

                // Tag holds the original object, which is the key InstrumentListItemFromInstrument
                // matches on.
                dataItem.Tag = instrument;
                instrumentListView.Items.Add(dataItem);
            }
            else
            {
                if (instrument is InstrumentUiElement)
                {
                    dataItem.DataItemInstrumentUiElement = (InstrumentUiElement) instrument;
                }
                else
                {
                    // Anything that is not an InstrumentUiElement is assigned through as, so an
                    // object of another type would set the instrument to null.
                    dataItem.DataItemTaltaTecInstrument = instrument as TaltaTecInstrument;
                }
            }
        }

        private InstrumentUiDataItem InstrumentListItemFromInstrument([NotNull] object instrument)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }

            // Compares Tag by reference, so two distinct objects for the same device give two
            // rows; returns null when no row matches.
            return instrumentListView.Items.Where(dataItem => dataItem.Tag == instrument).Cast<InstrumentUiDataItem>().FirstOrDefault();
        }

        /// <summary>
        /// Finds the element's row and delegates; an element with no row passes null, which the
        /// overload below rejects once it is running on the UI thread.
        /// </summary>
        public void SetEnableStateForInstrumentsOnTransport(InstrumentUiElement instrumentUiElement, object inUseBy, string operation = null)
        {
            InstrumentUiDataItem listItem = GetInstrumentUiDataItemFromUiElement(instrumentUiElement);
            SetEnableStateForInstrumentsOnTransport(listItem, inUseBy, operation);
        }

        /// <summary>
        /// A non-null inUseBy marks the chosen row busy for that owner and every other affected row
        /// busy for this form; null releases every affected row. Affected means all rows, or in
        /// Steelhead-only mode only rows on the same transport.
        /// </summary>
        public void SetEnableStateForInstrumentsOnTransport(InstrumentUiDataItem instrumentUiDataItem, object inUseBy, string operation = null)
        {
            // Ignored during shutdown, once GetInstance returns null.
            if (GetInstance == null)
            {
                return;
            }

            // From a worker thread the call is repeated synchronously on the UI thread through the
            // current instance, and exceptions from that run come back through Invoke.
            if (GetInstance.InvokeRequired)
            {
                GetInstance?.Invoke(new MethodInvoker(() => GetInstance?.SetEnableStateForInstrumentsOnTransport(instrumentUiDataItem, inUseBy, operation)));
                return;
            }

            if (instrumentUiDataItem == null)
            {
                throw new ArgumentNullException("instrumentUiDataItem");
            }

            // Blank or whitespace-only operation text becomes empty.
            if (String.IsNullOrWhiteSpace(operation))
            {
                operation = String.Empty;
            }

            // Any non-null owner means busy; null means release.
            bool enableInstruments = !(inUseBy != null);
            TaltaTecTransport instrumentTransport = GetTransportForInstrumentUiDataItem(instrumentUiDataItem);

            // A null transport makes the helper return every row.
            foreach (InstrumentUiDataItem uiDataItem in GetInstrumentUiDataItemsForTransport(Program.SteelheadOnly ? instrumentTransport : null))
            {
                if (enableInstruments)
                {
                    uiDataItem.EndUse();
                }
                else
                {
                    if (uiDataItem == instrumentUiDataItem)
                    {
                        uiDataItem.StartUse(inUseBy, operation);
                    }
                    else
                    {
                        // Example: in Steelhead-only mode, with a transport whose Name is "X", the
                        // other rows read "X is busy"; otherwise they read "Other operation in
                        // progress".
                        if (!Program.SteelheadOnly)
                        {
                            uiDataItem.StartUse(this, "Other operation in progress");
                        }
                        else
                        {
                            uiDataItem.StartUse(this, String.Format("{0} is busy", instrumentTransport.Name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A null argument means no filter; otherwise each row is kept when its resolved transport
        /// equals the given one.
        /// </summary>
        private List<InstrumentUiDataItem> GetInstrumentUiDataItemsForTransport([CanBeNull] TaltaTecTransport transport)
        {
            List<InstrumentUiDataItem> instrumentUiDataItems = new List<InstrumentUiDataItem>();
            foreach (ListViewDataItem item in instrumentListView.Items)
            {
                InstrumentUiDataItem instrumentUiDataItem = item as InstrumentUiDataItem;
                if (instrumentUiDataItem != null)
                {
                    if (transport != null)
                    {
                        if (GetTransportForInstrumentUiDataItem(instrumentUiDataItem) == transport)
                        {
                            instrumentUiDataItems.Add(instrumentUiDataItem);
                        }
                    }
                    else
                    {
                        instrumentUiDataItems.Add(instrumentUiDataItem);
                    }
                }
            }

            return instrumentUiDataItems;
        }

        /// <summary>
        /// Linear scan over all rows, repeated on every tooltip request for an element row.
        /// </summary>
        public InstrumentUiDataItem GetInstrumentUiDataItemFromUiElement(InstrumentUiElement instrumentUiElement)
        {
            foreach (ListViewDataItem item in instrumentListView.Items)
            {
                InstrumentUiDataItem instrumentUiDataItem = item as InstrumentUiDataItem;
                // Matched by reference; rows wrapping only an TaltaTecInstrument never match, so
                // the result can be null.
                if ((instrumentUiDataItem != null) && ReferenceEquals(instrumentUiDataItem.DataItemInstrumentUiElement, instrumentUiElement))
                {
                    return instrumentUiDataItem;
                }
            }

            return null;
        }

        /// <summary>
        /// The TaltaTecInstrument's transport wins over the UI element's; with neither set the
        /// result is null.
        /// </summary>
        private TaltaTecTransport GetTransportForInstrumentUiDataItem(InstrumentUiDataItem instrumentUiDataItem)
        {
            InstrumentUiElement instrumentUiElement = instrumentUiDataItem.DataItemInstrumentUiElement;
            TaltaTecInstrument taltaTecInstrument = instrumentUiDataItem.DataItemTaltaTecInstrument;

            TaltaTecTransport transport = null;
            if (taltaTecInstrument != null)
            {
                transport = taltaTecInstrument.Transport;
            }
            else if (instrumentUiElement != null)
            {
                transport = instrumentUiElement.Transport;
            }

            return transport;
        }

        /// <summary>
        /// One discovery pass. Nothing is scanned while a recorder download is in use; otherwise
        /// transports are discovered until every registered type is present, then instruments on
        /// every pass, each step followed by a list refresh. The timer is re-armed at the end
        /// unless a stop was requested or the timer has been disposed.
        /// </summary>
        private void DiscoverInstrumentsTimerOnElapsed(object sender, ElapsedEventArgs elapsedEventArgs)
        {
            // Polled by StopTimerThread and cleared only as the last step, so a stop request also
            // waits for the re-arm decision.
            timerThreadActive = true;
            Thread.CurrentThread.SetThreadName("InstDis:TIMER_SCAN");
            numScans++;

            if (!InUse)
            {
                TaltaTecTrace.TraceDebug(string.Format("DiscoverInstrumentsTimerOnElapsed: START (scan #{0})", numScans));

                try
                {
                    // Added here and removed in the finally below, so the handlers never pile up
                    // across passes, even when a pass throws.
                    instrumentManager.TransportManager.InstrumentAdded += serialPortDeviceManager_InstrumentAdded;
                    instrumentManager.TransportManager.InstrumentRemoved += serialPortDeviceManager_InstrumentRemoved;
                    
                    // The stop flag is checked before each long step, so a closing form does not
                    // wait for more than the step already running.
                    if (!stopTimerThread && !allTransportTypesFound)
                    {
                        StatusLabel.Text = Properties.Resources.InstrumentDisplayForm_Detecting_attached_USB_devices;

                        TaltaTecTrace.TraceInformation(
                            string.Format("DiscoverInstrumentsTimerOnElapsed: DiscoverTransports() (scan #{0})", numScans));
                        instrumentManager.DiscoverTransports();

                        TaltaTecTrace.TraceInformation("DiscoverInstrumentsTimerOnElapsed: InvokeUpdateInstrumentList after DiscoverTransports");
                        InvokeUpdateInstrumentList();

                        // Once true, later passes skip DiscoverTransports and go straight to
                        // instrument discovery.
                        allTransportTypesFound = TestIfAllTransportTypesFound();
                    }

                    if (!stopTimerThread)
                    {
                        StatusLabel.Text = Properties.Resources.InstrumentDisplayForm_Detecting_available_instruments;

                        // A shallow scan runs until the list has at least one row; from then on
                        // every pass scans deeply.
                        bool deepDiscover = instrumentListView.Items.Count > 0;
                        TaltaTecTrace.TraceInformation(
                            string.Format("DiscoverInstrumentsTimerOnElapsed: DiscoverInstruments(deepDiscover={0}) (scan #{1})", deepDiscover, numScans));

                        DiscoverInstruments(deepDiscover);

                        TaltaTecTrace.TraceInformation("DiscoverInstrumentsTimerOnElapsed: InvokeUpdateInstrumentList after DiscoverInstruments");
                        InvokeUpdateInstrumentList();
                    }

                    // The wait form opened in Load stays until the first row appears; if no
                    // instrument is ever found, only FormClosing or Ohmstik-only listing closes
                    // it.
                    if (!initialInstrumentScanComplete && instrumentListView.Items.Count > 0)
                    {
                        initialInstrumentScanComplete = true;

                        WaitForm.StopWaiting();
                    }
                }
                catch (Exception exception)
                {
                    TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
                }
                finally
                {
                    // Clears the status text and unsubscribes even when a pass fails part way
                    // through.
                    StatusLabel.Text = string.Empty;
                    instrumentManager.TransportManager.InstrumentAdded -= serialPortDeviceManager_InstrumentAdded;
                    instrumentManager.TransportManager.InstrumentRemoved -= serialPortDeviceManager_InstrumentRemoved;
                }

                TaltaTecTrace.TraceDebug("DiscoverInstrumentsTimerOnElapsed: END");
            }

            // Null after Dispose, in which case the pass ends without re-arming.
            if (discoverInstrumentsTimer != null)
            {
                if (stopTimerThread)
                {
                    TaltaTecTrace.TraceInformation("stopTimerThread requested - timer canceled");
                    discoverInstrumentsTimer.Stop();
                }
                else
                {
                    // After the 100 ms first pass, each pass starts DiscoverTimerFrequency after
                    // the previous one ended, so passes are 10 s plus scan time apart.
                    discoverInstrumentsTimer.Interval = DiscoverTimerFrequency;
                    discoverInstrumentsTimer.Start();
                }
            }

            timerThreadActive = false;
        }

        /// <summary>
        /// Raises the manager's cancel flag, then the stop flag, and polls timerThreadActive every
        /// millisecond for at most 20 s, logging whether the pass ended in time.
        /// </summary>
        private void StopTimerThread()
        {
            try
            {
                instrumentManager.CancelOperation = true;
                Thread.Sleep(1);

                DateTime startTime = DateTime.Now;

                TaltaTecTrace.TraceInformation("Requesting timer thread stop...");
                stopTimerThread = true;

                // With no pass running, timerThreadActive is already false and the loop exits at
                // once; a pass still busy after 20 s is logged as not stopped and left running.
                while (timerThreadActive && (DateTime.Now.Subtract(startTime).TotalSeconds < 20))
                {
                    Thread.Sleep(1);
                }

                if (timerThreadActive)
                {
                    TaltaTecTrace.TraceError(string.Format("Timer thread could not be stopped after {0}", DateTime.Now.Subtract(startTime).GetTimeSpanString()));
                }
                else
                {
                    TaltaTecTrace.TraceInformation(string.Format("Timer thread stopped after {0}", DateTime.Now.Subtract(startTime).GetTimeSpanString()));
                }
            }
            catch (Exception exception)
            {
                TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
            }
        }

        /// <summary>
        /// True when every registered device type has at least one transport that is an instance of
        /// it, subclasses included; with no registered types it is true at once, and any other kind
        /// of transport manager also yields true after a warning.
        /// </summary>
        private bool TestIfAllTransportTypesFound()
        {
            bool allTransportTypesFound = true;

            SerialPortDeviceManager serialPortDeviceManager = instrumentManager.TransportManager as SerialPortDeviceManager;
            if (serialPortDeviceManager != null)
            {
                if (serialPortDeviceManager.AvailableDeviceTypes.Select(availableDeviceType => instrumentManager.TransportManager.Transports.Any(availableDeviceType.IsInstanceOfType)).Any(found => !found))
                {
                    allTransportTypesFound = false;
                }
            }
            else
            {
                TaltaTecTrace.TraceWarning("instrumentManager.TransportManager is not a SerialPortDeviceManager");
            }

            TaltaTecTrace.TraceInformation(string.Format("TestIfAllTransportTypesFound returning {0}", allTransportTypesFound));

            return allTransportTypesFound;
        }

        /// <summary>
        /// Logs the manager's transports and instruments after every discovery.
        /// </summary>
        private void DiscoverInstruments(bool deepDiscover = false)
        {
            TaltaTecTrace.TraceInformation(string.Format("DiscoverInstruments BEGIN - deepDiscover = {0}", deepDiscover));

            instrumentManager.DiscoverInstruments(deepDiscover);
            instrumentManager.DebugDisplayTransportsAndInstruments(true);

            TaltaTecTrace.TraceInformation("DiscoverInstruments END");
        }

        /// <summary>
        /// Builds tooltip text on demand: a busy row shows only its in-use message, a configured
        /// instrument shows name, type and description plus SLAP- or TMS-specific lines, and
        /// anything else just its name.
        /// </summary>
        private void instrumentListView_ToolTipTextNeeded(object sender, ToolTipTextNeededEventArgs e)
        {
            // The shared list tooltip is reset on every request to appear without delay and stay
            // up for a very long time.
            ToolTip toolTip = instrumentListView.ElementTree.ComponentTreeHandler.Behavior.ToolTip;

            toolTip.AutoPopDelay = 60 * 1000 * 1000; // arbitrarily large wait time
            toolTip.InitialDelay = 0;
            toolTip.ReshowDelay = 0;

            SimpleListViewVisualItem listViewItem = sender as SimpleListViewVisualItem;
            if (listViewItem != null)
            {
                // Reads the row's Tag as object and then branches on its runtime type.
                object listInstrumentItem = GetInstrumentForListItem<object>(listViewItem.Data);
                if (listInstrumentItem is InstrumentUiElement)
                {
                    InstrumentUiElement instrumentItem = listInstrumentItem as InstrumentUiElement;
                    if (instrumentItem.Instrument?.Configuration != null)
                    {
                        StringBuilder toolTipBuilder = new StringBuilder();
                        var recorderConfiguration = instrumentItem.Instrument.Configuration;
                        string nameAndType = string.Format(Properties.Resources.InstrumentDisplayForm_ToolTipInstrumentNameAndType
                            , recorderConfiguration.InstrumentName
                            , recorderConfiguration.InstrumentType);

                        var instrumentUiDataItem = GetInstrumentUiDataItemFromUiElement(instrumentItem);
                        // A row that has no matching data item, or is not in use, falls through to
                        // the detailed text.
                        if (instrumentUiDataItem?.InUse ?? false)
                        {
                            toolTipBuilder.Append(instrumentUiDataItem.InUseMessage);
                        }
                        else
                        {
                            toolTipBuilder.AppendFormat(nameAndType);
                            toolTipBuilder.AppendFormat(Properties.Resources.InstrumentDisplayForm_ToolTipDescription
                                , recorderConfiguration.InstrumentDescription);

                            // SLAP recorders add their serial number, log and sample intervals and
                            // clock synchronisation status.
                            if (recorderConfiguration is SlapRecorderInstrument.SlapRecorderConfiguration)
                            {
                                var slapConfiguration = recorderConfiguration as SlapRecorderInstrument.SlapRecorderConfiguration;
                                toolTipBuilder.AppendFormat(Properties.Resources.InstrumentDisplayForm_ToolTipSerial
                                    , slapConfiguration.SerialNumber);
                                toolTipBuilder.AppendFormat(Properties.Resources.InstrumentDisplayForm_ToolTipLogInterval
                                    , slapConfiguration.LogIntervalString);
                                toolTipBuilder.AppendFormat(Properties.Resources.InstrumentDisplayForm_ToolTipSampleInterval
                                    , slapConfiguration.SampleIntervalString);
                                toolTipBuilder.AppendFormat(Properties.Resources.InstrumentDisplayForm_ToolTipClock_Synch_Status
                                    , slapConfiguration.LoggingClockSynchronizationStatus.ClockStatusToString());
                            }
                            else if (recorderConfiguration is TmsInstrument.TmsConfiguration)
                            {
                                // TMS units add serial and model from their calibration, frequency
                                // in Hz, total kWh, the reset time when known, and line and
                                // battery condition.
                                var tmsConfiguration = recorderConfiguration as TmsInstrument.TmsConfiguration;
                                toolTipBuilder.AppendFormat(Properties.Resources.InstrumentDisplayForm_ToolTipSerial
                                    , tmsConfiguration.TmsCalibration.SerialNumber);
                                toolTipBuilder.AppendFormat("Model Number: {0}\n"
                                    , tmsConfiguration.TmsCalibration.ModelNumber);
                                toolTipBuilder.AppendFormat("Frequency: {0}Hz\n"
                                    , tmsConfiguration.TmsCalibration.Frequency);
                                string kwh = tmsConfiguration.TotalKwh.DoubleToRoundedString(1);
                                toolTipBuilder.AppendFormat(Properties.Resources.InstrumentDisplayForm_ToolTipTotaKwh
                                    , kwh);
                                // TotalKwhTimestamp is nullable, and the reset line is left out
                                // when it has no value.
                                if (tmsConfiguration.TotalKwhTimestamp != null)
                                {
                                    toolTipBuilder.AppendFormat("KWH Reset Date: {0}\n",
                                        tmsConfiguration.TotalKwhTimestamp.Value);
                                }

                                toolTipBuilder.AppendFormat(Properties.Resources.InstrumentDisplayForm_ToolTipLineCondition
                                    , TmsInstrument.TmsSystemInformation.LineConditionToString(tmsConfiguration
                                          .SystemInformation.LineCondition));
                                toolTipBuilder.AppendFormat(Properties.Resources
                                        .InstrumentDisplayForm_ToolTipBatteryCondition
                                    , TmsInstrument.TmsSystemInformation.BatteryConditionToString(tmsConfiguration
                                        .SystemInformation.BatteryCondition));
                            }
                        }

                        e.ToolTipText = toolTipBuilder.ToString();
                    }
                    else
                    {
                        // Without a loaded configuration, for example before the instrument has
                        // been resolved, only the element's name is shown.
                        e.ToolTipText = instrumentItem.Name;
                    }
                }
                else if (listInstrumentItem is TaltaTecInstrument)
                {
                    TaltaTecInstrument instrumentItem = listInstrumentItem as TaltaTecInstrument;
                    e.ToolTipText = instrumentItem.Name;
                }
                else
                {
                    // Any other tag produces no tooltip text, only a trace.
                    TaltaTecTrace.TraceDebug(string.Format("ToolTipTextNeeded: listInstrumentItem is {0}", listInstrumentItem.ObjectOrNull()));
                }
            }
        }

        /// <summary>
        /// IR elements are cleared and re-resolved on a task, with the list refreshed before and
        /// after; other UI elements are resolved synchronously on the calling thread. Tags of any
        /// other type are ignored.
        /// </summary>
        public void HandleRefreshAction([NotNull] ListViewDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            try
            {
                UseWaitCursor = true;
                if (item.Tag is IrInstrumentUiElement)
                {
                    IrInstrumentUiElement irInstrumentUiElement = item.Tag as IrInstrumentUiElement;
                    TaltaTecTrace.TraceInformation($"Refreshing IR instrument on {irInstrumentUiElement.Transport}");
                    // Clearing it first makes the next list refresh show the element without an
                    // instrument while resolution runs.
                    irInstrumentUiElement.Instrument = null;
                    InvokeUpdateInstrumentList();
                    // Stored in openDataFileTask so FormClosing waits for it; this replaces any
                    // earlier file task reference.
                    openDataFileTask = Task.Factory.StartNew(() =>
                    {
                        irInstrumentUiElement.Instrument = irInstrumentUiElement.ResolveInstrument(false, false);
                        TaltaTecTrace.TraceInformation($"Found IR instrument: {irInstrumentUiElement}");
                        // Invoke blocks the task until the UI thread has cleared the cursor and
                        // refreshed the list.
                        Invoke(new MethodInvoker(
                            () =>
                            {
                                UseWaitCursor = false;
                                UpdateInstrumentList();
                            }));
                    });
                }
                else if (item.Tag is InstrumentUiElement)
                {
                    InstrumentUiElement instrumentUiElement = item.Tag as InstrumentUiElement;
                    TaltaTecTrace.TraceInformation($"Refreshing instrument({instrumentUiElement.Name}) " +
                                                     $"on {instrumentUiElement.Transport}");
                    instrumentUiElement.Instrument = instrumentUiElement.ResolveInstrument(false, true);
                }
            }
            finally
            {
                // Runs when this method returns; for the IR branch that is right after the task
                // starts, and the task's own callback clears the cursor again when it ends.
                UseWaitCursor = false;
            }
        }

        /// <summary>
        /// Turns each group in a saved data file into a RecorderReadings set and opens one
        /// RecorderDisplayForm per group. Any failure, including a bad reading, skips the remaining
        /// groups and shows one message box naming the file; windows for groups already read stay
        /// open.
        /// </summary>
        private void LoadXlsFile([NotNull] string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            try
            {
                InstrumentDataFile instrumentDataFile = InstrumentDataFile.LoadInstrumentDataFile(fileName);
                if (instrumentDataFile == null)
                {
                    throw new TaltaTecUnexpectedNullValueException("instrumentDataFile");
                }

                InstrumentType instrumentType;
                // Product types other than Varcorder, Amcorder and TMS are read as Varcorder.
                switch (instrumentDataFile.DataFileProductType)
                {
                    case TaltaTecInstrument.TaltaTecProductType.Varcorder:
                    {
                        instrumentType = InstrumentType.Varcorder;
                    }
                        break;
                    case TaltaTecInstrument.TaltaTecProductType.Amcorder:
                    {
                        instrumentType = InstrumentType.Amcorder;
                    }
                        break;
                    case TaltaTecInstrument.TaltaTecProductType.Tms:
                            instrumentType = InstrumentType.TmsRecorder;
                            break;
                    default:
                        instrumentType = InstrumentType.Varcorder;
                        break;
                }

                for (int groupNumber = 0; groupNumber < instrumentDataFile.NumberOfGroups; groupNumber++)
                {
                    string instrumentName = instrumentDataFile.FileHeader[groupNumber].Name;
                    string instrumentSerial = instrumentDataFile.FileHeader[groupNumber].Serial;
                    string instrumentDescription = instrumentDataFile.FileHeader[groupNumber].Description;
                    double? instrumentVoltage = instrumentDataFile.FileHeader[groupNumber].NominalVoltageToGround;
                    // ReadingsFileName becomes name and serial, e.g. "Feeder (123)" for name
                    // Feeder and serial 123, rather than the file path.
                    string fileNameIncludingInstrumentData = $"{instrumentName} ({instrumentSerial})";

                    // The save time comes from the file's creation time on disk, not from data
                    // inside the file.
                    RecorderInstrument.RecorderReadings readings = new RecorderInstrument.RecorderReadings
                    {
                        ReadingsFileSaveTime = File.GetCreationTime(fileName),
                        ReadingsFileName = fileNameIncludingInstrumentData,
                        ReadingsInstrumentType = instrumentType,
                        ReadingsInstrumentName = instrumentName,
                        ReadingsInstrumentSerial = instrumentSerial,
                        ReadingsInstrumentDescription = instrumentDescription
                    };
                    // Only Varcorder sets carry a nominal phase-to-ground voltage; for other types
                    // it stays unset.
                    if (instrumentDataFile.DataFileProductType == TaltaTecInstrument.TaltaTecProductType.Varcorder)
                    {
                        readings.ReadingsNominalPhaseToGroundVoltage = instrumentVoltage;
                    }

                    int entryNumber = 0;
                    InstrumentDataFile.InstrumentDataFileReading readingFromFile;
                    // Entries are read from 0 upward until GetReading returns null; entryNumber is
                    // already incremented in the condition, so messages below count from 1, e.g. a
                    // bad first reading of the first group reports "reading #1 (group #1)".
                    while ((readingFromFile = instrumentDataFile.GetReading(entryNumber++, groupNumber)) != null)
                    {
                        DateTime? timestamp = readingFromFile.Timestamp;
                        // A reading without a timestamp aborts the whole file.
                        if (!timestamp.HasValue)
                        {
                            throw new TaltaTecException(
                                $"Invalid timestamp for reading #{entryNumber} (group #{groupNumber + 1})");
                        }

                        switch (instrumentType)
                        {
                            case InstrumentType.Varcorder:
                            {
                                if (!readingFromFile.Amperes.HasValue)
                                {
                                    throw new TaltaTecUnexpectedNullValueException("readingFromFile.Amperes");
                                }

                                // Lead is kept positive and lag negated, e.g. PfLag 0.85 becomes
                                // -0.85; with both empty, pf is null and pf.Value throws, failing
                                // the file.
                                double? pf = readingFromFile.PfLead ?? -readingFromFile.PfLag;

                                VarcorderInstrument.VarcorderReading reading = new VarcorderInstrument.VarcorderReading(
                                    timestamp.Value, readingFromFile.Amperes.Value, pf.Value, readingFromFile.Kwh);

                                readings.Data.Add(reading);
                            }
                                break;

                            case InstrumentType.Amcorder:
                            {
                                if (!readingFromFile.Amperes.HasValue)
                                {
                                    throw new TaltaTecUnexpectedNullValueException("readingFromFile.Amperes");
                                }

                                AmcorderInstrument.AmcorderReading reading = new AmcorderInstrument.AmcorderReading(
                                    timestamp.Value, readingFromFile.Amperes.Value);

                                readings.Data.Add(reading);
                            }
                                break;
                            case InstrumentType.TmsRecorder:
                            {
                                // The calibration holds only the serial as its product string, and
                                // line condition is always set to LineGood.
                                TmsInstrument.TmsReading reading = new TmsInstrument.TmsReading(
                                    new TmsInstrument.TmsCalibrationInformation
                                    {
                                        ProductInfoString = instrumentSerial
                                    }, TmsInstrument.LineConditionCode.LineGood)
                                {
                                    // PowerRestored below is true for every value except the exact
                                    // resource string for No, including an empty or missing cell.
                                    Timestamp = timestamp.Value,
                                    RmsVoltageChannel = readingFromFile.Voltage.DoubleOrDefault(),
                                    RmsCurrentChannelA = readingFromFile.CurrentA.DoubleOrDefault(),
                                    RmsCurrentChannelB = readingFromFile.CurrentB.DoubleOrDefault(),
                                    ActiveEnergyChannelA = readingFromFile.EnergyA.DoubleOrDefault(),
                                    ActiveEnergyChannelB = readingFromFile.EnergyB.DoubleOrDefault(),
                                    // No end of month info is preserved in .xls file
                                    SystemInformation =
                                    {
                                        BatteryCondition = TmsInstrument.TmsSystemInformation.ParseBatteryConditionCode(readingFromFile.BatteryCondition),
                                        PowerRestored = (string.CompareOrdinal(readingFromFile.PowerRestored, Properties.Resources.No) != 0),
                                    }
                                };
                                readings.Data.Add(reading);
                            }
                                break;
                            default:
                                throw new TaltaTecNotSupportedException(instrumentType.ToString());
                        }
                    }

                    // TotalReadings is the count actually read, e.g. 1440 entries give 1440.
                    readings.TotalReadings = (uint) readings.Data.Count;

                    InstrumentDataFile.InstrumentDataFileHeader fileHeader = instrumentDataFile.FileHeader[groupNumber];
                    // Normally reached from the file task, so the window is created on the UI
                    // thread through BeginInvoke without waiting; an error there gets its own
                    // message box.
                    if (InvokeRequired)
                    {
                        BeginInvoke(new MethodInvoker(() =>
                        {
                            try
                            {
                                ShowMdiChildForm(new RecorderDisplayForm(readings, fileHeader), true);
                            }
                            catch (Exception exception)
                            {
                                TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
                                ShowMessageBox(string.Format(Properties.Resources.InstrumentDisplayForm_The_file_could_not_be_opened, fileName, exception.Message));
                            }
                        }));
                    }
                    else
                    {
                        ShowMdiChildForm(new RecorderDisplayForm(readings, fileHeader), true);
                    }
                }
            }
            catch (Exception exception)
            {
                TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
                ShowMessageBox(string.Format(Properties.Resources.InstrumentDisplayForm_The_file_could_not_be_opened, fileName, exception.Message));
            }
        }

        /// <summary>
        /// Parses a CSV export with a fixed header block into one RecorderReadings set and opens it
        /// in a RecorderDisplayForm with no file header. An error anywhere aborts the load and
        /// shows the exception message.
        /// </summary>
        private void LoadCsvFile(string fileName)
        {
            try
            {
                // Rows are read as lists of raw name/value pairs through CsvDataRow, so no column
                // schema is needed.
                CsvContext context = new CsvContext();
                CsvFileDescription inputFileDescription = new CsvFileDescription
                {
                    FirstLineHasColumnNames = false // Our files don't have a header row
                };

                IEnumerable<CsvDataRow> dataRows = context.Read<CsvDataRow>(fileName, inputFileDescription);
                // Materialised once so header rows and readings can be indexed.
                CsvDataRow[] dataRowsArray = dataRows as CsvDataRow[] ?? dataRows.ToArray();
                // The export writes four header rows (five for a Varcorder, with the voltage) and
                // the column titles; the readings start at the first row that begins with a time.
                // A file with a header and no readings is rejected as an invalid header.
                int firstReadingRow = Array.FindIndex(dataRowsArray, row => row.Count > 1 && DateTime.TryParse(row[0].Value, out _));
                // The first reading must sit at row index 5 or later: an Amcorder header of four
                // rows plus titles puts it at 5, a Varcorder header at 6. Anything earlier, or -1
                // when no row starts with a time, is rejected.
                if (firstReadingRow > 4)
                {
                    // The header's date and voltage are written in the invariant culture; the
                    // readings come from the grid in the current culture, so they must match the
                    // user's regional settings.
                    DateTime fileCreationDate = DateTime.Parse(dataRowsArray.ElementAt(0)[1].Value, CultureInfo.InvariantCulture);
                    string instrumentType = dataRowsArray.ElementAt(1)[1].Value;
                    // The type is decided by substring: any value containing "Amcorder" is an
                    // Amcorder, everything else a Varcorder.
                    InstrumentType instrument = (instrumentType.Contains("Amcorder")) ? InstrumentType.Amcorder : InstrumentType.Varcorder;
                    string instrumentName = dataRowsArray.ElementAt(2)[1].Value;
                    string instrumentDescription = dataRowsArray.ElementAt(3)[1].Value;
                    // The fifth header row is parsed as a voltage only for Varcorder files; a
                    // non-number there throws FormatException.
                    double? instrumentVoltage = instrument == InstrumentType.Varcorder ? double.Parse(dataRowsArray.ElementAt(4)[1].Value, CultureInfo.InvariantCulture) : (double?)null;

                    var readings = new RecorderInstrument.RecorderReadings();

                    // Every row from the first reading to the end is parsed, and one malformed row
                    // aborts the whole load.
                    for (int i = firstReadingRow; i < dataRowsArray.Count(); i++)
                    {
                        DateTime timestamp = DateTime.Parse(dataRowsArray.ElementAt(i)[0].Value);
                        double current = double.Parse(dataRowsArray.ElementAt(i)[1].Value);
                        // A row of five or more columns (kWh came sixth) is taken as Varcorder with
                        // lead in column 2 and lag in column 3; a shorter row is read as Amcorder
                        // current only.
                        if (dataRowsArray.ElementAt(i).Count >= 5)
                        {
                            string pfl = dataRowsArray.ElementAt(i)[2].Value;
                            string pf = dataRowsArray.ElementAt(i)[3].Value;
                            // Example: lead "" and lag "0.92" give -0.92, while lead "0.88" gives
                            // 0.88 whatever the lag column holds. No kWh is carried over.
                            double powerFactor = String.IsNullOrEmpty(pfl) ? double.Parse(pf) * -1 : double.Parse(pfl);

                            readings.Data.Add(new VarcorderInstrument.VarcorderReading(timestamp, current, powerFactor, null));
                        }
                        else
                        {
                            readings.Data.Add(new AmcorderInstrument.AmcorderReading(timestamp, current));
                        }
                    }

                    // The header values and every reading are traced, one entry per reading, so
                    // large files produce large logs.
                    TaltaTecTrace.TraceInformation("fileCreationDate: " + fileCreationDate.ToString(CultureInfo.InvariantCulture));
                    TaltaTecTrace.TraceInformation("instrumentType: " + instrumentType);
                    TaltaTecTrace.TraceInformation("instrumentName: " + instrumentName);
                    TaltaTecTrace.TraceInformation("instrumentDescription: " + instrumentDescription);
                    TaltaTecTrace.TraceInformation("instrumentVoltage: " + instrumentVoltage);
                    for (int i = 0; i < readings.Data.Count; i++)
                    {
                        TaltaTecTrace.TraceInformation(string.Format("#{0}: {1}", i, readings.Data[i]));
                    }

                    readings.ReadingsFileSaveTime = fileCreationDate;
                    // Unlike spreadsheets, the display name here is the file name without its
                    // extension.
                    readings.ReadingsFileName = Path.GetFileNameWithoutExtension(fileName);
                    readings.ReadingsInstrumentType = instrument;
                    readings.ReadingsInstrumentName = instrumentName;
                    readings.ReadingsInstrumentDescription = instrumentDescription;
                    readings.ReadingsNominalPhaseToGroundVoltage = instrumentVoltage;
                    // As for a spreadsheet, the count is what was read; Reports refuses a session without it.
                    readings.TotalReadings = (uint)readings.Data.Count;

                    // As in LoadXlsFile, the form is created on the UI thread; an error there is
                    // only logged, with no message box.
                    if (InvokeRequired)
                    {
                        BeginInvoke(new MethodInvoker(() =>
                        {
                            try
                            {
                                ShowMdiChildForm(new RecorderDisplayForm(readings, null), true);
                            }
                            catch (Exception exception)
                            {
                                TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
                            }
                        }));
                    }
                    else
                    {
                        ShowMdiChildForm(new RecorderDisplayForm(readings, null), true);
                    }
                }
                else
                {
                    // Thrown inside the try, so it reaches the user through the message box below.
                    throw new TaltaTecException("Invalid CSV file header");
                }
            }
            catch (Exception exception)
            {
                TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
                ShowMessageBox(exception.Message);
            }
        }

        /// <summary>
        /// Acts on the selected row; nothing happens when no row is selected, and failures are
        /// logged rather than shown.
        /// </summary>
        private void HandleListDownloadAction()
        {
            try
            {
                if (instrumentListView.SelectedItem != null)
                {
                    HandleDownloadAction(instrumentListView.SelectedItem);
                }
            }
            catch (Exception exception)
            {
                TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
            }
        }

        /// <summary>
        /// A busy row brings its active download window forward instead of starting another; a free
        /// row opens a new recorder window for an InstrumentUiElement, or the Ohmstik window. A row
        /// that is not an InstrumentUiDataItem throws.
        /// </summary>
        public void HandleDownloadAction([NotNull] ListViewDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            InstrumentUiDataItem instrumentUiDataItem = item as InstrumentUiDataItem;
            if (instrumentUiDataItem == null)
            {
                throw new TaltaTecUnexpectedNullValueException("instrumentUiDataItem");
            }

            if (instrumentUiDataItem.InUse)
            {
                RecorderDisplayForm inUseBy = instrumentUiDataItem.InUseBy as RecorderDisplayForm;
                // A busy row whose owner is not a live RecorderDisplayForm, such as this form
                // during another operation, does nothing.
                if ((inUseBy != null) && !inUseBy.Disposing && !inUseBy.IsDisposed)
                {
                    TaltaTecTrace.TraceDebug(string.Format("Skipping download and switching to active download: InUse by {0}", inUseBy));
                    dataDisplayDock.ActivateMdiChild(inUseBy);
                }
            }
            else
            {
                if (item.Tag is InstrumentUiElement)
                {
                    RecorderDisplayForm recorderDisplayForm = new RecorderDisplayForm((InstrumentUiElement) item.Tag);
                    ShowMdiChildForm(recorderDisplayForm, true);
                }
                else if (item.Tag is RadioOhmstikUi)
                {
                    ShowRadioOhmstikForm((RadioOhmstikUi) item.Tag);
                }
                else
                {
                    // Other tag types raise an exception to the caller.
                    throw new TaltaTecException(string.Format("HandleListDownloadAction: {0} display not yet implemented", item.Tag));
                }
            }
        }

        /// <summary>
        /// Only one RadioOhmstikForm is kept: the first live one found is activated, otherwise a
        /// new one is obtained from RadioOhmstikForm.GetRadioOhmstikForm.
        /// </summary>
        private void ShowRadioOhmstikForm([NotNull] RadioOhmstikUi radioOhmstikUi)
        {
            if (radioOhmstikUi == null)
            {
                throw new ArgumentNullException("radioOhmstikUi");
            }

            // Check if the form is already open
            RadioOhmstikForm existingRadioOhmstikForm = null;
            foreach (Form form in dataDisplayDock.MdiChildren)
            {
                if (form is RadioOhmstikForm)
                {
                    RadioOhmstikForm radioOhmstikForm = form as RadioOhmstikForm;
                    if (!radioOhmstikForm.IsDisposed && !radioOhmstikForm.Disposing)
                    {
                        existingRadioOhmstikForm = radioOhmstikForm;
                        break;
                    }
                }
            }

            if (existingRadioOhmstikForm != null)
            {
                // Just activate the existing form if it's already open
                dataDisplayDock.ActivateMdiChild(existingRadioOhmstikForm);
            }
            else
            {
                RadioOhmstikForm radioOhmstikForm = RadioOhmstikForm.GetRadioOhmstikForm(radioOhmstikUi);

                if (Program.RadioOhmstikOnly)
                {
                    // In Ohmstik-only mode failing to get the form closes the main window, which
                    // ends the application.
                    if (radioOhmstikForm == null)
                    {
                        // Exit the application
                        Close();
                        return;
                    }

                    // RadioOhmstik is the only supported mode - prevent closing the form
                    radioOhmstikForm.ControlBox = false;
                    // The window cannot be closed on its own: the control box is removed, and a
                    // close attempt is cancelled and turned into closing the main window.
                    radioOhmstikForm.WindowState = FormWindowState.Maximized;
                    radioOhmstikForm.FormClosing += (sender, args) =>
                    {
                        args.Cancel = true;
                        Close();
                    };

                    ShowMdiChildForm(radioOhmstikForm, true);
                }
                else
                {
                    // Outside Ohmstik-only mode a null form is an error raised to the caller.
                    if (radioOhmstikForm != null)
                    {
                        ShowMdiChildForm(radioOhmstikForm, true);
                        return;
                    }
                    throw new TaltaTecUnexpectedNullValueException("radioOhmstikForm");
                }
            }
        }

        private void HandleListConfigureAction()
        {
            if (instrumentListView.SelectedItem != null)
            {
                HandleConfigurationAction(instrumentListView.SelectedItem);
            }
        }

        /// <summary>
        /// Recorder windows for the same element are closed first; configuration then opens unless
        /// the row is busy, in which case a recorder window that owns it is brought forward. Tags
        /// other than InstrumentUiElement are ignored.
        /// </summary>
        public void HandleConfigurationAction([NotNull] ListViewDataItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }

            if (item.Tag is InstrumentUiElement)
            {
                InstrumentUiElement instrumentUiElement = item.Tag as InstrumentUiElement;

                // Close all download forms
                TaltaTecTrace.TraceDebug(string.Format("Closing display forms for {0}...", instrumentUiElement));
                foreach (Form form in dataDisplayDock.MdiChildren)
                {
                    if (form is RecorderDisplayForm)
                    {
                        RecorderDisplayForm recorderDisplayForm = form as RecorderDisplayForm;
                        // Windows are matched to the element by reference.
                        if (ReferenceEquals(instrumentUiElement, recorderDisplayForm.InstrumentUiInfo))
                        {
                            TaltaTecTrace.TraceDebug(string.Format("Closing {0}", recorderDisplayForm));
                            recorderDisplayForm.Close();
                        }
                    }
                }

                // Rows that are not InstrumentUiDataItem are treated as free.
                InstrumentUiDataItem instrumentUiDataItem = item as InstrumentUiDataItem;
                if ((instrumentUiDataItem != null) && instrumentUiDataItem.InUse)
                {
                    TaltaTecTrace.TraceDebug(string.Format("Skipping download: instrumentUiElement.InUse by {0}",
                        instrumentUiDataItem.InUseBy.GetType()));

                    if (instrumentUiDataItem.InUseBy is RecorderDisplayForm)
                    {
                        dataDisplayDock.ActivateMdiChild(instrumentUiDataItem.InUseBy as RecorderDisplayForm);
                    }
                }
                else
                {
                    HandleConfiguration(instrumentUiElement);
                }
            }
        }

        /// <summary>
        /// An unresolved element, and any TMS instrument even when already known, is resolved on a
        /// BackgroundWorker behind the wait form; anything else goes straight to the configuration
        /// window.
        /// </summary>
        private void HandleConfiguration([NotNull] InstrumentUiElement instrumentUiElement)
        {
            if (instrumentUiElement == null)
            {
                throw new ArgumentNullException("instrumentUiElement");
            }

            if ((instrumentUiElement.Instrument == null) || instrumentUiElement.Instrument is TmsInstrument)
            {
                WaitForm.StartWaiting(string.Format(Properties.Resources.InstrumentDisplayForm_Downloading_configuration_for, instrumentUiElement.Name), this, false);
                BackgroundWorker backgroundWorker = new BackgroundWorker();
                backgroundWorker.DoWork += (sender, args) =>
                {
                    Thread.CurrentThread.SetThreadName("HandleConfiguration");
                    try
                    {
                        // Result is set only when resolving succeeds; a failure is logged and
                        // leaves Result null.
                        instrumentUiElement.Instrument = instrumentUiElement.ResolveInstrument(false, false);
                        args.Result = instrumentUiElement;
                    }
                    catch (Exception exception)
                    {
                        TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
                    }
                };
                // Completion is raised on the thread that started the worker, here the UI thread,
                // so the wait form can be closed directly.
                backgroundWorker.RunWorkerCompleted += (sender, args) =>
                {
                    try
                    {
                        Thread.CurrentThread.SetThreadName("HandleConfiguration");
                        WaitForm.StopWaiting();
                        InstrumentUiElement resultInstrumentUiElement = args.Result as InstrumentUiElement;
                        // A null Result means resolving failed; the exception is logged and no
                        // configuration window opens.
                        if (resultInstrumentUiElement == null)
                        {
                            throw new TaltaTecIncorrectTypeException("args.Result", "InstrumentUiElement");
                        }
                        InvokeConfiguration(resultInstrumentUiElement);
                    }
                    catch (Exception exception)
                    {
                        TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
                    }
                        
                };
                backgroundWorker.RunWorkerAsync();
            }
            else
            {
                InvokeConfiguration(instrumentUiElement);
            }
        }

        /// <summary>
        /// Runs ShowConfigurationForm synchronously on the UI thread; errors are logged, not shown.
        /// </summary>
        private void InvokeConfiguration([NotNull] InstrumentUiElement instrumentUiElement)
        {
            if (instrumentUiElement == null)
            {
                throw new ArgumentNullException("instrumentUiElement");
            }

            try
            {

                if (InvokeRequired)
                {
                    Invoke(new MethodInvoker(() =>
                    {
                        ShowConfigurationForm(instrumentUiElement);
                    }));
                }
                else
                {
                    ShowConfigurationForm(instrumentUiElement);
                }
            }
            catch (Exception exception)
            {
                TaltaTecTrace.LogException(exception, TaltaTecTrace.TraceMessageLevel.Critical);
            }
        }

        /// <summary>
        /// Shows a modal TMS or recorder configuration dialog, then refreshes the list and saves
        /// settings once it closes.
        /// </summary>
        private void ShowConfigurationForm(InstrumentUiElement instrumentUiElement)
        {
            // Needs a loaded configuration on a serial-port device; otherwise the user sees a
            // generic error and nothing opens.
            if (instrumentUiElement?.Instrument?.Configuration == null || !(instrumentUiElement.Instrument.Transport is SerialPortDevice))
            {
                ShowMessageBox(Properties.Resources.InstrumentDisplayForm_An_error_occurred_while_getting_information_about_this_instrument);
                return;
            }


            var instrument = instrumentUiElement.Instrument;
            if (instrument.ProductType == TaltaTecInstrument.TaltaTecProductType.Tms)
            {
                TmsInstrument.TmsConfiguration tmsConfiguration = instrument.Configuration as TmsInstrument.TmsConfiguration;
                if (tmsConfiguration == null)
                {
                    throw new TaltaTecUnexpectedNullValueException("tmsConfiguration");
                }

                TmsConfigurationForm tmsConfigurationForm = new TmsConfigurationForm(instrumentUiElement);
                tmsConfigurationForm.ShowDialog(this);
            }
            else
            {
                RecorderConfigurationForm recorderConfigurationForm = new RecorderConfigurationForm(instrumentUiElement);
                recorderConfigurationForm.ShowDialog(this);
            }

            InvokeUpdateInstrumentList();

            Program.SaveSettings(); // Required to actually save any settings that were changed
        }

        /// <summary>
        /// Returns default(T), null for reference types, when the item is null or its Tag is not a
        /// T.
        /// </summary>
        [CanBeNull]
        internal T GetInstrumentForListItem<T>(ListViewDataItem item)
        {
            if ((item != null) && (item.Tag is T))
            {
                return (T) item.Tag;
            }
            return default(T);
        }

        /// <summary>
        /// Every row is drawn with InstrumentListViewVisualItem instead of the default visual.
        /// </summary>
        private void instrumentListView_VisualItemCreating(object sender, ListViewVisualItemCreatingEventArgs e)
        {
            e.VisualItem = new InstrumentListViewVisualItem();
        }

        /// <summary>
        /// Always cancelled, so right-clicking the list never shows this menu.
        /// </summary>
        private void InstrumentContextMenuStrip_Opening(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
        }

        /// <summary>
        /// The designer starts the button element disabled; from then on it follows every change of
        /// the form's Enabled state.
        /// </summary>
        private void InstrumentDisplayForm_EnabledChanged(object sender, EventArgs e)
        {
            ReportsButton.ButtonElement.Enabled = Enabled;
        }

        /// <summary>
        /// With useMdi the form becomes a child of this window and is hosted and activated in the
        /// dock; otherwise it is shown as a separate top-level window.
        /// </summary>
        public void ShowMdiChildForm([NotNull] Form childForm, bool useMdi = true)
        {
            if (childForm == null)
            {
                throw new ArgumentNullException("childForm");
            }

            if (useMdi)
            {
                childForm.MdiParent = this;
                childForm.Show();
                dataDisplayDock.ActivateMdiChild(childForm);
            }
            else
            {
                childForm.Show();
            }
        }

        /// <summary>
        /// Calls from workers are run on the UI thread through Invoke and block until the box is
        /// dismissed. Cancel is returned without showing anything when the main form is gone or a
        /// RadMessageBox is already visible, so this method never stacks boxes.
        /// </summary>
        internal static DialogResult ShowMessageBox([NotNull]string text, [CanBeNull]string caption = null, MessageBoxButtons buttons = MessageBoxButtons.OK, RadMessageIcon icon = RadMessageIcon.Info, MessageBoxDefaultButton defaultButton = MessageBoxDefaultButton.Button1)
        {
            if (text == null)
            {
                throw new ArgumentNullException("text");
            }

            if (GetInstance == null)
            {
                return DialogResult.Cancel;
            }

            if (GetInstance.InvokeRequired)
            {
                return (DialogResult) (GetInstance.Invoke(new Func<DialogResult>(() => ShowMessageBox(text, caption, buttons, icon, defaultButton))));
            }

            if ((RadMessageBox.Instance != null) && !RadMessageBox.Instance.Visible)
            {
                return RadMessageBox.Show(text, caption ?? string.Empty, buttons, icon, defaultButton);
            }

            return DialogResult.Cancel;
        }

        /// <summary>
        /// The load runs on a task while the UI thread waits up to DiscoverTimerFrequency before
        /// restoring the previous status text; windows the load opens are posted with BeginInvoke
        /// and appear once the UI thread is free.
        /// </summary>
        private void FileOpenButton_Click(object sender, EventArgs e)
        {
            var filterPairs = new Dictionary<string, string> {
                    {Properties.Resources.InstrumentDisplayForm_ExcelWorkbookExtension, Properties.Resources.InstrumentDisplayForm_ExcelWorkbookFileType},
                    {Properties.Resources.InstrumentDisplayForm_LegacyExcelWorkbookExtension, Properties.Resources.InstrumentDisplayForm_LegacyExcelWorkbookFileType}
                };

            OpenFileDialog openFileDialog = new OpenFileDialog
            {
                Filter = Utilities.CreateFileDialogFilter(filterPairs, Properties.Resources.InstrumentDisplayForm_All_Excel_Files),
                FilterIndex = 1,
                RestoreDirectory = true,
                Title = Properties.Resources.InstrumentDisplayForm_FileOpenDialogName
            };
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
            {
                string newProgressText = string.Format(Properties.Resources.InstrumentDisplayForm_FileOpenButton_Click_Reading, openFileDialog.SafeFileName);
                string oldProgressText = StatusLabel.Text;
                StatusLabel.Text = newProgressText;
                UseWaitCursor = true;
                openDataFileTask = Task.Factory.StartNew(() =>
                {
                    try
                    {
                        // Ordinal, case-sensitive test: only a lower-case ".csv" goes to the CSV
                        // reader, and everything else, ".CSV" included, is read as a spreadsheet.
                        if (String.CompareOrdinal(Path.GetExtension(openFileDialog.FileName), ".csv") == 0)
                        {
                            LoadCsvFile(openFileDialog.FileName);
                        }
                        else
                        {
                            LoadXlsFile(openFileDialog.FileName);
                        }
                    }
                    finally
                    {
                        // Posted rather than invoked, so the task never blocks on a UI thread that
                        // may itself be waiting on this task.
                        BeginInvoke(
                            (MethodInvoker)(() => UseWaitCursor = false));
                    }
                });
                Utilities.WaitForTaskToComplete(openDataFileTask, "openDataFileTask", DiscoverTimerFrequency);

                StatusLabel.Text = oldProgressText;
            }
        }

        /// <summary>
        /// Right-click opens the debug menu only when EnableDebugMenu is set; any other press,
        /// including a right-click without it, shows the About box.
        /// </summary>
        private void logoPictureBox_MouseDown(object sender, MouseEventArgs e)
        {
            if ((e.Button == MouseButtons.Right) && Properties.Settings.Default.EnableDebugMenu)
            {
                DebugContextMenuStrip.Show(logoPictureBox, e.Location);
            }
            else
            {
                AboutBoxForm aboutBoxForm = new AboutBoxForm();
                aboutBoxForm.ShowDialog(this);
            }
        }

        /// <summary>
        /// Unchecks the previously checked theme, applies the chosen one and checks it, so the
        /// clicked item ends up as the checked one.
        /// </summary>
        private void ThemeSelectorMenuItem_Click(object sender, EventArgs e)
        {
            RadMenuItem menuItem = sender as RadMenuItem;
            if (!(sender is RadMenuItem))
            {
                throw new TaltaTecIncorrectTypeException("menuItem", "RadMenuItem");
            }

            RadMenuItem currentSelectedItem = ThemeSelectorSplitButton.Items.Select(item => item as RadMenuItem).FirstOrDefault(radMenuItem => (radMenuItem != null) && radMenuItem.IsChecked);
            if (currentSelectedItem != null)
            {
                currentSelectedItem.IsChecked = false;
            }

            // Applied by the item text, which Load set to the theme name.
            Program.SetApplicationTheme(menuItem.Text);
            menuItem.IsChecked = true;
        }

        private void OptionsButton_Click(object sender, EventArgs e)
        {
            OptionsForm optionsForm = new OptionsForm();
            optionsForm.ShowDialog(this);
        }

        private void downloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleListDownloadAction();
        }

        private void configureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            HandleListConfigureAction();
        }

        private void ReportsButton_Click(object sender, EventArgs e)
        {
            ReportsForm.ShowReportsForm();
        }

        /// <summary>
        /// Debug-menu entries that open simulated recorder windows with no instrument attached.
        /// </summary>
        private void simulateVarcorderDownloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RecorderDisplayForm rdfv = new RecorderDisplayForm(InstrumentType.Varcorder);
            ShowMdiChildForm(rdfv, true);
        }

        private void simulateAmcorderDownloadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            RecorderDisplayForm rdfa = new RecorderDisplayForm(InstrumentType.Amcorder);
            ShowMdiChildForm(rdfa, true);
        }

        /// <summary>
        /// Creates the trace window on first use and reuses it; its FormClosed handler clears the
        /// field, so the next call builds a fresh one.
        /// </summary>
        private void ShowDebugTraceListenerForm()
        {
            if (debugTraceListenerForm == null)
            {
                debugTraceListenerForm = new DebugTraceListenerForm();
                debugTraceListenerForm.FormClosed += (sender, args) => debugTraceListenerForm = null;
            }

            if (!debugTraceListenerForm.Visible)
            {
                debugTraceListenerForm.Show();
            }

            debugTraceListenerForm.BringToFront();
        }

        /// <summary>
        /// Switches between pressed and normal graph images to give the image-only button press
        /// feedback; MouseUp and MouseLeave both restore the normal image.
        /// </summary>
        private void SetReportsButtonImage(bool pressed)
        {
            ReportsButton.Image = pressed ? Properties.Resources.Common_Icon_graph2 : Properties.Resources.Common_Icon_graph1;
        }

        private void ReportsButton_MouseDown(object sender, MouseEventArgs e)
        {
            SetReportsButtonImage(true);
        }

        private void ReportsButton_MouseUp(object sender, MouseEventArgs e)
        {
            SetReportsButtonImage(false);
        }

        private void ReportsButton_MouseLeave(object sender, EventArgs e)
        {
            SetReportsButtonImage(false);
        }

        /// <summary>
        /// The timer field is nulled, so a pass still running sees null at its end and does not
        /// restart the timer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (discoverInstrumentsTimer != null)
                {
                    discoverInstrumentsTimer.Dispose();
                    discoverInstrumentsTimer = null;
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Owns the two context menu strips and radContextMenu1, so disposing it in Dispose
        /// releases them.
        /// </summary>
        private IContainer components;
        private PictureBox logoPictureBox;
        private RadPanel topPanel;
        private RadDock dataDisplayDock;
        private DocumentContainer mdiDocumentContainer;
        private RadStatusStrip radStatusStrip1;
        private RadButtonElement FileOpenButton;
        private CommandBarSeparator commandBarSeparator1;
        private RadButtonElement OptionsButton;
        private RadLabelElement StatusLabel;
        private ContextMenuStrip InstrumentContextMenuStrip;
        private ToolStripMenuItem downloadToolStripMenuItem;
        private ToolStripMenuItem configureToolStripMenuItem;
        private RadSplitButtonElement ThemeSelectorSplitButton;
        private CommandBarSeparator commandBarSeparator2;
        private ContextMenuStrip DebugContextMenuStrip;
        private ToolStripMenuItem simulateAmcorderDownloadToolStripMenuItem;
        private ToolStripMenuItem simulateVarcorderDownloadToolStripMenuItem;
        /// <summary>
        /// Uses InstrumentContextMenuStrip, whose Opening handler always cancels.
        /// </summary>
        private RadListView instrumentListView;
        private RadCollapsiblePanel InstrumentListCollapsiblePanel;
        private RadPanel MainPanel;
        private RadButton ReportsButton;
        private RadContextMenu radContextMenu1;
        private RadMenuItem radMenuItem1;
        private RadMenuItem radMenuItem2;

        /// <summary>
        /// Designer layout: a top banner with logo and Reports button, the instrument list in a
        /// collapsible left panel, a status strip with options, open-file and theme buttons, and a
        /// dock filling the rest for child windows. The three mock rows it adds are cleared again
        /// in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            ListViewDataItem amcorderMockItem = new ListViewDataItem("<html><b>AmcorderBellevue2</b><br><i>Xstick on COM4<br><a href=\"#\">Download</a>&nbsp;|&nbsp;<a href=\"#\">Configure</a></html>");
            ListViewDataItem radioMockItem = new ListViewDataItem("<html><b>Xbee Radio (0x13A200, 0x406E4FC4)</b><br><i>Xstick on COM4<br>Identifying instrument...</html>");
            ListViewDataItem infraredMockItem = new ListViewDataItem("<html><b>Infrared Instrument</b><br><i>IR Interface on COM6<br><a href=\"#\">Download</a>&nbsp;|&nbsp;<a href=\"#\">Configure</a></html>");
            logoPictureBox = new PictureBox();
            topPanel = new RadPanel();
            ReportsButton = new RadButton();
            dataDisplayDock = new RadDock();
            mdiDocumentContainer = new DocumentContainer();
            InstrumentContextMenuStrip = new ContextMenuStrip(components);
            downloadToolStripMenuItem = new ToolStripMenuItem();
            configureToolStripMenuItem = new ToolStripMenuItem();
            radStatusStrip1 = new RadStatusStrip();
            StatusLabel = new RadLabelElement();
            OptionsButton = new RadButtonElement();
            commandBarSeparator1 = new CommandBarSeparator();
            FileOpenButton = new RadButtonElement();
            commandBarSeparator2 = new CommandBarSeparator();
            ThemeSelectorSplitButton = new RadSplitButtonElement();
            DebugContextMenuStrip = new ContextMenuStrip(components);
            simulateAmcorderDownloadToolStripMenuItem = new ToolStripMenuItem();
            simulateVarcorderDownloadToolStripMenuItem = new ToolStripMenuItem();
            instrumentListView = new RadListView();
            InstrumentListCollapsiblePanel = new RadCollapsiblePanel();
            MainPanel = new RadPanel();
            radContextMenu1 = new RadContextMenu(components);
            radMenuItem1 = new RadMenuItem();
            radMenuItem2 = new RadMenuItem();
            ((ISupportInitialize) logoPictureBox).BeginInit();
            ((ISupportInitialize) topPanel).BeginInit();
            topPanel.SuspendLayout();
            ((ISupportInitialize) ReportsButton).BeginInit();
            ((ISupportInitialize) dataDisplayDock).BeginInit();
            dataDisplayDock.SuspendLayout();
            ((ISupportInitialize) mdiDocumentContainer).BeginInit();
            InstrumentContextMenuStrip.SuspendLayout();
            ((ISupportInitialize) radStatusStrip1).BeginInit();
            DebugContextMenuStrip.SuspendLayout();
            ((ISupportInitialize) instrumentListView).BeginInit();
            ((ISupportInitialize) InstrumentListCollapsiblePanel).BeginInit();
            InstrumentListCollapsiblePanel.PanelContainer.SuspendLayout();
            InstrumentListCollapsiblePanel.SuspendLayout();
            ((ISupportInitialize) MainPanel).BeginInit();
            MainPanel.SuspendLayout();
            ((ISupportInitialize) this).BeginInit();
            SuspendLayout();
            //
            // logoPictureBox
            //
            logoPictureBox.BackColor = Color.Transparent;
            logoPictureBox.BackgroundImageLayout = ImageLayout.None;
            logoPictureBox.Cursor = Cursors.Hand;
            logoPictureBox.ErrorImage = null;
            logoPictureBox.Image = Properties.Resources.Common_Logo;
            logoPictureBox.Location = new Point(12, 18);
            logoPictureBox.Margin = new Padding(0);
            logoPictureBox.Name = "logoPictureBox";
            logoPictureBox.Size = new Size(229, 59);
            logoPictureBox.SizeMode = PictureBoxSizeMode.AutoSize;
            logoPictureBox.TabIndex = 1;
            logoPictureBox.TabStop = false;
            logoPictureBox.MouseDown += logoPictureBox_MouseDown;
            //
            // topPanel
            //
            topPanel.Controls.Add(ReportsButton);
            topPanel.Controls.Add(logoPictureBox);
            topPanel.Dock = DockStyle.Top;
            topPanel.Location = new Point(0, 0);
            topPanel.Name = "topPanel";
            topPanel.RootElement.ControlBounds = new Rectangle(0, 0, 200, 100);
            topPanel.Size = new Size(1083, 95);
            topPanel.TabIndex = 10;
            FillPrimitive topPanelFill = (FillPrimitive) topPanel.GetChildAt(0).GetChildAt(0);
            topPanelFill.BackColor2 = Color.FromArgb(12, 75, 108);
            topPanelFill.BackColor3 = Color.FromArgb(7, 46, 71);
            topPanelFill.BackColor4 = Color.FromArgb(102, 102, 102);
            topPanelFill.NumberOfColors = 3;
            topPanelFill.GradientStyle = GradientStyles.Linear;
            topPanelFill.GradientPercentage = 0F;
            topPanelFill.GradientPercentage2 = 0F;
            topPanelFill.ForeColor = Color.Black;
            topPanelFill.BackColor = Color.FromArgb(0, 71, 109);
            //
            // ReportsButton
            //
            ReportsButton.Anchor = AnchorStyles.Right;
            ReportsButton.BackColor = Color.Transparent;
            ReportsButton.Cursor = Cursors.Hand;
            ReportsButton.DisplayStyle = DisplayStyle.Image;
            ReportsButton.EnableCodedUITests = true;
            ReportsButton.Image = Properties.Resources.Common_Icon_graph1;
            ReportsButton.ImageAlignment = ContentAlignment.MiddleCenter;
            ReportsButton.Location = new Point(991, 3);
            ReportsButton.Name = "ReportsButton";
            ReportsButton.RootElement.ToolTipText = "Graph";
            ReportsButton.Size = new Size(90, 90);
            ReportsButton.TabIndex = 2;
            ReportsButton.Text = "Reports";
            ReportsButton.Click += ReportsButton_Click;
            ReportsButton.MouseDown += ReportsButton_MouseDown;
            ReportsButton.MouseLeave += ReportsButton_MouseLeave;
            ReportsButton.MouseUp += ReportsButton_MouseUp;
            RadButtonElement reportsButtonElement = (RadButtonElement) ReportsButton.GetChildAt(0);
            reportsButtonElement.Image = Properties.Resources.Common_Icon_graph1;
            reportsButtonElement.ImageAlignment = ContentAlignment.MiddleCenter;
            reportsButtonElement.DisplayStyle = DisplayStyle.Image;
            reportsButtonElement.Text = "Reports";
            reportsButtonElement.ForeColor = Color.Black;
            reportsButtonElement.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            reportsButtonElement.Alignment = ContentAlignment.MiddleCenter;
            reportsButtonElement.AutoSizeMode = RadAutoSizeMode.Auto;
            reportsButtonElement.Enabled = false;
            reportsButtonElement.StretchHorizontally = false;
            reportsButtonElement.StretchVertically = false;
            reportsButtonElement.ClickMode = ClickMode.Release;
            ((FillPrimitive) ReportsButton.GetChildAt(0).GetChildAt(0)).Visibility = ElementVisibility.Hidden;
            ImagePrimitive reportsButtonImage = (ImagePrimitive) ReportsButton.GetChildAt(0).GetChildAt(1).GetChildAt(0);
            reportsButtonImage.ImageScaling = ImageScaling.None;
            reportsButtonImage.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;
            reportsButtonImage.Opacity = 1D;
            reportsButtonImage.AutoSize = true;
            ((BorderPrimitive) ReportsButton.GetChildAt(0).GetChildAt(2)).Visibility = ElementVisibility.Hidden;
            //
            // dataDisplayDock
            //
            dataDisplayDock.AllowShowFocusCues = true;
            dataDisplayDock.AutoDetectMdiChildren = true;
            dataDisplayDock.AutoHideAnimation = AutoHideAnimateMode.Both;
            dataDisplayDock.Controls.Add(mdiDocumentContainer);
            dataDisplayDock.Dock = DockStyle.Fill;
            dataDisplayDock.EnableCodedUITests = true;
            dataDisplayDock.IsCleanUpTarget = true;
            dataDisplayDock.Location = new Point(0, 0);
            dataDisplayDock.MainDocumentContainer = mdiDocumentContainer;
            dataDisplayDock.Name = "dataDisplayDock";
            dataDisplayDock.RootElement.ControlBounds = new Rectangle(0, 0, 200, 200);
            dataDisplayDock.RootElement.MinSize = new Size(0, 0);
            dataDisplayDock.Size = new Size(764, 451);
            dataDisplayDock.SplitterWidth = 3;
            dataDisplayDock.TabIndex = 15;
            dataDisplayDock.TabStop = false;
            dataDisplayDock.Text = "radDock1";
            //
            // mdiDocumentContainer
            //
            mdiDocumentContainer.Name = "mdiDocumentContainer";
            mdiDocumentContainer.RootElement.ControlBounds = new Rectangle(0, 0, 200, 200);
            mdiDocumentContainer.RootElement.MinSize = new Size(0, 0);
            mdiDocumentContainer.SizeInfo.SizeMode = SplitPanelSizeMode.Fill;
            mdiDocumentContainer.SplitterWidth = 3;
            //
            // InstrumentContextMenuStrip
            //
            InstrumentContextMenuStrip.Items.AddRange(new ToolStripItem[] { downloadToolStripMenuItem, configureToolStripMenuItem });
            InstrumentContextMenuStrip.Name = "InstrumentContextMenuStrip";
            InstrumentContextMenuStrip.Size = new Size(138, 48);
            InstrumentContextMenuStrip.Opening += InstrumentContextMenuStrip_Opening;
            //
            // downloadToolStripMenuItem
            //
            downloadToolStripMenuItem.Name = "downloadToolStripMenuItem";
            downloadToolStripMenuItem.Size = new Size(137, 22);
            downloadToolStripMenuItem.Text = "Download...";
            downloadToolStripMenuItem.Click += downloadToolStripMenuItem_Click;
            //
            // configureToolStripMenuItem
            //
            configureToolStripMenuItem.Name = "configureToolStripMenuItem";
            configureToolStripMenuItem.Size = new Size(137, 22);
            configureToolStripMenuItem.Text = "Configure...";
            configureToolStripMenuItem.Click += configureToolStripMenuItem_Click;
            //
            // radStatusStrip1
            //
            radStatusStrip1.EnableCodedUITests = true;
            radStatusStrip1.Items.AddRange(new RadItem[] { StatusLabel, OptionsButton, commandBarSeparator1, FileOpenButton, commandBarSeparator2, ThemeSelectorSplitButton });
            radStatusStrip1.Location = new Point(319, 546);
            radStatusStrip1.Name = "radStatusStrip1";
            radStatusStrip1.Padding = new Padding(0, 3, 0, 0);
            radStatusStrip1.RootElement.ControlBounds = new Rectangle(319, 546, 300, 24);
            radStatusStrip1.RootElement.StretchVertically = true;
            radStatusStrip1.Size = new Size(764, 30);
            radStatusStrip1.TabIndex = 20;
            radStatusStrip1.Text = "radStatusStrip1";
            //
            // StatusLabel
            //
            StatusLabel.AccessibleDescription = "StatusLabel";
            StatusLabel.AccessibleName = "StatusLabel";
            StatusLabel.Alignment = ContentAlignment.MiddleLeft;
            StatusLabel.AutoSize = true;
            StatusLabel.AutoSizeMode = RadAutoSizeMode.Auto;
            StatusLabel.Margin = new Padding(0);
            StatusLabel.Name = "StatusLabel";
            StatusLabel.PositionOffset = new SizeF(0F, 0F);
            radStatusStrip1.SetSpring(StatusLabel, true);
            StatusLabel.Text = "STATUS";
            StatusLabel.TextAlignment = ContentAlignment.MiddleLeft;
            StatusLabel.TextWrap = true;
            //
            // OptionsButton
            //
            OptionsButton.AutoSize = false;
            OptionsButton.AutoSizeMode = RadAutoSizeMode.WrapAroundChildren;
            OptionsButton.Bounds = new Rectangle(0, 0, 110, 22);
            OptionsButton.Name = "OptionsButton";
            OptionsButton.PositionOffset = new SizeF(0F, 0F);
            radStatusStrip1.SetSpring(OptionsButton, false);
            OptionsButton.Text = "Options...";
            OptionsButton.Click += OptionsButton_Click;
            //
            // commandBarSeparator1
            //
            commandBarSeparator1.AccessibleDescription = "commandBarSeparator1";
            commandBarSeparator1.AccessibleName = "commandBarSeparator1";
            commandBarSeparator1.Name = "commandBarSeparator1";
            radStatusStrip1.SetSpring(commandBarSeparator1, false);
            commandBarSeparator1.VisibleInOverflowMenu = false;
            //
            // FileOpenButton
            //
            FileOpenButton.AutoSize = false;
            FileOpenButton.AutoSizeMode = RadAutoSizeMode.WrapAroundChildren;
            FileOpenButton.Bounds = new Rectangle(0, 0, 110, 22);
            FileOpenButton.Margin = new Padding(0);
            FileOpenButton.Name = "FileOpenButton";
            FileOpenButton.Padding = new Padding(0);
            FileOpenButton.PositionOffset = new SizeF(0F, 0F);
            radStatusStrip1.SetSpring(FileOpenButton, false);
            FileOpenButton.Text = "Open File...";
            FileOpenButton.Click += FileOpenButton_Click;
            //
            // commandBarSeparator2
            //
            commandBarSeparator2.AccessibleDescription = "commandBarSeparator2";
            commandBarSeparator2.AccessibleName = "commandBarSeparator2";
            commandBarSeparator2.Name = "commandBarSeparator2";
            radStatusStrip1.SetSpring(commandBarSeparator2, false);
            commandBarSeparator2.VisibleInOverflowMenu = false;
            //
            // ThemeSelectorSplitButton
            //
            ThemeSelectorSplitButton.AccessibleDescription = "ThemeSelectorSplitButton";
            ThemeSelectorSplitButton.AccessibleName = "ThemeSelectorSplitButton";
            ThemeSelectorSplitButton.Alignment = ContentAlignment.TopLeft;
            ThemeSelectorSplitButton.ArrowButtonMinSize = new Size(12, 12);
            ThemeSelectorSplitButton.AutoSize = false;
            ThemeSelectorSplitButton.AutoSizeMode = RadAutoSizeMode.WrapAroundChildren;
            ThemeSelectorSplitButton.Bounds = new Rectangle(0, 0, 50, 22);
            ThemeSelectorSplitButton.DefaultItem = null;
            ThemeSelectorSplitButton.DisplayStyle = DisplayStyle.Image;
            ThemeSelectorSplitButton.DropDownDirection = RadDirection.Down;
            ThemeSelectorSplitButton.ExpandArrowButton = false;
            ThemeSelectorSplitButton.Image = Properties.Resources.Common_ThemeSelectorIcon;
            ThemeSelectorSplitButton.ImageAlignment = ContentAlignment.MiddleCenter;
            ThemeSelectorSplitButton.Name = "ThemeSelectorSplitButton";
            ThemeSelectorSplitButton.ShowArrow = true;
            radStatusStrip1.SetSpring(ThemeSelectorSplitButton, false);
            //
            // DebugContextMenuStrip
            //
            DebugContextMenuStrip.Items.AddRange(new ToolStripItem[] { simulateAmcorderDownloadToolStripMenuItem, simulateVarcorderDownloadToolStripMenuItem });
            DebugContextMenuStrip.Name = "DebugContextMenuStrip";
            DebugContextMenuStrip.ShowImageMargin = false;
            DebugContextMenuStrip.Size = new Size(215, 48);
            //
            // simulateAmcorderDownloadToolStripMenuItem
            //
            simulateAmcorderDownloadToolStripMenuItem.Name = "simulateAmcorderDownloadToolStripMenuItem";
            simulateAmcorderDownloadToolStripMenuItem.Size = new Size(214, 22);
            simulateAmcorderDownloadToolStripMenuItem.Text = "Simulate Amcorder Download";
            simulateAmcorderDownloadToolStripMenuItem.Click += simulateAmcorderDownloadToolStripMenuItem_Click;
            //
            // simulateVarcorderDownloadToolStripMenuItem
            //
            simulateVarcorderDownloadToolStripMenuItem.Name = "simulateVarcorderDownloadToolStripMenuItem";
            simulateVarcorderDownloadToolStripMenuItem.Size = new Size(214, 22);
            simulateVarcorderDownloadToolStripMenuItem.Text = "Simulate Varcorder Download...";
            simulateVarcorderDownloadToolStripMenuItem.Click += simulateVarcorderDownloadToolStripMenuItem_Click;
            //
            // instrumentListView
            //
            instrumentListView.AllowColumnReorder = false;
            instrumentListView.AllowColumnResize = false;
            instrumentListView.AllowEdit = false;
            instrumentListView.AllowRemove = false;
            instrumentListView.AutoScroll = true;
            instrumentListView.ContextMenuStrip = InstrumentContextMenuStrip;
            instrumentListView.Dock = DockStyle.Fill;
            instrumentListView.EnableCodedUITests = true;
            amcorderMockItem.Image = Properties.Resources.UIMock_TaltaTecProductTypeAmcorder;
            amcorderMockItem.Text = "<html><b>AmcorderBellevue2</b><br><i>Xstick on COM4<br><a href=\"#\">Download</a>&nbsp;|&nbsp;<a href=\"#\">Configure</a></html>";
            radioMockItem.Image = Properties.Resources.UIMock_TaltaTecTransportTypeXstick;
            radioMockItem.Text = "<html><b>Xbee Radio (0x13A200, 0x406E4FC4)</b><br><i>Xstick on COM4<br>Identifying instrument...</html>";
            infraredMockItem.Image = Properties.Resources.UIMock_TaltaTecTransportTypeIrImage;
            infraredMockItem.Text = "<html><b>Infrared Instrument</b><br><i>IR Interface on COM6<br><a href=\"#\">Download</a>&nbsp;|&nbsp;<a href=\"#\">Configure</a></html>";
            instrumentListView.Items.AddRange(new ListViewDataItem[] { amcorderMockItem, radioMockItem, infraredMockItem });
            instrumentListView.ItemSize = new Size(255, 60);
            instrumentListView.ItemSpacing = 20;
            instrumentListView.Location = new Point(0, 0);
            instrumentListView.Name = "instrumentListView";
            instrumentListView.Padding = new Padding(10);
            instrumentListView.SelectLastAddedItem = false;
            instrumentListView.ShowColumnHeaders = false;
            instrumentListView.ShowGridLines = true;
            instrumentListView.Size = new Size(284, 479);
            instrumentListView.TabIndex = 18;
            //
            // InstrumentListCollapsiblePanel
            //
            InstrumentListCollapsiblePanel.AnimationInterval = 10;
            InstrumentListCollapsiblePanel.AnimationType = CollapsiblePanelAnimationType.Slide;
            InstrumentListCollapsiblePanel.Dock = DockStyle.Left;
            InstrumentListCollapsiblePanel.ExpandDirection = RadDirection.Right;
            InstrumentListCollapsiblePanel.HeaderText = "No instruments found yet";
            InstrumentListCollapsiblePanel.Location = new Point(0, 95);
            InstrumentListCollapsiblePanel.Name = "InstrumentListCollapsiblePanel";
            InstrumentListCollapsiblePanel.OwnerBoundsCache = new Rectangle(0, 95, 400, 200);
            InstrumentListCollapsiblePanel.PanelContainer.Controls.Add(instrumentListView);
            InstrumentListCollapsiblePanel.PanelContainer.Size = new Size(284, 479);
            InstrumentListCollapsiblePanel.Size = new Size(319, 481);
            InstrumentListCollapsiblePanel.TabIndex = 22;
            InstrumentListCollapsiblePanel.Text = "radCollapsiblePanel1";
            //
            // MainPanel
            //
            MainPanel.Controls.Add(dataDisplayDock);
            MainPanel.Dock = DockStyle.Fill;
            MainPanel.Location = new Point(319, 95);
            MainPanel.Name = "MainPanel";
            MainPanel.Size = new Size(764, 451);
            MainPanel.TabIndex = 23;
            MainPanel.Text = "radPanel1";
            //
            // radContextMenu1
            //
            radContextMenu1.Items.AddRange(new RadItem[] { radMenuItem1, radMenuItem2 });
            //
            // radMenuItem1
            //
            radMenuItem1.Name = "radMenuItem1";
            radMenuItem1.Text = "radMenuItem1";
            //
            // radMenuItem2
            //
            radMenuItem2.Name = "radMenuItem2";
            radMenuItem2.Text = "radMenuItem2";
            //
            // InstrumentDisplayForm
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(1083, 576);
            Controls.Add(MainPanel);
            Controls.Add(radStatusStrip1);
            Controls.Add(InstrumentListCollapsiblePanel);
            Controls.Add(topPanel);
            IsMdiContainer = true;
            MinimumSize = new Size(965, 567);
            Name = "InstrumentDisplayForm";
            RootElement.ApplyShapeToControl = true;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "InstrumentDisplayForm";
            FormClosing += InstrumentDisplayForm_FormClosing;
            Load += InstrumentDisplayForm_Load;
            EnabledChanged += InstrumentDisplayForm_EnabledChanged;
            ((ISupportInitialize) logoPictureBox).EndInit();
            ((ISupportInitialize) topPanel).EndInit();
            topPanel.ResumeLayout(false);
            topPanel.PerformLayout();
            ((ISupportInitialize) ReportsButton).EndInit();
            ((ISupportInitialize) dataDisplayDock).EndInit();
            dataDisplayDock.ResumeLayout(false);
            ((ISupportInitialize) mdiDocumentContainer).EndInit();
            InstrumentContextMenuStrip.ResumeLayout(false);
            ((ISupportInitialize) radStatusStrip1).EndInit();
            DebugContextMenuStrip.ResumeLayout(false);
            ((ISupportInitialize) instrumentListView).EndInit();
            InstrumentListCollapsiblePanel.PanelContainer.ResumeLayout(false);
            ((ISupportInitialize) InstrumentListCollapsiblePanel).EndInit();
            InstrumentListCollapsiblePanel.ResumeLayout(false);
            ((ISupportInitialize) MainPanel).EndInit();
            MainPanel.ResumeLayout(false);
            ((ISupportInitialize) this).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        #endregion
    }
}
