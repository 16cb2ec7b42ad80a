// Stands for a TMS recorder behind its radio: writes the files it holds (conf, mcal, data) where the DNP stand-in serves them.
namespace DeviceStandIns
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Text;
    using System.Threading;

    internal sealed class TmsRecorder : RadioNode
    {
        public string Name = string.Empty;
        public string Location = string.Empty;
        public ulong TotalKwhA;
        public ulong TotalKwhB;

        /// <summary>Voltage, current A, current B, energy A, energy B intercepts, then the same five slopes.</summary>
        public float[] Calibration = new float[10];

        /// <summary>16 characters: product code 7, hardware 1, software 1, Julian date 5, serial 2.</summary>
        public string ProductInfo = "TMS0001110000101";

        /// <summary>Readings: time, energy A, energy B, current A, current B, voltage (raw counts), flags.</summary>
        public readonly List<Tuple<DateTime, uint, uint, ushort, ushort, ushort, byte>> Readings =
            new List<Tuple<DateTime, uint, uint, ushort, ushort, ushort, byte>>();

        public override void Receive(byte[] data)
        {
            // The DNP stand-in talks to this recorder through its files, not through these bytes.
        }

        /// <summary>Writes conf, mcal and data into the folder.</summary>
        public void WriteFiles(string folder)
        {
            Directory.CreateDirectory(folder);

            var conf = new List<byte>();
            byte[] name = Encoding.UTF8.GetBytes(this.Name);
            byte[] location = Encoding.UTF8.GetBytes(this.Location);
            conf.Add((byte)name.Length);
            conf.AddRange(name);
            conf.Add((byte)location.Length);
            conf.AddRange(location);
            conf.Add(0x05);
            conf.AddRange(Bcd(this.Readings.Count > 0 ? this.Readings[this.Readings.Count - 1].Item1 : DateTime.Now));
            conf.AddRange(BitConverter.GetBytes(this.TotalKwhA));
            conf.AddRange(BitConverter.GetBytes(this.TotalKwhB));
            conf.Add(0);
            conf.Insert(0, (byte)conf.Count);
            File.WriteAllBytes(Path.Combine(folder, "conf"), conf.ToArray());

            var mcal = new List<byte> { 56 };
            foreach (float f in this.Calibration)
            {
                byte[] b = BitConverter.GetBytes(f);
                Array.Reverse(b);
                mcal.AddRange(b);
            }

            mcal.AddRange(Encoding.ASCII.GetBytes(this.ProductInfo.PadRight(16).Substring(0, 16)));
            File.WriteAllBytes(Path.Combine(folder, "mcal"), mcal.ToArray());

            var data = new List<byte>();
            foreach (var r in this.Readings)
            {
                data.AddRange(Bcd(r.Item1));
                data.AddRange(BitConverter.GetBytes(r.Item2));
                data.AddRange(BitConverter.GetBytes(r.Item3));
                data.AddRange(BitConverter.GetBytes(r.Item4));
                data.AddRange(BitConverter.GetBytes(r.Item5));
                data.AddRange(BitConverter.GetBytes(r.Item6));
                data.Add(r.Item7);
            }

            File.WriteAllBytes(Path.Combine(folder, "data"), data.ToArray());
        }

        /// <summary>
        /// Applies what the program uploads to conf (its upload form: a length byte counting itself, 7 date bytes, name,
        /// location, 0x05) as the recorder does when it restarts: keeps the new name and location and writes its files again.
        /// </summary>
        public void ApplyUploads(string folder)
        {
            string path = Path.Combine(folder, "conf");
            new Thread(() =>
            {
                while (Directory.Exists(folder))
                {
                    Thread.Sleep(100);
                    byte[] conf;
                    try
                    {
                        conf = File.ReadAllBytes(path);
                    }
                    catch (IOException)
                    {
                        continue;
                    }

                    if (conf.Length < 12 || conf[0] != conf.Length || conf[1] != 7)
                    {
                        continue;
                    }

                    int at = 9;
                    this.Name = Encoding.UTF8.GetString(conf, at + 1, conf[at]);
                    at += 1 + conf[at];
                    this.Location = Encoding.UTF8.GetString(conf, at + 1, conf[at]);
                    this.WriteFiles(folder);
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Five BCD bytes: year of the century, month, day, hour, minute.</summary>
        private static byte[] Bcd(DateTime t)
        {
            Func<int, byte> bcd = n => (byte)(((n / 10) << 4) | (n % 10));
            return new[] { bcd(t.Year - 2000), bcd(t.Month), bcd(t.Day), bcd(t.Hour), bcd(t.Minute) };
        }

        internal static DateTime ParseTime(string date, string time)
        {
            return DateTime.ParseExact(date + " " + time, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture);
        }
    }
}
