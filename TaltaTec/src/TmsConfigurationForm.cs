/*
 * Lets the user rename a TMS recorder and change its location text, then uploads the change off
 * the UI thread. Load fills the boxes from the instrument's stored configuration; the Upload
 * button builds a new configuration, shows a wait form and disables the instruments on the same
 * transport, and runs UploadAndVerify on a background worker. UploadAndVerify holds the transport
 * lock while it uploads and re-reads the recorder, and returns a status text. The completion
 * handler undoes the waiting state, shows that text and closes the form.
 */
namespace TaltaTec
{
    #region Usings

    using System;
    using System.ComponentModel;
    using System.Text;
    using System.Windows.Forms;
    using TaltaTec.Common;
    using TaltaTec.Protocol.SLAP;
    using TaltaTec.Properties;
    using Telerik.WinControls;
    using Telerik.WinControls.UI;

    #endregion

    /// <summary>TmsConfigurationForm: shows a TMS recorder's name, location and clock, and uploads a new name and location.</summary>
    public partial class TmsConfigurationForm : RadForm
    {
        /// <summary>
        /// Fails at once, before any control exists, when the element is null, does not hold a
        /// TmsInstrument, or holds one with no configuration, so later handlers can read
        /// Configuration freely.
        /// </summary>
        public TmsConfigurationForm(InstrumentUiElement incomingInstrumentUiElement)
        {
            if (incomingInstrumentUiElement == null)
            {
                throw new ArgumentNullException("incomingInstrumentUiElement");
            }

            this.UiElement = incomingInstrumentUiElement;
            this.Instrument = this.UiElement.Instrument as TmsInstrument;
            if (this.Instrument?.Configuration == null)
            {
                throw new TaltaTecUnexpectedNullValueException("Configuration");
            }

            this.InitializeComponent();
        }

        private TmsInstrument Instrument { get; }

        public InstrumentUiElement UiElement { get; }

        #region Non-public Methods

        private void TmsConfigurationForm_Load(object sender, EventArgs e)
        {
            // The length limits are set before the text, so the boxes cap what the user can type.
            this.nameTextBox.MaxLength = TmsInstrument.MaxDeviceNameLength;
            this.locationTextBox.MaxLength = TmsInstrument.MaxLocationNameLength;
            this.nameTextBox.Text = this.Instrument.Configuration.InstrumentName;
            this.locationTextBox.Text = this.Instrument.Configuration.InstrumentDescription;
            // With no recorder timestamp the label is left without text.
            this.timeLabel.Text = this.Instrument.Configuration.TmsTimestamp?.Timestamp.ToString();
        }

        private void uploadButton_Click(object sender, EventArgs e)
        {
            // Only name and location come from the form; the calibration is carried over from the
            // current configuration.
            var newConfiguration = new TmsInstrument.TmsConfiguration(this.Instrument.Configuration.TmsCalibration)
                                       {
                                           InstrumentName = this.nameTextBox.Text,
                                           InstrumentDescription = this.locationTextBox.Text
                                       };

            WaitForm.StartWaiting(Resources.TmsConfigurationForm_Uploading_configuration_and_rebooting_the_device, this, false);
            // The form is passed as the owner here and null on completion, which restores the
            // instruments.
            InstrumentDisplayForm.GetInstance?.SetEnableStateForInstrumentsOnTransport(this.UiElement, this, "Uploading configuration");

            var backgroundWorker = new BackgroundWorker();
            backgroundWorker.DoWork += (bwSender, args) => args.Result = this.UploadAndVerify(newConfiguration);
            backgroundWorker.RunWorkerCompleted += this.OnUploadWorkCompleted;
            backgroundWorker.RunWorkerAsync();
        }

        private StringBuilder UploadAndVerify(TmsInstrument.TmsConfiguration newConfiguration)
        {
            Utilities.SetThreadName(System.Threading.Thread.CurrentThread, "TmsConfigurationForm");

            var statusStringBuilder = new StringBuilder();
            // When the lock cannot be had in time, only the port-in-use message is returned and
            // nothing is sent.
            if (!this.Instrument.Transport.AcquireLockWithTimeout(60000, null))
            {
                return statusStringBuilder.Append(Resources.TmsConfigurationForm_serial_port_is_in_use);
            }

            try
            {
                TaltaTecTrace.TraceInformation("TmsConfigurationForm: UploadConfiguration: " + newConfiguration);

                (this.Instrument.Transport as RecorderXStickSerialPortDevice)?.SetTargetInstrument(this.Instrument, false);

                RecorderStatusCode result = TmsInstrument.UploadConfiguration(this.Instrument.Transport, newConfiguration);
                // The verify step runs only on Success; any other code is still reported below.
                if (result == RecorderStatusCode.Success)
                {
                    // The restarted recorder is read back, so the instrument shows what it stored.
                    WaitForm.Prompt = Resources.TmsConfigurationForm_Verifying_the_new_configuration;
                    // The configuration is read back from the recorder, so the instrument holds
                    // what the device actually stored.
                    this.Instrument.RefreshConfiguration(true);
                    this.UiElement.Instrument = this.Instrument;
                }

                statusStringBuilder.AppendFormat(Resources.RecorderConfigurationForm_Configuration_upload_status, result);
            }
            catch (Exception ex)
            {
                // Errors are turned into status text, so the completion handler still shows a
                // message and closes the form.
                statusStringBuilder.AppendFormat(Resources.RecorderConfigurationForm_An_unexpected_error_occurred, ex.Message);
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Critical, true);
            }
            finally
            {
                // Runs on success and on error alike, and is reached only after the lock was
                // taken.
                this.Instrument.Transport.ReleaseLock();
            }

            return statusStringBuilder;
        }

        private void OnUploadWorkCompleted(object bwSender, RunWorkerCompletedEventArgs args)
        {
            // Re-enters itself on the UI thread when raised elsewhere, because the steps below
            // touch controls.
            if (this.InvokeRequired)
            {
                this.Invoke(new MethodInvoker(() => this.OnUploadWorkCompleted(bwSender, args)));
                return;
            }

            InstrumentDisplayForm.GetInstance?.SetEnableStateForInstrumentsOnTransport(this.UiElement, null, null);
            WaitForm.StopWaiting();
            RadMessageBox.Show(this, args.Result.ToString());
            // The form closes after every upload attempt, whatever its result.
            this.Close();
        }

        #endregion
    }
}
