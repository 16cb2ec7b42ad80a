using System;
using System.IO;
using FlexCel.Core;
using Xunit;
using ProductType = TaltaTec.TaltaTecInstrument.TaltaTecProductType;
using Header = TaltaTec.InstrumentDataFile.InstrumentDataFileHeader;
using Reading = TaltaTec.InstrumentDataFile.InstrumentDataFileReading;

namespace TaltaTec.Tests
{
    /// <summary>Readings saved to .xlsx/.xls from the templates and opened again.</summary>
    public class DataFileTests
    {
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
            var file = InstrumentDataFile.CreateInstrumentDataFile(product);
            file.SetFileHeader(new Header
            {
                Name = "Pole 7", Serial = "4711", Description = "Main St",
                ClockStatus = "Synchronized", SampleInterval = "1 min", LogInterval = "15 min", NominalVoltageToGround = 7.2,
                BatteryCondition = "Good", LineCondition = "Good", PowerRestored = "No", TotalKwh = 12.5, TotalKwhTimestamp = "2020-01-01"
            }, 0);
            for (var i = 0; i < 3; i++)
                file.SetReading(ReadingOf(product, i), i, 0);
            file.DataFile.XlsFile.Save(path, TFileFormats.Automatic, ',');

            var opened = InstrumentDataFile.LoadInstrumentDataFile(path);
            File.Delete(path);

            Assert.Equal(product, opened.DataFileProductType);
            Assert.Equal(1, opened.NumberOfGroups);
            var header = opened.FileHeader[0];
            Assert.Equal("Pole 7|4711|Main St", string.Join("|", header.Name, header.Serial, header.Description));
            if (product == ProductType.Tms)
                Assert.Equal("Good|Good|No|12.5|2020-01-01", string.Join("|", header.BatteryCondition, header.LineCondition, header.PowerRestored, header.TotalKwh, header.TotalKwhTimestamp));
            else
                Assert.Equal("Synchronized|1 min|15 min", string.Join("|", header.ClockStatus, header.SampleInterval, header.LogInterval));
            Assert.Equal(product == ProductType.Varcorder ? 7.2 : (double?)null, header.NominalVoltageToGround);
            for (var i = 0; i < 3; i++)
                Assert.Equal(Text(ReadingOf(product, i)), Text(opened.GetReading(i)));
            Assert.Null(opened.GetReading(3));
        }

        private static Reading ReadingOf(ProductType product, int i)
        {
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
                if (i == 1)
                    reading.PfLag = 0.85;
                else
                    reading.PfLead = 0.95;
                reading.Kvars = 3.25 + i;
                reading.Kwh = 40 + i;
            }
            return reading;
        }

        private static string Text(Reading r)
        {
            return r == null ? null : string.Join("|", r.Timestamp, r.Amperes, r.PfLead, r.PfLag, r.Kvars, r.Kwh,
                r.Voltage, r.CurrentA, r.CurrentB, r.EnergyA, r.EnergyB, r.BatteryCondition, r.PowerRestored);
        }
    }
}
