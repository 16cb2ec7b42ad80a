namespace TaltaTec
{
    using System.ComponentModel;
    using System.Drawing;

    using JetBrains.Annotations;

    /// <summary>
    /// A row of the instrument list: a place where a recorder can be (behind a radio or an IR
    /// adapter) and the recorder once it is known.
    /// </summary>
    public abstract class InstrumentUiElement : INotifyPropertyChanged
    {
        private RecorderInstrument instrument;

        protected InstrumentUiElement([CanBeNull] RecorderInstrument instrument, TaltaTecTransport transport)
        {
            this.instrument = instrument;
            this.Transport = transport;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Gets or sets the recorder, null while it is not known.</summary>
        [CanBeNull]
        public virtual RecorderInstrument Instrument
        {
            get { return this.instrument; }
            set
            {
                this.instrument = value;
                this.OnPropertyChanged("Instrument");
            }
        }

        public TaltaTecTransport Transport { get; private set; }

        public virtual string Name
        {
            get { return this.Instrument != null ? this.Instrument.Name : TaltaTecInstrument.ProductNameFromProductType(TaltaTecInstrument.TaltaTecProductType.Unknown); }
        }

        public virtual Image Image
        {
            get { return this.Instrument != null ? this.Instrument.Image : TaltaTecInstrument.ProductImageFromProductType(TaltaTecInstrument.TaltaTecProductType.Unknown); }
        }

        /// <summary>
        /// Returns the recorder, asking the instrument for it when it is not known yet or when
        /// <paramref name="forceRefresh"/> is set; null if it doesn't answer.
        /// </summary>
        /// <param name="lockAcquired">The caller already holds the transport's lock.</param>
        /// <param name="forceRefresh">Ask the instrument even if the recorder is known.</param>
        [CanBeNull]
        public RecorderInstrument ResolveInstrument(bool lockAcquired, bool forceRefresh = false)
        {
            if (this.Instrument != null && !forceRefresh)
            {
                return this.Instrument;
            }

            if (!lockAcquired && !this.Transport.AcquireLockWithTimeout(60000, this))
            {
                TaltaTecTrace.TraceWarning("ResolveInstrument: {0} is busy", this.Transport);
                return null;
            }

            try
            {
                return this.DownloadInstrument();
            }
            finally
            {
                if (!lockAcquired)
                {
                    this.Transport.ReleaseLock();
                }
            }
        }

        /// <summary>Asks the instrument for the recorder; the caller holds the transport's lock.</summary>
        [CanBeNull]
        protected abstract RecorderInstrument DownloadInstrument();

        public override string ToString()
        {
            return this.Name;
        }

        protected void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
