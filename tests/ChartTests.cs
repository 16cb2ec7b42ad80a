// Charts through TaltaTec's forms: the recorder window's live chart, Reports (sessions, series on and off,
// trackball, range, print preview), the Options example chart, and the log folder named with the version.
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using Telerik.WinControls.UI;
using Xunit;

namespace TaltaTec.Tests
{
    /// <summary>
    /// Every form of the tests lives on one UI thread, as in the program (Reports is one shared form). Under Mono a
    /// second thread showing forms can take the X events that this one waits for, and both stop.
    /// </summary>
    internal static class ChartUi
    {
        private static readonly Control Invoker;

        static ChartUi()
        {
            var ready = new ManualResetEvent(false);
            Control invoker = null;
            var thread = new Thread(() =>
            {
                invoker = new Control();
                invoker.CreateControl();
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
            Invoker = invoker;
        }

        public static void Run(Action action)
        {
            ExceptionDispatchInfo failure = null;
            Invoker.Invoke((MethodInvoker)(() =>
            {
                try
                {
                    ReleaseReports();
                    action();
                }
                catch (Exception ex)
                {
                    failure = ExceptionDispatchInfo.Capture(ex);
                }
                finally
                {
                    ReleaseReports();
                }
            }));
            failure?.Throw();
        }

        /// <summary>Runs a main-window test with no transport kinds: its discovery opens no serial port that other tests use.</summary>
        public static void RunWithoutPorts(Action action)
        {
            var transports = Properties.Settings.Default.TransportsToLoad;
            string[] kinds = transports.Cast<string>().ToArray();
            transports.Clear();
            try
            {
                Run(action);
            }
            finally
            {
                transports.AddRange(kinds);
            }
        }

        /// <summary>
        /// Lets go of the shared Reports form, so that each test gets one of its own; one made here is disposed.
        /// </summary>
        private static void ReleaseReports()
        {
            FieldInfo instance = typeof(ReportsForm).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static);
            var reports = instance.GetValue(null) as ReportsForm;
            instance.SetValue(null, null);
            // A test of the program's exit may have closed Reports for the rest of the process.
            typeof(ReportsForm).GetField("isClosed", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            if (reports != null && !reports.InvokeRequired)
            {
                // Disposed, not closed: closing saves its place in the settings, which reaches the
                // settings handlers of forms other tests left open.
                reports.Dispose();
            }
        }

        public static ReportsForm ShowReports()
        {
            ReportsForm.ShowReportsForm();
            Application.DoEvents();
            return Application.OpenForms.OfType<ReportsForm>().Single();
        }

        public static T Field<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);

        /// <summary>Pixels of clear colour (series lines), as against the greys, black and white of the frame.</summary>
        public static int ColouredPixels(Bitmap bitmap)
        {
            int count = 0;
            for (int x = 0; x < bitmap.Width; x += 2)
            {
                for (int y = 0; y < bitmap.Height; y += 2)
                {
                    Color c = bitmap.GetPixel(x, y);
                    count += Math.Max(c.R, Math.Max(c.G, c.B)) - Math.Min(c.R, Math.Min(c.G, c.B)) > 80 ? 1 : 0;
                }
            }
            return count;
        }

        public static Bitmap Snapshot(Control control)
        {
            var bitmap = new Bitmap(control.Width, control.Height);
            control.DrawToBitmap(bitmap, new Rectangle(Point.Empty, control.Size));
            return bitmap;
        }

        /// <summary>Varcorder readings every 15 minutes: amps rising, power factor leading at 0.8.</summary>
        public static RecorderInstrument.RecorderReadings VarcorderReadings(string name, int count)
        {
            var readings = new RecorderInstrument.RecorderReadings
            {
                ReadingsInstrumentType = Protocol.SLAP.InstrumentType.Varcorder9100,
                ReadingsInstrumentName = name,
                TotalReadings = (uint)count,
            };
            var start = new DateTime(2026, 3, 2, 8, 0, 0);
            for (int i = 0; i < count; i++)
            {
                readings.Data.Add(new VarcorderInstrument.VarcorderReading(start.AddMinutes(15 * i), 10 + i, 0.8, i));
            }
            return readings;
        }
    }

