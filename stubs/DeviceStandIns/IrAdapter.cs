// Stands for the IR224 infrared adapter with a SLAP recorder in front of it: answers the adapter handshake, then passes SLAP frames.
namespace DeviceStandIns
{
    using System;
    using System.Text;

    internal sealed class IrAdapter
    {
        private readonly SlapRecorderStandIn recorder;
        private readonly Func<int> currentBaudRate;
        private readonly Action<byte[]> toHost;

        public IrAdapter(SlapRecorderStandIn recorder, Func<int> currentBaudRate, Action<byte[]> toHost)
        {
            this.recorder = recorder;
            this.currentBaudRate = currentBaudRate;
            this.toHost = toHost;
        }

        /// <summary>Bytes from the host: ESC "224" is the handshake ("IR224\r"), anything else goes to the recorder.</summary>
        public void FromHost(byte[] data)
        {
            if (this.currentBaudRate() != 9600)
            {
                // The adapter runs at 9600 baud only.
                return;
            }

            if (Encoding.ASCII.GetString(data).Contains("\u001b224"))
            {
                this.toHost(Encoding.ASCII.GetBytes("IR224\r"));
                return;
            }

            byte[] reply = this.recorder.Receive(data, 0, data.Length);
            if (reply.Length > 0)
            {
                this.toHost(reply);
            }
        }
    }
}
