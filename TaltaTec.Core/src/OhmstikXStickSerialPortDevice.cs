/*
 * XStick device at 38400 baud whose discovery adds a single RadioOhmstikUi instrument once a
 * transport port exists, whatever deepDiscover says.
 */
namespace TaltaTec {
    using System;

    public class OhmstikXStickSerialPortDevice : XStickSerialPortDevice {
        /// <summary>
        /// Set on the first discovery that has a port and then kept, so later scans never add a
        /// second instrument.
        /// </summary>
        private RadioOhmstikUi ohmstikInstrument;

        public OhmstikXStickSerialPortDevice(string portName)
            : base(portName, 38400) {
        }

        /// <summary>
        /// Falls back to an unidentified name when PortName is empty.
        /// </summary>
        override public string ToString() {
            if (string.IsNullOrEmpty(this.PortName)) {
                return Properties.Resources.OhmstikXStickSerialPortDevice_Unidentified_OhmstikName;
            } else {
                return String.Format(Properties.Resources.OhmstikXStickSerialPortDevice_OhmstikName, this.PortName);
            }
        }

        protected override void DiscoverInstruments(bool deepDiscover = false) {
            if (this.TransportSerialPort != null && this.ohmstikInstrument == null) {
                this.ohmstikInstrument = new RadioOhmstikUi(this);
                this.AddInstrument(ohmstikInstrument);
            }
        }
    }
}
