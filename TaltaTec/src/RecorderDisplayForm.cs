/*
 * Displays recorder readings in a grid and a live chart, filled from one of four sources: a live
 * download on a worker thread, a paced replay of bundled test readings, readings opened from a
 * file, or readings re-sampled at a longer interval. For the first two, Load starts a worker that
 * marshals each reading through Invoke into AddNewReading, which appends to the shared
 * InstrumentReadings.Data, fills in Varcorder kWh, updates running averages and progress, and
 * plots a thinned subset. When a real download ends, UpdateUiAfterDownload raises a desktop alert
 * and registers the readings with ReportsForm, then SetDataSources binds grid and chart to that
 * same Data collection. Closing sets the stop and transport cancel flags, joins or aborts the
 * worker, offers to save, and writes either a workbook through InstrumentDataFile or a CSV
 * exported from the grid.
 */
namespace TaltaTec
{
    using Common;

    using JetBrains.Annotations;

    using Properties;

    using Protocol.SLAP;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using System.Windows.Forms.DataVisualization.Charting;

    using FlexCel.Core;

    using Telerik.WinControls;
    using Telerik.WinControls.UI;
    using Telerik.WinControls.UI.Export;
    using Telerik.WinControls.UI.Export.CSV;

    using static TaltaTec.AmcorderInstrument;
    using static TaltaTec.InstrumentDataFile;
    using static TaltaTec.RecorderInstrument;
    using static TaltaTec.SlapRecorderInstrument;
    using static TaltaTec.TmsInstrument;
    using static TaltaTec.VarcorderInstrument;

    using Utilities = Common.Utilities;

    public partial class RecorderDisplayForm : RadForm
    {
        #region DATA

        /// <summary>
        /// Upper bound on how many test readings the simulated download replays; the replay count
        /// is the smaller of this and the size of the chosen test set.
        /// </summary>
        private const int NumberOfDownloadedReadingsToSimulate = 589;
        /// <summary>
        /// Pause in AddSimulatedRealTimeReadings while the status shows Connecting, before any
        /// reading is emitted.
        /// </summary>
        private const int ConnectingToInstrumentWait = 5000; // milliseconds
        /// <summary>
        /// Pause after each simulated reading; with the full 589 readings the replay takes about
        /// 589 × 50 ms ≈ 29.5 s, plus the 5 s connecting pause.
        /// </summary>
        private const int WaitBetweenReadings = 50; // milliseconds

        /// <summary>
        /// Static, so the "TEST CODE" trace warning is written once per process no matter how many
        /// simulated forms are opened.
        /// </summary>
        private static bool warnedAboutTestCode;
        
        // Binding model
        internal InstrumentUiElement InstrumentUiInfo { get; private set; }
        /// <summary>
        /// Looked up from the main InstrumentDisplayForm at construction and null when that form is
        /// not available or for file and simulation forms; InUse reads its InUseBy.
        /// </summary>
        internal InstrumentUiDataItem UiDataItem { get; private set; }

        /// <summary>
        /// The one readings collection that the grid, live chart, save code and ReportsForm all
        /// share; its Data is bound directly as DataSource, so appends show up in bound views.
        /// Although readonly, the re-display constructors replace it, which C# allows inside
        /// constructors.
        /// </summary>
        private readonly RecorderReadings instrumentReadings = new RecorderReadings();
        internal RecorderReadings InstrumentReadings
        {
            get { return instrumentReadings; }
        }

        /// <summary>
        /// False while there are readings not yet written to disk: AddNewReading clears it,
        /// SaveDataFile sets it after a successful write, and the file-opened constructor starts it
        /// true. ShouldPromptToSaveDataFile relies on it for both the close prompt and the save
        /// guard.
        /// </summary>
        internal bool DataSaved { get; private set; }

        /// <summary>
        /// Display state shown by the waiting and progress bars; UpdateRecorderDisplayStatus maps
        /// instrument RecorderStatusCode values onto these.
        /// </summary>
        public enum RecorderDisplayStatus
        {
            WaitingForInstrument,
            Connecting,
            Downloading,
            Success,
            TimedOut,
            Canceled,
            Unknown
        }
        /// <summary>
        /// Written from both the worker thread and the UI thread;
        /// InvokeUpdateWaitingAndProgressBarsWithStatus reads it on the UI thread.
        /// </summary>
        private RecorderDisplayForm.RecorderDisplayStatus recorderDisplayCurrentStatus;

        /// <summary>
        /// Signature used by DownloadReadings to run PrepareForDownload on the UI thread through
        /// Invoke, passing the resolved instrument.
        /// </summary>
        public delegate void PrepareForDownloadDelegate(RecorderInstrument recorderInstrument);

        /// <summary>
        /// Set only by the simulation constructor; Load starts the simulated replay only when it
        /// differs from InstrumentType.None and InstrumentUiInfo is null.
        /// </summary>
        private readonly InstrumentType simulatedInstrumentType;

        /// <summary>
        /// Created in Load, running either DownloadReadings or AddSimulatedRealTimeReadings; it
        /// stays null for forms built from existing readings. InUse checks IsAlive and
        /// StopWorkerThread joins it.
        /// </summary>
        private System.Threading.Thread workerThread;
        /// <summary>
        /// volatile because StopWorkerThread sets it on a thread-pool task while the worker polls
        /// it between download steps and between simulated readings.
        /// </summary>
        private volatile bool stopThread;
        /// <summary>
        /// Makes the body of FormClosing run once, so a second closing event does not repeat the
        /// stop, prompt and session removal.
        /// </summary>
        private volatile bool closeHandled;
        /// <summary>
        /// FormClosing waits up to 10 seconds for this task before asking to save, then clears it.
        /// </summary>
        private Task saveDataFileTask;

        /// <summary>
        /// Join timeout in StopWorkerThread: 45 × 1000 = 45,000 ms before the worker is aborted.
        /// </summary>
        private const int ThreadStopTimeoutSeconds = 45;

        // Analysis and display
        private Func<double, double> calculateAverage;
        /// <summary>
        /// Running-mean closures from MakeNewAverager: calculateAverage takes each amps reading for
        /// infoPanelLabel7, and calculateKwhAverage takes every Varcorder kWh value, including the
        /// 0 of the first reading, for infoPanelLabel8. Init creates fresh ones per form.
        /// </summary>
        private Func<double, double> calculateKwhAverage;
        /// <summary>
        /// Sum of channel A plus channel B active energy over TMS readings received in
        /// AddNewReading, shown in infoPanelLabel4.
        /// </summary>
        private double totalKwhCalculated;
        /// <summary>
        /// Timestamp of the previous Varcorder reading during a live download; null until the first
        /// one arrives, which therefore gets 0 kWh because no elapsed time is known.
        /// </summary>
        private DateTime? lastReadingTimestamp;

        /// <summary>
        /// Target points per chart series, applied through GetSampleRate: 1,200 readings give a
        /// rate of 2, so indices 0, 2, … 1,198 are plotted, 600 points in all.
        /// </summary>
        private const int MaxPlotPoints = 500;
        /// <summary>
        /// Names used to look up chart areas in liveChartView.ChartAreas; the bottom area holds the
        /// power-factor series and its relabelled Y axis.
        /// </summary>
        private const string LiveChartMainAreaName = "ReadingsArea";
        private const string LiveChartBottomAreaName = "PowerFactorArea";

        /// <summary>
        /// Series fields kept so settings changes and later points can reach them; their meaning
        /// depends on instrument type: amps, kVARs and kWh for Varcorder, or voltage, current A and
        /// energy A for TMS.
        /// </summary>
        private System.Windows.Forms.DataVisualization.Charting.Series liveChartSeries1;
        private System.Windows.Forms.DataVisualization.Charting.Series liveChartSeries2;
        private System.Windows.Forms.DataVisualization.Charting.Series liveChartSeries3;
        /// <summary>
        /// Power-factor series, placed in the bottom chart area for Varcorder readings only.
        /// </summary>
        private System.Windows.Forms.DataVisualization.Charting.Series liveChartBottomSeries1;

        /// <summary>
        /// Property names on the reading classes, used both as chart Y members and as grid column
        /// FieldName values; they must match the reading properties exactly or the binding finds no
        /// data.
        /// </summary>
        private const string AmpsValueMember = "Reading";
        private const string KvarsValueMember = "Kilovars";
        private const string KwhValueMember = "Kwh";
        /// <summary>
        /// Y member of the power-factor series; AddNewLiveChartReading adds that series' points
        /// itself from the lead and lag values instead.
        /// </summary>
        private const string PowerFactorValueMember = "RawPowerFactor";
        private const string PowerFactorLeadValueMember = "PowerFactorLead";
        private const string PowerFactorLagValueMember = "PowerFactorLag";

        /// <summary>
        /// TMS reading property names; only voltage, current A and energy A are charted, while the
        /// grid shows all five.
        /// </summary>
        private const string TmsVoltageValueMember = "RmsVoltageChannel";
        private const string TmsCurrentAValueMember = "RmsCurrentChannelA";
        private const string TmsCurrentBValueMember = "RmsCurrentChannelB";
        private const string TmsEnergyAValueMember = "ActiveEnergyChannelA";
        private const string TmsEnergyBValueMember = "ActiveEnergyChannelB";

        /// <summary>
        /// True once both the grid and the chart have a data source; AddNewReading uses it to bind
        /// TMS downloads as soon as the first reading arrives.
        /// </summary>
        private bool DataSourcesSet => gridView.DataSource != null && this.liveChartView.DataSource != null;

        #endregion // DATA

        #region SIMULATION_CODE

        /// <summary>
        /// Returns test reading number index for the given type; for indexes past the end it wraps
        /// the index into range and builds a new reading whose timestamp is one reading interval
        /// after the last test reading. The test set needs at least two readings, because the
        /// interval is taken from the last two.
        /// </summary>
        public static SlapRecorderReading GetSimulatedReading(InstrumentType instrumentType, uint index)
        {
            try
            {
                // Test set chosen by instrument type, as in GetSimulatedReadings.
                RecorderReadings recorderReadings = GetSimulatedReadings(instrumentType);

                if (index >= recorderReadings.Data.Count)
                {
                    int lastIndex = recorderReadings.Data.Count - 1;

                    SlapRecorderReading oneReadingBack = recorderReadings.Data[lastIndex] as SlapRecorderReading;
                    if (oneReadingBack == null)
                    {
                        throw new TaltaTecUnexpectedNullValueException(nameof(oneReadingBack));
                    }

                    SlapRecorderReading twoReadingsBack = recorderReadings.Data[lastIndex - 1] as SlapRecorderReading;
                    if (twoReadingsBack == null)
                    {
                        throw new TaltaTecUnexpectedNullValueException(nameof(twoReadingsBack));
                    }

                    // Continue the timeline past the last simulated reading
                    TimeSpan readingInterval = oneReadingBack.Timestamp - twoReadingsBack.Timestamp;
                    // Example: if the last two test readings are at 10:00 and 10:05, the interval
                    // is 5 minutes and every wrapped reading is stamped 10:10.
                    DateTime timestamp = oneReadingBack.Timestamp.Add(readingInterval);

                    // Wraps the index: with 100 test readings, index 250 gives wraps = 2 and index
                    // 250 − 200 = 50.
                    int wraps = (int)index / recorderReadings.Data.Count;
                    index -= (uint)(recorderReadings.Data.Count * wraps);

                    SlapRecorderReading simulatedReading = recorderReadings.Data[(int)index] as SlapRecorderReading;
                    if (simulatedReading == null)
                    {
                        throw new TaltaTecUnexpectedNullValueException(nameof(simulatedReading));
                    }

                    // Varcorder copies keep amps and raw power factor with a new timestamp; the
                    // fourth constructor argument is passed as null.
                    if (instrumentType == InstrumentType.Varcorder9100)
                    {
                        VarcorderReading simulatedVarcorderReading = simulatedReading as VarcorderReading;
                        if (simulatedVarcorderReading == null)
                        {
                            throw new TaltaTecUnexpectedNullValueException(nameof(simulatedVarcorderReading));
                        }

                        return new VarcorderReading(timestamp, simulatedVarcorderReading.Reading,
                            simulatedVarcorderReading.RawPowerFactor, null);
                    }

                    // Any other type is cast to AmpereRecorderReading and rebuilt as an
                    // AmcorderReading with the new timestamp.
                    return new AmcorderReading(timestamp, ((AmpereRecorderReading)simulatedReading).Reading);
                }

                // Within range, the stored test object itself is returned rather than a copy; a
                // non-SLAP item yields null through the as cast.
                return recorderReadings.Data[(int)index] as SlapRecorderReading;
            }
            catch (Exception ex)
            {
                // Logged, then rethrown with its original stack so callers still see the failure.
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                throw;
            }
        }

        /// <summary>
        /// Varcorder9100 gets the Varcorder test set; every other type, TMS included, gets the
        /// Amcorder set.
        /// </summary>
        private static RecorderReadings GetSimulatedReadings(InstrumentType instrumentType)
        {
            RecorderReadings recorderReadings = instrumentType == InstrumentType.Varcorder9100
                ? TestData.VarcorderTestReadings
                : TestData.AmcorderTestReadings;

            return recorderReadings;
        }

    #pragma warning disable 162
        /// <summary>
        /// Worker-thread replay of test readings that feeds them through the same AddNewReading
        /// path a real download uses, pausing between readings so progress and chart update
        /// visibly. UI work goes through Invoke, which blocks the worker until the UI thread has
        /// finished each step.
        /// </summary>
        private void AddSimulatedRealTimeReadings()
        {
            // First simulated form in the process traces the warning; later ones skip it.
            if (!warnedAboutTestCode)
            {
                warnedAboutTestCode = true;
                TaltaTecTrace.TraceWarning("TEST CODE");
            }

            RecorderReadings recorderReadings = GetSimulatedReadings(simulatedInstrumentType);

            if (simulatedInstrumentType == InstrumentType.Varcorder9100)
            {
                // Simulate the request for the nominal phase to ground voltage
                // on a background thread since it will necessarily block the
                // main UI thread until a valid value is returned or the request
                // times out.
                Task.Factory.StartNew(VoltageRequestForm.RequestNominalPhaseToGroundVoltage);
            }

            // Copy the header info
            RecorderInstrument.CopyInstrumentReadingsHeaderInfo(recorderReadings, this.InstrumentReadings);

            // Example: a test set of 1,000 readings is cut to 589; one of 300 is replayed in full.
            int totalReadings = Math.Min(NumberOfDownloadedReadingsToSimulate, recorderReadings.Data.Count);

            // Set this in advance for the progress display
            this.InstrumentReadings.TotalReadings = (uint)totalReadings;

            // Runs on the UI thread and completes before the worker continues, so the chart series
            // exist before the first reading is plotted.
            Invoke(new MethodInvoker(
            () =>
            {
                try
                {
                    this.stopButton.Visible = true;
                    this.saveButton.Enabled = false;

                    recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.Connecting;
                    // Already on the UI thread here, so this updates the bars directly.
                    InvokeUpdateWaitingAndProgressBarsWithStatus();

                    InstrumentReadings.ReadingsInstrumentName = recorderReadings.ReadingsInstrumentName;
                    InstrumentReadings.ReadingsInstrumentDescription = recorderReadings.ReadingsInstrumentDescription;
                    InstrumentReadings.ReadingsInstrumentType = recorderReadings.ReadingsInstrumentType;
                    // Chart series must be created before AddNewLiveChartReading adds points,
                    // since it writes to the series fields.
                    InitializeLiveChart(recorderReadings.ReadingsInstrumentType);
                    InstrumentReadings.ReadingsNominalPhaseToGroundVoltage
                        = TaltaTecConfiguration.NominalPhaseToGroundVoltage;
                    // Start time recorded on the UI thread just before the connecting pause
                    // begins.
                    InstrumentReadings.DownloadStartTime = DateTime.Now;
                }
                catch(Exception ex)
                {
                    // Logged and swallowed so the worker still goes on to replay the readings.
                    TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                }
            }));

            // Simulate connecting...
            System.Threading.Thread.Sleep(ConnectingToInstrumentWait);

            // Set from the worker; the call that follows marshals the bar update onto the UI
            // thread.
            recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.Downloading;
            InvokeUpdateWaitingAndProgressBarsWithStatus();

            // Declared outside the loop so its final value tells how many readings were emitted
            // before a stop request.
            int t;
            // Ends after the last reading or as soon as StopWorkerThread sets stopThread.
            for (t = 0; (t < totalReadings) && !this.stopThread; t++)
            {
                SlapRecorderReading newReading = recorderReadings.Data[t] as SlapRecorderReading;

                if (newReading == null)
                {
                    throw new TaltaTecUnexpectedNullValueException(nameof(newReading));
                }

                // A fresh local for the lambda, since t is a single variable shared by all
                // iterations.
                int index = t;

                Invoke(new MethodInvoker(
                () =>
                {
                    try
                    {
                        // Totals are known up front here, so UpdateProgress shows a determinate
                        // bar from the first reading.
                        AddNewReading(newReading, (uint)totalReadings, (uint)index);
                    }
                    catch (Exception ex)
                    {
                        TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                    }
                })); 

                // Simulate the time to download each reading
                System.Threading.Thread.Sleep(WaitBetweenReadings);
            }

            // A stop request marks the test readings object from GetSimulatedReadings and the
            // display status as canceled.
            if (this.stopThread)
            {
                recorderReadings.Status = RecorderStatusCode.Canceled;
                recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.Canceled;
            }

            // Example: stopping after 120 of 589 readings leaves t = 120, so status is Canceled; a
            // full run leaves t = 589 and status Success.
            bool timedOut = t < totalReadings;
            RecorderStatusCode status = timedOut ? RecorderStatusCode.Canceled : RecorderStatusCode.Success;

            // Display status is set on the worker thread before the final UI update is queued.
            UpdateRecorderDisplayStatus(status);

            Invoke(new MethodInvoker(
            () =>
            {
                // No instrument is passed, so the alert uses the unknown-instrument name resource.
                UpdateUiAfterDownload(this.InstrumentReadings, null, status);
            })); 
        }
    #pragma warning restore 162
        #endregion // SIMULATION_CODE

