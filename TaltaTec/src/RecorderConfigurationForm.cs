/*
 * Edits a recorder's name, description, log interval and sample interval, then uploads them to the
 * instrument. The constructor checks the instrument and clones its configuration. The Load handler
 * copies that clone into the controls and maps interval seconds to track bar positions. The Upload
 * click reads the controls back into the clone and starts a BackgroundWorker. OnUploadWork uploads
 * over the locked transport and returns a status StringBuilder. OnUploadWorkCompleted shows that
 * status and closes the form.
 */
namespace TaltaTec
{
    #region Usings

    using System;
    using System.ComponentModel;
    using System.Text;
    using System.Windows.Forms;
    using JetBrains.Annotations;
    using TaltaTec.Common;
    using TaltaTec.Protocol.SLAP;
    using TaltaTec.Properties;
    using Telerik.WinControls;
    using Telerik.WinControls.UI;

    #endregion

    /// <summary>RecorderConfigurationForm</summary>
    public partial class RecorderConfigurationForm : RadForm
    {
        /// <summary>
        /// Step size per track bar position: 5 seconds below the midpoint, 5 minutes above it.
        /// </summary>
        private const int TrackBarIncrement = 5;

        /// <summary>
        /// Lowest sample interval position, 1 × 5 = 5 seconds; SetTrackBarLabel raises smaller
        /// values to this.
        /// </summary>
        private const int IntervalTrackBarMinimum = 1;

        /// <summary>
        /// Lowest log interval position, 6 × 5 = 30 seconds.
        /// </summary>
        private const int LogTrackBarMinimum = 6;

        /// <summary>
        /// Rejects a null element, instrument, transport or configuration. Rejects any product type
        /// other than the two recorder types.
        /// </summary>
        public RecorderConfigurationForm(InstrumentUiElement incomingInstrumentUiElement)
        {
            if (incomingInstrumentUiElement == null)
            {
                throw new ArgumentNullException("incomingInstrumentUiElement");
            }

            if (incomingInstrumentUiElement.Instrument == null)
            {
                throw new TaltaTecUnexpectedNullValueException("Instrument");
            }

            if (incomingInstrumentUiElement.Instrument.Transport == null)
            {
                throw new ArgumentNullException("Transport");
            }

            this.UiElement = incomingInstrumentUiElement;
            // This cast throws if the instrument is not a SlapRecorderInstrument, before the
            // product type is checked.
            this.Instrument = (SlapRecorderInstrument)this.UiElement.Instrument;

            if (this.Instrument.ProductType != TaltaTecInstrument.TaltaTecProductType.WaterLinkRecorder
                && this.Instrument.ProductType != TaltaTecInstrument.TaltaTecProductType.PowerLinkRecorder)
            {
                throw new TaltaTecNotSupportedException(string.Format("productType({0}) is not supported", this.Instrument.ProductType));
            }

            if (this.Instrument.Configuration == null)
            {
                throw new ArgumentNullException("Configuration");
            }

            // All edits go to this clone. The instrument's own configuration changes only after a
            // successful upload, when the downloaded copy is copied into it.
            this.NewConfiguration = this.Instrument.Configuration.Clone();

            this.InitializeComponent();
        }

        /// <summary>
        /// Working copy read by the controls on Load, written on Upload, and sent by OnUploadWork.
        /// </summary>
        private SlapRecorderInstrument.SlapRecorderConfiguration NewConfiguration { get; }

        private SlapRecorderInstrument Instrument { get; }

        public InstrumentUiElement UiElement { get; }

        #region Non-public Methods

