using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Xml.Serialization;

namespace DALLEVIK.SCL
{
    /// <summary>
    /// Summary description for DALLEVIKSession.
    /// </summary>
    public abstract partial class DALLEVIKSession : DALLEVIKApplChanSesnSctrBase
    {
        /// <summary>
        /// The next available session id
        /// </summary>
        private static uint nextId = 1;

        public delegate void SessionStatisticsEventDelegate(DALLEVIKSession session, DALLEVIKSessionStatData statData);

        public delegate void SessionOnlineStateEventDelegate(DALLEVIKSession session, [MarshalAs(UnmanagedType.U1)] bool state);

        public delegate void DataBaseOpenEventDelegate(DALLEVIKBaseObject dbObject);

        public delegate void SectorOpenEventDelegate(DALLEVIKSector sector);

        public delegate void SectorModifyEventDelegate(DALLEVIKSector sector);

        public delegate void SectorCloseEventDelegate(DALLEVIKSector sector);

        public delegate void UnknownSectorCallbackEventDelegate(DALLEVIKSession sesn, UInt16 address);

        public event SessionStatisticsEventDelegate SessionStatisticsEvent;
        protected void raise_SessionStatisticsEvent(DALLEVIKSession session, DALLEVIKSessionStatData statData)
        {
            if (SessionStatisticsEvent != null)
                SessionStatisticsEvent(session, statData);
        }

        public event SessionOnlineStateEventDelegate SessionOnlineStateEvent;
        protected void raise_SessionOnlineStateEvent(DALLEVIKSession session, [MarshalAs(UnmanagedType.U1)] bool state)
        {
            if (SessionOnlineStateEvent != null)
                SessionOnlineStateEvent(session, state);
        }

        public event DataBaseOpenEventDelegate DataBaseOpenEvent;
        protected void raise_DataBaseOpenEvent(DALLEVIKBaseObject dbObject)
        {
            if (DataBaseOpenEvent != null)
                DataBaseOpenEvent(dbObject);
        }

        public event SectorOpenEventDelegate SectorOpenEvent;
        protected void raise_SectorOpenEvent(DALLEVIKSector sector)
        {
            if (SectorOpenEvent != null)
                SectorOpenEvent(sector);
        }

        public event SectorModifyEventDelegate SectorModifyEvent;
        protected void raise_SectorModifyEvent(DALLEVIKSector sector)
        {
            if (SectorModifyEvent != null)
                SectorModifyEvent(sector);
        }

        public event SectorCloseEventDelegate SectorCloseEvent;
        protected void raise_SectorCloseEvent(DALLEVIKSector sector)
        {
            if (SectorCloseEvent != null)
                SectorCloseEvent(sector);
        }

        public event UnknownSectorCallbackEventDelegate unknownSectorCallbackEvent;
        protected void raise_unknownSectorCallbackEvent(DALLEVIKSession sesn, UInt16 address)
        {
            if (unknownSectorCallbackEvent != null)
                unknownSectorCallbackEvent(sesn, address);
        }

        public abstract String GetDefaultName();

        unsafe public DALLEVIKSession(DALLEVIKChannel pChannel)
        {
            try
            {
                m_appl = DALLEVIKApplicationBuilder.getAppl();
                m_simulatorKind = DALLEVIK_SIMULATOR.UNKNOWN;
                m_simulator = "";
                _tag = null;

                m_SectorList = new List<DALLEVIKSector>();
                m_dallevikChannel = pChannel;
                m_onlineState = false;
                // Stats are reset here only when a channel is given; the parameterless constructor
                // leaves them at their default values.
                ResetStats();
                m_name = null;
                pName = null;
                m_dateTimeObject = null;
                m_pSession = null;

                m_useDayOfWeek = true;

                DALLEVIKSessionHelper.SetType(this);
            }
            catch
            {
                // If construction fails, the base is disposed before the exception is passed on,
                // so a partly built session does not keep resources.
                base.Dispose(true);
                throw;
            }
        }

