/*
 * Unit tests for the core library: trace filtering and prefixes, culture-independent NMEA GGA
 * parsing, product names and images from resources, interval and clock-status string conversions,
 * binary serialization of a recorder configuration, and the device audit files. Tests that change
 * process-wide state (trace listeners, trace level, thread culture, configuration paths and the
 * auditing flag) put it back in a finally block or in Dispose, so later tests see the defaults.
 * The audit tests rely on xUnit creating a new instance per test and disposing it afterwards,
 * which gives each test its own temporary root folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using TaltaTec;
using TaltaTec.Common;
using TaltaTec.Protocol.SLAP;
using Xunit;

namespace TaltaTec.Tests
{
    /// <summary>Trace, resources, formatting helpers and the audit files of the core library (TaltaTec.Core).</summary>
    public class CoreTests
    {
        /// <summary>
        /// Collects every string the trace system writes, so assertions can run after the listener
        /// has been removed again.
        /// </summary>
        private sealed class LineCatcher : TraceListener
        {
            /// <summary>
            /// Locked on every add because Trace.Listeners is process-wide, so trace output from
            /// other threads or tests can reach this listener at the same time.
            /// </summary>
            public readonly List<string> Lines = new List<string>();

            public override void Write(string message)
            {
                lock (Lines) { Lines.Add(message); }
            }

            public override void WriteLine(string message)
            {
                lock (Lines) { Lines.Add(message); }
            }
        }

        /// <summary>
        /// Only lines containing the unique marker are counted, so trace output from unrelated code
        /// does not affect the result.
        /// </summary>
        [Fact]
        public void TraceWritesPrefixedLinesUpToTheCurrentLevelOnly()
        {
            var catcher = new LineCatcher();
            var marker = Guid.NewGuid().ToString("N");
            // The level is static, so it is saved here and restored in the finally block, leaving
            // it unchanged for other tests.
            var oldLevel = TaltaTecTrace.CurrentMessageLevel;
            Trace.Listeners.Add(catcher);
            try
            {
                // Parsing is case-insensitive at least for this input: lower-case "warning" maps
                // to the Warning level.
                Assert.Equal(TaltaTecTrace.TraceMessageLevel.Warning, TaltaTecTrace.ParseLoggingLevel("warning"));
                TaltaTecTrace.TraceInformation("info {0}", marker);
                TaltaTecTrace.TraceDebug("debug " + marker);
                TaltaTecTrace.TraceError("error {0}", marker);
                TaltaTecTrace.LogException(new InvalidOperationException("boom " + marker, new ArgumentException("inner " + marker)));
                TaltaTecTrace.TraceWriteLine("always " + marker);
            }
            finally
            {
                // The listener is removed before any assertion runs, so a failing assert cannot
                // leave it attached to the global collection.
                Trace.Listeners.Remove(catcher);
                TaltaTecTrace.CurrentMessageLevel = oldLevel;
            }

            var mine = catcher.Lines.Where(line => line.Contains(marker)).ToList();
            // Four marked lines are expected: the error, the exception output (which includes the
            // inner exception's message) and the unconditional TraceWriteLine; the information and
            // debug messages are filtered out by the current level.
            Assert.Equal(4, mine.Count);
            Assert.All(mine, line => Assert.StartsWith("### ", line));
            Assert.Contains(mine, line => line.Contains("Error") && line.Contains("error " + marker));
            Assert.Contains(mine, line => line.Contains("inner " + marker));
            Assert.DoesNotContain(mine, line => line.Contains("info " + marker) || line.Contains("debug " + marker));
        }

        [Fact]
        public void GgaParsesAlikeUnderACommaDecimalCulture()
        {
            var oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
            // de-DE uses a comma as its decimal separator, so values such as "0.9" would misparse
            // if the parser used the current culture.
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                // The latitude field is degrees and minutes: 4807.038 is 48 + 7.038/60 = 48.1173,
                // and 01131.000 is 11 + 31/60 = 11.5167.
                var data = GpsNmeaProtocol.ProcessGpgga("123519,4807.038,N,01131.000,E,1,08,0.9,545.4,M,46.9,M,,");

                Assert.NotNull(data);
                Assert.Equal(48.1173, data.Value.Latitude, 4);
                Assert.Equal(11.5167, data.Value.Longitude, 4);
                Assert.Equal(0.9, data.Value.Hdop, 3);
                Assert.Equal(545.4, data.Value.Altitude, 3);
            }
            finally
            {
                System.Threading.Thread.CurrentThread.CurrentCulture = oldCulture;
            }
        }

        [Fact]
        public void ProductNamesAndImagesComeFromTheResources()
        {
            // The name depends on the product type, not on the enum member's name:
            // PowerLinkRecorder is reported as "Varcorder".
            Assert.Equal("Varcorder", TaltaTecInstrument.ProductNameFromProductType(TaltaTecInstrument.TaltaTecProductType.PowerLinkRecorder));
            Assert.Equal("TMS Recorder", TaltaTecInstrument.ProductNameFromProductType(TaltaTecInstrument.TaltaTecProductType.Tms));
            // Even Unknown returns an image, which is expected to be 16 pixels wide.
            var image = TaltaTecInstrument.ProductImageFromProductType(TaltaTecInstrument.TaltaTecProductType.Unknown);
            Assert.Equal(16, image.Width);
        }

        [Fact]
        public void IntervalStringsRoundTrip()
        {
            // The largest whole unit is used: 7200 s is "2 Hours" and 60 s is the singular "1
            // Minute", while 90 s is not a whole minute and stays as "90 Seconds".
            Assert.Equal("2 Hours", Utilities.CreateIntervalString(7200));
            Assert.Equal("1 Minute", Utilities.CreateIntervalString(60));
            Assert.Equal("90 Seconds", Utilities.CreateIntervalString(90));
            // Parsing accepts repeated spaces between the number and the unit, but text without a
            // unit, such as "15", gives null.
            Assert.Equal(7200, Utilities.ParseLogIntervalString("2  Hours"));
            Assert.Equal(900, Utilities.ParseLogIntervalString("15 Minutes"));
            Assert.Null(Utilities.ParseLogIntervalString("15"));
        }

        [Fact]
        public void ClockStatusStringsRoundTrip()
        {
            // Each listed status must survive a round trip through its string form, with the
            // "Clock " prefix added.
            foreach (var status in new[] { InstrumentClockStatus.Synchronized, InstrumentClockStatus.Set, InstrumentClockStatus.Unset, InstrumentClockStatus.Varcorder8 })
            {
                Assert.Equal(status, Utilities.ParseClockStatus("Clock " + status.ClockStatusToString()));
            }

            // The parenthesised logging-clock text maps to a separate LoggingClock* status.
            Assert.Equal(InstrumentClockStatus.LoggingClockUnset, Utilities.ParseClockStatus("(Logging Clock Unset)"));
            // Unknown has no string form, and the conversion throws instead of returning text.
            Assert.Throws<TaltaTecException>(() => InstrumentClockStatus.Unknown.ClockStatusToString());
        }

        [Fact]
        public void RecorderConfigurationSurvivesBinaryFormatterAsStoredForKnownRadios()
        {
            // The configuration is serialized as its derived Varcorder type but read back through
            // the base RecorderConfiguration type, as stored data would be.
            var configuration = new VarcorderInstrument.VarcorderConfiguration
            {
                InstrumentName = "Feeder 7",
                InstrumentDescription = "North pole",
                ConfigurationTimeStamp = new DateTime(2020, 1, 2, 3, 4, 0),
                SerialNumber = 201234,
                RawLogInterval = 900,
                LoggingClockSynchronizationStatus = InstrumentClockStatus.Synchronized,
                NominalPhaseToGroundVoltage = 7620,
            };
            // A subscriber is attached so that serialization is exercised with a non-empty
            // PropertyChanged event.
            configuration.PropertyChanged += (sender, args) => { };

            string base64;
            using (var mem = new MemoryStream())
            {
                // The bytes pass through Base64 and back, matching how a configuration kept as
                // text is restored.
                new BinaryFormatter().Serialize(mem, configuration);
                base64 = Convert.ToBase64String(mem.ToArray());
            }

            RecorderInstrument.RecorderConfiguration back;
            using (var mem = new MemoryStream(Convert.FromBase64String(base64)))
            {
                back = new BinaryFormatter().Deserialize(mem) as RecorderInstrument.RecorderConfiguration;
            }

            Assert.NotNull(back);
            Assert.Equal(InstrumentType.Varcorder, back.InstrumentType);
            Assert.Equal("Feeder 7", back.InstrumentName);
            Assert.Equal("North pole", back.InstrumentDescription);
            Assert.Equal(configuration.ConfigurationTimeStamp, back.ConfigurationTimeStamp);
            // The deserialized object keeps its derived type even though it was cast to the base
            // type.
            var varcorder = Assert.IsType<VarcorderInstrument.VarcorderConfiguration>(back);
            Assert.Equal(201234, varcorder.SerialNumber);
            // RawLogInterval 900 s is shown through LogIntervalString as "15 Minutes".
            Assert.Equal("15 Minutes", varcorder.LogIntervalString);
            // A Synchronized status stored in LoggingClockSynchronizationStatus reads back as
            // LoggingClockSynchronized.
            Assert.Equal(InstrumentClockStatus.LoggingClockSynchronized, varcorder.LoggingClockSynchronizationStatus);
            Assert.Equal(7620, varcorder.NominalPhaseToGroundVoltage);

            // The clone gets its own subscriber, which records which properties CopyFrom reports
            // as changed.
            var copy = configuration.Clone();
            var changed = new List<string>();
            copy.PropertyChanged += (sender, args) => changed.Add(args.PropertyName);
            back.InstrumentName = "Feeder 8";
            copy.CopyFrom(back);
            Assert.Equal("Feeder 8", copy.InstrumentName);
            // CopyFrom raises PropertyChanged only for values that differ: the name changed, but
            // the description was equal and raises nothing.
            Assert.Contains("InstrumentName", changed);
            Assert.DoesNotContain("InstrumentDescription", changed);
        }
    }

    /// <summary>DeviceAudit writes its files only while auditing is enabled.</summary>
    public class DeviceAuditTests : IDisposable
    {
        /// <summary>
        /// A unique folder under the temporary path keeps parallel runs apart, and Dispose deletes
        /// it.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "audit-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Captured when the instance is created, before any test changes it, so Dispose can
        /// restore it.
        /// </summary>
        private readonly string oldDocuments = TaltaTecConfiguration.DocumentsDirPath;

        /// <summary>
        /// Auditing is switched off and the documents path is restored, because both are static and
        /// shared by every test.
        /// </summary>
        public void Dispose()
        {
            TaltaTecConfiguration.EnableAuditing = false;
            TaltaTecConfiguration.DocumentsDirPath = oldDocuments;
            if (Directory.Exists(root))
            {
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Runs one complete session: opening, a header, one data line, one info line and closing;
        /// this order is needed before the files can be checked.
        /// </summary>
        private static void RunSession()
        {
            var audit = new DeviceAudit();
            audit.OpenSession("201234", "Feeder 7", "download");
            audit.WriteDataHeader("Time", "Amps");
            audit.WriteDataLines("12:00", "41.5");
            audit.WriteInfoLines("note");
            audit.CloseSession();
        }

        [Fact]
        public void WritesInfoAndDataFilesWhenEnabled()
        {
            TaltaTecConfiguration.DocumentsDirPath = root;
            TaltaTecConfiguration.EnableAuditing = true;
            RunSession();

            // Files are placed under AUDIT/<serial>/, in exactly one session folder whose name
            // ends with "_" plus the session kind.
            var session = Directory.GetDirectories(Path.Combine(root, "AUDIT", "201234")).Single();
            Assert.EndsWith("_download", session);
            // The header and data line are comma-joined and separated by a newline, with no
            // newline after the last line.
            Assert.Equal("Time,Amps" + Environment.NewLine + "12:00,41.5", File.ReadAllText(Path.Combine(session, "data.csv")));
            var info = File.ReadAllText(Path.Combine(session, "info.txt"));
            Assert.Contains("DEVICE NAME:      Feeder 7", info);
            Assert.Contains("note", info);
            Assert.Contains("END SESSION:", info);
        }

        [Fact]
        public void WritesNothingWhenDisabled()
        {
            TaltaTecConfiguration.DocumentsDirPath = root;
            TaltaTecConfiguration.EnableAuditing = false;
            RunSession();
            // When auditing is disabled, not even the root folder is created.
            Assert.False(Directory.Exists(root));
        }
    }
}
