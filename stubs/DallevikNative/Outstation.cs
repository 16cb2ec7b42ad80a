// Stand-in for the native channel/session layer and the outstation behind it: the outstation's files live in a folder per serial port.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;

namespace DALLEVIK.SCL
{
    public unsafe delegate void* InitDBCallback(DALLEVIKSessionStruct* pSession, void* pUserHandle);
    public unsafe delegate void CloseDBCallback(void* pHandle);
    public unsafe delegate bool OpenLocalFileCallback(void* pHandle, sbyte* pLocalFileName, ushort fileMode);
    public unsafe delegate bool StoreFileDataCallback(void* pHandle, uint handle, uint blockNumber, bool lastBlockFlag, ushort nBytes, byte* pData);
    public unsafe delegate bool CloseLocalFileCallback(void* pHandle);
    public unsafe delegate void ResponseCallback(DNPChannelResponseStruct* pResponse);

    /// <summary>The session's database entry points, which the stand-in calls as the native layer calls DALLEVIK.SCL's MDNPDatabase.</summary>
    public sealed class MDNPDataCallbacks
    {
        public InitDBCallback InitDB;
        public CloseDBCallback CloseDB;
        public OpenLocalFileCallback OpenLocalFile;
        public StoreFileDataCallback StoreFileData;
        public CloseLocalFileCallback CloseLocalFile;
    }

    /// <summary>
    /// The outstation's files (mcal, conf, data) are read from and written to
    /// $TALTATEC_DNP_FILES/&lt;port&gt;/ (default root /tmp/taltatec-dnp), where &lt;port&gt; is the last path
    /// element of the channel's COM port name: "/dev/ttyUSB45" and "ttyUSB45" give "ttyUSB45", "COM45" gives "COM45".
    /// No folder means no outstation on that port: requests then end in TIMEOUT.
    /// </summary>
    public static unsafe class Outstation
    {
        public const string FilesVariable = "TALTATEC_DNP_FILES";
        public const string DefaultFilesRoot = "/tmp/taltatec-dnp";

        private const int SUCCESS = 0, INTERMEDIATE = 1, FAILURE = 2, TIMEOUT = 6, CANCELED = 7;
        private const ushort FileModeRead = 1, FileModeWrite = 2;

        private static readonly Dictionary<IntPtr, Channel> channels = new Dictionary<IntPtr, Channel>();
        private static readonly Dictionary<IntPtr, Session> sessions = new Dictionary<IntPtr, Session>();
        private static readonly Dictionary<IntPtr, Request> requests = new Dictionary<IntPtr, Request>();
        private static BlockingCollection<Request> queue;
        private static Thread processor;
        private static int nextId = 1;

        private sealed class Channel
        {
            public string PortName;
            public int BaudRate;
            public uint ResponseTimeout;
            public int FragmentSize;
        }

        private sealed class Session
        {
            public IntPtr Channel;
            public MDNPDataCallbacks Callbacks;
            public IntPtr Db;
        }

        private enum Kind { FromRemote, ToRemote, ColdRestart }

        private sealed class Request
        {
            public IntPtr Handle, Session;
            public Kind Kind;
            public string Local, Remote;
            public uint Timeout;
            public ResponseCallback Callback;
            public volatile bool Canceled;
        }

        public static string FilesRoot
        {
            get { return Environment.GetEnvironmentVariable(FilesVariable) ?? DefaultFilesRoot; }
        }

        /// <summary>The outstation folder for a port name as the channel config names it.</summary>
        public static string FolderForPort(string portName)
        {
            return Path.Combine(FilesRoot, Path.GetFileName(portName.TrimEnd('/', '\\')));
        }

        /// <summary>Starts the thread that carries out requests and delivers their responses, once.</summary>
        public static void InitEventProcessor()
        {
            lock (channels)
            {
                if (queue != null)
                {
                    return;
                }

                queue = new BlockingCollection<Request>();
                processor = new Thread(() =>
                {
                    foreach (Request r in queue.GetConsumingEnumerable())
                    {
                        Run(r);
                    }
                });
                processor.IsBackground = true;
                processor.Name = "DNP event processor";
                processor.Start();
            }
        }

        internal static DALLEVIKChannelStruct* OpenChannel(WinIOConfig* io, DNPCHNL_CONFIG* config)
        {
            if (io->serialIoConfig.portName[0] == 0)
            {
                return null;
            }

            // No serial port is opened here. The channel only records the port name, baud rate and
            // timeout, which pick the outstation folder and pace transfers, whereas a native DNP3
            // serial channel opens the port named in its config.
            var p = (DALLEVIKChannelStruct*)Module1.@new((uint)sizeof(DALLEVIKChannelStruct));
            lock (channels)
            {
                p->id = nextId++;
                channels[(IntPtr)p] = new Channel();
            }

            ModifyPhys(p, io);
            SetChannelConfig(p, config);
            return p;
        }

