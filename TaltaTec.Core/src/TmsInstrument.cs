/*
 * Talks to a TMS recorder over a serial DNP session and turns its files into objects. It uploads a
 * configuration, downloads the calibration and configuration files, and downloads the data file as
 * a stream of fixed 20-byte readings. Each blocking call in TmsInstrument opens a DnpContext
 * subclass, starts a file copy with the DNP library, and polls the context's DnpDataFile until it
 * is Done or Transport.CancelOperation is set; meanwhile the library's request callbacks read the
 * local copies and end the transfer with TransferComplete. Calibration is fetched before
 * configuration because TmsConfiguration and every TmsReading scale raw counts with its slopes and
 * intercepts. Instance methods share the transport through its lock, taking it unless the caller
 * already holds it. TmsSystemInformation and TmsTimeInformation decode the flag byte and the five
 * BCD time bytes that configuration files and readings both contain.
 */
namespace TaltaTec
{
    using System;
    using System.ComponentModel;
    using System.Threading;

    using JetBrains.Annotations;

    using TaltaTec.Protocol.SLAP;

    /// <summary>
    /// Drives a TMS recorder through blocking calls. Each call opens a DNP context on the serial
    /// transport, starts one file transfer, and polls until the context's file reports Done.
    /// Callbacks from the DNP library fill in the results in between, and the nested types below
    /// hold and parse what is transferred.
    /// </summary>
    public class TmsInstrument : RecorderInstrument
    {
        /// <summary>
        /// The base constructor runs before the type check, so a transport of another type has
        /// already reached the base when TaltaTecIncorrectTypeException is thrown. The typed
        /// Transport property relies on this check to return a non-null SerialPortDevice.
        /// </summary>
        public TmsInstrument(TaltaTecTransport transport, TmsConfiguration tmsConfiguration)
            : base(transport, tmsConfiguration, TaltaTecInstrument.TaltaTecProductType.TmsRecorder)
        {
            if (!(transport is SerialPortDevice))
            {
                throw new TaltaTecIncorrectTypeException("transport", "SerialPortDevice");
            }
        }

        /// <summary>
        /// Typed view of the base configuration. It is null if the base holds a configuration of
        /// another type, because the as cast returns null rather than throwing.
        /// </summary>
        public new TmsConfiguration Configuration
        {
            get
            {
                return base.Configuration as TmsConfiguration;
            }
        }

        /// <summary>
        /// Typed view of the base transport; for instances built through the constructor above it
        /// is always a SerialPortDevice.
        /// </summary>
        public new SerialPortDevice Transport
        {
            get
            {
                return base.Transport as SerialPortDevice;
            }
        }

        /// <summary>
        /// Character limits for the device name and location text carried in the configuration
        /// file.
        /// </summary>
        public const int MaxDeviceNameLength = 32;
        public const int MaxLocationNameLength = 64;

        /// <summary>
        /// Writes the configuration to the recorder. Only when the DNP transfer ends with SUCCESS
        /// does it send a cold restart and wait for that request's last response before closing. It
        /// returns Success only for a SUCCESS final status; any other status is traced and gives
        /// Error. The calling thread is blocked throughout, polling in 5 ms sleeps.
        /// </summary>
        public static RecorderStatusCode UploadConfiguration(SerialPortDevice serialPortDevice, [NotNull] TmsConfiguration recorderConfiguration)
        {
            if (serialPortDevice == null)
            {
                throw new ArgumentNullException("serialPortDevice");
            }

            if (recorderConfiguration == null)
            {
                throw new ArgumentNullException("recorderConfiguration");
            }

            // The context needs Configuration set before UploadConfiguration runs, which throws
            // TaltaTecUnexpectedNullValueException otherwise.
            var context = new TmsConfigurationContext(serialPortDevice) { Configuration = recorderConfiguration };

            context.Open();

            TaltaTecTrace.TraceDebug("Uploading TMS config file...");

            // Starts an asynchronous copy. In this file the upload is completed only by
            // TransferComplete, called from HandleUploadConfigFileEvent on the last response.
            context.UploadConfiguration();

            // Waits in 5 ms sleeps until the upload's last response has been handled.
            while (!context.DnpDataFile.Done)
            {
                Thread.Sleep(5);
            }

            if (context.DnpDataFile.FinalStatus == DALLEVIK.SCL.DNP.DNPChannel.RESPONSE_STATUS.SUCCESS)
            {
                TaltaTecTrace.TraceDebug("Sending COLD REBOOT to TMS...");

                Thread.Sleep(5);

                // Send cold restart to activate the new file
                bool coldRestartDone = false;
                // A new request object replaces the one used for the upload, so the upload handler
                // is not attached to the request that receives the restart responses.
                context.MDnpRequest = new DALLEVIK.SCL.DNP.Master.MDNPRequest(context.DnpMasterSession);
                // The flag is set from the library callback, and the loop below waits on it.
                // Intermediate responses, whose Last is false, leave it unchanged.
                context.MDnpRequest.RequestEvent += (request, response) =>
                {
                    if (response.Last)
                    {
                        coldRestartDone = true;
                    }
                };
                context.MDnpRequest.ColdRestart();

                while (!coldRestartDone)
                {
                    Thread.Sleep(5);
                }

                Thread.Sleep(5);
            }
            else
            {
                TaltaTecTrace.TraceError(string.Format("UploadConfiguration failed with DNP error = {0}", context.DnpDataFile.FinalStatus));
            }

            // Reached on both the success and the failure path, after any restart has finished.
            context.Close();

            TaltaTecTrace.TraceDebug("UploadConfiguration done");

            // Based only on the file transfer's final status; the restart's own response status
            // does not affect the result.
            return context.DnpDataFile.FinalStatus != DALLEVIK.SCL.DNP.DNPChannel.RESPONSE_STATUS.SUCCESS ? RecorderStatusCode.Error : RecorderStatusCode.Success;
        }

        /// <summary>
        /// Blocking call to download the remote recorder configuration via DNP TransferFile command
        /// </summary>
        /// <param name="serialPortDevice"></param>
        /// <returns>the downloaded configuration, or null if the download did not complete</returns>
        [CanBeNull]
        internal static RecorderConfiguration DownloadConfiguration([NotNull] SerialPortDevice serialPortDevice)
        {
            if (serialPortDevice == null)
            {
                throw new ArgumentNullException("serialPortDevice");
            }

            // Clears any earlier cancel request so the wait below starts fresh. A cancel set after
            // this point ends the wait early, and the method then returns null unless Done was
            // already true.
            serialPortDevice.CancelOperation = false;

            // Created without a Configuration. context.DownloadConfiguration fetches the
            // calibration file first, then starts the configuration file from that transfer's
            // callback.
            var context = new TmsConfigurationContext(serialPortDevice);
            context.Open();
            try
            {
                context.DownloadConfiguration();

                // Done can also become true after a failed step. Configuration then stays null,
                // because DownloadConfiguration cleared it and only a successfully parsed conf
                // file sets it.
                while (!serialPortDevice.CancelOperation && !context.DnpDataFile.Done)
                {
                    Thread.Sleep(5);
                }

                // Returns null after a cancel before completion and after any failed or unparsable
                // transfer. A complete result carries the calibration that was read first.
                return context.DnpDataFile.Done ? context.Configuration : null;
            }
            finally
            {
                // Closing runs even when DownloadConfiguration throws, for example when
                // FileCopyFromRemote cannot start the mcal copy.
                context.Close();
            }
        }

        /// <summary>
        /// Downloads the configuration again and keeps it; the one held stays if the download
        /// fails. Returns whether a new one was read.
        /// </summary>
        /// <param name="lockAcquired">The caller already holds the transport lock.</param>
        public bool RefreshConfiguration(bool lockAcquired)
        {
            // If the caller does not hold the lock, it is taken here with a 10000 timeout and
            // released in the finally block. If the lock cannot be taken, nothing is downloaded
            // and false is returned.
            if (!lockAcquired && !Transport.AcquireLockWithTimeout(10000))
            {
                return false;
            }

            try
            {
                // The as cast turns any result that is not a TmsConfiguration into null, which is
                // handled like a failed download.
                var configuration = DownloadConfiguration(Transport) as TmsConfiguration;
                if (configuration == null)
                {
                    TaltaTecTrace.TraceWarning("RefreshConfiguration: download failed, keeping the old configuration");
                    return false;
                }

                // The new configuration replaces the held one only after a successful download and
                // parse; PropertyChanged then announces it.
                base.Configuration = configuration;
                OnPropertyChanged("Configuration");
                return true;
            }
            finally
            {
                if (!lockAcquired)
                {
                    Transport.ReleaseLock();
                }
            }
        }

        /// <summary>
        /// Downloads the recorder's data file and returns the readings gathered, whatever the
        /// outcome. Without the lock, the result has no data and a null end time. An exception is
        /// logged and swallowed, so the caller still gets the partial list. StatusChanged reports
        /// Idle, then Downloading, then the mapped final status, and ReadingsAdded fires after
        /// every reading.
        /// </summary>
        public override RecorderReadings DownloadReadings(bool lockAcquired)
        {
            TaltaTecTrace.TraceInformation("DownloadReadings");

            // The start time is taken before the lock wait, so it includes any time spent waiting
            // for the lock.
            var readings = new RecorderReadings(this)
                               {
                                   TotalReadings = 0,
                                   DownloadStartTime = DateTime.Now,
                                   DownloadEndTime = null
                               };

            if (lockAcquired || Transport.AcquireLockWithTimeout(10000))
            {
                // Resets any earlier cancel request. DownloadConfiguration below resets it again
                // before its own wait.
                Transport.CancelOperation = false;

                try
                {
                    // Wake-up call to get configuration from the TMS, even if we don't need it
                    var registeredConfig = DownloadConfiguration(Transport);
                    // The downloaded configuration is only logged. The data context below uses the
                    // Configuration the instrument already holds, and that configuration's
                    // calibration scales every reading.
                    TaltaTecTrace.TraceWarning("DownloadReadings: Wake-up call to download configuration {0}", registeredConfig == null ? "failed" : "succeeded");

                    CallStatusChanged(this, new ReadingEventArgs(this, RecorderStatusCode.Idle, readings, 0, 0));

                    // If the instrument holds no TmsConfiguration, this constructor throws
                    // ArgumentNullException, which the catch below logs.
                    var context = new TmsDataContext(Configuration, Transport);

                    // Runs once per complete 20-byte record. TmsDataFile.AddByte raises it while
                    // HandleDataFileEvent feeds in new bytes from the local file.
                    context.DnpDataFile.NewReading += (o, args) =>
                    {
                        var dnpDataFile = o as DnpFile;
                        if (dnpDataFile == null)
                        {
                            throw new TaltaTecIncorrectTypeException("o", "DnpFile");
                        }

                        var tmsNewReadingEventArgs = args as TmsNewReadingEventArgs;
                        if (tmsNewReadingEventArgs == null)
                        {
                            throw new TaltaTecIncorrectTypeException("args", "TmsNewReadingEventArgs");
                        }

                        // A cancel seen here stops the context and drops this reading, so
                        // readings.Data ends at the last reading before the cancel.
                        if (Transport.CancelOperation)
                        {
                            TaltaTecTrace.TraceInformation("Transport.CancelOperation is true");
                            context.Cancel();
                            return;
                        }

                        readings.Data.Add(tmsNewReadingEventArgs.Reading);

                        // The reported index range always starts at 0 and ends at the newest
                        // reading; for example, 0 to 4 after the fifth reading.
                        CallReadingsAdded(
                            this,
                            new ReadingEventArgs(
                                this,
                                RecorderStatusCode.Downloading,
                                readings,
                                0,
                                (uint)(readings.Data.Count - 1)));
                    };

                    // The handler is attached before Open and DownloadReadings, so no record
                    // parsed in the first callback is missed.
                    context.Open();

                    context.DownloadReadings();

                    CallStatusChanged(this, new ReadingEventArgs(this, RecorderStatusCode.Downloading, readings, 0, 0));

                    // Polls in 1 ms sleeps until a cancel request arrives or until
                    // HandleDataFileEvent has completed the transfer on the last response.
                    while (!Transport.CancelOperation && !context.DnpDataFile.Done)
                    {
                        Thread.Sleep(1);
                    }

                    context.Close();

                    // The status comes from FinalStatus after Close; for example, CANCELED becomes
                    // Cancelled and TIMEOUT becomes Error.
                    readings.Status = DnpStatusToRecorderStatus(context.DnpDataFile.FinalStatus);
                    readings.DownloadEndTime = DateTime.Now;

                    CallStatusChanged(this, new ReadingEventArgs(this, readings.Status, readings, 0, 0));
                }
                catch (Exception e)
                {
                    // Errors are logged, not rethrown. readings keeps whatever was added, plus
                    // whatever status and end time were set before the exception.
                    TaltaTecTrace.LogException(e, TaltaTecTrace.TraceMessageLevel.ERR, true);
                }
                finally
                {
                    // Released only when the lock was taken in this method, matching the condition
                    // above.
                    if (!lockAcquired)
                    {
                        Transport.ReleaseLock();
                    }
                }
            }

            return readings;
        }

