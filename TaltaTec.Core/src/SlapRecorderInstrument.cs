/*
 * Downloads logged readings, reads an instrument's configuration and writes a new one over a
 * serial port, using the SLAP protocol object `Main`. All three operations follow one sequence:
 * take `Main`'s static lock, create and initialize a `Main`, set its XBee flag and COM port, wait
 * up to five seconds for Ready, issue one request, then poll the communication status until it
 * reaches Ready or Canceling, hits a deadline or shows an unexpected status. They then close the
 * serial port and release the lock. While data is transferring, readings are fetched by index,
 * turned into Varcorder or Amcorder readings and announced through events. The nested
 * configuration class holds the settings read from a `Main` and raises change notifications for
 * the properties derived from them.
 */
using System;
using System.Threading;
using JetBrains.Annotations;
using TaltaTec.Common;
using TaltaTec.Protocol.SLAP;

namespace TaltaTec
{
    /// <summary>
    /// Recorder base whose transport must be a `SerialPortDevice` and whose configuration must be a
    /// `SlapRecorderConfiguration`. Both are enforced at construction, and the typed
    /// `Configuration` and `Transport` properties below rely on that.
    /// </summary>
    public abstract class SlapRecorderInstrument : RecorderInstrument
    {
        #region Exceptions

        #endregion

        #region Properties

        /// <summary>
        /// Narrows the base configuration with an `as` cast, so it yields null if the base holds
        /// another configuration type. The constructor's parameter type makes that unlikely for
        /// instances of this class.
        /// </summary>
        public new SlapRecorderConfiguration Configuration
        {
            get
            {
                return base.Configuration as SlapRecorderConfiguration;
            }
        }

        /// <summary>
        /// Narrows the base transport with an `as` cast. The constructor throws for any transport
        /// that is not a `SerialPortDevice`, so the download code can dereference this without null
        /// checks.
        /// </summary>
        public new SerialPortDevice Transport
        {
            get
            {
                return base.Transport as SerialPortDevice;
            }
        }

        #endregion

        #region Constructors

        //**********************************************************************
        protected SlapRecorderInstrument(
            //************************************************
            TaltaTecTransport transport, 
            [NotNull]SlapRecorderConfiguration configuration, 
            //************************************************
            TaltaTecProductType productType) : 
            //************************************************
            base(transport, configuration, productType)
        {
            // The base constructor has already received the transport when this check runs. A
            // non-serial transport throws `TaltaTecIncorrectTypeException` naming the parameter
            // and the expected type.
            if (!(transport is SerialPortDevice))
            {
                throw new TaltaTecIncorrectTypeException("transport", "SerialPortDevice");
            }

            if (!(transport is SerialPortDevice))
            {
                throw new TaltaTecIncorrectTypeException("transport", "SerialPortDevice");
            }
        }
        //**********************************************************************

        #endregion

        #region Main Functions

        #region Static Access Functions To TaltaTec
        //**********************************************************************
        protected static uint GetNumDownloadedReadings
            //**********************************************
            ([NotNull]Main slap, [NotNull]SlapRecorderConfiguration configuration)
        {
            if (slap == null) 
            { 
                throw new ArgumentNullException("slap"); 
            }

            if (configuration == null) 
            { 
                throw new ArgumentNullException("configuration"); 
            }

            // The device reports downloaded data as a byte count, and integer division by
            // `BytesPerReading` turns it into whole readings. At 8 bytes per reading, 100 bytes
            // give 12 readings and the 4 leftover bytes are ignored until a full reading arrives.
            // `BytesPerReading` depends on the configuration's `InstrumentType`.
            return slap.getNumOfDownloadedRecordsRequest()/configuration.BytesPerReading;
        }
        //**********************************************************************

        //**********************************************************************
        protected static uint GetTotalReadings
            //**********************************************
            ([NotNull]Main slap, [NotNull]SlapRecorderConfiguration configuration)
        {
            if (slap == null) 
            { 
                throw new ArgumentNullException("slap"); 
            }

            if (configuration == null) 
            { 
                throw new ArgumentNullException("configuration"); 
            }

            // Total readings on the instrument come from the device's record byte count divided by
            // `BytesPerReading`, the same conversion used for downloaded readings.
            var numberOfReadingsInInstrument = slap.getNumberOfRecordsRequest()/configuration.BytesPerReading;
            // Clamps the total to `MaxNumOfDownloadableReadings` and emits a warning. If the
            // device reports more readings than that cap, the caller sees only the cap in
            // `TotalReadings`.
            if(numberOfReadingsInInstrument > ReadingConstants.MaxNumOfDownloadableReadings)
            {
                TaltaTecTrace.TraceWarning(string.Format("totalReadings({0}) > MaxNumOfDownloadableReadings({1})", numberOfReadingsInInstrument, ReadingConstants.MaxNumOfDownloadableReadings));
                numberOfReadingsInInstrument = ReadingConstants.MaxNumOfDownloadableReadings;
            }

            return numberOfReadingsInInstrument;
        }
        //**********************************************************************

