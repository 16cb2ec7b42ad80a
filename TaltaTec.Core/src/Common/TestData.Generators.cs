namespace TaltaTec.Common
{
    using System;

    using TaltaTec.Protocol.SLAP;

    using RecorderReadings = TaltaTec.RecorderInstrument.RecorderReadings;

    /// <summary>
    /// Builds the sample readings: a feeder's daily load curve logged every 15 minutes for a bit
    /// over six days, with a little fixed-seed noise, so every run gets the same data.
    /// </summary>
    public static partial class TestData
    {
        private const int NumberOfTestReadings = 600;
        private static readonly DateTime FirstTestReading = new DateTime(2020, 6, 1, 0, 0, 0);
        private static readonly TimeSpan TestLogInterval = TimeSpan.FromMinutes(15);

        private static void GenerateAmcorderReadings()
        {
            var readings = NewTestReadings(InstrumentType.Amcorder, "Test Amcorder");
            var random = new Random(920);
            for (var i = 0; i < NumberOfTestReadings; i++)
            {
                var timestamp = FirstTestReading + TimeSpan.FromTicks(TestLogInterval.Ticks * i);
                readings.Data.Add(new AmcorderInstrument.AmcorderReading(timestamp, Math.Round(LoadAmps(timestamp, random), 1)));
            }

            amcorderReadings = readings;
        }

        private static void GenerateVarcorderReadings()
        {
            var readings = NewTestReadings(InstrumentType.Varcorder, "Test Varcorder");
            readings.ReadingsNominalPhaseToGroundVoltage = TaltaTecConfiguration.NominalPhaseToGroundVoltage;
            var random = new Random(910);
            for (var i = 0; i < NumberOfTestReadings; i++)
            {
                var timestamp = FirstTestReading + TimeSpan.FromTicks(TestLogInterval.Ticks * i);
                var amps = LoadAmps(timestamp, random);

                // The heavier the load, the more it lags (negative); at night the capacitor banks
                // make it lead.
                var powerFactor = amps > 55 ? -(0.97 - ((amps - 55) / 300)) : 0.96 + ((55 - amps) / 1000);
                readings.Data.Add(new VarcorderInstrument.VarcorderReading(timestamp, Math.Round(amps, 1), Math.Round(powerFactor, 3), null));
            }

            varcorderReadings = readings;
        }

        private static RecorderReadings NewTestReadings(InstrumentType instrumentType, string name)
        {
            return new RecorderReadings
            {
                Status = RecorderStatusCode.Success,
                TotalReadings = NumberOfTestReadings,
                ReadingsInstrumentType = instrumentType,
                ReadingsInstrumentName = name,
                ReadingsInstrumentDescription = "Generated test data",
                DownloadStartTime = FirstTestReading,
                DownloadEndTime = FirstTestReading + TimeSpan.FromTicks(TestLogInterval.Ticks * NumberOfTestReadings),
            };
        }

        /// <summary>Amps peaking in the late afternoon (about 85 A) and lowest before dawn (about 25 A).</summary>
        private static double LoadAmps(DateTime timestamp, Random random)
        {
            var hour = timestamp.TimeOfDay.TotalHours;
            return 55 + (30 * Math.Sin(2 * Math.PI * (hour - 11) / 24)) + ((random.NextDouble() - 0.5) * 6);
        }
    }
}
