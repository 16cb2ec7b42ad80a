/*
 * Event payload for PortAdded and PortRemoved that carries the serial device found or gone. A null
 * device is rejected, and ToString shows the device's own text.
 */
namespace TaltaTec {
    using JetBrains.Annotations;
    using System;

    public class SerialPortDeviceManagerEventArgs : EventArgs {
        public SerialPortDeviceManagerEventArgs([NotNull] SerialPortDevice serialPortDevice) {
            if (serialPortDevice == null) {
                throw new ArgumentNullException("serialPortDevice");
            }

            this.SerialPortDevice = serialPortDevice;
        }

        public SerialPortDevice SerialPortDevice {
            get;
            private set;
        }

        public override string ToString() {
            return this.SerialPortDevice.ToString();
        }
    }
}
