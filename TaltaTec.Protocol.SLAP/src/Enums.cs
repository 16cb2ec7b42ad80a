/*
 * Defines the integer codes the SLAP protocol layer uses for an instrument's clock state, its
 * product type, the result of a recorder operation and the progress of a recorder job. Each enum
 * gives some of its values several names. Because aliased names share one number, the names cannot
 * be told apart at run time, and ToString on such a value may return any of its names.
 */
namespace TaltaTec.Protocol.SLAP
{
    public enum InstrumentClockStatus : int
    {
        /// <summary>
        /// Zero is the default value of the enum, so a field that was never assigned reads as
        /// Unknown.
        /// </summary>
        Unknown = 0,
        LoggingClockSynchronized = 1,
        LoggingClockSet = 2,
        LoggingClockUnset = 3,
        OlderVarcorder1 = 4,
        OlderVarcorder2 = 5,

        // The names TaltaTec.Core and TaltaTec use for the same states.
        Synchronized = LoggingClockSynchronized,
        Set = LoggingClockSet,
        Unset = LoggingClockUnset,
        Varcorder8 = OlderVarcorder1,
        Varcorder6 = OlderVarcorder2
    }

    public enum InstrumentType : int
    {
        Release = 20,
        Varcorder = 910,
        Amcorder = 920,
        /// <summary>
        /// None is zero, so a default InstrumentType reads as None or Unknown rather than as a real
        /// product.
        /// </summary>
        None = 0,
        Voltcorder = 930,
        TMS = 1000,

        // The names TaltaTec.Core and TaltaTec use for the same products.
        Unknown = None,
        InstrumentType_Varcorder = Varcorder,
        Varcorder9100 = Varcorder,
        VARCORDER = Varcorder,
        InstrumentType_Amcorder = Amcorder,
        Amcorder5Amp = Amcorder,
        Amcorder9200 = Amcorder,
        Tms = TMS,
        TmsRecorder = TMS
    }

    public enum RecorderResultCode : int
    {
        Ok = 0,
        OkEmpty = 1,
        OkFull = 2,
        No = 3,
        Cancel = 4,
        Corrupted = 100,
        /// <summary>
        /// The hexadecimal codes continue on from Corrupted: 0x65 is 101, 0x66 is 102 and 0x67 is
        /// 103.
        /// </summary>
        NewerRelease = 0x65,
        OldStyle = 0x66,
        WrongSpreadsheet = 0x67,
    }

    public enum RecorderStatusCode : int
    {
        /// <summary>
        /// TimedOut and Unknown are negative, so they stay apart from the codes that start at zero.
        /// </summary>
        TimedOut = -2,
        Unknown = -1,
        Working = 0,
        Success = 1,
        BadIndex = 2,
        Cancel = 3,
        Unsupported = 4,
        NotReady = 5,
        BadSerialPort = 6,
        CommunicationComplete = 7,
        Nak = 8,
        Downloading = 9,
        WrongHandle = 10,
        UnsupportedCmd = 11,
        BadReadings = 12,
        IncompatableComponents = 13,
        WrongSpreadsheet = 14,
        NoCurrent = 15,

        // The names TaltaTec.Core and TaltaTec use for the same states (TaltaTec.Protocol.SLAP.Imp reports 0 and 9 while a job runs).
        RecorderStatusReady = Success,
        RECORDER_SUCCESS = Success,
        RecorderStatusPreparingData = Working,
        /// <summary>
        /// Idle, Connecting and RecorderStatusPreparingData all equal Working, which is 0, so a
        /// status of 0 cannot show which of them was meant.
        /// </summary>
        Idle = Working,
        Connecting = Working,
        RecorderStatusTransferringData = Downloading,
        RecorderStatusCanceling = Cancel,
        Canceled = Cancel,
        Cancelled = Cancel,
        RecorderStatusError = Unknown,
        Error = Unknown,
        RecorderStatusTimedOut = TimedOut,
        NoData = BadReadings,
    }
}