        internal static bool ModifyPhys(DALLEVIKChannelStruct* p, WinIOConfig* io)
        {
            Channel c = FindChannel(p);
            if (c == null)
            {
                return false;
            }

            int baud;
            c.PortName = Marshal.PtrToStringAnsi((IntPtr)io->serialIoConfig.portName);
            c.BaudRate = int.TryParse(Marshal.PtrToStringAnsi((IntPtr)io->serialIoConfig.baudRate), out baud) && baud > 0 ? baud : 9600;
            return true;
        }

        internal static bool SetChannelConfig(DALLEVIKChannelStruct* p, DNPCHNL_CONFIG* config)
        {
            Channel c = FindChannel(p);
            if (c == null)
            {
                return false;
            }

            c.ResponseTimeout = config->responseTimeout;
            c.FragmentSize = Math.Max(64, (int)config->rxFragmentSize);
            return true;
        }

        internal static bool CloseChannel(DALLEVIKChannelStruct* p)
        {
            lock (channels)
            {
                if (p == null || !channels.Remove((IntPtr)p))
                {
                    return false;
                }
            }

            Module1.delete(p);
            return true;
        }

        private static bool HasRequests(IntPtr session)
        {
            lock (channels)
            {
                foreach (Request r in requests.Values)
                {
                    if (r.Session == session)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        private static Channel FindChannel(DALLEVIKChannelStruct* p)
        {
            lock (channels)
            {
                Channel c;
                return channels.TryGetValue((IntPtr)p, out c) ? c : null;
            }
        }

        /// <summary>Opens a master session on a channel; the session's database is set up through its InitDB callback.</summary>
        public static DALLEVIKSessionStruct* OpenSession(DALLEVIKChannelStruct* pChannel, void* pUserHandle, MDNPDataCallbacks callbacks)
        {
            if (FindChannel(pChannel) == null)
            {
                return null;
            }

            var p = (DALLEVIKSessionStruct*)Module1.@new((uint)sizeof(DALLEVIKSessionStruct));
            var s = new Session { Channel = (IntPtr)pChannel, Callbacks = callbacks };
            lock (channels)
            {
                p->id = nextId++;
                sessions[(IntPtr)p] = s;
            }

            s.Db = (IntPtr)callbacks.InitDB(p, pUserHandle);
            return p;
        }

        /// <summary>
        /// Closes a session: its outstanding requests end as CANCELED (their last responses are
        /// delivered before this returns), then its database is closed.
        /// </summary>
        public static bool CloseSession(DALLEVIKSessionStruct* p)
        {
            Session s;
            lock (channels)
            {
                if (p == null || !sessions.TryGetValue((IntPtr)p, out s))
                {
                    return false;
                }

                foreach (Request r in requests.Values)
                {
                    if (r.Session == (IntPtr)p)
                    {
                        r.Canceled = true;
                    }
                }
            }

            var deadline = DateTime.Now.AddMinutes(1);
            while (Thread.CurrentThread != processor && DateTime.Now < deadline && HasRequests((IntPtr)p))
            {
                Thread.Sleep(10);
            }

            lock (channels)
            {
                sessions.Remove((IntPtr)p);
            }

            s.Callbacks.CloseDB((void*)s.Db);
            Module1.delete(p);
            return true;
        }

        /// <summary>Queues a request; null when the session is unknown or the event processor was never started.</summary>
        public static void* FileCopyFromRemote(DALLEVIKSessionStruct* pSession, string local, string remote, uint timeout, ResponseCallback callback)
        {
            return Queue(pSession, Kind.FromRemote, local, remote, timeout, callback);
        }

        public static void* FileCopyToRemote(DALLEVIKSessionStruct* pSession, string local, string remote, uint timeout, ResponseCallback callback)
        {
            return Queue(pSession, Kind.ToRemote, local, remote, timeout, callback);
        }

        public static void* ColdRestart(DALLEVIKSessionStruct* pSession, uint timeout, ResponseCallback callback)
        {
            return Queue(pSession, Kind.ColdRestart, null, null, timeout, callback);
        }

        public static bool Cancel(void* pRequest)
        {
            Request r;
            lock (channels)
            {
                if (!requests.TryGetValue((IntPtr)pRequest, out r))
                {
                    return false;
                }
            }

            r.Canceled = true;
            return true;
        }

        private static void* Queue(DALLEVIKSessionStruct* pSession, Kind kind, string local, string remote, uint timeout, ResponseCallback callback)
        {
            lock (channels)
            {
                if (queue == null || !sessions.ContainsKey((IntPtr)pSession))
                {
                    return null;
                }
            }

            var r = new Request { Session = (IntPtr)pSession, Kind = kind, Local = local, Remote = remote, Timeout = timeout, Callback = callback };
            lock (channels)
            {
                r.Handle = (IntPtr)nextId++;
                requests[r.Handle] = r;
            }

            queue.Add(r);
            return (void*)r.Handle;
        }

        private static void Run(Request r)
        {
            Session s;
            Channel c;
            lock (channels)
            {
                sessions.TryGetValue(r.Session, out s);
                c = s == null ? null : FindChannelLocked(s.Channel);
            }

            int status;
            var started = DateTime.Now;
            try
            {
                if (s == null || c == null)
                {
                    status = FAILURE;
                }
                else if (!Directory.Exists(FolderForPort(c.PortName)))
                {
                    status = WaitForNoAnswer(r, c);
                }
                else if (r.Kind == Kind.FromRemote)
                {
                    status = CopyFromRemote(r, s, c);
                }
                else if (r.Kind == Kind.ToRemote)
                {
                    status = CopyToRemote(r, s, c);
                }
                else
                {
                    // A cold restart sends nothing here. Once the port's folder exists, it ends at
                    // once as SUCCESS, or as CANCELED if it was already canceled, while a DNP3
                    // master sends a cold-restart request and waits for the outstation's response.
                    status = r.Canceled ? CANCELED : SUCCESS;
                }
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("DNP request failed: {0}", e);
                status = FAILURE;
            }

            try
            {
                Respond(r, status, true, started);
            }
            finally
            {
                lock (channels)
                {
                    requests.Remove(r.Handle);
                }
            }
        }

        private static Channel FindChannelLocked(IntPtr p)
        {
            Channel c;
            return channels.TryGetValue(p, out c) ? c : null;
        }

        private static int WaitForNoAnswer(Request r, Channel c)
        {
            var deadline = DateTime.Now.AddMilliseconds(r.Timeout != 0 ? r.Timeout : c.ResponseTimeout);
            while (DateTime.Now < deadline)
            {
                if (r.Canceled)
                {
                    return CANCELED;
                }

                Thread.Sleep(20);
            }

            return TIMEOUT;
        }

        /// <summary>Time the bytes take on the serial line (10 bits a character), which is also when a cancel can land.</summary>
        private static void Pace(Channel c, int bytes)
        {
            Thread.Sleep(Math.Max(1, bytes * 10 * 1000 / c.BaudRate));
        }

        private static int CopyFromRemote(Request r, Session s, Channel c)
        {
            string remotePath = Path.Combine(FolderForPort(c.PortName), r.Remote);
            if (!File.Exists(remotePath))
            {
                return FAILURE;
            }

            byte[] content;
            using (var f = new FileStream(remotePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                content = new byte[f.Length];
                f.Read(content, 0, content.Length);
            }

            IntPtr name = Marshal.StringToHGlobalAnsi(r.Local);
            try
            {
                if (!s.Callbacks.OpenLocalFile((void*)s.Db, (sbyte*)name, FileModeWrite))
                {
                    return FAILURE;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }

            int block = c.FragmentSize - 16;
            var started = DateTime.Now;
            try
            {
                for (int offset = 0, n = 0; offset < content.Length || n == 0; offset += block, n++)
                {
                    if (r.Canceled)
                    {
                        return CANCELED;
                    }

                    int count = Math.Min(block, content.Length - offset);
                    Pace(c, count);
                    bool last = offset + count >= content.Length;
                    fixed (byte* p = content)
                    {
                        if (!s.Callbacks.StoreFileData((void*)s.Db, (uint)r.Session, (uint)n, last, (ushort)count, p + offset))
                        {
                            return FAILURE;
                        }
                    }

                    Respond(r, INTERMEDIATE, false, started);
                }
            }
            finally
            {
                s.Callbacks.CloseLocalFile((void*)s.Db);
            }

            return SUCCESS;
        }

        private static int CopyToRemote(Request r, Session s, Channel c)
        {
            IntPtr name = Marshal.StringToHGlobalAnsi(r.Local);
            try
            {
                if (!s.Callbacks.OpenLocalFile((void*)s.Db, (sbyte*)name, FileModeRead))
                {
                    return FAILURE;
                }
            }
            finally
            {
                Marshal.FreeHGlobal(name);
            }

            string remotePath = Path.Combine(FolderForPort(c.PortName), r.Remote);
            string partPath = remotePath + ".part";
            var buffer = new byte[c.FragmentSize - 16];
            var started = DateTime.Now;
            try
            {
                using (var f = new FileStream(partPath, FileMode.Create, FileAccess.Write))
                {
                    bool last;
                    do
                    {
                        if (r.Canceled)
                        {
                            return CANCELED;
                        }

                        int count = NativeMethods.ReadLocalFile((void*)s.Db, buffer, out last);
                        Pace(c, count);
                        f.Write(buffer, 0, count);
                        Respond(r, INTERMEDIATE, false, started);
                    }
                    while (!last);
                }

                File.Copy(partPath, remotePath, true);
                return SUCCESS;
            }
            finally
            {
                File.Delete(partPath);
                s.Callbacks.CloseLocalFile((void*)s.Db);
            }
        }

        private static void Respond(Request r, int status, bool last, DateTime started)
        {
            DNPChannelResponseStruct response;
            response.pSession = (DALLEVIKSessionStruct*)r.Session;
            response.pRxData = null;
            response.status = status;
            response.responseTime = (uint)(DateTime.Now - started).TotalMilliseconds;
            response.last = (byte)(last ? 1 : 0);
            try
            {
                r.Callback(&response);
            }
            catch (Exception e)
            {
                System.Diagnostics.Trace.TraceError("DNP response handler failed: {0}", e);
            }
        }
    }
}