    public class ChartTests
    {
        [Fact]
        public void RecorderWindowChartsTheReadingsItIsGiven()
        {
            ChartUi.Run(() =>
            {
                var form = new RecorderDisplayForm(ChartUi.VarcorderReadings("VC chart", 40));
                try
                {
                    form.Show();
                    Application.DoEvents();
                    var chart = ChartUi.Field<Chart>(form, "liveChartView");

                    Series amps = chart.Series.Single(s => s.YValueMembers == "Reading");
                    Assert.Equal(Enumerable.Range(10, 40).Select(v => (double)v), amps.Points.Select(p => p.YValues[0]));
                    // Leading power factor 0.8 is plotted above 1, in the power factor area, now shown.
                    Series powerFactor = chart.Series.Single(s => s.ChartArea == "PowerFactorArea");
                    Assert.All(powerFactor.Points, p => Assert.Equal(1.2, p.YValues[0], 6));
                    Assert.True(chart.ChartAreas["PowerFactorArea"].Visible);
                    Assert.True(ChartUi.ColouredPixels(ChartUi.Snapshot(chart)) > 100);
                }
                finally
                {
                    form.Close();
                }
            });
        }

        [Fact]
        public void ReportsShowTheOpenSessionWithSeriesOnAndOffTrackballAndRange()
        {
            ChartUi.Run(() =>
            {
                var recorder = new RecorderDisplayForm(ChartUi.VarcorderReadings("VC reports", 96));
                recorder.Show();
                Application.DoEvents();
                ReportsForm reports = ChartUi.ShowReports();

                var chart = ChartUi.Field<RadChartView>(reports, "MainChartView");
                var tree = ChartUi.Field<RadTreeView>(reports, "SessionTreeView");
                RadTreeNode session = tree.Nodes.Single(n => n.Text == "VC reports");
                Assert.Equal(4, session.Nodes.Count);
                int shown = chart.Series.Count;
                Assert.True(shown >= 4);

                // Unchecking a series in the tree takes it off the chart; checking brings it back.
                RadTreeNode kwh = session.Nodes.Single(n => n.Name == "KWH");
                kwh.Checked = false;
                Assert.Equal(shown - 1, chart.Series.Count);
                kwh.Checked = true;
                Assert.Equal(shown, chart.Series.Count);

                // The range selector shows the second half only: the trackball's leftmost time is past the middle.
                var range = ChartUi.Field<RadRangeSelector>(reports, "MainRangeSelector");
                range.EndRange = 100;
                range.StartRange = 50;
                chart.Refresh();
                var label = ChartUi.Field<RadLabel>(reports, "trackballDetailsLabel");
                label.Text = string.Empty;
                MethodInfo mouseMove = typeof(Control).GetMethod("OnMouseMove", BindingFlags.NonPublic | BindingFlags.Instance);
                for (int x = 0; x < chart.Width && label.Text.Length == 0; x++)
                {
                    mouseMove.Invoke(chart, new object[] { new MouseEventArgs(MouseButtons.None, 0, x, chart.Height / 2, 0) });
                }
                string[] lines = label.Text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
                Assert.True(DateTime.Parse(lines[0]) >= new DateTime(2026, 3, 2, 8, 0, 0).AddMinutes(15 * 47));
                // The power factor line shows the leading value as read (0.8), not as plotted (1.2).
                Assert.Contains(lines, line => line.Contains("VC reports") && line.EndsWith($": {0.8:N1}"));
                Assert.True(ChartUi.ColouredPixels(ChartUi.Snapshot(chart)) > 100);

                // Closing the recorder with a series hidden takes its session off Reports.
                kwh.Checked = false;
                recorder.Close();
                Assert.DoesNotContain(tree.Nodes, n => n.Text == "VC reports");
            });
        }

        [Fact]
        public void ReportsPrintPreviewShowsTheChartPage()
        {
            ChartUi.Run(() =>
            {
                var recorder = new RecorderDisplayForm(ChartUi.VarcorderReadings("VC print", 20));
                recorder.Show();
                Application.DoEvents();
                ReportsForm reports = ChartUi.ShowReports();

                string title = null;
                Bitmap page = null;
                var timer = new System.Windows.Forms.Timer { Interval = 500 };
                timer.Tick += (sender, args) =>
                {
                    Form preview = Application.OpenForms.Cast<Form>().LastOrDefault(f => f != reports && f.Modal);
                    if (preview == null)
                    {
                        return;
                    }
                    timer.Stop();
                    title = preview.Text;
                    PictureBox picture = preview.Controls.OfType<PictureBox>().FirstOrDefault();
                    page = picture == null ? null : new Bitmap(picture.Image);
                    preview.Close();
                };
                timer.Start();
                ChartUi.Field<RadButton>(reports, "PrintButton").PerformClick();
                timer.Dispose();

                Assert.False(string.IsNullOrEmpty(title));
                Assert.NotEqual("TaltaTec Instrument Report", title);
                if (page != null)
                {
                    Assert.True(ChartUi.ColouredPixels(page) > 100);
                }
                recorder.Close();
            });
        }

