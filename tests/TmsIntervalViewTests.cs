/*
 * Drives a full TMS recorder session through the main window. Devices for a TMS stick and recorder
 * are started and the radio is resolved. The row's Download button then opens a window whose
 * worker thread is waited out, and the reports tree is checked. Two longer-interval views follow,
 * one from the download and one from the same readings saved to and reloaded from an xlsx file,
 * and their rows are checked. NewWindow finds the MDI child an action opens, and
 * ViewAtLongerInterval answers the modal interval dialog from a timer.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Telerik.WinControls.UI;
using Xunit;
using static TaltaTec.TmsInstrument;

namespace TaltaTec.Tests
{
    public class TmsIntervalViewTests
    {
        /// <summary>
        /// Snapshots the MDI children, runs the action, and returns the one new
        /// RecorderDisplayForm; the action must open exactly one, or Single throws.
        /// </summary>
        private static RecorderDisplayForm NewWindow(InstrumentDisplayForm main, Action open)
        {
            Form[] before = main.MdiChildren;
            open();
            return main.MdiChildren.OfType<RecorderDisplayForm>().Single(f => !before.Contains(f));
        }

        /// <summary>Clicks the window's Time Interval button, makes the choice in the dialog it opens and gives back the window that opens.</summary>
        private static RecorderDisplayForm ViewAtLongerInterval(InstrumentDisplayForm main, RecorderDisplayForm form, Action<CreateNewTimeIntervalView> choose)
        {
            // PerformClick does not return while the dialog is modal, so the choice is made from a
            // timer that ticks inside that dialog's message loop.
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (s, e) =>
                {
                    var view = Application.OpenForms.OfType<CreateNewTimeIntervalView>().FirstOrDefault(v => v.Visible);
                    if (view != null)
                    {
                        // Stopped before choosing, so a later tick cannot act on the dialog a
                        // second time.
                        timer.Stop();
                        choose(view);
                    }
                };
                timer.Start();
                return NewWindow(main, ChartUi.Field<RadButton>(form, "newTimeIntervalButton").PerformClick);
            }
        }

        /// <summary>
        /// Each reading becomes its time, energy A, current A and voltage, and the rows are joined
        /// with " | " so a whole view compares as one string.
        /// </summary>
        private static string Rows(RecorderDisplayForm form) => string.Join(" | ", form.InstrumentReadings.Data.Cast<TmsReading>()
            .Select(r => $"{r.Timestamp:HH:mm} {r.ActiveEnergyChannelA} {r.RmsCurrentChannelA} {r.RmsVoltageChannel}"));

        [Fact]
        public void TmsDownloadReachesReportsAndItsLongerIntervalViewsSumEnergyAndAverageCurrentAndVoltage()
        {
            // Readings every 5 minutes from 10:00: energy A 1+i, current A 10*i, voltage 120+i (calibration slopes 1).
            var devices = new[] { "[tms-stick 78]", "[tms-recorder 13A200 40B1C2D3 TMS-T]", "name = Yard T", "calibration = 0, 0, 0, 0, 0, 1, 1, 1, 1, 1" }
                .Concat(Enumerable.Range(0, 8).Select(i => $"reading = 2026-12-01 10:{5 * i:00}, {1 + i}, 0, {10 * i}, 0, {120 + i}, 0"));
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
            using (PortsLock.Take())
            {
                var ports = DeviceStandIns.Program.Start(devices.ToArray());
                try
                {
                    var radio = new RadioInstrument(null, new DnpRecorderXStickSerialPortDevice("/dev/ttyUSB78"), new XBeeRadio(0x13A200, 0x40B1C2D3));
                    // The radio starts with no instrument; the resolved one is set before the row
                    // is built from the radio.
                    radio.Instrument = radio.ResolveInstrument(false);
                    ChartUi.RunWithoutPorts(() =>
                    {
                        using (var main = new InstrumentDisplayForm())
                        using (var closeMessages = new System.Windows.Forms.Timer { Interval = 200, Enabled = true })
                        {
                            // The save prompts on close are answered No.
                            closeMessages.Tick += (s, e) => { if (RadMessageBox.Instance.Visible) RadMessageBox.Instance.Close(); };
                            main.Show();
                            WaitForm.StopWaiting();
                            // An earlier download's window is open: the TMS window opens maximized over it.
                            main.ShowMdiChildForm(new RecorderDisplayForm(ChartUi.VarcorderReadings("VC earlier", 10)), true);
                            main.InstrumentListView.Items.Add(new InstrumentUiDataItem(radio) { Tag = radio });
                            Application.DoEvents();

                            // The row's Download button: refresh, download, configure.
                            var download = NewWindow(main, TelerikControlsTests.All(main.InstrumentListView.Controls.Cast<Control>().Single()).OfType<Button>().ElementAt(1).PerformClick);
                            // The download runs on the window's private worker thread; messages
                            // are pumped while waiting, for at most 60 seconds, so calls it posts
                            // to the UI run, and once more after it ends.
                            var worker = ChartUi.Field<Thread>(download, "workerThread");
                            for (var watch = Stopwatch.StartNew(); worker.IsAlive && watch.Elapsed.TotalSeconds < 60; Thread.Sleep(10))
                            {
                                Application.DoEvents();
                            }
                            Application.DoEvents();

                            // The recorder's name line, Yard T, must appear as a session node in
                            // the reports tree.
                            var tree = ChartUi.Field<RadTreeView>(ChartUi.ShowReports(), "SessionTreeView");
                            Assert.Contains(tree.Nodes, n => n.Text == "Yard T");
                            var timeInterval = ChartUi.Field<RadButton>(download, "newTimeIntervalButton");
                            var save = ChartUi.Field<RadButton>(download, "saveButton");
                            Assert.True(timeInterval.Visible && timeInterval.Enabled && save.Visible && save.Enabled);
                            // A Right at or before Left means the two buttons do not overlap.
                            Assert.True(timeInterval.Right <= save.Left, $"Time Interval {timeInterval.Bounds} overlaps Save {save.Bounds}");

                            // 15 minutes: 10:00 stands alone, 10:05-10:15 and 10:20-10:30 close a group each, 10:35 is left over.
                            var quarterHours = ViewAtLongerInterval(main, download, view =>
                            {
                                // The dialog's first link is clicked through the protected
                                // OnLinkClicked, since LinkLabel has no public way to click a
                                // link.
                                var link = ChartUi.Field<LinkLabel>(view, "linkLabel1");
                                typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                                    .Invoke(link, new object[] { new LinkLabelLinkClickedEventArgs(link.Links[0]) });
                            });
                            // Worked example: 10:05 to 10:15 carry energy 2, 3, 4, current 10, 20,
                            // 30 and voltage 121 to 123, giving 9, 20 and 122 stamped 10:15; 10:20
                            // to 10:30 give 5+6+7 = 18, 50 and 125.
                            Assert.Equal("10:00 1 0 120 | 10:15 9 20 122 | 10:30 18 50 125", Rows(quarterHours));

                            // Saved and opened again, then 10 minutes (the dialog's first choice) through Generate New Data Set.
                            download.GetType().GetMethod("SaveDataToXls", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(download, new object[] { file });
                            // LoadXlsFile is private and opens its window as an MDI child, which
                            // NewWindow picks up.
                            var opened = NewWindow(main, () => main.GetType().GetMethod("LoadXlsFile", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(main, new object[] { file }));
                            var tenMinutes = ViewAtLongerInterval(main, opened, view => ChartUi.Field<RadButton>(view, "okButton").PerformClick());
                            // Pairs are summed and averaged: 10:05 and 10:10 give energy 2+3 = 5,
                            // current 15 and voltage 121.5 under 10:10; 10:35 has no partner and
                            // is dropped.
                            Assert.Equal("10:00 1 0 120 | 10:10 5 15 121.5 | 10:20 9 35 123.5 | 10:30 13 55 125.5", Rows(tenMinutes));
                            Assert.Contains(tree.Nodes, n => n.Text == tenMinutes.InstrumentReadings.ReadingsInstrumentName);
                            main.Close();
                        }
                    });
                }
                finally
                {
                    ports.ForEach(p => p.Dispose());
                    File.Delete(file);
                    // The folder FolderForPort names for the stick's port is removed with all its
                    // contents.
                    Directory.Delete(DALLEVIK.SCL.Outstation.FolderForPort("/dev/ttyUSB78"), true);
                }
            }
        }
    }
}
