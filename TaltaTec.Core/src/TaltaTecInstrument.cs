/*
 * Base for instruments found behind a transport. Each instance keeps the transport and product
 * type it was built with, and derives its display name and image from the type through two static
 * switches over resources. Derived classes raise property notifications through OnPropertyChanged.
 * InstrumentEventArgs carries an instrument in events, and MeterInstrument passes its arguments
 * straight to this constructor.
 */
namespace TaltaTec
{
    using System;
    using System.ComponentModel;
    using System.Drawing;

    using JetBrains.Annotations;

    using TaltaTec.Properties;

    /// <summary>
    /// An instrument found behind a transport.
    /// </summary>
    public abstract class TaltaTecInstrument : DiscoveredDevice, INotifyPropertyChanged
    {
        /// <summary>
        /// The transport is not null-checked, and both properties have private setters, so they
        /// stay fixed after construction.
        /// </summary>
        protected TaltaTecInstrument(TaltaTecTransport transport, TaltaTecProductType productType)
        {
            this.Transport = transport;
            this.ProductType = productType;
        }

        /// <summary>
        /// The products. TaltaTec and TaltaTec.Core spell some of them differently; the aliases carry the same
        /// values.
        /// </summary>
        public enum TaltaTecProductType
        {
            Unknown = 0,
            Varcorder = 1,
            Amcorder = 2,
            TmsRecorder = 3,
            Ohmstik = 4,
            IrInstrument = 5,

            /// <summary>
            /// Aliases share the numbers of the primary names, so the switches below match them
            /// too: PowerLinkRecorder (1) takes the Varcorder case.
            /// </summary>
            Tms = TmsRecorder,
            PowerLinkRecorder = Varcorder,
            WaterLinkRecorder = Amcorder,
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public TaltaTecTransport Transport { get; private set; }

        public TaltaTecProductType ProductType { get; private set; }

        public override string Name
        {
            // Computed on every get from ProductType, so it follows the resource strings and is
            // never stored.
            get { return ProductNameFromProductType(this.ProductType); }
        }

        /// <summary>
        /// Virtual, so a derived instrument can supply its own image instead of the one chosen by
        /// product type.
        /// </summary>
        public virtual Image Image
        {
            get { return ProductImageFromProductType(this.ProductType); }
        }

        [NotNull]
        public static string ProductNameFromProductType(TaltaTecProductType productType)
        {
            // Unknown and any undefined value cast into the enum, such as (TaltaTecProductType)9,
            // fall to the default case.
            switch (productType)
            {
                case TaltaTecProductType.Varcorder:
                    return Resources.TaltaTecProductTypeVarcorder;
                case TaltaTecProductType.Amcorder:
                    return Resources.TaltaTecProductTypeAmcorder;
                case TaltaTecProductType.TmsRecorder:
                    return Resources.TaltaTecProductTypeTmsRecorder;
                case TaltaTecProductType.Ohmstik:
                    return Resources.TaltaTecProductTypeOhmstik;
                case TaltaTecProductType.IrInstrument:
                    return Resources.TaltaTecProductTypeIrInstrument;
                default:
                    return Resources.UnknownInstrumentString;
            }
        }

        [NotNull]
        public static Image ProductImageFromProductType(TaltaTecProductType productType)
        {
            // Values not listed here, including Unknown, get the unknown-instrument image.
            switch (productType)
            {
                case TaltaTecProductType.Varcorder:
                    return Resources.TaltaTecProductTypeVarcorderImage;
                case TaltaTecProductType.Amcorder:
                    return Resources.TaltaTecProductTypeAmcorderImage;
                case TaltaTecProductType.TmsRecorder:
                    return Resources.TaltaTecProductTypeTmsRecorderImage;
                case TaltaTecProductType.Ohmstik:
                    return Resources.TaltaTecProductTypeOhmstikImage;
                case TaltaTecProductType.IrInstrument:
                    return Resources.TaltaTecTransportTypeIrImage;
                default:
                    return Resources.TaltaTecUnknownInstrumentImage;
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate first means an unsubscribe on another thread between the null
            // check and the call cannot leave a null to invoke.
            var handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>Names the instrument an event is about.</summary>
        public class InstrumentEventArgs : EventArgs
        {
            public InstrumentEventArgs([NotNull] TaltaTecInstrument instrument)
            {
                // Rejecting null here lets ToString call Instrument.ToString without a null check.
                if (instrument == null)
                {
                    throw new ArgumentNullException("instrument");
                }

                this.Instrument = instrument;
            }

            public TaltaTecInstrument Instrument { get; private set; }

            public override string ToString()
            {
                return this.Instrument.ToString();
            }
        }
    }

    /// <summary>An instrument that measures on demand rather than recording (e.g. the Ohmstik).</summary>
    public abstract class MeterInstrument : TaltaTecInstrument
    {
        protected MeterInstrument(TaltaTecTransport transport, TaltaTecProductType productType)
            : base(transport, productType)
        {
        }
    }
}
