using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DeviceStandIns;
using TaltaTec.Protocol.SLAP;
using Telerik.WinControls;
using Telerik.WinControls.UI;
using Xunit;

namespace TaltaTec.Tests
{
    /// <summary>SLAP recorders through TaltaTec.Core's IR transport and the engine, against the recorder stand-in behind an IR adapter on a pty.</summary>
    public class SlapTests
    {
        /// <summary>The IR adapter for these tests: answers the handshake, passes everything else to the recorder (if any), slowly if asked.</summary>
        private sealed class IrLink : IDisposable
        {
            /// <summary>
            /// The pseudo-terminal whose other end the IR device opens through LinkPath.
            /// </summary>
            private readonly PseudoTerminal pty;

            /// <param name="damagedReply">number of the recorder's reply (1 is the first) whose last byte is changed on the way</param>
            public IrLink(int port, SlapRecorderStandIn recorder, int delayMs = 0, int damagedReply = 0)
            {
                // Counts only non-empty replies, so the damagedReply number matches the recorder's
                // answers, not the handshake.
                var replies = 0;
                pty = new PseudoTerminal(port);
                new Thread(() =>
                {
                    var buffer = new byte[512];
                    int n;
                    // Serves until Read returns a negative count. A chunk may hold the handshake,
                    // recorder traffic or both, so both checks run on each chunk.
                    while ((n = pty.Read(buffer, 50)) >= 0)
                    {
                        var text = Encoding.ASCII.GetString(buffer, 0, n);
                        if (text.Contains("\u001b224"))
                        {
                            pty.Write(Encoding.ASCII.GetBytes("IR224\r"), 0, 6);
                        }
                        // With no recorder, only the handshake is answered and every request goes
                        // unanswered.
                        var reply = recorder == null ? new byte[0] : recorder.Receive(buffer, 0, n);
                        if (reply.Length > 0 && ++replies == damagedReply)
                        {
                            // Flips one bit in the last byte of the chosen reply, so the engine
                            // receives a reply altered in transit.
                            reply[reply.Length - 1] ^= 0x40;
                        }
                        // The delay applies only to real replies, keeping the handshake prompt.
                        Thread.Sleep(reply.Length > 0 ? delayMs : 0);
                        pty.Write(reply, 0, reply.Length);
                    }
                }) { IsBackground = true }.Start();
                // Created after the serving thread starts, so the handshake is answered while the
                // device opens.
                Device = new IrSerialPortDevice(pty.LinkPath);
            }

            public IrSerialPortDevice Device { get; }

            public void Dispose()
            {
                // The device is disposed before the pty it was opened on.
                Device.Dispose();
                pty.Dispose();
            }
        }

        /// <summary>
        /// LogStart 10:00 with LogInterval 900 means reading i is stamped 10:00 + 15 * (i + 1)
        /// minutes. Amps run 100.5, 101.5, …, and power factors alternate 0.75 for even indexes and
        /// -0.5 for odd ones.
        /// </summary>
        private static SlapRecorderSetup Recorder(InstrumentType type, int readings) => new SlapRecorderSetup
        {
            Type = (int)type, Version = 9, Handle = 1234, Name = "Feeder 7", Description = "North substation", LogInterval = 900, SampleInterval = 60,
            SyncStatus = 2, Firmware = "FW 9.1", LogStart = new DateTime(2026, 3, 1, 10, 0, 0),
            Amps = Enumerable.Range(0, readings).Select(i => 100.5 + i).ToList(),
            PowerFactors = Enumerable.Range(0, readings).Select(i => i % 2 == 0 ? 0.75 : -0.5).ToList()
        };

