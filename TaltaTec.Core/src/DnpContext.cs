/*
 * Wraps one DNP master channel and session from the DALLEVIK library, configured from a serial
 * transport. Open clears the cancel flag and runs OpenDnpSession, which builds the process-wide
 * application object once, creates this instance's channel and session on first use, opens both
 * and marks the transport open. Close sets the cancel flag and runs CloseDnpSession, which acts
 * only while the transport is marked open: it cancels, closes the current DnpFile, then the
 * session, then the channel. Channel and session objects are kept after closing and reopened by
 * the next Open.
 */
namespace TaltaTec
{
    using System;
    using System.Threading;
    using JetBrains.Annotations;
    using TaltaTec.Common;
    using DALLEVIK.SCL.DNP;
    using DALLEVIK.SCL.DNP.Master;

    public class DnpContext
    {
        /// <summary>
        /// Volatile, so a value written by Cancel on one thread is seen by other threads reading
        /// IsCanceled without locking.
        /// </summary>
        private volatile bool isCanceled;

        /// <summary>
        /// Transport may be omitted here, but OpenDnpSession passes it to SetChannelTransport and
        /// sets its IsOpen. So opening needs a SerialPortDevice.
        /// </summary>
        public DnpContext([CanBeNull] TaltaTecTransport transport = null)
        {
            Transport = transport;
        }

        protected bool IsCanceled
        {
            get
            {
                return isCanceled;
            }

            private set
            {
                isCanceled = value;
            }
        }

        public MDNPDatabase Database
        {
            get
            {
                // Read through the session, so it is usable only after OpenDnpSession has created
                // DnpMasterSession. The as-cast gives null when SimDatabase is not an
                // MDNPDatabase.
                return DnpMasterSession.SimDatabase as MDNPDatabase;
            }
        }

        public DnpFile DnpDataFile
        {
            get;
            protected set;
        }

        /// <summary>
        /// Static, so one builder and application serve every DnpContext in the process. The first
        /// OpenDnpSession creates them.
        /// </summary>
        public static DALLEVIK.SCL.DALLEVIKApplicationBuilder DnpApplicationBuilder
        {
            get;
            private set;
        }

        public static DALLEVIK.SCL.DALLEVIKApplication DnpApplication
        {
            get;
            private set;
        }

        public DNPChannel DnpMasterChannel
        {
            get;
            private set;
        }

        public MDNPSession DnpMasterSession
        {
            get;
            private set;
        }

        /// <summary>
        /// Settable by callers so that Cancel can cancel the request in progress. Cancel sets it to
        /// null afterwards.
        /// </summary>
        public MDNPRequest MDnpRequest
        {
            get;
            set;
        }

        public TaltaTecTransport Transport
        {
            get;
            private set;
        }

        protected void OpenDnpSession()
        {
            TaltaTecTrace.TraceEnterFunction("OpenDnpSession");
            if (DnpApplicationBuilder == null)
            {
                // disable DALLEVIK dialog boxes
                DALLEVIK.SCL.DALLEVIKApplication.DisableMessages = true;

                TaltaTecTrace.TraceDebug("new DALLEVIKApplicationBuilder");
                DnpApplicationBuilder = new DALLEVIK.SCL.DALLEVIKApplicationBuilder();

                TaltaTecTrace.TraceDebug("DALLEVIKApplicationBuilder.getAppl()");
                DnpApplication = DALLEVIK.SCL.DALLEVIKApplicationBuilder.getAppl();
                if (DnpApplication == null)
                {
                    throw new TaltaTecUnexpectedNullValueException("DnpApplication");
                }

                TaltaTecTrace.TraceDebug("EnableEventProcessor");
                DnpApplication.EnableEventProcessor = true;
                DnpApplication.InitEventProcessor();
            }

            if (DnpMasterChannel == null)
            {
                TaltaTecTrace.TraceDebug("Create Channel");
                DnpMasterChannel = new DNPChannel(
                    DALLEVIK.SCL.DALLEVIK_CHANNEL_OR_SESSION_TYPE.MASTER);
                if (DnpMasterChannel == null)
                {
                    throw new TaltaTecUnexpectedNullValueException("DnpMasterChannel");
                }

                // Doubles the library's confirm timeout, response timeout and link retries. This
                // runs only when the channel is first created, so reopening does not double them
                // again.
                DnpMasterChannel.ConfirmTimeout *= 2;
                DnpMasterChannel.ChannelResponseTimeout *= 2;
                DnpMasterChannel.LinkRetries *= 2;

                SetChannelTransport(DnpMasterChannel, Transport, this.GetType().Name);
            }

            TaltaTecTrace.TraceDebug("Open Channel");
            // The channel is opened on every call, including a reopen after Close, even when it
            // was created earlier.
            if (!DnpMasterChannel.OpenChannel())
            {
                throw new TaltaTecException("OpenChannel failed");
            }

            if (DnpMasterSession == null)
            {
                TaltaTecTrace.TraceDebug("Create Session");
                DnpMasterSession = new MDNPSession(DnpMasterChannel)
                                    {
                                        AuthenticationEnabled = false
                                    };

                if (DnpMasterSession == null)
                {
                    throw new TaltaTecUnexpectedNullValueException("DnpMasterSession");
                }
            }

            // A static library setting, assigned again on each open before the session opens.
            MDNPDatabase.UseSimDatabase = true;

            TaltaTecTrace.TraceDebug("Open Session");
            if (!DnpMasterSession.OpenSession())
            {
                // Closing the channel before throwing leaves nothing open, so a later Open can
                // start again from OpenChannel.
                DnpMasterChannel.CloseChannel();
                throw new TaltaTecException("OpenSession failed");
            }

            // CloseDnpSession only closes anything while this flag is true.
            Transport.IsOpen = true;
        }

