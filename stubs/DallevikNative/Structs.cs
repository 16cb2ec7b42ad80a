// Stand-in for the native DNP3 layer's structs: only the fields that built DALLEVIK.SCL files read or write.
using System.Runtime.InteropServices;

namespace DALLEVIK.SCL
{
    public struct DALLEVIKChannelStruct { public int id; }
    public struct DALLEVIKSessionStruct { public int id; }
    public struct DALLEVIKSectorStruct { public int id; }
    public struct _dallevikTree { public int pRoot; }
    public struct dnptprtConfig { public int reserved; }
    public struct DNPDATA_DATASET_DESCR_INDEX { public byte pointType; public ushort pointIndex; }

    public unsafe struct tmwphysConfig
    {
        public byte active;
        public ushort rxBufSize;
        public ushort firstCharWait;
        public byte monitorMode;
    }

    public struct DALLEVIKTargConfigStruct { public ushort mbNumCharTimesBtwnFramesSerRTU; }

    public unsafe struct SerialIoConfig
    {
        public fixed sbyte portName[256];
        public fixed sbyte baudRate[256];
        public int bits, stopBits, parity, portMode, dtrMode, rtsMode;
        public fixed sbyte channelName[256];
        public byte disabled;
    }

    public unsafe struct TcpIoConfig
    {
        public fixed sbyte channelName[256];
        public fixed sbyte remoteIPAddress[256];
        public fixed sbyte localIPAddress[256];
        public ushort ipPort;
        public int tcpMode;
        public int tcpConnectTimeout;
        public byte disconnectOnNewSyn;
    }

    public unsafe struct TcpNetConfig
    {
        public int role;
        public ushort dualEndPointIpPort;
        public fixed sbyte udpBroadcastAddress[256];
        public ushort localUDPport, destUDPport, initUnsolUDPport;
        public byte validateUDPAddress;
    }

    public unsafe struct SslTlsConfig
    {
        public byte enabled, verifyClient;
        public fixed sbyte credentialsFile[256];
        public fixed sbyte privateKeyPassword[256];
        public fixed sbyte certAuthFile[256];
    }

    public unsafe struct WinIOConfig
    {
        public int type;
        public int ioHandle;
        public int ioHandleLen;
        public int connectDelay;
        public byte forceDisconnected;
        public fixed sbyte dualEndPointIPAddress[256];
        public ushort dualEndPointIPPort;
        public byte winMONMode, winMONCommandInput;
        public sbyte winMONInterface;
        public fixed sbyte winMONInterfaceDescr[256];
        public fixed sbyte winMONChannelName[256];
        public SerialIoConfig serialIoConfig;
        public TcpIoConfig tcpConfig;
        public TcpNetConfig tcp;
        public SslTlsConfig sslTlsConfig;
    }

    public struct DNPCHNL_CONFIG
    {
        public uint responseTimeout;
        public ushort rxFragmentSize, txFragmentSize, maxQSize;
    }

    public struct dnplinkConfig
    {
        public int cnfmMode;
        public uint cnfmTimeout;
        public uint rxFrameTimeout;
        public byte retries;
        public byte broadcastEnabled;
        public int networkType;
        public ushort rxFrameSize, txFrameSize;
    }

    public unsafe struct DALLEVIKSessionTxDataStruct
    {
        public ushort maxOutputSize;
        public ushort msgLength;
        public byte* pMsgTxBuf;
    }

    public unsafe struct DALLEVIKSessionRxDataStruct
    {
        public ushort msgLength;
        public uint firstByteTime;
        public byte* pMsgRxData;
        public byte* pApplicationData;
    }

    public unsafe struct DNPChannelResponseStruct
    {
        public DALLEVIKSessionStruct* pSession;
        public DALLEVIKSessionRxDataStruct* pRxData;
        public int status;
        public uint responseTime;
        public byte last;
    }

    [StructLayout(LayoutKind.Explicit, Size = 24)]
    public struct DALLEVIKDateTime
    {
        [FieldOffset(0)] public ushort mSecsAndSecs;
        [FieldOffset(2)] public byte minutes;
        [FieldOffset(3)] public byte hour;
        [FieldOffset(4)] public byte dayOfWeek;
        [FieldOffset(5)] public byte dayOfMonth;
        [FieldOffset(6)] public byte month;
        [FieldOffset(8)] public ushort year;
        [FieldOffset(10)] public byte dstInEffect;
        [FieldOffset(11)] public byte invalid;
        [FieldOffset(12)] public byte genuineTime;
        [FieldOffset(16)] public int qualifier;
    }

    public struct DALLEVIKTypesMsSince70
    {
        public uint MostSignificant;
        public ushort LeastSignificant;
    }

    public struct AnalogPair { public float waypoint_value; public float state_number; }
    public struct AnalogDoublePair { public double waypoint_value; public double state_number; }

    [StructLayout(LayoutKind.Explicit)]
    public struct AnalogValueUnion
    {
        [FieldOffset(0)] public double doubleValue;
        [FieldOffset(0)] public float floatValue;
        [FieldOffset(0)] public sbyte charValue;
        [FieldOffset(0)] public byte ucharValue;
        [FieldOffset(0)] public short shortValue;
        [FieldOffset(0)] public ushort ushortValue;
        [FieldOffset(0)] public int longValue;
        [FieldOffset(0)] public uint ulongValue;
        [FieldOffset(0)] public AnalogPair floatPairValue;
        [FieldOffset(0)] public AnalogDoublePair doublePairValue;
    }

    public struct DALLEVIKAnalogValue
    {
        public int type;
        public AnalogValueUnion analogValue;
    }

    /// <summary>A simulated point: +12 holds the managed handle, +44 the group mask, +184 an embedded date/time.</summary>
    [StructLayout(LayoutKind.Explicit, Size = 224)]
    public unsafe struct TMWSIMPointStruct
    {
        [FieldOffset(0)] public void* pPointData;
        [FieldOffset(8)] public byte flags;
        [FieldOffset(12)] public int managedHandle;
        [FieldOffset(16)] public void* pDescription;
        [FieldOffset(24)] public byte testingMode;
        [FieldOffset(44)] public int groupMask;
        [FieldOffset(184)] public DALLEVIKDateTime timeStamp;
    }

    public unsafe struct MDNPSimDatabaseStruct
    {
        public void* pUserHandle;
        public ushort maxTotalAIs;
        public int dbHandle;
        public DALLEVIKSessionStruct* pSession;
    }

    public unsafe struct DNPDATA_ATTRIBUTE_VALUE
    {
        public int DataType;
        public uint UIntValue;
        public int IntValue;
        public float FloatValue;
        public double DoubleValue;
        public byte* StringValue;
        public byte Length;
    }

    public unsafe struct DNPDATA_DATASET_DESCR_ELEM
    {
        public int dataType;
        public int descrType;
        public byte maxLength;
        public byte* value;
        public byte valueLength;
    }

    public unsafe struct DNPDATA_DATASET_VALUE
    {
        public int dataType;
        public byte* value;
        public byte valueLength;
    }

    public unsafe struct dnpauth_key
    {
        public fixed byte value[64];
        public byte length;
    }
}
