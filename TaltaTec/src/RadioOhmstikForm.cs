/*
 * Drives a measurement window for a radio device: it shows the device's LCD bitmap, logs final
 * readings as rows in a grid and as CSV lines in a document, and adds GPS data when a GPS unit is
 * present. The factory asks the user for an output path and builds the form. Load hooks up the GPS
 * and starts a 5000 ms timer whose tick opens the device and subscribes to its measurement and
 * bitmap events. Measurements are marshaled to the UI thread and pass through AddNewMeasurement to
 * WriteCurrentMeasurement, while separate timers watch for lost signal and switch the activity
 * LEDs back off. Closing the form unsubscribes, releases the GPS through its property setter and
 * closes the device.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using JetBrains.Annotations;
using TaltaTec.Properties;
using Telerik.WinControls;
using Telerik.WinControls.UI;

namespace TaltaTec
{
    /// <summary>
    ///     Module will handle the main radio ohmstik form.
    /// </summary>
    public class RadioOhmstikForm : RadForm
    {
        /// <summary>
        /// Created once in the constructor from the user's chosen path. Its AppendMeasurementCalls
        /// count supplies the next row ID and the count shown in the link label.
        /// </summary>
        private readonly RadioOhmstikMeasurementsDocument measurementsDocument;
        /// <summary>
        /// Device wrapper supplied by the caller. The form opens it on a timer tick, subscribes to
        /// its events and closes it when the form closes.
        /// </summary>
        private readonly RadioOhmstikUi radioOhmStik;
        /// <summary>
        /// Backing field for GpsDevice. It is changed only through the setter, so opening, closing
        /// and event subscription stay paired.
        /// </summary>
        private GpsInstrument gpsDevice;
        /// <summary>
        /// Set by noSignalTimer_Tick after it shows the no-signal image, so the next tick only
        /// clears it and skips the timeout check.
        /// </summary>
        private bool showingNoSignalImage;
        private IContainer components;
        private RadPanel lcdBackgroundPanel;
        private PictureBox remoteLCDPictureBox;
        /// <summary>
        /// 1000 ms interval, started only after a successful Open in openConnectionTimer_Tick.
        /// </summary>
        private System.Windows.Forms.Timer noSignalTimer;
        private PictureBox gpsActivityPictureBox;
        private PictureBox xstickActivityPictureBox;
        private RadTextBox commentTextBox;
        /// <summary>
        /// No Interval is set for either flicker timer in InitializeComponent, so the WinForms
        /// Timer default applies to how long an LED stays lit.
        /// </summary>
        private System.Windows.Forms.Timer gpsLEDFlickerTimer;
        private System.Windows.Forms.Timer xstickLEDFlickerTimer;
        private RadLabel measurementLabel;
        private RadLabel gpsDataLabel;
        private RadGroupBox CommentGroupBox;
        private RadGroupBox GpsGroupBox;
        private RadGroupBox OhmstikGroupBox;
        /// <summary>
        /// 5000 ms interval. It drives both the first connection attempt and every retry after a
        /// failed Open.
        /// </summary>
        private System.Windows.Forms.Timer openConnectionTimer;
        private RadGridView gridView;
        private LinkLabel numMeasurementsWrittenLabel;

        /// <summary>
        /// Private, so instances come only from GetRadioOhmstikForm, which turns any exception
        /// thrown here into a null result.
        /// </summary>
        private RadioOhmstikForm([NotNull] RadioOhmstikUi radioOhmStik, [NotNull] string measurementsDocumentFilePath)
        {
            if (radioOhmStik == null) throw new ArgumentNullException("radioOhmStik");
            // An empty path is rejected with the same exception as null.
            if (string.IsNullOrEmpty(measurementsDocumentFilePath))
            {
                throw new ArgumentNullException("measurementsDocumentFilePath");
            }
            TaltaTecTrace.TraceEnterFunction("RadioOhmstikForm");
            // Must run before InitializeGridView, because gridView is created inside
            // InitializeComponent and would be null otherwise.
            this.InitializeComponent();
            InitializeGridView();
            this.radioOhmStik = radioOhmStik;
            // Built after the controls exist. If construction throws, the exception leaves the
            // constructor and the factory logs it.
            this.measurementsDocument = new RadioOhmstikMeasurementsDocument(measurementsDocumentFilePath);
            // Starts with an empty comment, so the first measurement line gets an empty comment
            // field unless the user types one.
            commentTextBox.Text = string.Empty;
            TaltaTecTrace.TraceExitFunction("RadioOhmstikForm");
        }

        /// <summary>
        ///     Gets/sets the GPS unit. Can be null.
        /// </summary>
        [CanBeNull]
        public GpsInstrument GpsDevice
        {
            // May return null before any GPS unit is assigned and after the form closes, since
            // both closing handlers set it to null.
            get { return this.gpsDevice; }
            set
            {
                // The equality check keeps a reassignment of the same device from closing and
                // reopening it and adding a second handler. The old device is unsubscribed before
                // it is closed, and the new one is opened before it is subscribed.
                if (!Object.Equals(value, this.gpsDevice))
                {
                    if (this.gpsDevice != null)
                    {
                        this.gpsDevice.NewGpsLocation -= this.gpsDevice_NewGPSLocation;
                        this.gpsDevice.Close();
                    }
                    this.gpsDevice = value;
                    if (this.gpsDevice != null)
                    {
                        this.gpsDevice.Open();
                        this.gpsDevice.NewGpsLocation += this.gpsDevice_NewGPSLocation;
                    }
                }
            }
        }

        /// <summary>
        ///     A factory method to create a new measurements form.
        /// </summary>
        /// <param name="radioOhmStik"></param>
        /// <returns></returns>
        [CanBeNull]
        public static RadioOhmstikForm GetRadioOhmstikForm([NotNull] RadioOhmstikUi radioOhmStik)
        {
            // Checked before the file dialog, so a null argument throws to the caller instead of
            // being logged and swallowed by the catch below.
            if (radioOhmStik == null) throw new ArgumentNullException("radioOhmStik");
            // Stays null when the user cancels the file choice (empty path) or when creation
            // throws. Callers must handle a null form.
            RadioOhmstikForm result = null;
            try
            {
                // A null or empty result is treated as a cancelled choice, and no form is built.
                string outputfilePath = RadioOhmstikMeasurementsDocument.GetFilePathFromUser();
                if (!string.IsNullOrEmpty(outputfilePath))
                {
                    result = new RadioOhmstikForm(radioOhmStik, outputfilePath);
                }
            }
            catch (Exception ex)
            {
                // Logged at error level. The caller sees only a null return, with no exception.
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
            }
            return result;
        }

        /// <summary>
        /// Compares the property name ordinally and case-sensitively. Changes to any other property
        /// are ignored and leave the handler subscribed.
        /// </summary>
        private void radioOhmStik_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (String.CompareOrdinal(e.PropertyName, "Gps") == 0)
            {
                // This handler is needed only until the first GPS device arrives, so it removes
                // itself.
                this.radioOhmStik.PropertyChanged -= this.radioOhmStik_PropertyChanged;
                // Goes through the setter, which opens the new device and subscribes
                // gpsDevice_NewGPSLocation.
                this.GpsDevice = this.radioOhmStik.Gps;
            }
        }

        /// <summary>
        /// Private one-shot notification. It is raised by the bitmap and measurement handlers, and
        /// its single subscriber is attached after each successful Open.
        /// </summary>
        private event EventHandler FirstMessageFromRadioOhmstik;

        private void RadioOhmstikForm_Load(object sender, EventArgs e)
        {
            // With no GPS yet, the form waits for the "Gps" property change. The timer tick
            // assigns it again when present, which the setter ignores if it is the same device.
            if (this.radioOhmStik.Gps == null)
            {
                this.radioOhmStik.PropertyChanged += this.radioOhmStik_PropertyChanged;
            }
            else
            {
                this.GpsDevice = this.radioOhmStik.Gps;
            }
            // The first connection attempt is deferred by the timer's 5000 ms interval rather than
            // made during Load.
            openConnectionTimer.Start();
            // Runs on every close, whether or not a connection was opened. It stops the retry
            // timer, drops the GPS wait handler and releases the GPS device through the setter.
            this.FormClosing += (s, args) =>
                                {
                                    openConnectionTimer.Stop();
                                    this.radioOhmStik.PropertyChanged -= this.radioOhmStik_PropertyChanged;
                                    GpsDevice = null;
                                };
        }

        /// <summary>
        ///     Open the connection to the radio ohmstik.
        /// </summary>
        private void openConnectionTimer_Tick(object sender, EventArgs e)
        {
            // Stopped first so the timer cannot fire again while Open is running or after it
            // succeeds. On failure it is restarted in the catch, so a connection is retried every
            // 5000 ms until Open succeeds.
            openConnectionTimer.Stop();
            try
            {
                // If Open throws, none of the subscriptions below are made, and the catch restarts
                // the timer for another attempt.
                radioOhmStik.Open();
                this.FirstMessageFromRadioOhmstik += this.RadioOhmstikForm_FirstMessageFromRadioOhmstik;
                // The device events are subscribed only after Open succeeds, so the handlers
                // receive data only from an opened device.
                this.radioOhmStik.NewMeasurementFromDevice += this.radioOhmStik_NewMeasurementFromDevice;
                this.radioOhmStik.NewBitmapFromDevice += this.radioOhmStik_NewBitmapFromDevice;
                if (this.radioOhmStik.Gps != null)
                {
                    // Picks up a GPS unit that became available between Load and a successful
                    // connection. The setter ignores it if it is the one already held.
                    this.GpsDevice = this.radioOhmStik.Gps;
                }

                // Attached only after a successful Open, so closing the form before a connection
                // exists does not unsubscribe, close the device or stop the timers here.
                this.FormClosing += this.RadioOhmstikForm_FormClosing;
                noSignalTimer.Start();
            }
            catch (Exception ex)
            {
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                // Restarting the timer gives the next attempt a full 5000 ms delay.
                openConnectionTimer.Start();
            }
        }

        /// <summary>
        /// Unsubscribes the device events first, so no measurement or bitmap handler runs against
        /// controls during shutdown. It then releases the GPS, closes the device and stops all
        /// three timers.
        /// </summary>
        private void RadioOhmstikForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            TaltaTecTrace.TraceEnterFunction("RadioOhmstikForm_FormClosing");
            try
            {
                this.radioOhmStik.NewMeasurementFromDevice -= this.radioOhmStik_NewMeasurementFromDevice;
                this.radioOhmStik.NewBitmapFromDevice -= this.radioOhmStik_NewBitmapFromDevice;
                // The setter unsubscribes the GPS location handler and closes the GPS device.
                GpsDevice = null;
                radioOhmStik.Close();
                noSignalTimer.Stop();
                gpsLEDFlickerTimer.Stop();
                xstickLEDFlickerTimer.Stop();
                // Blocks the UI thread for one second before the close continues.
                Thread.Sleep(1000);
            }
            catch (Exception ex)
            {
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                // Rethrown after logging, so the exception propagates out of FormClosing.
                throw;
            }
            TaltaTecTrace.TraceExitFunction("RadioOhmstikForm_FormClosing");
        }

        /// <summary>
        /// Only traces. Its effect is to remove itself, which turns later raises of the event into
        /// no-ops.
        /// </summary>
        private void RadioOhmstikForm_FirstMessageFromRadioOhmstik(object sender, EventArgs e)
        {
            TaltaTecTrace.TraceEnterFunction("RadioOhmstikForm_FirstMessageFromRadioOhmstik");
            // The handler removes itself, so the event is null afterwards. The null checks where
            // it is raised make it fire at most once per subscription.
            this.FirstMessageFromRadioOhmstik -= this.RadioOhmstikForm_FirstMessageFromRadioOhmstik;
            TaltaTecTrace.TraceExitFunction("RadioOhmstikForm_FirstMessageFromRadioOhmstik");
        }

        /// <summary>
        ///     We got a newGPSLocation event
        /// </summary>
        private void gpsDevice_NewGPSLocation(object sender, EventArgs e)
        {
            TaltaTecTrace.TraceEnterFunction("gpsDevice_NewGPSLocation");
            if (this.GpsDevice == null)
            {
                // Thrown on the thread that raised the event. The handler has no catch, so the
                // exception reaches the GPS device's event raiser.
                throw new TaltaTecUnexpectedNullValueException("GpsDevice");
            }

            // Device events can arrive off the UI thread. Invoke runs the update on the UI thread
            // and blocks the caller until it finishes.
            if (this.InvokeRequired)
            {
                this.Invoke(
                    (MethodInvoker)
                    (() =>
                     {
                         // Falls back to the raw location while no friendly string is available.
                         this.gpsDataLabel.Text = this.GpsDevice.FriendlyGpsString.Length > 0
                                                      ?
                                                          this.GpsDevice.FriendlyGpsString
                                                      :
                                                          this.GpsDevice.LastRawLocation;
                         // Lights the GPS LED and starts gpsLEDFlickerTimer, which switches it off
                         // on its first tick.
                         this.FlickerLed(this.gpsActivityPictureBox);
                     }));
            }
            else
            {
                this.gpsDataLabel.Text = this.GpsDevice.FriendlyGpsString.Length > 0
                                             ? this.GpsDevice.FriendlyGpsString
                                             : this.GpsDevice.LastRawLocation;
                this.FlickerLed(this.gpsActivityPictureBox);
            }

            TaltaTecTrace.TraceExitFunction("gpsDevice_NewGPSLocation");
        }

        /// <summary>
        ///     New bitmap from device
        /// </summary>
        private void radioOhmStik_NewBitmapFromDevice(object sender, EventArgs e)
        {
            // Unlike the measurement handler, this one has no try/catch, so an exception here goes
            // back to the device's event raiser.
            TaltaTecTrace.TraceEnterFunction("radioOhmStik_NewBitmapFromDevice");
            if (this.InvokeRequired)
            {
                this.Invoke(
                    (MethodInvoker)
                    (() =>
                     {
                         if (this.FirstMessageFromRadioOhmstik != null)
                         {
                             this.FirstMessageFromRadioOhmstik(this, EventArgs.Empty);
                         }

                         // Shows the device's latest LCD bitmap. It replaces the no-signal image
                         // that noSignalTimer_Tick may have set.
                         this.remoteLCDPictureBox.Image = radioOhmStik.RemoteLcdBitmap;
                     }));
            }
            else
            {
                if (this.FirstMessageFromRadioOhmstik != null)
                {
                    this.FirstMessageFromRadioOhmstik(this, EventArgs.Empty);
                }

                this.remoteLCDPictureBox.Image = radioOhmStik.RemoteLcdBitmap;
            }

            TaltaTecTrace.TraceExitFunction("radioOhmStik_NewBitmapFromDevice");
        }

        /// <summary>
        /// Returns seven comma-separated GPS fields that form the tail of each CSV line written by
        /// WriteCurrentMeasurement.
        /// </summary>
        private string GetCurrentGpsDataAsCsv()
        {
            TaltaTecTrace.TraceEnterFunction("GetCurrentGPSDataAsCSV");
            // Six commas give seven empty fields, matching the seven-field format below. The CSV
            // line keeps the same column count with no GPS, or when reading a GPS property throws.
            string gpsPositionString = ",,,,,,";
            if (this.GpsDevice != null)
            {
                try
                {
                    // Culture-sensitive values are formatted with the invariant culture, so a
                    // decimal separator is '.' rather than a locale comma that would shift the CSV
                    // columns.
                    gpsPositionString = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3},{4},{5},{6}",
                                                      this.GpsDevice.UtcOfPosition,
                                                      this.GpsDevice.LatitudeFormattedString,
                                                      this.GpsDevice.LongitudeFormattedString,
                                                      this.GpsDevice.GpsQualityIndicatorRaw,
                                                      this.GpsDevice.NumberOfSatellitesInUse,
                                                      this.GpsDevice.HorizontalDilutionOfPosition,
                                                      this.GpsDevice.AntennaAltitude);
                }
                catch (Exception ex)
                {
                    // string.Format throws before the assignment, so the all-empty default is
                    // returned, never a partial line.
                    TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
                }
            }

            TaltaTecTrace.TraceExitFunction("GetCurrentGPSDataAsCSV");
            return gpsPositionString;
        }

        /// <summary>
        /// Called once from the constructor. It defines the six columns that the grid rows in
        /// WriteCurrentMeasurement fill by position.
        /// </summary>
        private void InitializeGridView()
        {
            // Columns are cleared so the grid holds only these six, in the order the rows in
            // WriteCurrentMeasurement rely on.
            this.gridView.MasterTemplate.Columns.Clear();

            // Integer ID column shown with zero decimals and read-only. It holds the measurementID
            // computed in WriteCurrentMeasurement.
            var idColumn = new GridViewDecimalColumn
                               {
                                   DataType = typeof (int),
                                   DecimalPlaces = 0,
                                   HeaderText = Resources.RadioOhmstikForm_Grid_ID,
                                   Name = "idColumn",
                                   ReadOnly = true,
                                   Width = 120
                               };

            var commentColumn = new GridViewTextBoxColumn
                                    {
                                        HeaderText = Resources.RadioOhmstikForm_Grid_Comment,
                                        Name = "commentColumn",
                                        Width = 121
                                    };

            // Uses the short date picker format, so the grid shows the timestamp's date.
            var timestampColumn = new GridViewDateTimeColumn
                                      {
                                          Format = DateTimePickerFormat.Short,
                                          HeaderText = Resources.RadioOhmstikForm_Grid_Time,
                                          Name = "timestampColumn",
                                          Width = 135
                                      };

            // Amps and uOhms columns are float with four decimals. The CSV line gets up to five
            // decimals instead.
            var ampsColumn = new GridViewDecimalColumn
                                 {
                                     DataType = typeof (float),
                                     DecimalPlaces = 4,
                                     HeaderText = Resources.RadioOhmstikForm_Grid_Amps,
                                     Name = "ampsColumn",
                                     Width = 120
                                 };

            var uOhmsColumn = new GridViewDecimalColumn
                                  {
                                      DataType = typeof (float),
                                      DecimalPlaces = 4,
                                      HeaderText = Resources.RadioOhmstikForm_Grid_uOhms,
                                      Name = "uOhmsColumn",
                                      Width = 120
                                  };

            var locationColumn = new GridViewTextBoxColumn
                                     {
                                         HeaderText = Resources.RadioOhmstikForm_Grid_GPS,
                                         Name = "locationColumn",
                                         Width = 121
                                     };

            // The order of this array fixes column positions. Reordering it without changing the
            // object array in WriteCurrentMeasurement would put values under the wrong headers.
            this.gridView.MasterTemplate.Columns.AddRange(new GridViewDataColumn[]
                                                              {
                                                                  idColumn, commentColumn, timestampColumn,
                                                                  ampsColumn, uOhmsColumn, locationColumn
                                                              });
        }

        /// <summary>
        /// Builds one CSV line and one grid row for a final measurement. Exceptions are logged and
        /// not rethrown, so the device event handler keeps running.
        /// </summary>
        private void WriteCurrentMeasurement([NotNull] RadioOhmstikUi.OhmstikMeasurement measurement)
        {
            if (measurement == null) throw new ArgumentNullException("measurement");
            TaltaTecTrace.TraceEnterFunction("WriteCurrentMeasurement");
            try
            {
                // The ID is one past the number of append calls so far. It is read before
                // AppendMeasurement below increments anything.
                int measurementID = measurementsDocument.AppendMeasurementCalls + 1;
                // The grid's location cell is empty when no GPS unit is assigned.
                string gpsPositionString = this.GpsDevice != null
                                               ?
                                                   this.GpsDevice.FriendlyGpsString
                                               :
                                                   string.Empty;
                string measurementIDString = measurementID.ToString(CultureInfo.InvariantCulture);
                // "0.#####" keeps up to five decimals with no trailing zeros, e.g. 0.123456 ->
                // "0.12346" and 2.5 -> "2.5". The grid column shows four.
                string measurementAmpsString = measurement.AmpsMeasurement.ToString("0.#####", CultureInfo.InvariantCulture);
                string measurementUOhmsString = measurement.UOhmsMeasurement.ToString("0.#####", CultureInfo.InvariantCulture);
                // Date and time use the current culture, unlike the amps and uOhms values, which
                // are formatted with the invariant culture.
                string measurementDateString = measurement.Timestamp.ToShortDateString();
                string measurementTimeString = measurement.Timestamp.ToLongTimeString();
                // Trim runs before the replacements, so only outer whitespace is dropped. CR and
                // LF are replaced separately, so "a,b\r\nc" becomes "a b -  - c".
                string ohmstikMeasurementString = commentTextBox.Text.Trim();
                // Clean out any characters that would ruin csv formatting
                ohmstikMeasurementString = ohmstikMeasurementString.Replace("\n", " - ");
                ohmstikMeasurementString = ohmstikMeasurementString.Replace("\r", " - ");
                // Commas in the comment become spaces, so the comment stays a single CSV field.
                ohmstikMeasurementString = ohmstikMeasurementString.Replace(",", " ");
                // Line layout: ID, amps, uOhms, date, time, comment, then the seven GPS fields, 13
                // fields in all.
                string measurementCsv = string.Format("{0},{1},{2},{3},{4},{5}", measurementIDString,
                                                      measurementAmpsString, measurementUOhmsString,
                                                      measurementDateString, measurementTimeString,
                                                      ohmstikMeasurementString);
                // Example with ID 3, amps 0.5, uOhms 12.25, comment "pole 4" and no GPS:
                // "3,0.5,12.25,<date>,<time>,pole 4,,,,,,,", 13 fields.
                string gpsPositionCsv = GetCurrentGpsDataAsCsv();
                string measurementLine = string.Format("{0},{1}", measurementCsv, gpsPositionCsv);

                // Values follow the column order set in InitializeGridView. The grid gets the
                // friendly GPS string, while the file gets the raw GPS fields. The row is added
                // before the file append, so if the append throws, the row stays but the count
                // label is not updated.
                this.gridView.Rows.Add(new object[]
                                           {
                                               measurementID, ohmstikMeasurementString, measurement.Timestamp,
                                               measurement.AmpsMeasurement, measurement.UOhmsMeasurement,
                                               gpsPositionString
                                           });

                // Called after the grid row is added. An exception here is caught below, so the
                // grid can show a row the file lacks.
                this.measurementsDocument.AppendMeasurement(measurementLine);

                // Formats the resource string with the document's append count and file path. The
                // link label then lets the user open that file's folder.
                this.numMeasurementsWrittenLabel.Text =
                    string.Format(Resources.Ohmstik_NumMeasurementsWrittenFormatString,
                                  this.measurementsDocument.AppendMeasurementCalls,
                                  this.measurementsDocument.Filepath);
            }
            catch (Exception ex)
            {
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
            }
            TaltaTecTrace.TraceExitFunction("WriteCurrentMeasurement");
        }

        /// <summary>
        ///     We have a new measurement from the xstick
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioOhmStik_NewMeasurementFromDevice(object sender, EventArgs e)
        {
            TaltaTecTrace.TraceEnterFunction("radioOhmStik_NewMeasurementFromDevice");
            try
            {
                // Any other EventArgs type is treated as an error. The exception is logged below
                // and the event is dropped.
                var args = e as RadioOhmstikUi.NewMeasurementEventArgs;
                if (args == null)
                {
                    throw new TaltaTecIncorrectTypeException("EventArgs",
                                                               "RadioOhmstikUI.NewMeasurementEventArgs");
                }
                // Raised on the calling thread, before marshaling, unlike in the bitmap handler,
                // where it is raised inside Invoke.
                if (this.FirstMessageFromRadioOhmstik != null)
                {
                    this.FirstMessageFromRadioOhmstik(this, EventArgs.Empty);
                }
                if (this.InvokeRequired)
                {
                    // Invoke blocks the device's thread until AddNewMeasurement, including the
                    // grid update and the file append, has finished on the UI thread.
                    this.Invoke((MethodInvoker) (() => this.AddNewMeasurement(args.OhmstikMeasurement)));
                }
                else
                {
                    AddNewMeasurement(args.OhmstikMeasurement);
                }
            }
            catch (Exception ex)
            {
                // Logged and swallowed, so a bad event or a failed marshal does not reach the
                // device's event raiser.
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
            }

            TaltaTecTrace.TraceExitFunction("radioOhmStik_NewMeasurementFromDevice");
        }

        /// <summary>
        /// Runs on the UI thread. Only final measurements are written, but every measurement
        /// flickers the xstick LED.
        /// </summary>
        private void AddNewMeasurement([NotNull] RadioOhmstikUi.OhmstikMeasurement newMeasurement)
        {
            // Reached from the measurement handler, either directly or through Invoke.
            if (newMeasurement == null) throw new ArgumentNullException("newMeasurement");
            FlickerLed(xstickActivityPictureBox);
            if (newMeasurement.IsFinal)
            {
                WriteCurrentMeasurement(newMeasurement);
            }
            // Shows one resource text for a final measurement and another for a non-final one.
            // noSignalTimer_Tick clears it when the signal is lost.
            measurementLabel.Text = newMeasurement.IsFinal
                                        ? Resources.RadioOhmstikForm_Taking_measurement
                                        : Resources.RadioOhmstikForm_Waiting_for_Ohmstik;
        }

        /// <summary>
        ///     This timer will check to see if we still have a remote Radio Ohmstik.
        /// </summary>
        private void noSignalTimer_Tick(object sender, EventArgs e)
        {
            // Example: with LastActivityTimestamp 5 seconds ago, the check shows the no-signal
            // image. With 3 seconds, the flag stays false and the next tick checks again.
            try
            {
                // While the flag is set, a tick only clears it. With the 1000 ms interval, the
                // no-signal check therefore runs at most every second tick, about every 2 seconds.
                if (!showingNoSignalImage)
                {
                    // DateTime.MinValue is taken to mean nothing has been heard from the device
                    // yet. Otherwise the elapsed time is compared with 4 seconds.
                    if ((this.radioOhmStik.LastActivityTimestamp == DateTime.MinValue) ||
                        (DateTime.Now.Subtract(this.radioOhmStik.LastActivityTimestamp).TotalSeconds >= 4))
                    {
                        showingNoSignalImage = true;

                        // Replaces the LCD bitmap until radioOhmStik_NewBitmapFromDevice sets a
                        // new one.
                        this.remoteLCDPictureBox.Image = Resources.Ohmstik_LCD_NoSignal;
                        this.measurementLabel.Text = String.Empty;
                    }
                    else
                    {
                        this.showingNoSignalImage = false;
                    }
                }
                else
                {
                    this.showingNoSignalImage = false;
                }
            }
            catch (Exception ex)
            {
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.Error, true);
            }
        }

        /// <summary>
        /// Shared by the GPS and measurement paths. Each LED has its own timer, so the two can be
        /// lit independently.
        /// </summary>
        private void FlickerLed([NotNull] PictureBox ledControl)
        {
            if (ledControl == null) throw new ArgumentNullException("ledControl");
            TaltaTecTrace.TraceEnterFunction("FlickerLED");
            SetLedState(ledControl, true);
            // Any control other than the xstick LED is treated as the GPS LED. The matching
            // timer's first tick switches the LED back off and stops the timer.
            if (ReferenceEquals(ledControl, xstickActivityPictureBox))
            {
                xstickLEDFlickerTimer.Start();
            }
            else
            {
                gpsLEDFlickerTimer.Start();
            }
            TaltaTecTrace.TraceExitFunction("FlickerLED");
        }

        /// <summary>
        /// Static, because it touches only the control passed in. It chooses between the red and
        /// grey LED images.
        /// </summary>
        private static void SetLedState([NotNull] PictureBox ledControl, bool on)
        {
            if (ledControl == null) throw new ArgumentNullException("ledControl");
            ledControl.Image =
                on
                    ? Resources.Common_led_rounded_h_red_clker_com
                    : Resources.Common_led_rounded_h_grey_clker_com;
        }

        private void xstickLEDFlickerTimer_Tick(object sender, EventArgs e)
        {
            // Stopping the timer first makes each flicker a single tick long.
            this.xstickLEDFlickerTimer.Stop();
            SetLedState(this.xstickActivityPictureBox, false);
        }

        private void gpsLEDFlickerTimer_Tick(object sender, EventArgs e)
        {
            // Same as the xstick timer, for the GPS LED.
            this.gpsLEDFlickerTimer.Stop();
            SetLedState(this.gpsActivityPictureBox, false);
        }

        /// <summary>
        /// Opening the file is allowed only after confirmation, because confirming also closes the
        /// form and ends data collection.
        /// </summary>
        private void numMeasurementsWrittenLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            var msg = RadMessageBox.Show(
                Resources.RadioOhmstikForm_Opening_the_file_will_terminate_data_collection__Are_you_sure,
                Resources.RadioOhmstikForm_Opening_Data_File, MessageBoxButtons.OKCancel, RadMessageIcon.Exclamation);
            // With OKCancel, any result other than Cancel opens the folder. The form closes even
            // when the file does not exist.
            if (msg != DialogResult.Cancel)
            {
                var filePath = this.measurementsDocument.Filepath;
                if (File.Exists(filePath))
                {
                    // combine the arguments together
                    // it doesn't matter if there is a space after ','
                    var argument = "/select, \"" + filePath + "\"";

                    // The Windows Explorer "/select," switch opens the containing folder with the
                    // file highlighted. The path is quoted so spaces in it survive.
                    Process.Start("explorer.exe", argument);
                }
                // Close raises FormClosing, which runs the handlers attached in Load and
                // openConnectionTimer_Tick and so closes the device.
                this.Close();
            }
        }

        /// <summary>
        /// components owns the three timers created with it in InitializeComponent, so disposing it
        /// disposes them.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls between paired BeginInit/SuspendLayout and
        /// EndInit/ResumeLayout calls. It also sets the timer intervals and wires the Tick,
        /// LinkClicked and Load handlers that the rest of the form depends on.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            RadLabel lcdDisplayLabel;
            var resources = new ComponentResourceManager(typeof (RadioOhmstikForm));
            this.lcdBackgroundPanel = new RadPanel();
            this.remoteLCDPictureBox = new PictureBox();
            this.noSignalTimer = new System.Windows.Forms.Timer(this.components);
            this.gpsActivityPictureBox = new PictureBox();
            this.xstickActivityPictureBox = new PictureBox();
            this.commentTextBox = new RadTextBox();
            this.gpsLEDFlickerTimer = new System.Windows.Forms.Timer(this.components);
            this.xstickLEDFlickerTimer = new System.Windows.Forms.Timer(this.components);
            this.measurementLabel = new RadLabel();
            this.gpsDataLabel = new RadLabel();
            this.CommentGroupBox = new RadGroupBox();
            this.GpsGroupBox = new RadGroupBox();
            this.OhmstikGroupBox = new RadGroupBox();
            this.openConnectionTimer = new System.Windows.Forms.Timer(this.components);
            this.gridView = new RadGridView();
            this.numMeasurementsWrittenLabel = new LinkLabel();
            lcdDisplayLabel = new RadLabel();
            ((ISupportInitialize) (lcdDisplayLabel)).BeginInit();
            ((ISupportInitialize) (this.lcdBackgroundPanel)).BeginInit();
            this.lcdBackgroundPanel.SuspendLayout();
            ((ISupportInitialize) (this.remoteLCDPictureBox)).BeginInit();
            ((ISupportInitialize) (this.gpsActivityPictureBox)).BeginInit();
            ((ISupportInitialize) (this.xstickActivityPictureBox)).BeginInit();
            ((ISupportInitialize) (this.commentTextBox)).BeginInit();
            ((ISupportInitialize) (this.measurementLabel)).BeginInit();
            ((ISupportInitialize) (this.gpsDataLabel)).BeginInit();
            ((ISupportInitialize) (this.CommentGroupBox)).BeginInit();
            this.CommentGroupBox.SuspendLayout();
            ((ISupportInitialize) (this.GpsGroupBox)).BeginInit();
            this.GpsGroupBox.SuspendLayout();
            ((ISupportInitialize) (this.OhmstikGroupBox)).BeginInit();
            this.OhmstikGroupBox.SuspendLayout();
            ((ISupportInitialize) (this.gridView)).BeginInit();
            ((ISupportInitialize) (this.gridView.MasterTemplate)).BeginInit();
            ((ISupportInitialize) (this)).BeginInit();
            this.SuspendLayout();
            // 
            // lcdDisplayLabel
            // 
            lcdDisplayLabel.Anchor = AnchorStyles.Top;
            lcdDisplayLabel.Location = new Point(289, 106);
            lcdDisplayLabel.Name = "label5";
            lcdDisplayLabel.Size = new Size(66, 18);
            lcdDisplayLabel.TabIndex = 31;
            lcdDisplayLabel.Text = "LCD Display";
            // 
            // lcdBackgroundPanel
            // 
            this.lcdBackgroundPanel.Anchor = AnchorStyles.Top;
            this.lcdBackgroundPanel.BackColor = Color.Black;
            this.lcdBackgroundPanel.Controls.Add(this.remoteLCDPictureBox);
            this.lcdBackgroundPanel.Location = new Point(186, 11);
            this.lcdBackgroundPanel.Name = "lcdBackgroundPanel";
            this.lcdBackgroundPanel.Size = new Size(273, 93);
            this.lcdBackgroundPanel.TabIndex = 7;
            // 
            // remoteLCDPictureBox
            // 
            this.remoteLCDPictureBox.Anchor = AnchorStyles.Top;
            this.remoteLCDPictureBox.ErrorImage = Resources.Ohmstik_LCD_NoSignal;
            this.remoteLCDPictureBox.Image = Resources.Ohmstik_LCD_TaltaTecLogo;
            this.remoteLCDPictureBox.InitialImage = Resources.Ohmstik_LCD_NoSignal;
            this.remoteLCDPictureBox.Location = new Point(15, 15);
            this.remoteLCDPictureBox.Name = "remoteLCDPictureBox";
            this.remoteLCDPictureBox.Size = new Size(244, 64);
            this.remoteLCDPictureBox.TabIndex = 0;
            this.remoteLCDPictureBox.TabStop = false;
            // 
            // noSignalTimer
            // 
            this.noSignalTimer.Interval = 1000;
            this.noSignalTimer.Tick += this.noSignalTimer_Tick;
            // 
            // gpsActivityPictureBox
            // 
            this.gpsActivityPictureBox.Anchor = AnchorStyles.Left;
            this.gpsActivityPictureBox.Image = Resources.Common_led_rounded_h_grey_clker_com;
            this.gpsActivityPictureBox.InitialImage = Resources.Common_led_rounded_h_grey_clker_com;
            this.gpsActivityPictureBox.Location = new Point(27, 24);
            this.gpsActivityPictureBox.Name = "gpsActivityPictureBox";
            this.gpsActivityPictureBox.Size = new Size(30, 15);
            this.gpsActivityPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.gpsActivityPictureBox.TabIndex = 15;
            this.gpsActivityPictureBox.TabStop = false;
            // 
            // xstickActivityPictureBox
            // 
            this.xstickActivityPictureBox.Anchor = AnchorStyles.Left;
            this.xstickActivityPictureBox.Image = Resources.Common_led_rounded_h_grey_clker_com;
            this.xstickActivityPictureBox.InitialImage = Resources.Common_led_rounded_h_grey_clker_com;
            this.xstickActivityPictureBox.Location = new Point(27, 24);
            this.xstickActivityPictureBox.Name = "xstickActivityPictureBox";
            this.xstickActivityPictureBox.Size = new Size(30, 15);
            this.xstickActivityPictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            this.xstickActivityPictureBox.TabIndex = 16;
            this.xstickActivityPictureBox.TabStop = false;
            // 
            // commentTextBox
            // 
            this.commentTextBox.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.commentTextBox.AutoSize = false;
            this.commentTextBox.Location = new Point(27, 23);
            this.commentTextBox.Name = "commentTextBox";
            this.commentTextBox.Size = new Size(545, 20);
            this.commentTextBox.TabIndex = 1;
            // 
            // gpsLEDFlickerTimer
            // 
            this.gpsLEDFlickerTimer.Tick += this.gpsLEDFlickerTimer_Tick;
            // 
            // xstickLEDFlickerTimer
            // 
            this.xstickLEDFlickerTimer.Tick += this.xstickLEDFlickerTimer_Tick;
            // 
            // measurementLabel
            // 
            this.measurementLabel.Anchor = AnchorStyles.Left;
            this.measurementLabel.Location = new Point(63, 22);
            this.measurementLabel.Name = "measurementLabel";
            this.measurementLabel.Size = new Size(107, 18);
            this.measurementLabel.TabIndex = 26;
            this.measurementLabel.Text = "Waiting for Ohmstik";
            // 
            // gpsDataLabel
            // 
            this.gpsDataLabel.Anchor = AnchorStyles.Left;
            this.gpsDataLabel.Location = new Point(63, 22);
            this.gpsDataLabel.Name = "gpsDataLabel";
            this.gpsDataLabel.Size = new Size(94, 18);
            this.gpsDataLabel.TabIndex = 27;
            this.gpsDataLabel.Text = "Looking for GPS...";
            // 
            // CommentGroupBox
            // 
            this.CommentGroupBox.AccessibleRole = AccessibleRole.Grouping;
            this.CommentGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.CommentGroupBox.Controls.Add(this.commentTextBox);
            this.CommentGroupBox.HeaderText = "Comment for next measurement";
            this.CommentGroupBox.Location = new Point(23, 188);
            this.CommentGroupBox.Name = "CommentGroupBox";
            this.CommentGroupBox.Size = new Size(598, 51);
            this.CommentGroupBox.TabIndex = 32;
            this.CommentGroupBox.Text = "Comment for next measurement";
            // 
            // GpsGroupBox
            // 
            this.GpsGroupBox.AccessibleRole = AccessibleRole.Grouping;
            this.GpsGroupBox.Controls.Add(this.gpsActivityPictureBox);
            this.GpsGroupBox.Controls.Add(this.gpsDataLabel);
            this.GpsGroupBox.HeaderText = "GPS";
            this.GpsGroupBox.Location = new Point(23, 135);
            this.GpsGroupBox.Name = "GpsGroupBox";
            this.GpsGroupBox.RootElement.MinSize = new Size(0, 0);
            this.GpsGroupBox.Size = new Size(254, 47);
            this.GpsGroupBox.TabIndex = 33;
            this.GpsGroupBox.Text = "GPS";
            // 
            // OhmstikGroupBox
            // 
            this.OhmstikGroupBox.AccessibleRole = AccessibleRole.Grouping;
            this.OhmstikGroupBox.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.OhmstikGroupBox.Controls.Add(this.xstickActivityPictureBox);
            this.OhmstikGroupBox.Controls.Add(this.measurementLabel);
            this.OhmstikGroupBox.HeaderText = "Radio Ohmstik";
            this.OhmstikGroupBox.Location = new Point(367, 135);
            this.OhmstikGroupBox.Name = "OhmstikGroupBox";
            this.OhmstikGroupBox.RootElement.MinSize = new Size(0, 0);
            this.OhmstikGroupBox.Size = new Size(254, 47);
            this.OhmstikGroupBox.TabIndex = 34;
            this.OhmstikGroupBox.Text = "Radio Ohmstik";
            // 
            // openConnectionTimer
            // 
            this.openConnectionTimer.Interval = 5000;
            this.openConnectionTimer.Tick += this.openConnectionTimer_Tick;
            // 
            // gridView
            // 
            this.gridView.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.gridView.AutoGenerateHierarchy = true;
            this.gridView.BackColor = Color.FromArgb(240, 241, 242);
            this.gridView.Cursor = Cursors.Default;
            this.gridView.EnableFastScrolling = true;
            this.gridView.EnableKineticScrolling = true;
            this.gridView.Font = new Font("Segoe UI", 8.25F);
            this.gridView.ForeColor = Color.Black;
            this.gridView.ImeMode = ImeMode.NoControl;
            this.gridView.Location = new Point(23, 245);
            this.gridView.MasterTemplate.AddNewRowPosition = SystemRowPosition.Bottom;
            this.gridView.MasterTemplate.AllowAddNewRow = false;
            this.gridView.MasterTemplate.AllowColumnChooser = false;
            this.gridView.MasterTemplate.AllowColumnReorder = false;
            this.gridView.MasterTemplate.AllowDeleteRow = false;
            this.gridView.MasterTemplate.AllowDragToGroup = false;
            this.gridView.MasterTemplate.AllowEditRow = false;
            this.gridView.MasterTemplate.AllowRowResize = false;
            this.gridView.MasterTemplate.AutoGenerateColumns = false;
            this.gridView.MasterTemplate.AutoSizeColumnsMode = GridViewAutoSizeColumnsMode.Fill;
            this.gridView.MasterTemplate.EnableAlternatingRowColor = true;
            this.gridView.MasterTemplate.EnableGrouping = false;
            this.gridView.MasterTemplate.EnableSorting = false;
            this.gridView.MasterTemplate.MultiSelect = true;
            this.gridView.MasterTemplate.ReadOnly = true;
            this.gridView.MasterTemplate.ShowRowHeaderColumn = false;
            this.gridView.Name = "gridView";
            this.gridView.ReadOnly = true;
            this.gridView.RightToLeft = RightToLeft.No;
            this.gridView.ShowGroupPanel = false;
            this.gridView.Size = new Size(598, 280);
            this.gridView.TabIndex = 35;
            this.gridView.Text = "gridView";
            // 
            // numMeasurementsWrittenLabel
            // 
            this.numMeasurementsWrittenLabel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.numMeasurementsWrittenLabel.Location = new Point(23, 532);
            this.numMeasurementsWrittenLabel.Name = "numMeasurementsWrittenLabel";
            this.numMeasurementsWrittenLabel.Size = new Size(598, 15);
            this.numMeasurementsWrittenLabel.TabIndex = 36;
            this.numMeasurementsWrittenLabel.TextAlign = ContentAlignment.MiddleRight;
            this.numMeasurementsWrittenLabel.LinkClicked += this.numMeasurementsWrittenLabel_LinkClicked;
            // 
            // RadioOhmstikForm
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(644, 556);
            this.Controls.Add(this.numMeasurementsWrittenLabel);
            this.Controls.Add(this.gridView);
            this.Controls.Add(this.OhmstikGroupBox);
            this.Controls.Add(this.GpsGroupBox);
            this.Controls.Add(this.CommentGroupBox);
            this.Controls.Add(lcdDisplayLabel);
            this.Controls.Add(this.lcdBackgroundPanel);
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimumSize = new Size(308, 383);
            this.Name = "RadioOhmstikForm";
            this.RootElement.ApplyShapeToControl = true;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Radio Ohmstik";
            this.Load += this.RadioOhmstikForm_Load;
            ((ISupportInitialize) (lcdDisplayLabel)).EndInit();
            ((ISupportInitialize) (this.lcdBackgroundPanel)).EndInit();
            this.lcdBackgroundPanel.ResumeLayout(false);
            ((ISupportInitialize) (this.remoteLCDPictureBox)).EndInit();
            ((ISupportInitialize) (this.gpsActivityPictureBox)).EndInit();
            ((ISupportInitialize) (this.xstickActivityPictureBox)).EndInit();
            ((ISupportInitialize) (this.commentTextBox)).EndInit();
            ((ISupportInitialize) (this.measurementLabel)).EndInit();
            ((ISupportInitialize) (this.gpsDataLabel)).EndInit();
            ((ISupportInitialize) (this.CommentGroupBox)).EndInit();
            this.CommentGroupBox.ResumeLayout(false);
            ((ISupportInitialize) (this.GpsGroupBox)).EndInit();
            this.GpsGroupBox.ResumeLayout(false);
            this.GpsGroupBox.PerformLayout();
            ((ISupportInitialize) (this.OhmstikGroupBox)).EndInit();
            this.OhmstikGroupBox.ResumeLayout(false);
            this.OhmstikGroupBox.PerformLayout();
            ((ISupportInitialize) (this.gridView.MasterTemplate)).EndInit();
            ((ISupportInitialize) (this.gridView)).EndInit();
            ((ISupportInitialize) (this)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
