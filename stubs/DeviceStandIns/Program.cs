// Device stand-ins program: starts the simulated instruments described in a devices file on pseudo-terminals (/dev/ttyUSB<N>).
namespace DeviceStandIns
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;

    /// <summary>A SLAP recorder behind a radio.</summary>
    internal sealed class SlapRadio : RadioNode
    {
        public SlapRecorderStandIn Recorder;

        public override void Receive(byte[] data)
        {
            byte[] reply = this.Recorder.Receive(data, 0, data.Length);
            if (reply.Length > 0)
            {
                this.Send(reply);
            }
        }
    }

    internal static class Program
    {
        /// <summary>
        /// The devices file: sections "[kind ...]" each followed by "key = value" lines; '#' starts a comment line.
        ///   [slap-stick N] [tms-stick N] [ohmstik-stick N]   a radio stick on /dev/ttyUSB N; the radio sections after it sit behind it
        ///   [slap-recorder HIGH LOW NAME]                      a SLAP recorder behind the stick (keys as SlapRecorderSetup reads them)
        ///   [tms-recorder HIGH LOW NAME]                       a TMS recorder: name, location, calibration (10 numbers), product,
        ///                                                      totals (kWh A, B), reading = yyyy-MM-dd HH:mm, energy A, energy B,
        ///                                                      current A, current B, voltage (raw counts), flags
        ///   [ohmstik HIGH LOW NAME]                            measurement = amps, micro-ohms, F|P; lcd = a row of '#' and '.'
        ///                                                      (a "picture" line starts the next picture)
        ///   [ir-adapter N]                                     an IR adapter; the [slap-recorder] section after it is its recorder
        ///   [gps N]                                            nmea = a sentence without checksum, sent in turn
        /// </summary>
        private static void Main(string[] args)
        {
            string path = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "devices.example.txt");
            var started = Start(File.ReadAllLines(path));
            Console.WriteLine("Device stand-ins running: " + string.Join(", ", started.Select(p => p.LinkPath)));
            AppDomain.CurrentDomain.ProcessExit += (s, e) => started.ForEach(p => p.Dispose());
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>Starts the devices the lines describe; returns their pseudo-terminals.</summary>
        internal static List<PseudoTerminal> Start(string[] lines)
        {
            var ports = new List<PseudoTerminal>();
            XStick stick = null;
            IrAdapterSlot irSlot = null;
            foreach (var section in Sections(lines))
            {
                string[] head = section.Key;
                List<string> body = section.Value;
                switch (head[0])
                {
                    case "slap-stick":
                    case "tms-stick":
                    case "ohmstik-stick":
                        int baud = head[0] == "slap-stick" ? 115200 : head[0] == "tms-stick" ? 57600 : 38400;
                        var stickPty = new PseudoTerminal(int.Parse(head[1], CultureInfo.InvariantCulture));
                        ports.Add(stickPty);
                        stick = new XStick(baud, () => stickPty.BaudRate, data => Write(stickPty, data));
                        Pump(stickPty, stick.FromHost);
                        break;
                    case "ir-adapter":
                        var irPty = new PseudoTerminal(int.Parse(head[1], CultureInfo.InvariantCulture));
                        ports.Add(irPty);
                        irSlot = new IrAdapterSlot { Pty = irPty };
                        break;
                    case "gps":
                        var gpsPty = new PseudoTerminal(int.Parse(head[1], CultureInfo.InvariantCulture));
                        ports.Add(gpsPty);
                        var gps = new Gps(Values(body, "nmea"), () => gpsPty.BaudRate, data => Write(gpsPty, data));
                        new Thread(gps.Run) { IsBackground = true }.Start();
                        break;
                    case "slap-recorder":
                        var recorder = new SlapRecorderStandIn(SlapSetup(body));
                        if (irSlot != null && head.Length == 1)
                        {
                            PseudoTerminal irPort = irSlot.Pty;
                            var ir = new IrAdapter(recorder, () => irPort.BaudRate, data => Write(irPort, data));
                            Pump(irPort, ir.FromHost);
                            irSlot = null;
                        }
                        else
                        {
                            stick.Add(Named(new SlapRadio { Recorder = recorder }, head));
                        }

                        break;
                    case "tms-recorder":
                        var tms = Named(Tms(body), head);
                        tms.WriteFiles(DnpFolder(ports.Last()));
                        tms.ApplyUploads(DnpFolder(ports.Last()));
                        stick.Add(tms);
                        break;
                    case "ohmstik":
                        var ohmstik = Named(Ohmstik(body), head);
                        stick.Add(ohmstik);
                        new Thread(ohmstik.Run) { IsBackground = true }.Start();
                        break;
                    default:
                        throw new InvalidDataException("unknown device kind: " + head[0]);
                }
            }

            return ports;
        }

        /// <summary>Where the DNP stand-in finds the files of the recorder behind a stick.</summary>
        internal static string DnpFolder(PseudoTerminal stick)
        {
            string root = Environment.GetEnvironmentVariable("TALTATEC_DNP_FILES");
            return Path.Combine(string.IsNullOrEmpty(root) ? "/tmp/taltatec-dnp" : root, Path.GetFileName(stick.LinkPath));
        }

        private sealed class IrAdapterSlot
        {
            public PseudoTerminal Pty;
        }

        private static T Named<T>(T node, string[] head) where T : RadioNode
        {
            node.High = long.Parse(head[1], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            node.Low = long.Parse(head[2], NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            node.NodeName = head.Length > 3 ? head[3] : string.Empty;
            return node;
        }

        private static SlapRecorderSetup SlapSetup(List<string> body)
        {
            string file = Path.GetTempFileName();
            try
            {
                File.WriteAllLines(file, body);
                return SlapRecorderSetup.Load(file);
            }
            finally
            {
                File.Delete(file);
            }
        }

        private static TmsRecorder Tms(List<string> body)
        {
            var tms = new TmsRecorder();
            foreach (var pair in Pairs(body))
            {
                string[] v = pair.Value.Split(',', ' ').Where(s => s.Length > 0).ToArray();
                switch (pair.Key)
                {
                    case "name": tms.Name = pair.Value; break;
                    case "location": tms.Location = pair.Value; break;
                    case "product": tms.ProductInfo = pair.Value; break;
                    case "calibration": tms.Calibration = v.Select(s => float.Parse(s, CultureInfo.InvariantCulture)).ToArray(); break;
                    case "totals":
                        tms.TotalKwhA = ulong.Parse(v[0], CultureInfo.InvariantCulture);
                        tms.TotalKwhB = ulong.Parse(v[1], CultureInfo.InvariantCulture);
                        break;
                    case "reading":
                        tms.Readings.Add(Tuple.Create(
                            TmsRecorder.ParseTime(v[0], v[1]),
                            uint.Parse(v[2], CultureInfo.InvariantCulture),
                            uint.Parse(v[3], CultureInfo.InvariantCulture),
                            ushort.Parse(v[4], CultureInfo.InvariantCulture),
                            ushort.Parse(v[5], CultureInfo.InvariantCulture),
                            ushort.Parse(v[6], CultureInfo.InvariantCulture),
                            byte.Parse(v[7], CultureInfo.InvariantCulture)));
                        break;
                }
            }

            return tms;
        }

        private static Ohmstik Ohmstik(List<string> body)
        {
            var ohmstik = new Ohmstik();
            foreach (var pair in Pairs(body))
            {
                if (pair.Key == "measurement")
                {
                    string[] v = pair.Value.Split(',').Select(s => s.Trim()).ToArray();
                    ohmstik.Measurements.Add(Tuple.Create(
                        double.Parse(v[0], CultureInfo.InvariantCulture), double.Parse(v[1], CultureInfo.InvariantCulture), v[2] == "F"));
                }
                else if (pair.Key == "picture" || (pair.Key == "lcd" && ohmstik.Pictures.Count == 0))
                {
                    ohmstik.Pictures.Add(new List<string>());
                }

                if (pair.Key == "lcd")
                {
                    ohmstik.Pictures.Last().Add(pair.Value);
                }
            }

            return ohmstik;
        }

        private static IEnumerable<KeyValuePair<string[], List<string>>> Sections(string[] lines)
        {
            KeyValuePair<string[], List<string>>? current = null;
            foreach (string raw in lines)
            {
                string line = raw.Trim();
                if (line.StartsWith("[", StringComparison.Ordinal) && line.EndsWith("]", StringComparison.Ordinal))
                {
                    if (current != null)
                    {
                        yield return current.Value;
                    }

                    current = new KeyValuePair<string[], List<string>>(
                        line.Trim('[', ']').Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries), new List<string>());
                }
                else if (line.Length > 0 && !line.StartsWith("#", StringComparison.Ordinal) && current != null)
                {
                    current.Value.Value.Add(line);
                }
            }

            if (current != null)
            {
                yield return current.Value;
            }
        }

        private static IEnumerable<KeyValuePair<string, string>> Pairs(List<string> body)
        {
            foreach (string line in body)
            {
                string[] parts = line.Split(new[] { '=' }, 2);
                yield return new KeyValuePair<string, string>(parts[0].Trim().ToLowerInvariant(), parts.Length > 1 ? parts[1].Trim() : string.Empty);
            }
        }

        private static List<string> Values(List<string> body, string key)
        {
            return Pairs(body).Where(p => p.Key == key).Select(p => p.Value).ToList();
        }

        /// <summary>Reads what the program writes to the port and hands it on, until the port is closed.</summary>
        private static void Pump(PseudoTerminal pty, Action<byte[]> handler)
        {
            new Thread(() =>
            {
                var buffer = new byte[512];
                int n;
                while ((n = pty.Read(buffer, 100)) >= 0)
                {
                    try
                    {
                        if (n > 0)
                        {
                            handler(buffer.Take(n).ToArray());
                        }
                    }
                    catch (Exception ex)
                    {
                        Console.Error.WriteLine(pty.LinkPath + ": " + ex);
                    }
                }
            }) { IsBackground = true, Name = "stand-in on " + pty.LinkPath }.Start();
        }

        private static void Write(PseudoTerminal pty, byte[] data)
        {
            try
            {
                pty.Write(data, 0, data.Length);
            }
            catch (IOException ex)
            {
                Console.Error.WriteLine(pty.LinkPath + ": " + ex.Message);
            }
        }
    }
}