        /// <summary>
        /// Any status without its own case maps to NoData, so TIMEOUT is the only status reported
        /// as Error.
        /// </summary>
        private RecorderStatusCode DnpStatusToRecorderStatus(DALLEVIK.SCL.DNP.DNPChannel.RESPONSE_STATUS dnpStatus)
        {
            switch (dnpStatus)
            {
                case DALLEVIK.SCL.DNP.DNPChannel.RESPONSE_STATUS.SUCCESS:
                    return RecorderStatusCode.Success;
                case DALLEVIK.SCL.DNP.DNPChannel.RESPONSE_STATUS.TIMEOUT:
                    return RecorderStatusCode.Error;
                case DALLEVIK.SCL.DNP.DNPChannel.RESPONSE_STATUS.CANCELED:
                    return RecorderStatusCode.Cancelled;
                case DALLEVIK.SCL.DNP.DNPChannel.RESPONSE_STATUS.INTERMEDIATE:
                    return RecorderStatusCode.Downloading;
                default:
                    return RecorderStatusCode.NoData;
            }
        }

        /// <summary>
        /// Holds per-recorder scale factors: slope and intercept pairs for voltage, two current
        /// channels and two energy channels. It also holds the fields of the 16-character product
        /// string. TmsReading and TmsConfiguration turn raw counts into values as raw * slope +
        /// intercept. An instance is built either empty or from the downloaded calibration file
        /// bytes.
        /// </summary>
        [Serializable]
        public class TmsCalibrationInformation : INotifyPropertyChanged
        {
            /// <summary>
            /// Number of bytes of the product string at the end of the calibration file;
            /// ProcessProductInfoString splits exactly this many characters.
            /// </summary>
            private const int ProductInfoStringLength = 16;
            /// <summary>
            /// 1 length byte + 10 four-byte floats + 16 product string bytes = 57.
            /// </summary>
            private const int MinimumCalibrationFileLength = 57;

            private float currentAIntercept;
            private float currentASlope;
            private float currentBIntercept;
            private float currentBSlope;
            private float energyAIntercept;
            private float energyASlope;
            private float energyBIntercept;
            private float energyBSlope;
            private string hardwareVersion;
            private string julianDate;
            private string productCode;
            private string productInfoString;
            private string serialNumber;
            private string softwareVersion;
            private float voltageIntercept;
            private float voltageSlope;

            /// <summary>
            /// Empty calibration: all slopes and intercepts are 0 and all strings are null, so
            /// every raw value scales to 0.
            /// </summary>
            public TmsCalibrationInformation()
            {
            }

            /// <summary>
            /// Parses the calibration file through FromBytes, so a short or inconsistent file makes
            /// the constructor throw.
            /// </summary>
            public TmsCalibrationInformation([NotNull] byte[] data)
            {
                if (data == null)
                {
                    throw new ArgumentNullException("data");
                }

                FromBytes(data);
            }

            public float VoltageIntercept
            {
                get
                {
                    return voltageIntercept;
                }
                set
                {
                    // float.Equals counts NaN as equal to NaN, so assigning NaN twice raises
                    // PropertyChanged only once. Every setter in this class follows the same
                    // change-only rule.
                    if (value.Equals(voltageIntercept))
                    {
                        return;
                    }
                    voltageIntercept = value;
                    OnPropertyChanged("VoltageIntercept");
                }
            }

            public float CurrentAIntercept
            {
                get
                {
                    return currentAIntercept;
                }
                set
                {
                    if (value.Equals(currentAIntercept))
                    {
                        return;
                    }
                    currentAIntercept = value;
                    OnPropertyChanged("CurrentAIntercept");
                }
            }

            public float CurrentBIntercept
            {
                get
                {
                    return currentBIntercept;
                }
                set
                {
                    if (value.Equals(currentBIntercept))
                    {
                        return;
                    }
                    currentBIntercept = value;
                    OnPropertyChanged("CurrentBIntercept");
                }
            }

            public float EnergyAIntercept
            {
                get
                {
                    return energyAIntercept;
                }
                set
                {
                    if (value.Equals(energyAIntercept))
                    {
                        return;
                    }
                    energyAIntercept = value;
                    OnPropertyChanged("EnergyAIntercept");
                }
            }

            public float EnergyBIntercept
            {
                get
                {
                    return energyBIntercept;
                }
                set
                {
                    if (value.Equals(energyBIntercept))
                    {
                        return;
                    }
                    energyBIntercept = value;
                    OnPropertyChanged("EnergyBIntercept");
                }
            }

            public float VoltageSlope
            {
                get
                {
                    return voltageSlope;
                }
                set
                {
                    if (value.Equals(voltageSlope))
                    {
                        return;
                    }
                    voltageSlope = value;
                    OnPropertyChanged("VoltageSlope");
                }
            }

            public float CurrentASlope
            {
                get
                {
                    return currentASlope;
                }
                set
                {
                    if (value.Equals(currentASlope))
                    {
                        return;
                    }
                    currentASlope = value;
                    OnPropertyChanged("CurrentASlope");
                }
            }

            public float CurrentBSlope
            {
                get
                {
                    return currentBSlope;
                }
                set
                {
                    if (value.Equals(currentBSlope))
                    {
                        return;
                    }
                    currentBSlope = value;
                    OnPropertyChanged("CurrentBSlope");
                }
            }

            public float EnergyASlope
            {
                get
                {
                    return energyASlope;
                }
                set
                {
                    if (value.Equals(energyASlope))
                    {
                        return;
                    }
                    energyASlope = value;
                    OnPropertyChanged("EnergyASlope");
                }
            }

            public float EnergyBSlope
            {
                get
                {
                    return energyBSlope;
                }
                set
                {
                    if (value.Equals(energyBSlope))
                    {
                        return;
                    }
                    energyBSlope = value;
                    OnPropertyChanged("EnergyBSlope");
                }
            }

            public string ProductInfoString
            {
                get
                {
                    return productInfoString;
                }
                set
                {
                    // String == compares by value, so assigning equal text raises no
                    // PropertyChanged.
                    if (value == productInfoString)
                    {
                        return;
                    }
                    productInfoString = value;
                    OnPropertyChanged("ProductInfoString");
                }
            }

            public string ProductCode
            {
                get
                {
                    return productCode;
                }
                set
                {
                    if (value == productCode)
                    {
                        return;
                    }
                    productCode = value;
                    OnPropertyChanged("ProductCode");
                }
            }

            public string HardwareVersion
            {
                get
                {
                    return hardwareVersion;
                }
                set
                {
                    if (value == hardwareVersion)
                    {
                        return;
                    }
                    hardwareVersion = value;
                    OnPropertyChanged("HardwareVersion");
                }
            }

            public string SoftwareVersion
            {
                get
                {
                    return softwareVersion;
                }
                set
                {
                    if (value == softwareVersion)
                    {
                        return;
                    }
                    softwareVersion = value;
                    OnPropertyChanged("SoftwareVersion");
                }
            }

            public string JulianDate
            {
                get
                {
                    return julianDate;
                }
                set
                {
                    if (value == julianDate)
                    {
                        return;
                    }
                    julianDate = value;
                    OnPropertyChanged("JulianDate");
                }
            }

            /// <summary>Gets the model number: the product code of the product string.</summary>
            public string ModelNumber
            {
                get
                {
                    return ProductCode;
                }
            }

            /// <summary>
            /// Gets the line frequency the recorder is built for, in Hz: 50 for a product code
            /// ending in "50", otherwise 60.
            /// </summary>
            public int Frequency
            {
                get
                {
                    // Ordinal comparison; a null ProductCode, as after the parameterless
                    // constructor, gives 60.
                    return ProductCode != null && ProductCode.EndsWith("50", StringComparison.Ordinal) ? 50 : 60;
                }
            }

