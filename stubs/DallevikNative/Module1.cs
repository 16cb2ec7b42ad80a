// Stand-in for the native layer's memory, string, time and simulated-point helpers (Module1, MDNPChnl, DALLEVIKAppCbk).
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DALLEVIK.SCL
{
    public static unsafe class Module1
    {
        private static readonly Dictionary<IntPtr, TimeSpan> sessionClocks = new Dictionary<IntPtr, TimeSpan>();
        private static TimeSpan targetClockOffset = TimeSpan.Zero;
        private static readonly DateTime Epoch70 = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Zeroed native memory, like the native operator new of the library's structs.</summary>
        public static void* @new(uint size)
        {
            IntPtr p = Marshal.AllocHGlobal((int)size);
            for (uint i = 0; i < size; i++)
            {
                ((byte*)p)[i] = 0;
            }

            return (void*)p;
        }

        public static void delete(void* p)
        {
            if (p != null)
            {
                Marshal.FreeHGlobal((IntPtr)p);
            }
        }

        /// <summary>C strncpy: copies up to n bytes and pads with zeros after the source's end.</summary>
        public static sbyte* strncpy(sbyte* dest, sbyte* src, uint n)
        {
            uint i = 0;
            for (; i < n && src[i] != 0; i++)
            {
                dest[i] = src[i];
            }

            for (; i < n; i++)
            {
                dest[i] = 0;
            }

            return dest;
        }

        internal static void ToNative(DateTime t, DALLEVIKDateTime* p)
        {
            p->mSecsAndSecs = (ushort)(t.Second * 1000 + t.Millisecond);
            p->minutes = (byte)t.Minute;
            p->hour = (byte)t.Hour;
            p->dayOfWeek = (byte)(t.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)t.DayOfWeek);
            p->dayOfMonth = (byte)t.Day;
            p->month = (byte)t.Month;
            p->year = (ushort)t.Year;
            p->dstInEffect = (byte)(t.Kind == DateTimeKind.Local && t.IsDaylightSavingTime() ? 1 : 0);
            p->invalid = 0;
            p->genuineTime = 1;
        }

        internal static DateTime FromNative(DALLEVIKDateTime* p)
        {
            return new DateTime(p->year, p->month, p->dayOfMonth, p->hour, p->minutes, p->mSecsAndSecs / 1000, p->mSecsAndSecs % 1000);
        }

        public static void WinIoTarg_getDateTime(DALLEVIKDateTime* p)
        {
            ToNative(DateTime.Now + targetClockOffset, p);
        }

        public static void WinIoTarg_getUTCDateTime(DALLEVIKDateTime* p)
        {
            ToNative(DateTime.UtcNow + targetClockOffset, p);
        }

        /// <summary>The stand-in never sets the machine clock: it keeps the offset to the time asked for.</summary>
        public static bool WinIoTarg_setDateTime(DALLEVIKDateTime* p)
        {
            targetClockOffset = FromNative(p) - DateTime.Now;
            return true;
        }

        public static bool WinIoTarg_setUTCDateTime(DALLEVIKDateTime* p)
        {
            targetClockOffset = FromNative(p) - DateTime.UtcNow;
            return true;
        }

        public static void* WinIoTarg_CreateSessionTimeObject(DALLEVIKDateTime* p)
        {
            void* handle = @new(1);
            WinIoTarg_SetSessionDateTime(handle, p);
            return handle;
        }

        public static void WinIoTarg_SetSessionDateTime(void* handle, DALLEVIKDateTime* p)
        {
            lock (sessionClocks)
            {
                sessionClocks[(IntPtr)handle] = FromNative(p) - DateTime.Now;
            }
        }

        public static void WinIoTarg_GetSessionDateTime(void* handle, DALLEVIKDateTime* p)
        {
            lock (sessionClocks)
            {
                ToNative(DateTime.Now + sessionClocks[(IntPtr)handle], p);
            }
        }

        public static void WinIoTarg_DeleteSessionTimeObject(void* handle)
        {
            lock (sessionClocks)
            {
                sessionClocks.Remove((IntPtr)handle);
            }

            delete(handle);
        }

        public static void tmwdtime_addOffset(DALLEVIKDateTime* p, ushort milliseconds)
        {
            ToNative(FromNative(p).AddMilliseconds(milliseconds), p);
        }

        public static void dnpdtime_msSince70ToDateTime(DALLEVIKDateTime* p, DALLEVIKTypesMsSince70* ms)
        {
            ulong total = ((ulong)ms->MostSignificant << 16) | ms->LeastSignificant;
            ToNative(Epoch70.AddMilliseconds(total), p);
        }

        public static byte tmwsim_getFlags(TMWSIMPointStruct* p)
        {
            return p->flags;
        }

        public static void tmwsim_setFlags(TMWSIMPointStruct* p, byte flags, DALLEVIKDefsChangeReason reason)
        {
            p->flags = flags;
        }

        public static sbyte* tmwsim_getDescription(TMWSIMPointStruct* p)
        {
            return (sbyte*)p->pDescription;
        }

        /// <summary>Keeps its own copy of the description; the caller frees its buffer right after.</summary>
        public static void tmwsim_setDescription(TMWSIMPointStruct* p, sbyte* description)
        {
            delete(p->pDescription);
            p->pDescription = (void*)Marshal.StringToHGlobalAnsi(Marshal.PtrToStringAnsi((IntPtr)description));
        }

        public static byte tmwsim_getTestingMode(TMWSIMPointStruct* p)
        {
            return p->testingMode;
        }

        public static void tmwsim_setTestingMode(TMWSIMPointStruct* p, byte mode)
        {
            p->testingMode = mode;
        }

        /// <summary>The stand-in raises no point events, so there is no callback to keep; clearing it is all it asks.</summary>
        public static void tmwsim_setCallbackFunc(TMWSIMPointStruct* p, int callback, int callbackParam)
        {
        }

        /// <summary>A table is a pointer to a native array: [count, point0, point1, ...] (pointer-sized slots).</summary>
        public static TMWSIMPointStruct* tmwsim_tableGetFirstPoint(_dallevikTree** table)
        {
            return TableAt(table, 0);
        }

        public static TMWSIMPointStruct* tmwsim_tableGetLastPoint(_dallevikTree** table)
        {
            return TableAt(table, TableCount(table) - 1);
        }

        public static TMWSIMPointStruct* tmwsim_tableGetNextPoint(_dallevikTree** table, TMWSIMPointStruct* point)
        {
            long count = TableCount(table);
            for (long i = 0; i < count; i++)
            {
                if (TableAt(table, i) == point)
                {
                    return TableAt(table, i + 1);
                }
            }

            return null;
        }

        private static long TableCount(_dallevikTree** table)
        {
            return *table == null ? 0 : *(long*)*table;
        }

        private static TMWSIMPointStruct* TableAt(_dallevikTree** table, long i)
        {
            if (i < 0 || i >= TableCount(table))
            {
                return null;
            }

            return ((TMWSIMPointStruct**)*table)[i + 1];
        }
    }

    public static unsafe class MDNPChnl
    {
        public static void delete(void* p)
        {
            Module1.delete(p);
        }

        public static sbyte* strncpy(sbyte* dest, sbyte* src, uint n)
        {
            return Module1.strncpy(dest, src, n);
        }

        /// <summary>The native defaults of a DNP3 master channel on a serial line.</summary>
        public static void dnpchnl_initConfig(DNPCHNL_CONFIG* chnl, dnptprtConfig* tprt, dnplinkConfig* link, tmwphysConfig* phys)
        {
            chnl->responseTimeout = 20000;
            chnl->rxFragmentSize = 2048;
            chnl->txFragmentSize = 2048;
            chnl->maxQSize = 0;
            link->cnfmMode = 0;
            link->cnfmTimeout = 2000;
            link->rxFrameTimeout = 15000;
            link->retries = 3;
            link->networkType = 0;
            link->rxFrameSize = 292;
            link->txFrameSize = 292;
            phys->active = 1;
            phys->rxBufSize = 8192;
        }

        public static DALLEVIKChannelStruct* dnpchnl_openChannel(WinIOConfig* io, DNPCHNL_CONFIG* chnl, dnptprtConfig* tprt, dnplinkConfig* link, tmwphysConfig* phys)
        {
            return Outstation.OpenChannel(io, chnl);
        }

        public static bool dnpchnl_setChannelConfig(void* pChannel, DNPCHNL_CONFIG* chnl, dnptprtConfig* tprt, dnplinkConfig* link, tmwphysConfig* phys)
        {
            return Outstation.SetChannelConfig((DALLEVIKChannelStruct*)pChannel, chnl);
        }

        public static bool dnpchnl_closeChannel(void* pChannel)
        {
            return Outstation.CloseChannel((DALLEVIKChannelStruct*)pChannel);
        }
    }

    public static unsafe class DALLEVIKAppCbk
    {
        public static bool tmwphys_modifyPhys(void* pChannel, void* ioConfig, DALLEVIKTargConfigStruct* targConfig)
        {
            return Outstation.ModifyPhys((DALLEVIKChannelStruct*)pChannel, (WinIOConfig*)ioConfig);
        }
    }
}