        #region CONSTRUCTORS

        /// <summary>
        /// Simulation form: Load starts AddSimulatedRealTimeReadings when the type is not None.
        /// </summary>
        public RecorderDisplayForm(InstrumentType simulatedInstrumentType)
        {
            this.simulatedInstrumentType = simulatedInstrumentType;
            Init();
        }

        /// <summary>
        /// Download form: Load starts DownloadReadings because InstrumentUiInfo is set.
        /// </summary>
        internal RecorderDisplayForm([NotNull] InstrumentUiElement instrumentUiInfo)
        {
            if (instrumentUiInfo == null)
            {
                throw new ArgumentNullException(nameof(instrumentUiInfo));
            }

            InstrumentUiInfo = instrumentUiInfo;

            // Null when InstrumentDisplayForm has no instance; InUse then depends only on the
            // worker thread.
            UiDataItem = InstrumentDisplayForm.GetInstance?.GetInstrumentUiDataItemFromUiElement(
                this.InstrumentUiInfo);

            Init();
        }

        // Re-display a reading data in a new form
        internal RecorderDisplayForm([NotNull] RecorderReadings newReadings, TimeSpan newTimeInterval)
        {
            // Re-display constructor: builds a new form over copies of the source header and a
            // re-sampled Data list, so the source form keeps its own collection. The data is
            // unsaved, so closing prompts to save.
            if (newReadings == null)
            {
                throw new ArgumentNullException(nameof(newReadings));
            }
            // Non-positive intervals are rejected before any control is created.
            if (newTimeInterval.TotalSeconds <= 0)
            {
                throw new ArgumentNullException(nameof(newTimeInterval));
            }

            // Init runs InitializeComponent, so it must come before any access to controls below.
            Init();
            
            recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.Success;
            InvokeUpdateWaitingAndProgressBarsWithStatus();

            // Re-sampled data starts as unsaved: saving is enabled and DataSaved is false.
            newTimeIntervalButton.Visible = newTimeIntervalButton.Enabled = true;
            saveButton.Enabled = true;
            DataSaved = false;

            // Fresh collection with the header fields copied; Data is filled from
            // DownsampleReadings right after.
            instrumentReadings = new RecorderReadings
            {
                Instrument = newReadings.Instrument,
                ReadingsFileName = newReadings.ReadingsFileName,
                ReadingsFileSaveTime = newReadings.ReadingsFileSaveTime,
                ReadingsInstrumentDescription = newReadings.ReadingsInstrumentDescription,
                ReadingsInstrumentName = newReadings.ReadingsInstrumentName,
                ReadingsInstrumentSerial = newReadings.ReadingsInstrumentSerial,
                ReadingsInstrumentType = newReadings.ReadingsInstrumentType,
                ReadingsNominalPhaseToGroundVoltage = newReadings.ReadingsNominalPhaseToGroundVoltage,
                Status = newReadings.Status,
                DownloadStartTime = newReadings.DownloadStartTime,
                DownloadEndTime = newReadings.DownloadEndTime
            };

            // TotalReadings matches the number kept, so chart thinning below uses the re-sampled
            // count.
            InstrumentReadings.Data = DownsampleReadings(newReadings, newTimeInterval);
            InstrumentReadings.TotalReadings = (uint)InstrumentReadings.Data.Count;

            // Series must exist before SetDataSources binds the chart and before points are added.
            this.InitializeLiveChart(this.InstrumentReadings.ReadingsInstrumentType);
            this.SetDataSources();

            // Non-negotiable ordering of operations here - we cannot add data to the chart
            // after the data source has been set, so prevent these changes from taking effect
            // until we're done
            this.liveChartView.DataSource = null;

            // Points are added to the series by hand, each through AddNewLiveChartReading, which
            // thins them to about MaxPlotPoints.
            for (int t = 0; t < InstrumentReadings.Data.Count; t++)
            {
                this.AddNewLiveChartReading(this.InstrumentReadings, (uint) InstrumentReadings.Data.Count, (uint) t);
            }

            // Count with group separators in the current culture, for example 12345 as "12,345"
            // under English formatting.
            this.infoPanelLabel6.Text = InstrumentReadings.Data.Count.ToString("#,##0");
            this.infoPanelLabel1.Text = InstrumentReadings.ReadingsInstrumentName ?? string.Empty;
            this.infoPanelLabel2.Text = InstrumentReadings.ReadingsInstrumentDescription ?? string.Empty;

            string name = InstrumentReadings.ReadingsInstrumentName ?? string.Empty;
            string interval = Utilities.CreateIntervalString((int)newTimeInterval.TotalSeconds);
            // The name plus the interval text becomes the file name, which SetTitle then uses as
            // the window title because Data is non-empty.
            InstrumentReadings.ReadingsFileName = $"{name}: {interval}";
            // The instrument name is replaced too, so the save dialog's default file name and the
            // CSV and workbook headers carry the interval as well.
            this.instrumentReadings.ReadingsInstrumentName = InstrumentReadings.ReadingsFileName;

            this.infoPanelLabel1.Text = InstrumentReadings.ReadingsFileName;

            // The kWh average label stays hidden unless the Varcorder branch below fills it.
            this.infoPanelLabel8.Visible = this.infoPanelLabel8Title.Visible = false;

            this.infoPanelLabel3.Text = string.Empty;
            if (InstrumentReadings.ReadingsInstrumentSerial != null)
            {
                this.infoPanelLabel3.Text = InstrumentReadings.ReadingsInstrumentSerial;
            }

            // The info table is hidden and the chart fills the space.
            this.InstrumentInfoTableLayoutPanel.Visible = false;

            this.liveChartView.Dock = DockStyle.Fill;

            if (this.instrumentReadings.ReadingsInstrumentType != InstrumentType.Tms)
            {
                // Average of the amps values, counting readings that are not AmpereRecorderReading
                // as 0.0; Enumerable.Average throws if Data is empty.
                var overallAverage 
                    = this.InstrumentReadings.Data.Select(r => (r as AmpereRecorderReading)?.Reading ?? 0.0).Average();

                this.infoPanelLabel7.Text = overallAverage.ToString("N1");

                // Log and sample interval text is only available when the source readings still
                // hold a SLAP instrument.
                if (newReadings.Instrument != null)
                {
                    SlapRecorderConfiguration configuration = newReadings.Instrument.Configuration as SlapRecorderConfiguration;
                    if (configuration != null)
                    {
                        this.infoPanelLabel4.Text = configuration.LogIntervalString;
                        this.infoPanelLabel5.Text = configuration.SampleIntervalString;
                    }
                }
            }

            SetTitle();

            // First and last timestamps shown in invariant culture, so the format does not depend
            // on the user's locale.
            if (InstrumentReadings.Data.Count > 0)
            {
                RecorderReading firstReading = InstrumentReadings.Data[0] as RecorderReading;
                if (firstReading != null)
                {
                    this.infoPanelLabel9.Text =
                        firstReading.Timestamp.ToString(CultureInfo.InvariantCulture);
                }

                RecorderReading lastReading = InstrumentReadings.Data[InstrumentReadings.Data.Count - 1] as RecorderReading;

                if (lastReading != null)
                {
                    this.infoPanelLabel10.Text
                        = lastReading.Timestamp.ToString(CultureInfo.InvariantCulture);
                }

                // Varcorder kWh is recomputed from amps, the stored nominal voltage and power
                // factor; it needs the voltage saved with the readings.
                if (this.instrumentReadings.ReadingsInstrumentType == InstrumentType.Varcorder9100
                    && this.InstrumentReadings.ReadingsNominalPhaseToGroundVoltage.HasValue)
                {
                    double overallKwhAverage = 0;

                    // Calculate KWH if that information wasn't downloaded
                    var nextCalculateAverage = MakeNewAverager();

                    // Holds the previous Varcorder timestamp; the first reading only seeds it.
                    DateTime? previousReadingTimestamp = null;

                    // Fill new KWH values in the data set
                    foreach (var varcorderReading in this.instrumentReadings.Data)
                    {
                        if (varcorderReading is VarcorderReading varcorderReading1)
                        {
                            double insufficientData = 0;
                            if (!previousReadingTimestamp.HasValue)
                            {
                                // Do nothing - can't know Kwh without two readings / a time
                                previousReadingTimestamp = varcorderReading1.Timestamp;
                            }
                            else
                            {
                                // Calculate hours since last reading
                                TimeSpan hoursSinceLast = varcorderReading1.Timestamp - previousReadingTimestamp.Value;
                                // Fractional hours, for example 15 minutes gives 0.25.
                                double elapsedHours = hoursSinceLast.TotalHours;

                                // Calculate Kwh from current, voltage, and pf
                                double currentKw = varcorderReading1.Reading
                                                   * this.InstrumentReadings.ReadingsNominalPhaseToGroundVoltage.Value
                                                   * Math.Abs(varcorderReading1.RawPowerFactor) / 1000;

                                // Identical or backwards timestamps give 0 instead of a negative
                                // energy.
                                insufficientData = elapsedHours > 0 ? currentKw * elapsedHours : 0;

                                // set last reading to this one
                                previousReadingTimestamp = varcorderReading1.Timestamp;

                            }

                            // Written back into the reading, so the grid's kWh column and later
                            // saves show it.
                            varcorderReading1.Kwh = insufficientData;

                            // Update the average
                            if (insufficientData > 0)
                            {
                                // Only positive values enter this average, so the seeding 0 of the
                                // first reading is left out.
                                overallKwhAverage = nextCalculateAverage(insufficientData);
                            }
                        }
                    }

                    this.infoPanelLabel8.Visible = this.infoPanelLabel8Title.Visible = true;
                    // Shown with no decimals, for example 0.27 as "0".
                    this.infoPanelLabel8.Text = overallKwhAverage.ToString("#,##0");
                }
            }
        }

        /// <summary>
        /// Re-samples TMS readings to newTimeInterval: the first valid reading's time is rounded up
        /// to the interval to find the start, the first reading at or after it is kept as is, and
        /// later readings are grouped until one lies at least newTimeInterval past the last output.
        /// Each group yields one reading with energy summed and RMS values averaged, stamped with
        /// the closing reading's time; a trailing partial group produces nothing. Every element
        /// must be a TmsReading.
        /// </summary>
        [NotNull]
        private static BindingList<object> DownsampleReadings(RecorderReadings newReadings,
            TimeSpan newTimeInterval)
        {
            BindingList<object> newReadingsData = new BindingList<object>();

            TaltaTecTrace.TraceDebug("Finding first valid reading");

            // Used only to find the start time; a null entry or a non-RecorderReading item is
            // skipped by ValidReading.
            RecorderReading firstReading = null;

            for (int t = 0; t < newReadings.Data.Count; t++)
            {
                RecorderReading candidateReading = newReadings.Data[t] as RecorderReading;
                if (ValidReading(candidateReading))
                {
                    TaltaTecTrace.TraceDebug("Found valid reading at index = {0}", t);
                    firstReading = candidateReading;
                
                    break;
                }

                TaltaTecTrace.TraceDebug("Skipping invalid reading at index = {0}", t);
            }

            // Thrown when Data is empty or no entry passes ValidReading.
            if (firstReading == null)
            {
                 throw new TaltaTecUnexpectedNullValueException(nameof(firstReading));
            }

            // Example with 15-minute interval and readings every 5 minutes from 10:02: start is
            // 10:15, so 10:02, 10:07 and 10:12 are dropped and 10:17 becomes the first output.
            DateTime newIntervalStartTime = RoundDate(firstReading.Timestamp, (int)newTimeInterval.TotalMinutes);
            // Serves only as a marker that the start reading has been found.
            TmsReading previousReading = null;
            // Timestamp of the last output reading; each new group is measured from it.
            DateTime lastSampleTime = DateTime.MinValue;

            // Running group totals, reset each time a reading is emitted.
            uint count = 0;
            double activeEnergyA = 0;
            double activeEnergyB = 0;
            double rmsCurrentChannelA = 0;
            double rmsCurrentChannelB = 0;
            double rmsVoltageChannel = 0;
           
            for (int t = 0; t < newReadings.Data.Count; t++)
            {
                // Unlike the first scan, this loop throws on any non-TMS entry, so only TMS
                // readings can be re-sampled.
                TmsReading currentReading = newReadings.Data[t] as TmsReading;
                if (currentReading == null)
                {
                    throw new TaltaTecUnexpectedNullValueException(nameof(currentReading));
                }

                if (previousReading == null)
                {
                    // Find starting point
                    if (currentReading.Timestamp >= newIntervalStartTime)
                    {
                        // We've found the start
                        newReadingsData.Add(currentReading);
                        lastSampleTime = currentReading.Timestamp;
                        previousReading = currentReading;
                    }
                    // Readings before the start time never enter a group.
                    continue; // skip all the rest before the start time
                }

                // Works on a copy, so the accumulated values are written to a new object rather
                // than into the source readings.
                var newReading = TmsReading.FromReading(currentReading);

                count++;
                // Energy is summed across the group because interval energies add up, while
                // currents and voltage are averaged below.
                activeEnergyA += newReading.ActiveEnergyChannelA;
                activeEnergyB += newReading.ActiveEnergyChannelB;
                rmsCurrentChannelA += newReading.RmsCurrentChannelA;
                rmsCurrentChannelB += newReading.RmsCurrentChannelB;
                rmsVoltageChannel += newReading.RmsVoltageChannel;

                // Continuing the example: 10:22, 10:27 and 10:32 are accumulated, and at 10:32 −
                // 10:17 = 15 minutes the group is emitted stamped 10:32.
                if ((currentReading.Timestamp - lastSampleTime) >= newTimeInterval)
                {
                    newReading.TmsTimestamp = currentReading.TmsTimestamp;
                    newReading.Timestamp = currentReading.Timestamp;
                    newReading.SystemInformation = currentReading.SystemInformation;
                    newReading.ActiveEnergyChannelA = activeEnergyA;
                    newReading.ActiveEnergyChannelB = activeEnergyB;
                    // count is at least 1 here, since it was incremented for this reading.
                    newReading.RmsCurrentChannelA = rmsCurrentChannelA / count;
                    newReading.RmsCurrentChannelB = rmsCurrentChannelB / count;
                    newReading.RmsVoltageChannel = rmsVoltageChannel / count;

                    // Add the average of the group as the reading
                    newReadingsData.Add(newReading);
                    lastSampleTime = newReading.Timestamp;

                    // Reset values
                    count = 0; // restart averaging
                    activeEnergyA = 0;
                    activeEnergyB = 0;
                    rmsCurrentChannelA = 0;
                    rmsCurrentChannelB = 0;
                    rmsVoltageChannel = 0;
                }
            }

            // Readings after the last emitted sample that did not reach a full interval are not
            // included.
            return newReadingsData;
        }

