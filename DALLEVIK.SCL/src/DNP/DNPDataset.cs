/*
 * Wraps native DNP dataset structures for managed callers. DNPDatasetElem owns a descriptor
 * element pointer and DNPDatasetValue owns a value pointer; their unsafe properties read and write
 * that native memory directly, while dataset id, element index and display flags live only in
 * managed fields. Numeric values are packed into the value field itself, while ASCII values point
 * to a separate buffer freed with FreeHGlobal. Both classes free their memory in cleanup, which
 * Dispose calls and which nulls the pointer, so later property access dereferences null.
 */
using System;
using System.Runtime.InteropServices;
using DALLEVIK.SCL.SimDatabase;

namespace DALLEVIK.SCL.DNP
{
    /// <summary>
    /// Base class for DNP dataset items.
    /// </summary>
    public class DNPDataset
    {
        /// <summary>
        /// Carries no state; it only gives element, point index attribute and value objects a
        /// common base type.
        /// </summary>
        public DNPDataset()
        {
        }
    }

    /// <summary>
    /// DNPDatasetElem.
    /// </summary>
    public sealed class DNPDatasetElem : DNPDataset,IDisposable
    {
        /// <summary>
        /// The native element is freed here only while m_allocated is true; after ElemDetach the
        /// memory is no longer freed by this object.
        /// </summary>
        private unsafe DNPDATA_DATASET_DESCR_ELEM* m_pElem;
        /// <summary>
        /// Dataset id and element index are kept in managed fields only, so setting them never
        /// touches the native element.
        /// </summary>
        private UInt16 m_datasetId;
        private byte m_elemIndex;

        private bool m_allocated = false;
        
        /// <summary>
        /// Wraps cleanup, which tolerates repeated calls because it nulls m_pElem after freeing.
        /// </summary>
        private void DatasetDefElem_Protected()
        {
            unsafe
            {
                cleanup();
            }
        }
        /// <summary>
        /// Frees the value buffer with FreeHGlobal before deleting the element, because the value
        /// pointer is no longer reachable once the element is gone.
        /// </summary>
        private unsafe void cleanup()
        {
            // While m_allocated is false this does nothing, leaving both the element and its value
            // buffer in place.
            if (m_allocated)
            {
                DNPDATA_DATASET_DESCR_ELEM* pElem = m_pElem;
                if (pElem != null)
                {
                    Marshal.FreeHGlobal((IntPtr)pElem->value);
                    MDNPChnl.delete((void*)m_pElem);
                    // Clearing the pointer makes a repeated cleanup skip the free; any property
                    // read after this dereferences null.
                    m_pElem = null;
                }
            }
        }

