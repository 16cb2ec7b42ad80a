/*
 * Tests the TMS recorder's configuration download, readings download, configuration upload and
 * cancellation, each against an outstation whose files sit in a folder tied to the port name. The
 * test constructor writes calibration and configuration files into that folder, and each test
 * adds, deletes or reads back files there. The byte builders below lay out the calibration,
 * configuration and data files that the instrument parses. The last test feeds a hand-built DNP3
 * response fragment straight to the library's response parser and checks that it reads nothing
 * past the fragment's end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using DALLEVIK.SCL;
using DALLEVIK.SCL.DNP.Master;
using TaltaTec;
using TaltaTec.Protocol.SLAP;
using Xunit;
using static TaltaTec.TmsInstrument;

namespace TaltaTec.Tests
{
    /// <summary>
    /// The TMS recorder's download and configuration through TmsInstrument, DnpContext and the DNP3 library (DALLEVIK.SCL) over the
    /// native stand-in, which serves the outstation's files from its folder for the port.
    /// </summary>
    public class DnpTests : IDisposable
    {
        /// <summary>
        /// A random eight-hex-digit suffix gives each test instance its own port name, and with it
        /// its own outstation folder. xUnit builds a new instance for every test, so no two tests
        /// share files.
        /// </summary>
        private readonly string portName = "/dev/ttyDnpTest" + Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly string folder;

        public DnpTests()
        {
            // Every test starts from a valid calibration file and a configuration file named "Pole
            // 7" at "Main St". Tests that need a data file write it themselves.
            folder = Outstation.FolderForPort(portName);
            Directory.CreateDirectory(folder);
            File.WriteAllBytes(Path.Combine(folder, "mcal"), Calibration());
            File.WriteAllBytes(Path.Combine(folder, "conf"), Conf("Pole 7", "Main St"));
        }

        public void Dispose()
        {
            // Removes the folder and everything the test wrote into it.
            Directory.Delete(folder, true);
        }

        private sealed class TmsPort : SerialPortDevice
        {
            public TmsPort(string name)
            {
                // 57600 baud, no parity, 8 data bits and two stop bits on the test's own port
                // name.
                TransportSerialPort = new SerialPort(name, 57600, Parity.None, 8, StopBits.Two);
            }

            /// <summary>
            /// Overridden to do nothing, so each test builds its instruments itself.
            /// </summary>
            protected override void DiscoverInstruments(bool deepDiscover = false)
            {
            }
        }

        /// <summary>mcal: length byte, ten big-endian floats (intercepts, then slopes), 16-character product string.</summary>
        private static byte[] Calibration()
        {
            var bytes = new MemoryStream();
            // 56 counts the bytes after the length byte: ten 4-byte floats (40) plus the
            // 16-character string.
            bytes.WriteByte(56);
            // The fourth and fifth intercepts (0.5, 0.25) and the fourth and fifth slopes (0.001,
            // 0.002) are the ones the TotalKwh check uses.
            foreach (float f in new[] { 0f, 0f, 0f, 0.5f, 0.25f, 0.1f, 0.01f, 0.01f, 0.001f, 0.002f })
            {
                // BitConverter writes in host order; reversing the bytes on a little-endian host
                // gives the big-endian layout.
                bytes.Write(BitConverter.GetBytes(f).Reverse().ToArray(), 0, 4);
            }

            bytes.Write(System.Text.Encoding.ASCII.GetBytes("TMS1000AB2401507"), 0, 16);
            return bytes.ToArray();
        }

        /// <summary>conf: length byte (not counting itself), name, location, 0x05, BCD time, two 8-byte kWh counters, system byte.</summary>
        private static byte[] Conf(string name, string location)
        {
            var bytes = new MemoryStream();
            // Placeholder, patched once the total size is known. For "Pole 7" and "Main St" the
            // file is 39 bytes, so the length byte becomes 38.
            bytes.WriteByte(0);
            bytes.WriteByte((byte)name.Length);
            bytes.Write(System.Text.Encoding.UTF8.GetBytes(name), 0, name.Length);
            bytes.WriteByte((byte)location.Length);
            bytes.Write(System.Text.Encoding.UTF8.GetBytes(location), 0, location.Length);
            bytes.WriteByte(0x05);
            bytes.Write(new byte[] { 0x24, 0x03, 0x15, 0x10, 0x30 }, 0, 5);
            // The two kWh counters, 1000 and 2000, in BitConverter's host byte order.
            bytes.Write(BitConverter.GetBytes(1000UL), 0, 8);
            bytes.Write(BitConverter.GetBytes(2000UL), 0, 8);
            bytes.WriteByte(0);
            byte[] result = bytes.ToArray();
            result[0] = (byte)(result.Length - 1);
            return result;
        }

        /// <summary>data: 20-byte records, a BCD time then little-endian energies, currents and voltage, and a system byte.</summary>
        private static byte[] Data(int count)
        {
            var bytes = new MemoryStream();
            for (int i = 0; i < count; i++)
            {
                // Only the last two time bytes vary, written as BCD. For i = 149, 149 / 60 = 2
                // gives 0x12, and 149 % 60 = 29 gives 2 * 16 + 9 = 0x29.
                bytes.Write(new byte[] { 0x24, 0x03, 0x15, (byte)(0x10 + i / 60 % 10), (byte)(i % 60 / 10 * 16 + i % 10) }, 0, 5);
                bytes.Write(BitConverter.GetBytes((uint)(100 + i)), 0, 4);
                bytes.Write(BitConverter.GetBytes((uint)(200 + i)), 0, 4);
                bytes.Write(BitConverter.GetBytes((ushort)30), 0, 2);
                bytes.Write(BitConverter.GetBytes((ushort)40), 0, 2);
                // The voltage rises by one per record, so record 149 carries 1349, which the
                // download test checks.
                bytes.Write(BitConverter.GetBytes((ushort)(1200 + i)), 0, 2);
                bytes.WriteByte(0);
            }

            return bytes.ToArray();
        }

        private TmsInstrument Instrument()
        {
            var calibration = new TmsCalibrationInformation(Calibration());
            // Builds the instrument from in-memory copies of the same files, so a download needs
            // no configuration round trip first.
            return new TmsInstrument(new TmsPort(portName), new TmsConfiguration(calibration, Conf("Pole 7", "Main St")));
        }

        [Fact]
        public void DownloadConfigurationReadsCalibrationAndConfigurationFiles()
        {
            var configuration = (TmsConfiguration)TmsInstrument.DownloadConfiguration(new TmsPort(portName));

            Assert.Equal("Pole 7", configuration.InstrumentName);
            Assert.Equal("Main St", configuration.InstrumentDescription);
            Assert.Equal(0.001f, configuration.TmsCalibration.EnergyASlope);
            // Each counter times its slope plus its intercept: 1000 * 0.001 + 0.5 + 2000 * 0.002 +
            // 0.25 = 5.75, compared to four decimal places.
            Assert.Equal(1000 * 0.001 + 0.5 + 2000 * 0.002 + 0.25, configuration.TotalKwh, 4);
        }

        [Fact]
        public void DownloadConfigurationWithoutCalibrationFileGivesNone()
        {
            // Without the calibration file the download must return null rather than a partial
            // configuration.
            File.Delete(Path.Combine(folder, "mcal"));

            Assert.Null(TmsInstrument.DownloadConfiguration(new TmsPort(portName)));
        }

        [Fact]
        public void DownloadReadingsReadsEveryRecordOfTheDataFile()
        {
            // 150 records of 20 bytes each give a 3000-byte data file.
            File.WriteAllBytes(Path.Combine(folder, "data"), Data(150));

            RecorderInstrument.RecorderReadings readings = Instrument().DownloadReadings(false);

            Assert.Equal(RecorderStatusCode.Success, readings.Status);
            Assert.Equal(150, readings.Data.Count);
            // The last record (index 149) proves that every record was read.
            Assert.Equal(1349, ((TmsReading)readings.Data[149]).RmsVoltageChannelRaw);
        }

        [Fact]
        public void UploadConfigurationWritesConfAndRestarts()
        {
            var configuration = new TmsConfiguration(new TmsCalibrationInformation(Calibration()), Conf("Pole 7", "Main St"));
            configuration.InstrumentName = "Pole 9";

            Assert.Equal(RecorderStatusCode.Success, TmsInstrument.UploadConfiguration(new TmsPort(portName), configuration));

            byte[] conf = File.ReadAllBytes(Path.Combine(folder, "conf"));
            // Only bytes from index 9 on are compared. With a six-letter name, that is the
            // location text and everything after it.
            Assert.Equal(configuration.ToBytes().Skip(9).ToArray(), conf.Skip(9).ToArray());
        }

        [Fact]
        public void CancelledDownloadEndsAsCancelled()
        {
            File.WriteAllBytes(Path.Combine(folder, "data"), Data(2000));
            TmsInstrument instrument = Instrument();
            // Cancels as soon as the first batch of readings arrives.
            instrument.ReadingsAdded += (o, e) => instrument.Transport.CancelOperation = true;

            RecorderInstrument.RecorderReadings readings = instrument.DownloadReadings(false);

            Assert.Equal(RecorderStatusCode.Cancelled, readings.Status);
            // At least one batch came in before the cancel, but not all 2000 records.
            Assert.InRange(readings.Data.Count, 1, 1999);
        }

        private sealed class ResponseObjects : MDNPResponseParser
        {
            /// <summary>
            /// Exposes the parser's protected object list so the test can inspect what was parsed.
            /// </summary>
            public List<MDNPResponseObject> Objects => m_ObjectList;
        }

        /// <summary>An analog input range (group 30 variation 2: flag, 16-bit value) of which two points are sent, in memory that goes on past the fragment.</summary>
        [Theory]
        [InlineData(0, 199)]
        [InlineData(5, 3)]
        public unsafe void ResponseObjectsAreReadFromTheReceivedFragmentOnly(byte start, byte stop)
        {
            // Memory past the fragment is filled with 0xEE, so any value read beyond the fragment
            // shows up as 0xEEEE.
            byte[] memory = Enumerable.Repeat((byte)0xEE, 0x30000).ToArray();
            // A DNP3 response (function 0x81) with group 30 variation 2 and qualifier 0x00, an
            // 8-bit start and stop range. Two points follow, each a 0x01 flag and a little-endian
            // 16-bit value (0x1000, then 0x2000). Range 0..199 claims 200 points, and range 5..3
            // runs backwards.
            byte[] fragment = { 0xC0, 0x81, 0, 0, 30, 2, 0x00, start, stop, 0x01, 0x00, 0x10, 0x01, 0x00, 0x20 };
            fragment.CopyTo(memory, 0);
            var rxData = new byte[32];
            var parser = new ResponseObjects();
            // Offset 8 of the receive-data struct gets the fragment's 15-byte length, and its
            // application-data pointer gets the start of the large buffer. The parser must stop at
            // the length, not at the end of the buffer.
            fixed (byte* pMemory = memory)
            fixed (byte* pRxData = rxData)
            {
                *(ushort*)(pRxData + 8) = (ushort)fragment.Length;
                ((DALLEVIKSessionRxDataStruct*)pRxData)->pApplicationData = pMemory;
                var response = new DNPChannelResponseStruct { pRxData = (DALLEVIKSessionRxDataStruct*)pRxData };
                parser.ParseResponse(&response);
            }

            // Falls back to an empty array if the parser filled no values.
            uint[] values = parser.Objects[0].m_values ?? new uint[0];
            Assert.DoesNotContain(0xEEEEu, values);
            // With range 0..199 the second sent point (0x2000) must come through. With the
            // backwards range, no second value may appear.
            Assert.Equal(stop > start ? 0x2000u : 0, values.ElementAtOrDefault(1));
        }
    }
}