        //**********************************************************************
        [NotNull]
        protected static SlapRecorderReading GetReading
            //**********************************************
            ([NotNull]Main slap, [NotNull]SlapRecorderConfiguration configuration, uint readingIndex)
        {
            if (slap == null) 
            { 
                throw new ArgumentNullException("slap"); 
            }

            if (configuration == null) 
            { 
                throw new ArgumentNullException("configuration"); 
            }

            // amps
            double? amps = configuration.InstrumentType == InstrumentType.InstrumentType_Varcorder
                ? slap.getRecordFromRealRequest(configuration.BytesPerReading * readingIndex)
                : slap.getRecordFromFixedRequest(configuration.BytesPerReading * readingIndex);
            // Amps were read at byte offset `BytesPerReading` × `readingIndex`. Varcorders use the
            // real-valued request and all other types the fixed-point one, so index 3 at 8 bytes
            // per reading reads offset 24. A value outside 0..2500 is traced at debug level and
            // nulled, and later becomes 0 through `DoubleOrDefault`. `amps.Value` is safe here
            // because both requests return a value.
            if (!Utilities.ValidDouble(amps.Value, 0, 2500))
            {
                TaltaTecTrace.TraceDebug(string.Format("Invalid AMPS at index #{0}: {1}", readingIndex, Utilities.DoubleToString(amps)));
                amps = null;
            }

            // Time
            var time = slap.getTimeRequest(readingIndex + 1);
            // The time request takes `readingIndex + 1`, while the amps request used a byte offset
            // from index 0. `FromOADate` reads the result as an OLE Automation date in fractional
            // days. A negative or otherwise invalid time throws `TaltaTecOutOfRangeException`.
            // That exception ends the whole download through `DownloadReadings`' catch, and
            // readings already added stay in `Data`.
            DateTime timestamp;
            if(Utilities.ValidDouble(time, 0, Double.PositiveInfinity))
            {
                timestamp = DateTime.FromOADate(time);
            }
            else
            {
                throw new TaltaTecOutOfRangeException(string.Format("logTimeSeconds={0}", Utilities.DoubleToString(time)));
            }

            // The reading subtype follows the configured instrument type. Varcorders also need a
            // power factor, so their configuration must be the `VarcorderConfiguration` subtype.
            switch (configuration.InstrumentType)
            {
                case InstrumentType.InstrumentType_Varcorder:
                    if(!(configuration is VarcorderInstrument.VarcorderConfiguration varcorderConfiguration))
                    {
                        throw new TaltaTecIncorrectTypeException("configuration", "VarcorderConfiguration");
                    }

                    // The power factor is read as a real value at offset 8 × `readingIndex` + 4,
                    // so index 2 reads offset 20. Values outside -1..1 are traced as errors and
                    // stored as 0 in the reading.
                    var pf = (double?)slap.getRecordFromRealRequest((8 * readingIndex) + 4);
                    if (!Utilities.ValidDouble(pf.Value, -1, 1))
                    {
                        TaltaTecTrace.TraceError(string.Format("Invalid PF at index #{0}: {1}", readingIndex, Utilities.DoubleToString(pf)));
                        pf = null;
                    }

                    // The Varcorder reading receives amps and power factor, each defaulted to 0
                    // when invalid, and null for its last argument.
                    return new VarcorderInstrument.VarcorderReading(timestamp, Utilities.DoubleOrDefault(amps, 0), Utilities.DoubleOrDefault(pf, 0), null);
                case InstrumentType.InstrumentType_Amcorder:
                    // Amcorder readings carry only the timestamp and amps, with invalid amps
                    // stored as 0.
                    return new AmcorderInstrument.AmcorderReading(timestamp, Utilities.DoubleOrDefault(amps, 0));
            }

            // Reached only for instrument types other than Varcorder and Amcorder, which the
            // switch does not handle.
            throw new TaltaTecException("Unknown InstrumentType: " + configuration.InstrumentType);
        }
        //**********************************************************************
        //**********************************************************************
        protected uint GetReadings
            //**********************************************
            ([NotNull]Main slap, [NotNull]RecorderReadings recorderReadings, uint readingIndex)
        {
            if (slap == null) 
            { 
                throw new ArgumentNullException("slap"); 
            }

            if (recorderReadings == null) 
            { 
                throw new ArgumentNullException("recorderReadings"); 
            }

            // Returns how many readings this call appended, starting at `readingIndex`. With
            // `readingIndex` 10 and 15 readings downloaded, it appends indices 10–14 and returns
            // 5, and the caller adds that to its running index.
            var loopStartIndex = readingIndex;

            // The downloaded count is taken once per call. Readings that arrive while this loop
            // runs are picked up by the caller's next call.
            var numDownloadedReadings = GetNumDownloadedReadings(slap, Configuration);
            // Cancellation is checked before each reading. If it is set while a reading is being
            // fetched, that reading is still added without an event and the loop then ends.
            while (readingIndex < numDownloadedReadings && !Transport.CancelOperation)
            {
                recorderReadings.Data.Add(GetReading(slap, Configuration, readingIndex));
                if (!Transport.CancelOperation)
                { 
                    // Each appended reading raises `ReadingsAdded` with the collection, the
                    // current total and the index just added.
                    CallReadingsAdded(this, new ReadingEventArgs(this, recorderReadings.Status, recorderReadings, recorderReadings.TotalReadings, readingIndex));
                    // The 30 ms pause runs once per reading, so draining 1000 readings in one call
                    // takes at least 30 seconds.
                    Thread.Sleep(30);
                }
                readingIndex++;
            }

            return readingIndex - loopStartIndex;
        }
        //**********************************************************************
        #endregion