        public UInt16 DatasetId
        {
            get
            {
                return m_datasetId;
            }
            set
            {
                m_datasetId = value;
            }
        }
        public byte ElemIndex
        {
            get
            {
                return m_elemIndex;
            }
            set
            {
                m_elemIndex = value;
            }
        }
        /// <summary>
        /// MaxLength, DescrType and DataType read and write the native element directly, so they
        /// need a live m_pElem.
        /// </summary>
        public unsafe byte MaxLength
        {
            get
            {
                return m_pElem->maxLength;
            }
            set
            {
                m_pElem->maxLength = value;
            }
        }
        public unsafe DNP_DATASET_DESCR_TYPE DescrType
        {
            get
            {
                return m_pElem->descrType;
            }
        }
        public unsafe DNP_DATASET_DATA_TYPE DataType
        {
            get
            {
                return m_pElem->dataType;
            }
            // Only the type tag changes; the existing value bytes are not converted, so Value then
            // interprets the same bytes under the new type.
            set
            {
                m_pElem->dataType = value;
            }
        }
        /// <summary>
        /// ASCII and binary values are read as ANSI text exactly valueLength bytes long; any other
        /// data type returns null.
        /// </summary>
        public unsafe string Value
        {
            get
            {
                DNPDATA_DATASET_DESCR_ELEM* pElem = m_pElem;
                switch (pElem->dataType)
                {
                    case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_ASCII:
                        {
                            // The length is passed explicitly, so no terminating null is needed: a
                            // valueLength of 3 over the bytes of "ABCDEF" yields "ABC".
                            return System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)pElem->value, (int)(pElem->valueLength));
                        }
                    case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_BINARY:
                        {
                            // Binary bytes are decoded as ANSI text of the same length, not
                            // formatted as hex.
                            return System.Runtime.InteropServices.Marshal.PtrToStringAnsi((IntPtr)((byte *)(pElem->value)), (int)(pElem->valueLength));
                        }
                    default:
                        {
                            return null;
                        }
                }
            }
        }
        internal unsafe DNPDATA_DATASET_DESCR_ELEM* Elem
        {
            // Unlike ElemDetach, reading Elem leaves m_allocated unchanged, so this object keeps
            // ownership of the pointer it returns.
            get
            {
                return m_pElem;
            }
        }
        /// <summary>
        /// Hands ownership of the native element to the caller, so Dispose will not free it
        /// afterwards.
        /// </summary>
        internal unsafe DNPDATA_DATASET_DESCR_ELEM* ElemDetach
        {
            get
            {
                m_allocated = false;
                return m_pElem;
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
        {
            // Both branches run the same cleanup, so explicit disposal and finalization free
            // native memory alike; a second call finds nothing left to free.
            if (disposing)
            {
                cleanup();
            }
            else
            {
                cleanup();
            }
        }
        public void Dispose()
        {
            // Once cleanup has released the element, MaxLength, DataType and Value must not be
            // used.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
    /// <summary>
    /// DNPDatasetPointIndexAttr.
    /// </summary>
    public sealed class DNPDatasetPointIndexAttr : DNPDataset
    {
        private byte m_pointType;
        private UInt32 m_pointIndex;

        public byte PointType
        {
            get
            {
                return m_pointType;
            }
        }
        public UInt32 PointIndex
        {
            get
            {
                return m_pointIndex;
            }
        }
    }

    /// <summary>
    /// DNPDatasetValue.
    /// </summary>
    public sealed partial class DNPDatasetValue : DNPDataset,IDisposable
    {
        /// <summary>
        /// These fields are internal so other code in the assembly can fill them directly when a
        /// value object is built.
        /// </summary>
        internal unsafe DNPDATA_DATASET_VALUE *m_pValue;
        internal DALLEVIKSimDataBase m_simDatabase;
        internal UInt16 m_datasetId;
        internal byte m_elemIndex;
        internal bool m_displayAsHex;

        private void DatasetDefElemValue_Protected()
        {
            unsafe
            {
                cleanup();
            }
        }

        /// <summary>
        /// Only ASCII values own a separately allocated buffer; numeric values are stored inline in
        /// the value field, so only ASCII frees anything before delete.
        /// </summary>
        private unsafe void cleanup()
        {
            DNPDATA_DATASET_VALUE* pValue = m_pValue;
            // A null pointer means the value was already cleaned up, so a repeated Dispose is
            // harmless.
            if (pValue != null)
            {
                switch (pValue->dataType)
                {
                    case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_ASCII:
                        {
                            Marshal.FreeHGlobal((IntPtr)pValue->value);
                            break;
                        }
                }
                MDNPChnl.delete((void*)m_pValue);
                m_pValue = null;
            }
        }
        /// <summary>
        /// Numbers are written straight into the value field, with 4 bytes for integers and floats
        /// and 8 for doubles. Casting to an integer drops the fraction, so 3.7 is stored as 3;
        /// other data types return false and leave the field unchanged.
        /// </summary>
        public unsafe bool SetValue(double value)
        {
            switch (m_pValue->dataType)
            {
                case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_UINT:
                    *(UInt32*)(&m_pValue->value) = (UInt32)value; 
                    // The length is rewritten on every successful set, overriding anything
                    // assigned earlier through Length.
                    m_pValue->valueLength = 4;
                    break;
                case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_INT:
                    *(Int32*)(&m_pValue->value) = (Int32)value; 
                    m_pValue->valueLength = 4;
                    break;
                case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_FLT:
                    *(Single*)(&m_pValue->value) = (Single)value;
                    m_pValue->valueLength = 4;
                    break;
                case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_DBL:
                    *(Double*)(&m_pValue->value) = value;
                    m_pValue->valueLength = 8;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public unsafe bool GetValue(ref double value)
        {
            // The stored bytes are interpreted according to the current dataType; for an
            // unsupported type false is returned and value keeps what the caller passed in.
            switch (m_pValue->dataType)
            {
                case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_UINT:
                    // The raw bits are read as Int32 and recast to UInt32, so a stored 0xFFFFFFFF
                    // comes back as 4294967295, not -1.
                    value = (UInt32)(*(Int32*)&m_pValue->value);
                    break;
                case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_INT:
                    // Int32 and Single widen to double without loss, so a stored Int32 of -5
                    // returns -5.0.
                    value = *(Int32*)&m_pValue->value;
                    break;
                case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_FLT:
                    value = *(Single*)&m_pValue->value;
                    break;
                case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_DBL:
                    value = *(Double*)&m_pValue->value;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public UInt16 DatasetId
        {
            get
            {
                return m_datasetId;
            }
            set
            {
                m_datasetId = value;
            }
        }
        public byte ElemIndex
        {
            get
            {
                return m_elemIndex;
            }
            set
            {
                m_elemIndex = value;
            }
        }
        /// <summary>
        /// Writing Length changes only valueLength, not the stored bytes; a later SetValue replaces
        /// it with 4 or 8.
        /// </summary>
        public unsafe byte Length
        {
            get
            {
                return m_pValue->valueLength;
            }
            set
            {
                m_pValue->valueLength = value;
            }
        }
        /// <summary>
        /// Kept in managed memory only, not in the native value.
        /// </summary>
        public bool DisplayAsHex
        {
            get
            {
                return m_displayAsHex;
            }
            set
            {
                m_displayAsHex = value;
            }
        }
        /// <summary>
        /// Read-only here; m_simDatabase is internal, so only code inside the assembly can set it.
        /// </summary>
        public DALLEVIKSimDataBase Database
        {
            get
            {
                return m_simDatabase;
            }
        }
        public unsafe string Value
        {
            set
            {
                // Value has no getter; the setter dispatches on the native data type and silently
                // does nothing for any type other than these six.
                switch (m_pValue->dataType)
                {
                    case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_ASCII:
                    case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_BINARY:
                        {
                            // ASCII and binary text is passed unchanged to the string overload of
                            // SetValue.
                            SetValue(value);
                            break;
                        }
                    case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_INT:
                    case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_UINT:
                    case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_FLT:
                    case DNP_DATASET_DATA_TYPE.DNP_DATASET_DATA_TYPE_DBL:
                        {
                            double dValue = Convert.ToDouble(value);
                            SetValue(dValue);
                            break;
                        }
                }
            }
        }

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions()]
        protected void Dispose([MarshalAs(UnmanagedType.I1)] bool disposing)
        {
            // Native memory is not tracked by the garbage collector, so it is freed on both the
            // disposing and the finalizing path.
            if (disposing)
            {
                cleanup();
            }
            else
            {
                cleanup();
            }
        }
        public void Dispose()
        {
            // Dispose(true) frees the native value; SuppressFinalize then tells the runtime not to
            // finalize this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
