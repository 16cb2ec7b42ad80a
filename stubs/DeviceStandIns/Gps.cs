// Stands for a GPS receiver on a serial port: streams the NMEA sentences it is given, at 4800 baud.
namespace DeviceStandIns
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using System.Threading;

    internal sealed class Gps
    {
        private readonly List<string> sentences;
        private readonly Func<int> currentBaudRate;
        private readonly Action<byte[]> toHost;

        /// <param name="sentences">Sentences sent in turn, without checksum; "$GPGGA" ones get the current UTC time.</param>
        public Gps(List<string> sentences, Func<int> currentBaudRate, Action<byte[]> toHost)
        {
            this.sentences = sentences;
            this.currentBaudRate = currentBaudRate;
            this.toHost = toHost;
        }

        public void Run()
        {
            for (int i = 0; ; i++)
            {
                Thread.Sleep(250);
                if (this.sentences.Count == 0 || this.currentBaudRate() != 4800)
                {
                    // At another speed the host would only read noise.
                    continue;
                }

                this.toHost(Encoding.ASCII.GetBytes(Sentence(this.sentences[i % this.sentences.Count], DateTime.UtcNow)));
            }
        }

        /// <summary>Stamps the time into a GGA sentence and adds the checksum and CR LF.</summary>
        internal static string Sentence(string body, DateTime utc)
        {
            string[] fields = body.TrimStart('$').Split(',');
            if (fields[0] == "GPGGA" && fields.Length > 1)
            {
                fields[1] = utc.ToString("HHmmss.00", CultureInfo.InvariantCulture);
            }

            string text = string.Join(",", fields);
            int sum = 0;
            foreach (char c in text)
            {
                sum ^= c;
            }

            return string.Format(CultureInfo.InvariantCulture, "${0}*{1:X2}\r\n", text, sum);
        }
    }
}
