using System;

namespace DALLEVIK.SCL.DNP.Master
{
    /// <summary>
    /// A DNP3 master session on a DNPChannel. Opening it opens the native session, whose database
    /// (an MDNPDatabase) receives what the outstation sends.
    /// </summary>
    public class MDNPSession : DALLEVIKSession
    {
        private bool m_active = true;

        public MDNPSession(DNPChannel channel) : base(channel)
        {
            AuthSessionKeyLength = 16;
            DALLEVIKSessionHelper.SetDefaultName(this);
        }

        public override DALLEVIK_CHANNEL_OR_SESSION_TYPE GetDefaultType() { return DALLEVIK_CHANNEL_OR_SESSION_TYPE.MASTER; }
        public override DALLEVIK_PROTOCOL GetDefaultProtocol() { return DALLEVIK_PROTOCOL.DNP; }
        public override string GetDefaultName() { return "MDNP"; }

        public override bool Active
        {
            get { return m_active; }
            set { m_active = value; }
        }

        /// <summary>
        /// DNP3 Secure Authentication on this session.
        /// </summary>
        public bool AuthenticationEnabled { get; set; }

        /// <summary>
        /// Length in bytes of the session keys made for Secure Authentication.
        /// </summary>
        public byte AuthSessionKeyLength { get; set; }

        public override unsafe bool OpenSession()
        {
            if (m_pSession != null || m_dallevikChannel.getSclChannel() == null)
                return false;
            base.OpenSession();
            MDNPDatabase db = new MDNPDatabase(this);
            m_SimDatabase = db;
            MDNPDataCallbacks callbacks = new MDNPDataCallbacks
            {
                InitDB = db.InitDB,
                CloseDB = db.CloseDB,
                OpenLocalFile = db.OpenLocalFile,
                StoreFileData = db.StoreFileData,
                CloseLocalFile = db.CloseLocalFile
            };
            m_pSession = Outstation.OpenSession(m_dallevikChannel.getSclChannel(), (void*)db.getHandle(), callbacks);
            if (m_pSession == null)
                return false;
            return FireOpenSession();
        }

        public override unsafe bool CloseSession()
        {
            DALLEVIKSessionStruct* pSession = m_pSession;
            if (!base.CloseSession())
                return false;
            m_pSession = null;
            return Outstation.CloseSession(pSession);
        }
    }
}
