// Stands for a radio Ohmstik: over its radio it sends the measurements and LCD pictures it is given, in turn.
namespace DeviceStandIns
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Threading;

    /// <summary>
    /// Sends lines of the Ohmstik radio format (see RadioOhmstikUi in TaltaTec.Core):
    /// "M,amps,micro-ohms,yyyyMMddHHmmss,F|P" and "L,width,height,hex of the rows packed MSB-first, 1 = dark".
    /// </summary>
    internal sealed class Ohmstik : RadioNode
    {
        /// <summary>Measurements as given: amps, micro-ohms and whether each is final.</summary>
        public readonly List<Tuple<double, double, bool>> Measurements = new List<Tuple<double, double, bool>>();

        /// <summary>LCD pictures as rows of '#' (dark) and '.' (clear).</summary>
        public readonly List<List<string>> Pictures = new List<List<string>>();

        public override void Receive(byte[] data)
        {
            // The Ohmstik only talks; nothing the host sends is needed.
        }

        public void Run()
        {
            for (int i = 0; ; i++)
            {
                Thread.Sleep(1000);
                if (this.Pictures.Count > 0)
                {
                    this.Send(Encoding.ASCII.GetBytes(Picture(this.Pictures[i % this.Pictures.Count])));
                }

                if (this.Measurements.Count > 0)
                {
                    var m = this.Measurements[i % this.Measurements.Count];
                    this.Send(Encoding.ASCII.GetBytes(string.Format(
                        CultureInfo.InvariantCulture, "M,{0},{1},{2:yyyyMMddHHmmss},{3}\r\n", m.Item1, m.Item2, DateTime.Now, m.Item3 ? "F" : "P")));
                }
            }
        }

        internal static string Picture(List<string> rows)
        {
            int width = 0;
            rows.ForEach(r => width = Math.Max(width, r.Length));
            var hex = new StringBuilder();
            foreach (string row in rows)
            {
                for (int x = 0; x < width; x += 8)
                {
                    int b = 0;
                    for (int bit = 0; bit < 8; bit++)
                    {
                        if (x + bit < row.Length && row[x + bit] == '#')
                        {
                            b |= 0x80 >> bit;
                        }
                    }

                    hex.Append(b.ToString("X2", CultureInfo.InvariantCulture));
                }
            }

            return string.Format(CultureInfo.InvariantCulture, "L,{0},{1},{2}\r\n", width, rows.Count, hex);
        }
    }
}
