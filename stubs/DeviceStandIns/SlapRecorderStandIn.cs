// Simulated SLAP recorder (Varcorder or Amcorder): answers the SLAP request frames with the configuration and readings it is given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

namespace DeviceStandIns
{
    /// <summary>
    /// What the simulated recorder holds. Load reads it from a file of "key = value" lines:
    /// type (910 Varcorder, 920 Amcorder), version, handle, name, description, log and sample (seconds), sync (1..5),
    /// firmware, start (yyyy-MM-dd HH:mm:ss, the log start), and one "reading = amps[, power factor]" line per reading.
    /// </summary>
    public sealed class SlapRecorderSetup
    {
        public int Type = 910;
        public int Version = 8;
        public int DriverLevel = 20;
        public ushort Handle;
        public string Name = "";
        public string Description = "";
        public ushort LogInterval = 900;
        public ushort SampleInterval = 60;
        public byte SyncStatus = 1;
        public string Firmware = "";
        public DateTime LogStart;
        public List<double> Amps = new List<double>();
        /// <summary>Varcorder only: one per reading, negative when lagging.</summary>
        public List<double> PowerFactors = new List<double>();

        public int BytesPerReading => Type == 910 ? 8 : 2;

        public static SlapRecorderSetup Load(string path)
        {
            var setup = new SlapRecorderSetup();
            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split(new[] { '=' }, 2);
                if (parts.Length < 2 || line.TrimStart().StartsWith("#", StringComparison.Ordinal))
                {
                    continue;
                }
                var value = parts[1].Trim();
                int Int() => int.Parse(value, CultureInfo.InvariantCulture);
                switch (parts[0].Trim().ToLowerInvariant())
                {
                    case "type": setup.Type = Int(); break;
                    case "version": setup.Version = Int(); break;
                    case "driver": setup.DriverLevel = Int(); break;
                    case "handle": setup.Handle = (ushort)Int(); break;
                    case "name": setup.Name = value; break;
                    case "description": setup.Description = value; break;
                    case "log": setup.LogInterval = (ushort)Int(); break;
                    case "sample": setup.SampleInterval = (ushort)Int(); break;
                    case "sync": setup.SyncStatus = (byte)Int(); break;
                    case "firmware": setup.Firmware = value; break;
                    case "start": setup.LogStart = DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture); break;
                    case "reading":
                        var numbers = value.Split(',').Select(v => double.Parse(v.Trim(), CultureInfo.InvariantCulture)).ToArray();
                        setup.Amps.Add(numbers[0]);
                        setup.PowerFactors.Add(numbers.Length > 1 ? numbers[1] : 0);
                        break;
                }
            }
            return setup;
        }
    }

    /// <summary>
    /// The recorder's byte stream: Receive takes the bytes that reach the recorder and returns its reply bytes.
    /// Frames are as the SLAP engine writes them (TaltaTec.Protocol.SLAP.Imp MainEngine.cs): 0xF5, a 16-byte header with command, sequence,
    /// body length, handles and two 16-bit sums, then segments. Bytes outside frames (wake-up bytes) are dropped.
    /// Upload and start-logging change the setup it holds.
    /// </summary>
    public sealed class SlapRecorderStandIn
    {
        private static readonly DateTime TimeBase = new DateTime(2000, 1, 1);
        private readonly List<byte> pending = new List<byte>();
        private readonly object stateLock = new object();

        public SlapRecorderSetup Setup { get; }

        /// <summary>Requests answered so far (a test can tell a silent recorder from a busy one).</summary>
        public int RequestsAnswered { get; private set; }

        /// <summary>A clock for start-logging when the request carries none; the host's time by default.</summary>
        public Func<DateTime> Now = () => DateTime.Now;

        public SlapRecorderStandIn(SlapRecorderSetup setup)
        {
            Setup = setup ?? throw new ArgumentNullException(nameof(setup));
        }

        /// <summary>Takes received bytes; returns the reply bytes for every whole request among them (maybe none).</summary>
        public byte[] Receive(byte[] data, int offset, int count)
        {
            lock (stateLock)
            {
                pending.AddRange(data.Skip(offset).Take(count));
                var reply = new List<byte>();
                while (true)
                {
                    var start = pending.IndexOf(0xF5);
                    if (start < 0)
                    {
                        pending.Clear();
                        break;
                    }
                    pending.RemoveRange(0, start);
                    if (pending.Count < 16)
                    {
                        break;
                    }
                    var header = pending.Take(16).ToArray();
                    var length = header[8] == 0 ? header[3] : 0;
                    if (Sum(header, 0, 14) != U16(header, 14) || length > 239)
                    {
                        pending.RemoveAt(0);
                        continue;
                    }
                    if (pending.Count < 16 + length)
                    {
                        break;
                    }
                    var frame = pending.Take(16 + length).ToArray();
                    pending.RemoveRange(0, 16 + length);
                    var destination = U16(header, 4);
                    if (Sum(frame, 16, length) != U16(header, 12) || (destination != 0xFFFF && destination != Setup.Handle))
                    {
                        continue;
                    }
                    reply.AddRange(Answer(header[1], header[2], Segments(frame)));
                    RequestsAnswered++;
                }
                return reply.ToArray();
            }
        }

        /// <summary>Serves a pty until it is closed: reads requests from it and writes the replies back.</summary>
        public void Serve(PseudoTerminal pty)
        {
            var buffer = new byte[512];
            int n;
            while ((n = pty.Read(buffer, 100)) >= 0)
            {
                var reply = Receive(buffer, 0, n);
                if (reply.Length > 0)
                {
                    pty.Write(reply, 0, reply.Length);
                }
            }
        }

        /// <summary>Runs Serve on a background thread.</summary>
        public Thread ServeInBackground(PseudoTerminal pty)
        {
            var thread = new Thread(() => Serve(pty)) { IsBackground = true, Name = "SLAP recorder on " + pty.LinkPath };
            thread.Start();
            return thread;
        }

        private static ushort U16(byte[] b, int i) => (ushort)(b[i] | b[i + 1] << 8);

        private static ushort Sum(byte[] b, int start, int count)
        {
            ushort sum = 0;
            for (var i = start; i < start + count; i++)
            {
                sum += b[i];
            }
            return sum;
        }

        /// <summary>The body's segments as (type, payload).</summary>
        private static List<KeyValuePair<ushort, byte[]>> Segments(byte[] frame)
        {
            var list = new List<KeyValuePair<ushort, byte[]>>();
            for (var i = 16; i + 2 < frame.Length && frame[i] >= 2 && i + frame[i] < frame.Length; i += frame[i] + 1)
            {
                list.Add(new KeyValuePair<ushort, byte[]>((ushort)(frame[i + 1] << 8 | frame[i + 2]), frame.Skip(i + 3).Take(frame[i] - 2).ToArray()));
            }
            return list;
        }

        private static string CString(byte[] payload)
        {
            var end = Array.IndexOf(payload, (byte)0);
            return Encoding.GetEncoding(28591).GetString(payload, 0, end < 0 ? payload.Length : end);
        }

        private byte[] Answer(byte command, byte sequence, List<KeyValuePair<ushort, byte[]>> request)
        {
            var body = new List<byte>();
            void Segment(ushort type, IEnumerable<byte> payload)
            {
                var bytes = payload.ToArray();
                body.Add((byte)(bytes.Length + 2));
                body.Add((byte)(type >> 8));
                body.Add((byte)type);
                body.AddRange(bytes);
            }
            void Ack(ushort status) => Segment(0x2081, new[] { command, (byte)status, (byte)(status >> 8) });
            byte[] Text(string s) => Encoding.GetEncoding(28591).GetBytes(s ?? "").Concat(new byte[] { 0 }).ToArray();
            byte[] Find(ushort type) => request.Where(s => s.Key == type).Select(s => s.Value).FirstOrDefault();

            switch (command)
            {
                case 0x01:
                    Ack(1);
                    break;
                case 0x02:
                case 0x03:
                    Segment(0x2041, BitConverter.GetBytes((ushort)Setup.Type).Concat(BitConverter.GetBytes((ushort)Setup.Version))
                        .Concat(BitConverter.GetBytes((uint)Setup.DriverLevel)).Concat(BitConverter.GetBytes(65536u * 8))
                        .Concat(BitConverter.GetBytes((ushort)Setup.BytesPerReading)).Concat(BitConverter.GetBytes(1u)));
                    Segment(0x2045, Text(Setup.Firmware));
                    if (command == 0x03)
                    {
                        break;
                    }
                    Segment(0x2042, Text(Setup.Name));
                    Segment(0x2043, Text(Setup.Description));
                    Segment(0x2044, BitConverter.GetBytes(Setup.LogInterval).Concat(BitConverter.GetBytes(Setup.SampleInterval)).Concat(new[] { Setup.SyncStatus }));
                    Segment(0x2046, BitConverter.GetBytes((uint)(Setup.LogStart - TimeBase).TotalSeconds));
                    Segment(0x2047, BitConverter.GetBytes((uint)(Setup.Amps.Count * Setup.BytesPerReading)));
                    break;
                case 0x04:
                    var name = Find(0x2042);
                    var description = Find(0x2043);
                    var intervals = Find(0x2044);
                    if (name == null || description == null || intervals == null || intervals.Length < 4)
                    {
                        Ack(8);
                        break;
                    }
                    Setup.Name = CString(name);
                    Setup.Description = CString(description);
                    Setup.LogInterval = U16(intervals, 0);
                    Setup.SampleInterval = U16(intervals, 2);
                    Ack(1);
                    break;
                case 0x05:
                    var time = Find(0x2046);
                    var now = time != null && time.Length >= 4 ? TimeBase.AddSeconds(BitConverter.ToUInt32(time, 0)) : Now();
                    var hour = new DateTime(now.Year, now.Month, now.Day, now.Hour, 0, 0);
                    Setup.LogStart = hour < now ? hour.AddHours(1) : hour;
                    Setup.Amps.Clear();
                    Setup.PowerFactors.Clear();
                    Setup.SyncStatus = 1;
                    Ack(1);
                    break;
                case 0x06:
                    var range = Find(0x2048);
                    if (range == null || range.Length < 6)
                    {
                        Ack(8);
                        break;
                    }
                    var start = BitConverter.ToUInt32(range, 0);
                    var logged = Readings();
                    var count = (int)Math.Min(Math.Min((int)U16(range, 4), 200), Math.Max(0, logged.Length - (long)start));
                    Segment(0x2090, BitConverter.GetBytes(start).Concat(new ArraySegment<byte>(logged, (int)Math.Min(start, logged.Length), count)));
                    break;
                default:
                    Ack(8);
                    break;
            }

            var frame = new byte[16 + body.Count];
            frame[0] = 0xF5;
            frame[1] = (byte)(command | 0x80);
            frame[2] = sequence;
            frame[3] = (byte)body.Count;
            frame[4] = frame[5] = 0;
            frame[6] = (byte)Setup.Handle;
            frame[7] = (byte)(Setup.Handle >> 8);
            body.CopyTo(frame, 16);
            var bodySum = Sum(frame, 16, body.Count);
            frame[12] = (byte)bodySum;
            frame[13] = (byte)(bodySum >> 8);
            var headerSum = Sum(frame, 0, 14);
            frame[14] = (byte)headerSum;
            frame[15] = (byte)(headerSum >> 8);
            return frame;
        }

        private byte[] loggedBytes;

        /// <summary>The logged bytes: Varcorder float amps and float power factor, Amcorder 12.4 fixed-point amps.
        /// Made again when the number of readings changes.</summary>
        private byte[] Readings()
        {
            if (loggedBytes != null && loggedBytes.Length == Setup.Amps.Count * Setup.BytesPerReading)
            {
                return loggedBytes;
            }
            var bytes = new List<byte>();
            for (var i = 0; i < Setup.Amps.Count; i++)
            {
                if (Setup.Type == 910)
                {
                    bytes.AddRange(BitConverter.GetBytes((float)Setup.Amps[i]));
                    bytes.AddRange(BitConverter.GetBytes((float)(i < Setup.PowerFactors.Count ? Setup.PowerFactors[i] : 0)));
                }
                else
                {
                    bytes.AddRange(BitConverter.GetBytes((ushort)Math.Round(Setup.Amps[i] * 16)));
                }
            }
            return loggedBytes = bytes.ToArray();
        }
    }
}