        private void RecorderConfigurationForm_Load(object sender, EventArgs e)
        {
            var productName = SlapRecorderInstrument.ProductNameFromProductType(this.Instrument.ProductType);

            // The designer texts contain a {0} placeholder that is filled with the product name
            // here.
            this.Text = string.Format(this.Text, productName);
            this.DeviceInfoGroupBox.Text = string.Format(this.DeviceInfoGroupBox.Text, productName);
            this.nameTextBox.Text = this.NewConfiguration.InstrumentName;
            this.DescriptionTextBox.Text = this.NewConfiguration.InstrumentDescription;
            this.SerialNumberLabel.DataBindings.Add("Text", this.NewConfiguration, "SerialNumber");
            this.FirmwareVersionStringLabel.DataBindings.Add("Text", this.NewConfiguration, "FirmwareVersionString");
            // Positions are set before the labels are written, so SetTrackBarLabel can raise a
            // stored interval that is below the minimum.
            SetTrackBarValueInSeconds(this.LogIntervalTrackBar, this.NewConfiguration.RawLogInterval);
            SetTrackBarValueInSeconds(this.SampleIntervalTrackBar, this.NewConfiguration.RawSampleInterval);
            SetTrackBarLabel(this.LogIntervalTrackBar, this.LogIntervalTrackLabel, LogTrackBarMinimum);
            SetTrackBarLabel(this.SampleIntervalTrackBar, this.SampleIntervalTrackLabel, IntervalTrackBarMinimum);
        }

        /// <summary>
        /// Copies the control values into the clone and asks for confirmation when erasing is
        /// chosen. It then locks the instrument UI and runs the upload on a background thread.
        /// </summary>
        private void uploadButton_Click(object sender, EventArgs e)
        {
            // Read the new configurations.
            this.NewConfiguration.InstrumentName = this.nameTextBox.Text;
            this.NewConfiguration.InstrumentDescription = this.DescriptionTextBox.Text;
            // The largest position gives 3600 seconds, which fits in a ushort.
            this.NewConfiguration.RawLogInterval = (ushort)GetTrackBarValueInSeconds(this.LogIntervalTrackBar);
            this.NewConfiguration.RawSampleInterval = (ushort)GetTrackBarValueInSeconds(this.SampleIntervalTrackBar);

            // The prompt defaults to its second button, so pressing Enter does not confirm the
            // erase.
            if (this.eraseDataCheckBox.Checked)
            {
                // If the user chose to erase the data then prompt user to make sure they really want to continue.
                DialogResult result = InstrumentDisplayForm.ShowMessageBox(
                    Resources.RecorderConfigurationForm_EraseDevicePrompt, 
                    Resources.RecorderConfigurationForm_Erasing_Device_Status_Prompt, 
                    MessageBoxButtons.YesNo, 
                    RadMessageIcon.Exclamation, 
                    MessageBoxDefaultButton.Button2);

                if (result != DialogResult.Yes)
                {
                    return;
                }
            }

            // Show the wait form while the configuration is uploaded.
            WaitForm.StartWaiting(string.Format(Resources.ConfigurationForm_Uploading_configuration_for, this.nameTextBox.Text), this, false);

            // Disables instruments on the same transport until OnUploadWorkCompleted passes nulls
            // to undo it.
            InstrumentDisplayForm.GetInstance?.SetEnableStateForInstrumentsOnTransport(this.UiElement, this, "Uploading configuration");
            
            var backgroundWorker = new BackgroundWorker();

            backgroundWorker.DoWork += this.OnUploadWork;
            backgroundWorker.RunWorkerCompleted += this.OnUploadWorkCompleted;
            backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs on the worker thread. Every path leaves a StringBuilder in args.Result, which the
        /// completion handler requires.
        /// </summary>
        private void OnUploadWork(object bwSender, DoWorkEventArgs args)
        {
            Utilities.SetThreadName(System.Threading.Thread.CurrentThread, "RecorderConfigurationForm");

            var statusStringBuilder = new StringBuilder();
            // Waits for exclusive use of the transport. If the wait fails, nothing is sent and a
            // busy message is returned instead.
            bool reLock = this.Instrument.Transport.AcquireLockWithTimeout(60000, null);

            if (reLock)
            {
                try
                {
                    TaltaTecTrace.TraceInformation("RecorderConfigurationForm: UploadConfiguration: " + this.NewConfiguration);

                    // Only the RecorderXStickSerialPortDevice transport is pointed at this
                    // instrument before the upload.
                    var recorderDevice = this.Instrument.Transport as RecorderXStickSerialPortDevice;
                    if ((object)recorderDevice != null)
                    {
                        recorderDevice.SetTargetInstrument(this.Instrument, false);
                    }

                    RecorderStatusCode result = SlapRecorderInstrument.UploadConfiguration(this.Instrument.Transport, this.NewConfiguration, this.eraseDataCheckBox.Checked);

                    if (result == RecorderStatusCode.RECORDER_SUCCESS)
                    {
                        // Reads the configuration back from the device instead of trusting the
                        // values that were sent.
                        var configuration = SlapRecorderInstrument.DownloadConfiguration(this.Instrument.Transport) as SlapRecorderInstrument.SlapRecorderConfiguration;
                        this.Instrument.Configuration.CopyFrom(configuration);

                        // This will trigger the UI to update
                        this.UiElement.Instrument = this.Instrument;
                    }

                    statusStringBuilder.AppendFormat(Resources.RecorderConfigurationForm_Configuration_upload_status, result);
                    TaltaTecTrace.TraceInformation("RecorderConfigurationForm: RESULT: " + statusStringBuilder);
                }
                catch (Exception ex)
                {
                    // The builder already holds text only if something threw after the status line
                    // was appended.
                    if (statusStringBuilder.Length > 0)
                    {
                        statusStringBuilder.Append(Resources.ConfigurationForm_DoubleNewLine);
                    }

                    statusStringBuilder.AppendFormat(Resources.RecorderConfigurationForm_An_unexpected_error_occurred, ex.Message);

                    TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Critical, true);
                }
                finally
                {
                    // The lock is released on success and on failure alike, since it was acquired.
                    this.Instrument.Transport.ReleaseLock();
                }
            }
            else
            {
                statusStringBuilder.Append("The configuration couldn't be uploaded right now because the serial port is in use. Please try again in a moment.");
            }

            args.Result = statusStringBuilder;
        }

