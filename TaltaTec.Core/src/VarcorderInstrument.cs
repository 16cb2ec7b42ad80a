/*
 * Varcorder recorder over SLAP. Its configuration adds a nominal phase-to-ground voltage with
 * change notification. Each reading adds a signed raw power factor, split into lead and lag CSV
 * columns, a kilovar value computed from the reading, and an optional kWh value.
 */
namespace TaltaTec {
    using LINQtoCSV;
    using TaltaTec.Common;
    using TaltaTec.Protocol.SLAP;
    using System;

    public class VarcorderInstrument : SlapRecorderInstrument {
        public VarcorderInstrument(TaltaTecTransport transport, VarcorderConfiguration recorderConfiguration)
            : base(transport, recorderConfiguration, TaltaTecProductType.Varcorder) {
        }

        [Serializable]
        public class VarcorderConfiguration : SlapRecorderConfiguration {
            private double nominalPhaseToGroundVoltage;

            public VarcorderConfiguration()
                : base(InstrumentType.Varcorder) {
            }

            public VarcorderConfiguration(Main slap, double nominalPhaseToGroundVoltage)
                : base(slap, InstrumentType.Varcorder) {
                // Set through the property so that the change notification fires.
                this.NominalPhaseToGroundVoltage = nominalPhaseToGroundVoltage;
            }

            /// <summary>
            /// Gets or sets the nominal phase-to-ground voltage for the site.
            /// </summary>
            public double NominalPhaseToGroundVoltage {
                get {
                    return this.nominalPhaseToGroundVoltage;
                }

                set {
                    this.nominalPhaseToGroundVoltage = value;
                    this.OnPropertyChanged("NominalPhaseToGroundVoltage");
                }
            }
        }

        public class VarcorderReading : SlapRecorderReading {
            /// <summary>
            /// Null when the reading has no energy value.
            /// </summary>
            private double? kwh;

            private double rawPowerFactor;

            public VarcorderReading(DateTime timestamp, double reading, double rawPowerFactor, double? kwh = null)
                : base(timestamp, reading) {
                this.RawPowerFactor = rawPowerFactor;
                this.Kwh = kwh;
            }

            /// <summary>
            /// Zero or positive raw values count as lead: 0.8 gives lead 0.8 and lag null, -0.9
            /// gives lead null and lag 0.9, and 0 gives lead 0.
            /// </summary>
            [CsvColumn(Name = "PF Lead", FieldIndex = 3)]
            public double? PowerFactorLead {
                get {
                    return this.RawPowerFactor < 0 ? null : (double?)Math.Abs(this.RawPowerFactor);
                }
            }

            [CsvColumn(Name = "PF Lag", FieldIndex = 4)]
            public double? PowerFactorLag {
                get {
                    return this.RawPowerFactor < 0 ? (double?)Math.Abs(this.RawPowerFactor) : null;
                }
            }

            /// <summary>
            /// Worked example: reading 100 at 7200 V with lag 0.8 gives 100 × 7200 / 1000 = 720,
            /// times √(1 − 0.64) = 0.6, so +432; lead 0.8 gives −432. A raw factor of 0 gives +720,
            /// and a factor magnitude above 1 makes Sqrt return NaN.
            /// </summary>
            [CsvColumn(Name = "KVARS", FieldIndex = 5)]
            public double Kilovars {
                get {
                    var reading = this.Reading;
                    // The voltage is read from TaltaTecConfiguration on every call, not stored in
                    // the reading.
                    var voltage = TaltaTecConfiguration.NominalPhaseToGroundVoltage;

                    // At most one of the two is non-zero, so Math.Max below picks the measured
                    // factor.
                    var pfLead = this.PowerFactorLead ?? 0;
                    var pfLag = this.PowerFactorLag ?? 0;

                    // pf is negative if measured amps are lagging. Otherwise, it's leading.
                    return ((((((reading * voltage) / 1000) * Math.Sqrt(1 - Math.Pow(Math.Max(pfLead, pfLag), 2))) * (pfLead > 0 ? -1 : 1))));
                }
            }

            [CsvColumn(Name = "KwH", FieldIndex = 6)]
            public double? Kwh {
                get {
                    return this.kwh;
                }

                set {
                    this.kwh = value;
                    this.OnPropertyChanged("Kwh");
                }
            }

            /// <summary>
            /// Gets or sets the raw powerfactor coming from all variants of the Varcorder.
            /// <para>&gt;0 = Lead, &lt;0 = Lag</para>
            /// </summary>
            public double RawPowerFactor {
                get {
                    return this.rawPowerFactor;
                }

                private set {
                    this.rawPowerFactor = value;
                    this.OnPropertyChanged("RawPowerFactor");
                }
            }

            public override string ToString() {
                return string.Format("{0}, pfLead={1}, pfLag={2}, kvars={3}", base.ToString(), this.PowerFactorLead.ObjectOrNull(), this.PowerFactorLag.ObjectOrNull(), this.Kilovars);
            }
        }
    }
}
