/*
 * Integration tests for instrument data files: readings and headers saved to .xlsx and .xls from
 * the product templates and loaded back, a CSV export from the recorder window opened again
 * through the main window, and a Varcorder download from a simulated serial device saved and
 * reopened. The UI tests run the WinForms and Telerik forms inside ChartUi.RunWithoutPorts. They
 * call private save and load methods through reflection, and a WinForms timer closes message boxes
 * and answers dialogs while a call is blocked. Culture and the nominal voltage are static
 * settings, so they are restored in finally blocks.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using FlexCel.Core;
using TaltaTec.Common;
using Telerik.WinControls.UI;
using Xunit;
using ProductType = TaltaTec.TaltaTecInstrument.TaltaTecProductType;
using Header = TaltaTec.InstrumentDataFile.InstrumentDataFileHeader;
using Reading = TaltaTec.InstrumentDataFile.InstrumentDataFileReading;

namespace TaltaTec.Tests
{
    /// <summary>Readings saved to .xlsx/.xls from the templates and opened again, and a CSV export opened.</summary>
    public class DataFileTests
    {
        /// <summary>
        /// Each product is tested with both workbook formats, because the two formats take
        /// different paths through the templates.
        /// </summary>
        [Theory]
        [InlineData(ProductType.Amcorder, ".xlsx")]
        [InlineData(ProductType.Amcorder, ".xls")]
        [InlineData(ProductType.Varcorder, ".xlsx")]
        [InlineData(ProductType.Varcorder, ".xls")]
        [InlineData(ProductType.Tms, ".xlsx")]
        [InlineData(ProductType.Tms, ".xls")]
        public void SavedReadingsOpenAgain(ProductType product, string extension)
        {
            // Written as RecorderDisplayForm.SaveDataToXls writes a file, opened as LoadXlsFile opens it.
            var path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + extension);
            // The file comes from the product's template; the header and readings below are
            // written into group 0.
            var file = InstrumentDataFile.CreateInstrumentDataFile(product);
            file.SetFileHeader(new Header
            {
                Name = "Pole 7", Serial = "4711", Description = "Main St",
                ClockStatus = "Synchronized", SampleInterval = "1 min", LogInterval = "15 min", NominalVoltageToGround = 7.2,
                BatteryCondition = "Good", LineCondition = "Good", PowerRestored = "No", TotalKwh = 12.5, TotalKwhTimestamp = "2020-01-01"
            }, 0);
            for (var i = 0; i < 3; i++)
                file.SetReading(ReadingOf(product, i), i, 0);
            // TFileFormats.Automatic lets the extension decide whether .xlsx or .xls is written.
            file.DataFile.XlsFile.Save(path, TFileFormats.Automatic, ',');

            var opened = InstrumentDataFile.LoadInstrumentDataFile(path);
            // The file is deleted straight after loading, so a failing assert does not leave it in
            // the temp folder.
            File.Delete(path);

            Assert.Equal(product, opened.DataFileProductType);
            Assert.Equal(1, opened.NumberOfGroups);
            var header = opened.FileHeader[0];
            Assert.Equal("Pole 7|4711|Main St", string.Join("|", header.Name, header.Serial, header.Description));
            // TMS headers carry battery, line and energy fields, and the other products carry
            // clock and interval fields, so each product is checked only for its own fields.
            if (product == ProductType.Tms)
                Assert.Equal("Good|Good|No|12.5|2020-01-01", string.Join("|", header.BatteryCondition, header.LineCondition, header.PowerRestored, header.TotalKwh, header.TotalKwhTimestamp));
            else
                Assert.Equal("Synchronized|1 min|15 min", string.Join("|", header.ClockStatus, header.SampleInterval, header.LogInterval));
            // Only the Varcorder template stores a nominal voltage; the other products must read
            // it back as null.
            Assert.Equal(product == ProductType.Varcorder ? 7.2 : (double?)null, header.NominalVoltageToGround);
            for (var i = 0; i < 3; i++)
                Assert.Equal(Text(ReadingOf(product, i)), Text(opened.GetReading(i)));
            // Asking for the reading after the last one written (index 3) gives null.
            Assert.Null(opened.GetReading(3));
        }

        [Theory]
        [InlineData(false, "en-US")]
        [InlineData(true, "en-US")]
        [InlineData(true, "de-DE")]
        public void CsvExportOpensAgain(bool varcorder, string culture)
        {
            // Written by the recorder window's CSV export, opened as the main window's Open opens a .csv.
            var readings = varcorder ? TestData.VarcorderTestReadings : TestData.AmcorderTestReadings;
            var csv = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
            ChartUi.RunWithoutPorts(() =>
            {
                // Under a culture whose decimal separator is a comma the header keeps its voltage and date.
                CultureInfo userCulture = CultureInfo.CurrentCulture;
                // Under de-DE both the export and the reload must handle comma decimals; en-US is
                // the baseline.
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                try
                {
                    using (var recorder = new RecorderDisplayForm(readings, (Header)null))
                    {
                        recorder.Show();
                        Application.DoEvents();
                        Call(recorder, "SaveDataToCsv", csv);
                        recorder.Close();
                    }

                    using (var main = new InstrumentDisplayForm())
                    using (var closeMessages = new Timer { Interval = 200, Enabled = true })
                    {
                        string message = null;
                        // The tick runs while the message loop is blocked on a modal message box,
                        // records its label text and closes it, so an error message fails the test
                        // instead of hanging it.
                        closeMessages.Tick += (s, e) =>
                        {
                            if (RadMessageBox.Instance.Visible)
                            {
                                // Walks a fixed control path inside the message box to its single
                                // Label, and throws if that layout is different.
                                message = RadMessageBox.Instance.Controls[0].Controls[0].Controls.OfType<Label>().Single().Text;
                                RadMessageBox.Instance.Close();
                            }
                        };
                        main.Show();
                        // Called after Show, so the waiting form opened at startup does not stay
                        // open during the test.
                        WaitForm.StopWaiting();
                        Call(main, "LoadCsvFile", csv);
                        File.Delete(csv);

                        // A null message means the CSV loaded without any message box being shown.
                        Assert.Null(message);
                        var opened = main.MdiChildren.OfType<RecorderDisplayForm>().Single().InstrumentReadings;
                        Assert.Equal(readings.ReadingsInstrumentType, opened.ReadingsInstrumentType);
                        Assert.Equal(readings.ReadingsInstrumentName, opened.ReadingsInstrumentName);
                        // The CSV holds no voltage, so a Varcorder file reopens with the
                        // configured nominal voltage, and an Amcorder file reopens with none.
                        Assert.Equal(varcorder ? TaltaTecConfiguration.NominalPhaseToGroundVoltage : (double?)null, opened.ReadingsNominalPhaseToGroundVoltage);
                        // Readings are compared only at the precision of the export (see CsvText),
                        // because the CSV rounds values.
                        Assert.Equal(readings.Data.Select(CsvText), opened.Data.Select(CsvText));
                        main.Close();
                    }
                }
                finally
                {
                    CultureInfo.CurrentCulture = userCulture;
                }
            });
        }

        [Fact]
        public void DownloadedVarcorderSavedAndOpenedAgainKeepsTheAnsweredVoltageAndItsHeader()
        {
            // Downloaded from the row's Download button with 240 V answered (the configuration holds 120), saved as
            // .xlsx and opened again: the same kWh and each header value under its own title.
            using (PortsLock.Take())
            {
                // Simulated serial devices answer the stick's discovery and download using this
                // script, and are disposed in the finally block.
                var ports = DeviceStandIns.Program.Start(new[]
                {
                    "[slap-stick 73]",
                    "[slap-recorder 13A200 40A7E016 VC1]", "type = 910", "handle = 1201", "name = Feeder 7", "description = North bay 2",
                    "start = 2026-12-01 08:00:00", "reading = 180.0, -0.85", "reading = 189.9, 0.92", "reading = 199.2, 0.92",
                });
                var xlsx = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".xlsx");
                // The configured voltage is static; it is saved here, set to 120 for the test and
                // restored afterwards.
                double voltage = TaltaTecConfiguration.NominalPhaseToGroundVoltage;
                try
                {
                    TaltaTecConfiguration.NominalPhaseToGroundVoltage = 120;
                    var stick = new SlapRecorderXStickSerialPortDevice("/dev/ttyUSB73");
                    stick.Discover(true);
                    ChartUi.RunWithoutPorts(() =>
                    {
                        using (var main = new InstrumentDisplayForm())
                        using (var user = new Timer { Interval = 200, Enabled = true })
                        {
                            user.Tick += (s, e) =>
                            {
                                var request = Application.OpenForms.OfType<VoltageRequestForm>().FirstOrDefault();
                                if (request != null)
                                {
                                    // Answers the voltage prompt with 240, so the saved and
                                    // reopened file must keep 240 and not the configured 120.
                                    ChartUi.Field<RadSpinEditor>(request, "NominalPhaseToGroundVoltageControl").Value = 240;
                                    ChartUi.Field<RadButton>(request, "OkButton").PerformClick();
                                }
                                if (RadMessageBox.Instance.Visible)
                                    RadMessageBox.Instance.Close();
                            };
                            main.Show();
                            WaitForm.StopWaiting();
                            ChartUi.Field<InstrumentManager>(main, "instrumentManager").TransportManager.AddTransport(stick);
                            main.InvokeUpdateInstrumentList();
                            TelerikControlsTests.Pump();
                            // The second Button in the instrument list row is the Download button.
                            TelerikControlsTests.All(main.InstrumentListView).OfType<Button>().ToArray()[1].PerformClick();
                            var downloaded = main.MdiChildren.OfType<RecorderDisplayForm>().Single();
                            var worker = ChartUi.Field<System.Threading.Thread>(downloaded, "workerThread");
                            var watch = System.Diagnostics.Stopwatch.StartNew();
                            // Messages keep being pumped while the download thread runs, because
                            // it updates the form on the UI thread, and the wait gives up after 60
                            // seconds.
                            while (worker.IsAlive && watch.Elapsed.TotalSeconds < 60)
                            {
                                Application.DoEvents();
                                System.Threading.Thread.Sleep(10);
                            }
                            Application.DoEvents();
                            Call(downloaded, "SaveDataToXls", xlsx);
                            Call(main, "LoadXlsFile", xlsx);

                            // The reopened form is the MDI child other than the one that did the
                            // download.
                            var opened = main.MdiChildren.OfType<RecorderDisplayForm>().Single(f => f != downloaded);
                            Assert.Equal(3, downloaded.InstrumentReadings.Data.Count);
                            Assert.Equal(240, opened.InstrumentReadings.ReadingsNominalPhaseToGroundVoltage);
                            Assert.Equal(Kwh(downloaded), Kwh(opened));
                            // Both info-panel labels must show the same text after the round trip,
                            // so each header value stays under its own title.
                            foreach (var label in new[] { "infoPanelLabel2", "infoPanelLabel3" })
                                Assert.Equal(ChartUi.Field<RadLabel>(downloaded, label).Text, ChartUi.Field<RadLabel>(opened, label).Text);
                            Assert.Equal("North bay 2", ChartUi.Field<RadLabel>(opened, "infoPanelLabel2").Text);
                            main.Close();
                        }
                    });
                }
                finally
                {
                    TaltaTecConfiguration.NominalPhaseToGroundVoltage = voltage;
                    ports.ForEach(p => p.Dispose());
                    File.Delete(xlsx);
                }
            }
        }

        /// <summary>
        /// Joins each reading's kWh at two decimals, with null kWh becoming an empty field, so the
        /// downloaded and reopened values can be compared as one string.
        /// </summary>
        private static string Kwh(RecorderDisplayForm form) =>
            string.Join("|", form.InstrumentReadings.Data.Cast<VarcorderInstrument.VarcorderReading>().Select(r => r.Kwh?.ToString("N2")));

        /// <summary>
        /// Invokes a private instance method with a file name argument; GetMethod returns null if
        /// the method does not exist, and Invoke then throws.
        /// </summary>
        private static void Call(Form form, string method, string fileName)
        {
            form.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { fileName });
        }

        /// <summary>A reading as far as the export shows it: time to the minute, amperes N1, power factor N2.</summary>
        private static string CsvText(object data)
        {
            // Every reading here is an ampere reading; Varcorder readings also add their lead and
            // lag power factors.
            var reading = (RecorderInstrument.AmpereRecorderReading)data;
            var text = reading.Timestamp.ToString("yyyy-MM-dd HH:mm") + " " + reading.Reading.ToString("N1");
            var varcorderReading = reading as VarcorderInstrument.VarcorderReading;
            // Null power factors turn into empty text, so a lead-only reading ends in a trailing
            // space; for example, 41.56 A prints as 41.6 under en-US.
            return varcorderReading == null ? text
                : text + " " + varcorderReading.PowerFactorLead?.ToString("N2") + " " + varcorderReading.PowerFactorLag?.ToString("N2");
        }

        private static Reading ReadingOf(ProductType product, int i)
        {
            // Readings are 15 minutes apart, so i = 2 is at 12:30.
            var reading = new Reading { Timestamp = new DateTime(2020, 5, 1, 12, 0, 0).AddMinutes(15 * i) };
            if (product == ProductType.Tms)
            {
                reading.Voltage = 7200 + i;
                reading.CurrentA = 10.5 + i;
                reading.CurrentB = 11.5 + i;
                reading.EnergyA = 100 + i;
                reading.EnergyB = 200 + i;
                reading.BatteryCondition = "Good";
                reading.PowerRestored = i == 1 ? "Yes" : "No";
                return reading;
            }
            reading.Amperes = 50.5 + i;
            if (product == ProductType.Varcorder)
            {
                // Only reading 1 has a lagging power factor and the others have a leading one, so
                // both columns get written and read.
                if (i == 1)
                    reading.PfLag = 0.85;
                else
                    reading.PfLead = 0.95;
                reading.Kvars = 3.25 + i;
                reading.Kwh = 40 + i;
            }
            return reading;
        }

        /// <summary>
        /// Flattens every field of a reading into one string, so a single comparison covers them
        /// all; a missing reading gives null.
        /// </summary>
        private static string Text(Reading r)
        {
            return r == null ? null : string.Join("|", r.Timestamp, r.Amperes, r.PfLead, r.PfLag, r.Kvars, r.Kwh,
                r.Voltage, r.CurrentA, r.CurrentB, r.EnergyA, r.EnergyB, r.BatteryCondition, r.PowerRestored);
        }
    }
}
