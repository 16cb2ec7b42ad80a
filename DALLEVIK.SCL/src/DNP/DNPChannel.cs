/*
 * Exposes a DNP3 channel's link-layer, channel and TCP/UDP settings as properties that read and
 * write directly through unmanaged pointers into native configuration structs. Link and channel
 * settings are only written into their structs. I/O settings also set m_physConfigChanged.
 * ModifyChannel re-applies the physical I/O settings when that flag is set, then passes the
 * channel, transport, link and physical structs to the native channel configuration call.
 * CloseChannel releases the native channel, and disposal frees the three structs owned here, after
 * which the pointer-based properties must not be used.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ComponentModel;
namespace DALLEVIK.SCL.DNP
{
    public sealed partial class DNPChannel : DALLEVIKChannel
    {
        /// <summary>
        /// These native structs are freed by DNPChannel_Protected. Every property below except
        /// MonitorAuthEnabled dereferences one of them, or m_pIoConfig, with no null check.
        /// </summary>
        private unsafe DNPCHNL_CONFIG* m_pDNPChnlConfig;
        private unsafe dnplinkConfig* m_pLinkConfig;
        private unsafe dnptprtConfig* m_pTprtConfig;
        /// <summary>
        /// Held only in managed memory; ModifyChannel does not pass it to the native calls.
        /// </summary>
        private bool m_monitorAuthEnabled;

        // UDP is not enabled.
        public static ushort UDP_PORT_NONE = 0;

        // This indicates to open a new UDP port on any port for sending and receiving
        // UDP datagrams.
        public static ushort UDP_PORT_ANY = 1;

        // This indicates to use the source port as the destination port that a responses
        // with be sent to.
        public static ushort UDP_PORT_SRC = 2;

        /// <summary>
        /// Only SUCCESS has an explicit value and the rest count up from it, INTERMEDIATE being 1
        /// through CANCELED being 7, so inserting a member shifts every later value.
        /// </summary>
        public enum RESPONSE_STATUS : int
        {
            SUCCESS = 0,   /* Successful completion of a request */
            INTERMEDIATE, /* Response was not the last fragment of a message */
            FAILURE,      /* A failure occurred during a request */
            MISMATCH,     /* Time Sync response did not match master's time sent */
            STATUSCODE,   /* The returned Link Status code from Request Link Status */
            IIN,          /* Valid IIN was received. */
            TIMEOUT,      /* Request timed out waiting for a response */
            CANCELED      /* Request canceled by user */
        }

        /// <summary>
        /// These explicit values are the ints NetworkType stores in the link config.
        /// </summary>
        public enum NETWORK_TYPE : int
        {
            NO_IP = 0,      // No IP networking.  Serial line only
            TCP_ONLY = 1,   // TCP Networking only.
            TCP_UDP = 2,    // TCP and UDP networking.   (DNP master or slave) 
            UDP_ONLY = 3    // UDP Networking only. (DNP master or slave)
        }

        public delegate void UnknownDNPSessionCallbackEventDelegate(DALLEVIKChannel chnl, ushort srcAddress, ushort destAddress, byte type);
        public event UnknownDNPSessionCallbackEventDelegate unknownDNPSessionCallbackEvent;
        /// <summary>
        /// Does nothing when no handler is subscribed. Handlers receive the channel typed as its
        /// base class.
        /// </summary>
        internal void fireUnknownDNPSessionCallbackEvent(DNPChannel chnl, ushort srcAddress, ushort destAddress, byte type)
        {
            if (unknownDNPSessionCallbackEvent != null)
                unknownDNPSessionCallbackEvent(chnl, srcAddress, destAddress, type);
        }
        public override DALLEVIK_CHANNEL_OR_SESSION_TYPE GetDefaultType() { return DALLEVIK_CHANNEL_OR_SESSION_TYPE.UNKNOWN; }
        public override DALLEVIK_PROTOCOL GetDefaultProtocol() { return DALLEVIK_PROTOCOL.DNP; }
        public override string GetChannelTypeString() { return "DNP"; }
        public override string GetChannelDefaultProtocolName() { return ""; }
        private void DNPChannel_Renamed()
        {
            DNPChannel_Protected();
        }

        /// <summary>
        /// Frees the channel, transport and link config structs and nulls the pointers, leaving
        /// every property that dereferences them unusable. Both Dispose paths call this.
        /// </summary>
        private void DNPChannel_Protected()
        {
            unsafe
            {
                MDNPChnl.delete((void*)m_pDNPChnlConfig);
                MDNPChnl.delete((void*)m_pTprtConfig);
                MDNPChnl.delete((void*)m_pLinkConfig);

                m_pDNPChnlConfig = null;
                m_pTprtConfig = null;
                m_pLinkConfig = null;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public sealed override bool ModifyChannel()
        {
            unsafe
            {
                // The I/O settings are pushed to the physical layer only when an I/O property
                // setter has set this flag.
                if (m_physConfigChanged == true)
                {
                    DALLEVIKAppCbk.tmwphys_modifyPhys((void*)m_pChannel, (void*)(m_pIoConfig), m_pTargConfig);
                }
                // All four structs go to the native call whichever ones changed.
                // base.ModifyChannel runs only when that call succeeds, and false is returned
                // otherwise.
                if (MDNPChnl.dnpchnl_setChannelConfig((void*)m_pChannel, m_pDNPChnlConfig, m_pTprtConfig, m_pLinkConfig, m_pPhysConfig))
                {
                    base.ModifyChannel();
                    return true;
                }
                return false;
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public sealed override bool CloseChannel()
        {
            unsafe
            {
                // The base close runs first and is not undone if the native close below fails.
                base.CloseChannel();
                void *chnl = m_pChannel;
                if (MDNPChnl.dnpchnl_closeChannel(chnl) == false)
                    return (false);

                // Cleared only on success, so after a false return m_pChannel still refers to the
                // native channel.
                m_pChannel = null;
            }
            return (true);
        }

        [Category("Configuration Settings")]
        [Description("When should we ask for link layer confirmations. The options are: \r\nNEVER     (not for any frame) \r\nSOMETIMES (multi-frame fragments) \r\nALWAYS    (for all frames) \r\n")]
        [ReadOnly(false)]
        public unsafe DALLEVIKChannel.LINKCNFM_MODE ConfirmMode
        {
            get
            {
                // The native int is cast straight to the enum, so an unlisted value passes through
                // unchecked.
                return (DALLEVIKChannel.LINKCNFM_MODE)m_pLinkConfig->cnfmMode;
            }
            set
            {
                // Link config edits set no flag, because ModifyChannel passes the link struct on
                // every call.
                m_pLinkConfig->cnfmMode = (int)value;
            }
        }

        [Category("Configuration Settings")]
        [Description("Maximum amount of time to wait for a link level confirm if requested. Even if confirmMode is set to NEVER this will still be used for Link Test Frame and Request Link Status if they are sent.")]
        [ReadOnly(false)]
        public unsafe uint ConfirmTimeout
        {
            get
            {
                return m_pLinkConfig->cnfmTimeout;
            }
            set
            {
                m_pLinkConfig->cnfmTimeout = value;
            }
        }

        [Category("Configuration Settings")]
        [Description("Maximum amount of time to wait for a complete frame after receiving valid frame sync characters")]
        [ReadOnly(false)]
        public unsafe uint RxFrameTimeout
        { 
            get
            {
                return m_pLinkConfig->rxFrameTimeout; 
            }
            set
            {
                m_pLinkConfig->rxFrameTimeout = value;
            }
        }

        [Category("Configuration Settings")]
        [Description("Maximum number of link layer retries if link layer confirm times out.")]
        [ReadOnly(false)]
        public unsafe byte LinkRetries
        {
            get
            {
                return m_pLinkConfig->retries;
            }
            set
            {
                m_pLinkConfig->retries = value;
            }
        }

        [Category("Configuration Settings")]
        [Description("If processing received broadcast messages is enabled for outstation.")]
        [ReadOnly(false)]
        public unsafe bool BroadcastEnabled
        {
            get
            {
                // Any nonzero byte reads as true, while the setter writes only 1 or 0.
                return (m_pLinkConfig->broadcastEnabled != 0);
            }
            set
            {
                m_pLinkConfig->broadcastEnabled = (byte)(value ? 1 : 0);
            }
        }

        [Category("Configuration Settings")]
        [Description("Specify networking support as described in DNP3 Specification - IP Networking.\r\nNO_IP:    This should be chosen if DNP3 is used over a serial link with no IP networking support\r\nTCP_ONLY: This should be chosen if only on TCP with no UDP functionality is being used. TCP ONLY is for backward compatibility or if UDP for broadcast is not feasible.\r\nTCP_UDP:  This should be chosen if both TCP and UDP is being used. master devices will send broadcast messages over UDP and slaves (outstations) should be able to receive UDP broadcast messages.\r\nUDP_ONLY: This should be chosen if UDP ONLY is being used on a highly reliable network, or because of cost considerations.  All requests and all responses will be sent using UDP datagrams.\r\n")]
        [ReadOnly(false)]
        public unsafe NETWORK_TYPE NetworkType
        {
            get
            {
                // Casts the stored int, so a value outside 0 to 3 gives an unnamed NETWORK_TYPE
                // instead of an error.
                return (NETWORK_TYPE)m_pLinkConfig->networkType;
            }
            set
            {
                m_pLinkConfig->networkType = (int)value;
            }
        }

        [Category("Configuration Settings")]
        [Description("For a DNP master how long to wait for a response to a request that has  actually been transmitted.  This value can be made shorter than the MDNP Session DefaultResponseTimeout to quickly determine if a particular device is not responding, without causing requests to other devices on the same channel to also time out.\r\nNOTE: This is not used by a DNP slave.\r\n")]
        [ReadOnly(false)]
        public unsafe uint ChannelResponseTimeout
        {
            get
            {
                // Stored in the DNP channel config rather than the link config, and reaches the
                // native side as part of dnpchnl_setChannelConfig.
                return m_pDNPChnlConfig->responseTimeout;
            }
            set
            {
                m_pDNPChnlConfig->responseTimeout = value;
            }
        }

        [Category("TCP/IP Communications Configuration Settings")]
        [Description("NOTE: The following configuration parameters are required to support  DNP3 Specification IP Networking.\r\n\r\nIndicate MASTER(master) or OUTSTATION(slave) role in dnp networking as specified by DNP3 Specification IP Networking.Dual End Point behavior concerning new connections differs. Master has priority on new connection")]
        [ReadOnly(false)]
        public unsafe TCP_ROLE NetworkRole
        {
            get
            {
                return (TCP_ROLE)m_pIoConfig->tcp.role;
            }
            set
            {
                // I/O settings live in m_pIoConfig, which ModifyChannel hands only to
                // tmwphys_modifyPhys. Setting m_physConfigChanged is what makes that call happen,
                // so an I/O setter that skipped the flag would have its edit ignored there.
                m_pIoConfig->tcp.role = (int)value;
                m_physConfigChanged = true;
            }
        }

        [Category("TCP/IP Communications Configuration Settings")]
        [Description("If Dual End Point is supported a listen will be done on the WinTCPipPort and a connection request will be sent to this port number(DualEndPointIpPort) when needed.  This should match WinTCPipPort on the remote device.  Normal state is listen, a connection will be made when there is data to send.")]
        [ReadOnly(false)]
        public unsafe UInt16 DualEndPointIpPort
        {
            get
            {
                return m_pIoConfig->tcp.dualEndPointIpPort;
            }
            set
            {
                m_pIoConfig->tcp.dualEndPointIpPort = value;
                m_physConfigChanged = true;
            }
        }

        [Category("TCP/IP Communications Configuration Settings")]
        [Description("The destination IP address to be used for UDP broadcast requests.This is only used by a DNP Master with TCP and UDP configured. If UDP ONLY is configured, WinTCPipAddress will be used for all requests.\r\n")]
        [ReadOnly(false)]
        public unsafe string WinUDPBroadcastAddress
        {
            get
            {
                // Reads the fixed field as a zero-terminated ANSI string.
                return Marshal.PtrToStringAnsi((IntPtr)(m_pIoConfig->tcp.udpBroadcastAddress));
            }
            set
            {
                // The managed string is copied to temporary unmanaged ANSI memory. At most 256
                // bytes of it are then copied into the struct field, and the temporary block is
                // freed afterwards.
                byte* pUdpAddr = (byte*)((IntPtr)Marshal.StringToHGlobalAnsi((string)value)).ToPointer();
                MDNPChnl.strncpy(m_pIoConfig->tcp.udpBroadcastAddress, (sbyte*)pUdpAddr, 256);
                m_physConfigChanged = true;
                Marshal.FreeHGlobal((IntPtr)pUdpAddr);
            }
        }

        [Category("TCP/IP Communications Configuration Settings")]
        [Description("Local port for sending and receiving UDP datagrams on.  If this is set to 0, UDP will not be enabled.  For DNP networking UDP should be supported.\r\nOn Master:\r\nIf this is set to 1, an unspecified available port will be used.\r\nOn Slave:\r\nThis should be chosen to match the UDP port that the master uses to send Datagram messages to.  This must not be 1 or 2.")]
        [ReadOnly(false)]
        public unsafe UInt16 LocalUDPPort
        {
            get
            {
                return m_pIoConfig->tcp.localUDPport;
            }
            set
            {
                // Stored as given, with no check for the special values 0, 1 or 2 listed in the
                // description.
                m_pIoConfig->tcp.localUDPport = value;
                m_physConfigChanged = true;
            }
        }

        [Category("TCP/IP Communications Configuration Settings")]
        [Description("On Master:\r\nIf TCP_UDP is configured for NetworkType this specifies the destination UDP/IPport to send broadcast requests in UDP datagrams to.  If UDP_ONLY is configured for NetworkType this specifies the destination UDP/IP port to send all requests in UDP datagrams to.  This must match the 'LocalUDPPort' on the slave.\r\nOn Slave:\r\nIf UDP_ONLY is configured for NetworkType this specifies the destination UDP/IP port to send responses to.  This Can be 2 indicating use the source port from a UDP request received from the master.")]
        [ReadOnly(false)]
        public unsafe UInt16 DestUDPPort
        {
            get
            {
                return m_pIoConfig->tcp.destUDPport;
            }
            set
            {
                // Stored unchecked, like LocalUDPPort, so the special meaning of 2 rests entirely
                // on the native layer reading it.
                m_pIoConfig->tcp.destUDPport = value;
                m_physConfigChanged = true;
            }
        }

        [Category("TCP/IP Communications Configuration Settings")]
        [Description("On Master:\r\nThis is not used.\r\nOn Slave\r\nIf TCP_UDP is configured for NetworkType this is not used.\r\nIf UDP_ONLY is configured for NetworkType this specifies the destination UDP/IP port to send the initial Unsolicited Null response to.  After receiving a UDP request from the master, DestUDPPort (which may indicate use src port) will be used for all responses.  This must not be 0, 1, or 2 for a slave that supports UDP.")]
        [ReadOnly(false)]
        public unsafe UInt16 InitUnsolUDPPort
        {
            get
            {
                return m_pIoConfig->tcp.initUnsolUDPport;
            }
            set
            {
                m_pIoConfig->tcp.initUnsolUDPport = value;
                m_physConfigChanged = true;
            }
        }

        [Category("TCP/IP Communications Configuration Settings")]
        [Description("Whether or not to validate source address of received UDP datagram.")]
        [ReadOnly(false)]
        public unsafe bool ValidateUDPAddress
        {
            get
            {
                // Same byte encoding as BroadcastEnabled: nonzero reads true, and the setter
                // writes 1 or 0.
                return (m_pIoConfig->tcp.validateUDPAddress != 0);
            }
            set
            {
                m_pIoConfig->tcp.validateUDPAddress = (byte)(value ? 1 : 0);
                m_physConfigChanged = true;
            }
        }

        [Category("Configuration Settings")]
        [Description("Maximum size for a receive fragment")]
        [ReadOnly(false)]
        public unsafe UInt16 RxFragmentSize
        {
            get
            {
                // Fragment sizes belong to the DNP channel config, while the frame sizes further
                // down belong to the link config.
                return m_pDNPChnlConfig->rxFragmentSize;
            }
            set
            {
                m_pDNPChnlConfig->rxFragmentSize = value;
            }
        }

        [Category("Configuration Settings")]
        [Description("Maximum size for a transmit fragment")]
        [ReadOnly(false)]
        public unsafe UInt16 TxFragmentSize
        {
            get
            {
                return m_pDNPChnlConfig->txFragmentSize;
            }
            set
            {
                m_pDNPChnlConfig->txFragmentSize = value;
            }
        }

        [Category("Configuration Settings")]
        [Description("Maximum size for a receive frame")]
        [ReadOnly(false)]
        public unsafe UInt16 RxFrameSize
        {
            get
            {
                // Written directly into the link config with no range check against the fragment
                // sizes above.
                return m_pLinkConfig->rxFrameSize;
            }
            set
            {
                m_pLinkConfig->rxFrameSize = value;
            }
        }

        [Category("Configuration Settings")]
        [Description("Maximum size for a transmit frame")]
        [ReadOnly(false)]
        public unsafe UInt16 TxFrameSize
        {
            get
            {
                return m_pLinkConfig->txFrameSize;
            }
            set
            {
                m_pLinkConfig->txFrameSize = value;
            }
        }

        [Category("Configuration Settings")]
        [Description("Maximum number of request messages that will be queued on a DNP3 master Setting this to 0 allows an unlimited number of requests to be queued. Setting this to 1 allows only 1 outstanding request at a time, Setting this to a number greater than 1 specifies that number of outstanding and queued requests \r\nNOTE: MDNP session auto generation of requests requires more than \r\n 1 request to be queued. If setting maxQueueSize to 1 you should \r\n set MDNP session autoRequestMask to 0.")]
        [ReadOnly(false)]
        public unsafe UInt16 MaxQueueSize
        {
            get
            {
                // Stored unchecked, so no range test happens here.
                return m_pDNPChnlConfig->maxQSize;
            }
            set
            {
                m_pDNPChnlConfig->maxQSize = value;
            }
        }

        [Category("Monitor Mode Configuration Settings")]
        [Description("Enable Secure Authentication or not, to be used when monitor mode DNP session is opened automatically on this channel")]
        [ReadOnly(false)]
        public bool MonitorAuthEnabled
        {
            get
            {
                return m_monitorAuthEnabled;
            }
            set
            {
                m_monitorAuthEnabled = value;
            }
        }

        static DNPChannel()
        {
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected sealed override void Dispose(bool disposing)
        {
            // Both branches free the native structs first and use finally, so base.Dispose still
            // runs with the same disposing flag even if freeing throws.
            if (disposing)
            {
                try
                {
                    DNPChannel_Protected();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                try
                {
                    DNPChannel_Protected();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
