// Stand-in for the native master simulated database (mdnpsim_*) and simulated file store (mdnpfsim_*) that DALLEVIK.SCL's MDNPDatabase calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using DALLEVIK.SCL;

public static unsafe class NativeMethods
{
    private sealed class SimDb
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>();
        public readonly Dictionary<string, List<byte[]>> Elements = new Dictionary<string, List<byte[]>>();
        public readonly List<IntPtr> Handed = new List<IntPtr>();
        public FileStream LocalFile;
        public uint FileAuthKey;
        public bool NextRcvdIsCritical;
    }

    private static readonly Dictionary<IntPtr, SimDb> dbs = new Dictionary<IntPtr, SimDb>();

    private static SimDb Db(void* h)
    {
        lock (dbs)
        {
            return dbs[(IntPtr)h];
        }
    }

    private static bool Put(void* h, string kind, ushort point, object value)
    {
        SimDb db = Db(h);
        lock (db)
        {
            db.Values[kind + ":" + point] = value;
        }

        return true;
    }

    private static void PutElem(void* h, string kind, ushort point, int index, void* p, int size)
    {
        var bytes = new byte[size];
        Marshal.Copy((IntPtr)p, bytes, 0, size);
        SimDb db = Db(h);
        lock (db)
        {
            List<byte[]> list;
            if (!db.Elements.TryGetValue(kind + ":" + point, out list))
            {
                db.Elements[kind + ":" + point] = list = new List<byte[]>();
            }

            while (list.Count <= index)
            {
                list.Add(new byte[size]);
            }

            list[index] = bytes;
        }
    }

    /// <summary>A native copy of a point's elements, valid until the database closes.</summary>
    private static void* GetElems(void* h, string kind, ushort point, byte* pNumberElems, int size)
    {
        SimDb db = Db(h);
        lock (db)
        {
            List<byte[]> list;
            if (!db.Elements.TryGetValue(kind + ":" + point, out list) || list.Count == 0)
            {
                *pNumberElems = 0;
                return null;
            }

            IntPtr p = Marshal.AllocHGlobal(size * list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                Marshal.Copy(list[i], 0, p + i * size, size);
            }

            db.Handed.Add(p);
            *pNumberElems = (byte)list.Count;
            return (void*)p;
        }
    }

    private static ushort Quantity(void* h, string kind)
    {
        SimDb db = Db(h);
        lock (db)
        {
            int n = 0;
            foreach (string key in db.Elements.Keys)
            {
                if (key.StartsWith(kind + ":"))
                {
                    n++;
                }
            }

            return (ushort)n;
        }
    }

    public static void* mdnpsim_init(DALLEVIKSessionStruct* pSession)
    {
        var p = (MDNPSimDatabaseStruct*)Module1.@new((uint)sizeof(MDNPSimDatabaseStruct));
        p->pSession = pSession;
        lock (dbs)
        {
            dbs[(IntPtr)p] = new SimDb();
        }

        return p;
    }

    public static void mdnpsim_close(void* h)
    {
        SimDb db;
        lock (dbs)
        {
            db = dbs[(IntPtr)h];
            dbs.Remove((IntPtr)h);
        }

        if (db.LocalFile != null)
        {
            db.LocalFile.Dispose();
        }

        foreach (IntPtr p in db.Handed)
        {
            Marshal.FreeHGlobal(p);
        }

        Module1.delete(h);
    }

    public static void mdnpsim_storeReadTime(void* h, DALLEVIKDateTime* t) { Put(h, "readTime", 0, *t); }
    public static bool mdnpsim_storeBinaryInput(void* h, ushort point, bool value, byte flags, DALLEVIKDateTime* t) { return Put(h, "BI", point, value); }
    public static bool mdnpsim_storeDoubleInput(void* h, ushort point, byte flags, DALLEVIKDateTime* t) { return Put(h, "DBI", point, flags); }
    public static bool mdnpsim_storeBinaryOutput(void* h, ushort point, bool value, byte flags, DALLEVIKDateTime* t) { return Put(h, "BO", point, value); }
    public static bool mdnpsim_storeBinaryCounter(void* h, ushort point, uint value, byte flags, DALLEVIKDateTime* t) { return Put(h, "CNTR", point, value); }
    public static bool mdnpsim_storeFrozenCounter(void* h, ushort point, uint value, byte flags, DALLEVIKDateTime* t) { return Put(h, "FCNTR", point, value); }
    public static bool mdnpsim_storeAnalogInput(void* h, ushort point, DALLEVIKAnalogValue* v, byte flags, DALLEVIKDateTime* t) { return Put(h, "AI", point, *v); }
    public static bool mdnpsim_storeAnalogInputDeadband(void* h, ushort point, DALLEVIKAnalogValue* v) { return Put(h, "AIDB", point, *v); }
    public static bool mdnpsim_storeAnalogOutput(void* h, ushort point, DALLEVIKAnalogValue* v, byte flags, DALLEVIKDateTime* t) { return Put(h, "AO", point, *v); }
    public static void mdnpsim_storeRestartTime(void* h, uint time) { Put(h, "restartTime", 0, time); }
    public static bool mdnpsim_storeString(void* h, ushort point, byte* buf, byte len) { return Put(h, "STR", point, Marshal.PtrToStringAnsi((IntPtr)buf, len)); }
    public static bool mdnpsim_storeVirtualTerminal(void* h, ushort point, byte* buf, byte len) { return Put(h, "VTERM", point, Marshal.PtrToStringAnsi((IntPtr)buf, len)); }
    public static void mdnpsim_storeDeviceAttribute(void* h, ushort point, byte variation, DNPDATA_ATTRIBUTE_VALUE* v) { Put(h, "ATTR" + variation, point, *v); }
    public static void mdnpsim_storeDeviceAttrProperty(void* h, ushort point, byte variation, byte property) { Put(h, "ATTRPROP" + variation, point, property); }

    public static ushort mdnpsim_datasetProtoQuantity(void* h) { return Quantity(h, "PROTO"); }
    public static ushort mdnpsim_datasetProtoSlaveQty(void* h) { return Quantity(h, "PROTO"); }
    public static void mdnpsim_storeDatasetProtoUUID(void* h, ushort point, byte* uuid, bool fromSlave) { PutElem(h, "UUID", point, 0, uuid, 16); }
    public static void mdnpsim_storeDatasetProto(void* h, ushort point, byte index, DNPDATA_DATASET_DESCR_ELEM* e) { PutElem(h, "PROTO", point, index, e, sizeof(DNPDATA_DATASET_DESCR_ELEM)); }

    public static bool mdnpsim_datasetProtoGetID(void* h, byte* uuid, ushort* pPointNum)
    {
        SimDb db = Db(h);
        lock (db)
        {
            foreach (KeyValuePair<string, List<byte[]>> e in db.Elements)
            {
                if (!e.Key.StartsWith("UUID:"))
                {
                    continue;
                }

                int i = 0;
                while (i < 16 && e.Value[0][i] == uuid[i])
                {
                    i++;
                }

                if (i == 16)
                {
                    *pPointNum = ushort.Parse(e.Key.Substring(5));
                    return true;
                }
            }
        }

        return false;
    }

    public static DNPDATA_DATASET_DESCR_ELEM* mdnpsim_datasetProtoGet(void* h, ushort point, byte* pNumberElems, byte* uuid)
    {
        byte n;
        byte* id = (byte*)GetElems(h, "UUID", point, &n, 16);
        for (int i = 0; id != null && i < 16; i++)
        {
            uuid[i] = id[i];
        }

        return (DNPDATA_DATASET_DESCR_ELEM*)GetElems(h, "PROTO", point, pNumberElems, sizeof(DNPDATA_DATASET_DESCR_ELEM));
    }

    public static ushort mdnpsim_datasetDescrQuantity(void* h) { return Quantity(h, "DESCR"); }
    public static ushort mdnpsim_datasetDescrSlaveQty(void* h) { return Quantity(h, "DESCR"); }
    public static void mdnpsim_storeDatasetDescrCont(void* h, ushort point, byte index, DNPDATA_DATASET_DESCR_ELEM* e, bool fromSlave) { PutElem(h, "DESCR", point, index, e, sizeof(DNPDATA_DATASET_DESCR_ELEM)); }
    public static void mdnpsim_storeDatasetDescrChars(void* h, ushort point, byte value) { Put(h, "DESCRCHARS", point, value); }
    public static void mdnpsim_storeDatasetDescrIndex(void* h, ushort point, byte index, DNPDATA_DATASET_DESCR_INDEX* e, bool fromSlave) { PutElem(h, "DESCRINDEX", point, index, e, sizeof(DNPDATA_DATASET_DESCR_INDEX)); }
    public static DNPDATA_DATASET_DESCR_INDEX* mdnpsim_datasetDescrGetIndex(void* h, ushort point, byte* pNumberElems) { return (DNPDATA_DATASET_DESCR_INDEX*)GetElems(h, "DESCRINDEX", point, pNumberElems, sizeof(DNPDATA_DATASET_DESCR_INDEX)); }
    public static DNPDATA_DATASET_DESCR_ELEM* mdnpsim_datasetDescrGetCont(void* h, ushort point, byte* pNumberElems) { return (DNPDATA_DATASET_DESCR_ELEM*)GetElems(h, "DESCR", point, pNumberElems, sizeof(DNPDATA_DATASET_DESCR_ELEM)); }
    public static void mdnpsim_storeDataset(void* h, ushort point, byte index, DNPDATA_DATASET_VALUE* v) { PutElem(h, "DATASET", point, index, v, sizeof(DNPDATA_DATASET_VALUE)); }
    public static void mdnpsim_storeDatasetTime(void* h, ushort point, DALLEVIKDateTime* t) { PutElem(h, "DATASETTIME", point, 0, t, sizeof(DALLEVIKDateTime)); }

    public static DNPDATA_DATASET_VALUE* mdnpsim_datasetGet(void* h, ushort point, byte* pNumberElems, DALLEVIKDateTime* t)
    {
        byte n;
        var time = (DALLEVIKDateTime*)GetElems(h, "DATASETTIME", point, &n, sizeof(DALLEVIKDateTime));
        if (time != null)
        {
            *t = *time;
        }

        return (DNPDATA_DATASET_VALUE*)GetElems(h, "DATASET", point, pNumberElems, sizeof(DNPDATA_DATASET_VALUE));
    }

    public static bool mdnpsim_getNextRcvdIsCritical(void* h) { return Db(h).NextRcvdIsCritical; }
    public static void mdnpsim_setNextRcvdIsCritical(void* h, bool value) { Db(h).NextRcvdIsCritical = value; }

    public static bool mdnpfsim_storeFileAuthKey(void* h, uint authKey)
    {
        Db(h).FileAuthKey = authKey;
        return true;
    }

    public static uint mdnpfsim_getFileAuthKey(void* h) { return Db(h).FileAuthKey; }

    public static bool mdnpfsim_storeFileStatus(void* h, uint handle, uint fileSize, ushort maxBlockSize, ushort requestId, byte status, ushort nOptionalChars, sbyte* pOptionalChars)
    {
        return Put(h, "FILESTATUS", 0, status) && status == 0;
    }

    public static bool mdnpfsim_storeFileDataStatus(void* h, uint handle, uint blockNumber, bool lastBlockFlag, byte status, ushort nOptionalChars, sbyte* pOptionalChars)
    {
        return Put(h, "FILEDATASTATUS", 0, status) && status == 0;
    }

    public static bool mdnpfsim_storeFileInfo(void* h, ushort fileType, uint fileSize, DALLEVIKDateTime* pCreationTime, ushort permissions, sbyte* pFileName)
    {
        return Put(h, "FILEINFO:" + new string(pFileName), 0, fileSize);
    }

    /// <summary>Opens the master's local file: mode 1 reads it, 2 creates it, 3 appends; others may read it while it is written.</summary>
    public static bool mdnpfsim_openLocalFile(void* h, sbyte* pLocalFileName, ushort fileMode)
    {
        SimDb db = Db(h);
        if (db.LocalFile != null)
        {
            return false;
        }

        try
        {
            string name = new string(pLocalFileName);
            db.LocalFile = fileMode == 1
                ? new FileStream(name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)
                : new FileStream(name, fileMode == 3 ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
            return true;
        }
        catch (IOException)
        {
            return false;
        }
        catch (UnauthorizedAccessException)
        {
            return false;
        }
    }

    /// <summary>Writes a block and flushes it, so a reader of the local file sees it before the next response.</summary>
    public static bool mdnpfsim_storeFileData(void* h, uint handle, uint blockNumber, bool lastBlockFlag, ushort nBytes, byte* pData)
    {
        FileStream f = Db(h).LocalFile;
        if (f == null || !f.CanWrite)
        {
            return false;
        }

        var bytes = new byte[nBytes];
        if (nBytes > 0)
        {
            Marshal.Copy((IntPtr)pData, bytes, 0, nBytes);
        }

        f.Write(bytes, 0, nBytes);
        f.Flush();
        return true;
    }

    /// <summary>Reads the next block of a local file opened for reading (upload).</summary>
    public static int ReadLocalFile(void* h, byte[] buffer, out bool last)
    {
        FileStream f = Db(h).LocalFile;
        int n = f.Read(buffer, 0, buffer.Length);
        last = f.Position >= f.Length;
        return n;
    }

    public static bool mdnpfsim_closeLocalFile(void* h)
    {
        SimDb db = Db(h);
        if (db.LocalFile == null)
        {
            return false;
        }

        db.LocalFile.Dispose();
        db.LocalFile = null;
        return true;
    }
}