        [Fact]
        public void VarcorderConfigurationAndReadingsDownload()
        {
            // The data page comes damaged the first time (third reply): the engine must refuse it and ask again.
            using (var link = new IrLink(41, new SlapRecorderStandIn(Recorder(InstrumentType.Varcorder, 5)), damagedReply: 3))
            {
                Assert.True(link.Device.IsValid);
                var configuration = Assert.IsType<VarcorderInstrument.VarcorderConfiguration>(SlapRecorderInstrument.DownloadConfiguration(link.Device));
                Assert.Equal(new object[] { "Feeder 7", "North substation", 201234, 900, 60, InstrumentClockStatus.LoggingClockSet, "FW 9.1", (short)9 },
                    new object[] { configuration.InstrumentName, configuration.InstrumentDescription, configuration.SerialNumber, (int)configuration.RawLogInterval,
                        (int)configuration.RawSampleInterval, configuration.LoggingClockSynchronizationStatus, configuration.FirmwareVersionString, configuration.InstrumentVersion });

                // The download uses the configuration just read, including the log start and
                // interval that place the timestamps.
                var readings = new VarcorderInstrument(link.Device, configuration).DownloadReadings(false);

                Assert.Equal(RecorderStatusCode.Success, readings.Status);
                var last = Assert.IsType<VarcorderInstrument.VarcorderReading>(readings.Data.Last());
                Assert.Equal(5, readings.Data.Count);
                // The fifth reading (index 4) is stamped 10:00 + 5 * 15 min = 11:15, with 100.5 +
                // 4 = 104.5 amps and, as the index is even, a power factor of 0.75.
                Assert.Equal(new object[] { new DateTime(2026, 3, 1, 11, 15, 0), 104.5, 0.75 }, new object[] { last.Timestamp, last.Reading, last.RawPowerFactor });
            }
        }

        [Fact]
        public void AmcorderReadingsDownload()
        {
            using (var link = new IrLink(42, new SlapRecorderStandIn(Recorder(InstrumentType.Amcorder, 3))))
            {
                var configuration = Assert.IsType<AmcorderInstrument.AmcorderConfiguration>(SlapRecorderInstrument.DownloadConfiguration(link.Device));

                var readings = new AmcorderInstrument(link.Device, configuration).DownloadReadings(false);

                Assert.Equal(RecorderStatusCode.Success, readings.Status);
                Assert.Equal(new[] { 100.5, 101.5, 102.5 }, readings.Data.Cast<AmcorderInstrument.AmcorderReading>().Select(r => r.Reading));
                // The first reading is stamped one interval after LogStart (10:15), not at
                // LogStart itself.
                Assert.Equal(new DateTime(2026, 3, 1, 10, 15, 0), ((AmcorderInstrument.AmcorderReading)readings.Data[0]).Timestamp);
            }
        }

        [Fact]
        public void UploadConfigurationWithErase()
        {
            var recorder = new SlapRecorderStandIn(Recorder(InstrumentType.Varcorder, 5));
            using (var link = new IrLink(43, recorder))
            {
                var configuration = (VarcorderInstrument.VarcorderConfiguration)SlapRecorderInstrument.DownloadConfiguration(link.Device);
                configuration.InstrumentName = "Feeder 8";
                configuration.InstrumentDescription = "South";
                configuration.RawLogInterval = 300;
                configuration.RawSampleInterval = 30;

                Assert.Equal(RecorderStatusCode.Success, SlapRecorderInstrument.UploadConfiguration(link.Device, configuration, true));

                var setup = recorder.Setup;
                Assert.Equal(new object[] { "Feeder 8", "South", (ushort)300, (ushort)30, 0, (byte)1, 0, 0 },
                    new object[] { setup.Name, setup.Description, setup.LogInterval, setup.SampleInterval, setup.Amps.Count, setup.SyncStatus, setup.LogStart.Minute, setup.LogStart.Second });
            }
        }

