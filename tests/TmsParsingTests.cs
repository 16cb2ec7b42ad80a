/*
 * Builds the TMS recorder's calibration, configuration and data record images byte by byte, writes
 * them into a temporary folder and reads them back through TmsInstrument's parsers. The parsers
 * chain: a TmsConfiguration is built from a TmsCalibrationInformation, and a TmsDataFile from that
 * configuration, so the calibration slopes and intercepts reach the readings. Other tests check
 * the system-information flags, the configuration's upload bytes for non-ASCII text, and the
 * rejection of a mismatched length byte.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using static TaltaTec.TmsInstrument;

namespace TaltaTec.Tests
{
    /// <summary>The TMS recorder's files (mcal, conf, data) as the DNP download leaves them, through TmsInstrument's parsers.</summary>
    public class TmsParsingTests
    {
        private static byte[] Mcal()
        {
            // The leading 56 equals the count of bytes appended after it: ten 4-byte floats and 16
            // ASCII bytes.
            var bytes = new List<byte> { 56 };
            // Intercepts (voltage, current A, current B, energy A, energy B), then the slopes; big-endian.
            foreach (var f in new[] { 0f, 0f, 0f, 0.5f, 0f, 0.1f, 0.01f, 0.02f, 0.01f, 0.001f })
            {
                bytes.AddRange(BitConverter.GetBytes(f).Reverse());
            }

            bytes.AddRange(Encoding.ASCII.GetBytes("TMS0001110000142"));
            return bytes.ToArray();
        }

        private static byte[] Conf()
        {
            var bytes = new List<byte> { 7 };
            bytes.AddRange(Encoding.ASCII.GetBytes("Pole 12"));
            bytes.Add(7);
            bytes.AddRange(Encoding.ASCII.GetBytes("Main St"));
            bytes.Add(0x05);
            // Five BCD bytes, read back as the ConfigurationTimeStamp asserted below.
            bytes.AddRange(new byte[] { 0x24, 0x03, 0x05, 0x14, 0x07 });
            // The two 8-byte counters are written in BitConverter's host order, without the
            // reversal Mcal applies; the asserted 12.5 kWh matches 0.5 + 1000 × 0.01 + 2000 ×
            // 0.001 from the calibration.
            bytes.AddRange(BitConverter.GetBytes(1000UL));
            bytes.AddRange(BitConverter.GetBytes(2000UL));
            bytes.Add(0x02);
            // The count inserted at the front excludes itself, so it equals the number of bytes
            // after it.
            bytes.Insert(0, (byte)bytes.Count);
            return bytes.ToArray();
        }

        /// <summary>
        /// A record is 20 bytes: five BCD time bytes, two 4-byte energies with channel B zero,
        /// three 2-byte raw values and a flags byte.
        /// </summary>
        private static byte[] Record(byte minute, uint energyA, ushort currentA, ushort currentB, ushort voltage, byte flags)
        {
            var bytes = new List<byte> { 0x24, 0x03, 0x05, 0x14, minute };
            bytes.AddRange(BitConverter.GetBytes(energyA));
            bytes.AddRange(BitConverter.GetBytes(0u));
            bytes.AddRange(BitConverter.GetBytes(currentA));
            bytes.AddRange(BitConverter.GetBytes(currentB));
            bytes.AddRange(BitConverter.GetBytes(voltage));
            bytes.Add(flags);
            return bytes.ToArray();
        }

        [Fact]
        public void CalibrationConfigurationAndRecordsParseFromTheirFiles()
        {
            var folder = Path.Combine(Path.GetTempPath(), "tms-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                File.WriteAllBytes(Path.Combine(folder, "mcal"), Mcal());
                File.WriteAllBytes(Path.Combine(folder, "conf"), Conf());

                var calibration = new TmsCalibrationInformation(File.ReadAllBytes(Path.Combine(folder, "mcal")));
                Assert.Equal("TMS0001", calibration.ModelNumber);
                Assert.Equal("00001", calibration.JulianDate);
                Assert.Equal("42", calibration.SerialNumber);
                Assert.Equal(0.02f, calibration.CurrentBSlope);

                var configuration = new TmsConfiguration(calibration, File.ReadAllBytes(Path.Combine(folder, "conf")));
                Assert.Equal("Pole 12", configuration.InstrumentName);
                Assert.Equal("Main St", configuration.InstrumentDescription);
                Assert.Equal(new DateTime(2024, 3, 5, 14, 7, 0), configuration.ConfigurationTimeStamp);
                Assert.Equal(12.5, configuration.TotalKwh, 3);
                Assert.Equal(LineConditionCode.NeutralToLine, configuration.SystemInformation.LineCondition);
                Assert.Equal(300, configuration.LogInterval);

                // The data file grows while the DNP library writes it; 7 trailing bytes are no record yet.
                var data = new TmsDataFile(configuration);
                var added = 0;
                data.NewReading += (sender, args) => added++;
                // Two whole records plus 7 zero bytes: the 7 are fewer than one 20-byte record, so
                // NewDataAddedToLocalFile raises NewReading only twice.
                File.WriteAllBytes(data.LocalFileName, Record(0x10, 100, 500, 30, 1200, 0x00).Concat(Record(0x15, 0, 90, 0, 1210, 0x00)).Concat(new byte[7]).ToArray());
                data.NewDataAddedToLocalFile();
                File.Delete(data.LocalFileName);

                Assert.Equal(2, added);
                var first = data.TmsReadings[0];
                // Minute byte 0x10 is BCD for 10, which gives minute 10 of the record's hour.
                Assert.Equal(new DateTime(2024, 3, 5, 14, 10, 0), first.Timestamp);
                // The expected values match intercept plus raw value times slope: 0.5 + 100 × 0.01
                // = 1.5 for energy A, 500 × 0.01 = 5 for current A, and 1200 × 0.1 = 120 for
                // voltage.
                Assert.Equal(1.5, first.ActiveEnergyChannelA, 3);
                Assert.Equal(5.0, first.RmsCurrentChannelA, 3);
                Assert.Equal(0, first.RmsCurrentChannelB);
                Assert.Equal(120.0, first.RmsVoltageChannel, 3);
                Assert.Equal(BatteryConditionCode.Good, first.SystemInformation.BatteryCondition);
                Assert.Equal(0, data.TmsReadings[1].ActiveEnergyChannelA);

                var copy = TmsReading.FromReading(first);
                Assert.Equal(first.Timestamp, copy.Timestamp);
                Assert.Equal(first.RmsVoltageChannel, copy.RmsVoltageChannel);
                // FromReading copies the values but gives the copy its own SystemInformation
                // object.
                Assert.NotSame(first.SystemInformation, copy.SystemInformation);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void SystemInformationFlagsGiveBatteryAndLineCondition()
        {
            Assert.Equal(BatteryConditionCode.Good, new TmsSystemInformation(SystemInformationFlags.BatteryGood).BatteryCondition);
            Assert.Equal(BatteryConditionCode.Low, new TmsSystemInformation(SystemInformationFlags.BatteryLow).BatteryCondition);
            Assert.Equal(LineConditionCode.NeutralToLine, new TmsSystemInformation(SystemInformationFlags.NeutralToLinePowerSystem).LineCondition);
            Assert.Equal(LineConditionCode.LineToLine, new TmsSystemInformation(SystemInformationFlags.LineToLinePowerSystem).LineCondition);
        }

        [Fact]
        public void ANonAsciiNameAndLocationAreUploadedWhole()
        {
            var configuration = new TmsConfiguration(new TmsCalibrationInformation(Mcal()), Conf());
            configuration.InstrumentName = "P\u00f4le 12";
            configuration.InstrumentDescription = "Gr\u00fcne Str";

            var bytes = configuration.ToBytes();

            // Upload layout: length byte, 7 and the 7 date bytes, then name and location, each after its length byte.
            Assert.Equal(bytes.Length, bytes[0]);
            var at = 9;
            // ô takes two bytes in UTF-8, so the name's length byte must be 8 for its 7
            // characters; reading that many bytes must give the whole name back.
            Assert.Equal("P\u00f4le 12", Encoding.UTF8.GetString(bytes, at + 1, bytes[at]));
            // Skips the length byte and the name to reach the location's length byte.
            at += 1 + bytes[at];
            Assert.Equal("Gr\u00fcne Str", Encoding.UTF8.GetString(bytes, at + 1, bytes[at]));
        }

        [Fact]
        public void AConfigurationWhoseLengthDoesNotMatchIsRejected()
        {
            var calibration = new TmsCalibrationInformation(Mcal());
            var conf = Conf();
            // One more than the real count no longer matches the bytes that follow, and the
            // constructor throws TaltaTecException.
            conf[0]++;
            Assert.Throws<TaltaTecException>(() => new TmsConfiguration(calibration, conf));
        }
    }
}