        /// <summary>
        /// Incremental mean truncated to uint: with previous average 10, count 3 and new value 16,
        /// avg = 10 + (16 − 10) / 3 = 12.
        /// </summary>
        internal uint CalculateAverage(uint previousAverage, int count, uint newNum)
        {
            double avg = previousAverage;
            double newSum = newNum;
            avg += (newSum - avg) / count;
            return (uint) avg;
        }

        /// <summary>
        /// Constructor for readings loaded from a file: it shows the caller's collection itself,
        /// starts as saved with saving disabled, and takes serial and intervals from fileHeader
        /// when one is given.
        /// </summary>
        internal RecorderDisplayForm([NotNull] RecorderReadings newReadings,
            [CanBeNull] InstrumentDataFileHeader fileHeader = null)
        {
            if (newReadings == null)
            {
                throw new ArgumentNullException(nameof(newReadings));
            }

            Init();
            
            recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.Success;
            InvokeUpdateWaitingAndProgressBarsWithStatus();

            // File forms show the bottom panel with the split container filling it.
            this.bottomPanel.Visible = true;
            this.radSplitContainer.Dock = DockStyle.Fill;

            this.newTimeIntervalButton.Visible = this.newTimeIntervalButton.Enabled = true;
            this.saveButton.Enabled = false;
            DataSaved = true;
            // The caller's collection is used directly, so the kWh values filled in below are
            // written into those same reading objects.
            this.instrumentReadings = newReadings;

            this.InitializeLiveChart(this.instrumentReadings.ReadingsInstrumentType);
            // Grid and chart are bound before the loop; the chart's source is cleared right after
            // so the points added below are not replaced by a data binding.
            this.SetDataSources();

            // Non-negotiable ordering of operations here - we cannot add data to the chart
            // after the data source has been set, so prevent these changes from taking effect
            // until we're done
            this.liveChartView.DataSource = null;

            // Every stored reading goes through AddNewLiveChartReading, which plots about
            // MaxPlotPoints of them.
            for (int t = 0; t < this.InstrumentReadings.Data.Count; t++)
            {
                this.AddNewLiveChartReading(this.InstrumentReadings, (uint)this.InstrumentReadings.Data.Count, (uint)t);
            }

            this.infoPanelLabel6.Text = this.InstrumentReadings.Data.Count.ToString("#,##0");
            this.infoPanelLabel1.Text = this.InstrumentReadings.ReadingsInstrumentName ?? string.Empty;
            this.infoPanelLabel2.Text = this.InstrumentReadings.ReadingsInstrumentDescription ?? string.Empty;

            this.infoPanelLabel8.Visible = this.infoPanelLabel8Title.Visible = false;

            this.infoPanelLabel3.Text = string.Empty;
            // The serial from the file header wins; the readings' own serial is the fallback.
            if (fileHeader != null && fileHeader.Serial != null)
            {
                this.infoPanelLabel3.Text = fileHeader.Serial;
            }
            else if (this.InstrumentReadings.ReadingsInstrumentSerial != null)
            {
                this.infoPanelLabel3.Text = this.InstrumentReadings.ReadingsInstrumentSerial;
            }
            
            // TMS files keep the info table and let the chart fill the space.
            if (this.instrumentReadings.ReadingsInstrumentType == InstrumentType.Tms)
            {
                InstrumentInfoTableLayoutPanel.Visible = true;
                this.liveChartView.Dock = DockStyle.Fill;
            }
            else
            {
                // Average of amps, counting non-ampere readings as 0.0; Enumerable.Average throws
                // if Data is empty.
                var overallAverage = this.InstrumentReadings.Data.Select(
                    r => (r as AmpereRecorderReading)?.Reading ?? 0.0).Average();

                this.infoPanelLabel7.Text = overallAverage.ToString("N1");

                // Interval strings are shown exactly as stored in the file header.
                if (fileHeader != null)
                {
                    this.infoPanelLabel4.Text = fileHeader.LogInterval;
                    this.infoPanelLabel5.Text = fileHeader.SampleInterval;
                }

                InstrumentInfoTableLayoutPanel.Visible = true;
            }

            if (this.InstrumentReadings.Data.Count > 0)
            {
                RecorderReading firstReading = this.InstrumentReadings.Data[0] as RecorderReading;
                if (firstReading != null)
                {
                    this.infoPanelLabel9.Text =
                        firstReading.Timestamp.ToString(CultureInfo.InvariantCulture);
                }

                RecorderReading lastReading = this.InstrumentReadings.Data[this.InstrumentReadings.Data.Count - 1] as RecorderReading;

                if (lastReading != null)
                {
                    this.infoPanelLabel10.Text
                       = lastReading.Timestamp.ToString(CultureInfo.InvariantCulture);
                }

                // Same kWh recomputation as in the re-display constructor, using the voltage
                // stored with the readings.
                if (this.instrumentReadings.ReadingsInstrumentType == InstrumentType.Varcorder9100
                    && this.InstrumentReadings.ReadingsNominalPhaseToGroundVoltage.HasValue)
                {
                    double overallKwhAverage = 0;

                    // Calculate KWH if that information wasn't downloaded
                    var nextCalculateAverage = MakeNewAverager();

                    DateTime? previousReadingTimestamp = null;

                    // Fill new KWH values in the data set
                    foreach (var varcorderReading in this.instrumentReadings.Data)
                    {
                        if (varcorderReading is VarcorderReading varcorderReading1)
                        {
                            // Stays 0 for the first Varcorder reading, which only seeds the
                            // timestamp.
                            double validData = 0;
                            if (!previousReadingTimestamp.HasValue)
                            {
                                // Do nothing - can't know Kwh without two readings / a time
                                previousReadingTimestamp = varcorderReading1.Timestamp;
                            }
                            else
                            {
                                // Calculate hours since last reading
                                TimeSpan hoursSinceLast = varcorderReading1.Timestamp - previousReadingTimestamp.Value;
                                double elapsedHours = hoursSinceLast.TotalHours;

                                // Calculate Kwh from current, voltage, and pf
                                double currentKw = varcorderReading1.Reading
                                                   * this.InstrumentReadings.ReadingsNominalPhaseToGroundVoltage.Value
                                                   * Math.Abs(varcorderReading1.RawPowerFactor) / 1000;

                                // Zero or negative elapsed time yields 0 kWh, and that value is
                                // left out of the average.
                                validData = elapsedHours > 0 ? currentKw * elapsedHours : 0;

                                // set last reading to this one
                                previousReadingTimestamp = varcorderReading1.Timestamp;

                            }

                            varcorderReading1.Kwh = validData;

                            // Update the average
                            if (validData > 0)
                            {
                                // Only positive kWh values update the average.
                                overallKwhAverage = nextCalculateAverage(validData);
                            }
                        }
                    }

                    this.infoPanelLabel8.Visible = this.infoPanelLabel8Title.Visible = true;
                    this.infoPanelLabel8.Text = overallKwhAverage.ToString("#,##0");

                    // Inside this branch the type is Varcorder9100, so labels 6 to 8 and their
                    // titles are hidden right after the kWh average is written, matching the
                    // layout UpdateHeaderBinding uses for SLAP instruments.
                    if (this.instrumentReadings.ReadingsInstrumentType == InstrumentType.Varcorder9100
                        || this.instrumentReadings.ReadingsInstrumentType == InstrumentType.Amcorder9200)
                    {
                        this.infoPanelLabel6Title.Visible = false;
                        this.infoPanelLabel7Title.Visible = false;
                        this.infoPanelLabel8Title.Visible = false;
                        this.infoPanelLabel6.Visible = false;
                        this.infoPanelLabel7.Visible = false;
                        this.infoPanelLabel8.Visible = false;
                    }
                }
            }
        }

        #endregion // CONSTRUCTORS

        #region STATUS_AND_PROGRESS
        /// <summary>
        /// True while the worker is running, or while the main form's data item reports that
        /// something is using this instrument.
        /// </summary>
        internal bool InUse
        {
            get
            {
                if ((workerThread != null) && workerThread.IsAlive)
                {
                    return true;
                }

                return (UiDataItem?.InUseBy != null);
            }
        }

        internal RecorderDisplayForm.RecorderDisplayStatus RecorderDisplayCurrentStatus
        {
            get { return recorderDisplayCurrentStatus; }
        }

        /// <summary>
        /// Safe to call from any thread: from the worker it blocks on Invoke until the bars are
        /// updated, and on the UI thread it updates them directly.
        /// </summary>
        private void InvokeUpdateWaitingAndProgressBarsWithStatus()
        {
            if (InvokeRequired)
            {
               Invoke(new MethodInvoker(() => { UpdateWaitingAndProgressBarsWithStatus(RecorderDisplayCurrentStatus);}));
            }
            else
            {
                UpdateWaitingAndProgressBarsWithStatus(RecorderDisplayCurrentStatus);
            }
        }

        /// <summary>
        /// Sets both bars' text to the enum name, then gives the waiting bar a localized message
        /// for the waiting and connecting states. Downloading leaves the bars as they are, so
        /// UpdateProgress switches to the progress bar once readings arrive; every final state
        /// shows the progress bar.
        /// </summary>
        private void UpdateWaitingAndProgressBarsWithStatus(RecorderDisplayForm.RecorderDisplayStatus status)
        {
            try
            {
                this.progressBar.Text = this.waitingBar.Text = status.ToString();

                switch (status)
                {
                    case RecorderDisplayForm.RecorderDisplayStatus.WaitingForInstrument:
                        this.waitingBar.Text = TaltaTec.Properties.Resources.RecorderDisplayForm_WaitingBar_Waiting_for_instrument;
                        ShowWaitingBar(true);
                        break;

                    case RecorderDisplayForm.RecorderDisplayStatus.Connecting:
                        this.waitingBar.Text = TaltaTec.Properties.Resources.RecorderDisplayForm_WaitingBar_Connecting_to_instrument;
                        ShowWaitingBar(true);
                        break;

                    case RecorderDisplayForm.RecorderDisplayStatus.Downloading:
                        this.waitingBar.Text = TaltaTec.Properties.Resources.RecorderDisplayForm_WaitingBar_Starting_download;
                        break;

                    case RecorderDisplayForm.RecorderDisplayStatus.Success:
                    case RecorderDisplayForm.RecorderDisplayStatus.TimedOut:
                    case RecorderDisplayForm.RecorderDisplayStatus.Canceled:
                    case RecorderDisplayForm.RecorderDisplayStatus.Unknown:
                        ShowWaitingBar(false);
                        break;
               
                }
            }
            catch (Exception ex)
            {
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
            }
        }

        /// <summary>
        /// Exactly one of the two bars is visible at a time.
        /// </summary>
        private void ShowWaitingBar(bool show)
        {
            this.waitingBar.Visible = show;
            this.progressBar.Visible = !show;
        }

        private void InitializeWaitingAndProgressBars()
        {
            // Progress starts at 0 before the first status is shown.
            this.progressBar.Value1 = 0;
            InvokeUpdateWaitingAndProgressBarsWithStatus();
        }

        /// <summary>
        /// Shows download progress: an unknown total (0) keeps the spinning waiting bar with a
        /// count, while a known total switches to the progress bar. Example: 150 of 600 gives 0.25,
        /// so Value1 = 25.
        /// </summary>
        private void UpdateProgress(uint totalAvailable, uint totalComplete)
        {
            if (totalAvailable == 0)
            {
                // Unknown total
                this.waitingBar.Text = string.Format(TaltaTec.Properties.Resources.RecorderDisplayForm__0__downloaded, string.Format("{0:n0}", totalComplete));
                return;

            }

            // The first reading with a known total flips from the waiting bar to the progress bar.
            if (!this.progressBar.Visible)
            {
                // Assume we need to switch from waiting (indeterminate progress) to
                // a progress bar (determinate progress)
                ShowWaitingBar(false);
            }

            double percent = (double)totalComplete / (double)totalAvailable;
            this.progressBar.Value1 = (int)(percent * 100.0);

            // Use this string format to agree with defined localization strings - using same style as the SLCal UI
            this.progressBar.Text = string.Format(TaltaTec.Properties.Resources.ProgressBarDownloadStatusFormatString, string.Format("{0:n0}", totalComplete), string.Format("{0:n0}", totalAvailable));
        }

        /// <summary>
        /// Ties the spinner animation to visibility, so ShowWaitingBar starts and stops it without
        /// extra calls.
        /// </summary>
        private void waitingBar_VisibleChanged(object sender, EventArgs e)
        {
            if (this.waitingBar.Visible)
            {
                this.waitingBar.StartWaiting();
                return;
            }

            this.waitingBar.StopWaiting();
        }

        #endregion

        #region INITIALIZATION

        /// <summary>
        /// Shared setup for every constructor: it resets the averagers and kWh total, creates the
        /// controls, blanks the info labels and prepares the bars and grid. Anything that touches
        /// controls must run after it.
        /// </summary>
        private void Init()
        {
            calculateAverage = MakeNewAverager();
            calculateKwhAverage = MakeNewAverager();
            totalKwhCalculated = 0;

            InitializeComponent();

            this.infoPanelLabel7.Text = string.Empty;
            this.infoPanelLabel6.Text = string.Empty;
            this.infoPanelLabel5.Text = string.Empty;
            this.infoPanelLabel4.Text = string.Empty;
            this.infoPanelLabel3.Text = string.Empty;
            this.infoPanelLabel2.Text = string.Empty;
            this.infoPanelLabel1.Text = string.Empty;
            this.infoPanelLabel9.Text = string.Empty;
            this.infoPanelLabel10.Text = string.Empty;

            InitializeWaitingAndProgressBars();
            InitializeGridView();
        }

        /// <summary>
        /// Returns a closure with its own average and count that updates the mean one value at a
        /// time without storing a sum: feeding 4, 8, 6 returns 4, 6, 6.
        /// </summary>
        private static Func<double, double> MakeNewAverager()
        {
            double average = 0;
            int count = 0;

            return x =>
            {
                count++;
                average += (x - average) / count;
                return average;
            };
        }

