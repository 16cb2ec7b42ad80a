namespace TaltaTec
{
    using System;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading;

    using JetBrains.Annotations;

    /// <summary>
    /// A radio Ohmstik behind its radio stick (38400 baud). While open it reads what the Ohmstik sends over the
    /// transparent radio link.
    ///
    /// Radio format: one ASCII line per message, ended by LF (a CR before it is dropped), fields split by commas,
    /// numbers in invariant culture:
    ///   M,amps,micro-ohms,yyyyMMddHHmmss,F|P    a measurement: its two values, the Ohmstik's time, F final or P not yet final
    ///   L,width,height,hex                      the LCD picture: width x height pixels, rows top to bottom, each row packed
    ///                                           MSB-first into whole bytes, bit set = dark pixel, bytes as hex digits
    /// Any other line is ignored.
    /// </summary>
    public class RadioOhmstikUi : TaltaTecInstrument
    {
        private volatile bool closing;
        private Thread readThread;
        private GpsInstrument gps;

        public RadioOhmstikUi([NotNull] OhmstikXStickSerialPortDevice device)
            : base(device, TaltaTecProductType.Ohmstik)
        {
            this.LastActivityTimestamp = DateTime.MinValue;
        }

        public event EventHandler NewMeasurementFromDevice;

        public event EventHandler NewBitmapFromDevice;

        /// <summary>The GPS whose position goes with the measurements; can be null.</summary>
        [CanBeNull]
        public GpsInstrument Gps
        {
            get
            {
                return this.gps;
            }

            set
            {
                this.gps = value;
                this.OnPropertyChanged("Gps");
            }
        }

        /// <summary>When the last message came, or DateTime.MinValue before any.</summary>
        public DateTime LastActivityTimestamp { get; private set; }

        [CanBeNull]
        public Bitmap RemoteLcdBitmap { get; private set; }

        public void Open()
        {
            var device = (SerialPortDevice)this.Transport;
            device.Open();
            device.TransportSerialPort.DiscardInBuffer();
            this.closing = false;
            this.readThread = new Thread(() => this.ReadMessages(device.TransportSerialPort.BaseStream)) { IsBackground = true, Name = "RadioOhmstikUi" };
            this.readThread.Start();
        }

        public void Close()
        {
            this.closing = true;
            if (this.readThread != null)
            {
                this.readThread.Join(3000);
                this.readThread = null;
            }

            ((SerialPortDevice)this.Transport).Close();
        }

        /// <summary>Reads messages from the stream until it ends or the instrument is closed.</summary>
        internal void ReadMessages([NotNull] Stream stream)
        {
            var line = new StringBuilder();
            var buffer = new byte[1024];
            while (!this.closing)
            {
                int count;
                try
                {
                    count = stream.Read(buffer, 0, buffer.Length);
                }
                catch (TimeoutException)
                {
                    continue;
                }
                catch (Exception ex)
                {
                    TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.DBG, false);
                    break;
                }

                if (count <= 0)
                {
                    break;
                }

                for (int i = 0; i < count; i++)
                {
                    if (buffer[i] == '\n')
                    {
                        this.HandleMessage(line.ToString().TrimEnd('\r'));
                        line.Clear();
                    }
                    else
                    {
                        line.Append((char)buffer[i]);
                    }
                }
            }
        }

        private void HandleMessage(string message)
        {
            string[] fields = message.Split(',');
            try
            {
                if (fields.Length == 5 && fields[0] == "M")
                {
                    var measurement = new OhmstikMeasurement
                    {
                        AmpsMeasurement = double.Parse(fields[1], CultureInfo.InvariantCulture),
                        UOhmsMeasurement = double.Parse(fields[2], CultureInfo.InvariantCulture),
                        Timestamp = DateTime.ParseExact(fields[3], "yyyyMMddHHmmss", CultureInfo.InvariantCulture),
                        IsFinal = fields[4] == "F"
                    };
                    this.LastActivityTimestamp = DateTime.Now;
                    EventHandler handler = this.NewMeasurementFromDevice;
                    if (handler != null)
                    {
                        handler(this, new NewMeasurementEventArgs(measurement));
                    }
                }
                else if (fields.Length == 4 && fields[0] == "L")
                {
                    this.RemoteLcdBitmap = LcdPicture(int.Parse(fields[1], CultureInfo.InvariantCulture), int.Parse(fields[2], CultureInfo.InvariantCulture), fields[3]);
                    this.LastActivityTimestamp = DateTime.Now;
                    EventHandler handler = this.NewBitmapFromDevice;
                    if (handler != null)
                    {
                        handler(this, EventArgs.Empty);
                    }
                }
            }
            catch (Exception ex)
            {
                // A damaged line is dropped; the next one is read as usual.
                TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.DBG, false);
            }
        }

        private static Bitmap LcdPicture(int width, int height, string hex)
        {
            int rowBytes = (width + 7) / 8;
            if (width <= 0 || height <= 0 || hex.Length != rowBytes * height * 2)
            {
                throw new FormatException("LCD picture size");
            }

            var bitmap = new Bitmap(width, height);
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int b = Convert.ToInt32(hex.Substring(((y * rowBytes) + (x / 8)) * 2, 2), 16);
                    bitmap.SetPixel(x, y, (b & (0x80 >> (x % 8))) != 0 ? Color.Black : Color.White);
                }
            }

            return bitmap;
        }

        /// <summary>One measurement as the Ohmstik sends it.</summary>
        public class OhmstikMeasurement
        {
            public double AmpsMeasurement { get; set; }

            public double UOhmsMeasurement { get; set; }

            public DateTime Timestamp { get; set; }

            /// <summary>True once the Ohmstik has settled on this value.</summary>
            public bool IsFinal { get; set; }
        }

        public class NewMeasurementEventArgs : EventArgs
        {
            public NewMeasurementEventArgs([NotNull] OhmstikMeasurement ohmstikMeasurement)
            {
                this.OhmstikMeasurement = ohmstikMeasurement;
            }

            public OhmstikMeasurement OhmstikMeasurement { get; private set; }
        }
    }
}
