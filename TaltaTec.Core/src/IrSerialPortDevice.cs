/*
 * Checks whether an IR adapter sits on a port without opening it. A SLAP Main session is asked
 * through Test224 about the port number, and the SerialPort object is kept only when the answer
 * matches. Instruments behind the adapter are found later by DiscoverInstruments, which keeps one
 * IrInstrumentUiElement and, on deep discovery only, asks RecorderInstrument.DiscoverInstrument to
 * fill it, counting the failed attempts.
 */
namespace TaltaTec {
    using JetBrains.Annotations;
    using TaltaTec.Protocol.SLAP;
    using System;
    using System.IO.Ports;

    public class IrSerialPortDevice : SerialPortDevice {
        public IrSerialPortDevice([NotNull] string portName) {
            if (String.IsNullOrEmpty(portName)) {
                throw new ArgumentNullException("portName");
            }

            var portFound = false;

            this.TransportSerialPort = null;

            try {
                this.TransportSerialPort = new SerialPort {
                    ReadTimeout = 500, WriteTimeout = 500, BaudRate = 9600, DtrEnable = true, RtsEnable = true, Parity = Parity.None, StopBits = StopBits.One, PortName = portName
                };

                SerialPortFixer.Execute(portName);

                var session = new Main();
                var comPortNumber = this.ComPortNumber;
                // The probe counts as a match only when Test224 hands back the same port number it
                // was given; Test224 answers 0 for no adapter, so port 0 can never match.
                portFound = comPortNumber > 0 && session.Test224(comPortNumber) == comPortNumber;
            } catch (TimeoutException) {
                // Ignored
            } catch (UnauthorizedAccessException) {
                // Ignored
            } catch (Exception ex) {
                TaltaTecTrace.LogException(ex);
            }

            if (!portFound && this.TransportSerialPort != null) {
                this.TransportSerialPort.Dispose();
                this.TransportSerialPort = null;
            }
        }

        /// <summary>
        /// Created empty on the first discovery and never replaced; its Instrument stays null until
        /// a deep discovery succeeds.
        /// </summary>
        public IrInstrumentUiElement IrInstrument {
            get;
            private set;
        }

        /// <summary>
        /// Gets how many deep discoveries in a row found no instrument behind the adapter (0 once
        /// one is found).
        /// </summary>
        public int NumberOfDiscoveryFailures {
            get;
            private set;
        }

        /// <summary>
        /// Falls back to an unknown-port text when PortName is empty.
        /// </summary>
        public override string Name {
            get {
                if (String.IsNullOrEmpty(this.PortName)) {
                    return Properties.Resources.IRSerialPortDevice_IR_Adapter_on_unknown_port;
                } else {
                    return String.Format(Properties.Resources.IRSerialPortDevice_IR_Adapter_on__0_, this.PortName);
                }
            }
        }

        /// <summary>
        /// A shallow call only makes sure the placeholder exists; deep calls stop probing once an
        /// instrument is attached, so repeated scans don't add it twice.
        /// </summary>
        protected override void DiscoverInstruments(bool deepDiscover = false) {
            if (this.IrInstrument == null) {
                this.IrInstrument = new IrInstrumentUiElement(null, this);
            }

            if (deepDiscover && this.IrInstrument.Instrument == null) {
                this.IrInstrument.Instrument = RecorderInstrument.DiscoverInstrument(this);
                if (this.IrInstrument.Instrument != null) {
                    this.NumberOfDiscoveryFailures = 0;
                    this.AddInstrument(this.IrInstrument.Instrument);
                    TaltaTecTrace.TraceInformation(String.Format("Added {0}", this.IrInstrument.Instrument.GetType()));
                } else {
                    // The count has no upper bound; it grows with each failed deep discovery until
                    // one succeeds.
                    this.NumberOfDiscoveryFailures++;
                }
            }
        }

        /// <summary>
        /// Returns the same text as Name.
        /// </summary>
        public override string ToString() {
            return this.Name;
        }
    }
}
