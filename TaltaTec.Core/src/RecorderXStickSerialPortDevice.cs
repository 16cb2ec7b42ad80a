namespace TaltaTec
{
    using System;
    using System.Collections.Generic;

    using JetBrains.Annotations;

    /// <summary>The recorder XBEE serial port Xstick driver.</summary>
    public abstract class RecorderXStickSerialPortDevice : XStickSerialPortDevice
    {
        /// <summary>The radio instruments.</summary>
        private readonly List<RadioInstrument> radioInstruments = new List<RadioInstrument>();

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the RecorderXStickSerialPortDevice class.
        /// </summary>
        /// <param name="portName">
        /// The port name.
        /// </param>
        /// <param name="baudRate">
        /// The baud rate.
        /// </param>
        protected RecorderXStickSerialPortDevice(string portName, int baudRate)
            : base(portName, baudRate)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>Gets the radio instruments.</summary>
        public List<RadioInstrument> RadioInstruments
        {
            get
            {
                return this.radioInstruments;
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>Downloads from the instrument.</summary>
        /// <param name="radioInstrument">The radio instrument to download from.</param>
        /// <param name="lockAcquired">Flag to indicate the transport lock has already been acquired.</param>
        /// <returns>
        /// The downloaded readings, or null.
        /// </returns>
        /// <exception cref="ArgumentNullException">Missing radioInstrument parameter.</exception>
        [CanBeNull]
        public RecorderInstrument.RecorderReadings DownloadFromInstrument(
            [NotNull] RadioInstrument radioInstrument, bool lockAcquired)
        {
            if (radioInstrument == null)
            {
                throw new ArgumentNullException("radioInstrument");
            }

            TaltaTecTrace.TraceInformation(string.Format("DownloadFromInstrument({0})", radioInstrument));

            RecorderInstrument.RecorderReadings readings = null;

            // Resolution comes before setting the destination; a null result skips the download.
            RecorderInstrument recorderInstrument = radioInstrument.ResolveInstrument(lockAcquired);
            if (recorderInstrument != null)
            {
                // Without lockAcquired here, the destination is set without the caller's lock
                // state being passed on.
                if (this.SetDestinationRadio(radioInstrument.Radio))
                {
                    readings = recorderInstrument.DownloadReadings(lockAcquired);
                }
                else
                {
                    TaltaTecTrace.TraceError(
                        string.Format("GetInstrumentForRadio: Can't set destination radio: {0}", radioInstrument.Radio));
                }
            }
            else
            {
                TaltaTecTrace.TraceWarning("DownloadFromInstrument: GetInstrumentForRadioInstrument");
            }

            return readings;
        }

        /// <summary>Aims the stick at the radio of a recorder found behind it.</summary>
        /// <param name="instrument">The recorder.</param>
        /// <param name="commandModeEnabled">A flag indicating whether the command mode was enabled before this operation.</param>
        /// <returns>A flag indicating a successful operation.</returns>
        public bool SetTargetInstrument([NotNull] RecorderInstrument instrument, bool commandModeEnabled)
        {
            RadioInstrument radioInstrument = this.radioInstruments.Find(r => r.Instrument == instrument);
            if (radioInstrument == null)
            {
                TaltaTecTrace.TraceError(string.Format("SetTargetInstrument: no radio for {0}", instrument));
                return false;
            }

            return this.SetDestinationRadio(radioInstrument.Radio, commandModeEnabled);
        }

        #endregion

        /// <summary>
        /// Discovers the instruments.
        /// </summary>
        /// <param name="deepDiscover">
        /// Flag indicating to perform a deep discovery of the instruments.
        /// </param>
        protected override void DiscoverInstruments(bool deepDiscover = false)
        {
            // A zero timeout means discovery is skipped rather than waiting if another operation
            // holds the lock.
            if (this.AcquireLockWithTimeout(0.0))
            {
                try
                {
                    // Start of the actual discovery.
                    List<XBeeRadio> radios = this.FindRadios(2);

                    if (radios.Count > 0)
                    {
                        foreach (XBeeRadio radio in radios)
                        {
                            RadioInstrument radioInstrument = new RadioInstrument(null, this, radio);

                            // Check to see if this radio was already found
                            bool isPreviousRadio = false;
                            // Radios found before are reused, so an instrument resolved earlier is
                            // kept and not added again.
                            foreach (RadioInstrument previousRadioInstrument in this.radioInstruments)
                            {
                                if (previousRadioInstrument.Radio == radio)
                                {
                                    isPreviousRadio = true;
                                    radioInstrument = previousRadioInstrument;
                                    break;
                                }
                            }

                            // Only a deep scan talks to the instrument, and only once per radio
                            // until it resolves.
                            if (deepDiscover && (radioInstrument.Instrument == null))
                            {
                                RecorderInstrument instrument = radioInstrument.ResolveInstrument(true);
                                if (instrument != null)
                                {
                                    radioInstrument.Instrument = instrument;
                                    this.AddInstrument(instrument);
                                    TaltaTecTrace.TraceInformation(string.Format("Added {0}", instrument.GetType()));
                                }
                            }

                            // Add the radio
                            if (!isPreviousRadio)
                            {
                                this.radioInstruments.Add(radioInstrument);
                            }
                        }
                    }
                    else
                    {
                        TaltaTecTrace.TraceInformation("No radios found");
                    }
                }
                catch (Exception exc)
                {
                    TaltaTecTrace.LogException(exc, TaltaTecTrace.TraceMessageLevel.ERR, true);
                }
                finally
                {
                    // Released even on failure so later operations can take the lock.
                    this.ReleaseLock();
                }
            }
            else
            {
                TaltaTecTrace.TraceInformation("Skipping DiscoverInstruments");
            }
        }
    }
}
