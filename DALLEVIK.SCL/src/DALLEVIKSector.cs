/*
 * Models a protocol sector that belongs to a session and covers its naming, lifecycle, numeric id
 * and event statistics. The helper class picks a unique default name by probing the session for
 * collisions, and fills protocol and gender from virtual defaults. A sector is opened, given an id
 * from a static counter that all sectors share, then modified and closed through its session,
 * which is told about each step. The name is kept both as a managed string and as a native ANSI
 * copy that the sector owns and frees. Native statistic callbacks update per-sector counters and
 * raise SectorStatisticsEvent with a DALLEVIKSectorStatData describing the event.
 */
namespace DALLEVIK.SCL
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Xml.Serialization;

    public class DALLEVIKSectorHelper
    {
        /// <summary>
        /// Builds a name that no other sector in the same session uses and assigns it through the
        /// Name setter, which also allocates the native copy. The sector must already have a
        /// session, because the loop asks it for each candidate name.
        /// </summary>
        public static void SetDefaultName(DALLEVIKSector sctr)
        {
            string defaultName = sctr.GetDefaultName();
            string name = defaultName;
            int index = 2;
            // Appends increasing suffixes from 2 until the session has no sector with that name.
            // For example, with default "sector" and both "sector" and "sector_2" taken, the loop
            // ends on "sector_3".
            while (sctr.Session.FindSector(name) != null)
            {
                name = string.Format("{0}_{1}", defaultName, index);
                index++;
            }
            sctr.Name = name;
        }

        /// <summary>
        /// Calls the virtual defaults. Because the session constructor calls this, a derived
        /// override runs before the derived constructor body does.
        /// </summary>
        public static void SetType(DALLEVIKSector sctr)
        {
            sctr.GenderType = sctr.GetDefaultType();
            sctr.Protocol = sctr.GetDefaultProtocol();
        }
    }

    /// <summary>
    /// Carries one statistics notification from SectorStatCallback to SectorStatisticsEvent
    /// handlers. IOA and TypeId stay 0 unless the event type supplies them.
    /// </summary>
    public class DALLEVIKSectorStatData : IDisposable
    {
        private uint m_IOA;
        private STAT_TYPE m_statType;
        private byte m_typeId;

        public DALLEVIKSectorStatData()
        {
            m_IOA = 0u;
            m_statType = STAT_TYPE.UNKNOWN;
            m_typeId = 0;
        }

        public STAT_TYPE StatType
        {
            get { return m_statType; }
            set { m_statType = value; }
        }

        public byte TypeId
        {
            get { return m_typeId; }
            set { m_typeId = value; }
        }

        public uint IOA
        {
            get { return m_IOA; }
            set { m_IOA = value; }
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// SectorStatCallback fills this by a numeric cast from the native event enum, so each
        /// value here must equal the matching native number.
        /// </summary>
        public enum STAT_TYPE : int
        {
            EVENTADDED = 0,
            EVENTREMOVED = 1,
            EVENTOVERFLOW = 2,
            EVENTSENT = 3,
            EVENTCONFIRM = 4,
            EVENTNOTFULL = 5,
            UNKNOWN = 65535,
        }
    }

    public abstract class DALLEVIKSector : DALLEVIKApplChanSesnSctrBase
    {
        /// <summary>
        /// Shared by every sector. FireOpenSector hands it out and keeps it above every id seen,
        /// and ResetNextID sets it back to 1.
        /// </summary>
        private static uint nextId = 1u;

        protected DALLEVIKSession m_dallevikSession;
        protected DALLEVIKSimDataBase m_SimDatabase;
        protected unsafe DALLEVIKSectorStruct* m_pSectorData;
        /// <summary>
        /// Per-sector running counts of native statistic events, each raised by one in
        /// SectorStatCallback.
        /// </summary>
        private uint m_eventAdded;
        private uint m_eventRemoved;
        private uint m_eventOverflows;
        private uint m_eventSent;
        private uint m_eventConfirm;
        private uint m_eventNotFull;
        /// <summary>
        /// Unmanaged ANSI copy of m_name, allocated in the Name setter. FreeName, the setter and
        /// Dispose release it.
        /// </summary>
        private unsafe sbyte* pName;
        private string m_name;

        public delegate void DataBaseOpenEventDelegate(DALLEVIKBaseObject dbObject);
        public delegate void SectorStatisticsEventDelegate(DALLEVIKSector sector, DALLEVIKSectorStatData statData);

        public event DataBaseOpenEventDelegate DataBaseOpenEvent;
        public event SectorStatisticsEventDelegate SectorStatisticsEvent;

        public abstract string GetDefaultName();
        internal abstract unsafe void* GetSclSimDatabase();

        public virtual string GetTypeName(short dataType)
        {
            return "";
        }

        protected void raise_DataBaseOpenEvent(DALLEVIKBaseObject dbObject)
        {
            DataBaseOpenEventDelegate handler = DataBaseOpenEvent;
            if (handler != null)
            {
                handler(dbObject);
            }
        }

        protected void raise_SectorStatisticsEvent(DALLEVIKSector sector, DALLEVIKSectorStatData statData)
        {
            SectorStatisticsEventDelegate handler = SectorStatisticsEvent;
            if (handler != null)
            {
                handler(sector, statData);
            }
        }

        /// <summary>
        /// Attaches the session first, then sets protocol and gender from the virtual defaults.
        /// </summary>
        public unsafe DALLEVIKSector(DALLEVIKSession pSession)
        {
            _tag = null;
            m_dallevikSession = pSession;
            m_name = null;
            pName = null;
            DALLEVIKSectorHelper.SetType(this);
        }

        /// <summary>
        /// Leaves the session null and skips SetType, so protocol, gender and the session-based
        /// properties stay unset until a session is assigned.
        /// </summary>
        public unsafe DALLEVIKSector()
        {
            _tag = null;
            m_name = null;
            pName = null;
        }

        private void DisposeManaged()
        {
            FreeName();
        }

        /// <summary>
        /// Frees the native name buffer. pName is cleared, so a second call does nothing.
        /// </summary>
        private unsafe void FreeName()
        {
            sbyte* name = pName;
            if (name != null)
            {
                Marshal.FreeHGlobal(new IntPtr(name));
                pName = null;
            }
        }

        public void SetDefaultName()
        {
            DALLEVIKSectorHelper.SetDefaultName(this);
        }

        /// <summary>
        /// Only registers the sector in the base dictionary. The session is not told until
        /// FireOpenSector is called.
        /// </summary>
        public virtual bool OpenSector()
        {
            AddToDictionary();
            return true;
        }

        /// <summary>
        /// Returns false with no session. Otherwise it settles the id and raises the session's open
        /// event.
        /// </summary>
        public virtual bool FireOpenSector()
        {
            if (m_dallevikSession == null)
            {
                return false;
            }
            // A sector with id 0 takes the next free id, for example 5, which moves nextId to 6. A
            // preset id such as 10 pushes nextId to 11, so later sectors never reuse it.
            if (m_id == 0u)
            {
                m_id = nextId;
                nextId = nextId + 1u;
            }
            else if (m_id >= nextId)
            {
                nextId = m_id + 1u;
            }
            m_dallevikSession.fireSectorOpenEvent(this);
            return true;
        }

        public virtual bool ModifySector()
        {
            DALLEVIKSession session = m_dallevikSession;
            if (session == null)
            {
                return false;
            }
            session.fireSectorModifyEvent(this);
            return true;
        }

        /// <summary>
        /// Returns false when no session is attached.
        /// </summary>
        public virtual bool CloseSector()
        {
            DALLEVIKSession session = m_dallevikSession;
            if (session == null)
            {
                return false;
            }
            // The close event fires while the sector is still in the dictionary and still has its
            // session, so handlers can look at both. Only afterwards is it removed and detached.
            session.fireSectorCloseEvent(this);
            RemoveFromDictionary();
            m_dallevikSession = null;
            return true;
        }

        /// <summary>
        /// Returns false only when another sector already answers to the name. The literal "Unset"
        /// asks for a generated default name instead.
        /// </summary>
        public bool SetName(string name)
        {
            if (name == "Unset")
            {
                DALLEVIKSectorHelper.SetDefaultName(this);
            }
            else
            {
                // The lookup spans the whole application and also treats numeric text as an id.
                // For example, "3" is refused when any sector has id 3, and a sector's own current
                // name is refused too.
                if (LookupSector(name) != null)
                {
                    return false;
                }
                Name = name;
            }
            return true;
        }

        /// <summary>
        /// Throws DALLEVIKException instead of returning false on a mismatch. A session must be
        /// attached.
        /// </summary>
        public bool ValidateProtocol(DALLEVIK_PROTOCOL protocol, DALLEVIK_CHANNEL_OR_SESSION_TYPE type)
        {
            if (m_dallevikSession.Protocol == protocol && m_dallevikSession.GenderType == type)
            {
                return true;
            }
            throw new DALLEVIKException("Incorrect sector protocol or gender");
        }

        public bool ValidateProtocol(DALLEVIK_PROTOCOL protocol)
        {
            if (m_dallevikSession.Protocol != protocol)
            {
                throw new DALLEVIKException("Incorrect sector protocol");
            }
            return true;
        }

        public static DALLEVIKSector LookupSector(uint id)
        {
            return DALLEVIKApplicationBuilder.getAppl().FindSector(id);
        }

        /// <summary>
        /// Tries the text as a numeric id first. Text that is not a number, or is out of range,
        /// throws, the exception is swallowed, and the text is then looked up as a name. For
        /// example, "12" with no sector 12 is still looked up as the name "12".
        /// </summary>
        public static DALLEVIKSector LookupSector(string str)
        {
            try
            {
                DALLEVIKSector byId = LookupSector(Convert.ToUInt32(str));
                if (byId != null)
                {
                    return byId;
                }
            }
            catch (Exception)
            {
            }
            return DALLEVIKApplicationBuilder.getAppl().FindSector(str);
        }

        /// <summary>
        /// Finds the application's session with the same id and returns its first sector, or null
        /// when no such session exists.
        /// </summary>
        public static DALLEVIKSector LookupSession(DALLEVIKSession sesn)
        {
            DALLEVIKSession session = DALLEVIKApplicationBuilder.getAppl().FindSession(sesn.Id);
            if (session != null)
            {
                return session.Sectors[0];
            }
            return null;
        }

        [Category("Configuration Settings")]
        [Description("The channel id of this sector")]
        [ReadOnly(true)]
        public uint ChannelId
        {
            // Reads and writes go to the base m_tempChanID field while no session is attached.
            // Once one is, they go straight to the session's channel, so setting this changes the
            // channel's own id.
            get
            {
                DALLEVIKSession session = m_dallevikSession;
                if (session == null)
                {
                    return m_tempChanID;
                }
                return session.Channel.Id;
            }
            set
            {
                DALLEVIKSession session = m_dallevikSession;
                if (session == null)
                {
                    m_tempChanID = value;
                }
                else
                {
                    session.Channel.Id = value;
                }
            }
        }

        [Description("The session id of this sector")]
        [Category("Configuration Settings")]
        [ReadOnly(true)]
        public uint SessionId
        {
            // Works like ChannelId, but uses m_tempSesnID when detached and the session's Id when
            // attached.
            get
            {
                DALLEVIKSession session = m_dallevikSession;
                if (session == null)
                {
                    return m_tempSesnID;
                }
                return session.Id;
            }
            set
            {
                DALLEVIKSession session = m_dallevikSession;
                if (session == null)
                {
                    m_tempSesnID = value;
                }
                else
                {
                    session.Id = value;
                }
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public virtual List<short> DataTypes
        {
            // Returns a new empty list on each read. Derived sectors override it to report their
            // types.
            get { return new List<short>(); }
        }

        [XmlIgnore]
        [Browsable(false)]
        public DALLEVIKChannel Channel
        {
            get
            {
                DALLEVIKSession session = m_dallevikSession;
                if (session == null)
                {
                    return null;
                }
                return session.Channel;
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public DALLEVIKSession Session
        {
            get { return m_dallevikSession; }
            set { m_dallevikSession = value; }
        }

        [Description("The name of this sector.")]
        [Category("Configuration Settings")]
        [ReadOnly(false)]
        public unsafe string Name
        {
            // Returns "sector" when no name has been set, but m_name stays null.
            get
            {
                if (m_name != null)
                {
                    return m_name;
                }
                return "sector";
            }
            set
            {
                // Frees the previous native buffer before replacing it, so each setter call leaves
                // exactly one native copy.
                sbyte* name = pName;
                if (name != null)
                {
                    Marshal.FreeHGlobal(new IntPtr(name));
                }
                m_name = value;
                pName = (sbyte*)Marshal.StringToHGlobalAnsi(value).ToPointer();
            }
        }

        [Browsable(false)]
        public string SimDatabaseXml
        {
            // With no simulation database, the XML is only buffered in m_simDataBaseXml. With one,
            // reading serializes the live database and writing loads the XML into it.
            get
            {
                DALLEVIKSimDataBase database = m_SimDatabase;
                if (database == null)
                {
                    return m_simDataBaseXml;
                }
                return database.SaveDatabaseToXML();
            }
            set
            {
                DALLEVIKSimDataBase database = m_SimDatabase;
                if (database == null)
                {
                    m_simDataBaseXml = value;
                }
                else
                {
                    database.LoadDatabaseFromXML(value);
                }
            }
        }

        [XmlIgnore]
        [Browsable(false)]
        public DALLEVIKSimDataBase SimDatabase
        {
            get { return m_SimDatabase; }
            set { m_SimDatabase = value; }
        }

        [XmlIgnore]
        [Category("Status Values")]
        [Description("Indicates the number of times the spontaneous event queue has overflowed, event was lost.\r\n")]
        public uint EventOverflows
        {
            get { return m_eventOverflows; }
        }

        [Description("Indicates the number of events that have been sent.\r\n")]
        [Category("Status Values")]
        [XmlIgnore]
        public uint EventSent
        {
            get { return m_eventSent; }
        }

        [Description("Indicates the number of events that have been confirmed (In some protocol configurations (for example 101 unconfirmed data) this could just mean removed from the queue because we think the master received the event).\r\n")]
        [XmlIgnore]
        [Category("Status Values")]
        public uint EventConfirm
        {
            get { return m_eventConfirm; }
        }

        [Category("Status Values")]
        [XmlIgnore]
        [Description("Indicates the number of times the spontaneous event queue gone from overflowed back to not full.\r\n")]
        public uint EventNotFull
        {
            get { return m_eventNotFull; }
        }

        /// <summary>
        /// Called with a native event code and a pointer to event data. Point events (added,
        /// removed, sent, confirm) read a type id and an IOA. Queue events (overflow, not full)
        /// read only the type id. Other codes change no counter but are still forwarded.
        /// </summary>
        internal unsafe void SectorStatCallback(TMWSCTR_STAT_EVENT_ENUM eventType, void* pEventData)
        {
            DALLEVIKSectorStatData statData = new DALLEVIKSectorStatData();
            statData.StatType = (DALLEVIKSectorStatData.STAT_TYPE)eventType;
            bool hasPoint = false;
            switch (eventType)
            {
                case TMWSCTR_STAT_EVENT_ENUM.TMWSCTR_STAT_EVENT_ADDED:
                    m_eventAdded++;
                    hasPoint = true;
                    break;
                case TMWSCTR_STAT_EVENT_ENUM.TMWSCTR_STAT_EVENT_REMOVED:
                    m_eventRemoved++;
                    hasPoint = true;
                    break;
                case TMWSCTR_STAT_EVENT_ENUM.TMWSCTR_STAT_EVENT_OVERFLOW:
                    m_eventOverflows++;
                    statData.TypeId = *(byte*)pEventData;
                    break;
                case TMWSCTR_STAT_EVENT_ENUM.TMWSCTR_STAT_EVENT_SENT:
                    m_eventSent++;
                    hasPoint = true;
                    break;
                case TMWSCTR_STAT_EVENT_ENUM.TMWSCTR_STAT_EVENT_CONFIRM:
                    m_eventConfirm++;
                    hasPoint = true;
                    break;
                case TMWSCTR_STAT_EVENT_ENUM.TMWSCTR_STAT_EVENT_NOT_FULL:
                    m_eventNotFull++;
                    statData.TypeId = *(byte*)pEventData;
                    break;
            }
            if (hasPoint)
            {
                // The event data holds the type id in byte 0 and a 32-bit IOA starting at byte
                // offset 4.
                statData.IOA = (uint)*(int*)((byte*)pEventData + 4);
                statData.TypeId = *(byte*)pEventData;
            }
            // Copying the delegate into a local means a handler removed between the null check and
            // the call cannot cause a null invocation.
            SectorStatisticsEventDelegate handler = SectorStatisticsEvent;
            if (handler != null)
            {
                handler(this, statData);
            }
        }

        internal void fireDataBaseOpenEvent(DALLEVIKBaseObject dbObject)
        {
            DataBaseOpenEventDelegate handler = DataBaseOpenEvent;
            if (handler != null)
            {
                handler(dbObject);
            }
        }

        internal unsafe DALLEVIKSectorStruct* getSclSector()
        {
            return m_pSectorData;
        }

        /// <summary>
        /// The name goes through the setter, so the copy gets its own native buffer rather than
        /// sharing the source's pointer.
        /// </summary>
        protected override void CopyConfig(DALLEVIKApplChanSesnSctrBase srcOb)
        {
            DALLEVIKSector source = srcOb as DALLEVIKSector;
            base.CopyConfig(srcOb);
            Name = source.Name;
        }

        internal static void ResetNextID()
        {
            nextId = 1u;
        }

        /// <summary>
        /// Both paths free the unmanaged name, since that memory is not collected. Base disposal
        /// sits in finally, so it runs even if freeing throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    DisposeManaged();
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
                    FreeName();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