        [Fact]
        public void OptionsExampleChartFollowsTheLineThickness()
        {
            ChartUi.Run(() =>
            {
                using (var form = new OptionsForm())
                {
                    form.Show();
                    Application.DoEvents();
                    var chart = ChartUi.Field<RadChartView>(form, "exampleChartView");
                    ChartUi.Field<RadSpinEditor>(form, "chartLineThicknessSpinEditor").Value = 5;
                    Assert.Equal(5, ChartUi.Field<LineSeries>(form, "lineSeries2").BorderWidth);
                    Assert.True(ChartUi.ColouredPixels(ChartUi.Snapshot(chart)) > 50);
                    form.Hide();
                }
            });
        }

        [Fact]
        public void DebugMenuSimulatedDownloadChartsReadingsUntilStopped()
        {
            ChartUi.RunWithoutPorts(() =>
            {
                using (var main = new InstrumentDisplayForm())
                using (var closeMessages = new System.Windows.Forms.Timer { Interval = 200, Enabled = true })
                {
                    // The save prompt on close is answered No.
                    closeMessages.Tick += (s, e) => { if (RadMessageBox.Instance.Visible) RadMessageBox.Instance.Close(); };
                    main.Show();
                    WaitForm.StopWaiting();
                    typeof(InstrumentDisplayForm).GetMethod("simulateAmcorderDownloadToolStripMenuItem_Click", BindingFlags.NonPublic | BindingFlags.Instance)
                        .Invoke(main, new object[] { null, EventArgs.Empty });
                    var recorder = main.MdiChildren.OfType<RecorderDisplayForm>().Single();
                    var worker = ChartUi.Field<Thread>(recorder, "workerThread");
                    Stopwatch watch = Stopwatch.StartNew();
                    while (recorder.InstrumentReadings.Data.Count < 5 && watch.Elapsed.TotalSeconds < 30)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }
                    ChartUi.Field<RadButton>(recorder, "stopButton").PerformClick();
                    while (worker.IsAlive && watch.Elapsed.TotalSeconds < 40)
                    {
                        Application.DoEvents();
                        Thread.Sleep(10);
                    }

                    int count = recorder.InstrumentReadings.Data.Count;
                    Assert.InRange(count, 5, 100);
                    Assert.Equal(count, ChartUi.Field<Series>(recorder, "liveChartSeries1").Points.Count);
                    main.Close();
                }
            });
        }

        [Fact]
        public void StartedProgramWritesItsLogUnderTheVersionFolder()
        {
            // The test assemblies run from shadow copies, so the program is taken from the test's own folder.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TaltaTec.exe");
            string home = Path.Combine(Path.GetTempPath(), "taltatec-home-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(home);
            var start = new ProcessStartInfo("mono", $"\"{exe}\"") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(exe) };
            // Its own home and temp folder: the log goes under home, the one-instance lock under temp.
            start.EnvironmentVariables["HOME"] = home;
            start.EnvironmentVariables["TMPDIR"] = home;
            using (Process program = Process.Start(start))
            {
                try
                {
                    string version = "v" + AssemblyName.GetAssemblyName(exe).Version;
                    string[] logs = new string[0];
                    for (int i = 0; i < 120 && logs.Length == 0 && !program.HasExited; i++)
                    {
                        Thread.Sleep(500);
                        logs = Directory.GetFiles(home, "*.MAIN.*", SearchOption.AllDirectories);
                    }
                    Assert.Single(logs);
                    Assert.StartsWith(version + " (", Path.GetFileName(Path.GetDirectoryName(logs[0])));
                }
                finally
                {
                    if (!program.HasExited)
                    {
                        program.Kill();
                    }
                    program.WaitForExit(5000);
                    Directory.Delete(home, true);
                }
            }
        }
    }
}