            public string SerialNumber
            {
                get
                {
                    return serialNumber;
                }
                set
                {
                    if (value == serialNumber)
                    {
                        return;
                    }
                    serialNumber = value;
                    OnPropertyChanged("SerialNumber");
                }
            }

// ReSharper disable FunctionComplexityOverflow
            private void FromBytes([NotNull] byte[] bytes)
// ReSharper restore FunctionComplexityOverflow
            {
                // Inputs shorter than 57 bytes are rejected with ArgumentNullException, as null
                // is. Longer inputs pass, and bytes after the count given by the length byte are
                // ignored.
                if (bytes == null || bytes.Length < MinimumCalibrationFileLength)
                {
                    throw new ArgumentNullException("bytes");
                }

                var actualTotalByteCount = 0;

                // Calibration floats are big-endian, unlike the little-endian integers of the
                // configuration and data files.
                var converter = MiscUtil.Conversion.EndianBitConverter.Big;

                // The first byte counts the bytes after itself. The increment below adds the
                // length byte so the total can be compared with the running offset; for a 57-byte
                // file the byte must be 56.
                var expectedTotalByteCount = bytes[actualTotalByteCount++];

                const int FloatSizeInBytes = sizeof(float);

                expectedTotalByteCount++;

                // Ten floats in fixed order occupy bytes 1 to 40: five intercepts (voltage,
                // current A, current B, energy A, energy B), then five slopes in the same order.
                VoltageIntercept = converter.ToSingle(bytes, actualTotalByteCount);
                actualTotalByteCount += FloatSizeInBytes;

                CurrentAIntercept = converter.ToSingle(bytes, actualTotalByteCount);
                actualTotalByteCount += FloatSizeInBytes;

                CurrentBIntercept = converter.ToSingle(bytes, actualTotalByteCount);
                actualTotalByteCount += FloatSizeInBytes;

                EnergyAIntercept = converter.ToSingle(bytes, actualTotalByteCount);
                actualTotalByteCount += FloatSizeInBytes;

                EnergyBIntercept = converter.ToSingle(bytes, actualTotalByteCount);
                actualTotalByteCount += FloatSizeInBytes;

                VoltageSlope = converter.ToSingle(bytes, actualTotalByteCount);
                actualTotalByteCount += FloatSizeInBytes;

                CurrentASlope = converter.ToSingle(bytes, actualTotalByteCount);
                actualTotalByteCount += FloatSizeInBytes;

                CurrentBSlope = converter.ToSingle(bytes, actualTotalByteCount);
                actualTotalByteCount += FloatSizeInBytes;

                EnergyASlope = converter.ToSingle(bytes, actualTotalByteCount);
                actualTotalByteCount += FloatSizeInBytes;

                EnergyBSlope = converter.ToSingle(bytes, actualTotalByteCount);
                actualTotalByteCount += FloatSizeInBytes;

                // The product string starts at byte 41 and is decoded as UTF-8 from exactly 16
                // bytes.
                ProcessProductInfoString(System.Text.Encoding.UTF8.GetString(bytes, actualTotalByteCount, ProductInfoStringLength));
                actualTotalByteCount += ProductInfoStringLength;

                // Fails if the length byte disagrees with the fixed layout; for example, a length
                // byte of 60 gives 61 expected against 57 read.
                if (actualTotalByteCount != expectedTotalByteCount)
                {
                    throw new TaltaTecException("actualTotalByteCount != expectedTotalByteCount");
                }
            }

            private void ProcessProductInfoString([NotNull] string productInfo)
            {
                // An empty string is refused with ArgumentNullException, as null is.
                if (string.IsNullOrEmpty(productInfo))
                {
                    throw new ArgumentNullException("productInfo");
                }

                ProductInfoString = productInfo;

                var startIndex = 0;

                // Fixed-width fields: 7 characters of product code, 1 of hardware version, 1 of
                // software version, 5 of Julian date and 2 of serial number, 16 in total. If the
                // 16 bytes decoded to fewer than 16 characters, Substring throws
                // ArgumentOutOfRangeException.
                ProductCode = ProductInfoString.Substring(startIndex, 7);
                startIndex += 7;

                HardwareVersion = ProductInfoString.Substring(startIndex, 1);
                startIndex += 1;

                SoftwareVersion = ProductInfoString.Substring(startIndex, 1);
                startIndex += 1;

                JulianDate = ProductInfoString.Substring(startIndex, 5);
                startIndex += 5;

                SerialNumber = ProductInfoString.Substring(startIndex, 2);
                startIndex += 2;

                // Checks the field widths above against ProductInfoStringLength, so changing one
                // without the other fails here.
                if (startIndex != ProductInfoStringLength)
                {
                    throw new TaltaTecException("actualTotalByteCount != ProductInfoStringLength");
                }
            }

// ReSharper disable FunctionComplexityOverflow
            public override string ToString()
// ReSharper restore FunctionComplexityOverflow
            {
                // Multi-line dump with a header line and one "name = value" line per field, used
                // when a configuration is printed.
                var stringBuilder = new System.Text.StringBuilder();
                stringBuilder.AppendFormat("CALIBRATION:{0}", Environment.NewLine);

                stringBuilder.AppendFormat("{0} = {1}{2}", "VoltageIntercept", VoltageIntercept, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "CurrentAIntercept", CurrentAIntercept, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "CurrentBIntercept", CurrentBIntercept, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "EnergyAIntercept", EnergyAIntercept, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "EnergyBIntercept", EnergyBIntercept, Environment.NewLine);

                stringBuilder.AppendFormat("{0} = {1}{2}", "VoltageSlope", VoltageSlope, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "CurrentASlope", CurrentASlope, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "CurrentBSlope", CurrentBSlope, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "EnergyASlope", EnergyASlope, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "EnergyBSlope", EnergyBSlope, Environment.NewLine);

                stringBuilder.AppendFormat("{0} = {1}{2}", "ProductInfoString", ProductInfoString, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "ProductCode", ProductCode, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "HardwareVersion", HardwareVersion, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "SoftwareVersion", SoftwareVersion, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "JulianDate", JulianDate, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "SerialNumber", SerialNumber, Environment.NewLine);

                return stringBuilder.ToString();
            }

            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            protected void OnPropertyChanged([NotNull] string propertyName)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }

            private void OnPropertyChanged([NotNull] PropertyChangedEventArgs e)
            {
                // The handler is copied to a local, so an unsubscribe between the null check and
                // the call cannot leave a null delegate to invoke.
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            #endregion
        }

        /// <summary>
        /// Configuration file contents of a TMS recorder. These are the device name and location
        /// (InstrumentName and InstrumentDescription from the base class), the device time stamp,
        /// two raw kWh totals and the system information flags. The same class writes the upload
        /// form, which carries only the current PC time, the two names and a fixed trailing byte,
        /// so the upload and download layouts differ.
        /// </summary>
        [Serializable]
        public class TmsConfiguration : RecorderConfiguration
        {
            /// <summary>
            /// Recording interval in minutes; LogInterval turns it into seconds (5 * 60 = 300).
            /// </summary>
            public const byte TimeInterval = 5;
            /// <summary>
            /// Smallest downloaded file: length byte, two empty-name length bytes, 5 time bytes,
            /// two 8-byte totals and the flags byte, 1 + 1 + 1 + 5 + 8 + 8 + 1 = 25.
            /// </summary>
            private const int MinimumConfigurationFileLength = 25;
            private TmsSystemInformation systemInformation;
            private TmsCalibrationInformation tmsCalibration;
            private TmsTimeInformation tmsTimestamp;
            private ulong totalKwhChannelARaw;
            private ulong totalKwhChannelBRaw;
            /// <summary>
            /// Cache for TotalKwh; it is null until the first read or until the setter assigns it.
            /// </summary>
            private double? totalKwhCalculated;
            private DateTime? totalKwhTimestamp;

            /// <summary>
            /// The calibration is required because TotalKwh scales the raw totals with it. Without
            /// data, the instance holds only the calibration, and SystemInformation stays null.
            /// </summary>
            public TmsConfiguration([NotNull] TmsCalibrationInformation tmsCalibrationInformation, [CanBeNull] byte[] data = null)
                : base(InstrumentType.TmsRecorder)
            {
                if (tmsCalibrationInformation == null)
                {
                    throw new ArgumentNullException("tmsCalibrationInformation");
                }

                TmsCalibration = tmsCalibrationInformation;

                if (data != null)
                {
                    FromBytes(data);
                }
            }

            /// <summary>
            /// The parameterless form gives an empty calibration and system information, so all
            /// scale factors are 0 until replaced.
            /// </summary>
            public TmsConfiguration()
                : base(InstrumentType.TmsRecorder)
            {
                TmsCalibration = new TmsCalibrationInformation();
                SystemInformation = new TmsSystemInformation();
            }

            /// <summary>Gets the interval between two readings, in seconds.</summary>
            public int LogInterval
            {
                get
                {
                    return TimeInterval * 60;
                }
            }

            /// <summary>
            /// Gets or sets when the kWh totals started: the device time stored with its
            /// configuration (null while unknown).
            /// </summary>
            public DateTime? TotalKwhTimestamp
            {
                get
                {
                    return totalKwhTimestamp;
                }
                set
                {
                    if (value != totalKwhTimestamp)
                    {
                        totalKwhTimestamp = value;
                        OnPropertyChanged("TotalKwhTimestamp");
                    }
                }
            }

            public double TotalKwh
            {
                get
                {
                    // Computed on the first read and then returned from the cache. If both raw
                    // totals are zero, the result is 0 and no intercepts are applied. Otherwise
                    // each channel is raw * slope + intercept, computed in float because ulong
                    // times float is float in C#. For example, A = 1000 with slope 0.01 and
                    // intercept 0 gives 10, which is added to channel B's value.
                    if (!totalKwhCalculated.HasValue)
                    {
                        if (TotalKwhChannelARaw == 0 && TotalKwhChannelBRaw == 0)
                        {
                            totalKwhCalculated = 0;
                        }
                        else
                        {
                            var channelA = TotalKwhChannelARaw * TmsCalibration.EnergyASlope + TmsCalibration.EnergyAIntercept;
                            var channelB = TotalKwhChannelBRaw * TmsCalibration.EnergyBSlope + TmsCalibration.EnergyBIntercept;
                            totalKwhCalculated = channelA + channelB;
                        }
                    }

                    return totalKwhCalculated.Value;
                }
                set
                {
                    // Stores a value directly, bypassing the calculation, and raises no
                    // PropertyChanged.
                    totalKwhCalculated = value;
                }
            }

            public ulong TotalKwhChannelARaw
            {
                get
                {
                    return totalKwhChannelARaw;
                }
                set
                {
                    // Raises a change for the raw total and for TotalKwh, which is derived from
                    // it.
                    if (!value.Equals(totalKwhChannelARaw))
                    {
                        totalKwhChannelARaw = value;
                        OnPropertyChanged("TotalKwhChannelARaw");
                        OnPropertyChanged("TotalKwh");
                    }
                }
            }

            public ulong TotalKwhChannelBRaw
            {
                get
                {
                    return totalKwhChannelBRaw;
                }
                set
                {
                    if (!value.Equals(totalKwhChannelBRaw))
                    {
                        totalKwhChannelBRaw = value;
                        OnPropertyChanged("TotalKwhChannelBRaw");
                        OnPropertyChanged("TotalKwh");
                    }
                }
            }

            public TmsTimeInformation TmsTimestamp
            {
                get
                {
                    return tmsTimestamp;
                }
                set
                {
                    // None of the classes compared here overrides Equals, so object.Equals
                    // compares references. A new instance with the same contents still counts as a
                    // change.
                    if (!Equals(value, tmsTimestamp))
                    {
                        tmsTimestamp = value;
                        OnPropertyChanged("TmsTimestamp");
                    }
                }
            }

            public TmsSystemInformation SystemInformation
            {
                get
                {
                    return systemInformation;
                }
                set
                {
                    if (!Equals(value, systemInformation))
                    {
                        systemInformation = value;
                        OnPropertyChanged("SystemInformation");
                    }
                }
            }

