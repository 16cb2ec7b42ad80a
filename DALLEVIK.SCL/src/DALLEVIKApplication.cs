/*
 * Keeps a locked list of open channels, added when a channel reports it has opened and removed
 * when it closes. Every lookup copies that list under the lock and then searches the copy, so
 * sessions and sectors are found by asking each channel in turn. DisableMessages and the time mode
 * are process-wide static settings, not per application. InitEventProcessor starts the processor
 * only if EnableEventProcessor was set first.
 */
using System;
using System.Collections.Generic;

namespace DALLEVIK.SCL
{
    /// <summary>
    /// The application: the registry of open channels (and through them of sessions and sectors),
    /// the time mode, and the event processor that delivers native callbacks.
    /// </summary>
    public class DALLEVIKApplication : DALLEVIKBaseObject
    {
        /// <summary>
        /// Static, so every application object shares it; it starts as SYSTEM.
        /// </summary>
        internal static TIME_MODE m_timeMode = TIME_MODE.SYSTEM;

        /// <summary>
        /// Guarded by locking the list itself; every method below takes that lock before touching
        /// it.
        /// </summary>
        private readonly List<DALLEVIKChannel> m_ChannelList = new List<DALLEVIKChannel>();

        /// <summary>
        /// When true, library errors are not shown in dialogs.
        /// </summary>
        public static bool DisableMessages
        {
            // Forwards to a static flag, so setting it changes the behaviour for the whole
            // process.
            get { return DALLEVIK.BugReporter.ShowExceptionDialog.Quiet; }
            set { DALLEVIK.BugReporter.ShowExceptionDialog.Quiet = value; }
        }

        /// <summary>
        /// Whether InitEventProcessor starts the thread that carries out requests and delivers their
        /// responses; without it no request can run.
        /// </summary>
        public bool EnableEventProcessor { get; set; }

        public void InitEventProcessor()
        {
            // Does nothing when EnableEventProcessor is false, so that property must be set before
            // this call.
            if (EnableEventProcessor)
                Outstation.InitEventProcessor();
        }

        internal void fireChannelOpenEvent(DALLEVIKChannel channel)
        {
            lock (m_ChannelList)
            {
                // Prevents a channel from being registered twice if it opens again; List.Remove
                // takes out only one occurrence, so a duplicate would stay listed after the
                // channel closes.
                if (!m_ChannelList.Contains(channel))
                    m_ChannelList.Add(channel);
            }
        }

        internal void fireChannelCloseEvent(DALLEVIKChannel channel)
        {
            lock (m_ChannelList)
            {
                // A channel that is not listed is ignored, because Remove just returns false.
                m_ChannelList.Remove(channel);
            }
        }

        private DALLEVIKChannel[] Channels()
        {
            lock (m_ChannelList)
            {
                // Returns a copy so that the searches run without holding the lock; a channel that
                // closes after the copy is taken can still be returned.
                return m_ChannelList.ToArray();
            }
        }

        public DALLEVIKChannel FindChannel(uint id)
        {
            // Array.Find returns the first match in the order the channels opened, or null if none
            // matches.
            return Array.Find(Channels(), c => c.Id == id);
        }

        public DALLEVIKChannel FindChannel(string name)
        {
            return Array.Find(Channels(), c => c.Name == name);
        }

        public unsafe DALLEVIKChannel FindChannel(IntPtr pChannel)
        {
            // Matches by the native channel pointer, which is useful when only that pointer is
            // known, such as inside a native callback.
            return Array.Find(Channels(), c => (IntPtr)c.getSclChannel() == pChannel);
        }

        public DALLEVIKSession FindSession(uint id)
        {
            // Channels are asked in the order they opened, and the first one that knows the id
            // wins.
            foreach (DALLEVIKChannel channel in Channels())
            {
                DALLEVIKSession session = channel.FindSession(id);
                if (session != null)
                    return session;
            }
            return null;
        }

        public DALLEVIKSession FindSession(string name)
        {
            foreach (DALLEVIKChannel channel in Channels())
            {
                DALLEVIKSession session = channel.FindSession(name);
                if (session != null)
                    return session;
            }
            return null;
        }

        public DALLEVIKSector FindSector(uint id)
        {
            foreach (DALLEVIKChannel channel in Channels())
            {
                DALLEVIKSector sector = channel.FindSector(id);
                if (sector != null)
                    return sector;
            }
            return null;
        }

        public DALLEVIKSector FindSector(string name)
        {
            foreach (DALLEVIKChannel channel in Channels())
            {
                DALLEVIKSector sector = channel.FindSector(name);
                if (sector != null)
                    return sector;
            }
            return null;
        }
    }
}