        /// <summary>
        /// Plain libX11 calls on the default display from DISPLAY, used to give the configuration
        /// form input focus.
        /// </summary>
        [DllImport("libX11")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")] private static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);
        [DllImport("libX11")] private static extern int XCloseDisplay(IntPtr display);

        [Fact]
        public void ConfigurationFormFromTheRowUploadsTheNewNameAndCloses()
        {
            var recorder = new SlapRecorderStandIn(Recorder(InstrumentType.Amcorder, 3));
            using (var link = new IrLink(47, recorder))
            {
                // Discovery must have run on the device before the main form lists it as an
                // instrument.
                link.Device.Discover(true);
                RecorderConfigurationForm configuration = null;
                string message = null;
                bool stuck = false;
                ChartUi.RunWithoutPorts(() =>
                {
                    using (var main = new InstrumentDisplayForm())
                    using (var user = new System.Windows.Forms.Timer { Interval = 200 })
                    {
                        main.Show();
                        WaitForm.StopWaiting();
                        ChartUi.Field<InstrumentManager>(main, "instrumentManager").TransportManager.AddTransport(link.Device);
                        main.InvokeUpdateInstrumentList();
                        Application.DoEvents();
                        Stopwatch watch = Stopwatch.StartNew();
                        // Each 200 ms tick plays the user's next step. It types a new name and
                        // clicks upload once the configuration form appears, then reads and
                        // accepts the status message box, and aborts the form after 60 seconds so
                        // the test fails instead of hanging.
                        user.Tick += (s, e) =>
                        {
                            // The assignment inside the condition makes the form-filling branch
                            // run once, on the first tick that finds the form.
                            if (configuration == null && (configuration = Application.OpenForms.OfType<RecorderConfigurationForm>().SingleOrDefault()) != null)
                            {
                                // A window manager makes the form the user types in the active window; the tests run without one.
                                IntPtr display = XOpenDisplay(IntPtr.Zero);
                                XSetInputFocus(display, configuration.Handle, 1 /* RevertToPointerRoot */, IntPtr.Zero);
                                XCloseDisplay(display);
                                ChartUi.Field<RadTextBox>(configuration, "nameTextBox").Text = "IR Amps Two";
                                ChartUi.Field<RadButton>(configuration, "uploadButton").PerformClick();
                            }
                            else if (RadMessageBox.Instance.Visible)
                            {
                                // Reads the message box's text from its nested controls before
                                // accepting it; the assert below checks that text.
                                message = RadMessageBox.Instance.Controls[0].Controls[0].Controls.OfType<Label>().Single().Text;
                                ((Button)RadMessageBox.Instance.AcceptButton).PerformClick();
                            }
                            else if (watch.Elapsed.TotalSeconds > 60 && configuration != null && configuration.Visible)
                            {
                                // Ended here so that the test fails instead of hanging.
                                stuck = true;
                                configuration.DialogResult = DialogResult.Abort;
                            }
                        };
                        user.Start();
                        // The third button in the instrument list view opens the configuration
                        // form. The click returns once that form has closed, and the timer's ticks
                        // do the user's part in the meantime.
                        TelerikControlsTests.All(main.InstrumentListView).OfType<Button>().ToArray()[2].PerformClick();
                        user.Stop();

                        Assert.False(stuck, "the configuration form stayed open");
                        Assert.Equal("Configuration upload status: Success", message);
                        Assert.Equal("IR Amps Two", recorder.Setup.Name);
                        // The list row must show the uploaded name, so the main form refreshed
                        // after the upload.
                        Assert.StartsWith("IR Amps Two", main.InstrumentListView.Items.Single().Text);
                        main.Close();
                    }
                });
            }
        }

        [Fact]
        public void CancelStopsTheTransfer()
        {
            var recorder = new SlapRecorderStandIn(Recorder(InstrumentType.Varcorder, 2000));
            // Delays each reply by 20 ms, so the first batch arrives and cancels the transfer long
            // before 2000 readings go through.
            using (var link = new IrLink(44, recorder, 20))
            {
                var configuration = (VarcorderInstrument.VarcorderConfiguration)SlapRecorderInstrument.DownloadConfiguration(link.Device);
                var instrument = new VarcorderInstrument(link.Device, configuration);
                instrument.ReadingsAdded += (sender, e) => link.Device.CancelOperation = true;

                var readings = instrument.DownloadReadings(false);

                Assert.Equal(RecorderStatusCode.Cancel, readings.Status);
                var answered = recorder.RequestsAnswered;
                Thread.Sleep(300);
                // Waiting 300 ms and finding the count unchanged shows that no further pages are
                // requested after the download returns.
                Assert.Equal(answered, recorder.RequestsAnswered);
                // The bound is 2000 * 8 / 192 = 83 in integer division.
                Assert.True(answered < 2000 * 8 / 192, "pages asked for after the cancel: " + answered);
            }
        }

        [Fact]
        public void SpreadsheetTimeBecomesText()
        {
            // A spreadsheet serial day of 46082.5 is 1 March 2026 at noon, since .5 of a day is 12
            // hours. It is formatted in the current culture.
            new Main().TIM_convertExcelTimeToString(46082.5, out string text);

            Assert.Equal(new DateTime(2026, 3, 1, 12, 0, 0).ToString(CultureInfo.CurrentCulture), text);
        }

        [Fact]
        public void NothingAnswering()
        {
            // The link answers only the handshake. The second pty has no thread serving it at all.
            using (var link = new IrLink(45, null))
            using (var empty = new PseudoTerminal(46))
            {
                // With nothing answering the handshake, the device is not valid.
                Assert.False(new IrSerialPortDevice(empty.LinkPath).IsValid);

                // The handshake succeeds but no recorder replies, so the upload must end as
                // TimedOut.
                Assert.Equal(RecorderStatusCode.TimedOut,
                    SlapRecorderInstrument.UploadConfiguration(link.Device, new VarcorderInstrument.VarcorderConfiguration { InstrumentName = "x" }));
            }
        }
    }
}
