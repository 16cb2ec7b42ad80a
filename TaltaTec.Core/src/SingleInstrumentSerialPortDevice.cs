namespace TaltaTec
{
    using JetBrains.Annotations;

    /// <summary>
    /// The single instrument serial port driver.
    /// </summary>
    public abstract class SingleInstrumentSerialPortDevice : SerialPortDevice
    {
        /// <summary>
        /// The single instrument added.
        /// </summary>
        private bool singleInstrumentAdded;

        /// <summary>
        /// Gets or sets the single instrument.
        /// </summary>
        protected TaltaTecInstrument SingleInstrument { get; set; }

        /// <summary>
        /// Discoveries the instruments.
        /// </summary>
        /// <param name="deepDiscover">
        /// The deep Discover Flag to indicate if a deep (raw) search should be done, or if only Instruments that do not
        /// violate protocol integrity should be allowed.
        /// </param>
        protected override void DiscoverInstruments(bool deepDiscover = false)
        {
            // The instrument is added at most once over the device's life, whatever later scans
            // find; deepDiscover has no effect here.
            if (!this.singleInstrumentAdded && (this.SingleInstrument != null))
            {
                this.singleInstrumentAdded = true;
                this.AddInstrument(this.SingleInstrument);
            }
        }
    }
}
