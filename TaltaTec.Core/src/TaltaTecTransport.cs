namespace TaltaTec
{
    using System;
    using System.Collections.Generic;

    using JetBrains.Annotations;

    /// <summary>
    /// This base class is the main point of entry for talking to TaltaTec instruments.
    /// </summary>
    [UsedImplicitly]
    public abstract class TaltaTecTransport : DiscoveredDevice
    {
        /// <summary>
        /// The cancel operation.
        /// </summary>
        private volatile bool cancelOperation;

        /// <summary>
        /// The <see cref="InstrumentAdded"/> event handler.
        /// </summary>
        private EventHandler instrumentAdded;

        /// <summary>
        /// The <see cref="InstrumentRemoved"/> event handler.
        /// </summary>
        private EventHandler instrumentRemoved;

        /// <summary>
        /// Occurs when a TaltaTecInstrument was added to a transport layer.
        /// </summary>
        public event EventHandler InstrumentAdded
        {
            add
            {
                EventHandler original;
                EventHandler comparand;

                // Lock-free subscribe: the new delegate list is swapped in only if no other thread
                // changed the field since it was read, otherwise the loop retries with the fresh
                // value.
                do
                {
                    original = this.instrumentAdded;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    comparand = original;
                    original = System.Threading.Interlocked.CompareExchange(ref this.instrumentAdded, updated, comparand);
                }
                while (original != comparand);
            }

            remove
            {
                EventHandler original;
                EventHandler comparand;

                // Same compare-and-swap retry as add, so concurrent unsubscribes never lose each
                // other's changes.
                do
                {
                    original = this.instrumentAdded;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    comparand = original;
                    original = System.Threading.Interlocked.CompareExchange(ref this.instrumentAdded, updated, comparand);
                }
                while (original != comparand);
            }
        }

        /// <summary>
        /// Occurs when a TaltaTecInstrument was removed from a transport layer.
        /// </summary>
        public event EventHandler InstrumentRemoved
        {
            add
            {
                EventHandler original;
                EventHandler comparand;

                // Same lock-free retry pattern as InstrumentAdded, applied to the removed-handler
                // field.
                do
                {
                    original = this.instrumentRemoved;
                    EventHandler updated = (EventHandler)Delegate.Combine(original, value);
                    comparand = original;
                    original = System.Threading.Interlocked.CompareExchange(ref this.instrumentRemoved, updated, comparand);
                }
                while (original != comparand);
            }

            remove
            {
                EventHandler original;
                EventHandler comparand;

                // Retries until the removal is applied to an unchanged field, as with the other
                // accessors.
                do
                {
                    original = this.instrumentRemoved;
                    EventHandler updated = (EventHandler)Delegate.Remove(original, value);
                    comparand = original;
                    original = System.Threading.Interlocked.CompareExchange(ref this.instrumentRemoved, updated, comparand);
                }
                while (original != comparand);
            }
        }

        /// <summary>Gets or sets a value indicating whether cancel operation.</summary>
        public bool CancelOperation
        {
            get
            {
                return this.cancelOperation;
            }

            set
            {
                this.cancelOperation = value;
            }
        }

        /// <summary>Gets the instruments.</summary>
        public List<TaltaTecInstrument> Instruments
        {
            get
            {
                // The live list is returned, so callers that modify it bypass the added and
                // removed events.
                return this.instruments;
            }
        }

        /// <summary>Gets or sets a value indicating whether is open.</summary>
        public virtual bool IsOpen { get; set; }

        /// <summary>
        /// Adds the instrument to the instruments list.
        /// </summary>
        /// <param name="instrument">
        /// The instrument to add.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Instrument is null.
        /// </exception>
        public void AddInstrument([NotNull] TaltaTecInstrument instrument)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }

            // The instrument is added before handlers run, so a handler already sees it in
            // Instruments. Duplicates are not checked and would be added twice.
            this.instruments.Add(instrument);

            // The field is read twice, so a handler removed on another thread between the check
            // and the call could leave it null.
            if (this.instrumentAdded != null)
            {
                this.instrumentAdded(this, new TaltaTecInstrument.InstrumentEventArgs(instrument));
            }
        }

        /// <summary>
        /// Removes the instrument.
        /// </summary>
        /// <param name="instrument">
        /// The instrument to remove.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// Instrument is null.
        /// </exception>
        public void RemoveInstrument([NotNull] TaltaTecInstrument instrument)
        {
            if (instrument == null)
            {
                throw new ArgumentNullException("instrument");
            }

            // Handlers run before removal, so they can still find the instrument in Instruments;
            // the event fires even if the instrument was never in the list.
            if (this.instrumentRemoved != null)
            {
                this.instrumentRemoved(this, new TaltaTecInstrument.InstrumentEventArgs(instrument));
            }

            this.instruments.Remove(instrument);
        }

        /// <summary>
        /// Discovery the instruments available over this Transport.
        /// </summary>
        /// <param name="deepDiscover">
        /// A flag scan deeply, if necessary, to get a better list of devices.
        /// </param>
        public void Discover(bool deepDiscover = false)
        {
            TaltaTecTrace.TraceInformation("TaltaTecTransport:Discover");
            // Every known instrument is marked not new before the scan, so afterwards only those
            // the scan sets again count as new since the last scan.
            foreach (var instrument in this.Instruments)
            {
                instrument.NewSinceLastScan = false;
            }

            this.DiscoverInstruments(deepDiscover);
        }

        /// <summary>
        /// Discovers the instruments.
        /// </summary>
        /// <param name="deepDiscover">A flag to indicate deep discovery.</param>
        protected abstract void DiscoverInstruments(bool deepDiscover = false);

        /// <summary>
        /// Opens a connection using this transport layer.
        /// </summary>
        public virtual void Open()
        {
            this.IsOpen = true;
        }

        /// <summary>
        /// Closes a connection using this transport layer.
        /// </summary>
        public virtual void Close()
        {
            this.IsOpen = false;
        }

        /// <summary>
        /// A list of TaltaTecInstrument instances that have been discovered from this transport layer.
        /// </summary>
        private readonly List<TaltaTecInstrument> instruments = new List<TaltaTecInstrument>();

        /// <summary>Container for TransportEventArgs.</summary>
        public class TransportEventArgs : EventArgs
        {
            /// <summary>Initializes a new instance of the <see cref="TransportEventArgs"/> class.</summary>
            /// <param name="transport">The transport.</param>
            /// <exception cref="ArgumentNullException">Invalid transport parameter.</exception>
            public TransportEventArgs([NotNull] TaltaTecTransport transport)
            {
                if (transport == null)
                {
                    throw new ArgumentNullException("transport");
                }

                // Non-null is enforced here, so ToString can call Transport without a check.
                Transport = transport;
            }

            /// <summary>Gets the TaltaTecTransport that were changed.</summary>
            public TaltaTecTransport Transport { get; private set; }

            /// <summary>Converts to a string that represents this instance.</summary>
            /// <returns>A string representation of the TransportEventArgs.</returns>
            public override string ToString()
            {
                return Transport.ToString();
            }
        }
    }
}
