namespace TaltaTec
{
    using System;
    using System.Collections.Specialized;
    using System.Drawing;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization;
    using System.Runtime.Serialization.Formatters.Binary;

    using JetBrains.Annotations;

    using TaltaTec.Properties;

    /// <summary>
    /// A radio found behind a recorder radio stick, and the recorder behind it once known. The configurations of
    /// the recorders found are remembered by radio, so a known radio shows its recorder before it is asked again.
    /// </summary>
    public partial class RadioInstrument : InstrumentUiElement
    {
        private static StringDictionary knownRadioInstruments = new StringDictionary();

        public RadioInstrument([CanBeNull] RecorderInstrument instrument, [NotNull] RecorderXStickSerialPortDevice transport, [NotNull] XBeeRadio radio)
            : base(instrument ?? RememberedInstrument(transport, radio), transport)
        {
            if (radio == null)
            {
                throw new ArgumentNullException("radio");
            }

            this.Radio = radio;
        }

        /// <summary>Gets or sets the remembered radios: radio key to Base64 of the BinaryFormatter-stored configuration.</summary>
        [NotNull]
        public static StringDictionary KnownRadioInstruments
        {
            get { return knownRadioInstruments; }
            set { knownRadioInstruments = value ?? new StringDictionary(); }
        }

        public XBeeRadio Radio { get; private set; }

        public new RecorderXStickSerialPortDevice Transport
        {
            get { return (RecorderXStickSerialPortDevice)base.Transport; }
        }

        public override string Name
        {
            get
            {
                return this.Instrument != null
                           ? base.Name
                           : string.Format(Resources.UnknownRadioInstrumentFormatString, this.Transport.PortName, this.Radio.FullAddress);
            }
        }

        public override Image Image
        {
            get { return this.Instrument != null ? base.Image : Resources.TaltaTecTransportTypeXstickImage; }
        }

        /// <summary>Aims the stick at the radio and downloads the recorder's configuration (SLAP or DNP by the stick), then remembers it.</summary>
        protected override RecorderInstrument DownloadInstrument()
        {
            RecorderInstrument instrument = null;
            if (this.Transport.SetDestinationRadio(this.Radio))
            {
                if (this.Transport is DnpRecorderXStickSerialPortDevice)
                {
                    DownloadTmsInstrument(this.Transport, ref instrument);
                }
                else
                {
                    instrument = RecorderInstrument.DiscoverInstrument(this.Transport);
                }
            }

            if (instrument != null)
            {
                Remember(this.Radio, instrument.Configuration);
            }

            return instrument;
        }

        /// <summary>Remembers the configuration the recorder has now (it may have been changed since it was found).</summary>
        public void SynchRadioInstrumentDatabase()
        {
            if (this.Instrument != null && this.Instrument.Configuration != null)
            {
                Remember(this.Radio, this.Instrument.Configuration);
            }
        }

        private static void Remember(XBeeRadio radio, RecorderInstrument.RecorderConfiguration configuration)
        {
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, configuration);
                KnownRadioInstruments[radio.ToString()] = Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>The instrument for a recorder of the configuration's kind; null for none.</summary>
        [CanBeNull]
        private static RecorderInstrument FromConfiguration(RecorderXStickSerialPortDevice transport, [CanBeNull] RecorderInstrument.RecorderConfiguration configuration)
        {
            if (configuration is VarcorderInstrument.VarcorderConfiguration)
            {
                return new VarcorderInstrument(transport, (VarcorderInstrument.VarcorderConfiguration)configuration);
            }

            if (configuration is AmcorderInstrument.AmcorderConfiguration)
            {
                return new AmcorderInstrument(transport, (AmcorderInstrument.AmcorderConfiguration)configuration);
            }

            RecorderInstrument instrument = null;
            TmsInstrumentFrom(transport, configuration, ref instrument);
            return instrument;
        }

        /// <summary>The TMS recorder behind a TMS radio stick (RadioInstrument.Tms.cs).</summary>
        static partial void DownloadTmsInstrument(RecorderXStickSerialPortDevice transport, ref RecorderInstrument instrument);

        static partial void TmsInstrumentFrom(RecorderXStickSerialPortDevice transport, RecorderInstrument.RecorderConfiguration configuration, ref RecorderInstrument instrument);

        [CanBeNull]
        private static RecorderInstrument RememberedInstrument(RecorderXStickSerialPortDevice transport, XBeeRadio radio)
        {
            string stored = radio != null ? KnownRadioInstruments[radio.ToString()] : null;
            if (string.IsNullOrEmpty(stored))
            {
                return null;
            }

            try
            {
                using (var stream = new MemoryStream(Convert.FromBase64String(stored)))
                {
                    var configuration = new BinaryFormatter { Binder = new ConfigurationBinder() }.Deserialize(stream) as RecorderInstrument.RecorderConfiguration;
                    return FromConfiguration(transport, configuration);
                }
            }
            catch (Exception ex)
            {
                // A configuration that no longer reads is asked for again.
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.DBG, false);
                return null;
            }
        }

        /// <summary>Lets a stored configuration bring only the types of the configurations and of the protocol values they hold.</summary>
        internal sealed class ConfigurationBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                Assembly configAssembly = Array.Find(new[] { typeof(RecorderInstrument.RecorderConfiguration).Assembly, typeof(Protocol.SLAP.InstrumentType).Assembly },
                                                     assembly => assembly.GetName().Name == new AssemblyName(assemblyName).Name);
                Type type = configAssembly?.GetType(typeName);
                if (type == null)
                {
                    throw new SerializationException($"Unexpected type in radio configuration: {typeName}");
                }
                return type;
            }
        }
    }
}
