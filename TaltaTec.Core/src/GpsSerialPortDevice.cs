/*
 * Probes a serial port for a GPS receiver at 4800 baud by opening it and reading one line, which
 * must pass GpsInstrument.ContainsGpsCommands. On a match, a GpsInstrument is created over this
 * device and the closed port object is kept. On any failure, the port is disposed and
 * TransportSerialPort is left null.
 */
namespace TaltaTec {
    using JetBrains.Annotations;
    using System;
    using System.IO.Ports;

    public class GpsSerialPortDevice : SingleInstrumentSerialPortDevice {
        public GpsSerialPortDevice([NotNull] string portName) {
            if (String.IsNullOrEmpty(portName)) {
                throw new ArgumentNullException("portName");
            }
            string line = string.Empty;

            bool portFound = false;

            try {
                this.TransportSerialPort = new SerialPort {
                    ReadTimeout = 500, BaudRate = 4800, PortName = portName
                };

                SerialPortFixer.Execute(portName);

                this.TransportSerialPort.Open();

                try {
                    // ReadLine waits at most the 500 ms ReadTimeout; a timeout or any other read
                    // error closes and nulls the port, which skips the check below.
                    line = this.TransportSerialPort.ReadLine();
                } catch (Exception ex) {
                    this.TransportSerialPort.Close();
                    this.TransportSerialPort = null;
                    TaltaTecTrace.LogException(ex);
                }

                if (this.TransportSerialPort != null && this.TransportSerialPort.IsOpen) {
                    if (line.Length > 0 && GpsInstrument.ContainsGpsCommands(line)) {
                        portFound = true;
                        this.SingleInstrument = new GpsInstrument(this);
                    }

                    // The port is closed even on success, so the device leaves the constructor
                    // with its port closed.
                    this.TransportSerialPort.Close();
                }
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
    }
}
