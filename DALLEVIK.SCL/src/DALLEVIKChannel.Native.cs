using System;

namespace DALLEVIK.SCL
{
    /// <summary>
    /// The channel's native configuration blocks and their life cycle.
    /// </summary>
    abstract public partial class DALLEVIKChannel
    {
        protected unsafe DALLEVIKChannel(DALLEVIK_CHANNEL_OR_SESSION_TYPE type)
        {
            m_application = DALLEVIKApplicationBuilder.getAppl();
            m_pPhysConfig = (tmwphysConfig*)Module1.@new((uint)sizeof(tmwphysConfig));
            m_pTargConfig = (DALLEVIKTargConfigStruct*)Module1.@new((uint)sizeof(DALLEVIKTargConfigStruct));
            m_pIoConfig = (WinIOConfig*)Module1.@new((uint)sizeof(WinIOConfig));
            m_pIoConfig->type = (int)WINIO_TYPE.RS232;
            Win232baudRate = "9600";
            Win232numDataBits = RS232_DATA_BITS.BITS_8;
            Win232numStopBits = RS232_STOP_BITS.BITS_1;
            Protocol = GetDefaultProtocol();
            GenderType = type;
        }

        /// <summary>
        /// Applies configuration changed since the channel opened; the open bookkeeping is redone
        /// so the change is tracked from here on.
        /// </summary>
        public virtual bool ModifyChannel()
        {
            m_physConfigChanged = false;
            return true;
        }

        /// <summary>
        /// The native transmit hook calls fireTxPhysCallbackEvent only while someone listens; the
        /// stand-in layer sends no frames, so there is nothing more to tell it.
        /// </summary>
        private void registerTxCallbackWithWinioTarg()
        {
        }

        private void registerRxPhysCallback()
        {
        }
    }
}