        #region DownloadReadings
        //**********************************************************************
        public override RecorderReadings DownloadReadings(bool lockAcquired)
        {
            TaltaTecTrace.TraceInformation("DownloadReadings");

            // The result starts as Error with no readings. Any early exit therefore reports
            // failure, and `DownloadStartTime` is captured now as the base for the download
            // deadline.
            var recorderReadings = new RecorderReadings(this)
            {
                Status = RecorderStatusCode.RecorderStatusError, 
                TotalReadings = 0, 
                DownloadStartTime = DateTime.Now, 
                DownloadEndTime = null
            };

            // `lockAcquired` tells the method that the caller already holds the transport lock.
            // Otherwise it must take the lock itself, and if that fails within the timeout the
            // untouched Error result is returned.
            if(!lockAcquired)
            {
                if(!Transport.AcquireLockWithTimeout(10000))
                {
                    return recorderReadings;
                }
            }

            try
            {
                // `Main`'s static lock is shared by `DownloadReadings`, `DownloadConfiguration`
                // and `UploadConfiguration`. If it is not granted, nothing is sent and the Error
                // result is returned.
                if (Main.AcquireLock())
                {
                    Main slap = null;
                    try
                    {
                        // Clears any cancel flag left over from an earlier operation. The polling
                        // loop below calls `RequestCancel` whenever this flag is set.
                        Transport.CancelOperation = false;

                        // `slap` stays null if the constructor throws, which is why the catch
                        // block closes it with `?.`.
                        slap = new Main();

                        TaltaTecTrace.TraceInformation("slap.initializeDocumentRequest");
                        slap.initializeDocumentRequest();

                        // If this recorder Transport type is inherited from the 'XStickSerialPortDevice' type then we are using XBee and we need to set the Slap XBee flag (this is the simplest way to determine XBee & trigger the XBee function in slap)
                        slap.SetUsingXBee(Transport is XStickSerialPortDevice);

                        TaltaTecTrace.TraceInformation(string.Format("slap.setSerialPortRequest({0})", Transport.ComPortNumber));
                        // The port is set after initialization and the XBee flag. The status wait
                        // that follows depends on the port being open.
                        slap.setSerialPortRequest((uint)Transport.ComPortNumber);

                        // Allows five seconds for the link to report Ready. A timeout throws
                        // `TimeoutException`, which the catch below turns into an Error result.
                        if (!WaitForStatus(slap, TimeSpan.FromSeconds(5), RecorderStatusCode.RecorderStatusReady))
                        {
                            throw new TimeoutException("WaitForStatus timed out: status = " + (RecorderStatusCode)slap.getCommunicationStatusRequest());
                        }

                        recorderReadings.Status = (RecorderStatusCode)slap.getCommunicationStatusRequest();
                        if (!recorderReadings.DownloadStartTime.HasValue)
                        {
                            throw new TaltaTecUnexpectedNullValueException("recorderReadings.DownloadStartTime");
                        }
                        // The initial deadline is the start time plus `DownloadReadingsTotalWait`
                        // milliseconds. It is pushed forward whenever readings arrive during
                        // transfer.
                        var recorderReadingsDownloadEndTime = recorderReadings.DownloadStartTime.Value.AddMilliseconds(ReadingConstants.DownloadReadingsTotalWait);

                        // These `last*` values exist only to detect changes for tracing and
                        // events. `lastProcessedReadings` is also the count of readings taken so
                        // far and the index of the next one to fetch.
                        uint lastDownloadedReadings = 0;
                        uint lastTotalReadings = 0;
                        uint lastProcessedReadings = 0;
                        // Starting at Error means the first poll fires `StatusChanged` unless the
                        // device itself reports Error.
                        RecorderStatusCode lastStatus = RecorderStatusCode.RecorderStatusError;

                        TaltaTecTrace.TraceInformation("slap.downloadDataRequest");
                        // Starts the transfer on the device. From here on, progress is observed
                        // only by polling.
                        slap.downloadDataRequest();

                        while (true)
                        {
                            // The sleep comes first, so the first poll happens one loop wait after
                            // the download request.
                            Thread.Sleep(ReadingConstants.DownloadReadingsLoopWait);

                            // `CancelOperation` is never cleared inside the loop. While it stays
                            // set, every iteration sends a cancel again until the status leaves
                            // the loop.
                            if (Transport.CancelOperation)
                            { 
                                RequestCancel(slap); 
                            }

                            recorderReadings.Status = (RecorderStatusCode)slap.getCommunicationStatusRequest();
                            // Both counts are re-read every iteration because the device's totals
                            // can change during the transfer.
                            recorderReadings.TotalReadings = GetTotalReadings(slap, Configuration);
                            var numDownloaded = GetNumDownloadedReadings(slap, Configuration);

                            if (lastStatus != recorderReadings.Status)
                            {
                                lastStatus = recorderReadings.Status;
                                TaltaTecTrace.TraceInformation(string.Format("Status CHANGED: status={0}, numDownloaded={1}, totalReadings={2}", recorderReadings.Status, numDownloaded, recorderReadings.TotalReadings));
                                // `StatusChanged` carries no readings collection, only the status,
                                // the total and how many readings have been processed.
                                CallStatusChanged(this, new ReadingEventArgs(this, recorderReadings.Status, null, recorderReadings.TotalReadings, lastProcessedReadings));
                            }

                            if (lastDownloadedReadings != numDownloaded)
                            {
                                lastDownloadedReadings = numDownloaded;
                                TaltaTecTrace.TraceInformation(string.Format("NumDownloaded CHANGED: status={0}, numDownloaded={1}, totalReadings={2}", recorderReadings.Status, numDownloaded, recorderReadings.TotalReadings));
                            }

                            if (lastTotalReadings != recorderReadings.TotalReadings)
                            {
                                lastTotalReadings = recorderReadings.TotalReadings;
                                TaltaTecTrace.TraceInformation(string.Format("TotalReadings CHANGED: status={0}, numDownloaded={1}, totalReadings={2}", recorderReadings.Status, numDownloaded, recorderReadings.TotalReadings));
                            }

                            // Ready means the device has finished. One last drain collects any
                            // readings not yet fetched, then the loop ends with Ready as the
                            // result status.
                            if (recorderReadings.Status == RecorderStatusCode.RecorderStatusReady)
                            {
                                lastProcessedReadings += GetReadings(slap, recorderReadings, lastProcessedReadings);
                                break;
                            }
                            else if (recorderReadings.Status == RecorderStatusCode.RecorderStatusTransferringData)
                            {
                                // During a transfer, whatever has arrived is drained. The deadline
                                // is re-armed only when at least one reading was processed, so it
                                // measures stalls rather than total time. If
                                // `DownloadReadingsTotalWait` were 60000, a download continues as
                                // long as a new reading shows up within every 60 seconds.
                                var readingsProcessed = GetReadings(slap, recorderReadings, lastProcessedReadings);
                                lastProcessedReadings += readingsProcessed;
                                if (readingsProcessed > 0)
                                {
                                    recorderReadingsDownloadEndTime = DateTime.Now.AddMilliseconds(ReadingConstants.DownloadReadingsTotalWait);
                                }
                            }
                            else if (recorderReadings.Status == RecorderStatusCode.RecorderStatusPreparingData)
                            {
                                // continue trying
                            }
                            else if (recorderReadings.Status == RecorderStatusCode.RecorderStatusCanceling)
                            {
                                // The loop exits with Canceling left as the result status.
                                break;
                            }
                            else
                            {
                                // Any other status, including Error, is traced and cancelled. The
                                // result keeps that status, because `RequestCancel` does not
                                // change `recorderReadings.Status`.
                                TaltaTecTrace.TraceError(string.Format("Unexpected status ({0})", recorderReadings.Status));
                                RequestCancel(slap);
                                break;
                            }

                            // Every appended reading should also be counted in
                            // `lastProcessedReadings`. A mismatch is only traced and does not stop
                            // the download.
                            if (recorderReadings.Data.Count != lastProcessedReadings)
                            {
                                TaltaTecTrace.TraceError(string.Format("recorderReadings.Count({0}) != readingIndex({2}) - recorderReadings.Count({0}), numDownloaded({1})", recorderReadings.Data.Count, numDownloaded, lastProcessedReadings));
                            }
                        
                            // This deadline check is reached only after Transferring or
                            // PreparingData polls, because every other branch has already left the
                            // loop. On timeout the device is told to cancel and the result is
                            // marked TimedOut.
                            if (DateTime.Now > recorderReadingsDownloadEndTime)
                            {
                                TaltaTecTrace.TraceError(string.Format("DownloadReadings: TIMED OUT (waited {0})", Utilities.GetTimeSpanString(DateTime.Now.Subtract(recorderReadings.DownloadStartTime.Value))));
                                RequestCancel(slap);
                                recorderReadings.Status = RecorderStatusCode.RecorderStatusTimedOut;
                                break;
                            }
                        }

                        // The end time is set only when the loop finishes normally. If an
                        // exception escapes, `DownloadEndTime` stays null.
                        recorderReadings.DownloadEndTime = DateTime.Now;

                        // A failure to close the port is logged but leaves the result status
                        // unchanged.
                        try
                        {
                            TaltaTecTrace.TraceInformation("DownloadReadings slap.closeSerial()");
                            slap.closeSerial();
                        }
                        catch (Exception ex)
                        {
                            TaltaTecTrace.LogException(ex);
                        }

                    }
                    catch (Exception ex)
                    {
                        // Any exception during the session marks the result as Error and still
                        // tries to close the serial port, keeping that close failure separate so
                        // the lock release is not skipped.
                        TaltaTecTrace.LogException(ex);
                        recorderReadings.Status = RecorderStatusCode.RecorderStatusError;
                        try
                        {
                            slap?.closeSerial();
                        }
                        catch (Exception closeEx)
                        {
                            TaltaTecTrace.LogException(closeEx);
                        }
                    }
                    finally
                    {
                        // The SLAP lock is released on every path once it was granted, whether the
                        // session succeeded or failed.
                        Main.ReleaseLock();
                    }
                }
            }
            catch (Exception ex)
            {
                // Catches exceptions raised outside the inner session, such as from
                // `Main.AcquireLock` itself. The result keeps whatever status it had reached.
                TaltaTecTrace.LogException(ex);
            }
            finally
            {
                // The transport lock is released only when this method acquired it. A caller that
                // passed `lockAcquired` keeps ownership.
                if(!lockAcquired)
                {
                    Transport.ReleaseLock();
                }
            }

            return recorderReadings;
        }
        //**********************************************************************
        //**********************************************************************
        private static void RequestCancel([NotNull]Main slap)
        {
            if (slap == null) 
            { 
                throw new ArgumentNullException("slap"); 
            }

            TaltaTecTrace.TraceInformation("Requesting cancel");
            // Sends the cancel and waits up to 10 seconds for Canceling. The wait's boolean result
            // is not used, so callers learn of the Canceling state from their own next status
            // poll.
            slap.cancelRequest();
            WaitForStatus(slap, TimeSpan.FromSeconds(10), RecorderStatusCode.RecorderStatusCanceling);
        }
        //**********************************************************************
        #endregion

