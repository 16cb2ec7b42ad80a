/*
 * Reads a GPS receiver over a serial port. Open opens the port, drops input that is already
 * waiting, and starts a background thread that reads lines until Close sets the closing flag. Each
 * line goes to ProcessLine, which finds a GPGGA sentence, removes the checksum, and parses the
 * fields with GpsNmeaProtocol.ProcessGpgga. On success it rebuilds the position properties and
 * raises NewGpsLocation on that same reading thread. Close sets the flag, waits up to 2 s for the
 * thread, then closes the port.
 */
namespace TaltaTec
{
    using System;
    using System.Globalization;
    using System.Threading;

    using JetBrains.Annotations;

    using TaltaTec.Properties;

    /// <summary>A GPS receiver on a serial port; while open it reads NMEA sentences and takes its position from GGA.</summary>
    public class GpsInstrument : TaltaTecInstrument
    {
        /// <summary>
        /// The prefix includes the comma, so the text after it starts at the first field.
        /// </summary>
        private const string GpggaPrefix = "$GPGGA,";

        /// <summary>
        /// Volatile, so the reading thread sees the value Close writes without a lock.
        /// </summary>
        private volatile bool closing;
        private Thread readThread;

        public GpsInstrument([NotNull] GpsSerialPortDevice device)
            : base(device, TaltaTecProductType.Unknown)
        {
            // The strings start empty rather than null, so anything read before the first fix gets
            // "".
            this.LastRawLocation = string.Empty;
            this.FriendlyGpsString = string.Empty;
            this.UtcOfPosition = string.Empty;
            this.LatitudeFormattedString = string.Empty;
            this.LongitudeFormattedString = string.Empty;
        }

        /// <summary>Raised on the reading thread after each GGA sentence that gives a position.</summary>
        public event EventHandler NewGpsLocation;

        public string LastRawLocation { get; private set; }

        public string FriendlyGpsString { get; private set; }

        public string UtcOfPosition { get; private set; }

        public string LatitudeFormattedString { get; private set; }

        public string LongitudeFormattedString { get; private set; }

        public uint GpsQualityIndicatorRaw { get; private set; }

        public int NumberOfSatellitesInUse { get; private set; }

        public double HorizontalDilutionOfPosition { get; private set; }

        public double AntennaAltitude { get; private set; }

        /// <summary>A line holds GPS output when it carries an NMEA sentence from a GPS talker.</summary>
        public static bool ContainsGpsCommands([CanBeNull] string line)
        {
            // Any "$GP" anywhere in the line counts; sentences from other talker ids do not match.
            return line != null && line.Contains("$GP");
        }

        public void Open()
        {
            var device = (SerialPortDevice)this.Transport;
            device.Open();
            // Drops bytes already waiting in the buffer, so the first line read is current.
            device.TransportSerialPort.DiscardInBuffer();
            // Reset before the thread starts; otherwise the flag left by an earlier Close would
            // end the new loop at once.
            this.closing = false;
            // A background thread, so an instrument left open does not keep the process alive.
            this.readThread = new Thread(() => this.ReadLines(device)) { IsBackground = true, Name = "GpsInstrument" };
            this.readThread.Start();
        }

        public void Close()
        {
            this.closing = true;
            if (this.readThread != null)
            {
                // Waits at most 2 s. A thread still blocked in ReadLine is not stopped; it keeps
                // running while the port is closed underneath it.
                this.readThread.Join(2000);
                this.readThread = null;
            }

            ((SerialPortDevice)this.Transport).Close();
        }

        private void ReadLines(SerialPortDevice device)
        {
            // The flag is checked only between reads, so Close takes effect once the current
            // ReadLine returns.
            while (!this.closing)
            {
                // A read timeout is ignored, which just lets the loop check the flag again. Any
                // other error is logged at debug level and followed by a 500 ms pause, so a
                // failing port does not spin the loop.
                try
                {
                    this.ProcessLine(device.TransportSerialPort.ReadLine());
                }
                catch (TimeoutException)
                {
                }
                catch (Exception ex)
                {
                    TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.DBG, false);
                    Thread.Sleep(500);
                }
            }
        }

        internal void ProcessLine([NotNull] string line)
        {
            line = line.Trim();
            // Ordinal search; text before the prefix is dropped, and lines without a GGA sentence
            // are ignored.
            int start = line.IndexOf(GpggaPrefix, StringComparison.Ordinal);
            if (start < 0)
            {
                return;
            }

            // The checksum is not checked; the fields are handed on without it.
            string fields = line.Substring(start + GpggaPrefix.Length).Split('*')[0];
            // When parsing fails, every property keeps its previous value and no event is raised.
            GpggaData? parsed = GpsNmeaProtocol.ProcessGpgga(fields);
            if (parsed == null)
            {
                return;
            }

            GpggaData data = parsed.Value;
            // Holds the whole trimmed line, including the checksum.
            this.LastRawLocation = line;
            // Each part is padded to two digits, for example 9, 5, 3 becomes "09:05:03".
            this.UtcOfPosition = string.Format(CultureInfo.InvariantCulture, "{0:00}:{1:00}:{2:00}", data.Hour, data.Minute, data.Second);
            // Math.Abs drops the sign, so the hemisphere letter carries the direction.
            this.LatitudeFormattedString = string.Format(CultureInfo.InvariantCulture, Resources.GPSLatitudeFormatString, Math.Abs(data.Latitude), data.LatitudeHemisphere);
            this.LongitudeFormattedString = string.Format(CultureInfo.InvariantCulture, Resources.GPSLongitudeFormatString, Math.Abs(data.Longitude), data.LongitudeHemisphere);
            this.GpsQualityIndicatorRaw = (uint)data.GpsQuality;
            this.NumberOfSatellitesInUse = data.NumberOfSatellitesInUse;
            this.HorizontalDilutionOfPosition = data.Hdop;
            this.AntennaAltitude = data.Altitude;
            // Built from the two strings set just above, so it must come after them. No culture is
            // passed here, so the current culture applies.
            this.FriendlyGpsString = string.Format(Resources.GPSLatLongFormatString, this.LatitudeFormattedString, this.LongitudeFormattedString);

            // The handler is copied to a local so that an unsubscribe after the null check cannot
            // cause a null call. It runs on the reading thread.
            EventHandler handler = this.NewGpsLocation;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