        private void RecorderDisplayForm_Load(object sender, EventArgs e)
        {
            // A worker fills an empty Data only for the download constructor (InstrumentUiInfo set)
            // and for the debug menu's simulated download, which replays test readings; an opened
            // file with no readings gets none.
            if (InstrumentUiInfo != null)
            {
                // A real download on a dedicated thread, because it blocks on the transport and on
                // Invoke calls.
                workerThread = new System.Threading.Thread(DownloadReadings);
            }
            else if (simulatedInstrumentType != InstrumentType.None)
            {
                workerThread = new System.Threading.Thread(AddSimulatedRealTimeReadings);
            }

            SetTitle();

            // A worker runs only when there is nothing to show yet; readings already passed in are
            // registered with ReportsForm at once, while downloads register in
            // UpdateUiAfterDownload.
            if (InstrumentReadings.Data.Count == 0 && workerThread != null)
            {
                workerThread.Start();

                // Spins until the thread is alive so InUse reports true as soon as Load returns.
                do
                {
                    System.Threading.Thread.Sleep(1);
                }
                while (!workerThread.IsAlive);
            }
            else
            {
                NotifyReportsView();
            }

            // The static settings object holds this handler until FormClosing removes it.
            TaltaTec.Properties.Settings.Default.PropertyChanged += HandleSettingsChange;

            // Re-sampling is offered only for TMS readings.
            if (instrumentReadings.ReadingsInstrumentType != InstrumentType.Tms)
            {
                this.newTimeIntervalButton.Enabled = false;
                this.newTimeIntervalButton.Visible = false;
            }
        }

        /// <summary>
        /// Registers the readings with ReportsForm only when there is data; FormClosing removes the
        /// same object under the same condition.
        /// </summary>
        private void NotifyReportsView()
        {
            if (instrumentReadings?.Data != null && instrumentReadings.Data.Count > 0)
            {
                ReportsForm.AddSession(instrumentReadings);
            }
        }

        /// <summary>
        /// Title precedence: the readings' file name when data exists, otherwise the instrument
        /// plus the current time, otherwise the simulated type plus the current time. The worker
        /// thread is named once from the title, since .NET allows a thread's Name to be set only
        /// once.
        /// </summary>
        private void SetTitle()
        {
            if (InstrumentReadings?.Data != null && InstrumentReadings.Data.Count > 0
                && !string.IsNullOrEmpty(InstrumentReadings.ReadingsFileName))
            {
                Text = InstrumentReadings.ReadingsFileName;
            }
            else if (InstrumentUiInfo != null)
            {
                Text = string.Format("{0} {1}", InstrumentUiInfo, DateTime.Now);
            }
            else
            {
                Text = string.Format("{0} {1}", simulatedInstrumentType, DateTime.Now);
            }

            if (workerThread != null && string.IsNullOrEmpty(workerThread.Name))
            {
                workerThread.Name = string.Format("RecDis:{0}", Text);
            }
        }

        /// <summary>
        /// Fills the info panel from the live instrument configuration, using one layout for SLAP
        /// recorders and another for TMS; any other configuration type throws.
        /// </summary>
        private void UpdateHeaderBinding(RecorderInstrument recorderInstrument)
        {
            if (recorderInstrument?.Configuration == null)
            {
                throw new TaltaTecUnexpectedNullValueException("recorderInstrument OR recorderInstrument.Configuration");
            }

            this.infoPanelLabel1Title.Text = "Name:";
            this.infoPanelLabel1.Text = recorderInstrument.Configuration.InstrumentName;
            this.infoPanelLabel2Title.Text = "Description:";
            this.infoPanelLabel2.Text = recorderInstrument.Configuration.InstrumentDescription;

            if (recorderInstrument.Configuration is SlapRecorderConfiguration)
            {
                SlapRecorderConfiguration slapConfiguration = recorderInstrument.Configuration as SlapRecorderConfiguration;

                this.infoPanelLabel3Title.Text = "Serial:";
                // Serial formatted in invariant culture so it has no culture-specific separators.
                this.infoPanelLabel3.Text = slapConfiguration.SerialNumber.ToString(CultureInfo.InvariantCulture);
                this.infoPanelLabel4Title.Text = "Log Interval:";
                this.infoPanelLabel4.Text = slapConfiguration.LogIntervalString;
                this.infoPanelLabel5Title.Text = "Sample Interval:";
                this.infoPanelLabel5.Text = slapConfiguration.SampleIntervalString;
                this.infoPanelLabel6Title.Visible = false;
                this.infoPanelLabel7Title.Visible = false;
                this.infoPanelLabel8Title.Visible = false;
                this.infoPanelLabel6.Visible = false;
                this.infoPanelLabel7.Visible = false;
                this.infoPanelLabel8.Visible = false;
                this.infoPanelLabel9Title.Text = "First Reading:";
                this.infoPanelLabel10Title.Text = "Last Reading:";
            }
            else if (recorderInstrument.Configuration is TmsConfiguration)
            {
                TmsConfiguration tmsConfiguration = recorderInstrument.Configuration as TmsConfiguration;

                this.infoPanelLabel3Title.Text = TaltaTec.Properties.Resources.RecorderDisplayForm_SerialLabel;
                this.infoPanelLabel3.Text = tmsConfiguration.TmsCalibration.SerialNumber;
                // TMS has no sample interval row, so row 5 is hidden.
                this.infoPanelLabel5Title.Visible = this.infoPanelLabel5.Visible = false;
                this.infoPanelLabel6Title.Text = TaltaTec.Properties.Resources.RecorderDisplayForm_Battery_ConditionLabel;
                this.infoPanelLabel6.Text = TmsSystemInformation.BatteryConditionToString(tmsConfiguration.SystemInformation.BatteryCondition);
                this.infoPanelLabel7Title.Text = TaltaTec.Properties.Resources.RecorderDisplayForm_Line_ConditionLabel;
                this.infoPanelLabel7.Text = TmsSystemInformation.LineConditionToString(tmsConfiguration.SystemInformation.LineCondition);
                this.infoPanelLabel8Title.Text = TaltaTec.Properties.Resources.RecorderDisplayForm_Power_RestoredLabel;
                this.infoPanelLabel8.Text = tmsConfiguration.SystemInformation.PowerRestored ? "Yes" : "No";
                this.infoPanelLabel9Title.Text = "Accumulated KWH:";
                // Accumulated energy stored in the instrument, rounded to one decimal.
                this.infoPanelLabel9.Text = Utilities.DoubleToRoundedString(tmsConfiguration.TotalKwh, 1);
                this.infoPanelLabel4Title.Visible = this.infoPanelLabel4.Visible = false;

                // Without a reset timestamp, row 10 is hidden entirely.
                if (tmsConfiguration.TotalKwhTimestamp.HasValue)
                {
                    this.infoPanelLabel10Title.Text = "KWH Reset Date:";
                    this.infoPanelLabel10.Text = tmsConfiguration.TotalKwhTimestamp.Value.ToString(CultureInfo.InvariantCulture);
                }
                else
                {
                    this.infoPanelLabel10Title.Visible = this.infoPanelLabel10.Visible = false;
                }
            }
            else
            {
                throw new TaltaTecNotSupportedException(string.Format("Instrument type not supported: {0}", recorderInstrument.GetType()));
            }

            // The table is shown only after a supported configuration has filled it.
            this.InstrumentInfoTableLayoutPanel.Visible = true;
        }

        #endregion // INITIALIZATION

        #region SETTINGS

        /// <summary>
        /// Formats with en-US so the value always uses a period, for example 0.5 becomes
        /// "LineTension=0.5", whatever the user's culture.
        /// </summary>
        private string GetSplineTensionString(float splineTension)
        {
            return string.Format("LineTension={0}", splineTension.ToString(new CultureInfo("en-US")));
        }

