using System;

namespace DALLEVIK.SCL.DNP.Master
{
    /// <summary>
    /// A request from a DNP3 master session to its outstation. Each response (intermediate ones,
    /// then the last) is raised as RequestEvent on the library's event processor thread.
    /// </summary>
    public class MDNPRequest : DALLEVIKRequest
    {
        public delegate void RequestEventDelegate(MDNPRequest request, MDNPResponseParser response);

        public event RequestEventDelegate RequestEvent;

        private readonly unsafe ResponseCallback m_callback;
        private unsafe void* m_pRequest;

        public MDNPRequest(MDNPSession session)
        {
            m_session = session;
            unsafe
            {
                m_callback = OnResponse;
            }
            RegisterWithSCL();
        }

        /// <summary>
        /// Milliseconds to wait for the outstation's response (0: the channel's response timeout).
        /// </summary>
        public uint ResponseTimeout { get; set; }

        /// <summary>
        /// Copies remoteFileName from the outstation into localFileName; false if the request could
        /// not be sent.
        /// </summary>
        public unsafe bool FileCopyFromRemote(string localFileName, string remoteFileName, string userName, string password)
        {
            m_pRequest = Outstation.FileCopyFromRemote(m_session.getSclSession(), localFileName, remoteFileName, ResponseTimeout, m_callback);
            return m_pRequest != null;
        }

        /// <summary>
        /// Copies localFileName to remoteFileName on the outstation with the given permissions.
        /// </summary>
        public unsafe bool FileCopyToRemote(string localFileName, string remoteFileName, string userName, string password, ushort permissions)
        {
            m_pRequest = Outstation.FileCopyToRemote(m_session.getSclSession(), localFileName, remoteFileName, ResponseTimeout, m_callback);
            return m_pRequest != null;
        }

        public unsafe bool ColdRestart()
        {
            m_pRequest = Outstation.ColdRestart(m_session.getSclSession(), ResponseTimeout, m_callback);
            return m_pRequest != null;
        }

        /// <summary>
        /// Cancels the outstanding request; it then ends with a last response of status CANCELED.
        /// </summary>
        public override unsafe bool Cancel()
        {
            return m_pRequest != null && Outstation.Cancel(m_pRequest);
        }

        private unsafe void OnResponse(DNPChannelResponseStruct* pResponse)
        {
            MDNPResponseParser response = new MDNPResponseParser();
            response.ParseResponse(pResponse);
            RequestEventDelegate handler = RequestEvent;
            if (handler != null)
                handler(this, response);
        }
    }
}
