// Stands for an XBee radio stick ("XStick") in transparent AT command mode, with the radios it reaches.
namespace DeviceStandIns
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;

    /// <summary>A device reached through a radio: it takes the bytes the stick passes on and sends its own back.</summary>
    internal abstract class RadioNode
    {
        public long High;
        public long Low;
        public string NodeName;

        /// <summary>Set by the stick: sends bytes from this node to the host.</summary>
        public Action<byte[]> Send = data => { };

        public abstract void Receive(byte[] data);
    }

    /// <summary>
    /// An XBee stick: "+++" after a second of silence enters command mode ("OK\r"); ATHV, ATNT, ATND,
    /// ATDH/ATDL and ATCN are answered; in data mode bytes go to and from the radio aimed at by DH/DL.
    /// It answers only while the host runs the port at the baud rate of its kind.
    /// </summary>
    internal sealed class XStick
    {
        private readonly int baudRate;
        private readonly Func<int> currentBaudRate;
        private readonly Action<byte[]> toHost;
        private readonly StringBuilder command = new StringBuilder();
        private DateTime lastFromHost = DateTime.MinValue;
        private DateTime lastCommand;
        private bool commandMode;
        private long destinationHigh;
        private long destinationLow;

        public XStick(int baudRate, Func<int> currentBaudRate, Action<byte[]> toHost)
        {
            this.baudRate = baudRate;
            this.currentBaudRate = currentBaudRate;
            this.toHost = toHost;
        }

        public List<RadioNode> Radios { get; } = new List<RadioNode>();

        /// <summary>Node discovery time (ATNT), in tenths of a second.</summary>
        public int NodeDiscoveryTime { get; set; } = 0x19;

        public void Add(RadioNode node)
        {
            node.Send = data =>
            {
                // Data from a radio reaches the host only in data mode and at the stick's own speed.
                if (!this.commandMode && this.currentBaudRate() == this.baudRate)
                {
                    this.toHost(data);
                }
            };
            this.Radios.Add(node);
            if (this.Radios.Count == 1)
            {
                this.destinationHigh = node.High;
                this.destinationLow = node.Low;
            }
        }

        /// <summary>Bytes written by the host to the stick.</summary>
        public void FromHost(byte[] data)
        {
            DateTime now = DateTime.UtcNow;
            TimeSpan silence = now - this.lastFromHost;
            this.lastFromHost = now;

            if (this.currentBaudRate() != this.baudRate)
            {
                // At another speed the stick sees only noise.
                return;
            }

            if (this.commandMode && (now - this.lastCommand).TotalSeconds > 10)
            {
                // Command mode times out after 10 s without a command, as on the radio.
                this.commandMode = false;
                this.command.Clear();
            }

            string text = Encoding.ASCII.GetString(data);
            if (!this.commandMode)
            {
                if (text == "+++" && silence.TotalMilliseconds >= 900)
                {
                    this.commandMode = true;
                    this.lastCommand = now;
                    this.command.Clear();
                    this.Reply("OK\r");
                }
                else
                {
                    this.Aimed()?.Receive(data);
                }

                return;
            }

            foreach (char c in text)
            {
                if (c != '\r')
                {
                    this.command.Append(c);
                    continue;
                }

                string line = this.command.ToString().Trim();
                this.command.Clear();
                this.lastCommand = now;
                if (line.Length > 0)
                {
                    this.Command(line.ToUpperInvariant());
                }
            }
        }

        private RadioNode Aimed()
        {
            return this.Radios.Find(r => r.High == this.destinationHigh && r.Low == this.destinationLow);
        }

        private void Command(string line)
        {
            if (line == "ATHV")
            {
                this.Reply("180B\r");
            }
            else if (line == "ATNT")
            {
                this.Reply(this.NodeDiscoveryTime.ToString("X", CultureInfo.InvariantCulture) + "\r");
            }
            else if (line == "ATND")
            {
                var reply = new StringBuilder();
                foreach (RadioNode r in this.Radios)
                {
                    // MY, SH, SL, DB (signal strength), NI, then a blank line.
                    reply.AppendFormat("FFFE\r{0:X}\r{1:X}\r28\r{2}\r\r", r.High, r.Low, r.NodeName);
                }

                reply.Append('\r');
                this.Reply(reply.ToString());
            }
            else if (line.StartsWith("ATDH", StringComparison.Ordinal) && this.TrySetHex(line, out this.destinationHigh))
            {
                this.Reply("OK\r");
            }
            else if (line.StartsWith("ATDL", StringComparison.Ordinal) && this.TrySetHex(line, out this.destinationLow))
            {
                this.Reply("OK\r");
            }
            else if (line == "ATCN")
            {
                this.Reply("OK\r");
                this.commandMode = false;
            }
            else
            {
                this.Reply("ERROR\r");
            }
        }

        private bool TrySetHex(string line, out long value)
        {
            return long.TryParse(line.Substring(4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value);
        }

        private void Reply(string text)
        {
            this.toHost(Encoding.ASCII.GetBytes(text));
        }
    }
}