        #region WaitForStatus

        //**********************************************************************
        protected static bool WaitForStatus
            //**********************************************
            ([NotNull]Main slap, TimeSpan timeout,
            //**********************************************
            RecorderStatusCode expectedStatusCode = RecorderStatusCode.RecorderStatusReady)
        {
            if (slap == null) 
            { 
                throw new ArgumentNullException("slap"); 
            }

            // Polls every 100 ms until the expected status appears or the deadline passes. A
            // five-second timeout allows about 50 polls.
            var timeoutTime = DateTime.Now.Add(timeout);

            RecorderStatusCode returnedStatusCode;

            // `do`/`while` guarantees at least one status read, even for a zero or negative
            // timeout.
            do
            {
                returnedStatusCode = (RecorderStatusCode)slap.getCommunicationStatusRequest();

                if (returnedStatusCode == expectedStatusCode)
                {
                    return true;
                }

                Thread.Sleep(100);
            }
            while (DateTime.Now < timeoutTime);

            // On timeout, the last status read is logged beside the expected one before returning
            // false.
            TaltaTecTrace.TraceWarning(string.Format("WaitStatusReady timeout - EXPECTED: {0}, GOT: {1}", expectedStatusCode, returnedStatusCode));
            return false;

        }
        //**********************************************************************
        #endregion

