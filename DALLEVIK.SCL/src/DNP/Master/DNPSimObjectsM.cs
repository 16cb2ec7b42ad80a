/*
 * Wraps native DNP3 master simulator database points in managed objects, with one subclass per
 * object group, so callers can read values, quality and dataset structures straight from native
 * memory. CreatePoint is the entry point. Under a lock on the database, it returns the wrapper
 * FindPoint already has, or else CreateIt picks the subclass for the object group. CreateIt then
 * builds the point's value holder with CreatePointValue and writes getHandle's result into the
 * native record's pPointData. Each subclass keeps a raw pointer into that native record: simple
 * points read through mdnpsim_ and tmwsim_ calls, while the dataset prototype, descriptor and
 * present-value classes read fixed byte offsets and send edits back through store calls keyed by
 * prototype number. GetPointValue copies the current native value into the holder made by
 * CreatePointValue, so CreatePointValue has to run first.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ComponentModel = System.ComponentModel;

using static NativeMethods;

namespace DALLEVIK.SCL.DNP.Master
{
    /// <summary>
    /// DNP master simulator point, abstract class
    /// </summary>
    public abstract unsafe class MDNPSimPoint : DALLEVIKSimPoint
    {
        ///
        public MDNPSimPoint(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        { }

        /// <summary>
        /// Get DNP3 quality code
        /// </summary>
        public override DALLEVIKQuality Quality
        {
            // Builds a new DNP3Quality from the native point on every read, so the result reflects
            // the flags at that moment. Counter and analog subclasses override this with their own
            // quality types, and dataset, string and terminal points return null.
            get { return new DNP3Quality(SCLSimPoint); }
        }

        /// <summary>
        /// Get dallevik flags
        /// </summary>
        public byte Flags
        {
            // Read from native memory on each access; the string, terminal and dataset classes
            // hide this with members that return 0.
            get { return tmwsim_getFlags(SCLSimPoint); }
        }

        /// <summary>
        /// Not used
        /// </summary>
        [ComponentModel.Browsable(false)]
        public UInt32 Group
        {
            // Always 0, and hidden from property grids by Browsable(false).
            get { return 0; }
        }

        /// <summary>
        /// Not used
        /// </summary>
        [ComponentModel.Browsable(false)]
        public override string GroupString
        {
            get { return null; }
        }

        /// <summary>
        /// Master session
        /// </summary>
        [ComponentModel.Browsable(false)]
        public MDNPSession Session
        {
            // Uses an as-cast, so this is null when the database's session is not an MDNPSession.
            get { return m_dataBase.Session as MDNPSession; }
        }

        /// <summary>
        /// Default point-number lookup through the native simulator; the dataset prototype,
        /// descriptor and present-value classes override it to read ProtoNumber from their own
        /// structures.
        /// </summary>
        private protected override uint GetPointNumber()
        {
            return mdnpsim_getPointNumber(SCLSimPoint);
        }

        /// <summary>
        /// Static method to create simulator point on messages received from slave
        /// </summary>
        internal static MDNPSimPoint CreateIt(DNP_OBJECT_GROUP type, void* pPoint, DALLEVIKSimDataBase pDB)
        {
            // Maps a DNP3 object group to its wrapper class; a group with no case leaves retPoint
            // null, so nothing is registered and null is returned.
            MDNPSimPoint retPoint = null;
            switch (type)
            {
            case DNP_OBJECT_GROUP.DEVICE_ATTRS:
                {
                    retPoint = new MDNPSimDeviceAttr((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }
            case DNP_OBJECT_GROUP.BIN_INPUTS:
                {
                    retPoint = new MDNPSimBinIn((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }
            case DNP_OBJECT_GROUP.DBL_INPUTS:
                {
                    retPoint = new MDNPSimDblIn((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }
            case DNP_OBJECT_GROUP.BIN_OUTS:
                {
                    retPoint = new MDNPSimBinOut((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }
            case DNP_OBJECT_GROUP.RUNNING_CNTRS:
                {
                    retPoint = new MDNPSimBinCntr((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }
            case DNP_OBJECT_GROUP.FROZEN_CNTRS:
                {
                    retPoint = new MDNPSimFrznCntr((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }
            
            case DNP_OBJECT_GROUP.ANA_INPUTS:
                {
                    retPoint = new MDNPSimAnlgIn((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }
            case DNP_OBJECT_GROUP.ANA_OUT_STATUSES:
                {
                    retPoint = new MDNPSimAnlgOut((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }

            case DNP_OBJECT_GROUP.DATASET_PROTO:
                {
                    retPoint = new MDNPSimDatasetProto((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }
            // A descriptor also looks up its matching present-value dataset. GetPointNumber
            // already works here because the constructor has set m_pDescr. The lookup passes the
            // third 32-bit integer of the descriptor memory together with the point number
            // truncated to 16 bits.
            case DNP_OBJECT_GROUP.DATASET_DESCR:
                {
                    retPoint = new MDNPSimDatasetDescr(pPoint, pDB);
                    uint n = retPoint.GetPointNumber();
                    void* pDataset = mdnpsim_datasetGetPoint(((int*)pPoint)[2], (UInt16)n);
                    MDNPSimDatasetDescr pDescr = (MDNPSimDatasetDescr)retPoint;
                    // When no dataset is found, Dataset stays null; a dataset found here gets its
                    // value holder, but its handle is not written into any native record.
                    if (pDataset != null)
                    {
                        pDescr.Dataset = new MDNPSimDataset(pDataset, pDB);
                        pDescr.Dataset.CreatePointValue(pDescr.Dataset);
                    }
                    break;
                }
            case DNP_OBJECT_GROUP.DATASET_VALUE:
                {
                    retPoint = new MDNPSimDataset(pPoint, pDB);
                    break;
                }
            case DNP_OBJECT_GROUP.STRING:
                {
                    retPoint = new MDNPSimString((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }
            case DNP_OBJECT_GROUP.VTERM:
                {
                    retPoint = new MDNPSimVTerm((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }
            case DNP_OBJECT_GROUP.AUTH_SEC_STATS:
                {
                    retPoint = new MDNPSimAuthSecStat((TMWSIMPointStruct*)pPoint, pDB);
                    break;
                }
            // Event statistics use the same wrapper class as static statistics and differ only in
            // m_fromOS being set to true.
            case DNP_OBJECT_GROUP.AUTH_SEC_STAT_EVENTS:
                {
                    MDNPSimAuthSecStat auth = new MDNPSimAuthSecStat((TMWSIMPointStruct*)pPoint, pDB);
                    auth.m_fromOS = true;
                    retPoint = auth;
                    break;
                }
            }

            // Creates the value holder first, then writes getHandle's result into pPointData; for
            // dataset groups that write goes through a TMWSIMPointStruct cast of the same memory.
            if (retPoint != null)
            {
                // add to scl point
                retPoint.CreatePointValue(retPoint);
                var handle = retPoint.getHandle();
                ((TMWSIMPointStruct*)pPoint)->pPointData = (IntPtr)handle;
                return retPoint;
            }

            // some objects not implemented !!!
            return null;
        }

        /// <summary>
        /// Static method to create or find simulator point
        /// </summary>
        internal static new MDNPSimPoint CreatePoint(DNP_OBJECT_GROUP type, void* pPoint, DALLEVIKSimDataBase pDB)
        {
            // A null native pointer returns null before any lock is taken.
            if (pPoint == null)
            {
                return null;
            }

            MDNPSimPoint p;
            // Locking the database makes the find-then-create sequence atomic for callers that
            // lock the same object, so two threads asking for one native point cannot both build a
            // wrapper. A found wrapper is returned without comparing its type to the requested
            // group. If FindPoint returns something that is not an MDNPSimPoint, the as-cast
            // yields null and a new wrapper is created.
            lock (pDB)
            {
                p = DALLEVIKSimDataBase.FindPoint(pPoint) as MDNPSimPoint;
                if (p != null)
                {
                    return p;
                }
                p = CreateIt(type, pPoint, pDB);
            }
            return p;
        }
    };

    /// <summary>
    /// DNP master simulator point - binary input
    /// </summary>
    public sealed unsafe class MDNPSimBinIn : MDNPSimPoint
    {
        ///
        public override Int16 PointType
        {
            // Matches the DNP3 object group number for binary inputs.
            get { return 1; }
        }

        ///
        public override string PointTypeName
        {
            get { return "Binary Inputs"; }
        }

        /// <summary>
        /// Get value
        /// </summary>
        public bool Value
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return mdnpsim_binaryInputGetValue(SCLSimPoint); }
        }

        internal MDNPSimBinIn(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        { }

        /// <summary>
        /// Creates the holder only on the first call, so repeated calls keep the same
        /// BoolPointValue instance.
        /// </summary>
        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                m_pointValue = new BoolPointValue(this);
            }
        }

        /// <summary>
        /// Converts the native bool to 1 or 0 and back, so m_value is true exactly when the native
        /// value is true. The cast assumes CreatePointValue has already run; if it has not,
        /// m_pointValue is null and the assignment throws.
        /// </summary>
        internal override void GetPointValue()
        {
            byte v = (byte)(mdnpsim_binaryInputGetValue(SCLSimPoint) ? 1 : 0);
            ((BoolPointValue)m_pointValue).m_value = (v == 0 ? false : true);
        }
    };

    /// <summary>
    /// DNP master simulator point - double
    /// </summary>
    public sealed unsafe class MDNPSimDblIn : MDNPSimPoint
    {
        ///
        public override Int16 PointType
        {
            // DNP3 object group 3, double-bit inputs.
            get { return 3; }
        }

        ///
        public override string PointTypeName
        {
            get { return "Double Inputs"; }
        }

        /// <summary>
        /// Get value
        /// </summary>
        public byte Value
        {
            // Raw double-bit state byte from native memory, returned without decoding.
            get { return mdnpsim_doubleInputGetValue(SCLSimPoint); }
        }

        internal MDNPSimDblIn(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        { }

        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                m_pointValue = new DNPDoublePointValue(this);
            }
        }

        internal override void GetPointValue()
        {
            // Copies the byte unchanged into the DNPDoublePointValue holder.
            byte v = mdnpsim_doubleInputGetValue(SCLSimPoint);
            ((DNPDoublePointValue)m_pointValue).m_value = v;
        }
    };

    /// <summary>
    /// DNP master simulator point - binary out status
    /// </summary>
    public sealed unsafe class MDNPSimBinOut : MDNPSimPoint
    {
        ///
        public override Int16 PointType
        {
            // DNP3 object group 10, binary output status.
            get { return 10; }
        }

        ///
        public override string PointTypeName
        {
            get { return "Binary Output Statuses"; }
        }

        /// <summary>
        /// Get value
        /// </summary>
        public bool Value
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return tmwsim_getBinaryValue(SCLSimPoint); }
        }

        internal MDNPSimBinOut(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        { }

        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                // Unlike binary inputs, output status is held as a byte, so GetPointValue stores 1
                // for true and 0 for false.
                m_pointValue = new BytePointValue(this);
            }
        }

        internal override void GetPointValue()
        {
            byte v = (byte)(tmwsim_getBinaryValue(SCLSimPoint) ? 1 : 0);
            ((BytePointValue)m_pointValue).m_value = v;
        }
    };

    /// <summary>
    /// DNP master simulator point - binary running counter
    /// </summary>
    public sealed unsafe class MDNPSimBinCntr : MDNPSimPoint
    {
        ///
        public override Int16 PointType
        {
            // DNP3 object group 20, running counters.
            get { return 20; }
        }

        ///
        public override string PointTypeName
        {
            get { return "Running Counters"; }
        }

        /// <summary>
        /// Get value
        /// </summary>
        public UInt32 Value
        {
            get { return mdnpsim_binaryCounterGetValue(SCLSimPoint); }
        }

        public override DALLEVIKQuality Quality
        {
            // Counters report quality through DNPCntrQuality rather than the base DNP3Quality.
            get { return new DNPCntrQuality(SCLSimPoint); }
        }

        internal MDNPSimBinCntr(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        { }

        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                m_pointValue = new RunningCounterPointValue(this);
            }
        }

        internal override void GetPointValue()
        {
            // Copies the 32-bit running count as the native call returns it, with no scaling.
            UInt32 v = mdnpsim_binaryCounterGetValue(SCLSimPoint);
            ((RunningCounterPointValue)m_pointValue).m_value = v;
        }
    };

    /// <summary>
    /// DNP master simulator point - binary frozen counter
    /// </summary>
    public sealed unsafe class MDNPSimFrznCntr : MDNPSimPoint
    {
        ///
        public override Int16 PointType
        {
            // DNP3 object group 21, frozen counters.
            get { return 21; }
        }

        ///
        public override string PointTypeName
        {
            get { return "Frozen Counters"; }
        }

        /// <summary>
        /// Get value
        /// </summary>
        public UInt32 Value
        {
            get { return mdnpsim_frozenCounterGetValue(SCLSimPoint); }
        }

        public override DALLEVIKQuality Quality
        {
            // Same counter quality type as running counters.
            get { return new DNPCntrQuality(SCLSimPoint); }
        }

        internal MDNPSimFrznCntr(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        { }

        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                m_pointValue = new FrozenCounterPointValue(this);
            }
        }

        internal override void GetPointValue()
        {
            // Copies the 32-bit frozen count into the FrozenCounterPointValue holder.
            UInt32 v = mdnpsim_frozenCounterGetValue(SCLSimPoint);
            ((FrozenCounterPointValue)m_pointValue).m_value = v;
        }
    };


    /// <summary>
    /// DNP master simulator point - analog input
    /// </summary>
    public sealed unsafe class MDNPSimAnlgIn : MDNPSimPoint
    {
        ///
        public override Int16 PointType
        {
            // DNP3 object group 30, analog inputs.
            get { return 30; }
        }

        ///
        public override string PointTypeName
        {
            get { return "Analog Inputs"; }
        }

        /// <summary>
        /// Get value
        /// </summary>
        public double Value
        {
            get { return mdnpsim_analogInputGetValue(SCLSimPoint); }
        }

        public override DALLEVIKQuality Quality
        {
            // Analog inputs and analog output statuses both use DNPAnlgQuality and a
            // DoublePointValue holder.
            get { return new DNPAnlgQuality(SCLSimPoint); }
        }

        internal MDNPSimAnlgIn(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        { }

        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                m_pointValue = new DoublePointValue(this);
            }
        }

        internal override void GetPointValue()
        {
            // Stores the value as the native call returns it, already a double.
            double v = mdnpsim_analogInputGetValue(SCLSimPoint);
            ((DoublePointValue)m_pointValue).m_value = v;
        }
    };

    /// <summary>
    /// DNP master simulator point - analog output status
    /// </summary>
    public sealed unsafe class MDNPSimAnlgOut : MDNPSimPoint
    {
        ///
        public override Int16 PointType
        {
            // DNP3 object group 40, analog output statuses.
            get { return 40; }
        }

        ///
        public override string PointTypeName
        {
            get { return "Analog Output Statuses"; }
        }

        /// <summary>
        /// Get value
        /// </summary>
        public double Value
        {
            get { return mdnpsim_analogOutputGetValue(SCLSimPoint); }
        }

        public override DALLEVIKQuality Quality
        {
            get { return new DNPAnlgQuality(SCLSimPoint); }
        }

        internal MDNPSimAnlgOut(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        { }

        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                m_pointValue = new DoublePointValue(this);
            }
        }

        internal override void GetPointValue()
        {
            // Reads through the analog output call, not the analog input one, into the same
            // DoublePointValue holder type.
            double v = mdnpsim_analogOutputGetValue(SCLSimPoint);
            ((DoublePointValue)m_pointValue).m_value = v;
        }
    };


    /// <summary>
    /// DNP master simulator point - data set prototype
    /// </summary>
    public sealed unsafe class MDNPSimDatasetProto : MDNPSimPoint
    {
        /// <summary>
        /// Byte offset from the start of the native prototype record to its array of descriptor
        /// elements, used by GetDescrElem.
        /// </summary>
        private const int DescrElemsOffset = 312;

        /// <summary>
        /// Same address as the base point pointer, viewed as a prototype record; every member below
        /// reads through it.
        /// </summary>
        private MDNPSIM_DATASET_PROTO* m_pProto;

        ///
        public override Int16 PointType
        {
            // DNP3 object group 85, data set prototypes.
            get { return 85; }
        }

        ///
        public override string PointTypeName
        {
            get { return "Data Set Prototypes"; }
        }

        private protected override uint GetPointNumber()
        {
            // Prototype number from the native record, not from mdnpsim_getPointNumber.
            return m_pProto->ProtoNumber;
        }

        /// <summary>
        /// Not used
        /// </summary>
        public override DALLEVIKQuality Quality
        {
            get { return null; }
        }

        /// <summary>
        /// Get flags
        /// </summary>
        [ComponentModel.Browsable(false)]
        public byte Flags
        {
            get { return 0; }
        }

        /// <summary>
        /// Get UUID of dataset prototype
        /// </summary>
        public byte[] Uuid
        {
            get
            {
                int i;
                // Copies the 16 bytes of Value into a fresh array on each call, so changing the
                // returned array leaves native memory alone.
                byte[] uuid = new byte[16];
                for (i = 0; i < 16; ++i)
                {
                    uuid[i] = m_pProto->Value[i];
                }

                return uuid;
            }
        }

        /// <summary>
        /// Get number of dataset descriptors
        /// </summary>
        public byte NumberElems
        {
            get { return m_pProto->NumberElems; }
        }

        /// <summary>
        /// Add descriptor element to this dataset prototype
        /// </summary>
        /// <param name="elem">Descriptor element object</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool AddDescrElem(DNPDatasetElem elem)
        {
            // Uses the current element count as the index, so the new element goes right after the
            // last one; with 3 elements it is stored at index 3. The count is read through
            // SCLSimPoint cast to a prototype record.
            byte elemIndex = ((MDNPSIM_DATASET_PROTO*)SCLSimPoint)->NumberElems;
            return SetDescrElem(elemIndex, elem);
        }

        /// <summary>
        /// Set descriptor element
        /// </summary>
        /// <param name="elemIndex">Index of existing element</param>
        /// <param name="elem">Descriptor element object</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetDescrElem(byte elemIndex, DNPDatasetElem elem)
        {
            // Sends the prototype number, index and element to the native store, and returns true
            // whatever that call does.
            mdnpsim_storeDatasetProto(m_dataBase.GetSclDB(), m_pProto->ProtoNumber, elemIndex, elem.Elem);
            return true;
        }

        /// <summary>
        /// Get descriptor element
        /// </summary>
        /// <param name="elemIndex">Index of element</param>
        /// <returns>Descriptor element object</returns>
        public DNPDatasetElem GetDescrElem(byte elemIndex)
        {
            MDNPSIM_DATASET_PROTO* p = m_pProto;
            // An index at or past NumberElems gives null instead of an element.
            if (elemIndex >= p->NumberElems)
            {
                return null;
            }
            // The element address is the record start plus 312 plus the index times the element
            // size, so index 2 lies at 312 + 2 * size. The element number passed along is index +
            // 2, so index 0 becomes 2; SetDatasetElem on the present-value class subtracts the
            // same 2.
            return new DNPDatasetElem((DNPDATA_DATASET_DESCR_ELEM*)((byte*)p + elemIndex * sizeof(DNPDATA_DATASET_DESCR_ELEM) + DescrElemsOffset),
                (byte)(elemIndex + 2));
        }

        internal MDNPSimDatasetProto(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        {
            // If the pointer setup throws, the success flag lets the finally block dispose the
            // object; the exception still propagates.
            bool success = false;
            try
            {
                m_pProto = (MDNPSIM_DATASET_PROTO*)p;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    this.Dispose(true);
                }
            }
        }

        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                // Uses a StringPointValue holder, like the other dataset, string and terminal
                // classes.
                m_pointValue = new StringPointValue(this);
            }
        }

        /// <summary>
        /// Exposes the raw prototype pointer to other classes in the assembly.
        /// </summary>
        internal MDNPSIM_DATASET_PROTO* SimProtoPoint
        {
            get { return m_pProto; }
        }
    };

    /// <summary>
    /// DNP master simulator point - data set present value
    /// </summary>
    public sealed unsafe class MDNPSimDataset : MDNPSimPoint
    {
        /// <summary>
        /// Byte offset in the native dataset record of the stored element count that NumberElems
        /// reads.
        /// </summary>
        private const int NumberValuesOffset = 320;

        /// <summary>
        /// Points at the same memory as the base point, read as descriptor data. CreateIt builds it
        /// from a DATASET_VALUE record or from the pointer its descriptor lookup returns.
        /// </summary>
        private MDNPSIM_DATASET_DESCR_DATA* m_pDataset;

        ///
        public override Int16 PointType
        {
            get { return 87; }
        }

        ///
        public override string PointTypeName
        {
            get { return "Data Set Present Values"; }
        }

        private protected override uint GetPointNumber()
        {
            // Uses the descriptor's prototype number as the point number, which SetDatasetTime
            // sends to the native store.
            return m_pDataset->Descr.ProtoNumber;
        }

        /// <summary>
        /// Not used
        /// </summary>
        public override DALLEVIKQuality Quality
        {
            get { return null; }
        }

        /// <summary>
        /// Get total number of elements (+1). Yes, the in-memory proto has the count of the
        /// elements -1, but for consistency we hide that. The element indexes will be +1 as well.
        /// </summary>
        public byte NumberElems
        {
            // Adds 1 to the stored byte, so a stored 4 reads as 5. The sum is cast back to byte,
            // so a stored 255 reads as 0.
            get { return (byte)(*((byte*)m_pDataset + NumberValuesOffset) + 1); }
        }

        /// <summary>
        /// Set dataset time.
        /// </summary>
        /// <param name="value">New time</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetDatasetTime(string value)
        {
            // A null record pointer returns false before any parsing.
            if (m_pDataset == null)
            {
                return false;
            }
            UInt32 pointNumber;
            DALLEVIKTime time;
            DateTime dt = new DateTime();
            // Parses with DateTime.TryParse under the current culture; text it rejects returns
            // false and nothing is stored.
            if (DateTime.TryParse(value, out dt))
            {
                time = new DALLEVIKTime(dt);
                pointNumber = GetPointNumber();
                // The point number is truncated to 16 bits for the native call, so 65537 would
                // become 1.
                mdnpsim_storeDatasetTime(m_dataBase.GetSclDB(), (UInt16)pointNumber, time.DallevikTimeStamp);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Set element value
        /// </summary>
        /// <param name="elemIndex">Index of element to set</param>
        /// <param name="value">New value. Memory is re-used, send-only usage only to change value!</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetDatasetElem(byte elemIndex, DNPDatasetValue value)
        {
            // Subtracts the +2 numbering from the prototype's GetDescrElem, so index 2 is sent as
            // 0, while indexes 0 and 1 wrap to 254 and 255 through the byte cast. The caller's
            // m_pValue pointer goes straight to the native store, and the method returns true
            // regardless of that call.
            mdnpsim_storeDataset(m_dataBase.GetSclDB(), m_pDataset->Descr.ProtoNumber, (byte)(elemIndex - 2), value.m_pValue);
            return true;
        }

        internal MDNPSimDataset(void* p, DALLEVIKSimDataBase dataBase)
            : base((TMWSIMPointStruct*)p, dataBase)
        {
            // Same dispose-on-failure pattern as the prototype constructor.
            bool success = false;
            try
            {
                m_pDataset = (MDNPSIM_DATASET_DESCR_DATA*)p;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    this.Dispose(true);
                }
            }
        }

        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                m_pointValue = new StringPointValue(this);
            }
        }

        /// <summary>
        /// Overridden to do nothing, so the base SetPointValue does not run for datasets; values
        /// change through SetDatasetElem and SetDatasetTime.
        /// </summary>
        internal override void SetPointValue()
        {
            // don't do anything here
        }
    };

    /// <summary>
    /// DNP master simulator point - data set descriptor
    /// </summary>
    public sealed unsafe class MDNPSimDatasetDescr : MDNPSimPoint
    {
        /// <summary>
        /// Byte offset from the start of the native descriptor record to its descriptor element
        /// array, read by GetDescrElem.
        /// </summary>
        private const int DescrElemsOffset = 328;

        /// <summary>
        /// Byte offset to the point index and attribute array, read by GetPointIndexAttrElem.
        /// </summary>
        private const int IndexAttrsOffset = 6472;

        /// <summary>
        /// Same memory as the base point, read as descriptor data.
        /// </summary>
        private MDNPSIM_DATASET_DESCR_DATA* m_pDescr;

        /// <summary>
        /// Linked present-value dataset, which CreateIt fills when the native lookup finds one; it
        /// is null otherwise.
        /// </summary>
        private MDNPSimDataset m_pDataset;

        /// <summary>
        /// Point type
        /// </summary>
        public override Int16 PointType
        {
            // DNP3 object group 86, data set descriptors.
            get { return 86; }
        }

        /// <summary>
        /// Point type name
        /// </summary>
        public override string PointTypeName
        {
            get { return "Data Set Descriptors"; }
        }

        private protected override uint GetPointNumber()
        {
            return m_pDescr->Descr.ProtoNumber;
        }

        /// <summary>
        /// Not used
        /// </summary>
        [ComponentModel.Browsable(false)]
        public override DALLEVIKQuality Quality
        {
            get { return null; }
        }

        /// <summary>
        /// Get flags
        /// </summary>
        [ComponentModel.Browsable(false)]
        public byte Flags
        {
            get { return 0; }
        }

        /// <summary>
        /// Get number of dataset descriptors
        /// </summary>
        public byte NumberElems
        {
            // Count of descriptor elements in the record; GetDescrElem checks indexes against it.
            get { return m_pDescr->LenElements; }
        }

        /// <summary>
        /// Get number of dataset point indexes and attributes
        /// </summary>
        public byte NumberIndexes
        {
            // Separate count for the index and attribute array; GetPointIndexAttrElem checks
            // indexes against it.
            get { return m_pDescr->LenIndexAttrs; }
        }

        /// <summary>
        /// Read/Write characteristics
        /// </summary>
        public byte Characteristics
        {
            get { return m_pDescr->Descr.Characteristics; }
            // Writes straight into native memory without any store call, so the change does not go
            // through mdnpsim_storeDatasetDescrCont.
            set { m_pDescr->Descr.Characteristics = value; }
        }

        /// <summary>
        /// Read characteristics in string format
        /// </summary>
        public string CharacteristicsString
        {
            get 
            {
                string name;
                string notSet = "";
                name = notSet;
                // Tests each bit from 0x01 to 0x10 and joins the names with commas. Bit 0x10
                // chooses master or slave, so the text always ends with one of those. For example,
                // 0x03 gives "Readable, Writable, Defined by Slave", 0x1A gives "Writable, Event,
                // Defined by Master", and 0 gives "Defined by Slave".
                if ((m_pDescr->Descr.Characteristics & 0x0001) != 0 )
                {
                    if (name != notSet)
                        name += ", ";
                    name += "Readable";
                }
                if ((m_pDescr->Descr.Characteristics & 0x0002) != 0 )
                {
                    if (name != "")
                        name += ", ";
                    name += "Writable";
                }
                if ((m_pDescr->Descr.Characteristics & 0x0004) != 0 )
                {
                    if (name != "")
                        name += ", ";
                    name += "Static";
                }
                if ((m_pDescr->Descr.Characteristics & 0x0008) != 0 )
                {
                    if (name != "")
                        name += ", ";
                    name += "Event";
                }
                if ((m_pDescr->Descr.Characteristics & 0x0010) != 0 )
                {
                    if (name != "")
                        name += ", ";
                    name += "Defined by Master";
                }
                else
                {
                    if (name != "")
                        name += ", ";
                    name += "Defined by Slave";
                }
                return name;
            } 
        }

        /// <summary>
        /// Get/Set associated dataset present value
        /// </summary>
        public MDNPSimDataset Dataset
        {
            get { return m_pDataset; }
            // CreateIt sets this after building the descriptor, and callers may replace it.
            set { m_pDataset = value; }
        }

        /// <summary>
        /// Set descriptor element
        /// </summary>
        /// <param name="elemIndex">Index of existing element</param>
        /// <param name="elem">Descriptor element object</param>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetDescrElem(byte elemIndex, DNPDatasetElem elem)
        {
            // Passes IsStatic as a bool along with the prototype number, index and element, and
            // returns true whatever the native store does.
            mdnpsim_storeDatasetDescrCont(m_dataBase.GetSclDB(), m_pDescr->Descr.ProtoNumber, elemIndex, elem.Elem, m_pDescr->Descr.IsStatic != 0);
            return true;   
        }

        /// <summary>
        /// Get descriptor element
        /// </summary>
        /// <param name="elemIndex">Index of element</param>
        /// <returns>Descriptor element object</returns>
        public DNPDatasetElem GetDescrElem(byte elemIndex)
        {
            MDNPSIM_DATASET_DESCR_DATA* p = m_pDescr;
            // An index at or past LenElements gives null.
            if (elemIndex >= p->LenElements)
            {
                return null;
            }
            // The address is the record start plus 328 plus the index times the element size. Here
            // the element number is index + 1, so index 0 becomes 1, unlike the prototype's + 2.
            return new DNPDatasetElem((DNPDATA_DATASET_DESCR_ELEM*)((byte*)p + elemIndex * sizeof(DNPDATA_DATASET_DESCR_ELEM) + DescrElemsOffset),
                (byte)(elemIndex + 1));
        }

        /// <summary>
        /// Get dataset indexes and attributes
        /// </summary>
        /// <param name="elemIndex">Index of element</param>
        /// <returns>Index and attribute element object</returns>
        public DNPDatasetPointIndexAttr GetPointIndexAttrElem(byte elemIndex)
        {
            MDNPSIM_DATASET_DESCR_DATA* p = m_pDescr;
            if (elemIndex >= p->LenIndexAttrs)
            {
                return null;
            }
            // Reads from offset 6472, stepping by the index-entry size rather than the descriptor
            // element size.
            return new DNPDatasetPointIndexAttr((DNPDATA_DATASET_DESCR_INDEX*)((byte*)p + elemIndex * sizeof(DNPDATA_DATASET_DESCR_INDEX) + IndexAttrsOffset));
        }

        internal MDNPSimDatasetDescr(void* pDescr, DALLEVIKSimDataBase dataBase)
            : base((TMWSIMPointStruct*)pDescr, dataBase)
        {
            // Same dispose-on-failure pattern as the other dataset constructors.
            bool success = false;
            try
            {
                m_pDescr = (MDNPSIM_DATASET_DESCR_DATA*)pDescr;
                success = true;
            }
            finally
            {
                if (!success)
                {
                    this.Dispose(true);
                }
            }
        }

        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                m_pointValue = new StringPointValue(this);
            }
        }
    };

    /// <summary>
    /// DNP master simulator point - string
    /// </summary>
    public sealed unsafe partial class MDNPSimString : MDNPSimPoint
    {
        ///
        public override Int16 PointType
        {
            // DNP3 object group 110, string data.
            get { return 110; }
        }

        ///
        public override string PointTypeName
        {
            get { return "String Data"; }
        }

        /// <summary>
        /// Not used
        /// </summary>
        [ComponentModel.Browsable(false)]
        public override DALLEVIKQuality Quality
        {
            // String points carry no quality object, and the Flags below hides the base native
            // flags with a constant 0.
            get { return null; }
        }

        /// <summary>
        /// Get flags
        /// </summary>
        [ComponentModel.Browsable(false)]
        public byte Flags
        {
            get { return 0; }
        }

        internal MDNPSimString(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        { }

        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                m_pointValue = new StringPointValue(this);
            }
        }

        /// <summary>
        /// Copies Value into the string holder; CreatePointValue must have run first, as CreateIt
        /// ensures.
        /// </summary>
        internal override void GetPointValue()
        {
            ((StringPointValue)m_pointValue).m_value = Value;
        }
    };

    /// <summary>
    /// DNP master simulator point - virtual terminal
    /// </summary>
    public sealed unsafe partial class MDNPSimVTerm : MDNPSimPoint
    {
        ///
        public override Int16 PointType
        {
            // DNP3 object group 112, virtual terminal output.
            get { return 112; }
        }

        ///
        public override string PointTypeName
        {
            get { return "Virtual Terminal Output"; }
        }

        /// <summary>
        /// Not used
        /// </summary>
        [ComponentModel.Browsable(false)]
        public override DALLEVIKQuality Quality
        {
            // Like string points, terminal points report no quality and constant 0 flags.
            get { return null; }
        }

        /// <summary>
        /// Always zero
        /// </summary>
        [ComponentModel.Browsable(false)]
        public byte Flags
        {
            get { return 0; }
        }


        internal MDNPSimVTerm(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
            : base(p, dataBase)
        { }

        internal override void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            if (m_pointValue == null)
            {
                m_pointValue = new StringPointValue(this);
            }
        }

        /// <summary>
        /// Same copy as for string points: Value goes into the StringPointValue holder.
        /// </summary>
        internal override void GetPointValue()
        {
            ((StringPointValue)m_pointValue).m_value = Value;
        }
    };
};