        unsafe public DALLEVIKSession()
        {
            try
            {
                m_appl = DALLEVIKApplicationBuilder.getAppl();
                m_simulatorKind = DALLEVIK_SIMULATOR.UNKNOWN;
                m_simulator = "";
                _tag = null;

                m_SectorList = new List<DALLEVIKSector>();
                m_name = null;
                pName = null;
                m_dateTimeObject = null;
                m_pSession = null;

                m_useDayOfWeek = true;

                DALLEVIKSessionHelper.SetType(this);
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Both dispose paths free the native name buffer through DisposeUnmanagedResources, and
        /// the finally block makes sure the base is always disposed.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        unsafe protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeManagedResources();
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
                    DisposeUnmanagedResources();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
        /// <summary>
        /// Managed disposal currently only frees the unmanaged name.
        /// </summary>
        private void DisposeManagedResources()
        {
            DisposeUnmanagedResources();
        }
        unsafe private void DisposeUnmanagedResources()
        {
            // Free the session name
            if (pName != null)
            {
                Marshal.FreeHGlobal((IntPtr)pName);
                pName = null;
            }
        }
        /// <summary>
        /// Set the session name
        /// </summary>
        /// <param name="name">The new name</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetName(String name)
        {
            // The literal "Unset" restores the default name instead of being stored.
            if (name == "Unset")
            {
                DALLEVIKSessionHelper.SetDefaultName(this);
            }
            else
            {
                // The name is rejected if any session already matches it. Because lookup also
                // tries the string as an id, a numeric name that equals an existing session id is
                // refused as well.
                if (DALLEVIKSession.LookupSession(name) == null)
                    this.Name = name;
                else
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the session to its default name
        /// </summary>
        public void SetDefaultName()
        {
            DALLEVIKSessionHelper.SetDefaultName(this);
        }

        /// <summary>
        /// Given a session id, return the corresponding session.
        /// </summary>
        /// <param name="id">Session id</param>
        /// <returns>Session corresponding to id</returns>
        public static DALLEVIKSession LookupSession(UInt32 id)
        {
            // Find the session
            return DALLEVIKApplicationBuilder.getAppl().FindSession(id);
        }

        /// <summary>
        /// Given a session name, return the corresponding session.
        /// </summary>
        /// <param name="str">Session id</param>
        /// <returns>Session corresponding to id</returns>
        public static DALLEVIKSession LookupSession(String str)
        {
            // Try to find the session with an integer ID
            try
            {
                // A non-numeric string makes ToUInt32 throw, which is swallowed so the name lookup
                // runs instead. A numeric string that matches no id is then tried as a name too.
                DALLEVIKSession byId = DALLEVIKSession.LookupSession(System.Convert.ToUInt32(str));
                if (byId != null)
                    return byId;
            }
            catch (Exception)
            {
            }
            // Find the session with its name
            return DALLEVIKApplicationBuilder.getAppl().FindSession(str);
        }

        unsafe public static DALLEVIKSession LookupChannel(DALLEVIKChannel chnl)
        {
            // Channels are matched by their native pointer; the first session of the matching
            // channel is returned, so that channel must have at least one session.
            IntPtr pChannel = (IntPtr)(void*)(chnl.getSclChannel());
            DALLEVIKChannel channel = DALLEVIKApplicationBuilder.getAppl().FindChannel(pChannel);
            if (channel != null)
                return channel.Sessions[0];
            else
                return null;
        }

        unsafe public DALLEVIKSector FindSector(IntPtr pSector)
        {
            lock (m_SectorList)
            {
                // Sectors are matched by comparing native sector pointers.
                foreach (DALLEVIKSector sector in m_SectorList)
                {
                    IntPtr tmp_pSector = (IntPtr)(void*)sector.getSclSector();
                    if (pSector == tmp_pSector)
                        return sector;
                }
            }
            return null;
        }

        /// <summary>
        /// Given a sector id, find the sector
        /// </summary>
        /// <param name="id">Sector id</param>
        /// <returns>The sector corresponding to the given id</returns>
        public DALLEVIKSector FindSector(UInt32 id)
        {
            lock (m_SectorList)
            {
                foreach (DALLEVIKSector sector in m_SectorList)
                {
                    if (id == sector.Id)
                        return sector;
                }
            }
            return null;
        }

        /// <summary>
        /// Given a sector name, find the sector
        /// </summary>
        /// <param name="name">Sector name</param>
        /// <returns>The sector corresponding to the given id</returns>
        public DALLEVIKSector FindSector(String name)
        {
            lock (m_SectorList)
            {
                foreach (DALLEVIKSector sector in m_SectorList)
                {
                    if (name == sector.Name)
                        return sector;
                }
            }
            return null;
        }

        /// <summary>
        /// Validate a session protocol and gender.  This will throw
        /// a DALLEVIKException if there is a mismatch.
        /// </summary>
        /// <param name="protocol">The protocol to check</param>
        /// <param name="type">The kind of session to check</param>
        /// <returns>True</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ValidateProtocol(DALLEVIK_PROTOCOL protocol, DALLEVIK_CHANNEL_OR_SESSION_TYPE type)
        {
            // On a match this returns true; a mismatch throws instead of returning false.
            if (Protocol == protocol && GenderType == type)
                return true;
            else
                throw new DALLEVIKException("Incorrect session protocol or gender");
        }

        /// <summary>
        /// Validate a session protocol.  This will throw a DALLEVIKException 
        /// if the session protocol does not "protocol".
        /// </summary>
        /// <param name="protocol">The protocol to check</param>
        /// <returns>True</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool ValidateProtocol(DALLEVIK_PROTOCOL protocol)
        {
            if (Protocol != protocol)
                throw new DALLEVIKException("Incorrect session protocol");
            return true;
        }

        /// <summary>
        /// Get text of type of session
        /// </summary>
        /// <returns>Channel type</returns>
        public String GetSessionType()
        {
            DALLEVIK_CHANNEL_OR_SESSION_TYPE genderType = GenderType;
            if (genderType == DALLEVIK_CHANNEL_OR_SESSION_TYPE.MASTER)
                return "MASTER";
            else if (genderType == DALLEVIK_CHANNEL_OR_SESSION_TYPE.SLAVE)
                return "SLAVE";
            else
                return "";
        }

        /// Determine the name of the data type.  Derived classes
        /// may override this method to return a name indexed by
        /// data_type.
        public virtual String GetTypeName(Int16 dataType)
        {
            return "";
        }



        #region SCL_VARS

        protected DALLEVIKApplication m_appl;

        protected DALLEVIKChannel m_dallevikChannel;

        /// <summary>
        /// Opaque pointer to the SCL's session structure.
        /// </summary>
        unsafe protected DALLEVIKSessionStruct* m_pSession;

        protected List<DALLEVIKSector> m_SectorList;

        protected DALLEVIKSimDataBase m_SimDatabase;

        protected bool m_useUTC;

        /// <summary>
        /// Start day of week at 01 (Monday) if UTC, 00 (Unknown) if not
        /// </summary>
        protected bool m_useDayOfWeek;

        #endregion

        #region SCL_STATS_VARS

        protected UInt32 m_authSent = 0;
        protected UInt32 m_authRcvd = 0;
        protected UInt32 m_authErrorSent = 0;
        protected UInt32 m_authErrorRcvd = 0;
        protected UInt32 m_authRespTimeout = 0;
        protected UInt32 m_authKeyChangeTime = 0;
        protected UInt32 m_eventOverflows = 0;

        #endregion

        #region NONSCL_VARS
        bool m_onlineState;
        UInt32 m_errors;
        UInt32 m_asdusSent;
        UInt32 m_asdusReceived;
        UInt32 m_requestTimeouts;
        UInt32 m_requestFailures;
        UInt32 m_onlineStateChanges;

        Int32 m_minutesOffset;

        /// <summary>
        /// The global session name
        /// </summary>
        unsafe private sbyte* pName;

        /// <summary>
        /// The session name
        /// </summary>
        private String m_name;

        /// <summary>
        /// The simulator to be used when opening this session
        /// </summary>
        private String m_simulator;

        /// <summary>
        /// The basic simulator type to be used when opening this session
        /// </summary>
        private DALLEVIK_SIMULATOR m_simulatorKind;

        unsafe private void* m_dateTimeObject;

        #endregion

        #region SCL_RAISE_EVENTS

        internal void fireDataBaseOpenEvent(DALLEVIKBaseObject dbObject)
        {
            if (DataBaseOpenEvent != null)
                DataBaseOpenEvent(dbObject);
        }

        internal void fireSectorOpenEvent(DALLEVIKSector sector)
        {
            lock (m_SectorList)
            {
                // Add the sector to the list of sectors
                m_SectorList.Add(sector);
            }

            // Raise the sector open event
            if (SectorOpenEvent != null)
                SectorOpenEvent(sector);
        }

        internal void fireSectorModifyEvent(DALLEVIKSector sector)
        {
            if (SectorModifyEvent != null)
                SectorModifyEvent(sector);
        }

        internal void fireSectorCloseEvent(DALLEVIKSector sector)
        {
            // Raise the sector close event
            if (SectorCloseEvent != null)
                SectorCloseEvent(sector);

            lock (m_SectorList)
            {
                // Remove the sector from the list of sectors
                m_SectorList.Remove(sector);
            }
        }

        internal void fireUnknownSectorCallbackEvent(DALLEVIKSession sesn, UInt16 address)
        {
            if (unknownSectorCallbackEvent != null)
                unknownSectorCallbackEvent(sesn, address);
        }

        #endregion

        #region SCL_INTERNAL_METHODS

        internal virtual unsafe void* GetSclSimDB()
        {
            return null;
        }

        /// <summary>
        /// The session statistics callback.  This calls the specific
        /// SessionStatisticsEvent.
        /// </summary>
        /// <param name="eventType"></param>
        /// <param name="pEventData"></param>
        internal unsafe void SessionStatCallback(TMWSESN_STAT_EVENT_ENUM eventType, void* pEventData)
        {
            DALLEVIKSessionStatData data = new DALLEVIKSessionStatData();
            // The stat type is a direct cast, so the numeric values of the two enums must stay in
            // step.
            data.StatType = (DALLEVIKSessionStatData.STAT_TYPE)eventType;

            switch (eventType)
            {
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_ERROR:
                    m_errors++;
                    break;
                // Online, offline and unknown-address events return early, so
                // SessionStatisticsEvent is never raised for them.
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_ONLINE:
                    m_onlineState = true;
                    m_onlineStateChanges++;
                    if (SessionOnlineStateEvent != null)
                        SessionOnlineStateEvent(this, true);
                    return;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_OFFLINE:
                    m_onlineState = false;
                    m_onlineStateChanges++;
                    if (SessionOnlineStateEvent != null)
                        SessionOnlineStateEvent(this, false);
                    return;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_ASDU_SENT:
                    m_asdusSent++;
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_ASDU_RECEIVED:
                    m_asdusReceived++;
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_EVENT_OVERFLOW:
                    m_eventOverflows++;
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_UPDATE_TYPE_SENT:
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_UPDATE_TYPE_RECEIVED:
                    // Update-type events carry a byte type id at offset 0 and a 32-bit point index
                    // at offset 4.
                    data.TypeId = *((byte*)pEventData);
                    data.PointIndex = *((UInt32*)((byte*)pEventData + 4));
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_CHANGE_EVENT:
                    // Change events carry a byte class mask at offset 0 and a 32-bit delay at
                    // offset 4.
                    data.EventClass = (DALLEVIK_CLASS_MASK)(*((byte*)pEventData));
                    data.Delay = *((UInt32*)((byte*)pEventData + 4));
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_REQUEST_TIMER_EXPIRED:
                    m_requestTimeouts++;
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_REQUEST_FAILED:
                    m_requestFailures++;
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_UNKNOWN_ADDRESS:
                    if (unknownSectorCallbackEvent != null)
                        unknownSectorCallbackEvent(this, *((UInt16*)pEventData));
                    return;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_PROTOCOL_ERROR:
                    // Protocol errors and value delays change no counter but are still passed on
                    // through SessionStatisticsEvent.
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_VALUE_DELAY:
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_AUTH_SENT:
                    // The first byte of the event data is the variation; variation 7 is counted as
                    // an error in addition to being counted as sent.
                    byte x = *((byte*)pEventData);
                    if (x == 7)
                        m_authErrorSent++;
                    m_authSent++;
                    data.Variation = x;
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_AUTH_RCVD:
                    // As with sent messages, variation 7 is counted both as an error and as a
                    // received message.
                    byte y = *((byte*)pEventData);
                    if (y == 7)
                        m_authErrorRcvd++;
                    m_authRcvd++;
                    data.Variation = y;
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_AUTH_RESP_TIMEOUT:
                    m_authRespTimeout++;
                    break;
                case TMWSESN_STAT_EVENT_ENUM.TMWSESN_STAT_AUTH_KEY_CHG:
                    m_authKeyChangeTime++;
                    break;
                default:
                    break;
            }
            // Call the specific session statistics event function, if any
            if (SessionStatisticsEvent != null)
                SessionStatisticsEvent(this, data);
        }

        #endregion

        #region SCL_TMWSESN_METHODS

        internal static void ResetNextID()
        {
            nextId = 1;
        }

        /// <summary>
        /// Fire session open
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        internal bool FireOpenSession()
        {
            // Raise the session open event
            m_dallevikChannel.fireSessionOpenEvent(this);
            return true;
        }

        /// <summary>
        /// Set the session date/time
        /// </summary>
        /// <param name="pDateTime">Date/Time to set</param>
        [return: MarshalAs(UnmanagedType.U1)]
        unsafe public bool SetDateTime(DALLEVIKDateTime* pDateTime)
        {
            // In simulated mode the time is kept per session in its own time object, created on
            // first use, and the system clock is not touched.
            if (DALLEVIKApplication.m_timeMode == TIME_MODE.SIMULATED)
            {
                if (m_dateTimeObject != (void*)null)
                {
                    Module1.WinIoTarg_SetSessionDateTime(m_dateTimeObject, pDateTime);
                }
                else
                {
                    m_dateTimeObject = Module1.WinIoTarg_CreateSessionTimeObject(pDateTime); 
                }
                return true;
            }
            else if (m_useUTC)
                return Module1.WinIoTarg_setUTCDateTime(pDateTime);
            else
                return Module1.WinIoTarg_setDateTime(pDateTime);
        }

        #endregion

        #region SCL_TMWSESN_METHODS_WITH_NONSCL_LOGIC

        /// <summary>
        /// Reset the statistics for this session
        /// </summary>
        public void ResetStats()
        {
            //SCL stats 

            m_errors = 0;
            m_asdusSent = 0;
            m_asdusReceived = 0;
            m_eventOverflows = 0;
            m_requestTimeouts = 0;
            m_requestFailures = 0;
            m_authSent = 0;
            m_authRcvd = 0;
            m_authErrorSent = 0;
            m_authErrorRcvd = 0;
            m_authRespTimeout = 0;
            m_authKeyChangeTime = 0;

            //nonSCL stats

            m_onlineStateChanges = 0;
        }

        #endregion

        #region OVERRIDE_METHODS
        /// <summary>
        /// Open the session.  This does nothing for non-persistent
        /// sessions (ftp, tcp)
        /// </summary>
        /// <returns>Boolean return code</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool OpenSession()
        {
            // Check if the session has already been added to a master list
            AddToDictionary();
            
            // Check for auto-id
            if (m_id == 0)
            {
                // Yes, assign an id
                m_id = nextId;
                ++nextId;
            }
            else if (m_id >= nextId)
            {
                // Make sure nextId doesn't conflict with this id
                nextId = m_id + 1;
            }
            return true;
        }


        /// <summary>
        /// Modify the session.
        /// </summary>
        /// <returns>Boolean return code</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool ModifySession()
        {
            // Raise the session modify event
            m_dallevikChannel.fireSessionModifyEvent(this);
            return true;
        }        

        /// <summary>
        /// Close the session.
        /// </summary>
        /// <returns>Boolean return code</returns>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual unsafe bool CloseSession()
        {
            // A session with no native structure is treated as not open, and nothing is closed or
            // raised.
            if (m_pSession == null)
                return false;

            // Loop and close any sectors
            for (;;)
            {
                DALLEVIKSector sector = null;
                lock (m_SectorList)
                {
                    if (m_SectorList.Count > 0)
                    {
                        sector = m_SectorList[0];
                    }
                }
                // Close the sector
                if (sector != null)
                    sector.CloseSector();
                else
                    break;
            }

            // Online state is forced off and counted as a change even if the session was already
            // offline.
            m_onlineState = false;
            ++m_onlineStateChanges;

            // Raise the session online event
            SessionOnlineStateEventDelegate tmp_SessionOnlineStateEvent = SessionOnlineStateEvent;
            if (tmp_SessionOnlineStateEvent != null)
                tmp_SessionOnlineStateEvent(this, false);

            // Raise the session close event
            m_dallevikChannel.fireSessionCloseEvent(this);

            // Removal from the dictionary happens after the close events so that handlers can
            // still look the session up.
            RemoveFromDictionary();

            // The simulated time object exists only if SetDateTime ran in simulated mode; it is
            // deleted here and cleared so a later SetDateTime creates a fresh one.
            if (m_dateTimeObject != (void*)null)
            {
                Module1.WinIoTarg_DeleteSessionTimeObject(m_dateTimeObject);
                m_dateTimeObject = (void*)null;
            }

            return true;
        }
        #endregion

        #region SCL_GETTERS_AND_SETTERS

        /// <summary>
        /// Determine whether the session is active or inactive.
        /// An inactive session will not transmit or receive frames.
        /// </summary>
        [ReadOnly(false)]
        [CategoryAttribute("Configuration Settings"), Description("Determine whether the session is active or inactive. An inactive session will not transmit or receive frames.")]
        public abstract bool Active
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get;
            [param: MarshalAs(UnmanagedType.U1)]
            set;
        }

        /// <summary>
        /// The kind of simulator to run when opening this
        /// session.
        /// 
        /// </summary>
        [CategoryAttribute("Configuration Settings"), BrowsableAttribute(false)]
        [Description("The kind of simulator to run on this session when it is opened")]
        public DALLEVIK_SIMULATOR SimulatorKind
        {
            get
            {
                return m_simulatorKind;
            }
            set
            {
                m_simulatorKind = value;
            }
        }

        /// <summary>
        /// The simulator to run when opening this session
        /// </summary>
        [CategoryAttribute("Configuration Settings"), Description("The simulator to run on this session when it is opened")]
        public String Simulator
        {
            get
            {
                return m_simulator;
            }
            set
            {
                m_simulator = value;
            }
        }

        /// <summary>
        /// The channel id for this session
        /// </summary>
        [ReadOnly(true)]
        [CategoryAttribute("Configuration Settings"), Description("The channel id of this session")]
        public UInt32 ChannelId
        {
            get
            {
                // Before a channel is attached, the id is held in m_tempChanID.
                DALLEVIKChannel chnl = m_dallevikChannel;
                if (chnl != null)
                    return chnl.Id;
                else
                    return m_tempChanID;
            }
            set
            {
                DALLEVIKChannel chnl = m_dallevikChannel;
                if (chnl != null)
                    chnl.Id = value;
                else
                    m_tempChanID = value;
            }
        }

        /// <summary>
        /// The XML representation of the simulator database
        /// </summary>
        [BrowsableAttribute(false)]
        public String SimDatabaseXml
        {
            get
            {
                // Without a database, the XML is held as a string so it can be loaded later.
                DALLEVIKSimDataBase idb = m_SimDatabase;
                if (idb != null)
                    return idb.SaveDatabaseToXML();
                else
                    return m_simDataBaseXml;
            }
            set
            {
                DALLEVIKSimDataBase idb = m_SimDatabase;
                if (idb != null)
                    idb.LoadDatabaseFromXML(value);
                else
                    m_simDataBaseXml = value;
            }
        }

        /// <summary>
        /// The simulator database for this session
        /// </summary>
        [BrowsableAttribute(false)]
        [XmlIgnore]
        public DALLEVIKSimDataBase SimDatabase
        {
            /// <summary>
            /// Get the simulator database for this session.
            /// </summary>
            get
            {
                return m_SimDatabase;
            }
            /// <summary>
            /// Set the simulator database for this session.
            /// </summary>
            set
            {
                m_SimDatabase = value;
            }
        }

        /// <summary>
        /// Get the supported data types for this session
        /// </summary>
        [BrowsableAttribute(false)]
        [XmlIgnore]
        public virtual List<Int16> DataTypes
        {
            get
            {
                return new List<Int16>();
            }
        }

        /// <summary>
        /// The session name
        /// </summary>
        [CategoryAttribute("Configuration Settings"), Description("The name of this session.")]
        [ReadOnly(false)]
        unsafe public String Name
        {
            get
            {
                // An unset name reads as "session", though m_name stays null.
                if (m_name != null)
                    return m_name;
                return "session";
            }
            set
            {
                // The previous unmanaged copy is freed before it is replaced, so only one ANSI
                // copy of the name is held at a time.
                if (pName != null)
                    Marshal.FreeHGlobal((IntPtr)pName);

                m_name = value;
                IntPtr ptr = Marshal.StringToHGlobalAnsi(value);
                pName = (sbyte*)(void*)ptr;
            }
        }

        /// <summary>
        /// The session's channel
        /// </summary>
        [BrowsableAttribute(false)]
        [XmlIgnore]
        public DALLEVIKChannel Channel
        {
            get
            {
                return m_dallevikChannel;
            }
            set
            {
                m_dallevikChannel = value;
            }
        }

        /// <summary>
        /// True for UTC, false for local time
        /// </summary>
        [CategoryAttribute("Configuration Settings"), Description("Whether this session should use UTC (Coordinated Universal Time)")]
        public bool UseUTC
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_useUTC;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_useUTC = value;
            }
        }
        
        [CategoryAttribute("Configuration Settings"), Description("Whether this session should set dayOfWeek in time (if supported by protocol)")]
        public bool UseDayOfWeek
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_useDayOfWeek;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                m_useDayOfWeek = value;
            }
        }