        #region DownloadConfiguration

        //**********************************************************************
        [CanBeNull]
        internal static RecorderConfiguration DownloadConfiguration
            //**********************************************
            ([NotNull]SerialPortDevice serialPortDevice)
        {
            if (serialPortDevice == null) 
            { 
                throw new ArgumentNullException("serialPortDevice"); 
            }

            // Stays null when the SLAP lock is not granted, on timeout, cancel or unexpected
            // status, for an unknown instrument type, or when an exception occurs.
            RecorderConfiguration recorderConfiguration = null;

            if (Main.AcquireLock())
            {
                // The cancel flag lives on the device passed in, so the caller cancels by setting
                // `CancelOperation` on that same object.
                serialPortDevice.CancelOperation = false;
                var slap = new Main();

                try
                {
                    TaltaTecTrace.TraceInformation("slap.initializeDocumentRequest");
                    slap.initializeDocumentRequest();

                    // If this recorder Transport type is inherited from the 'XStickSerialPortDevice' type then we are using XBee and we need to set the Slap XBee flag (this is the simplest way to determine XBee & trigger the XBee function in slap)
                    slap.SetUsingXBee(serialPortDevice is XStickSerialPortDevice);

                    TaltaTecTrace.TraceInformation(string.Format("slap.setSerialPortRequest({0})", serialPortDevice.ComPortNumber));
                    slap.setSerialPortRequest((uint)serialPortDevice.ComPortNumber);

                    // The startup handshake matches `DownloadReadings`. A timeout here is caught
                    // below and the method returns null.
                    if (!WaitForStatus(slap, TimeSpan.FromSeconds(5), RecorderStatusCode.RecorderStatusReady))
                    {
                        throw new TimeoutException("WaitForStatus timed out: status = " + (RecorderStatusCode)slap.getCommunicationStatusRequest());
                    }

                    var configurationStartTime = DateTime.Now;
                    // This deadline is fixed at `DownloadConfigurationTotalWait` after the request
                    // and is never extended.
                    var configurationEndTime = configurationStartTime.AddMilliseconds(ReadingConstants.DownloadConfigurationTotalWait);

                    TaltaTecTrace.TraceInformation("slap.downloadConfigRequest");
                    slap.downloadConfigRequest();

                    var lastStatus = RecorderStatusCode.RecorderStatusError;

                    while (true)
                    {
                        // As in `DownloadReadings`, each iteration sleeps before it polls.
                        Thread.Sleep(ReadingConstants.DownloadConfigurationLoopWait);

                        if (serialPortDevice.CancelOperation)
                        {
                            RequestCancel(slap);
                        }

                        var status = (RecorderStatusCode)slap.getCommunicationStatusRequest();
                        if (status != lastStatus)
                        {
                            lastStatus = status;
                            TaltaTecTrace.TraceInformation(string.Format("DownloadConfiguration status changed to {0}", status));
                        }

                        // Ready means the configuration has been read from the device, so the
                        // typed configuration object is built from the same `Main`. The
                        // `SlapRecorderConfiguration` constructor that takes a `Main` fills its
                        // fields by calling `ReloadConfiguration`.
                        if (status == RecorderStatusCode.RecorderStatusReady)
                        {
                            // success
                            var instrumentType = (InstrumentType)slap.getInstrumentType();
                            switch (instrumentType)
                            {
                                case InstrumentType.InstrumentType_Varcorder:
                                    recorderConfiguration = new VarcorderInstrument.VarcorderConfiguration(slap, TaltaTecConfiguration.NominalPhaseToGroundVoltage);
                                    break;
                                case InstrumentType.InstrumentType_Amcorder:
                                    recorderConfiguration = new AmcorderInstrument.AmcorderConfiguration(slap);
                                    break;
                                default:
                                    // An unrecognized instrument type leaves the result null, but
                                    // the loop still exits normally.
                                    TaltaTecTrace.TraceError("Unknown instrument type: " + instrumentType);
                                    break;
                            }
                            break;
                        }
                        else if (status == RecorderStatusCode.RecorderStatusTransferringData
                            ||
                            status == RecorderStatusCode.RecorderStatusPreparingData)
                        {
                            // The deadline is checked only while the device is transferring or
                            // preparing. Ready, Canceling and unexpected statuses leave the loop
                            // without checking it.
                            if (DateTime.Now > configurationEndTime)
                            {
                                // fail
                                TaltaTecTrace.TraceError(string.Format("DownloadConfiguration: TIMED OUT (waited {0})", Utilities.GetTimeSpanString(DateTime.Now.Subtract(configurationStartTime))));
                                RequestCancel(slap);
                                break;
                            }
                        }
                        else if (status == RecorderStatusCode.RecorderStatusCanceling)
                        {
                            break;
                        }
                        else
                        {
                            // fail
                            TaltaTecTrace.TraceError(string.Format("Unexpected status ({0})", status));
                            RequestCancel(slap);
                            break;
                        }
                    }
                }
                catch (Exception ex)
                {
                    TaltaTecTrace.LogException(ex);
                }
                finally
                {
                    // On every path, including success, the serial port is closed and the SLAP
                    // lock released. A close failure is logged without skipping the release.
                    try
                    {
                        TaltaTecTrace.TraceInformation("slap.closeSerial()");
                        slap.closeSerial();
                    }
                    catch (Exception ex)
                    {
                        TaltaTecTrace.LogException(ex);
                    }
                    Main.ReleaseLock();
                }
            }

            return recorderConfiguration;
        }

