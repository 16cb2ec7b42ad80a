namespace TaltaTec
{
    using System.Drawing;

    using JetBrains.Annotations;

    using TaltaTec.Properties;

    /// <summary>The recorder in front of an IR adapter, once known.</summary>
    public class IrInstrumentUiElement : InstrumentUiElement
    {
        public IrInstrumentUiElement([CanBeNull] RecorderInstrument instrument, [NotNull] IrSerialPortDevice transport)
            : base(instrument, transport)
        {
        }

        public override string Name
        {
            get { return this.Instrument != null ? base.Name : Resources.TaltaTecProductTypeIrInstrument; }
        }

        public override Image Image
        {
            get { return this.Instrument != null ? base.Image : Resources.TaltaTecTransportTypeIrImage; }
        }

        /// <summary>Downloads the configuration of the recorder in front of the adapter.</summary>
        protected override RecorderInstrument DownloadInstrument()
        {
            return RecorderInstrument.DiscoverInstrument((SerialPortDevice)this.Transport);
        }
    }
}
