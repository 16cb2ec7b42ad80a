/*
 * Scans the machine's serial ports for devices. DiscoverTransports puts known-good ports first and
 * skips ports already held by a registered transport. On each free port it tries the types in
 * AvailableDeviceTypes in list order, building each from the port name, locking it and keeping the
 * first whose IsValid is true. A found port is registered through AddTransport, remembered in
 * KnownGoodComPorts and announced by PortAdded; after the scan, transports whose port name is gone
 * raise PortRemoved.
 */
namespace TaltaTec {
    using JetBrains.Annotations;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.Diagnostics.CodeAnalysis;
    using System.IO.Ports;
    using System.Linq;

    public class SerialPortDeviceManager : TransportManager {
        /// <summary>
        /// Probe order matters, because the first type that is valid on a port wins. Each type
        /// needs a public constructor that takes the port name as its only argument and must derive
        /// from SerialPortDevice; otherwise it is skipped.
        /// </summary>
        private readonly List<Type> availableDeviceTypes = new List<Type>();

        /// <summary>
        /// Ports where a device was found before (e.g. saved from an earlier run); they are probed
        /// first, and every port where a device is found joins them.
        /// </summary>
        public SerialPortDeviceManager([CanBeNull] StringCollection knownGoodComPorts) {
            // A supplied collection is kept, not copied, so ports found later also show up in the
            // caller's collection.
            this.KnownGoodComPorts = knownGoodComPorts ?? new StringCollection();
        }

        public StringCollection KnownGoodComPorts {
            get;
            private set;
        }
        public event EventHandler PortAdded;

        public event EventHandler PortRemoved;

        /// <summary>
        /// Returns the live list; device types are registered by adding to it.
        /// </summary>
        public List<Type> AvailableDeviceTypes {
            get {
                return this.availableDeviceTypes;
            }
        }

        protected override void DiscoverTransports() {
            var portNames = SerialPort.GetPortNames();
            // Case-insensitive text order, so COM10 sorts before COM2. With COM1, COM3 and COM7,
            // where COM7 is known-good, the probe order becomes COM7, COM1, COM3.
            Array.Sort(portNames, StringComparer.InvariantCultureIgnoreCase);
            // Known-good ports go first, in the same order among themselves.
            portNames = portNames.OrderBy(portName => this.KnownGoodComPorts.Contains(portName) ? 0 : 1).ToArray();

            TaltaTecTrace.TraceInformation("DiscoverTransports: Scanning ports...");

            foreach (var portName in portNames) {
                if (this.CancelOperation) {
                    TaltaTecTrace.TraceInformation("DiscoverTransports: Canceling");
                    return;
                }

                // A port already owned by a registered transport is only logged, never reprobed.
                var transport = this.GetSerialPortDevice(portName);

                if (transport != null) {
                    TaltaTecTrace.TraceInformation(string.Format("Skipping {0} - {1} attached", portName, transport));
                } else {
                    TaltaTecTrace.TraceInformation("Checking {0}", portName);

                    foreach (var deviceType in this.availableDeviceTypes) {
                        if (this.CancelOperation) {
                            TaltaTecTrace.TraceInformation("DiscoverTransports: Canceling");
                            return;
                        }

                        if (deviceType.IsAbstract) {
                            TaltaTecTrace.TraceError(string.Format("Can't load abstract transport: {0}", deviceType));
                            continue;
                        }

                        TaltaTecTrace.TraceInformation(string.Format("Discovering transport: {0}", deviceType));

                        SerialPortDevice newTransport;
                        try {
                            // A constructor failure for one type is logged and the next type is
                            // tried; a type that isn't a SerialPortDevice yields null and is
                            // skipped.
                            newTransport = Activator.CreateInstance(deviceType, portName) as SerialPortDevice;
                        } catch (Exception ex) {
                            TaltaTecTrace.LogException(ex);
                            continue;
                        }

                        if (newTransport == null) {
                            continue;
                        }

                        // Lock the transport while we check if we've found a valid one...
                        if (!newTransport.AcquireLockWithTimeout()) {
                            // If the lock can't be taken in time, this type is skipped on this
                            // port.
                            continue;
                        }

                        try {
                            if (newTransport.IsValid) {
                                TaltaTecTrace.TraceInformation("Found {0}", newTransport);
                                this.AddTransport(newTransport);
                                if (!this.KnownGoodComPorts.Contains(portName)) {
                                    this.KnownGoodComPorts.Add(portName);
                                }

                                if (this.PortAdded != null) {
                                    this.PortAdded(this, new SerialPortDeviceManagerEventArgs(newTransport));
                                }

                                break; // Found the transport, so there's no need to keep checking for other device types on this port... Break to continue to the next port
                            }
                        } catch (Exception ex) {
                            TaltaTecTrace.LogException(ex);
                        } finally {
                            // Released whether the transport was valid, invalid or threw.
                            newTransport.ReleaseLock();
                        }
                    }
                }
            }

            // Runs only when a handler is attached and the scan wasn't cancelled. It only raises
            // PortRemoved; the transport stays in Transports.
            if (this.PortRemoved != null && !this.CancelOperation) {
                TaltaTecTrace.TraceInformation("Checking for port removals");
                // Compares against the port names listed at the start of this scan, exactly and
                // case-sensitively.
                var found = this.Transports.OfType<SerialPortDevice>().Select(serialPortDevice => new {
                    serialPortDevice, found = portNames.Any(portName => string.CompareOrdinal(portName, serialPortDevice.PortName) == 0)
                });

                foreach (var a in found.Where(a => !a.found).Select(a => a.serialPortDevice)) {
                    TaltaTecTrace.TraceInformation("{0} not found", a);
                    this.PortRemoved(this, new SerialPortDeviceManagerEventArgs(a));
                }
            }

            TaltaTecTrace.TraceInformation("End DiscoverTransports");
        }

        /// <summary>
        /// Returns the first registered serial device whose trimmed PortName equals the trimmed
        /// name under ordinal comparison; devices without a port name are ignored, and null means
        /// no match.
        /// </summary>
        private SerialPortDevice GetSerialPortDevice([NotNull] string portName) {
            if (string.IsNullOrEmpty(portName)) {
                throw new ArgumentNullException("portName");
            }

            return this.Transports.OfType<SerialPortDevice>().Where(serialPortDevice => serialPortDevice.PortName != null).FirstOrDefault(serialPortDevice => string.CompareOrdinal(portName.Trim(), serialPortDevice.PortName.Trim()) == 0);
        }
    }
}