        /// <summary>
        /// Offset in minutes for timestamp relative to server time
        /// </summary>
        [CategoryAttribute("Configuration Settings"), Description("Offset in minutes from local time for this session")]
        public Int32 MinutesOffset
        {
            get
            {
                return m_minutesOffset;
            }
            set
            {
                // The date/time offset is reapplied only when the value actually changes.
                if (m_minutesOffset != value)
                {
                    m_minutesOffset = value;
                    SetDateTimeOffset();
                }
            }
        }


        [CategoryAttribute("Status Values"), Description("Session online status")]
        [XmlIgnore]
        public bool Online
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get
            {
                return m_onlineState;
            }
        }


        [CategoryAttribute("Status Values"), Description("Count of session online state changes")]
        [XmlIgnore]
        public uint OnlineStateChanges
        {
            get
            {
                return m_onlineStateChanges;
            }
        }


        [CategoryAttribute("Status Values"), Description("Error count on this session")]
        [XmlIgnore]
        public uint Errors
        {
            get
            {
                return m_errors;
            }
        }

        [CategoryAttribute("Status Values"), Description("ASDUs sent on this session")]
        [XmlIgnore]
        public uint AsdusSent
        {
            get
            {
                return m_asdusSent;
            }
        }

        [CategoryAttribute("Status Values"), Description("ASDUs received on this session")]
        [XmlIgnore]
        public uint AsdusReceived
        {
            get
            {
                return m_asdusReceived;
            }
        }

        [CategoryAttribute("Status Values"), Description("A count indicating requests sent by a master have timed out before completing.")]
        [XmlIgnore]
        public uint RequestTimeouts
        {
            get
            {
                return m_requestTimeouts;
            }
        }

        [CategoryAttribute("Status Values"), Description("A count indicating requests sent by a master received a failure response back from the outstation/slave.")]
        [XmlIgnore]
        public uint RequestFailures
        {
            get
            {
                return m_requestFailures;
            }
        }

        /// <summary>
        /// The list of sectors for this session.  This is not valid
        /// until the session has been opened.
        /// </summary>
        [BrowsableAttribute(false)]
        [XmlIgnore]
        public List<DALLEVIKSector> Sectors
        {
            get
            {
                // The live list is returned, so callers that enumerate it should lock it as this
                // class does.
                return m_SectorList;
            }
        }
    #endregion

        #region UTILS_COPY
        protected override void CopyConfig(DALLEVIKApplChanSesnSctrBase srcOb)
        {
            // The source must be a DALLEVIKSession; any other type makes session null and the next
            // line throws. The simulator database is shared by reference, not copied.
            DALLEVIKSession session = srcOb as DALLEVIKSession;
            Name = session.Name;
            Protocol = session.Protocol;
            m_simulator = session.m_simulator;
            m_simulatorKind = session.m_simulatorKind;
            m_SimDatabase = session.m_SimDatabase;
            m_useUTC = session.m_useUTC;
            m_useDayOfWeek = session.m_useDayOfWeek;
            m_minutesOffset = session.m_minutesOffset;
            base.CopyConfig(srcOb);
        }
        #endregion

        #region UTILS_GETTERS
        internal unsafe void GetDateTime(DALLEVIKDateTime* pDateTime)
        {
            // A per-session time object takes priority over UTC or local system time.
            if (m_dateTimeObject != (void*)null)
                Module1.WinIoTarg_GetSessionDateTime(m_dateTimeObject, pDateTime);
            else if (m_useUTC)
                Module1.WinIoTarg_getUTCDateTime(pDateTime);
            else
                Module1.WinIoTarg_getDateTime(pDateTime);

            // When day of week is disabled, the reported day is forced to 0.
            if (!m_useDayOfWeek)
                pDateTime->dayOfWeek = 0;
        }


        /// <summary>
        /// Fetch the SCL Session structure
        /// </summary>
        /// <returns>The SCL Session structure</returns>
        internal unsafe DALLEVIKSessionStruct* getSclSession()
        {
            return m_pSession;
        }
        #endregion

        
    }
}