        /// <summary>
        /// Runs after the worker finishes. It re-enables the instruments, closes the wait form,
        /// shows the status and closes this form.
        /// </summary>
        private void OnUploadWorkCompleted(object bwSender, RunWorkerCompletedEventArgs args)
        {
            // Re-enters itself on the UI thread, because it touches controls.
            if (this.InvokeRequired)
            {
                this.Invoke(
                    new MethodInvoker(() => this.OnUploadWorkCompleted(bwSender, args)));
                return;
            }

            Utilities.SetThreadName(System.Threading.Thread.CurrentThread, "RecorderConfigurationForm");
            
            InstrumentDisplayForm.GetInstance?.SetEnableStateForInstrumentsOnTransport(this.UiElement, null, null);

            WaitForm.StopWaiting();

            // OnUploadWork always stores a StringBuilder, so any other type means the worker did
            // not run as expected.
            var statusStringBuilder = args.Result as StringBuilder;
            if (statusStringBuilder == null)
            {
                throw new TaltaTecIncorrectTypeException("args.Result", "StringBuilder");
            }

            RadMessageBox.Show(this, statusStringBuilder.ToString());

            this.Close();
        }

        /// <summary>
        /// With the designer's range of 0 to 24, this gives (24 − 0) / 2 = 12.
        /// </summary>
        private static int TrackBarMidPoint([NotNull] RadTrackBar trackBar)
        {
            if (trackBar == null)
            {
                throw new ArgumentNullException("trackBar");
            }

            return (((int)trackBar.Maximum - (int)trackBar.Minimum) / 2);
        }