        private static void SetChannelTransport(
            [NotNull] DALLEVIK.SCL.DALLEVIKChannel channel,
            [NotNull] TaltaTecTransport transport,
            [CanBeNull] string channelName = null)
        {
            TaltaTecTrace.TraceEnterFunction("SetChannelTransport");

            if (channel == null)
            {
                throw new ArgumentNullException("channel");
            }

            if (transport == null)
            {
                throw new ArgumentNullException("transport");
            }

            // An explicit name wins. OpenDnpSession passes the concrete type name of the context.
            channel.Name = channelName ?? transport.GetType().Name;

            if (transport is SerialPortDevice)
            {
                SerialPortDevice ft4232SerialPorts = transport as SerialPortDevice;

                channel.Type = DALLEVIK.SCL.WINIO_TYPE.WINIO_SERIAL;
                
                channel.Win232portMode = DALLEVIK.SCL.RS232_PORT_MODE.RS232_NORMAL;
                
                channel.Win232comPortName = ft4232SerialPorts.TransportSerialPort.PortName;
                
                channel.Win232baudRate = ft4232SerialPorts.TransportSerialPort.BaudRate.ToString();
                
                // Data bits and stop bits are cast by numeric value, so the library enums must
                // hold the same values as the System.IO.Ports ones. Parity is mapped explicitly,
                // and Mark or Space fall back to no parity.
                channel.Win232numDataBits =
                    (DALLEVIK.SCL.RS232_DATA_BITS)ft4232SerialPorts.TransportSerialPort.DataBits;
                channel.Win232numStopBits = (DALLEVIK.SCL.RS232_STOP_BITS)ft4232SerialPorts.TransportSerialPort.StopBits;

                switch (ft4232SerialPorts.TransportSerialPort.Parity)
                {
                    case System.IO.Ports.Parity.Even:
                        channel.Win232parity = DALLEVIK.SCL.RS232_PARITY.RS232_EVEN;
                        break;

                    case System.IO.Ports.Parity.Odd:
                        channel.Win232parity = DALLEVIK.SCL.RS232_PARITY.RS232_ODD;
                        break;

                    default:
                        channel.Win232parity = DALLEVIK.SCL.RS232_PARITY.RS232_NO_PARITY;
                        break;
                }

                return;
            }

            // Any transport other than SerialPortDevice ends here with
            // TaltaTecNotSupportedException.
            throw new TaltaTecNotSupportedException(string.Format(
                "Transport type '{0}' is not supported", transport.GetType()
                ));
        }

        public void Open()
        {
            // Clearing the flag re-arms Cancel, which only acts once per open.
            this.IsCanceled = false;
            this.OpenDnpSession();
        }

        public void Close()
        {
            // The flag is set before CloseDnpSession runs, so its inner Cancel call finds it
            // already set and leaves MDnpRequest untouched.
            this.IsCanceled = true;
            CloseDnpSession();
        }

        public void Cancel()
        {
            TaltaTecTrace.TraceEnterFunction("Cancel");

            // Only the first call after Open cancels and clears MDnpRequest. If that cancel
            // throws, the error is logged and rethrown with the flag left set, so a second call
            // does nothing.
            if (!this.IsCanceled)
            {
                this.IsCanceled = true;

                try
                {
                    if (this.MDnpRequest != null)
                    {
                        this.MDnpRequest.Cancel();
                        this.MDnpRequest = null;
                    }
                }
                catch (Exception e)
                {
                    TaltaTecTrace.LogException(e, TaltaTecTrace.TraceMessageLevel.ERR, true);

                    // also throw... we don't always know what DNP requests are active...
                    throw;
                }
            }

            TaltaTecTrace.TraceExitFunction("Cancel");
        }

        protected void CloseDnpSession()
        {
            TaltaTecTrace.TraceEnterFunction("CloseDnpSession");
            if (this.Transport.IsOpen)
            {
                Cancel();

                // Pauses one second after cancelling, before the file and session are closed.
                Thread.Sleep(1000);

                if (this.DnpDataFile != null)
                {
                    TaltaTecTrace.TraceDebug("BEFORE DnpDataFile.Close");
                    // DnpFile.Close reports CANCELED to its Complete handlers when the transfer
                    // has not finished.
                    this.DnpDataFile.Close();
                    TaltaTecTrace.TraceDebug("AFTER DnpDataFile.Close");
                }

                TaltaTecTrace.TraceEnterFunction("BEFORE CloseSession");
                // A failed CloseSession throws before the channel is closed and leaves
                // Transport.IsOpen true, so a later Close runs the whole sequence again.
                if (!DnpMasterSession.CloseSession())
                {
                    throw new TaltaTecException("CloseSession failed");
                }

                TaltaTecTrace.TraceDebug("AFTER CloseSession");

                TaltaTecTrace.TraceDebug("BEFORE CloseChannel");
                if (!DnpMasterChannel.CloseChannel())
                {
                    throw new TaltaTecException("CloseChannel failed");
                }

                TaltaTecTrace.TraceDebug("AFTER CloseChannel");
                this.Transport.IsOpen = false;
            }

            TaltaTecTrace.TraceExitFunction("CloseDnpSession");
        }
    }
}