        //**********************************************************************
        #endregion

        #region UploadConfiguration

        //**********************************************************************
        public static RecorderStatusCode UploadConfiguration
            //****************************************************************
            ([NotNull]SerialPortDevice serialPortDevice, 
            //**********************************************
            [NotNull]SlapRecorderConfiguration recorderConfiguration, 
            //**********************************************
            bool eraseLogData = false)
        {
            if (serialPortDevice == null) 
            { 
                throw new ArgumentNullException("serialPortDevice"); 
            }

            if (recorderConfiguration == null) 
            { 
                throw new ArgumentNullException("recorderConfiguration"); 
            }

            // The result starts as Error. It keeps that value if an exception is thrown before the
            // first status poll, such as the startup timeout.
            var status = RecorderStatusCode.RecorderStatusError;

            if (Main.AcquireLock())
            {
                serialPortDevice.CancelOperation = false;
                var slap = new Main();

                try
                {
                    TaltaTecTrace.TraceInformation(string.Format("UploadConfiguration(eraseLogData={0}): slap.initializeDocumentRequest", eraseLogData));
                    slap.initializeDocumentRequest();

                    // If this recorder Transport type is inherited from the 'XStickSerialPortDevice' type then we are using XBee and we need to set the Slap XBee flag (this is the simplest way to determine XBee & trigger the XBee function in slap)
                    slap.SetUsingXBee(serialPortDevice is XStickSerialPortDevice);

                    TaltaTecTrace.TraceInformation(string.Format("UploadConfiguration: slap.setSerialPortRequest({0})", serialPortDevice.ComPortNumber));
                    slap.setSerialPortRequest((uint)serialPortDevice.ComPortNumber);

                    if (!WaitForStatus(slap, TimeSpan.FromSeconds(5), RecorderStatusCode.RecorderStatusReady))
                    {
                        throw new TimeoutException("UploadConfiguration: WaitForStatus timed out: status = " + (RecorderStatusCode)slap.getCommunicationStatusRequest());
                    }

                    // The first phase's deadline uses `DownloadConfigurationTotalWait`. Each later
                    // phase re-arms it with `UploadConfigurationTotalWait`.
                    var configurationStartTime = DateTime.Now;
                    var configurationEndTime = configurationStartTime.AddMilliseconds(ReadingConstants.DownloadConfigurationTotalWait);

                    TaltaTecTrace.TraceInformation("UploadConfiguration: Downloading old configuration");

                    // The loop is a small state machine. Phase one downloads the current
                    // configuration, phase two uploads the new one, and an optional phase three
                    // erases the log. Each phase starts only after the previous one reports Ready.
                    var doingDownload = true;

                    slap.downloadConfigRequest();

                    var lastStatus = RecorderStatusCode.RecorderStatusError;

                    // Unlike the other loops, this one polls first and sleeps at the end of each
                    // iteration.
                    while (true)
                    {
                        if (serialPortDevice.CancelOperation)
                        {
                            RequestCancel(slap);
                        }

                        status = (RecorderStatusCode)slap.getCommunicationStatusRequest();

                        if (status != lastStatus)
                        {
                            lastStatus = status;
                            TaltaTecTrace.TraceInformation(string.Format("UploadConfiguration: {0} status changed to {1}", (doingDownload ? "DOWNLOAD" : "UPLOAD"), status));
                        }

                        if (status == RecorderStatusCode.RecorderStatusReady)
                        {
                            // success

                            if (doingDownload)
                            {
                                // Leaving the download phase re-arms the deadline and resets
                                // `lastStatus`, so the upload phase's first status is traced
                                // again.
                                doingDownload = false;

                                configurationEndTime = DateTime.Now.AddMilliseconds(ReadingConstants.UploadConfigurationTotalWait);
                                lastStatus = RecorderStatusCode.RecorderStatusError;

                                TaltaTecTrace.TraceInformation("UploadConfiguration: Uploading new configuration");
                                // Only the name, description and the two raw intervals are sent.
                                // Other configuration fields are not part of the upload.
                                slap.uploadConfigRequest(
                                    recorderConfiguration.InstrumentName,
                                    recorderConfiguration.InstrumentDescription,
                                    recorderConfiguration.RawLogInterval,
                                    recorderConfiguration.RawSampleInterval
                                    );
                            }
                            else
                            {
                                // With no erase requested, the second Ready ends the loop and the
                                // method returns Ready. With `eraseLogData` true the sequence is
                                // download Ready, upload, upload Ready, `startLogDataRequest`,
                                // then a third Ready ends it.
                                if (!eraseLogData)
                                {
                                    break;
                                }

                                // Clearing the flag ensures the Ready after the erase exits
                                // instead of erasing again.
                                eraseLogData = false;

                                configurationEndTime = DateTime.Now.AddMilliseconds(ReadingConstants.UploadConfigurationTotalWait);
                                lastStatus = RecorderStatusCode.RecorderStatusError;

                                TaltaTecTrace.TraceInformation("UploadConfiguration: Erasing log data)");

                                slap.startLogDataRequest();
                            }
                        }
                        else if (status == RecorderStatusCode.RecorderStatusTransferringData ||
                            status == RecorderStatusCode.RecorderStatusPreparingData)
                        {
                            // continue trying
                        }
                        else if (status == RecorderStatusCode.RecorderStatusCanceling)
                        {
                            // Returns Canceling as the result status.
                            break;
                        }
                        else
                        {
                            // fail
                            TaltaTecTrace.TraceError(string.Format("UploadConfiguration: Unexpected status ({0})", status));
                            // The unexpected status itself becomes the return value.
                            RequestCancel(slap);
                            break;
                        }

                        // Unlike `DownloadConfiguration`, this check runs for every status that
                        // does not exit, including right after a phase change has re-armed the
                        // deadline.
                        if (DateTime.Now > configurationEndTime)
                        {
                            // fail
                            TaltaTecTrace.TraceError(string.Format("UploadConfiguration: TIMED OUT (waited {0})", Utilities.GetTimeSpanString(DateTime.Now.Subtract(configurationStartTime))));
                            // `status` is not set to TimedOut here. The caller receives the last
                            // polled status, such as Transferring.
                            RequestCancel(slap);
                            break;
                        }

                        Thread.Sleep(ReadingConstants.UploadConfigurationLoopWait);
                    }
                }
                catch (Exception ex)
                {
                    // An exception leaves `status` at its last value. That is Error when it
                    // happens before the first poll, otherwise the last polled status.
                    TaltaTecTrace.LogException(ex);
                }
                finally
                {
                    try
                    {
                        TaltaTecTrace.TraceInformation("UploadConfiguration: slap.closeSerial()");
                        slap.closeSerial();
                    }
                    catch (Exception ex)
                    {
                        TaltaTecTrace.LogException(ex);
                    }
                    // The serial port is closed and the SLAP lock released on every path once the
                    // lock was granted.
                    Main.ReleaseLock();
                }
            }
            else
            {
                // A refused SLAP lock is reported as TimedOut, which lets callers tell it apart
                // from a protocol error.
                status = RecorderStatusCode.RecorderStatusTimedOut;
            }

            return status;
        }
        //**********************************************************************
        #endregion