            public TmsCalibrationInformation TmsCalibration
            {
                get
                {
                    return tmsCalibration;
                }
                set
                {
                    if (!Equals(value, tmsCalibration))
                    {
                        tmsCalibration = value;
                        OnPropertyChanged("TmsCalibration");
                    }
                }
            }

// ReSharper disable FunctionComplexityOverflow
            private void FromBytes([NotNull] byte[] bytes)
// ReSharper restore FunctionComplexityOverflow
            {
                // Rejects input shorter than 25 bytes; after that, the length byte decides how
                // many bytes are checked against the layout.
                if (bytes == null || bytes.Length < MinimumConfigurationFileLength)
                {
                    throw new ArgumentNullException("bytes");
                }

                var actualTotalByteCount = 0;

                // The first byte counts the bytes after it; adding one makes it comparable with
                // the running offset at the end.
                var expectedTotalByteCount = bytes[actualTotalByteCount++];

                expectedTotalByteCount++;

                // Each name is a length byte followed by that many UTF-8 bytes; for example, a
                // length of 3 followed by three bytes moves the offset by 4.
                var deviceNameLength = bytes[actualTotalByteCount++];
                InstrumentName = System.Text.Encoding.UTF8.GetString(bytes, actualTotalByteCount, deviceNameLength);

                actualTotalByteCount += deviceNameLength;

                var locationNameLength = bytes[actualTotalByteCount++];
                InstrumentDescription = System.Text.Encoding.UTF8.GetString(bytes, actualTotalByteCount, locationNameLength);
                actualTotalByteCount += locationNameLength;

                // An optional 0x05 byte before the time record is taken as its size marker and
                // skipped. When it is present, every later offset shifts by one and the length
                // byte must count it.
                if (bytes[actualTotalByteCount] == 0x05)
                {
                    ////Skip size marker
                    TaltaTecTrace.TraceDebug("TmsConfiguration.FromBytes: Skipping size marker for timestamp info");
                    actualTotalByteCount++;
                }

                // The 5-byte time record fills both ConfigurationTimeStamp and TotalKwhTimestamp,
                // so the totals are dated by the time stored in the file.
                TmsTimestamp = new TmsTimeInformation(bytes, actualTotalByteCount);
                ConfigurationTimeStamp = TmsTimestamp.Timestamp;
                TotalKwhTimestamp = TmsTimestamp.Timestamp;

                actualTotalByteCount += TmsTimeInformation.TmsTimeRecordSize;

                // The totals are little-endian 64-bit counts, channel A first, then channel B.
                var converter = MiscUtil.Conversion.EndianBitConverter.Little;

                TotalKwhChannelARaw = converter.ToUInt64(bytes, actualTotalByteCount);
                actualTotalByteCount += 8;

                TotalKwhChannelBRaw = converter.ToUInt64(bytes, actualTotalByteCount);
                actualTotalByteCount += 8;

                // Decoding the flags can throw TaltaTecException, which aborts the whole
                // configuration parse.
                SystemInformation = new TmsSystemInformation((SystemInformationFlags)bytes[actualTotalByteCount]);
                actualTotalByteCount++;

                // Worked size: names of 2 and 3 bytes with the marker give 1 + 1 + 2 + 1 + 3 + 1 +
                // 5 + 8 + 8 + 1 = 31 bytes, so the length byte must be 30.
                if (actualTotalByteCount != expectedTotalByteCount)
                {
                    throw new TaltaTecException("actualTotalByteCount != expectedTotalByteCount");
                }
            }

