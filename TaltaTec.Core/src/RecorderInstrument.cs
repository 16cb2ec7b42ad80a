/*
 * Defines the recorder base, which holds a configuration and relays download progress through two
 * events, along with the data types a download uses. RecorderConfiguration and RecorderReading are
 * serializable, leave their listeners out, and raise PropertyChanged only when a value really
 * changes. CopyFrom moves values between configurations by reflection, and Clone deep-copies one
 * by a BinaryFormatter round trip. RecorderReadings carries the readings of one download plus
 * header values taken from the configuration at the start. CopyInstrumentReadingsHeaderInfo merges
 * those header values from one set into another without letting unknown values overwrite known
 * ones.
 */
namespace TaltaTec
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Reflection;
    using System.Runtime.Serialization.Formatters.Binary;

    using JetBrains.Annotations;

    using LINQtoCSV;

    using TaltaTec.Protocol.SLAP;

    /// <summary>
    /// An instrument that logs readings and hands them over in a download.
    /// </summary>
    public abstract partial class RecorderInstrument : TaltaTecInstrument
    {
        /// <summary>
        /// Subclasses pass their product type to the base; the configuration is required here, so
        /// Configuration is set before any subclass constructor body runs.
        /// </summary>
        protected RecorderInstrument(TaltaTecTransport transport, [NotNull] RecorderConfiguration configuration, TaltaTecProductType productType)
            : base(transport, productType)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            this.Configuration = configuration;
        }

        /// <summary>Raised for each batch of readings added during a download.</summary>
        public event EventHandler ReadingsAdded;

        /// <summary>Raised when the download status changes.</summary>
        public event EventHandler StatusChanged;

        /// <summary>
        /// The protected setter lets a subclass swap in a newly read configuration;
        /// RecorderReadings copies the name, description and type from it when a download starts.
        /// </summary>
        public RecorderConfiguration Configuration { get; protected set; }

        /// <summary>Downloads the readings; the caller may already hold the transport lock.</summary>
        public abstract RecorderReadings DownloadReadings(bool lockAcquired);

        /// <summary>
        /// Copies what describes the readings (instrument, status, counts, times, header) from one
        /// set to another; the readings themselves are not copied, nor header values not yet known.
        /// </summary>
        public static void CopyInstrumentReadingsHeaderInfo([NotNull] RecorderReadings from, [NotNull] RecorderReadings to)
        {
            if (from == null)
            {
                throw new ArgumentNullException("from");
            }

            if (to == null)
            {
                throw new ArgumentNullException("to");
            }

            // Each nullable value follows one rule: a null in from means unknown and keeps the
            // value in to. For example, a null from.DownloadEndTime and a set to.DownloadEndTime
            // leaves the end time in to.
            to.Instrument = from.Instrument ?? to.Instrument;
            // Status has no unknown marker in this merge, so it is always taken from from, even
            // when it is RecorderStatusCode.Unknown.
            to.Status = from.Status;
            // Zero stands for an unknown count, so from 0 and to 500 gives 500, while from 120 and
            // to 500 gives 120.
            to.TotalReadings = from.TotalReadings > 0 ? from.TotalReadings : to.TotalReadings;
            to.DownloadStartTime = from.DownloadStartTime ?? to.DownloadStartTime;
            to.DownloadEndTime = from.DownloadEndTime ?? to.DownloadEndTime;
            to.ReadingsFileName = from.ReadingsFileName ?? to.ReadingsFileName;
            to.ReadingsFileSaveTime = from.ReadingsFileSaveTime ?? to.ReadingsFileSaveTime;
            to.ReadingsInstrumentName = from.ReadingsInstrumentName ?? to.ReadingsInstrumentName;
            to.ReadingsInstrumentDescription = from.ReadingsInstrumentDescription ?? to.ReadingsInstrumentDescription;
            to.ReadingsInstrumentSerial = from.ReadingsInstrumentSerial ?? to.ReadingsInstrumentSerial;
            to.ReadingsNominalPhaseToGroundVoltage = from.ReadingsNominalPhaseToGroundVoltage ?? to.ReadingsNominalPhaseToGroundVoltage;
            // InstrumentType.None plays the part of null for the type and keeps the type already
            // in to.
            if (from.ReadingsInstrumentType != InstrumentType.None)
            {
                to.ReadingsInstrumentType = from.ReadingsInstrumentType;
            }
        }

        /// <summary>
        /// The sender is passed through unchanged, so subclasses may name another object as the
        /// source. Copying the delegate to a local first means a listener removed between the test
        /// and the call cannot leave a null to invoke.
        /// </summary>
        protected void CallReadingsAdded(object sender, ReadingEventArgs e)
        {
            var handler = this.ReadingsAdded;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// Same pattern as CallReadingsAdded, for StatusChanged.
        /// </summary>
        protected void CallStatusChanged(object sender, ReadingEventArgs e)
        {
            var handler = this.StatusChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// What a recorder is set up with. The program keeps the known radios' configurations
        /// BinaryFormatter-serialised in its settings.
        /// </summary>
        [Serializable]
        public class RecorderConfiguration : INotifyPropertyChanged
        {
            /// <summary>
            /// BinaryFormatter stores these fields rather than the properties, so they and their
            /// names make up the stored form that RadioInstrument's Remember writes and Clone
            /// copies.
            /// </summary>
            private InstrumentType instrumentType;
            private string instrumentName;
            private string instrumentDescription;
            private DateTime? configurationTimeStamp;

            /// <summary>
            /// The field is set directly, so no PropertyChanged is raised during construction.
            /// </summary>
            public RecorderConfiguration(InstrumentType instrumentType)
            {
                this.instrumentType = instrumentType;
            }

            /// <summary>
            /// Keeps the listeners' delegate out of serialization, so stored and cloned
            /// configurations carry no subscribers, and a listener that is not serializable cannot
            /// make Serialize fail.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public InstrumentType InstrumentType
            {
                get { return this.instrumentType; }
                set
                {
                    // The event fires only on a real change, so CopyFrom, or any write of an equal
                    // value, raises nothing for that property.
                    if (value != this.instrumentType)
                    {
                        this.instrumentType = value;
                        this.OnPropertyChanged("InstrumentType");
                    }
                }
            }

            public string InstrumentName
            {
                get { return this.instrumentName; }
                set
                {
                    if (value != this.instrumentName)
                    {
                        this.instrumentName = value;
                        this.OnPropertyChanged("InstrumentName");
                    }
                }
            }

            public string InstrumentDescription
            {
                get { return this.instrumentDescription; }
                set
                {
                    if (value != this.instrumentDescription)
                    {
                        this.instrumentDescription = value;
                        this.OnPropertyChanged("InstrumentDescription");
                    }
                }
            }

            /// <summary>Gets or sets the instrument's clock when the configuration was read.</summary>
            public DateTime? ConfigurationTimeStamp
            {
                get { return this.configurationTimeStamp; }
                set
                {
                    // In this nullable comparison, null against a value counts as a change, but
                    // two nulls do not.
                    if (value != this.configurationTimeStamp)
                    {
                        this.configurationTimeStamp = value;
                        this.OnPropertyChanged("ConfigurationTimeStamp");
                    }
                }
            }

            /// <summary>
            /// Takes over every settable public value of <paramref name="source"/> (of the same
            /// type), raising the change events, so bindings to this object see the new values.
            /// </summary>
            public void CopyFrom([NotNull] RecorderConfiguration source)
            {
                if (source == null)
                {
                    throw new ArgumentNullException("source");
                }

                // Only the exact same runtime type is accepted, so every property read on this
                // also exists on source; copying a VarcorderConfiguration into an
                // AmcorderConfiguration throws.
                if (source.GetType() != this.GetType())
                {
                    throw new TaltaTecIncorrectTypeException("source", this.GetType().Name);
                }

                // Properties of the runtime type are listed, so subclass settings are copied along
                // with the four declared here.
                foreach (var property in this.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    // GetSetMethod() without arguments finds only a public setter, so properties
                    // with a private setter or none, and indexers, are skipped. Each copy goes
                    // through the setter and so raises PropertyChanged only for values that
                    // differ.
                    if (property.CanRead && property.GetSetMethod() != null && property.GetIndexParameters().Length == 0)
                    {
                        property.SetValue(this, property.GetValue(source, null), null);
                    }
                }
            }

            /// <summary>
            /// Protected so that subclass properties can raise the same event under their own
            /// names.
            /// </summary>
            protected void OnPropertyChanged(string propertyName)
            {
                var handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>One logged reading.</summary>
        [Serializable]
        public class RecorderReading : INotifyPropertyChanged
        {
            private DateTime timestamp;

            /// <summary>
            /// Leaves the timestamp at DateTime's default, for subclasses that set it later through
            /// Timestamp.
            /// </summary>
            protected RecorderReading()
            {
            }

            protected RecorderReading(DateTime timestamp)
            {
                this.timestamp = timestamp;
            }

            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// LINQtoCSV writes Timestamp as the first column; AmpereRecorderReading adds Amps as
            /// the second.
            /// </summary>
            [CsvColumn(Name = "Timestamp", FieldIndex = 1)]
            public DateTime Timestamp
            {
                get { return this.timestamp; }
                set
                {
                    if (value != this.timestamp)
                    {
                        this.timestamp = value;
                        this.OnPropertyChanged("Timestamp");
                    }
                }
            }

            public override string ToString()
            {
                // Year-month-day with a 24-hour clock, to the second; subclasses append their own
                // values after it.
                return string.Format("{0:yyyy-MM-dd HH:mm:ss}", this.Timestamp);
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

        /// <summary>A reading of a current, in amps.</summary>
        [Serializable]
        public class AmpereRecorderReading : RecorderReading
        {
            private double reading;

            public AmpereRecorderReading(DateTime timestamp, double reading)
                : base(timestamp)
            {
                this.reading = reading;
            }

            [CsvColumn(Name = "Amps", FieldIndex = 2)]
            public double Reading
            {
                get { return this.reading; }
                set
                {
                    // Equals is used rather than !=, so writing NaN over NaN counts as no change,
                    // whereas NaN != NaN would raise the event every time.
                    if (!value.Equals(this.reading))
                    {
                        this.reading = value;
                        this.OnPropertyChanged("Reading");
                    }
                }
            }

            public override string ToString()
            {
                // Gives the base timestamp text followed by, for example, ", amps=12.5"; the
                // number is formatted in the current culture.
                return string.Format("{0}, amps={1}", base.ToString(), this.Reading);
            }
        }

        /// <summary>The readings of one download (or one opened file) with what describes them.</summary>
        public class RecorderReadings
        {
            public RecorderReadings()
            {
                // Data starts empty and Status starts as Unknown; the other header values stay
                // null, zero or default until they are set.
                this.Data = new BindingList<object>();
                this.Status = RecorderStatusCode.Unknown;
            }

            /// <summary>Starts the readings of a download from <paramref name="instrument"/>.</summary>
            public RecorderReadings([NotNull] RecorderInstrument instrument)
                : this()
            {
                if (instrument == null)
                {
                    throw new ArgumentNullException("instrument");
                }

                // The header is taken from the configuration as it is when the download starts;
                // serial and nominal voltage stay null here.
                this.Instrument = instrument;
                if (instrument.Configuration != null)
                {
                    this.ReadingsInstrumentName = instrument.Configuration.InstrumentName;
                    this.ReadingsInstrumentDescription = instrument.Configuration.InstrumentDescription;
                    this.ReadingsInstrumentType = instrument.Configuration.InstrumentType;
                }
            }

            /// <summary>
            /// BindingList raises list-change notifications, so views bound to Data follow the
            /// readings as they are added; items are held as object.
            /// </summary>
            public BindingList<object> Data { get; set; }

            public RecorderInstrument Instrument { get; set; }

            public RecorderStatusCode Status { get; set; }

            /// <summary>Gets or sets how many readings the instrument holds (0 = unknown).</summary>
            public uint TotalReadings { get; set; }

            public DateTime? DownloadStartTime { get; set; }

            public DateTime? DownloadEndTime { get; set; }

            public string ReadingsFileName { get; set; }

            public DateTime? ReadingsFileSaveTime { get; set; }

            public InstrumentType ReadingsInstrumentType { get; set; }

            public string ReadingsInstrumentName { get; set; }

            public string ReadingsInstrumentDescription { get; set; }

            public string ReadingsInstrumentSerial { get; set; }

            public double? ReadingsNominalPhaseToGroundVoltage { get; set; }
        }

        /// <summary>Progress of a download: status, readings so far, total and first new index.</summary>
        public class ReadingEventArgs : EventArgs
        {
            public ReadingEventArgs(RecorderInstrument instrument, RecorderStatusCode status, [CanBeNull] RecorderReadings readings, uint totalReadings, uint readingIndex)
            {
                this.Instrument = instrument;
                this.Status = status;
                this.Readings = readings;
                this.TotalReadings = totalReadings;
                this.ReadingIndex = readingIndex;
            }

            public RecorderInstrument Instrument { get; private set; }

            public RecorderStatusCode Status { get; private set; }

            public RecorderReadings Readings { get; private set; }

            public uint TotalReadings { get; private set; }

            public uint ReadingIndex { get; private set; }
        }
    }

    /// <summary>The copy of a recorder configuration that the configuration form edits.</summary>
    public static class RecorderConfigurationExtensions
    {
        /// <summary>Returns a deep copy of <paramref name="configuration"/>, without its listeners.</summary>
        public static T Clone<T>([NotNull] this T configuration) where T : RecorderInstrument.RecorderConfiguration
        {
            if (configuration == null)
            {
                throw new ArgumentNullException("configuration");
            }

            // A serialize and deserialize round trip through memory copies every serializable
            // field, nested objects included. The NonSerialized event leaves listeners behind, so
            // edits to the copy leave the original and its bindings untouched.
            using (var stream = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                formatter.Serialize(stream, configuration);
                // Serialize leaves the stream at its end; without rewinding, Deserialize would
                // find nothing to read and throw.
                stream.Position = 0;
                // The copy has the runtime type of configuration, which is T or derived from it,
                // so the cast holds.
                return (T)formatter.Deserialize(stream);
            }
        }
    }
}