        #region RecorderConfiguration Class
        //**********************************************************************
        [Serializable]
        public abstract class SlapRecorderConfiguration : RecorderConfiguration
        {
            #region Fields
            //******************************************************************
            private string firmwareVersionString;
            /// <summary>
            /// The instrument handle also defines `SerialNumber`, which adds a fixed offset to it.
            /// </summary>
            private ushort instrumentHandle;
            private short instrumentVersion;
            private InstrumentClockStatus loggingClockSynchronizationStatus;
            /// <summary>
            /// Raw intervals are stored exactly as the device reports them. The derived
            /// `LogInterval` and `SampleInterval` divide them by 60 only when they are exact
            /// multiples of 60.
            /// </summary>
            private ushort rawLogInterval;
            private ushort rawSampleInterval;
            //******************************************************************
            #endregion

            #region Properties
            //******************************************************************
            public ushort InstrumentHandle
            {
                get
                {
                    return instrumentHandle;
                }

                // Assigning the current value does nothing. A change notifies both
                // `InstrumentHandle` and the derived `SerialNumber`.
                set
                {
                    if (value == instrumentHandle)
                    {
                        return;
                    }

                    instrumentHandle = value;
                    OnPropertyChanged("InstrumentHandle");
                    OnPropertyChanged("SerialNumber");
                }
            }
            //******************************************************************

            //******************************************************************
            public short InstrumentVersion
            {
                get
                {
                    return instrumentVersion;
                }

                set
                {
                    if (value == instrumentVersion)
                    {
                        return;
                    }

                    instrumentVersion = value;
                    OnPropertyChanged("InstrumentVersion");
                }
            }
            //******************************************************************

            //******************************************************************
            public InstrumentClockStatus LoggingClockSynchronizationStatus
            {
                get
                {
                    return loggingClockSynchronizationStatus;
                }

                set
                {
                    if (value == loggingClockSynchronizationStatus)
                    {
                        return;
                    }

                    loggingClockSynchronizationStatus = value;
                    OnPropertyChanged("LoggingClockSynchronizationStatus");
                }
            }
            //******************************************************************

