/*
 * Wraps one channel. Its configuration lives in three unmanaged structures, and most properties
 * read or write those structures in place. It keeps the sessions opened on the channel in one
 * locked list, and the find methods search that list. ChannelStatCallback receives statistics
 * events, updates the counters behind the read-only status properties, and raises the
 * connect-state, unknown-session or statistics event. The fire* methods pass session open, modify
 * and close notices and raw transmit or receive buffers to subscribers, and copy any edited buffer
 * back. Channel ids come from one counter shared by every channel, and Dispose releases the
 * configuration memory.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Xml.Serialization;

namespace DALLEVIK.SCL
{
    abstract public partial class DALLEVIKChannel : DALLEVIKApplChanSesnSctrBase
    {
        // Internal data
        unsafe protected DALLEVIKChannelStruct* m_pChannel;

        /// <summary>
        /// Owning application; CloseChannel and FireOpenChannel report channel close and open
        /// through it.
        /// </summary>
        protected DALLEVIKApplication m_application;

        /// <summary>
        /// Physical-layer settings read and written by Active, RxBufferSize, FirstCharWait and
        /// MonitorMode; FreeConfig deletes it and sets it to null.
        /// </summary>
        unsafe protected tmwphysConfig* m_pPhysConfig;
        /// <summary>
        /// Target settings; only NumCharTimesBetweenFrames reads or writes it here.
        /// </summary>
        unsafe protected DALLEVIKTargConfigStruct* m_pTargConfig;
        /// <summary>
        /// I/O settings behind most properties: the TCP, serial, SSL/TLS and monitor fields, plus
        /// the handle that OpenChannel stores.
        /// </summary>
        unsafe protected WinIOConfig* m_pIoConfig;

        /// <summary>
        /// Set by most I/O configuration setters and cleared by FireOpenChannel. Setters that skip
        /// it, such as TCPConnectTimeout or ConnectDelay, change a value without marking the
        /// configuration as changed.
        /// </summary>
        protected bool m_physConfigChanged;

        /// <summary>
        /// Sessions currently open on this channel. fireSessionOpenEvent adds to it and
        /// fireSessionCloseEvent removes from it, and the list object also serves as the lock for
        /// every access in this file.
        /// </summary>
        private List<DALLEVIKSession> m_SessionList = new List<DALLEVIKSession>();

        /// <summary>
        /// Shared by every channel instance. SetID takes ids from it and keeps it above any id
        /// already in use, and ResetNextID sets it back to 1.
        /// </summary>
        static private uint nextId = 1;

        /// <summary>
        /// Handler list for connect and disconnect. ChannelStatCallback invokes it as well as
        /// raise_ChannelConnectStateEvent.
        /// </summary>
        private ChannelConnectStateEventDelegate m_ChannelConnectStateEvent;

        /// <summary>
        /// Handler lists for session open, modify and close. Each is invoked through a local copy,
        /// so a handler removed at the same moment cannot leave a null reference between the check
        /// and the call.
        /// </summary>
        private SessionOpenEventDelegate m_SessionOpenEvent;
        private SessionModifyEventDelegate m_SessionModifyEvent;
        private SessionCloseEventDelegate m_SessionCloseEvent;

        /// <summary>
        /// Asked whether a certificate is acceptable. With no handlers attached, both
        /// raise_SslTlsCheckCertificateEvent and FireSslTlsCheckCertificate answer false.
        /// </summary>
        private SslTlsCheckCertificateEventDelegate m_SslTlsCheckCertificateEvent;

        /// <summary>
        /// Receives a DALLEVIKChannelStatData for every statistics event except connect, disconnect
        /// and unknown session, which ChannelStatCallback routes elsewhere.
        /// </summary>
        private ChannelStatisticsEventDelegate m_ChannelStatisticsEvent;
        /// <summary>
        /// Invoked for an unknown-session statistic with the type and two addresses decoded from
        /// the event data.
        /// </summary>
        private UnknownSessionCallbackEventDelegate m_UnknownSessionCallbackEvent;

        /// <summary>
        /// Handlers for the raw buffer hooks. They are internal so the fire* methods can see
        /// whether any handler is attached before building a callback data object.
        /// </summary>
        internal TxPhysCallbackEventDelegate pTxPhysCallbackEvent;
        internal TxApplCallbackEventDelegate pTxApplCallbackEvent;
        internal RxPhysCallbackEventDelegate pRxPhysCallbackEvent;
        internal RxLinkHdrCallbackEventDelegate pRxLinkHdrCallbackEvent;
        internal RxLinkCallbackEventDelegate pRxLinkCallbackEvent;
        internal RxTransportCallbackEventDelegate pRxTransportCallbackEvent;

        
        /// <summary>
        /// Each concrete channel type supplies its type label and its default protocol name.
        /// </summary>
        public abstract string GetChannelTypeString();
        public abstract string GetChannelDefaultProtocolName();
		
		

        // Internal protected stat data
        private uint m_errors;
        /// <summary>
        /// Running totals updated by ChannelStatCallback and cleared by resetStats. Being uint,
        /// each one wraps to zero after 4294967295.
        /// </summary>
        private uint m_bytesSent;
        private uint m_bytesReceived;
        private uint m_framesSent;
        private uint m_framesReceived;
        private uint m_fragmentsSent;
        private uint m_fragmentsReceived;
        private uint m_connectStateChanges;
        /// <summary>
        /// Set true on a connect event and false on a disconnect event. ConnectState reports it as
        /// 1 or 0, and resetStats leaves it alone.
        /// </summary>
        private bool m_connectState;
        /// <summary>
        /// Held only in managed memory and excluded from XML through InWorkSpace.
        /// </summary>
        private bool m_inWorkSpace;
        /// <summary>
        /// Kept only in this object; no unmanaged field receives it.
        /// </summary>
        private bool m_sslTlsVerifyCert;

        /// <summary>
        /// Called from Dispose on the disposing path. Its only step is FreeConfig, the same step
        /// the finalizer path takes.
        /// </summary>
        private void DisposeManaged()
        {
            FreeConfig();
        }
        /// <summary>
        /// Deletes the three configuration blocks and clears their pointers. After this runs, any
        /// configuration property would dereference a null pointer, so nothing may read them once
        /// the channel is disposed.
        /// </summary>
        private unsafe void FreeConfig()
        {
            // Free unmanaged resources
            Module1.delete((void*)m_pPhysConfig);
            Module1.delete((void*)m_pTargConfig);
            Module1.delete((void*)m_pIoConfig);
            m_pPhysConfig = null;
            m_pTargConfig = null;
            m_pIoConfig = null;
        }
        /// <summary>
        /// Needed so that an access violation raised inside FreeConfig can still be caught on this
        /// method's path on runtimes that honour the attribute.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches free the unmanaged configuration, because it is unmanaged memory and
            // must be released even when a finalizer calls in.
            if (disposing)
            {
                // The finally block makes base.Dispose run even if freeing the configuration
                // throws.
                try
                {
                    DisposeManaged();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                // Same order as the disposing branch: free the configuration, then let the base
                // class release its part.
                try
                {
                    FreeConfig();
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
        }

        /// <summary>
        /// Matches a session by its unmanaged session pointer, as reported by getSclSession.
        /// Returns the first match in list order, or null.
        /// </summary>
        unsafe public DALLEVIKSession FindSession(IntPtr pSession)
        {
            // Locking the list stops a concurrent open or close from changing it during the scan.
            lock( m_SessionList ) {
                foreach( DALLEVIKSession session in m_SessionList ) {
                    // The pointer is converted to IntPtr so it can be compared with the argument
                    // by value.
                    IntPtr pCurrSession = (IntPtr)session.getSclSession();
                    if( pSession == pCurrSession )
                        return session;
                }
            }
            // Reached when the list is empty or no pointer matches.
            return null;
        }
        /// <summary>
        /// Linear search by Id. Returns the first session whose Id equals id, or null.
        /// </summary>
        public DALLEVIKSession FindSession(uint id)
        {
            lock(m_SessionList) {
                foreach(DALLEVIKSession session in m_SessionList) {
                    if(id == session.Id)
                        return session;
                }
            }
            return null;
        }
        /// <summary>
        /// Uses the string == operator, so the match is ordinal and case-sensitive. A null name
        /// matches a session whose Name is also null.
        /// </summary>
        public DALLEVIKSession FindSession(string name)
        {
            lock(m_SessionList) {
                foreach(DALLEVIKSession session in m_SessionList) {
                    if(name == session.Name)
                        return session;
                }
            }
            return null;
        }
		/// <summary>
		/// Search list of sessions for DALLEVIKSector with specified sector pointer.  
		/// </summary>
		/// <param name="pSector">Located IEC Sector or DNP Session Object</param>
		/// <returns>DALLEVIKSector instance or null if none found.</returns>
        public DALLEVIKSector FindSector(IntPtr pSector)
        {
            // Sessions are asked in list order, so if two sessions could both match, the session
            // opened earlier wins.
            lock(m_SessionList) {
                foreach(DALLEVIKSession session in m_SessionList) {
					DALLEVIKSector dallevikSector = session.FindSector(pSector);
					if (dallevikSector != null)
						return dallevikSector;
                }
            }
            return null;
        }
        /// <summary>
        /// Asks each session in turn and returns the first sector found with this id, or null.
        /// </summary>
        public DALLEVIKSector FindSector(uint id)
        {
            lock(m_SessionList) {
                foreach(DALLEVIKSession session in m_SessionList) {
                    DALLEVIKSector sector = session.FindSector(id);
                    if(sector != null)
                        return sector;
                }
            }
            return null;
        }
        /// <summary>
        /// Same ordering as the id lookup; the first session that returns a sector with this name
        /// decides the result.
        /// </summary>
        public DALLEVIKSector FindSector(string name)
        {
            lock( m_SessionList ) {
                foreach( DALLEVIKSession session in m_SessionList ) {
                    DALLEVIKSector sector = session.FindSector(name);
                    if( sector != null )
                        return sector;
                }
            }
            return null;
        }
        /// <summary>
        /// Base open step: registers the channel, then records its handle in the I/O configuration.
        /// Subclasses override it; the base version always returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool OpenChannel()
        {
            // Called before the handle is read; CloseChannel undoes it with RemoveFromDictionary.
            AddToDictionary();
            {
            // The inner block limits the scope of the handle variable. The value is cast to int,
            // so only its low 32 bits are kept.
            IntPtr handle = getHandle();
            m_pIoConfig->ioHandle = (int)handle;
            }
            // A length of zero goes with the handle just stored.
            m_pIoConfig->ioHandleLen = 0;

            return true;
        }
        /// <summary>
        /// Closes every session on the channel, fires the application's channel-close event, and
        /// unregisters the channel. Returns false without doing anything if there is no unmanaged
        /// channel.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool CloseChannel()
        {
            // Without an unmanaged channel nothing was opened, so nothing is closed and
            // RemoveFromDictionary is not called.
            if( m_pChannel == null )
                return false;
            // The loop ends only once the list is empty. The removal shown in this file is in
            // fireSessionCloseEvent, so each CloseSession call must lead to that removal or the
            // loop never ends.
            for (;;) {
                DALLEVIKSession session = null;
                // The lock is held only to read the first entry, so CloseSession and any handlers
                // it triggers run without holding the list lock.
                lock( m_SessionList ) {
                    if( m_SessionList.Count > 0 )
                        session = m_SessionList[0];
                }
                if( session == null )
                    break;
                // Sessions close one at a time, always taking the current head of the list; two
                // sessions close in the order they were opened.
                session.CloseSession();
            }
            // Fired after all sessions are closed, so its handlers see an empty Sessions list.
            m_application.fireChannelCloseEvent(this);
            // Undoes AddToDictionary from OpenChannel.
            RemoveFromDictionary();

            return true;
        }
        /// <summary>
        /// The Synchronized accessors lock on this instance, so two threads adding or removing
        /// handlers at once cannot lose an update.
        /// </summary>
        public event ChannelConnectStateEventDelegate ChannelConnectStateEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
	        add
	        {
		        m_ChannelConnectStateEvent = (ChannelConnectStateEventDelegate)System.Delegate.Combine(m_ChannelConnectStateEvent, value);
	        }

            [MethodImpl(MethodImplOptions.Synchronized)]
	        remove
	        {
		        m_ChannelConnectStateEvent = (ChannelConnectStateEventDelegate)System.Delegate.Remove(m_ChannelConnectStateEvent, value);
	        }
        }
        /// <summary>
        /// Copying the field to a local first means a handler removed on another thread cannot turn
        /// it null between the check and the call.
        /// </summary>
        protected void raise_ChannelConnectStateEvent(DALLEVIKChannel channel, [MarshalAs(UnmanagedType.U1)] bool state)
        {
            var localChannelConnectStateEvent = m_ChannelConnectStateEvent;
		    if (localChannelConnectStateEvent != null)
		    {
			    localChannelConnectStateEvent(channel, state);
		    }
        }
        /// <summary>
        /// Same synchronized add and remove pattern as ChannelConnectStateEvent.
        /// </summary>
        public event SessionOpenEventDelegate SessionOpenEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
	        add
	        {
		        m_SessionOpenEvent = (SessionOpenEventDelegate)System.Delegate.Combine(m_SessionOpenEvent, value);
	        }

            [MethodImpl(MethodImplOptions.Synchronized)]
	        remove
	        {
		        m_SessionOpenEvent = (SessionOpenEventDelegate)System.Delegate.Remove(m_SessionOpenEvent, value);
	        }
        }
        /// <summary>
        /// With several handlers the multicast call returns the value of the last handler invoked;
        /// with none it returns 0.
        /// </summary>
        protected int raise_SessionOpenEvent(DALLEVIKSession session)
        {
            var localSessionOpenEvent = m_SessionOpenEvent;
		    if (localSessionOpenEvent != null)
		    {
			    return localSessionOpenEvent(session);
		    }
            return 0;
        }
        public event SessionModifyEventDelegate SessionModifyEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
	        add
	        {
		        m_SessionModifyEvent = (SessionModifyEventDelegate)System.Delegate.Combine(m_SessionModifyEvent, value);
	        }

            [MethodImpl(MethodImplOptions.Synchronized)]
	        remove
	        {
		        m_SessionModifyEvent = (SessionModifyEventDelegate)System.Delegate.Remove(m_SessionModifyEvent, value);
	        }
        }
        protected int raise_SessionModifyEvent(DALLEVIKSession session)
        {
            var localSessionModifyEvent = m_SessionModifyEvent;
		    if (localSessionModifyEvent != null)
		    {
			    return localSessionModifyEvent(session);
		    }
            return 0;
        }
        public event SessionCloseEventDelegate SessionCloseEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
	        add
	        {
		        m_SessionCloseEvent = (SessionCloseEventDelegate)System.Delegate.Combine(m_SessionCloseEvent, value);
	        }

            [MethodImpl(MethodImplOptions.Synchronized)]
	        remove
	        {
		        m_SessionCloseEvent = (SessionCloseEventDelegate)System.Delegate.Remove(m_SessionCloseEvent, value);
	        }
        }
        protected int raise_SessionCloseEvent(DALLEVIKSession session)
        {
            var localSessionCloseEvent = m_SessionCloseEvent;
		    if (localSessionCloseEvent != null)
		    {
			    return localSessionCloseEvent(session);
		    }
            return 0;
        }
        /// <summary>
        /// Handlers decide whether a TLS certificate is accepted; see FireSslTlsCheckCertificate
        /// for the path the channel itself uses.
        /// </summary>
        public event SslTlsCheckCertificateEventDelegate SslTlsCheckCertificateEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
	        add
	        {
		        m_SslTlsCheckCertificateEvent = (SslTlsCheckCertificateEventDelegate)System.Delegate.Combine(m_SslTlsCheckCertificateEvent, value);
	        }

            [MethodImpl(MethodImplOptions.Synchronized)]
	        remove
	        {
		        m_SslTlsCheckCertificateEvent = (SslTlsCheckCertificateEventDelegate)System.Delegate.Remove(m_SslTlsCheckCertificateEvent, value);
	        }
        }
        /// <summary>
        /// The bool return is marshalled as a single byte.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        protected bool raise_SslTlsCheckCertificateEvent(DALLEVIKChannel channel, IntPtr ssl, int error)
        {
            var localSslTlsCheckCertificateEvent = m_SslTlsCheckCertificateEvent;
		    if (localSslTlsCheckCertificateEvent != null)
		    {
			    return localSslTlsCheckCertificateEvent(channel, ssl, error);
            }
            // With no handler the certificate is reported as not acceptable.
            return false;
        }
        /// <summary>
        /// "???" asks for a default name. Any other name is refused when LookupChannel finds an
        /// existing channel for it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetName(string name)
        {
            // The "???" marker bypasses the duplicate check and always succeeds.
            if(name == "???") {
                DALLEVIKChannelHelper.SetDefaultName(this);
                return true;
            }
            // LookupChannel also treats a numeric name as an id. For example, "3" is refused
            // whenever a channel with Id 3 exists, even if no channel is named "3". A name this
            // channel already has is refused too.
            if(LookupChannel(name) != null) {
                return false;
            }
            // Name writes the text into three I/O configuration fields.
            Name = name;
            return true;
        }
        public void SetDefaultName()
        {
            DALLEVIKChannelHelper.SetDefaultName(this);
        }
        /// <summary>
        /// Hands out a fresh id, or raises the shared counter past an id already assigned. For
        /// example, with nextId 5, Id 0 becomes 5 and nextId becomes 6. Id 9 moves nextId to 10. Id
        /// 3 leaves nextId at 5.
        /// </summary>
        public void SetID()
        {
            // Id 0 marks a channel that has no id yet.
            if(Id == 0) {
                Id = nextId++;
            }
            else if( Id >= nextId ) {
                // An id loaded from elsewhere can be above the counter; raising the counter keeps
                // later ids from repeating it.
                nextId = Id + 1;
            }
        }
        /// <summary>
        /// Maps the channel's protocol to its short text form.
        /// </summary>
        public string GetChannelProtocol()
        {
            switch(Protocol) {
                case DALLEVIK_PROTOCOL.I101: return "I101";
                case DALLEVIK_PROTOCOL.I102: return "I102";
                case DALLEVIK_PROTOCOL.I103: return "I103";
                case DALLEVIK_PROTOCOL.I104: return "I104";
                case DALLEVIK_PROTOCOL.DNP: return "DNP";
                case DALLEVIK_PROTOCOL.MB: return "MB";
            }
            // Any protocol value outside the six listed gives an empty string.
            return "";
        }
        /// <summary>
        /// Guard for callers that require a particular protocol. It never returns false; a mismatch
        /// is reported only by the exception.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ValidateProtocol(DALLEVIK_PROTOCOL protocol)
        {
            // For example, a DNP channel asked to validate I104 throws.
            if(Protocol != protocol)
                throw new DALLEVIKException("Incorrect channel protocol");
            return true;
        }

        // Static Functions
        public static DALLEVIKChannel LookupChannel(uint id)
        {
            // Goes through the application that DALLEVIKApplicationBuilder.getAppl returns, so
            // every lookup searches that application's channels.
            DALLEVIKApplication appl = DALLEVIKApplicationBuilder.getAppl();
            return appl.FindChannel(id);
        }
        /// <summary>
        /// A name that parses as an unsigned integer is looked up as an id first. A non-numeric
        /// string, one that overflows uint, or a number that matches no id falls back to the name
        /// lookup. For example, "12" finds the channel with Id 12, else one named "12".
        /// </summary>
        public static DALLEVIKChannel LookupChannel(string name)
        {
            try {
                DALLEVIKChannel byId = LookupChannel(Convert.ToUInt32(name));
                if(byId != null)
                    return byId;
            }
            catch(Exception) { }
            // Reached when the text is not a number, overflows uint, or names no channel id.
            DALLEVIKApplication appl = DALLEVIKApplicationBuilder.getAppl();
            return appl.FindChannel(name);
        }
        ///////////////////////////////////////////
        // Callback and supporting methods
        ///////////////////////////////////////////
        unsafe internal DALLEVIKChannelStruct* getSclChannel()
        {
            // Gives internal callers the unmanaged channel that CloseChannel checks for null.
            return m_pChannel;
        }

        /// <summary>
        /// Turns one statistics event into counter updates and events. The layout of pEventData
        /// depends on the event type, and each case reads it at the matching width.
        /// </summary>
        unsafe internal void ChannelStatCallback(TMWCHNL_STAT_EVENT_ENUM eventType, void* pEventData)
        {
            // A new object per event, so a handler that keeps it is not affected by later events.
            DALLEVIKChannelStatData statData = new DALLEVIKChannelStatData();
            // Converted by numeric value, so both enums must use the same numbers for each event
            // kind.
            statData.StatType = (DALLEVIKChannelStatData.STAT_TYPE) eventType;
            // Connect, disconnect and unknown-session events return from inside the switch. Every
            // other case falls through to the statistics event at the end.
            switch(eventType) {
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_CHANNEL_ERROR:
                    // The error code is read as a 32-bit integer at the start of the event data.
                    statData.ErrorCode = (DALLEVIKChannelStatData.ERROR_CODE) Marshal.ReadInt32((IntPtr)pEventData);
                    m_errors++;
                    break;
                // Connect and disconnect go only to the connect-state handlers and do not reach
                // the statistics event.
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_CHANNEL_CONNECTED: {
                    m_connectState = true;
                    m_connectStateChanges++;
                    // Invokes the handler field directly through a local copy, which is the same
                    // as calling raise_ChannelConnectStateEvent.
                    ChannelConnectStateEventDelegate callback = m_ChannelConnectStateEvent;
                    if(callback != null)
                        callback(this, true);
                    // Returning here skips the statistics event for this event type.
                    return;
                }
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_CHANNEL_DISCONNECTED: {
                    m_connectState = false;
                    m_connectStateChanges++;
                    ChannelConnectStateEventDelegate callback = m_ChannelConnectStateEvent;
                    if( callback != null )
                        callback(this, false);
                    return;
                }
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_CHANNEL_TX_BYTES:
                    // Byte counts arrive as 16-bit values. For example, a TX_BYTES event carrying
                    // 250 sets Quantity to 250 and adds 250 to BytesSent.
                    statData.Quantity = *(ushort*)pEventData;
                    m_bytesSent += *(ushort*)pEventData;
                    break;
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_CHANNEL_RX_BYTES:
                    statData.Quantity = *(ushort*)pEventData;
                    m_bytesReceived += *(ushort*)pEventData;
                    break;
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_CHANNEL_TX_FRAME:
                    m_framesSent++;
                    break;
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_CHANNEL_RX_FRAME:
                    m_framesReceived++;
                    break;
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_CHANNEL_TX_FRAGMENT:
                    m_fragmentsSent++;
                    break;
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_CHANNEL_RX_FRAGMENT:
                    m_fragmentsReceived++;
                    break;
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_CHANNEL_TX_TIMEOUT:
                    // Timeouts report a 32-bit quantity and have no running counter.
                    statData.Quantity = (uint) Marshal.ReadInt32((IntPtr)pEventData);
                    break;
                // Buffer overrun, like any unlisted event, passes on only its type.
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_CHANNEL_BUFFER_OVERRUN:
                    break;
                // The event data holds a 32-bit value whose low byte is the session type, followed
                // by two 16-bit addresses at byte offsets 4 and 6.
                case TMWCHNL_STAT_EVENT_ENUM.TMWCHNL_STAT_UNKNOWN_SESSION: {
                    UnknownSessionCallbackEventDelegate callback = m_UnknownSessionCallbackEvent;
                    if(callback != null)
                        callback(this, (byte) Marshal.ReadInt32((IntPtr)pEventData), (ushort) Marshal.ReadInt16((IntPtr)pEventData, 4), (ushort) Marshal.ReadInt16((IntPtr)pEventData,6));
                    // Unknown sessions are reported only through their own event, never as
                    // statistics.
                    return;
                }
                default:
                    break;
            }
            // Reached for every event type not handled above, with Quantity and ErrorCode filled
            // only where that event type supplied them.
            ChannelStatisticsEventDelegate callback2 = m_ChannelStatisticsEvent;
            if(callback2 != null)
                callback2(this, statData);
        }
        /// <summary>
        /// The session is added before handlers run, so a handler can already find it with
        /// FindSession or FindSector.
        /// </summary>
        internal void fireSessionOpenEvent(DALLEVIKSession session)
        {
            lock(m_SessionList) {
                // Adding does not check for duplicates, so a session opened twice is listed twice.
                m_SessionList.Add(session);
            }
            // Any value a handler returns is ignored here.
            SessionOpenEventDelegate callback = m_SessionOpenEvent;
            if(callback != null)
                callback(session);
        }
        internal void fireSessionModifyEvent(DALLEVIKSession session)
        {
            SessionModifyEventDelegate callback = m_SessionModifyEvent;
            if(callback != null)
                callback(session);
        }
        /// <summary>
        /// Handlers run before the session leaves the list, so they can still look it up. Removal
        /// is what lets the CloseChannel loop move on.
        /// </summary>
        internal void fireSessionCloseEvent(DALLEVIKSession session)
        {
            SessionCloseEventDelegate callback = m_SessionCloseEvent;
            if(callback != null)
                callback(session);
            // List.Remove takes out only the first matching entry and does nothing if the session
            // is absent.
            lock( m_SessionList ) {
                m_SessionList.Remove(session);
            }
        }
        /// <summary>
        /// Lets handlers inspect or rewrite an outgoing buffer at the physical layer. The buffer
        /// holds numBytes now and may hold up to maxBytes.
        /// </summary>
        internal unsafe void fireTxPhysCallbackEvent(ushort numBytes, ushort maxBytes, ushort* pReturnedNumBytes, byte* pBuf)
        {
            // With no handler nothing is copied and *pReturnedNumBytes is left unchanged, so the
            // caller's own value stands.
            if( pTxPhysCallbackEvent != null ) {
                // maxBytes is passed as the capacity of the callback data, so an edited buffer is
                // not meant to grow past what the native buffer holds.
                TxCallbackData cbData = new TxCallbackData(maxBytes);
                // Copies the current numBytes bytes in so handlers see the real outgoing data.
                cbData.setTxBuf(pBuf, numBytes);
                // The bool a handler returns is discarded; only the edited buffer and the new
                // length reach the caller.
                raise_txPhysCallbackEvent(this, cbData);
                *pReturnedNumBytes = cbData.getTxBuf(pBuf);
            }
        }

        /// <summary>
        /// Same copy-in, handler, copy-back sequence as the physical hook, but applied to an
        /// application message, with maxOutputSize as the capacity and msgLength updated in place.
        /// </summary>
        internal unsafe void fireTxApplCallbackEvent(DALLEVIKSessionTxDataStruct* pTxData)
        {
            if( pTxApplCallbackEvent != null ) {
                // Capacity comes from the structure, so handlers can lengthen the message up to
                // maxOutputSize.
                TxCallbackData cbData = new TxCallbackData(pTxData->maxOutputSize);
                cbData.setTxBuf(pTxData->pMsgTxBuf, pTxData->msgLength);
                raise_txApplCallbackEvent(this, cbData);
                // The length in the structure is replaced by the length the handlers leave behind.
                pTxData->msgLength = cbData.getTxBuf(pTxData->pMsgTxBuf);
            }
        }

        /// <summary>
        /// Lets handlers inspect or rewrite bytes just received at the physical layer. *pNumBytes
        /// is both the input length and the output length.
        /// </summary>
        internal unsafe void fireRxPhysCallbackEvent(ushort* pNumBytes, byte* pRecvBuf, uint firstByteTime)
        {
            if( pRxPhysCallbackEvent != null ) {
                // The callback data is sized to the received length, together with the time of the
                // first byte.
                RxCallbackData cbData = new RxCallbackData(*pNumBytes, firstByteTime);
                cbData.SetRxBuf(pRecvBuf, *pNumBytes);
                // The return value becomes the new byte count written back to *pNumBytes.
                raise_rxPhysCallbackEvent(this, cbData);
                *pNumBytes = cbData.GetRxBuf(pRecvBuf);
            }
        }
        /// <summary>
        /// Receive hook for the link header, with the same copy-in and copy-back of buffer and
        /// length as fireRxPhysCallbackEvent.
        /// </summary>
        internal unsafe void fireRxLinkHdrCallbackEvent(uint firstByteTime, byte* pBuf, ushort* pLen)
        {
            if(pRxLinkHdrCallbackEvent != null) {
                RxCallbackData cbData = new RxCallbackData(*pLen, firstByteTime);
                cbData.SetRxBuf(pBuf, *pLen);
                raise_rxLinkHdrCallbackEvent(this, cbData);
                *pLen = cbData.GetRxBuf(pBuf);
            }
        }
        /// <summary>
        /// Receive hook for a whole link frame; handlers may rewrite the frame and its length in
        /// place.
        /// </summary>
        internal unsafe void fireRxLinkCallbackEvent(uint firstByteTime, byte* pBuf, ushort *pLen)
        {
            if( pRxLinkCallbackEvent != null ) {
                RxCallbackData cbData = new RxCallbackData(*pLen, firstByteTime);
                cbData.SetRxBuf(pBuf, *pLen);
                raise_rxLinkCallbackEvent(this, cbData);
                *pLen = cbData.GetRxBuf(pBuf);
            }
        }
        /// <summary>
        /// Receive hook at the transport layer. It works on the message pointer and length inside
        /// the structure, not on separate arguments.
        /// </summary>
        internal unsafe void fireRxTransportCallbackEvent(DALLEVIKSessionRxDataStruct* pRxData)
        {
            if( pRxTransportCallbackEvent != null ) {
                // The capacity is the current message length.
                RxCallbackData cbData = new RxCallbackData(pRxData->msgLength, pRxData->firstByteTime);
                cbData.SetRxBuf(pRxData->pMsgRxData, pRxData->msgLength);
                raise_rxTransportCallbackEvent(this, cbData);
                // The message length in the structure is replaced by whatever length the handlers
                // leave.
                pRxData->msgLength = cbData.GetRxBuf(pRxData->pMsgRxData);
            }
        }
        /// <summary>
        /// Passes the channel argument on as given, rather than this instance.
        /// </summary>
        internal void fireUnknownSessionCallbackEvent(DALLEVIKChannel chnl, byte sessionType, ushort linkAddress, ushort destAddress)
        {
            UnknownSessionCallbackEventDelegate callback = m_UnknownSessionCallbackEvent;
            if(callback != null)
                callback(chnl, sessionType, linkAddress, destAddress);
        }
        /// <summary>
        /// After every add or remove, registerTxCallbackWithWinioTarg runs again, so its
        /// registration follows the current handler list, including when the list becomes empty.
        /// </summary>
        public event TxPhysCallbackEventDelegate txPhysCallbackEvent
        {
            add {
                pTxPhysCallbackEvent = (TxPhysCallbackEventDelegate) System.Delegate.Combine(pTxPhysCallbackEvent, value);
                // Runs after the field is updated, so it sees the new handler list.
                registerTxCallbackWithWinioTarg();
            }

            remove {
                pTxPhysCallbackEvent = (TxPhysCallbackEventDelegate) System.Delegate.Remove(pTxPhysCallbackEvent, value);
                registerTxCallbackWithWinioTarg();
            }
        }
        /// <summary>
        /// Returns the last handler's result, or false with no handlers.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool raise_txPhysCallbackEvent(DALLEVIKChannel channel, TxCallbackData callbackData)
        {
            // Reads the field directly instead of a local copy.
            if( pTxPhysCallbackEvent != null ) {
                return pTxPhysCallbackEvent(channel, callbackData);
            }
            return false;
        }
        /// <summary>
        /// No registration step is needed here; fireTxApplCallbackEvent checks the field on every
        /// call.
        /// </summary>
        public event TxApplCallbackEventDelegate txApplCallbackEvent
        {
            add {
                pTxApplCallbackEvent = (TxApplCallbackEventDelegate) System.Delegate.Combine(pTxApplCallbackEvent, value);
            }
            remove {
                pTxApplCallbackEvent = (TxApplCallbackEventDelegate) System.Delegate.Remove(pTxApplCallbackEvent, value);
            }
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public bool raise_txApplCallbackEvent(DALLEVIKChannel channel, TxCallbackData callbackData)
        {
            if( pTxApplCallbackEvent != null ) {
                return pTxApplCallbackEvent(channel, callbackData);
            }
            return false;
        }
        /// <summary>
        /// After every add or remove, registerRxPhysCallback runs again.
        /// </summary>
        public event RxPhysCallbackEventDelegate rxPhysCallbackEvent
        {
            add {
                pRxPhysCallbackEvent = (RxPhysCallbackEventDelegate) System.Delegate.Combine(pRxPhysCallbackEvent, value);
                registerRxPhysCallback();
            }

            remove {
                pRxPhysCallbackEvent = (RxPhysCallbackEventDelegate) System.Delegate.Remove(pRxPhysCallbackEvent, value);
                registerRxPhysCallback();
            }
        }
        /// <summary>
        /// Handlers return nothing; their edits travel back only through the buffer in
        /// callbackData.
        /// </summary>
        public void raise_rxPhysCallbackEvent(DALLEVIKChannel channel, RxCallbackData callbackData)
        {
            if( pRxPhysCallbackEvent != null ) {
                pRxPhysCallbackEvent(channel, callbackData);
            }
        }
        /// <summary>
        /// Like the transport and link hooks, this event only updates the field; the fire method
        /// checks it on each frame.
        /// </summary>
        public event RxLinkHdrCallbackEventDelegate rxLinkHdrCallbackEvent
        {
            add {
                pRxLinkHdrCallbackEvent = (RxLinkHdrCallbackEventDelegate) System.Delegate.Combine(pRxLinkHdrCallbackEvent, value);
            }

            remove {
                pRxLinkHdrCallbackEvent = (RxLinkHdrCallbackEventDelegate) System.Delegate.Remove(pRxLinkHdrCallbackEvent, value);
            }
        }
        public void raise_rxLinkHdrCallbackEvent(DALLEVIKChannel channel, RxCallbackData callbackData)
        {
            if(pRxLinkHdrCallbackEvent != null) {
                pRxLinkHdrCallbackEvent(channel, callbackData);
            }
        }
        public event RxLinkCallbackEventDelegate rxLinkCallbackEvent
        {
            add {
                pRxLinkCallbackEvent = (RxLinkCallbackEventDelegate) System.Delegate.Combine(pRxLinkCallbackEvent, value);
            }

            remove {
                pRxLinkCallbackEvent = (RxLinkCallbackEventDelegate) System.Delegate.Remove(pRxLinkCallbackEvent, value);
            }
        }
        public void raise_rxLinkCallbackEvent(DALLEVIKChannel channel, RxCallbackData callbackData)
        {
            if( pRxLinkCallbackEvent != null ) {
                pRxLinkCallbackEvent(channel, callbackData);
            }
        }
        public event RxTransportCallbackEventDelegate rxTransportCallbackEvent
        {
            add {
                pRxTransportCallbackEvent = (RxTransportCallbackEventDelegate) System.Delegate.Combine(pRxTransportCallbackEvent, value);
            }

            remove {
                pRxTransportCallbackEvent = (RxTransportCallbackEventDelegate) System.Delegate.Remove(pRxTransportCallbackEvent, value);
            }
        }
        public void raise_rxTransportCallbackEvent(DALLEVIKChannel channel, RxCallbackData callbackData)
        {
            if( pRxTransportCallbackEvent != null ) {
                pRxTransportCallbackEvent(channel, callbackData);
            }
        }
        /// <summary>
        /// Same synchronized add and remove pattern; ChannelStatCallback reads the field directly
        /// when it raises this event.
        /// </summary>
        public event ChannelStatisticsEventDelegate ChannelStatisticsEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
	        add
	        {
		        m_ChannelStatisticsEvent = (ChannelStatisticsEventDelegate)System.Delegate.Combine(m_ChannelStatisticsEvent, value);
	        }

            [MethodImpl(MethodImplOptions.Synchronized)]
	        remove
	        {
		        m_ChannelStatisticsEvent = (ChannelStatisticsEventDelegate)System.Delegate.Remove(m_ChannelStatisticsEvent, value);
	        }
        }
        protected void raise_ChannelStatisticsEvent(DALLEVIKChannel channel, DALLEVIKChannelStatData statData)
        {
            var localChannelStatisticsEvent = m_ChannelStatisticsEvent;
		    if (localChannelStatisticsEvent != null)
		    {
			    localChannelStatisticsEvent(channel, statData);
		    }
        }
        /// <summary>
        /// Handlers for the unknown-session event; ChannelStatCallback and
        /// fireUnknownSessionCallbackEvent both invoke the field.
        /// </summary>
        public event UnknownSessionCallbackEventDelegate unknownSessionCallbackEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
	        add
	        {
		        m_UnknownSessionCallbackEvent = (UnknownSessionCallbackEventDelegate)System.Delegate.Combine(m_UnknownSessionCallbackEvent, value);
	        }

            [MethodImpl(MethodImplOptions.Synchronized)]
	        remove
	        {
		        m_UnknownSessionCallbackEvent = (UnknownSessionCallbackEventDelegate)System.Delegate.Remove(m_UnknownSessionCallbackEvent, value);
	        }
        }
        /// <summary>
        /// Same local-copy pattern as the other raise methods.
        /// </summary>
        protected void raise_unknownSessionCallbackEvent(DALLEVIKChannel channel, byte sessionType, ushort linkAddress, ushort destAddress)
        {
            var localUnknownSessionCallbackEvent = m_UnknownSessionCallbackEvent;
		    if (localUnknownSessionCallbackEvent != null)
		    {
			    localUnknownSessionCallbackEvent(channel, sessionType, linkAddress, destAddress);
		    }
        }
        /// <summary>
        /// Clears the eight counters and nothing else. ConnectState keeps its current value.
        /// </summary>
        public void resetStats()
        {
            m_errors = 0;
            m_bytesSent = 0;
            m_bytesReceived = 0;
            m_framesSent = 0;
            m_framesReceived = 0;
            m_fragmentsSent = 0;
            m_fragmentsReceived = 0;
            m_connectStateChanges = 0;
        }
        
        /// <summary>
        /// When false, the physical configuration's active byte is 0.
        /// </summary>
        [Description("Specify if channel should be active. If not active then this channel will not try to connect. ")]
        [Category("Configuration Settings")]
        [ReadOnly(false)]
        public virtual unsafe bool Active
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                // Any nonzero byte reads as true.
                return m_pPhysConfig->active != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                // Stores 1 or 0, and m_physConfigChanged is left as it is.
                m_pPhysConfig->active = (byte)(value ? 1 : 0);
            }
        }

        /// <summary>
        /// The enum is stored as its integer value in the I/O configuration.
        /// </summary>
        [ReadOnly(false)]
        [Category("Configuration Settings")]
        [Description("Channel Type. Used to specify the type of target channel to create. Normally UDP_TCP, TCP or RS232")]
        public unsafe WINIO_TYPE Type
        {
            get {
                return (WINIO_TYPE)m_pIoConfig->type;
            }
            set {
                m_pIoConfig->type = (int)value;
                // Marks the configuration as changed; FireOpenChannel clears the mark.
                m_physConfigChanged = true;
            }
        }

        /// <summary>
        /// Stored as an integer in the TCP configuration.
        /// </summary>
        [Description("The TCP/IP mode of the channel.\r\n Indicate CLIENT, SERVER, DUAL END POINT(for DNP), or UDP only(for DNP)\r\n (DUAL END POINT provides both CLIENT and SERVER functionality but \r\n  with only one connection at a time)\r\n")]
        [ReadOnly(false)]
        [Category("TCP/IP Communications Configuration Settings")]
        public unsafe TCP_MODE WinTCPmode
        {
            get {
                return (TCP_MODE) m_pIoConfig->tcpConfig.tcpMode;
            }
            set {
                m_pIoConfig->tcpConfig.tcpMode = (int)value;
                m_physConfigChanged = true;
            }
        }
        [ReadOnly(false)]
        [Description("The TCP/IP port of the channel.\r\n On client - \r\n      this is the port to connect to \r\n On server and Dual End Point Device - \r\n      this is the port to listen on \r\n")]
        [Category("TCP/IP Communications Configuration Settings")]
        public unsafe ushort WinTCPipPort
        {
            get {
                return m_pIoConfig->tcpConfig.ipPort;
            }
            // One value feeds two fields. The getter reads only ipPort, so a value written
            // straight into dualEndPointIPPort elsewhere would not show here.
            set {
                m_pIoConfig->tcpConfig.ipPort = value;
                // Keeps the dual end point port equal to the main port.
                m_pIoConfig->dualEndPointIPPort = value;
                m_physConfigChanged = true;
            }
        }
        /// <summary>
        /// One address string is copied into both the remote address and the dual end point
        /// address.
        /// </summary>
        [Category("TCP/IP Communications Configuration Settings")]
        [ReadOnly(false)]
        [Description("The host name or IP Address for the TCP/IP remote device. On client - \r\n      this is the IP address to set up TCP connection to \r\n      Use the loopback IP address 127.0.0.1 to connect to an application running on the same computer. On server and Dual End Point Device - \r\n      this is the IP address to accept TCP connection from \r\n      May be *.*.*.* indicating accept connection from any client\r\n      May be a comma or semicolon separated list of names or addresses")]
        public unsafe string WinTCPipAddress
        {
            get {
                return Marshal.PtrToStringAnsi((IntPtr)m_pIoConfig->tcpConfig.remoteIPAddress);
            }
            set {
                // Marshal.StringToHGlobalAnsi makes an unmanaged ANSI copy of the text;
                // FreeHGlobal below releases it once both fields are written.
                sbyte* pNewVal = (sbyte*)Marshal.StringToHGlobalAnsi(value);
                // 256 is passed as the copy limit for each fixed-size field.
                Module1.strncpy(m_pIoConfig->tcpConfig.remoteIPAddress, pNewVal, 256u);
                Module1.strncpy(m_pIoConfig->dualEndPointIPAddress, pNewVal, 256u);
                Marshal.FreeHGlobal((IntPtr)pNewVal);
                // The temporary ANSI buffer is already freed at this point; only the copies in the
                // configuration remain.
                m_physConfigChanged = true;
            }
        }
        [Description("On client (master) the local IP Address to use as source address if multiple IP Addresses or Network Interfaces are supported,0.0.0.0 allows TCP/IP stack to choose the IP Address. On server (slave) this is not used. This is also used for a DNP3 Outstation if UDP ONLY is configured.")]
        [Category("TCP/IP Communications Configuration Settings")]
        [ReadOnly(false)]
        public unsafe string WinTCPlocalIpAddress
        {
            get {
                return Marshal.PtrToStringAnsi((IntPtr) m_pIoConfig->tcpConfig.localIPAddress);
            }
            set {
                // Same temporary ANSI copy and release as WinTCPipAddress, but only the local
                // address field is written.
                sbyte* pNewVal = ((sbyte*)Marshal.StringToHGlobalAnsi(value));

                Module1.strncpy(m_pIoConfig->tcpConfig.localIPAddress, pNewVal, (int) 256);

                Marshal.FreeHGlobal((IntPtr) pNewVal);
                m_physConfigChanged = true;
            }
        }
        [Category("TCP/IP Communications Configuration Settings")]
        [ReadOnly(false)]
        [Description("Amount of time, in milliseconds, to wait for TCP connect to succeed or fail. This may need to be increased if there is significant delay in the network.\r\n")]
        public unsafe uint TCPConnectTimeout
        {
            get {
                // Stored as a signed int and cast back to uint, so values round-trip unchanged.
                // For example, 3000000000 is kept as a negative int and read back as 3000000000.
                return (uint)m_pIoConfig->tcpConfig.tcpConnectTimeout;
            }
            set {
                // Unlike most TCP setters, this one does not set m_physConfigChanged.
                m_pIoConfig->tcpConfig.tcpConnectTimeout = (int)value;
            }
        }
        [Description("Whether or not to use SSL/TLS for security.")]
        [ReadOnly(false)]
        [Category("TCP/IP Communications Configuration Settings")]
        public unsafe bool SslTlsEnabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                // The byte in the SSL/TLS configuration is treated as a flag; any nonzero value
                // reads as true.
                return m_pIoConfig->sslTlsConfig.enabled != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                m_pIoConfig->sslTlsConfig.enabled = (byte)(value ? 1 : 0);
                m_physConfigChanged = true;
            }
        }
        [Description("Whether or not to disconnect if SSL/TLS certificate fails to verify.")]
        [ReadOnly(false)]
        [Category("TCP/IP Communications Configuration Settings")]
        public bool SslTlsVerifyCert
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                // The value lives only in this object.
                return m_sslTlsVerifyCert;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                //Note: managed-only
                m_sslTlsVerifyCert = value;
            }
        }
        [ReadOnly(false)]
        [Category("TCP/IP Communications Configuration Settings")]
        [Description("Whether SSL/TLS server should require client credentials.")]
        public unsafe bool SslTlsVerifyClient
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                // Another byte flag in the SSL/TLS configuration, written as 1 or 0.
                return m_pIoConfig->sslTlsConfig.verifyClient != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                m_pIoConfig->sslTlsConfig.verifyClient = (byte)(value ? 1 : 0);
                m_physConfigChanged = true;
            }
        }
        [ReadOnly(false)]
        [Description("SSL/TLS Credentials file.")]
        [Category("TCP/IP Communications Configuration Settings")]
        public unsafe string SslTlsCredentialsFile
        {
            get {
                // Read back as an ANSI string from the fixed field.
                return Marshal.PtrToStringAnsi((IntPtr)m_pIoConfig->sslTlsConfig.credentialsFile);
            }
            set {
                sbyte* pNewVal = ((sbyte*)Marshal.StringToHGlobalAnsi(value));

                Module1.strncpy(m_pIoConfig->sslTlsConfig.credentialsFile, pNewVal, (int) 256);

                Marshal.FreeHGlobal((IntPtr) pNewVal);
                m_physConfigChanged = true;
            }
        }
        [Description("SSL/TLS Password for encrypted key in credentials file, SslTlsCredentialsFile.")]
        [Category("TCP/IP Communications Configuration Settings")]
        [ReadOnly(false)]
        public unsafe string SslTlsPassword
        {
            get {
                // The password is stored as ANSI text in the configuration and returned the same
                // way.
                return Marshal.PtrToStringAnsi((IntPtr)m_pIoConfig->sslTlsConfig.privateKeyPassword);
            }
            set {
                sbyte* pNewVal = (sbyte*)Marshal.StringToHGlobalAnsi(value);
                Module1.strncpy(m_pIoConfig->sslTlsConfig.privateKeyPassword, pNewVal, 256u);
                Marshal.FreeHGlobal((IntPtr)pNewVal);
                m_physConfigChanged = true;
            }
        }
        [Description("SSL/TLS Certificate Authority List File.")]
        [Category("TCP/IP Communications Configuration Settings")]
        [ReadOnly(false)]
        public unsafe string SslTlsCertAuthFile
        {
            get {
                return Marshal.PtrToStringAnsi((IntPtr)m_pIoConfig->sslTlsConfig.certAuthFile);
            }
            set {
                sbyte* pNewVal = (sbyte*)Marshal.StringToHGlobalAnsi(value);
                Module1.strncpy(m_pIoConfig->sslTlsConfig.certAuthFile, pNewVal, 256u);
                Marshal.FreeHGlobal((IntPtr)pNewVal);
                m_physConfigChanged = true;
            }
        }
        /// <summary>
        /// Stored as a byte flag in the TCP configuration.
        /// </summary>
        [Category("TCP/IP Communications Configuration Settings")]
        [ReadOnly(false)]
        [Description("Whether or not disconnect an existing connection when a new TCP connection request arrives. This is useful when a connection has failed, but the server is not yet aware of it. The master can reconnect and continue communicating. For IEC and Modbus, this defaults to true. For DNP3 this defaults to false. The DNP Spec IP Networking says to reject new connections except if configured as a dual end point outstation and the original connection was originated by outstation, but a new connection request is from master. If multiple IEC Channels are configured to listen on the same port, this should be set to false to prevent new connections from disconnecting existing connections.")]
        public unsafe bool DisconnectOnNewSyn
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return m_pIoConfig->tcpConfig.disconnectOnNewSyn != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                m_pIoConfig->tcpConfig.disconnectOnNewSyn = (byte)(value ? 1 : 0);
                m_physConfigChanged = true;
            }
        }
        /// <summary>
        /// Stored in the physical configuration.
        /// </summary>
        [Category("Configuration Settings")]
        [Description(" Receive buffer size. A single buffer of this size is allocated per channel  at startup and reused as long as this channel is active. The physical layer transmits directly from the buffer passed down from the linklayer so no transmit buffer size is required.")]
        [ReadOnly(false)]
        public unsafe ushort RxBufferSize
        {
            // This setter does not set m_physConfigChanged.
            get {
                return m_pPhysConfig->rxBufSize;
            }
            set {
                m_pPhysConfig->rxBufSize = value;
            }
        }
        [Description("Amount of time, in milliseconds, to delay before attempting to make a connection.\r\n")]
        [ReadOnly(false)]
        [Category("Configuration Settings")]
        public unsafe uint ConnectDelay
        {
            get {
                // Held as a signed int and exposed as uint, with the same round trip as
                // TCPConnectTimeout.
                return (uint)m_pIoConfig->connectDelay;
            }
            set {
                m_pIoConfig->connectDelay = (int)value;
            }
        }
        [Category("Serial Communications Configuration Settings")]
        [Description("Minimum time, in milliseconds, after receiving a character before we will attempt to transmit a character on this channel. This is generally useful when using a modem or some other communication device that requires a minimum time between receive and transmit.\r\n")]
        [ReadOnly(false)]
        public unsafe ushort FirstCharWait
        {
            get {
                // Stored in the physical configuration, not the I/O configuration.
                return m_pPhysConfig->firstCharWait;
            }
            set {
                m_pPhysConfig->firstCharWait = value;
            }
        }
        /// <summary>
        /// ReadOnly(true) affects only property editors built on System.ComponentModel; code can
        /// still set the value.
        /// </summary>
        [Category("Monitor Mode Configuration Settings")]
        [ReadOnly(true)]
        [Description("Add support for sniffer or protocol analyzer")]
        public unsafe bool MonitorMode
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return m_pPhysConfig->monitorMode != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                // The same flag is written into both the physical and the I/O configuration, and
                // the getter reads only the physical copy.
                m_pPhysConfig->monitorMode = (byte)(value ? 1 : 0);
                m_pIoConfig->winMONMode = (byte)(value ? 1 : 0);
            }
        }
        /// <summary>
        /// Stored as a byte flag in the I/O configuration.
        /// </summary>
        [Category("Monitor Mode Configuration Settings")]
        [ReadOnly(false)]
        [Description("Set channel up in monitor or listen only mode")]
        public unsafe bool WinMONcommandInput
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return m_pIoConfig->winMONCommandInput != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                m_pIoConfig->winMONCommandInput = (byte)(value ? 1 : 0);
                m_physConfigChanged = true;
            }
        }
        /// <summary>
        /// The unsigned byte is stored in a signed field. Values above 127 round-trip through the
        /// casts; for example, 200 is stored as -56 and read back as 200.
        /// </summary>
        [Description("TCP interface to monitor on, DEPRECATED")]
        [Category("Monitor Mode Configuration Settings")]
        [ReadOnly(false)]
        public unsafe byte WinMONInterface
        {
            get {
                return (byte) m_pIoConfig->winMONInterface;
            }
            set {
                m_pIoConfig->winMONInterface = (sbyte) value;
                m_physConfigChanged = true;
            }
        }
        /// <summary>
        /// Same temporary ANSI copy pattern as the other string settings.
        /// </summary>
        [Category("Monitor Mode Configuration Settings")]
        [ReadOnly(false)]
        [Description("Descriptive name of TCP interface to monitor on")]
        public unsafe string WinMONInterfaceDescr
        {
            get {
                return Marshal.PtrToStringAnsi((IntPtr)m_pIoConfig->winMONInterfaceDescr);
            }
            set {
                sbyte* pNewVal = ((sbyte*)Marshal.StringToHGlobalAnsi(value));

                Module1.strncpy(m_pIoConfig->winMONInterfaceDescr, pNewVal, (int) 256);

                Marshal.FreeHGlobal((IntPtr) pNewVal);
                m_physConfigChanged = true;
            }
        }
        /// <summary>
        /// The name is written into three places: the TCP, monitor and serial configurations. The
        /// getter reads only the TCP copy.
        /// </summary>
        [Category("Configuration Settings")]
        [Description("The name of this channel.")]
        public unsafe string Name
        {
            get {
                // Reads the TCP copy, which this setter keeps equal to the other two.
                return Marshal.PtrToStringAnsi((IntPtr)m_pIoConfig->tcpConfig.channelName);
            }
            set {
                sbyte* pNewVal = ((sbyte*)Marshal.StringToHGlobalAnsi(value));
                // Same text, same 256 limit, for each of the three fields.
                Module1.strncpy(m_pIoConfig->tcpConfig.channelName, pNewVal, 256u);
                Module1.strncpy(m_pIoConfig->winMONChannelName, pNewVal, 256u);
                Module1.strncpy(m_pIoConfig->serialIoConfig.channelName, pNewVal, 256u);
                Marshal.FreeHGlobal((IntPtr) pNewVal);
                m_physConfigChanged = true;
            }
        }
        [Category("Serial Communications Configuration Settings")]
        [Description("Physical port name of COM port (i.e. COM1, COM2, ...)\r\n")]
        [ReadOnly(false)]
        public unsafe string Win232comPortName
        {
            get {
                // A zero first byte means the field holds an empty string.
                sbyte* pPortName = m_pIoConfig->serialIoConfig.portName;
                // An empty port name is shown as "none" instead of an empty string.
                if(*pPortName == 0)
                    return "none";
                return Marshal.PtrToStringAnsi((IntPtr)pPortName);
            }
            set {
                sbyte* pNewVal = ((sbyte*)Marshal.StringToHGlobalAnsi(value));
                Module1.strncpy(m_pIoConfig->serialIoConfig.portName, pNewVal, 256u);
                Marshal.FreeHGlobal((IntPtr) pNewVal);
                m_physConfigChanged = true;
            }
        }
        [Category("Serial Communications Configuration Settings")]
        [ReadOnly(false)]
        [Description("Specify the baud rate for the serial channel\r\n")]
        public unsafe string Win232baudRate
        {
            get {
                // The baud rate is kept as text, not as a number.
                return Marshal.PtrToStringAnsi((IntPtr)(&m_pIoConfig->serialIoConfig)->baudRate);
            }
            set {
                sbyte* pNewVal = ((sbyte*)Marshal.StringToHGlobalAnsi(value));

                Module1.strncpy((sbyte*)(&m_pIoConfig->serialIoConfig)->baudRate, pNewVal, (int) 256);

                Marshal.FreeHGlobal((IntPtr) pNewVal);
                m_physConfigChanged = true;
            }
        }
        [ReadOnly(false)]
        [Category("Serial Communications Configuration Settings")]
        [Description("Specify the number of data bits for the channel.\r\n  For MODBUS ASCII this would normally be 7.\r\n  For MODBUS RTU   this would normally be 8.\r\n")]
        public unsafe RS232_DATA_BITS Win232numDataBits
        {
            get {
                // The data bit count is stored as an int and cast to the enum.
                return (RS232_DATA_BITS)(&m_pIoConfig->serialIoConfig)->bits;
            }
            set {
                (&m_pIoConfig->serialIoConfig)->bits = (int)value;
                m_physConfigChanged = true;
            }
        }
        [ReadOnly(false)]
        [Category("Serial Communications Configuration Settings")]
        [Description("Specify the number of stop bits for the channel.\r\nIf Parity is set to none this should be 2.\r\n")]
        public unsafe RS232_STOP_BITS Win232numStopBits
        {
            // Stop bits are stored as an int, like data bits and parity.
            get {
                return (RS232_STOP_BITS)(&m_pIoConfig->serialIoConfig)->stopBits;
            }
            set {
                (&m_pIoConfig->serialIoConfig)->stopBits = (int)value;
                m_physConfigChanged = true;
            }
        }
        [Description("Specify the parity for the channel, must be even, odd, or none.\r\n")]
        [Category("Serial Communications Configuration Settings")]
        [ReadOnly(false)]
        public unsafe RS232_PARITY Win232parity
        {
            // The enum is stored by numeric value.
            get {
                return (RS232_PARITY)(&m_pIoConfig->serialIoConfig)->parity;
            }
            set {
                (&m_pIoConfig->serialIoConfig)->parity = (int)value;
                m_physConfigChanged = true;
            }
        }
        [Category("Serial Communications Configuration Settings")]
        [ReadOnly(false)]
        [Description("Handshaking: hardware, software, windows\r\n")]
        public unsafe RS232_PORT_MODE Win232portMode
        {
            // Handshaking mode, stored as an int in the serial configuration.
            get {
                return (RS232_PORT_MODE)(&m_pIoConfig->serialIoConfig)->portMode;
            }
            set {
                (&m_pIoConfig->serialIoConfig)->portMode = (int)value;
                m_physConfigChanged = true;
            }
        }
        [ReadOnly(false)]
        [Description("If PortMode is HARDWARE, allows DTR to be enabled or disabled\r\n")]
        [Category("Serial Communications Configuration Settings")]
        public unsafe RS232_DTR_MODE Win232portDtrMode
        {
            // Read and written by numeric value only; nothing here checks it against the port
            // mode.
            get {
                return (RS232_DTR_MODE)m_pIoConfig->serialIoConfig.dtrMode;
            }
            set {
                m_pIoConfig->serialIoConfig.dtrMode = (int)value;
                m_physConfigChanged = true;
            }
        }
        [ReadOnly(false)]
        [Description("If PortMode is HARDWARE, allows RTS to be enabled or disabled\r\n")]
        [Category("Serial Communications Configuration Settings")]
        public unsafe RS232_RTS_MODE Win232portRtsMode
        {
            // Same numeric storage as the DTR mode.
            get {
                return (RS232_RTS_MODE)m_pIoConfig->serialIoConfig.rtsMode;
            }
            set {
                m_pIoConfig->serialIoConfig.rtsMode = (int)value;
                m_physConfigChanged = true;
            }
        }
        [ReadOnly(false)]
        [Category("Serial Communications Configuration Settings")]
        [Description("Specifies the amount of time (in character times) to use to determine that a frame has been completed.  For modbus RTU this value is 3.5 (i.e. 4 will be used)")]
        public unsafe ushort NumCharTimesBetweenFrames
        {
            // The only property backed by the target configuration.
            get {
                return m_pTargConfig->mbNumCharTimesBtwnFramesSerRTU;
            }
            set {
                m_pTargConfig->mbNumCharTimesBtwnFramesSerRTU = value;
            }
        }
        /// <summary>
        /// Read-only here: no setter is shown, so the flag changes only through code outside this
        /// class.
        /// </summary>
        [ReadOnly(false)]
        [Category("Configuration Settings")]
        [Description("Enable/Disable protocol library from sending data over COM port. Data can still be sent (for example to a modem) using SendDataBytes()")]
        public unsafe bool Win232Disabled
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                // Any nonzero byte reads as disabled.
                return (&m_pIoConfig->serialIoConfig)->disabled != 0;
            }
        }
        /// <summary>
        /// Stored as a byte flag in the I/O configuration and marks the configuration as changed.
        /// </summary>
        [Description("force this channel to be disconnected, for test purposes")]
        [Category("Configuration Settings")]
        [ReadOnly(false)]
        public unsafe bool ForceDisconnected
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return m_pIoConfig->forceDisconnected != 0;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                m_pIoConfig->forceDisconnected = (byte)(value ? 1 : 0);
                m_physConfigChanged = true;
            }
        }
        /// <summary>
        /// Hidden from property editors and from XML output; held only in managed memory.
        /// </summary>
        [Browsable(false)]
        [Description("include this channel in workspace")]
        [XmlIgnore]
        [Category("Configuration Settings")]
        [ReadOnly(false)]
        public bool InWorkSpace
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get {
                return m_inWorkSpace;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set {
                m_inWorkSpace = value;
            }
        }
        /// <summary>
        /// Incremented once for each connect event and once for each disconnect event.
        /// </summary>
        [XmlIgnore]
        [Category("Status Values")]
        [Description("Count of number of times channel has connected and disconnected\r\n")]
        public uint ConnectStateChanges
        {
            get {
                return m_connectStateChanges;
            }
        }
        /// <summary>
        /// Exposed as 1 or 0 rather than bool.
        /// </summary>
        [Description("Indicates if connection is established or not\r\n")]
        [XmlIgnore]
        [Category("Status Values")]
        public uint ConnectState
        {
            get {
                // Reflects the last connect or disconnect event received, not a fresh check of the
                // link.
                return m_connectState ? (uint)1 : (uint)0;
            }
        }
        [XmlIgnore]
        [Description("Count of errors such as invalid CRC or checksum, invalid FCB or other link layer errors\r\n")]
        [Category("Status Values")]
        public uint Errors
        {
            get {
                return m_errors;
            }
        }
        [Category("Status Values")]
        [Description("Number of Bytes sent by this channel\r\n")]
        [XmlIgnore]
        public uint BytesSent
        {
            // Sum of the 16-bit byte counts from transmit-byte events since the last reset.
            get {
                return m_bytesSent;
            }
        }
        [Category("Status Values")]
        [Description("Number of bytes received by this channel\r\n")]
        [XmlIgnore]
        public uint BytesReceived
        {
            get {
                return m_bytesReceived;
            }
        }
        [XmlIgnore]
        [Category("Status Values")]
        [Description("Number of frames sent by this channel\r\n")]
        public uint FramesSent
        {
            get {
                return m_framesSent;
            }
        }
        [Description("Number of frames received by this channel\r\n")]
        [Category("Status Values")]
        [XmlIgnore]
        public uint FramesReceived
        {
            get {
                return m_framesReceived;
            }
        }
        [Category("Status Values")]
        [XmlIgnore]
        [Description("Number of fragments sent by this channel\r\n")]
        public uint FragmentsSent
        {
            get {
                return m_fragmentsSent;
            }
        }
        [XmlIgnore]
        [Description("Number of fragments received by this channel\r\n")]
        [Category("Status Values")]
        public uint FragmentsReceived
        {
            get {
                return m_fragmentsReceived;
            }
        }
        /// <summary>
        /// Returns the same list that the find methods lock, not a copy, so code that walks it must
        /// take the same lock to avoid racing with session open and close.
        /// </summary>
        [Browsable(false)]
        [XmlIgnore]
        public List<DALLEVIKSession> Sessions
        {
            get {
                return m_SessionList;
            }
        }
        /// <summary>
        /// Only the counter changes; ids already assigned stay as they are.
        /// </summary>
        static internal void ResetNextID()
        {
            nextId = 1;
        }
        
        /// <summary>
        /// Marks the configuration as unchanged, makes sure the channel has an id, then reports the
        /// open to the application. It always returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool FireOpenChannel()
        {
            // Cleared first, so setter calls made after the open mark new changes.
            m_physConfigChanged = false;
            // The id is settled before fireChannelOpenEvent, so handlers see the final Id.
            SetID();
            m_application.fireChannelOpenEvent(this);
            return true;
        }
        /// <summary>
        /// The path the channel itself uses to ask whether a certificate is acceptable, giving the
        /// handlers the unmanaged TLS object as an IntPtr.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal unsafe bool FireSslTlsCheckCertificate(void* ssl, int error)
        {
            bool acceptable;
            IntPtr sslHandle = (IntPtr)ssl;
            // Local copy, so the check and the call use the same handler list.
            SslTlsCheckCertificateEventDelegate localSslTlsCheckCertificateEvent = m_SslTlsCheckCertificateEvent;
		    if (localSslTlsCheckCertificateEvent != null)
		    {
                acceptable = localSslTlsCheckCertificateEvent(this, sslHandle, error);
		    }
            else
            {
                // With no handler, the certificate is reported as not acceptable.
                acceptable = false;
            }
            return acceptable;
        }

        /// <summary>
        /// The bool results of these delegates are marshalled as single bytes, so managed and
        /// unmanaged callers agree on their width.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool TxPhysCallbackEventDelegate(DALLEVIKChannel channel, TxCallbackData callbackData);

        [return: MarshalAs(UnmanagedType.U1)]
        public delegate bool TxApplCallbackEventDelegate(DALLEVIKChannel channel, TxCallbackData callbackData);

        /// <summary>
        /// Receive handlers return nothing; they change data only through callbackData.
        /// </summary>
        public delegate void RxPhysCallbackEventDelegate(DALLEVIKChannel channel, RxCallbackData callbackData);

        public delegate void RxLinkHdrCallbackEventDelegate(DALLEVIKChannel channel, RxCallbackData callbackData);

        public delegate void RxLinkCallbackEventDelegate(DALLEVIKChannel channel, RxCallbackData callbackData);

        public delegate void RxTransportCallbackEventDelegate(DALLEVIKChannel channel, RxCallbackData callbackData);

        /// <summary>
        /// state is true after a connect event and false after a disconnect event.
        /// </summary>
        public delegate void ChannelConnectStateEventDelegate(DALLEVIKChannel channel, [MarshalAs(UnmanagedType.U1)] bool state);

        public delegate void ChannelStatisticsEventDelegate(DALLEVIKChannel channel, DALLEVIKChannelStatData statData);

        /// <summary>
        /// The int from these session handlers comes back from the raise_ methods; the fire methods
        /// ignore it.
        /// </summary>
        public delegate int SessionOpenEventDelegate(DALLEVIKSession session);

        public delegate int SessionModifyEventDelegate(DALLEVIKSession session);

        public delegate int SessionCloseEventDelegate(DALLEVIKSession session);

        /// <summary>
        /// The arguments are the three values decoded from an unknown-session statistics event.
        /// </summary>
        public delegate void UnknownSessionCallbackEventDelegate(DALLEVIKChannel channel, byte sessionType, ushort linkAddress, ushort destAddress);
        
		// An application implements this callback to verify the server name and/or certificate
		//	when handling an SSL/TLS connection from a Client
		[return: MarshalAs(UnmanagedType.U1)]
        public delegate bool SslTlsCheckCertificateEventDelegate(DALLEVIKChannel channel, IntPtr ssl, int error);

        /// <summary>
        /// Default numbering gives NEVER 0, SOMETIMES 1 and ALWAYS 2.
        /// </summary>
        public enum LINKCNFM_MODE : int
        {
            NEVER,
            SOMETIMES,
            ALWAYS
        }
    }
}
