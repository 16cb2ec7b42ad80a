/*
 * Exercises the program's Telerik-based forms and a few private Program helpers: log zipping,
 * theme selection, the time-interval dialog, the main window's instrument row, and the recorder
 * window's grid and CSV export. Form tests run their bodies through ChartUi.Run or
 * RunWithoutPorts. They reach private controls and methods by reflection, through ChartUi.Field
 * and GetMethod. Pump and All are shared helpers that TmsIntervalViewTests also calls: Pump lets
 * pending messages run and All walks a control tree.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TaltaTec.Common;
using Telerik.WinControls.UI;
using Xunit;

namespace TaltaTec.Tests
{
    /// <summary>What the control-library stand-in carries, through the program's own forms and code.</summary>
    public class TelerikControlsTests
    {
        /// <summary>
        /// Gives the message loop about 200 ms, twenty rounds of DoEvents with 10 ms sleeps, so
        /// layout and posted calls finish before the assertions look at controls.
        /// </summary>
        internal static void Pump()
        {
            for (int i = 0; i < 20; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(10);
            }
        }

        [Fact]
        public void LogZippingWritesAZipHoldingTheLogAndDropsThePlainLog()
        {
            string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");
            File.WriteAllText(log, "first line of the log");

            // ZipLogFile must leave the log's full path plus .zip holding one entry named after
            // the log's file name, and delete the plain log.
            typeof(Program).GetMethod("ZipLogFile", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { log });

            using (ZipArchive zip = ZipFile.OpenRead(log + ".zip"))
            using (var reader = new StreamReader(zip.Entries.Single(e => e.FullName == Path.GetFileName(log)).Open()))
            {
                Assert.Equal("first line of the log", reader.ReadToEnd());
            }
            Assert.False(File.Exists(log));
            File.Delete(log + ".zip");
        }

        [Fact]
        public void ThemeSelectorListsTheShippedThemeAndSettingItColoursTheFormsThatLoad()
        {
            ChartUi.Run(() =>
            {
                string directory = Environment.CurrentDirectory;
                // Themes are looked up with the current directory set to the test binaries'
                // folder; the finally block puts the old directory back.
                Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
                try
                {
                    string theme = Program.GetAvailableThemes().Single();
                    Program.SetApplicationTheme(theme);

                    using (var view = new CreateNewTimeIntervalView(300))
                    {
                        view.Show();
                        Assert.Equal(theme, Telerik.WinControls.ThemeResolutionService.ApplicationThemeName);
                        // A BackColor other than the system default shows that the theme reached a
                        // form created after it was set.
                        Assert.NotEqual(System.Drawing.SystemColors.Control, view.BackColor);
                        view.Close();
                    }
                }
                finally
                {
                    // Clearing the application theme keeps later tests on the default look.
                    Telerik.WinControls.ThemeResolutionService.ApplicationThemeName = null;
                    Environment.CurrentDirectory = directory;
                }
            });
        }

        [Fact]
        public void NewTimeIntervalViewGivesBackTheIntervalTimesTheChosenMultiple()
        {
            ChartUi.Run(() =>
            {
                using (var view = new CreateNewTimeIntervalView(300))
                {
                    // Shown fires once ShowDialog has the dialog up, so the handler runs inside
                    // its modal loop and the OK click ends it.
                    view.Shown += (s, e) =>
                    {
                        ChartUi.Field<RadTrackBar>(view, "LogIntervalTrackBar").Value = 4;
                        ChartUi.Field<RadButton>(view, "okButton").PerformClick();
                    };

                    Assert.Equal(DialogResult.OK, view.ShowDialog());
                    // The result is the base interval times the trackbar value: 300 × 4 = 1200
                    // seconds.
                    Assert.Equal(1200, view.NewTimeIntervalInSeconds);
                }
            });
        }

        /// <summary>
        /// Yields the control, then each child's whole subtree in Controls order, recursively, so
        /// every descendant at any depth is reached.
        /// </summary>
        internal static System.Collections.Generic.IEnumerable<Control> All(Control control)
        {
            yield return control;
            foreach (Control child in control.Controls)
                foreach (Control inner in All(child))
                    yield return inner;
        }

        [Fact]
        public void MainWindowRowShowsTheInstrumentAndItsDownloadButtonReachesTheDownloadAction()
        {
            var gps = new GpsInstrument(new GpsSerialPortDevice("ttyTelerikControlsTest"));
            var item = new InstrumentUiDataItem(gps) { Tag = gps };
            ChartUi.RunWithoutPorts(() =>
            {
                using (var form = new InstrumentDisplayForm())
                {
                    form.Show();
                    form.InstrumentListView.Items.Add(item);
                    WaitForm.StopWaiting();
                    Pump();

                    // The list view holds one child control per item, so exactly one row is
                    // expected for the one item added.
                    Control row = form.InstrumentListView.Controls.Cast<Control>().Single();
                    Assert.Contains(All(row).OfType<Label>(), label => label.Text == item.Text && label.Visible);
                    Assert.Contains(All(row).OfType<Label>(), label => label.Image != null);
                    Button[] buttons = All(row).OfType<Button>().ToArray();
                    // The row carries three buttons; index 1 is the download button, the same one
                    // TmsIntervalViewTests clicks.
                    Assert.Equal(3, buttons.Length);

                    // A GPS row has no display of its own: the download action says so.
                    var error = Assert.Throws<TaltaTecException>(() => buttons[1].PerformClick());
                    Assert.Contains("HandleListDownloadAction", error.Message);
                    form.Close();
                }
            });
        }

        [Fact]
        public void RecorderWindowShowsTheReadingsInItsGridAndExportsThemToCsv()
        {
            RecorderInstrument.RecorderReadings readings = TestData.VarcorderTestReadings;
            string csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".csv");
            ChartUi.Run(() =>
            {
                // The null header is cast so that the constructor overload taking an
                // InstrumentDataFileHeader is chosen.
                using (var form = new RecorderDisplayForm(readings, (InstrumentDataFile.InstrumentDataFileHeader)null))
                {
                    form.Show();
                    Pump();
                    var grid = ChartUi.Field<RadGridView>(form, "gridView");
                    Assert.Equal(readings.Data.Count, grid.Rows.Count);

                    form.GetType().GetMethod("SaveDataToCsv", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { csv });
                    form.Close();
                }
            });

            string[] lines = File.ReadAllLines(csv);
            File.Delete(csv);
            var first = (RecorderInstrument.AmpereRecorderReading)readings.Data[0];
            Assert.Contains(lines, l => l.StartsWith("Name"));
            // The CSV starts with a preamble that includes a Name line, then a header line
            // starting with Time, followed by exactly one line per reading.
            int header = Array.FindIndex(lines, l => l.StartsWith("Time"));
            Assert.True(header > 0);
            Assert.Equal(readings.Data.Count, lines.Length - header - 1);
            // The first data line must contain the first reading formatted with N1 in the current
            // culture.
            Assert.Contains(first.Reading.ToString("N1"), lines[header + 1]);
        }
    }
}