            //******************************************************************
            public ushort RawSampleInterval
            {
                get
                {
                    return rawSampleInterval;
                }

                // A change also notifies `SampleInterval` and `SampleIntervalString`, which are
                // computed from this value.
                set
                {
                    if (value == rawSampleInterval)
                    {
                        return;
                    }

                    rawSampleInterval = value;
                    OnPropertyChanged("RawSampleInterval");
                    OnPropertyChanged("SampleInterval");
                    OnPropertyChanged("SampleIntervalString");
                }
            }
            //******************************************************************
            //******************************************************************
            public ushort RawLogInterval
            {
                get
                {
                    return rawLogInterval;
                }

                // A change also notifies `LogInterval` and `LogIntervalString`, which are computed
                // from this value.
                set
                {
                    if (value == rawLogInterval)
                    {
                        return;
                    }

                    rawLogInterval = value;
                    OnPropertyChanged("RawLogInterval");
                    OnPropertyChanged("LogInterval");
                    OnPropertyChanged("LogIntervalString");
                }
            }
            //******************************************************************
            //******************************************************************
            public bool SampleIntervalContainsMinutes => IntervalContainsMinutes(RawSampleInterval);

            //******************************************************************
            //******************************************************************
            public bool LogIntervalContainsMinutes => IntervalContainsMinutes(RawLogInterval);

            //******************************************************************
            //******************************************************************
            public int SampleInterval => SampleIntervalContainsMinutes ? RawSampleInterval / 60 : RawSampleInterval;

            //******************************************************************
            //******************************************************************
            public string SampleIntervalString => Utilities.CreateIntervalString(RawSampleInterval);

            //******************************************************************
            //******************************************************************
            public int LogInterval => LogIntervalContainsMinutes ? RawLogInterval / 60 : RawLogInterval;

            //******************************************************************
            //******************************************************************
            public string LogIntervalString => Utilities.CreateIntervalString(RawLogInterval);

            //******************************************************************
            //******************************************************************
            public int SerialNumber
            {
                get
                {
                    // The serial number is the handle plus 200000, so handle 1234 gives 201234.
                    return InstrumentHandle + 200000;
                }

                set
                {
                    // Subtracts the same offset and goes through `InstrumentHandle`, so both
                    // change notifications fire. In the default unchecked context, values outside
                    // 200000..265535 wrap when cast to ushort; 199999 becomes handle 65535.
                    InstrumentHandle = (ushort)(value - 200000);
                }
            }

            //******************************************************************
            //******************************************************************
            public uint BytesPerReading => InstrumentType == InstrumentType.InstrumentType_Varcorder ? ReadingConstants.BytesPerReading_Varcorder : ReadingConstants.BytesPerReading_Amcorder;

            //******************************************************************
            //******************************************************************
            public string FirmwareVersionString
            {
                get
                {
                    return firmwareVersionString;
                }

                set
                {
                    if (value == firmwareVersionString)
                    {
                        return;
                    }

                    firmwareVersionString = value;
                    OnPropertyChanged("FirmwareVersionString");
                }
            }
            //******************************************************************
            #endregion

            #region Main Functions
            //**********************************************************************
            private static bool IntervalContainsMinutes(int interval)
            {
                // Tests whether the interval is a whole multiple of 60 by dividing and multiplying
                // back. An interval of 120 passes and shows as 2, 90 fails and stays 90, and 0
                // passes and shows as 0.
                var minutes = interval / 60;
                return interval == (minutes * 60);
            }
            //**********************************************************************
            #endregion
            #region Constructors
            //******************************************************************
            protected SlapRecorderConfiguration(InstrumentType typeOfInstrument)
                : base(typeOfInstrument)
            {
            }
            //******************************************************************

            //******************************************************************
            protected SlapRecorderConfiguration([NotNull]Main slap, InstrumentType typeOfInstrument)
                : base(typeOfInstrument)
            {
                // The constructor that takes a `Main` fills every field straight away, which is
                // how `DownloadConfiguration` builds its result once the device reports Ready.
                if (slap == null) 
                { 
                    throw new ArgumentNullException("slap"); 
                }
                ReloadConfiguration(slap);
            }

            //******************************************************************
            public void ReloadConfiguration(Main slap)
            {
                if (slap == null) 
                { 
                    throw new ArgumentNullException("slap"); 
                }
                // The instrument type is read first because `BytesPerReading` depends on it. Each
                // value goes through its property setter, so a reload on an existing object raises
                // notifications only for values that changed.
                InstrumentType = (InstrumentType)slap.getInstrumentType();
                InstrumentVersion = slap.getInstrumentVersion();
                InstrumentName = slap.getNameRequest();
                InstrumentDescription = slap.getDescriptionRequest();
                // Setting the handle also raises the notification for `SerialNumber`.
                InstrumentHandle = slap.getHandleAsIntRequest();
                RawSampleInterval = slap.getSampleIntervalRequest();
                RawLogInterval = slap.getLogIntervalRequest();
                LoggingClockSynchronizationStatus = (InstrumentClockStatus)slap.getSynchronizationStatusRequest();
                // The firmware string comes from the `VER_` instrument-description request, not
                // from `getDescriptionRequest` above, which fills `InstrumentDescription`.
                FirmwareVersionString = slap.VER_getInstrumentDescriptionRequest();
            }

            #endregion

            //******************************************************************
            public override string ToString()
            {
                // Shows the raw interval values, not the minute-scaled `LogInterval` and
                // `SampleInterval`.
                return string.Format("Type={0}, Name={1}, Desc={2}, LogInt={3}, SampInt={4}", InstrumentType, InstrumentName, InstrumentDescription, RawLogInterval, RawSampleInterval);
            }
            //******************************************************************
        }
        //**********************************************************************
        #endregion

        #region RecorderReading Class
        //**********************************************************************
        public abstract class SlapRecorderReading : AmpereRecorderReading
        {
            //******************************************************************
            protected SlapRecorderReading(DateTime timestamp, double reading)
                : base(timestamp, reading)
            {
            }
        }
        #endregion
        #endregion
    }
    //**************************************************************************
}
