using System;

namespace DALLEVIK.SCL.DNP
{
    public sealed partial class DNPChannel
    {
        /// <summary>
        /// A DNP3 channel with the native library's default link, transport and application settings.
        /// </summary>
        public unsafe DNPChannel(DALLEVIK_CHANNEL_OR_SESSION_TYPE type) : base(type)
        {
            m_pDNPChnlConfig = (DNPCHNL_CONFIG*)Module1.@new((uint)sizeof(DNPCHNL_CONFIG));
            m_pLinkConfig = (dnplinkConfig*)Module1.@new((uint)sizeof(dnplinkConfig));
            m_pTprtConfig = (dnptprtConfig*)Module1.@new((uint)sizeof(dnptprtConfig));
            MDNPChnl.dnpchnl_initConfig(m_pDNPChnlConfig, m_pTprtConfig, m_pLinkConfig, m_pPhysConfig);
        }

        /// <summary>
        /// Opens the native channel on the configured port; false when it cannot be opened.
        /// </summary>
        public override unsafe bool OpenChannel()
        {
            base.OpenChannel();
            m_pChannel = MDNPChnl.dnpchnl_openChannel(m_pIoConfig, m_pDNPChnlConfig, m_pTprtConfig, m_pLinkConfig, m_pPhysConfig);
            if (m_pChannel == null)
                return false;
            return FireOpenChannel();
        }

    }
}