            /// <summary>
            /// Builds the upload form in this order: a length byte; the date length 7; the current
            /// local time as seven BCD bytes (year of the century, month, day of week, day, hour,
            /// minute, second); the name and the location, each preceded by its UTF-8 byte count;
            /// and a closing 0x05. The stored kWh totals, device timestamp and flags are not
            /// written.
            /// </summary>
            public byte[] ToBytes()
            {
                var now = DateTime.Now;
                // The year is sent as the year minus 2000. DayOfWeek gives 0 for Sunday through 6
                // for Saturday before conversion.
                var yearBcdString = TmsUtilities.ConvertToBcd(now.Year - 2000);
                var monthBcdString = TmsUtilities.ConvertToBcd(now.Month);
                var dayOfWeekBcdString = TmsUtilities.ConvertToBcd((int)now.DayOfWeek);
                var monthDayBcdString = TmsUtilities.ConvertToBcd(now.Day);
                var hourBcdString = TmsUtilities.ConvertToBcd(now.Hour);
                var minuteBcdString = TmsUtilities.ConvertToBcd(now.Minute);
                var secondBcdString = TmsUtilities.ConvertToBcd(now.Second);

                var dateBytes = new byte[]
                                    {
                                        yearBcdString, monthBcdString, dayOfWeekBcdString, monthDayBcdString, hourBcdString, minuteBcdString, secondBcdString
                                    };

                if (dateBytes.Length != 0x07)
                {
                    throw new TaltaTecException("dateBytes.Length != 0x07");
                }

                // GetBytes throws ArgumentNullException when InstrumentName or
                // InstrumentDescription is null.
                var nameBytes = System.Text.Encoding.UTF8.GetBytes(InstrumentName);
                var locationBytes = System.Text.Encoding.UTF8.GetBytes(InstrumentDescription);
                // Running size: the length byte itself, each counted block with its own count
                // byte, then the closing byte. For example, names "AB" and "XYZ" give 1 + 8 + 3 +
                // 4 + 1 = 17.
                var lengthOfByteArray = 1;
                lengthOfByteArray += 1 + dateBytes.Length; // 1 + 7 = 8
                lengthOfByteArray += 1 + nameBytes.Length;
                lengthOfByteArray += 1 + locationBytes.Length;
                lengthOfByteArray += 1; // Total Kwh

                byte[] bytes;

                using (var stream = new System.IO.MemoryStream())
                {
                    // Unlike the downloaded file, the uploaded length byte counts itself, and it
                    // is written as a single byte. With ASCII names at the 32 and 64 character limits the largest
                    // value is 1 + 8 + 33 + 65 + 1 = 108.
                    stream.WriteByte((byte)lengthOfByteArray);
                    stream.WriteByte((byte)dateBytes.Length);
                    stream.Write(dateBytes, 0, dateBytes.Length);
                    stream.WriteByte((byte)nameBytes.Length);
                    // Name and location lengths are the UTF-8 byte counts, matching the length
                    // used by the self-check below.
                    stream.Write(nameBytes, 0, nameBytes.Length);
                    stream.WriteByte((byte)locationBytes.Length);
                    stream.Write(locationBytes, 0, locationBytes.Length);
                    stream.WriteByte(0x05); // TotalKwh not configurable...
                    bytes = stream.ToArray();
                }

                // Self-check that the stream matches the size written into the first byte.
                if (bytes.Length != lengthOfByteArray)
                {
                    throw new TaltaTecException("bytes.Length != lengthOfByteArray");
                }

                return bytes;
            }

// ReSharper disable FunctionComplexityOverflow
            public override string ToString()
// ReSharper restore FunctionComplexityOverflow
            {
                // SystemInformation and TmsCalibration are appended through their own ToString; a
                // null member appends nothing.
                var stringBuilder = new System.Text.StringBuilder();

                stringBuilder.AppendFormat("CONFIGURATION:{0}", Environment.NewLine);

                stringBuilder.AppendFormat("{0} = {1}{2}", "ConfigurationTimeStamp", ConfigurationTimeStamp, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "DeviceName", InstrumentName, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "LocationName", InstrumentDescription, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "TotalKwhChannelARaw", TotalKwhChannelARaw, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "TotalKwhChannelBRaw", TotalKwhChannelBRaw, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "TotalKwh", TotalKwh, Environment.NewLine);

                stringBuilder.Append(SystemInformation);
                stringBuilder.Append(TmsCalibration);

                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// DNP context for the configuration files. A download fetches mcal and parses it into
        /// CalibrationInformation; that callback then starts the conf download, which is parsed
        /// with the same calibration. An upload writes Configuration to a temp file and copies it
        /// to conf. DnpDataFile only tracks completion, and each path ends by calling its
        /// TransferComplete.
        /// </summary>
        public class TmsConfigurationContext : DnpContext
        {
            /// <summary>
            /// Remote file names on the recorder: the configuration file and the calibration file.
            /// </summary>
            private const string RemoteConfFileName = "conf";
            private const string RemoteCalFileName = "mcal";

            public TmsConfigurationContext([CanBeNull] TaltaTecTransport transport = null)
                : base(transport)
            {
                DnpDataFile = new TmsConfigurationFile();
            }

            /// <summary>
            /// Typed view of the base file; the private setter lets only the constructor replace
            /// it.
            /// </summary>
            public new TmsConfigurationFile DnpDataFile
            {
                get
                {
                    return base.DnpDataFile as TmsConfigurationFile;
                }

                private set
                {
                    base.DnpDataFile = value;
                }
            }

            public TmsCalibrationInformation CalibrationInformation { get; set; }

            public TmsConfiguration Configuration { get; set; }

            /// <summary>
            /// True when both values are set, which a download does only after parsing both files.
            /// </summary>
            public bool IsValid
            {
                get
                {
                    return Configuration != null && CalibrationInformation != null;
                }
            }

            public void DownloadConfiguration()
            {
                // Clears earlier results first, so a failed step leaves both null instead of stale
                // values. The calibration is requested first because the configuration parse needs
                // it.
                Configuration = null;
                CalibrationInformation = null;
                DownloadDnpFile(RemoteCalFileName, HandleDownloadCalibrationFileEvent);
            }

            private void DownloadDnpFile([NotNull] string remoteFileName, [NotNull] DALLEVIK.SCL.DNP.Master.MDNPRequest.RequestEventDelegate eventDelegate)
            {
                if (string.IsNullOrEmpty(remoteFileName))
                {
                    throw new ArgumentNullException("remoteFileName");
                }

                if (eventDelegate == null)
                {
                    throw new ArgumentNullException("eventDelegate");
                }

                // GetTempFileName creates an empty file and returns its path; the library copies
                // the remote file into it.
                var localFileName = System.IO.Path.GetTempFileName();

                // Tag carries the local path to the handler, which reads the finished file from
                // it.
                MDnpRequest = new DALLEVIK.SCL.DNP.Master.MDNPRequest(DnpMasterSession) { Tag = localFileName };
                MDnpRequest.RequestEvent += eventDelegate;

                TaltaTecTrace.TraceInformation(string.Format("Download '{0}' to '{1}'", remoteFileName, localFileName));
                // A false return means the copy was not started. The exception reaches the caller
                // of DownloadConfiguration, or, for the chained conf download, the catch in the
                // calibration handler.
                if (!MDnpRequest.FileCopyFromRemote(localFileName, remoteFileName, string.Empty, string.Empty))
                {
                    throw new TaltaTecException(string.Format("DownloadDnpFile: FileCopyFromRemote({0}) failed", remoteFileName));
                }
            }

            public void UploadConfiguration()
            {
                if (Configuration == null)
                {
                    throw new TaltaTecUnexpectedNullValueException("Configuration");
                }

                // The serialized upload form goes into a fresh temp file, whose path becomes the
                // request's Tag.
                var localConfigFileName = System.IO.Path.GetTempFileName();

                System.IO.File.WriteAllBytes(localConfigFileName, Configuration.ToBytes());

                UploadConfiguration(localConfigFileName);
            }

            public void UploadConfiguration(string localConfigFileName)
            {
                if (string.IsNullOrEmpty(localConfigFileName))
                {
                    throw new ArgumentNullException("localConfigFileName");
                }

                MDnpRequest = new DALLEVIK.SCL.DNP.Master.MDNPRequest(DnpMasterSession)
                                  {
                                      Tag = localConfigFileName
                                  };

                MDnpRequest.RequestEvent += HandleUploadConfigFileEvent;

                const ushort FileTypeIsoPascal = 4;

                TaltaTecTrace.TraceInformation(string.Format("UploadConfiguration from '{0}'", localConfigFileName));

                if (!MDnpRequest.FileCopyToRemote(localConfigFileName, RemoteConfFileName, string.Empty, string.Empty, FileTypeIsoPascal))
                {
                    throw new TaltaTecException(string.Format("UploadConfiguration: FileCopyToRemote({0}) failed", RemoteConfFileName));
                }
            }

            private void HandleUploadConfigFileEvent([NotNull] DALLEVIK.SCL.DNP.Master.MDNPRequest request, [NotNull] DALLEVIK.SCL.DNP.Master.MDNPResponseParser response)
            {
                if (request == null)
                {
                    throw new ArgumentNullException("request");
                }

                if (response == null)
                {
                    throw new ArgumentNullException("response");
                }

                // Only the last response ends the transfer; intermediate responses are ignored.
                if (response.Last)
                {
                    DnpDataFile.TransferComplete(response.Status);
                }
            }

            private void HandleDownloadConfigFileEvent([NotNull] DALLEVIK.SCL.DNP.Master.MDNPRequest request, [NotNull] DALLEVIK.SCL.DNP.Master.MDNPResponseParser response)
            {
                if (request == null)
                {
                    throw new ArgumentNullException("request");
                }

                if (response == null)
                {
                    throw new ArgumentNullException("response");
                }

                // Tag is set by DownloadDnpFile; any other value is reported as a type error.
                var localFileName = request.Tag as string;
                if (string.IsNullOrEmpty(localFileName))
                {
                    throw new TaltaTecIncorrectTypeException("request.Tag", "string");
                }

                if (response.Last)
                {
                    // A bad status is only traced; TransferComplete below still reports it, and
                    // Configuration stays null.
                    if (response.Status != DALLEVIK.SCL.DNP.DNPChannel.RESPONSE_STATUS.SUCCESS)
                    {
                        TaltaTecTrace.TraceDebug(string.Format("HandleDownloadConfigFileEvent bad status = {0}", response.Status));
                    }
                    else
                    {
                        try
                        {
                            // FileShare.ReadWrite lets the file be opened even while another
                            // handle to it is open for writing.
                            using (var fileStream = new System.IO.FileStream(localFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                            {
                                var bytes = new byte[fileStream.Length];
                                fileStream.Read(bytes, 0, (int)fileStream.Length);
                                // Requires CalibrationInformation from the mcal step. A null
                                // calibration or a malformed file throws, and the catch logs it,
                                // so the transfer completes with the response's SUCCESS status but
                                // no Configuration.
                                Configuration = new TmsConfiguration(CalibrationInformation, bytes);
                            }
                        }
                        catch (Exception e)
                        {
                            TaltaTecTrace.LogException(e, TaltaTecTrace.TraceMessageLevel.ERR, true);
                        }
                    }

                    // Reached on every last response, whether parsing worked or not, so the wait
                    // loop in TmsInstrument.DownloadConfiguration ends.
                    DnpDataFile.TransferComplete(response.Status);
                    MDnpRequest = null;
                }
            }

            private void HandleDownloadCalibrationFileEvent([NotNull] DALLEVIK.SCL.DNP.Master.MDNPRequest request, [NotNull] DALLEVIK.SCL.DNP.Master.MDNPResponseParser response)
            {
                if (request == null)
                {
                    throw new ArgumentNullException("request");
                }

                if (response == null)
                {
                    throw new ArgumentNullException("response");
                }

                var localFileName = request.Tag as string;
                if (string.IsNullOrEmpty(localFileName))
                {
                    throw new TaltaTecIncorrectTypeException("request.Tag", "string");
                }

                if (response.Last)
                {
                    // A failed mcal transfer ends the whole download here, and conf is never
                    // requested.
                    if (response.Status != DALLEVIK.SCL.DNP.DNPChannel.RESPONSE_STATUS.SUCCESS)
                    {
                        TaltaTecTrace.TraceDebug(string.Format("HandleDownloadCalibrationFileEvent bad status = {0}", response.Status));
                        DnpDataFile.TransferComplete(response.Status);
                        return;
                    }

                    try
                    {
                        using (var fileStream = new System.IO.FileStream(localFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read, System.IO.FileShare.ReadWrite))
                        {
                            var bytes = new byte[fileStream.Length];
                            fileStream.Read(bytes, 0, (int)fileStream.Length);
                            // Parsing throws for a short or inconsistent file; the catch then ends
                            // the transfer instead of requesting conf.
                            CalibrationInformation = new TmsCalibrationInformation(bytes);
                        }

                        // The finished mcal request is dropped before DownloadDnpFile creates the
                        // conf request. This handler is not attached to the new request, so the
                        // next last response goes to HandleDownloadConfigFileEvent.
                        MDnpRequest = null;
                        DownloadDnpFile(RemoteConfFileName, HandleDownloadConfigFileEvent);
                    }
                    catch (Exception e)
                    {
                        TaltaTecTrace.LogException(e, TaltaTecTrace.TraceMessageLevel.ERR, true);
                        // Ends the transfer with the mcal response's status, which is SUCCESS at
                        // this point, so callers see Done with no Configuration.
                        DnpDataFile.TransferComplete(response.Status);
                    }
                }
            }
        }

        /// <summary>
        /// Completion holder for the configuration transfers; it adds nothing to DnpFile.
        /// </summary>
        public class TmsConfigurationFile : DnpFile
        {
            public TmsConfigurationFile([CanBeNull] string localFileName = null)
                : base(localFileName)
            {
            }
        }

        /// <summary>
        /// DNP context that copies the remote data file into TmsDataFile's local file. On each
        /// intermediate response it lets TmsDataFile parse the bytes written since the previous
        /// call.
        /// </summary>
        public sealed class TmsDataContext : DnpContext
        {
            private const string RemoteDataFileName = "data";

            public TmsDataContext([NotNull] TmsConfiguration configuration, [CanBeNull] TaltaTecTransport transport = null)
                : base(transport)
            {
                if (configuration == null)
                {
                    throw new ArgumentNullException("configuration");
                }

                // The configuration's calibration scales every record parsed from the data file.
                DnpDataFile = new TmsDataFile(configuration);
            }

            public new TmsDataFile DnpDataFile
            {
                get
                {
                    return base.DnpDataFile as TmsDataFile;
                }

                private set
                {
                    base.DnpDataFile = value;
                }
            }

            public void DownloadReadings()
            {
                // A null DnpMasterSession is refused before any request is built.
                if (DnpMasterSession == null)
                {
                    throw new TaltaTecUnexpectedNullValueException("DnpMasterSession");
                }

                TaltaTecTrace.TraceInformation(string.Format("DownloadReadings to '{0}'", DnpDataFile.LocalFileName));

                MDnpRequest = new DALLEVIK.SCL.DNP.Master.MDNPRequest(DnpMasterSession);
                MDnpRequest.RequestEvent += HandleDataFileEvent;
                // The timeout is set before FileCopyFromRemote, so it applies to this transfer.
                MDnpRequest.ResponseTimeout = 50000;
                if (!MDnpRequest.FileCopyFromRemote(DnpDataFile.LocalFileName, RemoteDataFileName, string.Empty, string.Empty))
                {
                    throw new TaltaTecException(string.Format("DownloadReadings: FileCopyFromRemote({0}) failed", RemoteDataFileName));
                }
            }

            private void HandleDataFileEvent([NotNull] DALLEVIK.SCL.DNP.Master.MDNPRequest request, [NotNull] DALLEVIK.SCL.DNP.Master.MDNPResponseParser response)
            {
                if (request == null)
                {
                    throw new ArgumentNullException("request");
                }

                if (response == null)
                {
                    throw new ArgumentNullException("response");
                }

                // The last response completes the transfer without reading the local file again.
                if (response.Last)
                {
                    DnpDataFile.TransferComplete(response.Status);
                    MDnpRequest = null;
                    return;
                }

                // After a cancel, further intermediate responses leave the local file unread, so
                // no more readings are raised.
                if (IsCanceled)
                {
                    TaltaTecTrace.TraceDebug("IsCanceled is true - skipping HandleDataFileEvent");
                    return;
                }

                DnpDataFile.NewDataAddedToLocalFile();
            }
        }

        /// <summary>
        /// Turns the growing local data file into TmsReading records. Bytes enter one at a time
        /// into a 20-byte buffer; each full buffer becomes a reading, which is appended to
        /// TmsReadings and raised through NewReading. LastFilePosition and byteCount carry progress
        /// across calls, so a record split between two callbacks is joined.
        /// </summary>
        public class TmsDataFile : DnpFile
        {
            /// <summary>
            /// Reused for every record; byteCount is the number of bytes currently in it.
            /// </summary>
            private readonly byte[] buffer = new byte[TmsReading.TmsRecordSize];
            private readonly System.Collections.Generic.List<TmsReading> tmsReadings = new System.Collections.Generic.List<TmsReading>();

            private int byteCount;

            /// <summary>
            /// base(null) passes no local file name. Bytes given here are parsed at once, before
            /// any NewReading handler can be attached.
            /// </summary>
            public TmsDataFile([NotNull] TmsConfiguration configuration, [CanBeNull] byte[] bytes = null)
                : base(null)
            {
                if (configuration == null)
                {
                    throw new ArgumentNullException("configuration");
                }

                Configuration = configuration;

                if (bytes != null)
                {
                    AddBytes(bytes, 0, bytes.Length);
                }
            }

            public TmsConfiguration Configuration { get; private set; }

            /// <summary>
            /// Byte offset in the local file up to which NewDataAddedToLocalFile has read.
            /// </summary>
            private long LastFilePosition { get; set; }

            /// <summary>
            /// Exposes the live list, so it grows during a transfer; TransferComplete does not
            /// clear it.
            /// </summary>
            public System.Collections.Generic.List<TmsReading> TmsReadings
            {
                get
                {
                    return tmsReadings;
                }
            }

            /// <summary>
            /// Raised once per parsed record with TmsNewReadingEventArgs, after the record is in
            /// TmsReadings.
            /// </summary>
            public event EventHandler NewReading;

            public void AddBytes([NotNull] byte[] newBytes, int offset, int count)
            {
                if (newBytes == null)
                {
                    throw new ArgumentNullException("newBytes");
                }

                // Rejects an empty or negative count and an offset outside the array.
                if (count <= 0)
                {
                    throw new TaltaTecOutOfRangeException("count");
                }

                if (offset < 0 || offset >= newBytes.Length)
                {
                    throw new TaltaTecOutOfRangeException("offset");
                }

                for (var i = offset; i < offset + count; i++)
                {
                    AddByte(newBytes[i]);
                }
            }

            public void AddByte(byte newByte)
            {
                // Incrementing before the check keeps byteCount between 0 and 19 after each call.
                buffer[byteCount++] = newByte;

                if (byteCount == TmsReading.TmsRecordSize)
                {
                    // Reset before parsing, so if FromBytes throws, the next byte starts a fresh
                    // record.
                    byteCount = 0;

                    // FromBytes copies the values out of the buffer into the reading, so reusing
                    // the buffer for the next record leaves this reading unchanged.
                    var newRecord = TmsReading.FromBytes(Configuration.TmsCalibration, buffer);
                    if (newRecord == null)
                    {
                        throw new TaltaTecUnexpectedNullValueException("newRecord");
                    }

                    TmsReadings.Add(newRecord);

                    var handler = NewReading;
                    if (handler != null)
                    {
                        handler(this, new TmsNewReadingEventArgs(newRecord));
                    }
                }
            }

            public override void TransferComplete(DALLEVIK.SCL.DNP.DNPChannel.RESPONSE_STATUS status)
            {
                TaltaTecTrace.TraceEnterFunction(string.Format("TmsDataFile:TransferComplete: {0} records downloaded", TmsReadings.Count));

                // Example: 4 readings with LastFilePosition 85 give 85 % 20 = 5 stragglers against
                // an expected 80.
                if (TmsReadings.Count > 0 && LastFilePosition % TmsReading.TmsRecordSize != 0)
                {
                    // sometimes we get a short file with a few stragglers in it...
                    var expectedFilePosition = TmsReadings.Count * TmsReading.TmsRecordSize;
                    TaltaTecTrace.TraceWarning(
                        string.Format(
                            "TmsDataFile:DNP data download stragglers: {0} (expectedFilePosition={1}. actual={2})",
                            LastFilePosition % TmsReading.TmsRecordSize,
                            expectedFilePosition,
                            LastFilePosition));
                }

                // Resets the position and the partial buffer so the object can take another
                // transfer from the start. Straggler bytes in the buffer are dropped; TmsReadings
                // keeps its records.
                LastFilePosition = 0;

                byteCount = 0;

                base.TransferComplete(status);
            }

            public void NewDataAddedToLocalFile()
            {
                if (string.IsNullOrEmpty(LocalFileName))
                {
                    throw new TaltaTecUnexpectedNullValueException("LocalFileName");
                }

                const System.IO.FileMode FileMode = System.IO.FileMode.Open;
                const System.IO.FileAccess FileAccess = System.IO.FileAccess.Read;
                const System.IO.FileShare FileShare = System.IO.FileShare.ReadWrite;
                // Opened with FileShare.ReadWrite so it can be read while another handle still
                // writes to it.
                using (var fileStream = new System.IO.FileStream(LocalFileName, FileMode, FileAccess, FileShare))
                {
                    // Reading starts after the bytes already consumed. For example, a first call
                    // on a 50-byte file gives 2 readings, 10 bytes left in the buffer and position
                    // 50. A second call at 80 bytes reads 30 more, which completes readings 3 and
                    // 4.
                    fileStream.Position = LastFilePosition;

                    int data;
                    while ((data = fileStream.ReadByte()) != -1)
                    {
                        AddByte((byte)data);
                    }

                    LastFilePosition = fileStream.Position;
                }
            }
        }

        /// <summary>
        /// Decoded by TmsSystemInformation.RawSystemInformationFlags with HasFlag, which is true
        /// only when every bit of the tested value is set. LineToLinePowerSystem (0x03) needs bits
        /// 0x01 and 0x02, and PowerRestore (0x07) needs 0x01, 0x02 and 0x04. BatteryGood is 0 and
        /// is tested by masking bit 0x01.
        /// </summary>
        [Flags]
        public enum SystemInformationFlags : byte
        {
            BatteryGood = 0x00,
            BatteryLow = 0x01,
            NeutralToLinePowerSystem = 0x02,
            LineToLinePowerSystem = 0x03,
            PowerRestore = 0x07
        }

        /// <summary>
        /// Unknown is the default for system information not built from flags.
        /// </summary>
        public enum BatteryConditionCode
        {
            Unknown,
            Good,
            Low,
            Bad
        }

        /// <summary>
        /// Undefined is also what any flags byte without bit 0x02 decodes to.
        /// </summary>
        public enum LineConditionCode
        {
            Undefined,
            NeutralToLine,
            LineToLine,

            /// <summary>What a reading read back from a file gets: the file doesn't hold the line condition.</summary>
            LineGood = Undefined,
        }

        /// <summary>
        /// Carries one parsed record from TmsDataFile.NewReading to its handlers; null is rejected.
        /// </summary>
        public class TmsNewReadingEventArgs : EventArgs
        {
            public TmsNewReadingEventArgs([NotNull] TmsReading reading)
            {
                if (reading == null)
                {
                    throw new ArgumentNullException("reading");
                }

                Reading = reading;
            }

            public TmsReading Reading { get; private set; }
        }

        /// <summary>
        /// One 20-byte record of the data file: time, two raw energy counts, two raw currents, raw
        /// voltage and flags. Setting a raw value recomputes its scaled value from
        /// CalibrationInformation, so the calibration must be set first, as both constructors do.
        /// </summary>
        [Serializable]
        public class TmsReading : RecorderReading
        {
            /// <summary>
            /// 5 time bytes + 4 + 4 energy bytes + 2 + 2 current bytes + 2 voltage bytes + 1 flags
            /// byte = 20.
            /// </summary>
            public const int TmsRecordSize = 20;
            /// <summary>
            /// Scaled currents below 0.8 and scaled energies below 0 are reported as 0; voltage has
            /// no lower bound.
            /// </summary>
            private const float CurrentLowerBounds = 0.8f;
            private const float EnergyLowerBounds = 0f;
            private double activeEnergyChannelA;
            private uint activeEnergyChannelARaw;
            private double activeEnergyChannelB;
            private uint activeEnergyChannelBRaw;
            private double rmsCurrentChannelA;
            private ushort rmsCurrentChannelARaw;
            private double rmsCurrentChannelB;
            private ushort rmsCurrentChannelBRaw;
            private double rmsVoltageChannel;
            private ushort rmsVoltageChannelRaw;
            private TmsSystemInformation systemInformation;
            private TmsTimeInformation tmsTimestamp;

            /// <summary>
            /// Starts with a fresh TmsSystemInformation (Unknown battery, Undefined line), which
            /// FromBytes replaces with the decoded flags.
            /// </summary>
            public TmsReading([NotNull] TmsCalibrationInformation calibrationInformation)
            {
                if (calibrationInformation == null)
                {
                    throw new ArgumentNullException("calibrationInformation");
                }

                CalibrationInformation = calibrationInformation;

                SystemInformation = new TmsSystemInformation();
            }

            /// <summary>
            /// For callers that know only the line condition; the battery condition stays Unknown.
            /// </summary>
            public TmsReading([NotNull] TmsCalibrationInformation calibrationInformation, LineConditionCode lineCondition)
                : this(calibrationInformation)
            {
                SystemInformation.LineCondition = lineCondition;
            }

            public TmsCalibrationInformation CalibrationInformation { get; private set; }

            /// <summary>
            /// Returns a copy of the reading (same calibration, values and times, its own system
            /// information), e.g. to sum readings into a longer interval.
            /// </summary>
            public static TmsReading FromReading([NotNull] TmsReading reading)
            {
                if (reading == null)
                {
                    throw new ArgumentNullException("reading");
                }

                // Raw values go straight into the backing fields, so the scaled values are copied
                // as stored rather than recomputed. The copy shares the source's TmsTimestamp
                // instance and calibration, or gets a default time when the source has none.
                // RawSystemInformationFlags is not carried over, only the three decoded
                // conditions.
                return new TmsReading(reading.CalibrationInformation)
                {
                    TmsTimestamp = reading.TmsTimestamp ?? new TmsTimeInformation(),
                    Timestamp = reading.Timestamp,
                    activeEnergyChannelARaw = reading.ActiveEnergyChannelARaw,
                    activeEnergyChannelBRaw = reading.ActiveEnergyChannelBRaw,
                    rmsCurrentChannelARaw = reading.RmsCurrentChannelARaw,
                    rmsCurrentChannelBRaw = reading.RmsCurrentChannelBRaw,
                    rmsVoltageChannelRaw = reading.RmsVoltageChannelRaw,
                    ActiveEnergyChannelA = reading.ActiveEnergyChannelA,
                    ActiveEnergyChannelB = reading.ActiveEnergyChannelB,
                    RmsCurrentChannelA = reading.RmsCurrentChannelA,
                    RmsCurrentChannelB = reading.RmsCurrentChannelB,
                    RmsVoltageChannel = reading.RmsVoltageChannel,
                    SystemInformation = new TmsSystemInformation
                    {
                        BatteryCondition = reading.SystemInformation.BatteryCondition,
                        LineCondition = reading.SystemInformation.LineCondition,
                        PowerRestored = reading.SystemInformation.PowerRestored,
                    },
                };
            }

            /// <summary>
            /// LINQtoCSV column positions for the scaled values; the raw values carry no column
            /// attribute.
            /// </summary>
            [LINQtoCSV.CsvColumn(Name = "RmsVoltageChannel", FieldIndex = 2)]
            public double RmsVoltageChannel
            {
                get
                {
                    return rmsVoltageChannel;
                }

                set
                {
                    if (!value.Equals(rmsVoltageChannel))
                    {
                        rmsVoltageChannel = value;
                        OnPropertyChanged("RmsVoltageChannel");
                    }
                }
            }

            [LINQtoCSV.CsvColumn(Name = "ActiveEnergyChannelA", FieldIndex = 3)]
            public double ActiveEnergyChannelA
            {
                get
                {
                    return activeEnergyChannelA;
                }

                set
                {
                    if (!value.Equals(activeEnergyChannelA))
                    {
                        activeEnergyChannelA = value;
                        OnPropertyChanged("ActiveEnergyChannelA");
                    }
                }
            }

            [LINQtoCSV.CsvColumn(Name = "ActiveEnergyChannelB", FieldIndex = 4)]
            public double ActiveEnergyChannelB
            {
                get
                {
                    return activeEnergyChannelB;
                }

                set
                {
                    if (!value.Equals(activeEnergyChannelB))
                    {
                        activeEnergyChannelB = value;
                        OnPropertyChanged("ActiveEnergyChannelB");
                    }
                }
            }

            [LINQtoCSV.CsvColumn(Name = "RmsCurrentChannelA", FieldIndex = 5)]
            public double RmsCurrentChannelA
            {
                get
                {
                    return rmsCurrentChannelA;
                }

                set
                {
                    if (!value.Equals(rmsCurrentChannelA))
                    {
                        rmsCurrentChannelA = value;
                        OnPropertyChanged("RmsCurrentChannelA");
                    }
                }
            }

            [LINQtoCSV.CsvColumn(Name = "RmsCurrentChannelB", FieldIndex = 6)]
            public double RmsCurrentChannelB
            {
                get
                {
                    return rmsCurrentChannelB;
                }

                set
                {
                    if (!value.Equals(rmsCurrentChannelB))
                    {
                        rmsCurrentChannelB = value;
                        OnPropertyChanged("RmsCurrentChannelB");
                    }
                }
            }

            public uint ActiveEnergyChannelARaw
            {
                get
                {
                    return activeEnergyChannelARaw;
                }

                set
                {
                    // Recomputed on every assignment, even of the same value; raw 0 gives 0
                    // without the intercept. Example: raw 2000 with slope 0.005 and intercept -1
                    // gives 9. A result below 0 is stored as 0.
                    activeEnergyChannelARaw = value;
                    if (activeEnergyChannelARaw == 0)
                    {
                        ActiveEnergyChannelA = 0;
                    }
                    else
                    {
                        var calculatedEnergyA = (activeEnergyChannelARaw * CalibrationInformation.EnergyASlope) + CalibrationInformation.EnergyAIntercept;
                        ActiveEnergyChannelA = calculatedEnergyA < EnergyLowerBounds ? 0 : calculatedEnergyA;
                    }
                }
            }

            public uint ActiveEnergyChannelBRaw
            {
                get
                {
                    return activeEnergyChannelBRaw;
                }

                set
                {
                    // Same scaling as channel A, using the channel B slope and intercept.
                    activeEnergyChannelBRaw = value;
                    if (activeEnergyChannelBRaw == 0)
                    {
                        ActiveEnergyChannelB = 0;
                    }
                    else
                    {
                        var calculatedEnergyB = (activeEnergyChannelBRaw * CalibrationInformation.EnergyBSlope) + CalibrationInformation.EnergyBIntercept;
                        ActiveEnergyChannelB = calculatedEnergyB < EnergyLowerBounds ? 0 : calculatedEnergyB;
                    }
                }
            }

            public ushort RmsCurrentChannelARaw
            {
                get
                {
                    return rmsCurrentChannelARaw;
                }

                set
                {
                    rmsCurrentChannelARaw = value;
                    if (rmsCurrentChannelARaw == 0)
                    {
                        RmsCurrentChannelA = 0;
                    }
                    else
                    {
                        // Example: raw 100 with slope 0.01 and intercept 0 gives 1.0, which is
                        // kept; raw 50 gives 0.5, which is below 0.8 and stored as 0.
                        var rmsCurrent = (rmsCurrentChannelARaw * CalibrationInformation.CurrentASlope) + CalibrationInformation.CurrentAIntercept;
                        RmsCurrentChannelA = rmsCurrent < CurrentLowerBounds ? 0 : rmsCurrent;
                    }
                }
            }

            public ushort RmsCurrentChannelBRaw
            {
                get
                {
                    return rmsCurrentChannelBRaw;
                }

                set
                {
                    rmsCurrentChannelBRaw = value;
                    if (rmsCurrentChannelBRaw == 0)
                    {
                        RmsCurrentChannelB = 0;
                    }
                    else
                    {
                        var rmsCurrent = (rmsCurrentChannelBRaw * CalibrationInformation.CurrentBSlope) + CalibrationInformation.CurrentBIntercept;
                        RmsCurrentChannelB = rmsCurrent < CurrentLowerBounds ? 0 : rmsCurrent;
                    }
                }
            }

            public ushort RmsVoltageChannelRaw
            {
                get
                {
                    return rmsVoltageChannelRaw;
                }

                set
                {
                    rmsVoltageChannelRaw = value;
                    if (rmsVoltageChannelRaw == 0)
                    {
                        RmsVoltageChannel = 0;
                    }
                    else
                    {
                        // Scaled without clamping, so a negative intercept can yield a negative
                        // voltage for small raw counts.
                        RmsVoltageChannel = (rmsVoltageChannelRaw * CalibrationInformation.VoltageSlope) + CalibrationInformation.VoltageIntercept;
                    }
                }
            }

            public TmsSystemInformation SystemInformation
            {
                get
                {
                    return systemInformation;
                }

                set
                {
                    // Compares by reference. Every assignment in this file passes a new instance,
                    // so each one raises PropertyChanged.
                    if (!value.Equals(systemInformation))
                    {
                        systemInformation = value;
                        OnPropertyChanged("SystemInformation");
                    }
                }
            }

            public TmsTimeInformation TmsTimestamp
            {
                get
                {
                    return tmsTimestamp;
                }

                set
                {
                    if (!Equals(value, tmsTimestamp))
                    {
                        tmsTimestamp = value;
                        OnPropertyChanged("TmsTimestamp");
                    }
                }
            }

            /// <summary>
            /// Little-endian record layout from offset: time (5 bytes), energy A and B (uint32
            /// each), then current A, current B and voltage (uint16 each), then flags (1 byte).
            /// Each raw setter scales with calibrationInformation as it is assigned.
            /// </summary>
            public static TmsReading FromBytes([NotNull] TmsCalibrationInformation calibrationInformation, byte[] bytes, int offset = 0)
            {
                if (calibrationInformation == null)
                {
                    throw new ArgumentNullException("calibrationInformation");
                }

                if (bytes == null || bytes.Length < TmsRecordSize)
                {
                    throw new ArgumentNullException("bytes");
                }

                var tmsReading = new TmsReading(calibrationInformation);
                var converter = MiscUtil.Conversion.EndianBitConverter.Little;

                // The base Timestamp takes the decoded time, so a day clamped by
                // TmsTimeInformation shows up here too.
                tmsReading.TmsTimestamp = new TmsTimeInformation(bytes, offset);
                tmsReading.Timestamp = tmsReading.TmsTimestamp.Timestamp;
                offset += TmsTimeInformation.TmsTimeRecordSize;

                tmsReading.ActiveEnergyChannelARaw = converter.ToUInt32(bytes, offset);
                offset += 4;

                tmsReading.ActiveEnergyChannelBRaw = converter.ToUInt32(bytes, offset);
                offset += 4;

                tmsReading.RmsCurrentChannelARaw = converter.ToUInt16(bytes, offset);
                offset += 2;

                tmsReading.RmsCurrentChannelBRaw = converter.ToUInt16(bytes, offset);
                offset += 2;

                tmsReading.RmsVoltageChannelRaw = converter.ToUInt16(bytes, offset);
                offset += 2;

                tmsReading.SystemInformation = new TmsSystemInformation((SystemInformationFlags)bytes[offset]);
                offset++;

                // Checks the layout sum against TmsRecordSize; with the default offset 0, the end
                // offset equals the record size.
                if (offset != TmsRecordSize)
                {
                    throw new TaltaTecException("Actual record size != TmsRecordSize");
                }

                return tmsReading;
            }

// ReSharper disable FunctionComplexityOverflow
            public override string ToString()
// ReSharper restore FunctionComplexityOverflow
            {
                // Raw and scaled values of one reading, with energies formatted with "N" (group
                // separators and the culture's default decimals), followed by the system
                // information block.
                var stringBuilder = new System.Text.StringBuilder();

                stringBuilder.AppendFormat("TMS_READING: {0}{1}", Timestamp, Environment.NewLine);

                stringBuilder.AppendFormat("{0} = {1}{2}", "ActiveEnergyChannelARaw", ActiveEnergyChannelARaw, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "ActiveEnergyChannelBRaw", ActiveEnergyChannelBRaw, Environment.NewLine);

                stringBuilder.AppendFormat("{0} = {1}{2}", "RmsChannelARaw", RmsCurrentChannelARaw, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "RmsChannelBRaw", RmsCurrentChannelBRaw, Environment.NewLine);

                stringBuilder.AppendFormat("{0} = {1}{2}", "RmsVoltageChannelRaw", RmsVoltageChannelRaw, Environment.NewLine);

                stringBuilder.AppendFormat("{0} = {1}{2}", "ActiveEnergyChannelA", ActiveEnergyChannelA.ToString("N"), Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "ActiveEnergyChannelB", ActiveEnergyChannelB.ToString("N"), Environment.NewLine);

                stringBuilder.AppendFormat("{0} = {1}{2}", "RmsChannelA", RmsCurrentChannelA, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "RmsChannelB", RmsCurrentChannelB, Environment.NewLine);

                stringBuilder.AppendFormat("{0} = {1}{2}", "RmsVoltageChannel", RmsVoltageChannel, Environment.NewLine);

                stringBuilder.Append(SystemInformation);

                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Decoded form of the flags byte found in configuration files and readings: battery
        /// condition, line condition and a power-restored flag. It also provides the text
        /// conversions used for display and CSV. Setting RawSystemInformationFlags derives all
        /// three values at once.
        /// </summary>
        [Serializable]
        public class TmsSystemInformation : INotifyPropertyChanged
        {
            private SystemInformationFlags rawSystemInformationFlags;

            private BatteryConditionCode batteryCondition;

            private LineConditionCode lineCondition;

            private bool powerRestored;

            /// <summary>
            /// State when no flags byte was read: Unknown battery, Undefined line, power not
            /// restored.
            /// </summary>
            public TmsSystemInformation()
            {
                batteryCondition = BatteryConditionCode.Unknown;
                lineCondition = LineConditionCode.Undefined;
            }

            /// <summary>
            /// Decodes through the RawSystemInformationFlags setter. Because the backing field
            /// starts at 0, a flags value of 0 sets the conditions but raises no
            /// RawSystemInformationFlags change.
            /// </summary>
            public TmsSystemInformation(SystemInformationFlags rawSystemInformationFlags)
            {
                RawSystemInformationFlags = rawSystemInformationFlags;
            }

            /// <summary>
            /// LINQtoCSV column positions 8 to 10 hold the three decoded values.
            /// </summary>
            [LINQtoCSV.CsvColumn(Name = "PowerRestored", FieldIndex = 8)]
            public bool PowerRestored
            {
                get
                {
                    return powerRestored;
                }

                set
                {
                    if (!value.Equals(powerRestored))
                    {
                        powerRestored = value;
                        OnPropertyChanged("PowerRestored");
                    }
                }
            }

            [LINQtoCSV.CsvColumn(Name = "BatteryCondition", FieldIndex = 9)]
            public BatteryConditionCode BatteryCondition
            {
                get
                {
                    return batteryCondition;
                }

                set
                {
                    if (!value.Equals(batteryCondition))
                    {
                        batteryCondition = value;
                        OnPropertyChanged("BatteryCondition");
                    }
                }
            }

            [LINQtoCSV.CsvColumn(Name = "LineCondition", FieldIndex = 10)]
            public LineConditionCode LineCondition
            {
                get
                {
                    return lineCondition;
                }

                set
                {
                    if (!value.Equals(lineCondition))
                    {
                        lineCondition = value;
                        OnPropertyChanged("LineCondition");
                    }
                }
            }

            public SystemInformationFlags RawSystemInformationFlags
            {
                get
                {
                    return rawSystemInformationFlags;
                }

                set
                {
                    // True only when bits 0x01, 0x02 and 0x04 are all set, as in 0x07; 0x04 alone
                    // gives false.
                    PowerRestored = value.HasFlag(SystemInformationFlags.PowerRestore);

                    // The battery condition comes from bit 0x01: clear gives Good, set gives Low.
                    // Example: 0x02 gives Good and 0x03 gives Low.
                    var batteryGood = (value & SystemInformationFlags.BatteryLow) == SystemInformationFlags.BatteryGood;
                    var batteryLow = value.HasFlag(SystemInformationFlags.BatteryLow);
                    if (batteryGood && batteryLow)
                    {
                        BatteryCondition = BatteryConditionCode.Bad;
                    }
                    else if (batteryGood)
                    {
                        BatteryCondition = BatteryConditionCode.Good;
                    }
                    else if (batteryLow)
                    {
                        BatteryCondition = BatteryConditionCode.Low;
                    }
                    else
                    {
                        BatteryCondition = BatteryConditionCode.Unknown;
                        throw new TaltaTecException("Unknown battery condition");
                    }

                    // Bit 0x02 without bit 0x01 gives NeutralToLine, both bits give LineToLine,
                    // and no bit 0x02 gives Undefined. Example: 0x02 is NeutralToLine, while 0x03
                    // and 0x07 are LineToLine.
                    var neutralToLine = value.HasFlag(SystemInformationFlags.NeutralToLinePowerSystem) && !value.HasFlag(SystemInformationFlags.LineToLinePowerSystem);
                    var lineToLine = value.HasFlag(SystemInformationFlags.LineToLinePowerSystem);
                    if (neutralToLine)
                    {
                        LineCondition = LineConditionCode.NeutralToLine;
                    }
                    else if (lineToLine)
                    {
                        LineCondition = LineConditionCode.LineToLine;
                    }
                    else
                    {
                        LineCondition = LineConditionCode.Undefined;
                    }

                    // The raw value is stored after decoding, so the derived properties raise
                    // their changes before RawSystemInformationFlags does.
                    if (!value.Equals(rawSystemInformationFlags))
                    {
                        rawSystemInformationFlags = value;
                        OnPropertyChanged("RawSystemInformationFlags");
                    }
                }
            }

            /// <summary>The text shown and saved for a battery condition; ParseBatteryConditionCode reads it back.</summary>
            [NotNull]
            public static string BatteryConditionToString(BatteryConditionCode batteryCondition)
            {
                // Any value without its own case, including Unknown, gives "Unknown".
                switch (batteryCondition)
                {
                    case BatteryConditionCode.Good:
                        return "Good";
                    case BatteryConditionCode.Low:
                        return "Low";
                    case BatteryConditionCode.Bad:
                        return "Bad";
                    default:
                        return "Unknown";
                }
            }

            /// <summary>The text shown and saved for a line condition; ParseLineConditionCode reads it back.</summary>
            [NotNull]
            public static string LineConditionToString(LineConditionCode lineCondition)
            {
                // Undefined, and LineGood, which shares its value, give "Undefined".
                switch (lineCondition)
                {
                    case LineConditionCode.NeutralToLine:
                        return "NeutralToLine";
                    case LineConditionCode.LineToLine:
                        return "LineToLine";
                    default:
                        return "Undefined";
                }
            }

            public static BatteryConditionCode ParseBatteryConditionCode([NotNull] string userBatteryConditionCodeString)
            {
                if (string.IsNullOrEmpty(userBatteryConditionCodeString))
                {
                    throw new ArgumentNullException("userBatteryConditionCodeString");
                }

                BatteryConditionCode parsedStatus;
                // Case-insensitive match on member names; text that matches nothing gives Unknown.
                // Enum.TryParse also accepts numeric text, so "2" parses to Low.
                return Enum.TryParse(userBatteryConditionCodeString, true, out parsedStatus) ? parsedStatus : BatteryConditionCode.Unknown;
            }

            public static LineConditionCode ParseLineConditionCode([NotNull] string userLineConditionCodeString)
            {
                if (string.IsNullOrEmpty(userLineConditionCodeString))
                {
                    throw new ArgumentNullException("userLineConditionCodeString");
                }

                LineConditionCode parsedStatus;
                // Same rules as battery parsing; "LineGood" parses to the same value as Undefined.
                return Enum.TryParse(userLineConditionCodeString, true, out parsedStatus) ? parsedStatus : LineConditionCode.Undefined;
            }

// ReSharper disable FunctionComplexityOverflow
            public override string ToString()
// ReSharper restore FunctionComplexityOverflow
            {
                var stringBuilder = new System.Text.StringBuilder();
                stringBuilder.AppendFormat("SYS_INFO:{0}", Environment.NewLine);
                // The enum values print through Enum.ToString, not through
                // BatteryConditionToString or LineConditionToString.
                stringBuilder.AppendFormat("{0} = {1}{2}", "BatteryStatus", BatteryCondition, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "LineCondition", LineCondition, Environment.NewLine);
                stringBuilder.AppendFormat("{0} = {1}{2}", "PowerRestored", PowerRestored, Environment.NewLine);
                return stringBuilder.ToString();
            }

            #region INotifyPropertyChanged Members

            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            protected void OnPropertyChanged([NotNull] string propertyName)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }

            private void OnPropertyChanged([NotNull] PropertyChangedEventArgs e)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            #endregion
        }

        /// <summary>
        /// Five-byte BCD time record shared by configuration files and readings. Each Raw setter
        /// stores its byte and, when the byte changed, decodes it into the matching int property.
        /// The byte-array constructor then checks the day against the month and builds Timestamp
        /// with seconds set to 0.
        /// </summary>
        [Serializable]
        public class TmsTimeInformation : INotifyPropertyChanged
        {
            public const int TmsTimeRecordSize = 5;
            /// <summary>
            /// Counts out-of-range days across all instances; only the first is traced, so a bad
            /// data file does not flood the log.
            /// </summary>
            private static volatile int totalNumberOfTimeParsingErrors;
            private int day;
            private int hour;
            private int minute;
            private int month;
            private int year;

            private byte rawDay;

            private byte rawHour;

            private byte rawMinute;

            private byte rawMonth;

            private byte rawYear;

            private DateTime timestamp;

            public TmsTimeInformation()
            {
                // MinValue is also the field's default, so this assignment raises no
                // PropertyChanged.
                Timestamp = DateTime.MinValue;
            }

            /// <summary>
            ///   TMS time is stored in 5 BCD-encoded bytes in the order of year of the century,
            ///   month, day, hour and minute. The year is counted from 2000.
            ///   An out-of-range day is clamped to the valid range of the month.
            /// </summary>
            /// <param name = "bytes"></param>
            /// <param name = "offset"></param>
            public TmsTimeInformation([NotNull] byte[] bytes, int offset = 0)
            {
                if (bytes == null || bytes.Length < TmsTimeRecordSize)
                {
                    throw new ArgumentNullException("bytes");
                }

                if (offset < 0 || offset >= bytes.Length)
                {
                    throw new ArgumentOutOfRangeException("offset");
                }

                // The record order is year, month, day, hour, minute. A new instance starts with
                // all raw bytes at 0, and the setters act only on change, so a 0 byte leaves its
                // decoded field at its default 0.
                RawYear = bytes[offset++];
                RawMonth = bytes[offset++];
                RawDay = bytes[offset++];
                RawHour = bytes[offset++];

                RawMinute = bytes[offset];

                // DaysInMonth throws ArgumentOutOfRangeException for a month outside 1 to 12, so a
                // bad month byte aborts the parse instead of being clamped.
                var daysInMonth = DateTime.DaysInMonth(Year, Month);
                if (Day < 1 || Day > daysInMonth)
                {
                    if (++totalNumberOfTimeParsingErrors <= 1)
                    {
                        TaltaTecTrace.TraceError(string.Format("TmsTimeInformation Day ({0}) is out of range (1 - {1})", Day, daysInMonth));
                    }

                    // Clamping example: day 0 becomes 1, and day 31 in a 30-day month becomes 30.
                    // The day is clamped, not rolled into the next month.
                    Day = (byte)(Day <= 0 ? 1 : daysInMonth);
                }

                // An hour or minute out of range makes the DateTime constructor throw
                // ArgumentOutOfRangeException; seconds are not part of the record and are 0.
                Timestamp = new DateTime(Year, Month, Day, Hour, Minute, 0);
            }

            public override string ToString()
            {
                // Invariant-culture text, so the output does not depend on regional settings.
                return Timestamp.ToString(System.Globalization.CultureInfo.InvariantCulture);
            }

            #region INotifyPropertyChanged Members
            public event PropertyChangedEventHandler PropertyChanged;

            [NotifyPropertyChangedInvocator]
            protected void OnPropertyChanged([NotNull] string propertyName)
            {
                OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
            }

            private void OnPropertyChanged([NotNull] PropertyChangedEventArgs e)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, e);
                }
            }
            #endregion
            public DateTime Timestamp
            {
                get
                {
                    return timestamp;
                }

                set
                {
                    if (!value.Equals(timestamp))
                    {
                        timestamp = value;
                        OnPropertyChanged("Timestamp");
                    }
                }
            }

            public byte RawYear
            {
                get
                {
                    return rawYear;
                }

                set
                {
                    if (value != rawYear)
                    {
                        rawYear = value;
                        OnPropertyChanged("RawYear");
                        // Adds 2000 to the decoded byte, since the record holds only the year of
                        // the century.
                        Year = TmsUtilities.ConvertFromBcd(rawYear) + 2000;
                    }
                }
            }

            public byte RawMonth
            {
                get
                {
                    return rawMonth;
                }

                set
                {
                    if (value != rawMonth)
                    {
                        rawMonth = value;
                        OnPropertyChanged("RawMonth");
                        Month = TmsUtilities.ConvertFromBcd(rawMonth);
                    }
                }
            }

            public byte RawDay
            {
                get
                {
                    return rawDay;
                }

                set
                {
                    if (value != rawDay)
                    {
                        rawDay = value;
                        OnPropertyChanged("RawDay");
                        Day = TmsUtilities.ConvertFromBcd(rawDay);
                    }
                }
            }

            public byte RawHour
            {
                get
                {
                    return rawHour;
                }

                set
                {
                    if (value != rawHour)
                    {
                        rawHour = value;
                        OnPropertyChanged("RawHour");
                        Hour = TmsUtilities.ConvertFromBcd(rawHour);
                    }
                }
            }

            public byte RawMinute
            {
                get
                {
                    return rawMinute;
                }

                set
                {
                    if (value != rawMinute)
                    {
                        rawMinute = value;
                        OnPropertyChanged("RawMinute");
                        Minute = TmsUtilities.ConvertFromBcd(rawMinute);
                    }
                }
            }

            public int Year
            {
                get
                {
                    return year;
                }

                // The decoded values change only through the Raw properties or through the day
                // clamp in the constructor.
                private set
                {
                    if (value != year)
                    {
                        year = value;
                        OnPropertyChanged("Year");
                    }
                }
            }

            public int Month
            {
                get
                {
                    return month;
                }

                private set
                {
                    if (value != month)
                    {
                        month = value;
                        OnPropertyChanged("Month");
                    }
                }
            }

            public int Day
            {
                get
                {
                    return day;
                }

                private set
                {
                    if (value != day)
                    {
                        day = value;
                        OnPropertyChanged("Day");
                    }
                }
            }

            public int DayOfWeek
            {
                get
                {
                    // Derived from Timestamp: 0 for Sunday through 6 for Saturday, following
                    // System.DayOfWeek.
                    return (int)Timestamp.DayOfWeek;
                }
            }

            public int Hour
            {
                get
                {
                    return hour;
                }

                private set
                {
                    if (value != hour)
                    {
                        hour = value;
                        OnPropertyChanged("Hour");
                    }
                }
            }

            public int Minute
            {
                get
                {
                    return minute;
                }

                private set
                {
                    if (value != minute)
                    {
                        minute = value;
                        OnPropertyChanged("Minute");
                    }
                }
            }
        }
    }
}
