/*
 * Base for transport discovery. It keeps the shared list of transports, relays each transport's
 * InstrumentAdded and InstrumentRemoved events, and carries a cancel flag. Discover clears
 * NewSinceLastScan on every listed transport and then runs the subclass's DiscoverTransports,
 * skipping either step once cancellation is requested. Subclasses register what they find through
 * AddTransport.
 */
namespace TaltaTec {
    using JetBrains.Annotations;
    using System;
    using System.Collections.Generic;

    public abstract class TransportManager {
        /// <summary>
        /// Locked during add, remove and the flag reset in Discover.
        /// </summary>
        private readonly List<TaltaTecTransport> transports = new List<TaltaTecTransport>();

        /// <summary>
        /// Volatile, so a flag written on one thread is seen by a scan loop reading it on another.
        /// </summary>
        private volatile bool cancelOperation;

        public event EventHandler TransportAdded;

        public event EventHandler TransportRemoved;

        public event EventHandler InstrumentAdded;

        public event EventHandler InstrumentRemoved;

        public List<TaltaTecTransport> Transports {
            get {
                return this.transports;
            }
        }

        public bool CancelOperation {
            get {
                return this.cancelOperation;
            }

            // Only a false-to-true change is traced. Nothing here clears the flag, so it must be
            // set back to false before Discover will scan again.
            set {
                if (value && !this.cancelOperation) {
                    TaltaTecTrace.TraceInformation("TransportManager:Requesting cancellation");
                    this.cancelOperation = value;
                } else {
                    this.cancelOperation = value;
                }
            }
        }

        public void AddTransport([NotNull] TaltaTecTransport transport) {
            if (transport == null) {
                throw new ArgumentNullException("transport");
            }

            // Subscribed before the transport is listed. Adding the same transport twice lists it
            // twice and relays its events twice.
            transport.InstrumentAdded += this.transport_InstrumentAdded;
            transport.InstrumentRemoved += this.transport_InstrumentRemoved;

            lock (this.transports) {
                this.transports.Add(transport);
            }

            if (this.TransportAdded != null) {
                this.TransportAdded(this, new TaltaTecTransport.TransportEventArgs(transport));
            }

            // Cleared only after the TransportAdded handlers have run.
            transport.NewSinceLastScan = false;
        }

        public void RemoveTransport([NotNull] TaltaTecTransport transport) {
            if (transport == null) {
                throw new ArgumentNullException("transport");
            }

            transport.InstrumentAdded -= this.transport_InstrumentAdded;
            transport.InstrumentRemoved -= this.transport_InstrumentRemoved;

            lock (this.transports) {
                // Removing a transport that isn't listed leaves the list unchanged, yet
                // TransportRemoved is still raised.
                this.transports.Remove(transport);
            }

            if (this.TransportRemoved != null) {
                this.TransportRemoved(this, new TaltaTecTransport.TransportEventArgs(transport));
            }
        }

        public void Discover() {
            TaltaTecTrace.TraceInformation("TransportManager:Discover");

            // Reset NewSinceLastScan
            lock (this.transports) {
                foreach (var transport in this.transports) {
                    // The list is walked under the lock; the check lets a cancel stop flag clearing
                    // early.
                    if (!this.cancelOperation) {
                        transport.NewSinceLastScan = false;
                    }
                }
            }

            if (!this.cancelOperation) {
                this.DiscoverTransports();
            }
        }

        protected abstract void DiscoverTransports();

        /// <summary>
        /// Re-raised with the transport's own sender and arguments, not with the manager as sender.
        /// </summary>
        private void transport_InstrumentAdded(object sender, EventArgs e) {
            if (this.InstrumentAdded != null) {
                this.InstrumentAdded(sender, e);
            }
        }

        private void transport_InstrumentRemoved(object sender, EventArgs e) {
            if (this.InstrumentRemoved != null) {
                this.InstrumentRemoved(sender, e);
            }
        }
    }
}
