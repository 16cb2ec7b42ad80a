/*
 * Wraps a TransportManager for discovery. DiscoverTransports finds ports, and DiscoverInstruments
 * then asks each known transport to find its instruments, so transports must be discovered first.
 * The cancel flag is pushed to the manager and to each current transport. The loop checks it
 * between transports.
 */
namespace TaltaTec
{
    using System;
    using System.Linq;

    using JetBrains.Annotations;

    /// <summary>
    /// Runs the discovery over a transport manager: first the transports (ports), then the
    /// instruments behind each.
    /// </summary>
    public class InstrumentManager
    {
        public InstrumentManager([NotNull] TransportManager transportManager)
        {
            if (transportManager == null)
            {
                // Rejecting null here lets every other member use TransportManager without a
                // check.
                throw new ArgumentNullException("transportManager");
            }

            this.TransportManager = transportManager;
        }

        public TransportManager TransportManager { get; private set; }

        /// <summary>Sets whether the running discovery and the transports' operations should stop.</summary>
        public bool CancelOperation
        {
            set
            {
                this.TransportManager.CancelOperation = value;
                // ToList takes a snapshot, so only transports present at this moment get the flag.
                foreach (var transport in this.TransportManager.Transports.ToList())
                {
                    transport.CancelOperation = value;
                }
            }
        }

        public void DiscoverTransports()
        {
            this.TransportManager.Discover();
        }

        public void DiscoverInstruments(bool deepDiscover)
        {
            TaltaTecTrace.TraceInformation("InstrumentManager:DiscoverInstruments(deep={0})", deepDiscover);
            foreach (var transport in this.TransportManager.Transports.ToList())
            {
                // Checked before each transport, so cancelling stops the loop between transports.
                // A transport already discovering stops only through its own flag.
                if (this.TransportManager.CancelOperation)
                {
                    TaltaTecTrace.TraceInformation("DiscoverInstruments: Canceling");
                    return;
                }

                transport.Discover(deepDiscover);
            }
        }

        /// <summary>Traces every transport and the instruments behind it, or only the new ones.</summary>
        public void DebugDisplayTransportsAndInstruments(bool all)
        {
            foreach (var transport in this.TransportManager.Transports.ToList())
            {
                // The transport line and its instrument lines are filtered separately, so a new
                // instrument under an old transport is printed without its transport line.
                if (all || transport.NewSinceLastScan)
                {
                    TaltaTecTrace.TraceDebug("Transport: {0}", transport.Name);
                }

                foreach (var instrument in transport.Instruments.ToList().Where(instrument => all || instrument.NewSinceLastScan))
                {
                    TaltaTecTrace.TraceDebug("    Instrument: {0} ({1})", instrument.Name, instrument.GetType().Name);
                }
            }
        }
    }
}