        /// <summary>
        /// Settings change events can arrive on any thread, so the handler re-runs itself on the UI
        /// thread. Only spline tension and line thickness are applied, and the chart is redrawn
        /// afterwards in every case.
        /// </summary>
        private void HandleSettingsChange(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { HandleSettingsChange(sender, propertyChangedEventArgs); }));
                return;
            }

            if (string.CompareOrdinal(propertyChangedEventArgs.PropertyName, "ChartSplineTension") == 0)
            {
                string splineTension = GetSplineTensionString(TaltaTec.Properties.Settings.Default.ChartSplineTension);
                SetSplineTension(liveChartSeries1, splineTension);
                SetSplineTension(liveChartSeries2, splineTension);
                SetSplineTension(liveChartSeries3, splineTension);
                SetSplineTension(liveChartBottomSeries1, splineTension);
            }
            else if (string.CompareOrdinal(propertyChangedEventArgs.PropertyName, "ChartLineThickness") == 0)
            {
                SetBorderWidth(liveChartSeries1, TaltaTec.Properties.Settings.Default.ChartLineThickness);
                SetBorderWidth(liveChartSeries2, TaltaTec.Properties.Settings.Default.ChartLineThickness);
                SetBorderWidth(liveChartSeries3, TaltaTec.Properties.Settings.Default.ChartLineThickness);
                SetBorderWidth(liveChartBottomSeries1, TaltaTec.Properties.Settings.Default.ChartLineThickness);
            }

            this.liveChartView.Update();
        }

        /// <summary>
        /// Null-tolerant because a series field may not exist for the current instrument type.
        /// </summary>
        private static void SetSplineTension(System.Windows.Forms.DataVisualization.Charting.Series series, string splineTension)
        {
            if (series != null)
            {
                series.CustomProperties = splineTension;
            }
        }

        private static void SetBorderWidth(System.Windows.Forms.DataVisualization.Charting.Series series, int borderWidth)
        {
            if (series != null)
            {
                series.BorderWidth = borderWidth;
            }
        }

        #endregion // SETTINGS

        #region DATA_SOURCES

        private void SetDataSources()
        {
            // Grid first, since it also builds the columns for the instrument type.
            SetGridDataSources();
            SetLiveChartDataSources();
        }

        private void SetGridDataSources()
        {
            // Binds only once; CellFormatting is subscribed in the same step so it is never
            // attached twice. Columns come from InitializeGridColumns because automatic column
            // generation is off.
            if (gridView.DataSource == null)
            {
                gridView.CellFormatting += GridViewOnCellFormatting;
                gridView.DataSource = InstrumentReadings.Data;
                InitializeGridColumns(InstrumentReadings.ReadingsInstrumentType);
            }
        }

        private void SetLiveChartDataSources()
        {
            if (this.liveChartView.DataSource == null)
            {
                this.liveChartView.DataSource = InstrumentReadings.Data;
            }
        }

        /// <summary>
        /// Double cells holding NaN are tinted pink.
        /// </summary>
        private void GridViewOnCellFormatting(object sender, CellFormattingEventArgs cellFormattingEventArgs)
        {
            if (cellFormattingEventArgs.CellElement.Value is double
                && double.IsNaN((double)cellFormattingEventArgs.CellElement.Value))
            {
                cellFormattingEventArgs.CellElement.BackColor = Color.Pink;
            }
        }

        #endregion // DATA_SOURCES

        #region DOWNLOAD

        // Called on worker thread
        private void DownloadReadings()
        {
            // Worker-thread download: prepares the UI through Invoke, holds the transport lock
            // while it resolves the instrument, refreshes TMS configuration, prepares the headers
            // and downloads with one retry, then releases the lock. Readings reach the UI through
            // the event handlers during the download; afterwards the result is shown, or an error
            // is reported and the form closed.
            TaltaTecTrace.TraceInformation("DownloadReadings START");

            RecorderReadings recorderReadings = null;
            RecorderInstrument recorderInstrument = null;
            Exception downloadException = null;

            Invoke(new MethodInvoker(
            () =>
            {
                try
                {
                    this.stopButton.Visible = true;
                    this.saveButton.Enabled = false;
                    // Hides the re-sample button, because the save button was just disabled.
                    this.newTimeIntervalButton.Visible = this.saveButton.Enabled;
                    // Marks other instruments on the same transport as busy with this form;
                    // released after the lock section whatever the outcome.
                    InstrumentDisplayForm.GetInstance?.SetEnableStateForInstrumentsOnTransport(InstrumentUiInfo, this, "Downloading");
                }
                catch (Exception ex)
                {
                    TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                }
            }));

            // If the lock is not acquired, the whole download is skipped, recorderReadings stays
            // null and the form reports an error and closes.
            if (((LockableDevice)InstrumentUiInfo.Transport).AcquireLock(null))
            {
                try
                {
                    recorderInstrument = InstrumentUiInfo.ResolveInstrument(true, false);
                    if (recorderInstrument == null)
                    {
                        throw new TaltaTecUnexpectedNullValueException(nameof(recorderInstrument));
                    }

                    // Only TMS instruments refresh; the as cast makes this a no-op for other
                    // recorders.
                    if (!stopThread)
                    {
                        (recorderInstrument as TmsInstrument)?.RefreshConfiguration(true);
                    }

                    if (!stopThread)
                    {
                        // Invoke waits, so header setup and any blocking voltage request finish
                        // before reading events are subscribed.
                        Invoke(new PrepareForDownloadDelegate(PrepareForDownload), recorderInstrument);
                    }

                    if (!stopThread)
                    {
                        // Raised on the download thread; both handlers marshal their UI work with
                        // Invoke.
                        recorderInstrument.ReadingsAdded += recorderInstrument_ReadingsAdded;
                        recorderInstrument.StatusChanged += recorderInstrument_StatusChanged;

                        try
                        {
                            // Radio instruments download through their transport rather than
                            // through the resolved instrument.
                            RadioInstrument radioInstrument = InstrumentUiInfo as RadioInstrument;
                            if (radioInstrument != null)
                            {
                                recorderReadings = radioInstrument.Transport?.DownloadFromInstrument(radioInstrument, true);

                                // Retry once if the first download did not finish
                                if (recorderReadings == null
                                    || (recorderReadings.Status != RecorderStatusCode.Success
                                        && recorderReadings.Status != RecorderStatusCode.Canceled))
                                {
                                    recorderReadings = radioInstrument.Transport?.DownloadFromInstrument(radioInstrument, true);
                                }
                            }
                            else
                            {
                                recorderReadings = recorderInstrument.DownloadReadings(true);

                                // Retry once if the first download did not finish
                                if (recorderReadings == null
                                    || (recorderReadings.Status != RecorderStatusCode.Success
                                        && recorderReadings.Status != RecorderStatusCode.Canceled))
                                {
                                    recorderReadings = recorderInstrument.DownloadReadings(true);
                                }
                            }
                        }
                        finally
                        {
                            // Unsubscribed in finally so the handlers are detached even when the
                            // download throws.
                            recorderInstrument.ReadingsAdded -= recorderInstrument_ReadingsAdded;
                            recorderInstrument.StatusChanged -= recorderInstrument_StatusChanged;
                        }
                    }

                    // Also reached when a stop request skipped the download; the exception is
                    // caught below and kept for the error message.
                    if (recorderReadings == null)
                    {
                        throw new TaltaTecUnexpectedNullValueException(nameof(recorderReadings));
                    }

                    RecorderInstrument.CopyInstrumentReadingsHeaderInfo(recorderReadings, InstrumentReadings);
                    // End time is stamped on the form's readings, not on the returned collection.
                    InstrumentReadings.DownloadEndTime = DateTime.Now;

                    if (stopThread)
                    {
                        TaltaTecTrace.TraceInformation("Thread STOP request handled");
                    }
                    else
                    {
                        TaltaTecTrace.TraceInformation(string.Format("NumDownloadedReadings = {0} / TotalReadings = {1}",
                            recorderReadings.Data.Count, recorderReadings.TotalReadings));
                    }
                }
                catch (Exception ex)
                {
                    // Kept so the error dialog can include its message.
                    downloadException = ex;
                }
                finally
                {
                    ((LockableDevice)InstrumentUiInfo.Transport).ReleaseLock();
                }
            }

            // Re-enables the other instruments on the transport whether or not the download
            // worked.
            InstrumentDisplayForm.GetInstance?.SetEnableStateForInstrumentsOnTransport(InstrumentUiInfo, null, null);

            // A stop request marks the result canceled even if the download finished.
            if (stopThread)
            {
                if (recorderReadings != null)
                {
                    recorderReadings.Status = RecorderStatusCode.Canceled;
                }

                recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.Canceled;
            }

            // Invoke on a disposed form would throw, so the worker just exits.
            if (Disposing || IsDisposed)
            {
                TaltaTecTrace.TraceInformation("DownloadReadings: form disposed - exiting thread");
            }
            else if (recorderReadings != null)
            {
                // On the UI thread: set the status, show the alert, then bind grid and chart to
                // the readings collected so far.
                Invoke(new MethodInvoker(
                () =>
                {
                    UpdateRecorderDisplayStatus(recorderReadings.Status);
                    UpdateUiAfterDownload(recorderReadings, recorderInstrument, recorderReadings.Status);
                    SetDataSources();
                }));
            }
            else
            {
                TaltaTecTrace.TraceError(string.Format("DownloadReadings: recorderReadings is null - closing form - ex = {0}",
                    downloadException?.Message ?? "null"));

                // No error dialog when the user canceled.
                if (recorderDisplayCurrentStatus != RecorderDisplayForm.RecorderDisplayStatus.Canceled)
                {
                    string message = TaltaTec.Properties.Resources.RecorderDisplayForm_An_error_occurred_while_trying_to_download_readings;
                    if (downloadException != null)
                    {
                        message += string.Format(TaltaTec.Properties.Resources.RecorderDisplayForm_MoreDetails, downloadException.Message);
                    }

                    InstrumentDisplayForm.ShowMessageBox(message, TaltaTec.Properties.Resources.RecorderDisplayForm_Download_Error,
                        MessageBoxButtons.OK, RadMessageIcon.Error, MessageBoxDefaultButton.Button1);
                }

                // BeginInvoke so the worker does not wait on the UI thread; closing runs
                // StopWorkerThread, which joins this same worker.
                if (InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(Close));
                }
                else
                {
                    Close();
                }
            }

            TaltaTecTrace.TraceInformation("DownloadReadings END");
        }

        /// <summary>
        /// Runs on the UI thread before any reading arrives: it builds the chart series for the
        /// instrument type, fills the header panel and stamps name, type, voltage and start time
        /// into the readings.
        /// </summary>
        private void PrepareForDownload(RecorderInstrument recorderInstrument)
        {
            if (stopThread)
            {
                return;
            }

            try
            {
                SetTitle();
                // Series must exist before AddNewReading starts plotting.
                InitializeLiveChart(recorderInstrument.Configuration.InstrumentType);

                if (recorderInstrument is VarcorderInstrument)
                {
                    // Blocks until the request returns. It runs before NominalPhaseToGroundVoltage
                    // is copied into the readings below, so the readings take the setting as it
                    // stands afterwards, as does the configuration that a saved file's header holds.
                    VoltageRequestForm.RequestNominalPhaseToGroundVoltage();
                    ((VarcorderConfiguration)recorderInstrument.Configuration).NominalPhaseToGroundVoltage = TaltaTecConfiguration.NominalPhaseToGroundVoltage;
                }

                // Throws for unsupported configurations; the catch below only logs it.
                UpdateHeaderBinding(recorderInstrument);

                InstrumentReadings.ReadingsInstrumentName = recorderInstrument.Configuration.InstrumentName;
                InstrumentReadings.ReadingsInstrumentDescription = recorderInstrument.Configuration.InstrumentDescription;
                InstrumentReadings.ReadingsInstrumentType = recorderInstrument.Configuration.InstrumentType;
                InstrumentReadings.ReadingsNominalPhaseToGroundVoltage = TaltaTecConfiguration.NominalPhaseToGroundVoltage;
                InstrumentReadings.DownloadStartTime = DateTime.Now;
            }
            catch (Exception ex)
            {
                // Logged only, so DownloadReadings goes on with the download even if setup failed.
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
            }
        }

        /// <summary>
        /// Final UI step after a download or replay: hides the stop button, sets save and re-sample
        /// availability, picks an error, partial or success message for the alert and progress bar,
        /// and registers the readings with ReportsForm.
        /// </summary>
        private void UpdateUiAfterDownload([CanBeNull] RecorderReadings recorderReadings,
            [CanBeNull] RecorderInstrument recorderInstrument, RecorderStatusCode recorderStatusCode)
        {
            try
            {
                this.stopButton.Visible = false;

                this.RecorderDisplayDesktopAlert.CaptionText = TaltaTec.Properties.Resources.DesktopAlert_CaptionText;

                string instrumentName = recorderInstrument?.Configuration != null
                    ? recorderInstrument.Configuration.InstrumentName
                    : TaltaTec.Properties.Resources.InstrumentUiDataItem_UnknownInstrumentName;

                if (recorderReadings == null)
                {
                    NotifyOfErrorInDownload(instrumentName);
                }
                else
                {
                    // Saving needs at least one reading; re-sampling needs at least two TMS
                    // readings.
                    this.saveButton.Enabled = recorderReadings.Data.Count > 0;
                    this.newTimeIntervalButton.Visible = this.newTimeIntervalButton.Enabled = recorderReadings.Data.Count > 1
                        && instrumentReadings.ReadingsInstrumentType == InstrumentType.Tms;

                    // Example: 450 of 600 readings with status Success still counts as partial;
                    // any status other than Success or Canceled is reported as an error.
                    if (recorderStatusCode == RecorderStatusCode.Success || recorderStatusCode == RecorderStatusCode.Canceled)
                    {
                        if (recorderStatusCode == RecorderStatusCode.Canceled
                            || recorderReadings.Data.Count < recorderReadings.TotalReadings)
                        {
                            NotifyOfPartialDownload(recorderReadings, instrumentName);
                        }
                        else
                        {
                            NotifyOfSuccessfulDownload(recorderReadings, instrumentName);
                        }
                    }
                    else
                    {
                        NotifyOfErrorInDownload(instrumentName);
                    }
                }

                // The alert is shown in every case, including errors.
                this.RecorderDisplayDesktopAlert.Show();
                ShowWaitingBar(false);
                NotifyReportsView();
            }
            catch (Exception ex)
            {
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
            }
        }

        /// <summary>
        /// Throws on an empty name; callers pass the unknown-instrument resource when no
        /// configuration is available.
        /// </summary>
        private void NotifyOfErrorInDownload([NotNull] string instrumentName)
        {
            if (string.IsNullOrEmpty(instrumentName))
            {
                throw new ArgumentNullException(nameof(instrumentName));
            }

            this.RecorderDisplayDesktopAlert.ContentText = string.Format(TaltaTec.Properties.Resources.DesktopAlert_ErrorFormatString, instrumentName);
            this.progressBar.Text = string.Format(TaltaTec.Properties.Resources.DesktopAlert_ErrorFormatString, instrumentName);
        }

        /// <summary>
        /// Formats the downloaded count with group separators, adding the total only when it is
        /// known (non-zero).
        /// </summary>
        private string NumberDownloadedString([NotNull] RecorderReadings recorderReadings)
        {
            if (recorderReadings == null)
            {
                throw new ArgumentNullException(nameof(recorderReadings));
            }

            string numberDownloaded = string.Format("{0:n0}", recorderReadings.Data.Count);
            string totalReadings = string.Format("{0:n0}", recorderReadings.TotalReadings);

            if (recorderReadings.TotalReadings == 0)
            {
                return numberDownloaded;
            }

            return string.Format(TaltaTec.Properties.Resources.RecorderDisplayForm_NumReadingsVsTotalNum, numberDownloaded, totalReadings);
        }

        private void NotifyOfSuccessfulDownload([NotNull] RecorderReadings recorderReadings, [NotNull] string instrumentName)
        {
            if (recorderReadings == null)
            {
                throw new ArgumentNullException(nameof(recorderReadings));
            }

            if (string.IsNullOrEmpty(instrumentName))
            {
                throw new ArgumentNullException(nameof(instrumentName));
            }

            // The alert splits its text with a newline, while the single-line progress bar gets a
            // space instead.
            this.RecorderDisplayDesktopAlert.ContentText = string.Format(TaltaTec.Properties.Resources.DesktopAlert_DownloadSuccessFormatString,
                instrumentName, NumberDownloadedString(recorderReadings), Environment.NewLine);
            this.progressBar.Text = string.Format(TaltaTec.Properties.Resources.DesktopAlert_DownloadSuccessFormatString,
                instrumentName, NumberDownloadedString(recorderReadings), " ");
        }

        private void NotifyOfPartialDownload([NotNull] RecorderReadings recorderReadings, [NotNull] string instrumentName)
        {
            if (recorderReadings == null)
            {
                throw new ArgumentNullException(nameof(recorderReadings));
            }

            if (string.IsNullOrEmpty(instrumentName))
            {
                throw new ArgumentNullException(nameof(instrumentName));
            }

            this.RecorderDisplayDesktopAlert.ContentText = string.Format(TaltaTec.Properties.Resources.DesktopAlert_PartialDownloadFormatString,
                instrumentName, NumberDownloadedString(recorderReadings), Environment.NewLine);
            this.progressBar.Text = string.Format(TaltaTec.Properties.Resources.DesktopAlert_PartialDownloadFormatString,
                instrumentName, NumberDownloadedString(recorderReadings), " ");
        }

        /// <summary>
        /// Download-thread handler: it maps the instrument's status onto the display status, then
        /// updates the bars through Invoke.
        /// </summary>
        private void recorderInstrument_StatusChanged(object sender, EventArgs e)
        {
            ReadingEventArgs readingEventArgs = e as ReadingEventArgs;
            if (readingEventArgs == null)
            {
                throw new TaltaTecIncorrectTypeException("EventArgs", "RecorderInstrument.ReadingEventArgs");
            }

            UpdateRecorderDisplayStatus(readingEventArgs.Status);
            InvokeUpdateWaitingAndProgressBarsWithStatus();
        }

        /// <summary>
        /// Any status code not listed maps to WaitingForInstrument.
        /// </summary>
        private void UpdateRecorderDisplayStatus(RecorderStatusCode recorderStatusCode)
        {
            switch (recorderStatusCode)
            {
                case RecorderStatusCode.Connecting:
                    recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.Connecting;
                    break;

                case RecorderStatusCode.Success:
                    recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.Success;
                    break;

                case RecorderStatusCode.Canceled:
                    recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.Canceled;
                    break;

                case RecorderStatusCode.Downloading:
                    recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.Downloading;
                    break;

                default:
                    recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.WaitingForInstrument;
                    break;
            }
        }

        /// <summary>
        /// Download-thread handler: each event carries the full readings collection and the index
        /// of the first new reading, so readings from ReadingIndex to the end are added. Example:
        /// ReadingIndex 40 with 45 readings adds indices 40 to 44, one synchronous Invoke each.
        /// </summary>
        private void recorderInstrument_ReadingsAdded(object sender, EventArgs e)
        {
            ReadingEventArgs readingEventArgs = e as ReadingEventArgs;
            if (readingEventArgs == null)
            {
                throw new TaltaTecIncorrectTypeException("EventArgs", "RecorderInstrument.ReadingEventArgs");
            }

            if (readingEventArgs.Instrument == null)
            {
                throw new TaltaTecUnexpectedNullValueException("readingEventArgs.Instrument");
            }

            if (readingEventArgs.Readings == null)
            {
                throw new TaltaTecUnexpectedNullValueException("readingEventArgs.Readings");
            }

            // Header info is copied on each event so the form's readings follow the instrument's
            // as they change.
            RecorderInstrument.CopyInstrumentReadingsHeaderInfo(readingEventArgs.Readings, InstrumentReadings);

            for (uint readingIndex = readingEventArgs.ReadingIndex; readingIndex < readingEventArgs.Readings.Data.Count; readingIndex++)
            {
                RecorderReading rawReading = readingEventArgs.Readings.Data[(int)readingIndex] as RecorderReading;
                if (rawReading == null)
                {
                    throw new TaltaTecUnexpectedNullValueException(nameof(rawReading));
                }

                // A copy per iteration for the lambda, so each Invoke adds its own index.
                uint index = readingIndex;

                Invoke(new MethodInvoker(
                () =>
                {
                    try
                    {
                        AddNewReading(rawReading, readingEventArgs.TotalReadings, index);
                    }
                    catch (Exception ex)
                    {
                        TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                    }
                }));
            }
        }

        /// <summary>
        /// UI-thread step for each new reading: it computes Varcorder kWh, appends to Data, plots,
        /// updates progress, averages and first and last timestamps, adds TMS energy, and marks the
        /// data unsaved.
        /// </summary>
        private void AddNewReading([NotNull] RecorderReading newReading, uint totalReadings, uint readingIndex)
        {
            if (newReading == null)
            {
                throw new ArgumentNullException(nameof(newReading));
            }

            VarcorderReading varcorderReading = newReading as VarcorderReading;
            if (varcorderReading != null)
            {
                double kwh = 0;

                if (!lastReadingTimestamp.HasValue)
                {
                    // Can't know Kwh without two readings
                    lastReadingTimestamp = varcorderReading.Timestamp;
                }
                else
                {
                    TimeSpan timeSinceLast = varcorderReading.Timestamp - lastReadingTimestamp.Value;
                    double elapsedHours = timeSinceLast.TotalHours;

                    // Live downloads use the current configured voltage, whereas the file
                    // constructors use the voltage stored with the readings.
                    double currentKw = varcorderReading.Reading
                                       * TaltaTecConfiguration.NominalPhaseToGroundVoltage
                                       * Math.Abs(varcorderReading.RawPowerFactor) / 1000;

                    kwh = elapsedHours > 0 ? currentKw * elapsedHours : 0;

                    lastReadingTimestamp = varcorderReading.Timestamp;
                }

                varcorderReading.Kwh = kwh;

                // Every kWh value, including the first reading's 0, enters this average.
                double kwhAverage = calculateKwhAverage(kwh);
                this.infoPanelLabel8.Text = kwhAverage.ToString("#,##0");
            }

            // Appending to the bound collection also adds the row to the grid once it is bound.
            InstrumentReadings.Data.Add(newReading);
            // With an unknown total (0) it uses index + 1, so AddNewLiveChartReading's check that
            // readingIndex < total holds; index 9 gives a total of 10.
            InstrumentReadings.TotalReadings = totalReadings > 0 ? totalReadings : readingIndex + 1;

            // AddNewLiveChartReading reads Data[readingIndex], so readingIndex must be the
            // position just appended, which holds when Data started empty and indexes arrive in
            // order.
            AddNewLiveChartReading(InstrumentReadings, InstrumentReadings.TotalReadings, readingIndex);

            // TMS downloads are bound as soon as the first reading arrives instead of waiting for
            // the download to end.
            if (!DataSourcesSet && InstrumentUiInfo?.Instrument is TmsInstrument)
            {
                SetDataSources();
            }

            // Passes the raw total, so 0 keeps the indeterminate count display.
            UpdateProgress(totalReadings, readingIndex + 1);

            AmpereRecorderReading ampereRecorderReading = newReading as AmpereRecorderReading;
            if (ampereRecorderReading != null)
            {
                double average = calculateAverage(ampereRecorderReading.Reading);
                this.infoPanelLabel7.Text = average.ToString("N1");

                // The first-reading time is set only for index 0; the last-reading time follows
                // each new reading.
                if (readingIndex == 0)
                {
                    this.infoPanelLabel9.Text = newReading.Timestamp.ToString(DateTimeFormatInfo.InvariantInfo);
                }

                this.infoPanelLabel10.Text = newReading.Timestamp.ToString(DateTimeFormatInfo.InvariantInfo);
            }

            // Energy is summed only on download forms, whose instrument has a TMS configuration.
            TmsConfiguration tmsConfiguration = InstrumentUiInfo?.Instrument?.Configuration as TmsConfiguration;
            TmsReading tmsReading = newReading as TmsReading;
            if (tmsConfiguration != null && tmsReading != null)
            {
                totalKwhCalculated += tmsReading.ActiveEnergyChannelA + tmsReading.ActiveEnergyChannelB;
                this.infoPanelLabel4.Text = Utilities.DoubleToRoundedString(totalKwhCalculated, 1);
            }

            DataSaved = false;
        }

        /// <summary>
        /// Runs on a thread-pool task: it sets the stop flag and the transport cancel flag, joins
        /// the worker for up to 45 seconds, aborts it if still alive, then clears the cancel flag.
        /// It never runs on the UI thread, which may be serving the worker's Invoke calls.
        /// </summary>
        private void StopWorkerThread()
        {
            Utilities.SetThreadName(System.Threading.Thread.CurrentThread, "StopWorkerThread");

            stopThread = true;

            DateTime stopStartTime = DateTime.Now;

            // Cancels a transport operation in progress so a blocked download returns sooner.
            if (InstrumentUiInfo?.Transport != null)
            {
                TaltaTecTrace.TraceDebug("Setting CANCEL flag");
                ((TaltaTecTransport)InstrumentUiInfo.Transport).CancelOperation = true;
            }
            else
            {
                TaltaTecTrace.TraceWarning("StopWorkerThread: Instrument or transport is null");
            }

            // Forms built from existing readings have no worker.
            if (workerThread == null)
            {
                TaltaTecTrace.TraceError("StopWorkerThread called for null thread");
            }
            else if (workerThread.ThreadState != System.Threading.ThreadState.Unstarted)
            {
                TaltaTecTrace.TraceInformation(string.Format("Stopping worker thread ({0})...", workerThread.Name));

                // Waits up to 45,000 ms.
                bool stopped = workerThread.Join(ThreadStopTimeoutSeconds * 1000);
                TimeSpan elapsed = DateTime.Now.Subtract(stopStartTime);

                System.Threading.Thread.Sleep(1);

                if (!stopped || workerThread.IsAlive)
                {
                    try
                    {
                        TaltaTecTrace.TraceWarning(string.Format("Aborting STILL-ALIVE worker thread ({0}) after waiting {1}",
                            workerThread.Name, Utilities.GetTimeSpanString(elapsed)));
                        // Last resort when the worker did not stop within the timeout.
                        workerThread.Abort();
                        System.Threading.Thread.Sleep(1);
                    }
                    catch (ThreadAbortException ex)
                    {
                        TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                    }
                }
                else
                {
                    TaltaTecTrace.TraceInformation(string.Format("Worker thread ({0}) stopped after {1}",
                        workerThread.Name, Utilities.GetTimeSpanString(elapsed)));
                }
            }

            // Cleared so later operations on the shared transport are not canceled.
            if (InstrumentUiInfo?.Transport != null)
            {
                TaltaTecTrace.TraceDebug("Clearing CANCEL flag");
                ((TaltaTecTransport)InstrumentUiInfo.Transport).CancelOperation = false;
            }
        }

        /// <summary>
        /// User stop: the worker is stopped on a background task so the UI thread stays free to
        /// serve the worker's Invoke calls while Join waits. Save and re-sample availability is set
        /// from the readings received so far.
        /// </summary>
        private void stopButton_Click(object sender, EventArgs e)
        {
            TaltaTecTrace.TraceInformation(string.Format("Handling user cancel request for '{0}'", Text));

            this.stopButton.Visible = false;

            Task.Factory.StartNew(StopWorkerThread);

            this.saveButton.Enabled = InstrumentReadings.Data.Count > 0;
            this.newTimeIntervalButton.Visible = InstrumentReadings.Data.Count > 1
                && instrumentReadings.ReadingsInstrumentType == InstrumentType.Tms;

            // The canceled state is shown immediately, before the worker has actually stopped.
            recorderDisplayCurrentStatus = RecorderDisplayForm.RecorderDisplayStatus.Canceled;
            InvokeUpdateWaitingAndProgressBarsWithStatus();
        }

        #endregion // DOWNLOAD

        #region LIVE_CHART

        /// <summary>
        /// Builds a spline series whose X values bind to each reading's Timestamp and whose Y
        /// values bind to yValueMember, using the current line thickness and tension settings; the
        /// chart needs a legend named "Default".
        /// </summary>
        private System.Windows.Forms.DataVisualization.Charting.Series CreateNewLiveChartSeries([NotNull] string name,
            [NotNull] string chartAreaName, [CanBeNull] string yValueMember,
            ChartValueType yValueType = ChartValueType.Double)
        {
            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException(nameof(name));
            }

            if (string.IsNullOrEmpty(chartAreaName))
            {
                throw new ArgumentNullException(nameof(chartAreaName));
            }

            return new System.Windows.Forms.DataVisualization.Charting.Series
            {
                BorderWidth = TaltaTec.Properties.Settings.Default.ChartLineThickness,
                ChartArea = chartAreaName,
                ChartType = SeriesChartType.Spline,
                CustomProperties = GetSplineTensionString(TaltaTec.Properties.Settings.Default.ChartSplineTension),
                Legend = "Default",
                LegendText = name,
                Name = name,
                XValueType = ChartValueType.DateTime,
                XValueMember = "Timestamp",
                YValueType = yValueType,
                YValueMembers = yValueMember
            };
        }

        /// <summary>
        /// Clears the chart and builds the series for the instrument type: amps for Amcorder; amps,
        /// kVARs, kWh and power factor for Varcorder; voltage, current A and energy A for TMS. Any
        /// other type throws.
        /// </summary>
        private void InitializeLiveChart(InstrumentType instrumentType)
        {
            this.liveChartView.Series.Clear();

            switch (instrumentType)
            {
                case InstrumentType.Varcorder9100:
                case InstrumentType.Amcorder9200:
                    this.liveChartView.Series.Add(liveChartSeries1 = CreateNewLiveChartSeries(
                        TaltaTec.Properties.Resources.RecorderDisplayForm_LiveChartSeries_Amps, LiveChartMainAreaName, AmpsValueMember));

                    if (instrumentType == InstrumentType.Varcorder9100)
                    {
                        // Power factor is plotted as 0..2; show lead values above 1 as their true value
                        this.liveChartView.Customize += (chartSender, args) =>
                        {
                            foreach (var customLabel in this.liveChartView.ChartAreas[LiveChartBottomAreaName].AxisY.CustomLabels)
                            {
                                double value = double.Parse(customLabel.Text);
                                if (value > 1)
                                {
                                    value--;
                                }

                                customLabel.Text = value.ToString(CultureInfo.InvariantCulture);
                            }
                        };

                        this.liveChartView.Series.Add(liveChartSeries2 = CreateNewLiveChartSeries(
                            TaltaTec.Properties.Resources.RecorderDisplayForm_LiveChartSeries_KVARS, LiveChartMainAreaName, KvarsValueMember));
                        this.liveChartView.Series.Add(liveChartSeries3 = CreateNewLiveChartSeries(
                            TaltaTec.Properties.Resources.RecorderDisplayForm_LiveChartSeries_kWh, LiveChartMainAreaName, KwhValueMember));
                        this.liveChartView.Series.Add(liveChartBottomSeries1 = CreateNewLiveChartSeries(
                            TaltaTec.Properties.Resources.RecorderDisplayForm_LiveChartSeries_PF, LiveChartBottomAreaName, PowerFactorValueMember));

                        var liveChartPowerFactorArea = this.liveChartView.ChartAreas[LiveChartBottomAreaName];
                        if (liveChartPowerFactorArea == null)
                        {
                            throw new TaltaTecUnexpectedNullValueException(nameof(liveChartPowerFactorArea));
                        }

                        // The default axis labels are turned off; the custom labels handled above
                        // are shown instead.
                        liveChartPowerFactorArea.AxisY.LabelStyle.Enabled = false;
                        liveChartPowerFactorArea.Visible = true;

                        // Throws when the chart has no legend at all.
                        if (this.liveChartView.Legends != null && this.liveChartView.Legends.Count > 0)
                        {
                            this.liveChartView.Legends[0].Enabled = true;
                        }
                        else
                        {
                            throw new TaltaTecException("Live chart legend is null");
                        }

                        if (liveChartSeries2 == null || liveChartBottomSeries1 == null || liveChartSeries3 == null)
                        {
                            throw new TaltaTecException("Varcorder series are null");
                        }

                        liveChartSeries2.Enabled = true;
                        liveChartSeries3.Enabled = true;
                        liveChartBottomSeries1.Enabled = true;
                        liveChartSeries2.IsVisibleInLegend = liveChartSeries2.Enabled;
                        liveChartSeries3.IsVisibleInLegend = liveChartSeries3.Enabled;
                        liveChartBottomSeries1.IsVisibleInLegend = liveChartBottomSeries1.Enabled;
                        break;
                    }

                    // For Amcorder, series fields left over from earlier setups are hidden from
                    // the legend; Series.Clear at the top has already emptied the collection. The
                    // amps series just created is also kept out of the legend.
                    if (liveChartSeries1 != null)
                    {
                        liveChartSeries1.IsVisibleInLegend = false;
                        this.liveChartView.Series.Remove(liveChartSeries2);
                    }

                    if (liveChartSeries2 != null)
                    {
                        liveChartSeries2.IsVisibleInLegend = false;
                        this.liveChartView.Series.Remove(liveChartSeries2);
                    }

                    if (liveChartSeries3 != null)
                    {
                        liveChartSeries3.IsVisibleInLegend = false;
                        this.liveChartView.Series.Remove(liveChartSeries3);
                    }

                    if (liveChartBottomSeries1 != null)
                    {
                        liveChartBottomSeries1.IsVisibleInLegend = false;
                        this.liveChartView.Series.Remove(liveChartBottomSeries1);
                    }
                    break;

                // TMS charts plot channel A only; channel B appears in the grid.
                case InstrumentType.Tms:
                    this.liveChartView.Series.Add(liveChartSeries1 = CreateNewLiveChartSeries(
                        TaltaTec.Properties.Resources.RecorderDisplayForm_LiveChartSeries_Voltage, LiveChartMainAreaName, TmsVoltageValueMember));
                    this.liveChartView.Series.Add(liveChartSeries2 = CreateNewLiveChartSeries(
                        TaltaTec.Properties.Resources.RecorderDisplayForm_LiveChartSeries_Current, LiveChartMainAreaName, TmsCurrentAValueMember));
                    this.liveChartView.Series.Add(liveChartSeries3 = CreateNewLiveChartSeries(
                        TaltaTec.Properties.Resources.RecorderDisplayForm_LiveChartSeries_Energy, LiveChartMainAreaName, TmsEnergyAValueMember));
                    break;

                default:
                    throw new TaltaTecNotSupportedException(string.Format("Instrument type not supported: {0}", instrumentType));
            }
        }

        /// <summary>
        /// Integer division: 999 readings give a rate of 1, so all 999 points are plotted, while
        /// 1,000 give 2 and 500 points.
        /// </summary>
        private static int GetSampleRate(int totalReadings, int maxPlotPoints)
        {
            if (totalReadings <= maxPlotPoints)
            {
                return 1;
            }

            return totalReadings / maxPlotPoints;
        }

        /// <summary>
        /// Adds one reading to the chart if it falls on the sampling stride; readingIndex must
        /// already be a valid index into readings.Data.
        /// </summary>
        private void AddNewLiveChartReading([NotNull] RecorderReadings readings, uint totalReadings, uint readingIndex)
        {
            if (readings == null)
            {
                throw new ArgumentNullException(nameof(readings));
            }

            if (totalReadings == 0)
            {
                // A zero total would make the stride meaningless, so it is rejected.
                throw new ArgumentOutOfRangeException(nameof(totalReadings));
            }

            if (readingIndex >= totalReadings)
            {
                throw new ArgumentOutOfRangeException(nameof(readingIndex));
            }

            // The reading is read back from the collection, so callers append before calling.
            RecorderReading newReading = readings.Data[(int)readingIndex] as RecorderReading;
            if (newReading == null)
            {
                throw new TaltaTecUnexpectedNullValueException(nameof(newReading));
            }

            // Plot only a limited number of points
            if (totalReadings > 0)
            {
                // Example: with 1,200 readings, odd indexes return here.
                int sampleRate = GetSampleRate((int)totalReadings, MaxPlotPoints);
                if (readingIndex % sampleRate != 0)
                {
                    return;
                }
            }

            // Chart X values are OLE Automation dates, matching the DateTime X value type of the
            // series.
            double xValue = newReading.Timestamp.ToOADate();

            TmsReading tmsReading = newReading as TmsReading;
            if (tmsReading != null)
            {
                // An all-zero TMS reading adds NaN to current and energy to leave a gap there; the
                // voltage series gets no point at all.
                if (tmsReading.RmsVoltageChannel == 0
                    && tmsReading.RmsCurrentChannelA == 0
                    && tmsReading.RmsCurrentChannelB == 0)
                {
                    liveChartSeries2.Points.AddXY(xValue, double.NaN);
                    liveChartSeries3.Points.AddXY(xValue, double.NaN);
                    return;
                }

                liveChartSeries1.Points.AddXY(xValue, tmsReading.RmsVoltageChannel);
                liveChartSeries2.Points.AddXY(xValue, tmsReading.RmsCurrentChannelA);
                liveChartSeries3.Points.AddXY(xValue, tmsReading.ActiveEnergyChannelA);
                return;
            }

            // The amps series exists for SLAP recorders; a non-ampere reading here throws.
            if (liveChartSeries1 != null)
            {
                AmpereRecorderReading newAmpereRecorderReading = newReading as AmpereRecorderReading;
                if (newAmpereRecorderReading == null)
                {
                    throw new TaltaTecUnexpectedNullValueException(nameof(newAmpereRecorderReading));
                }

                liveChartSeries1.Points.AddXY(xValue, newAmpereRecorderReading.Reading);
            }
            else if (newReading is SlapRecorderReading)
            {
                TaltaTecTrace.TraceWarning("liveChartAmpsSeries is null");
            }

            VarcorderReading varcorderReading = newReading as VarcorderReading;
            if (varcorderReading != null)
            {
                var liveChartPowerFactorArea = this.liveChartView.ChartAreas[LiveChartBottomAreaName];
                if (liveChartPowerFactorArea == null)
                {
                    throw new TaltaTecUnexpectedNullValueException(nameof(liveChartPowerFactorArea));
                }

                liveChartPowerFactorArea.Visible = true;

                if (liveChartSeries2 != null && liveChartBottomSeries1 != null && liveChartSeries3 != null)
                {
                    liveChartSeries2.Enabled = true;
                    liveChartSeries2.IsVisibleInLegend = liveChartSeries2.Enabled;
                    liveChartSeries2.Points.AddXY(xValue, varcorderReading.Kilovars);

                    // Lead values are plotted above 1, lag values below
                    double powerFactor = 1;
                    // Lead is drawn above 1 and lag below: lead 0.9 plots at 1.1, lag 0.85 at
                    // 0.85, and a reading with neither plots at 1.
                    if (varcorderReading.PowerFactorLead.HasValue)
                    {
                        powerFactor = 2 - varcorderReading.PowerFactorLead.Value;
                    }
                    else if (varcorderReading.PowerFactorLag.HasValue)
                    {
                        powerFactor = varcorderReading.PowerFactorLag.Value;
                    }

                    liveChartBottomSeries1.Enabled = true;
                    liveChartBottomSeries1.IsVisibleInLegend = liveChartBottomSeries1.Enabled;
                    // Rounded to two decimals before plotting.
                    liveChartBottomSeries1.Points.AddXY(xValue, Math.Round(powerFactor, 2));

                    liveChartSeries3.Enabled = true;
                    liveChartSeries3.IsVisibleInLegend = liveChartSeries3.Enabled;
                    liveChartSeries3.Points.AddXY(xValue, varcorderReading.Kwh);
                    return;
                }

                TaltaTecTrace.TraceWarning("Varcorder series are null");
            }
        }

        #endregion // LIVE_CHART

        #region CLOSING_AND_SAVING

        /// <summary>
        /// Runs the close sequence once: releases the instrument row, unsubscribes from settings,
        /// starts stopping the worker, waits for any save, offers to save, hides the form, removes
        /// the ReportsForm session, and waits up to 10 s for the stop.
        /// </summary>
        private void RecorderDisplayForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (closeHandled)
            {
                return;
            }

            closeHandled = true;

            // A window opened from a file has no instrument row to release.
            if (InstrumentUiInfo != null)
            {
                // Only download forms hold an instrument row to release.
                InstrumentDisplayForm.GetInstance?.SetEnableStateForInstrumentsOnTransport(InstrumentUiInfo, null, null);
            }

            TaltaTec.Properties.Settings.Default.PropertyChanged -= HandleSettingsChange;

            // Started before the save prompt so the worker winds down while the user answers.
            Task stopWorkerThreadTask = Task.Factory.StartNew(StopWorkerThread);

            // Waits up to 10,000 ms for any pending save task.
            Utilities.WaitForTaskToComplete(saveDataFileTask, "saveDataFileTask", 10000);
            saveDataFileTask = null;

            // Yes saves, No discards; the dialog offers no way to cancel the close.
            if (ShouldPromptToSaveDataFile()
                && InstrumentDisplayForm.ShowMessageBox(
                    string.Format(TaltaTec.Properties.Resources.RecorderDisplayForm_SaveDataBeforeClosingMessage, Text),
                    string.Format(TaltaTec.Properties.Resources.RecorderDisplayForm_Save_file_prompts, Text),
                    MessageBoxButtons.YesNo, RadMessageIcon.Question, MessageBoxDefaultButton.Button1) == DialogResult.Yes)
            {
                SaveDataFile();
            }

            // Hidden right away while the session removal and stop wait finish.
            Hide();

            if (instrumentReadings?.Data != null && instrumentReadings.Data.Count > 0)
            {
                ReportsForm.RemoveSession(instrumentReadings);
            }

            // Waits up to 10,000 ms, although StopWorkerThread may itself wait up to 45 s on Join.
            Utilities.WaitForTaskToComplete(stopWorkerThreadTask, "stopWorkerThreadTask", 10000);
        }

        /// <summary>
        /// True only for unsaved, non-empty readings of a known instrument type; SaveDataFile
        /// checks it too, so pressing Save on saved data does nothing.
        /// </summary>
        private bool ShouldPromptToSaveDataFile()
        {
            bool shouldPrompt = !DataSaved
                && InstrumentReadings?.Data != null
                && InstrumentReadings.Data.Count > 0
                && InstrumentReadings.ReadingsInstrumentType != InstrumentType.Unknown;

            if (!shouldPrompt)
            {
                TaltaTecTrace.TraceWarning("ShouldPromptToSaveDataFile returning false.");
            }

            return shouldPrompt;
        }

        private void saveButton_Click(object sender, EventArgs e)
        {
            SaveDataFile();
        }

        /// <summary>
        /// Saves the readings through a file dialog on the main form's UI thread, re-invoking
        /// itself there when needed; the extension picks CSV or workbook output. DataSaved becomes
        /// true only after a successful write, and errors end in a message box.
        /// </summary>
        private void SaveDataFile()
        {
            if (InstrumentDisplayForm.GetInstance == null)
            {
                return;
            }

            if (InstrumentDisplayForm.GetInstance.InvokeRequired)
            {
                InstrumentDisplayForm.GetInstance.Invoke(new MethodInvoker(SaveDataFile));
                return;
            }

            if (!ShouldPromptToSaveDataFile())
            {
                return;
            }

            try
            {
                DateTime now = DateTime.Now;
                // The default name is built from the instrument name and today's long date, then
                // cleaned by Utilities.CleanFileName.
                string fileName = string.Format(TaltaTec.Properties.Resources.Common_SaveFile_ReadingsFileFormatString,
                    InstrumentReadings.ReadingsInstrumentName, now.ToLongDateString());
                fileName = Utilities.CleanFileName(fileName);

                // Extension-to-type map for the filter; FilterIndex 1 selects the first entry by
                // default.
                Dictionary<string, string> fileTypes = new Dictionary<string, string>
                {
                    { TaltaTec.Properties.Resources.InstrumentDisplayForm_ExcelWorkbookExtension, TaltaTec.Properties.Resources.InstrumentDisplayForm_ExcelWorkbookFileType },
                    { TaltaTec.Properties.Resources.InstrumentDisplayForm_LegacyExcelWorkbookExtension, TaltaTec.Properties.Resources.InstrumentDisplayForm_LegacyExcelWorkbookFileType },
                    { TaltaTec.Properties.Resources.RecorderDisplayForm_Csv_FileExtension, TaltaTec.Properties.Resources.RecorderDisplayForm_Csv_FileType }
                };

                SaveFileDialog saveFileDialog = new SaveFileDialog
                {
                    Title = TaltaTec.Properties.Resources.RecorderDisplayForm_SaveDialogTitle,
                    FileName = fileName,
                    InitialDirectory = TaltaTecConfiguration.DocumentsDirPath,
                    RestoreDirectory = true,
                    Filter = Utilities.CreateFileDialogFilter(fileTypes, null),
                    FilterIndex = 1
                };

                if (saveFileDialog.ShowDialog(InstrumentDisplayForm.GetInstance) == DialogResult.OK)
                {
                    this.saveButton.Enabled = false;
                    // Marked unsaved while writing, so a failure leaves the data flagged unsaved.
                    DataSaved = false;

                    try
                    {
                        WaitForm.StartWaiting(string.Format("Saving {0}", Path.GetFileName(saveFileDialog.FileName)),
                            InstrumentDisplayForm.GetInstance, false);

                        // One-second pauses before and after writing, on the UI thread, while the
                        // wait form is shown.
                        System.Threading.Thread.Sleep(1000);

                        // Ordinal comparison is case-sensitive: ".CSV" goes to the workbook
                        // writer.
                        if (string.CompareOrdinal(Path.GetExtension(saveFileDialog.FileName), ".csv") == 0)
                        {
                            SaveDataToCsv(saveFileDialog.FileName);
                        }
                        else
                        {
                            SaveDataToXls(saveFileDialog.FileName);
                        }

                        System.Threading.Thread.Sleep(1000);

                        DataSaved = true;
                    }
                    catch (Exception ex)
                    {
                        TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                        // Rethrown to the outer catch, which shows the error message box.
                        throw;
                    }
                    finally
                    {
                        WaitForm.StopWaiting();
                    }

                    // The results dialog appears only after a successful write.
                    if (DataSaved)
                    {
                        FileSaveResultsForm fileSaveResultsForm = new FileSaveResultsForm(saveFileDialog.FileName);
                        fileSaveResultsForm.ShowDialog(InstrumentDisplayForm.GetInstance);
                    }
                }
            }
            catch (Exception ex)
            {
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                InstrumentDisplayForm.ShowMessageBox(
                    string.Format(TaltaTec.Properties.Resources.ErrorWhileSavingFileFormatString, ex.Message),
                    null, MessageBoxButtons.OK, RadMessageIcon.Info, MessageBoxDefaultButton.Button1);
            }
        }

        /// <summary>
        /// Rebuilds a recorder configuration from a file header for the given product type. SLAP
        /// types need a parseable log and sample interval, and int.Parse throws on a non-numeric
        /// serial; a bad TMS timestamp is only traced.
        /// </summary>
        [CanBeNull]
        private static RecorderConfiguration FileHeaderToRecorderConfiguration([NotNull] InstrumentDataFileHeader header,
            TaltaTecInstrument.TaltaTecProductType instrumentType)
        {
            if (header == null)
            {
                throw new ArgumentNullException(nameof(header));
            }

            RecorderConfiguration configuration;

            switch (instrumentType)
            {
                case TaltaTecInstrument.TaltaTecProductType.Varcorder:
                    VarcorderConfiguration varcorderConfiguration = new VarcorderConfiguration();
                    if (header.NominalVoltageToGround.HasValue)
                    {
                        varcorderConfiguration.NominalPhaseToGroundVoltage = header.NominalVoltageToGround.Value;
                    }
                    configuration = varcorderConfiguration;
                    break;

                case TaltaTecInstrument.TaltaTecProductType.Amcorder:
                    configuration = new AmcorderConfiguration();
                    break;

                case TaltaTecInstrument.TaltaTecProductType.Tms:
                    configuration = new TmsConfiguration();
                    break;

                default:
                    throw new TaltaTecNotSupportedException(string.Format("Instrument type not supported: {0}", instrumentType));
            }

            configuration.InstrumentName = header.Name;
            configuration.InstrumentDescription = header.Description;

            SlapRecorderConfiguration slapRecorderConfiguration = configuration as SlapRecorderConfiguration;
            if (slapRecorderConfiguration != null)
            {
                // An empty serial becomes 0.
                slapRecorderConfiguration.SerialNumber = !string.IsNullOrEmpty(header.Serial) ? int.Parse(header.Serial) : 0;

                int? interval = Utilities.ParseLogIntervalString(header.LogInterval);
                if (!interval.HasValue)
                {
                    throw new TaltaTecUnexpectedNullValueException("LogInterval");
                }

                slapRecorderConfiguration.RawLogInterval = (ushort)interval.Value;

                interval = Utilities.ParseLogIntervalString(header.SampleInterval);
                if (!interval.HasValue)
                {
                    throw new TaltaTecUnexpectedNullValueException("SampleInterval");
                }

                slapRecorderConfiguration.RawSampleInterval = (ushort)interval.Value;
                slapRecorderConfiguration.LoggingClockSynchronizationStatus = Utilities.ParseClockStatus(header.ClockStatus);
            }
            else
            {
                TmsConfiguration tmsConfiguration = configuration as TmsConfiguration;
                tmsConfiguration.TmsCalibration.ProductInfoString = header.Serial;
                tmsConfiguration.SystemInformation.BatteryCondition = TmsSystemInformation.ParseBatteryConditionCode(header.BatteryCondition);
                tmsConfiguration.SystemInformation.LineCondition = TmsSystemInformation.ParseLineConditionCode(header.LineCondition);
                // Anything other than the exact "No" resource string, a blank value included,
                // counts as power restored.
                tmsConfiguration.SystemInformation.PowerRestored = string.CompareOrdinal(header.PowerRestored, TaltaTec.Properties.Resources.No) != 0;

                if (header.TotalKwh.HasValue)
                {
                    tmsConfiguration.TotalKwh = header.TotalKwh.Value;
                }

                if (!string.IsNullOrEmpty(header.TotalKwhTimestamp))
                {
                    try
                    {
                        // Parsed in the current culture; on failure the timestamp stays unset.
                        tmsConfiguration.TotalKwhTimestamp = DateTime.Parse(header.TotalKwhTimestamp);
                    }
                    catch (Exception)
                    {
                        TaltaTecTrace.TraceWarning("Couldn't parse TotalKwhTimestamp ({0})", header.TotalKwhTimestamp);
                    }
                }
            }

            return configuration;
        }

        /// <summary>
        /// Inverse of FileHeaderToRecorderConfiguration: copies name and description, then the SLAP
        /// or TMS specific fields; other configuration types throw.
        /// </summary>
        private static InstrumentDataFileHeader RecorderConfigurationToFileHeader([NotNull] RecorderConfiguration configuration)
        {
            if (configuration == null)
            {
                throw new ArgumentNullException(nameof(configuration));
            }

            InstrumentDataFileHeader header = new InstrumentDataFileHeader
            {
                Name = configuration.InstrumentName,
                Description = configuration.InstrumentDescription
            };

            if (configuration is SlapRecorderConfiguration)
            {
                SlapRecorderConfiguration slapRecorderConfiguration = configuration as SlapRecorderConfiguration;
                header.Serial = slapRecorderConfiguration.SerialNumber.ToString(CultureInfo.InvariantCulture);
                header.LogInterval = slapRecorderConfiguration.LogIntervalString;
                header.SampleInterval = slapRecorderConfiguration.SampleIntervalString;
                header.ClockStatus = Utilities.ClockStatusToString(slapRecorderConfiguration.LoggingClockSynchronizationStatus);

                if (slapRecorderConfiguration is VarcorderConfiguration)
                {
                    VarcorderConfiguration varcorderConfiguration = slapRecorderConfiguration as VarcorderConfiguration;
                    // Only Varcorder headers carry the nominal voltage.
                    header.NominalVoltageToGround = varcorderConfiguration.NominalPhaseToGroundVoltage;
                }
            }
            else if (configuration is TmsConfiguration)
            {
                TmsConfiguration tmsConfiguration = configuration as TmsConfiguration;
                header.Serial = tmsConfiguration.TmsCalibration.ProductInfoString;
                header.BatteryCondition = TmsSystemInformation.BatteryConditionToString(tmsConfiguration.SystemInformation.BatteryCondition);
                header.LineCondition = TmsSystemInformation.LineConditionToString(tmsConfiguration.SystemInformation.LineCondition);
                header.PowerRestored = tmsConfiguration.SystemInformation.PowerRestored
                    ? TaltaTec.Properties.Resources.Yes
                    : TaltaTec.Properties.Resources.No;
                header.TotalKwh = tmsConfiguration.TotalKwh;
                // Nullable.ToString gives an empty string when there is no timestamp.
                header.TotalKwhTimestamp = tmsConfiguration.TotalKwhTimestamp.ToString();
            }
            else
            {
                throw new TaltaTecNotSupportedException(string.Format("Instrument type not supported: {0}", configuration.InstrumentType));
            }

            return header;
        }

        /// <summary>
        /// Writes the readings into an InstrumentDataFile for the matching product type and saves
        /// it. The header comes from the live instrument configuration when there is one, otherwise
        /// from the readings' name, description and Varcorder voltage; each reading becomes one
        /// file row with the fields for its type.
        /// </summary>
        private void SaveDataToXls([NotNull] string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            try
            {
                TaltaTecInstrument.TaltaTecProductType productType;

                switch (InstrumentReadings.ReadingsInstrumentType)
                {
                    case InstrumentType.Varcorder9100:
                        productType = TaltaTecInstrument.TaltaTecProductType.Varcorder;
                        break;

                    case InstrumentType.Amcorder9200:
                        productType = TaltaTecInstrument.TaltaTecProductType.Amcorder;
                        break;

                    case InstrumentType.Tms:
                        productType = TaltaTecInstrument.TaltaTecProductType.Tms;
                        break;

                    default:
                        // Types without a mapping are passed on as Unknown; a null data file
                        // throws.
                        productType = TaltaTecInstrument.TaltaTecProductType.Unknown;
                        break;
                }

                InstrumentDataFile instrumentDataFile = InstrumentDataFile.CreateInstrumentDataFile(productType);
                if (instrumentDataFile == null)
                {
                    throw new TaltaTecUnexpectedNullValueException(nameof(instrumentDataFile));
                }

                // Download forms have a live configuration with serial and intervals; file and
                // re-sampled forms fall back to the shorter header below.
                if (InstrumentUiInfo?.Instrument?.Configuration != null)
                {
                    instrumentDataFile.SetFileHeader(RecorderConfigurationToFileHeader(InstrumentUiInfo.Instrument.Configuration), 0);
                }
                else
                {
                    InstrumentDataFileHeader header = new InstrumentDataFileHeader
                    {
                        Name = InstrumentReadings.ReadingsInstrumentName,
                        Description = InstrumentReadings.ReadingsInstrumentDescription
                    };

                    if (InstrumentReadings.ReadingsInstrumentType == InstrumentType.Varcorder9100)
                    {
                        header.NominalVoltageToGround = InstrumentReadings.ReadingsNominalPhaseToGroundVoltage;
                    }

                    instrumentDataFile.SetFileHeader(header, 0);
                }

                for (int t = 0; t < InstrumentReadings.Data.Count; t++)
                {
                    RecorderReading recorderReading = InstrumentReadings.Data[t] as RecorderReading;
                    if (recorderReading == null)
                    {
                        throw new TaltaTecUnexpectedNullValueException("Reading");
                    }

                    InstrumentDataFileReading fileReading = new InstrumentDataFileReading
                    {
                        Timestamp = recorderReading.Timestamp
                    };

                    // VarcorderReading is an ampere reading, so Varcorder rows get amps here and
                    // power factor, kVARs and kWh below.
                    if (recorderReading is AmpereRecorderReading)
                    {
                        AmpereRecorderReading ampereRecorderReading = recorderReading as AmpereRecorderReading;
                        fileReading.Amperes = ampereRecorderReading.Reading;

                        if (recorderReading is VarcorderReading)
                        {
                            VarcorderReading varcorderReading = recorderReading as VarcorderReading;
                            fileReading.PfLead = varcorderReading.PowerFactorLead;
                            fileReading.PfLag = varcorderReading.PowerFactorLag;
                            fileReading.Kvars = varcorderReading.Kilovars;
                            fileReading.Kwh = varcorderReading.Kwh;
                        }
                    }
                    else if (recorderReading is TmsReading)
                    {
                        TmsReading tmsReading = recorderReading as TmsReading;
                        fileReading.Voltage = tmsReading.RmsVoltageChannel;
                        fileReading.CurrentA = tmsReading.RmsCurrentChannelA;
                        fileReading.CurrentB = tmsReading.RmsCurrentChannelB;
                        fileReading.EnergyA = tmsReading.ActiveEnergyChannelA;
                        fileReading.EnergyB = tmsReading.ActiveEnergyChannelB;
                        // The battery condition goes out as display text, the same conversion the
                        // header uses.
                        fileReading.BatteryCondition = TmsSystemInformation.BatteryConditionToString(tmsReading.SystemInformation.BatteryCondition);
                        fileReading.PowerRestored = tmsReading.SystemInformation.PowerRestored
                            ? TaltaTec.Properties.Resources.Yes
                            : TaltaTec.Properties.Resources.No;
                    }

                    instrumentDataFile.SetReading(fileReading, t, 0);
                }

                instrumentDataFile.DataFile.XlsFile.Save(fileName, TFileFormats.Automatic, ',');
            }
            catch (Exception ex)
            {
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                throw;
            }
        }

        /// <summary>
        /// Exports the grid exactly as shown, so CSV columns follow the grid columns; header rows
        /// are added through CSVTableCreated.
        /// </summary>
        private void SaveDataToCsv([NotNull] string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException(nameof(fileName));
            }

            try
            {
                ExportToCSV exporter = new ExportToCSV(gridView);
                // A new exporter is created per save, so this handler is attached once per export.
                exporter.CSVTableCreated += ExporterOnCsvTableCreated;
                exporter.RunExport(fileName);
            }
            catch (Exception ex)
            {
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                throw;
            }
        }

        private void ExporterOnCsvTableCreated(object sender, CSVTableCreatedEventArgs csvTableCreatedEventArgs)
        {
            ExportToCSV exporter = sender as ExportToCSV;
            if (exporter == null)
            {
                throw new TaltaTecUnexpectedNullValueException(nameof(exporter));
            }

            TableElement csvTableElement = csvTableCreatedEventArgs?.CSVTableElement;
            if (csvTableElement == null)
            {
                throw new TaltaTecUnexpectedNullValueException(nameof(csvTableElement));
            }

            AddCsvHeaders(exporter, csvTableElement);
        }

        /// <summary>
        /// Adds name and value rows for creation time, type, name and description, then TMS details
        /// when a TmsInstrument is attached, or the configured nominal voltage for Varcorder
        /// readings.
        /// </summary>
        private void AddCsvHeaders(ExportToCSV exporter, TableElement csvTableElement)
        {
            try
            {
                AddCustomRow(exporter, csvTableElement, TaltaTec.Properties.Resources.RecorderDisplayForm_Csv_FileHeader_File_Created,
                    DateTime.Now.ToString(CultureInfo.InvariantCulture));
                AddCustomRow(exporter, csvTableElement, TaltaTec.Properties.Resources.RecorderDisplayForm_Csv_FileHeader_Instrument,
                    InstrumentReadings?.ReadingsInstrumentType.ToString());
                AddCustomRow(exporter, csvTableElement, TaltaTec.Properties.Resources.RecorderDisplayForm_Csv_FileHeader_Name,
                    InstrumentReadings?.ReadingsInstrumentName);
                AddCustomRow(exporter, csvTableElement, TaltaTec.Properties.Resources.RecorderDisplayForm_Csv_FileHeader_Description,
                    InstrumentReadings?.ReadingsInstrumentDescription);

                if (InstrumentReadings?.ReadingsInstrumentType == InstrumentType.Tms)
                {
                    TmsInstrument tmsInstrument = InstrumentReadings.Instrument as TmsInstrument;
                    if (tmsInstrument != null)
                    {
                        AddCustomRow(exporter, csvTableElement, "Serial Number:",
                            tmsInstrument.Configuration?.TmsCalibration?.SerialNumber);
                        AddCustomRow(exporter, csvTableElement, "Battery Condition:",
                            tmsInstrument.Configuration?.SystemInformation?.BatteryCondition.ToString());
                        AddCustomRow(exporter, csvTableElement, "TMS Connection Type:",
                            tmsInstrument.Configuration?.SystemInformation?.LineCondition.ToString());
                        // Invariant "N1" formatting, for example 1234.56 as "1,234.6";
                        // CleanStringForCsv then strips the delimiters.
                        AddCustomRow(exporter, csvTableElement, "Accumulated KWH:",
                            tmsInstrument.Configuration?.TotalKwh.ToString("N1", CultureInfo.InvariantCulture));
                    }
                }
                else if (InstrumentReadings?.ReadingsInstrumentType == InstrumentType.Varcorder9100)
                {
                    // Uses the current configured voltage rather than the value stored with the
                    // readings.
                    AddCustomRow(exporter, csvTableElement, TaltaTec.Properties.Resources.RecorderDisplayForm_Csv_FileHeader_Voltage,
                        TaltaTecConfiguration.NominalPhaseToGroundVoltage.ToString("N1", CultureInfo.InvariantCulture));
                }
            }
            catch (Exception ex)
            {
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                throw;
            }
        }

        /// <summary>
        /// Blank values become a single space, and column and row delimiters are removed so each
        /// value stays one cell: with a ',' delimiter, "1,234.6" becomes "1234.6".
        /// </summary>
        private static string CleanStringForCsv([NotNull] ExportToCSV exporter, string s)
        {
            s = string.IsNullOrWhiteSpace(s) ? " " : s;
            s = s.Replace(exporter.ColumnDelimiter, string.Empty);
            s = s.Replace(exporter.RowDelimiter, string.Empty);
            return s;
        }

        /// <summary>
        /// Each header row is a two-cell name and value pair, traced before cleaning.
        /// </summary>
        private static void AddCustomRow([NotNull] ExportToCSV exporter, [NotNull] TableElement csvTableElement, string name, string value)
        {
            TaltaTecTrace.TraceDebug(string.Format("AddCustomRow(exporter, csvTableElement, \"{0}\", \"{1}\");", name, value));

            name = CleanStringForCsv(exporter, name);
            value = CleanStringForCsv(exporter, value);

            exporter.AddCustomCSVRow(csvTableElement, new string[] { name, value });
        }

        #endregion // CLOSING_AND_SAVING

        #region GRID

        /// <summary>
        /// Columns are defined by InitializeGridColumns, not generated from the reading properties.
        /// </summary>
        private void InitializeGridView()
        {
            gridView.EnableAlternatingRowColor = true;
            gridView.EnableFastScrolling = true;
            gridView.AutoGenerateColumns = false;
            gridView.AutoSizeColumnsMode = GridViewAutoSizeColumnsMode.Fill;
        }

        /// <summary>
        /// The display format comes from decimalPlaces: 2 gives "{0:N2}"; FieldName equals name, so
        /// name must be a reading property.
        /// </summary>
        private static GridViewDecimalColumn CreateGridViewDecimalColumn(string name, string headerText, int width, int decimalPlaces = 1)
        {
            string formatString = string.Concat("{0:N", decimalPlaces, "}");

            return new GridViewDecimalColumn
            {
                Name = name,
                HeaderText = headerText,
                FieldName = name,
                DataType = typeof(double),
                DecimalPlaces = 2,
                Width = width,
                FormatString = formatString
            };
        }

        /// <summary>
        /// Rebuilds the grid columns for the instrument type on the UI thread: timestamp first,
        /// then amps with the Varcorder extras, or the five TMS values. Unknown and unsupported
        /// types throw.
        /// </summary>
        private void InitializeGridColumns(InstrumentType instrumentType)
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(() => { InitializeGridColumns(instrumentType); }));
                return;
            }

            if (instrumentType == InstrumentType.Unknown)
            {
                throw new ArgumentOutOfRangeException(nameof(instrumentType));
            }

            gridView.MasterTemplate.Columns.Clear();

            GridViewDateTimeColumn timestampColumn = new GridViewDateTimeColumn
            {
                Name = "Timestamp",
                HeaderText = TaltaTec.Properties.Resources.RecorderDisplayForm_GridColumnHeader_Time,
                FieldName = "Timestamp",
                Width = 135,
                AutoSizeMode = BestFitColumnMode.DisplayedDataCells
            };
            gridView.MasterTemplate.Columns.Add(timestampColumn);

            switch (instrumentType)
            {
                case InstrumentType.Varcorder9100:
                case InstrumentType.Amcorder9200:
                    gridView.MasterTemplate.Columns.Add(CreateGridViewDecimalColumn(AmpsValueMember,
                        TaltaTec.Properties.Resources.RecorderDisplayForm_GridColumnHeader_Amps, 54, 1));

                    if (instrumentType == InstrumentType.Varcorder9100)
                    {
                        gridView.MasterTemplate.Columns.Add(CreateGridViewDecimalColumn(PowerFactorLeadValueMember,
                            TaltaTec.Properties.Resources.RecorderDisplayForm_GridColumnHeader__PF_Lead, 54, 2));
                        gridView.MasterTemplate.Columns.Add(CreateGridViewDecimalColumn(PowerFactorLagValueMember,
                            TaltaTec.Properties.Resources.RecorderDisplayForm_GridColumnHeader_PF_Lag, 54, 2));
                        gridView.MasterTemplate.Columns.Add(CreateGridViewDecimalColumn(KvarsValueMember,
                            TaltaTec.Properties.Resources.RecorderDisplayForm_GridColumnHeader_KVARS, 54, 1));
                        gridView.MasterTemplate.Columns.Add(CreateGridViewDecimalColumn(KwhValueMember,
                            TaltaTec.Properties.Resources.RecorderDisplayForm_GridColumnHeader_KWH, 54, 1));
                    }
                    break;

                case InstrumentType.Tms:
                    gridView.MasterTemplate.Columns.Add(CreateGridViewDecimalColumn(TmsVoltageValueMember,
                        TaltaTec.Properties.Resources.RecorderDisplayForm_LiveChartSeries_Voltage, 54, 1));
                    gridView.MasterTemplate.Columns.Add(CreateGridViewDecimalColumn(TmsCurrentAValueMember,
                        TaltaTec.Properties.Resources.RecorderDisplayForm__GridColumnHeader_Current_A, 54, 1));
                    gridView.MasterTemplate.Columns.Add(CreateGridViewDecimalColumn(TmsCurrentBValueMember,
                        TaltaTec.Properties.Resources.RecorderDisplayForm__GridColumnHeader_Current_B, 54, 1));
                    gridView.MasterTemplate.Columns.Add(CreateGridViewDecimalColumn(TmsEnergyAValueMember,
                        TaltaTec.Properties.Resources.RecorderDisplayForm__GridColumnHeader_Energy_A, 54, 1));
                    gridView.MasterTemplate.Columns.Add(CreateGridViewDecimalColumn(TmsEnergyBValueMember,
                        TaltaTec.Properties.Resources.RecorderDisplayForm__GridColumnHeader_Energy_B, 54, 1));
                    break;

                default:
                    throw new TaltaTecNotSupportedException(string.Format("Instrument type not supported: {0}", instrumentType));
            }
        }

        #endregion // GRID

        #region UI_EVENTS

        private void RecorderDisplayForm_EnabledChanged(object sender, EventArgs e)
        {
            this.stopButton.ButtonElement.Enabled = Enabled;
        }

        /// <summary>
        /// Opens a dialog seeded with the instrument's log interval, or 300 when the readings carry
        /// no instrument, then shows the re-sampled readings in a new MDI child while this form is
        /// left unchanged.
        /// </summary>
        private void newTimeIntervalButton_Click(object sender, EventArgs e)
        {
            int logInterval;

            if (instrumentReadings.Instrument == null)
            {
                logInterval = 300;
            }
            else if (instrumentReadings.Instrument is TmsInstrument)
            {
                logInterval = (instrumentReadings.Instrument as TmsInstrument).Configuration.LogInterval;
            }
            else if (instrumentReadings.Instrument is SlapRecorderInstrument)
            {
                logInterval = (instrumentReadings.Instrument as SlapRecorderInstrument).Configuration.LogInterval;
            }
            else
            {
                throw new TaltaTecNotSupportedException("Instrument not supported");
            }

            CreateNewTimeIntervalView createNewTimeIntervalView = new CreateNewTimeIntervalView(logInterval);
            if (createNewTimeIntervalView.ShowDialog(this) == DialogResult.OK)
            {
                // The dialog returns the new interval in seconds.
                TimeSpan newTimeInterval = TimeSpan.FromSeconds(createNewTimeIntervalView.NewTimeIntervalInSeconds);

                // Create a new window but use existing readings
                RecorderDisplayForm recorderDisplayForm = new RecorderDisplayForm(InstrumentReadings, newTimeInterval);
                InstrumentDisplayForm.GetInstance?.ShowMdiChildForm(recorderDisplayForm, true);
                recorderDisplayForm.newTimeIntervalButton.Enabled = true;
            }
        }

        #endregion // UI_EVENTS

        #region TIME_HELPERS

        /// <summary>
        /// Rounds non-negative values up to the next multiple of step: num 8, step 15 gives (8 + 7)
        /// / 15 × 15 = 15; 0 and 30 are kept. For 52, rounding to nearest gives 45, and since 52
        /// &gt; 45 the result becomes 60.
        /// </summary>
        private static int RoundNum(int num, int step)
        {
            int rounded;

            if (num >= 0)
            {
                rounded = (num + step / 2) / step * step;
            }
            else
            {
                rounded = (num - step / 2) / step * step;
            }

            if (num > rounded)
            {
                rounded += step;
            }

            return rounded;
        }

        /// <summary>
        /// A null reading is invalid; DownsampleReadings uses this to find its first usable
        /// reading.
        /// </summary>
        private static bool ValidReading(RecorderReading reading)
        {
            if (reading == null)
            {
                return false;
            }

            bool emptyTimestamp = reading.Timestamp.Year == 0
                && reading.Timestamp.Month == 0
                && reading.Timestamp.Day == 0
                && reading.Timestamp.Hour == 0
                && reading.Timestamp.Minute == 0;

            return !emptyTimestamp;
        }

        /// <summary>
        /// Keeps the date and hour and rounds the minutes up to a multiple of interval, dropping
        /// seconds: 10:52:30 with 15 gives 11:00, and 10:02 gives 10:15.
        /// </summary>
        private static DateTime RoundDate(DateTime date, int interval)
        {
            int roundedMinutes = RoundNum(date.Minute, interval);
            DateTime hourStart = new DateTime(date.Year, date.Month, date.Day, date.Hour, 0, 0);
            return hourStart.AddMinutes(roundedMinutes);
        }

        #endregion // TIME_HELPERS
    }
}