        /// <summary>
        /// Writes the label for a position and raises the position to trackBarMinimum first. Below
        /// the midpoint it shows position × 5 seconds; at or above it, (position − midpoint) × 5
        /// minutes.
        /// </summary>
        private static void SetTrackBarLabel([NotNull] RadTrackBar trackBar, [NotNull] Control label, int trackBarMinimum)
        {
            if (trackBar == null)
            {
                throw new ArgumentNullException("trackBar");
            }

            if (label == null)
            {
                throw new ArgumentNullException("label");
            }

            int midPoint = TrackBarMidPoint(trackBar);

            if (trackBar.Value < trackBarMinimum)
            {
                trackBar.Value = trackBarMinimum;
            }

            // For example, position 6 gives 30 seconds.
            if (trackBar.Value < midPoint)
            {
                int seconds = (int)trackBar.Value * TrackBarIncrement;
                string format = seconds == 1 ? Resources.RecorderConfigurationForm__0__second : Resources.RecorderConfigurationForm__0__seconds;
                label.Text = string.Format(format, seconds);
            }
            else
            {
                // For example, position 13 gives 5 minutes and position 24 gives 60 minutes.
                int minutes = ((int)trackBar.Value - midPoint) * TrackBarIncrement;
                // The midpoint itself would compute 0 minutes. It is shown as 1 minute, matching
                // the 60 seconds that GetTrackBarValueInSeconds returns for it.
                if (minutes == 0)
                {
                    minutes = TrackBarIncrement / TrackBarIncrement;
                }

                string format = minutes == 1 ? Resources.RecorderConfigurationForm__0__minute : Resources.RecorderConfigurationForm__0__minutes;
                label.Text = string.Format(format, minutes);
            }
        }

        /// <summary>
        /// Converts a position to seconds, the reverse of SetTrackBarValueInSeconds. For example, 6
        /// gives 30, 12 gives 60, 13 gives 300 and 24 gives 3600.
        /// </summary>
        private static int GetTrackBarValueInSeconds([NotNull] RadTrackBar trackBar)
        {
            if (trackBar == null)
            {
                throw new ArgumentNullException("trackBar");
            }

            int midPoint = TrackBarMidPoint(trackBar);

            // Uses <= so the midpoint gives 12 × 5 = 60 seconds, not 0 minutes.
            if (trackBar.Value <= midPoint)
            {
                return (int)trackBar.Value * TrackBarIncrement;
            }

            return ((int)trackBar.Value - midPoint) * TrackBarIncrement * 60;
        }

        /// <summary>
        /// Maps seconds to a position, and integer division rounds down. For example, 30 gives 6, 7
        /// gives 1, 60 gives 12, 120 gives 12 and 300 gives 13. Negative values throw.
        /// </summary>
        private static void SetTrackBarValueInSeconds([NotNull] RadTrackBar trackBar, int value)
        {
            if (trackBar == null)
            {
                throw new ArgumentNullException("trackBar");
            }

            if (value < 0)
            {
                throw new ArgumentOutOfRangeException("value");
            }

            int middlePosition = TrackBarMidPoint(trackBar);

            if (value < 60)
            {
                trackBar.Value = value / (TrackBarIncrement);
            }
            else
            {
                // For example, 3600 seconds gives 12 + 3600 / 60 / 5 = 24.
                trackBar.Value = middlePosition + (value / 60 / TrackBarIncrement);
            }
        }

        /// <summary>
        /// Keeps the sample interval no longer than the log interval. Positions can be compared
        /// directly because the mapping to seconds only ever increases.
        /// </summary>
        private void RegulateIntervals()
        {
            // When the sample interval is pulled down, both labels are rewritten so they match the
            // new positions.
            if (this.LogIntervalTrackBar.Value < this.SampleIntervalTrackBar.Value)
            {
                this.SampleIntervalTrackBar.Value = this.LogIntervalTrackBar.Value;
                SetTrackBarLabel(this.LogIntervalTrackBar, this.LogIntervalTrackLabel, LogTrackBarMinimum);
                SetTrackBarLabel(this.SampleIntervalTrackBar, this.SampleIntervalTrackLabel, IntervalTrackBarMinimum);
            }
        }

        /// <summary>
        /// Each change refreshes this bar's label and then enforces the sample ≤ log rule.
        /// </summary>
        private void LogIntervalTrackBar_ValueChanged(object sender, EventArgs e)
        {
            SetTrackBarLabel(this.LogIntervalTrackBar, this.LogIntervalTrackLabel, LogTrackBarMinimum);
            this.RegulateIntervals();
        }

        /// <summary>
        /// Moving the sample bar past the log bar is undone by RegulateIntervals.
        /// </summary>
        private void SampleIntervalTrackBar_ValueChanged(object sender, EventArgs e)
        {
            SetTrackBarLabel(this.SampleIntervalTrackBar, this.SampleIntervalTrackLabel, IntervalTrackBarMinimum);
            this.RegulateIntervals();
        }

        #endregion
    }
}
