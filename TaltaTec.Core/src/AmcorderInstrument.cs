/*
 * Amcorder recorder over SLAP. The instrument passes its transport and configuration to
 * SlapRecorderInstrument with the Amcorder product type. The configuration fixes the instrument
 * type to Amcorder5Amp, whether built empty or from a Main session, and a reading carries only a
 * timestamp and a value.
 */
namespace TaltaTec {
    using TaltaTec.Protocol.SLAP;
    using System;

    public class AmcorderInstrument : SlapRecorderInstrument {
        internal AmcorderInstrument(TaltaTecTransport transport, AmcorderConfiguration recorderConfiguration)
            : base(transport, recorderConfiguration, TaltaTecProductType.Amcorder) {
        }

        [Serializable]
        public class AmcorderConfiguration : SlapRecorderConfiguration {
            public AmcorderConfiguration()
                : base(InstrumentType.Amcorder5Amp) {
            }

            internal AmcorderConfiguration(Main slap)
                : base(slap, InstrumentType.Amcorder5Amp) {
            }
        }

        public class AmcorderReading : SlapRecorderReading {
            public AmcorderReading(DateTime timestamp, double reading)
                : base(timestamp, reading) {
            }
        }
    }
}
