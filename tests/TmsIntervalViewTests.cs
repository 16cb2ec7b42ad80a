using System;
using TaltaTec;
using Xunit;
using static TaltaTec.TmsInstrument;

namespace TaltaTec.Tests
{
    public class TmsIntervalViewTests
    {
        [Fact]
        public void LongerIntervalViewSumsEnergyAndAveragesCurrentAndVoltage()
        {
            var readings = new RecorderInstrument.RecorderReadings { ReadingsInstrumentType = TaltaTec.Protocol.SLAP.InstrumentType.TMS };
            var start = new DateTime(2026, 12, 1, 10, 0, 0);
            for (int i = 0; i <= 7; i++)
            {
                readings.Data.Add(new TmsReading(new TmsCalibrationInformation())
                {
                    TmsTimestamp = new TmsTimeInformation(),
                    Timestamp = start.AddMinutes(5 * i),
                    ActiveEnergyChannelA = 1 + i,
                    RmsCurrentChannelA = 10 * i,
                    RmsVoltageChannel = 120 + i,
                });
            }

            using (var form = new RecorderDisplayForm(readings, TimeSpan.FromMinutes(15)))
            {
                var data = form.InstrumentReadings.Data;

                // 10:00 stands alone; 10:05-10:15 and 10:20-10:30 close a group each; 10:35 is an unfinished group.
                Assert.Equal(3, data.Count);
                var group = (TmsReading)data[1];
                Assert.Equal(start.AddMinutes(15), group.Timestamp);
                Assert.Equal(2 + 3 + 4, group.ActiveEnergyChannelA);
                Assert.Equal((10 + 20 + 30) / 3.0, group.RmsCurrentChannelA);
                Assert.Equal((121 + 122 + 123) / 3.0, group.RmsVoltageChannel);
                Assert.Equal(start.AddMinutes(30), ((TmsReading)data[2]).Timestamp);
            }
        }
    }
}
