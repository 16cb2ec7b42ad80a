/*
 * Wraps a native DNP device attribute value record held by pointer, so managed code can read and
 * write it as a double or, for visible-string attributes, as an ANSI string. The record's DataType
 * decides which field SetValue and GetValue use, and Length records the stored size. A string set
 * from managed code is copied to unmanaged memory, and m_allocated marks that this object owns it.
 * FreeAttrValue releases that copy before deleting the record. It is run by Dispose, or by the
 * finalizer when Dispose was never called.
 */
namespace DALLEVIK.SCL.DNP
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Runtime.ExceptionServices;
    using System.Security;

    public sealed partial class DNPDataDeviceAttrValue : IDisposable
    {
        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetValue(string value)
        {

            unsafe
            {
                DNPDATA_ATTRIBUTE_VALUE* pAttrValue;
                pAttrValue = m_pAttrValue;

                // Only visible-string attributes take text. For any other type the record is left
                // unchanged and false is returned.
                if (pAttrValue->DataType != (int)DNP_DEVICE_ATTR_TYPE.VisibleString)
                {
                    return false;
                }

                // The previous string is freed only when m_allocated says this object owns it. A
                // pointer the object never took ownership of is left alone.
                if (m_allocated)
                {
                    Marshal.FreeHGlobal((IntPtr)(pAttrValue->StringValue));
                }

                pAttrValue->StringValue = (byte*)Marshal.StringToHGlobalAnsi(value);
                pAttrValue->Length = (byte)value.Length;
                m_allocated = true;
            }
            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool SetValue(double value)
        {
            unsafe
            {
                DNPDATA_ATTRIBUTE_VALUE* pAttrValue;
                pAttrValue = m_pAttrValue;

                // The stored type picks the field, and the double is narrowed with C# casts, so
                // fractions are dropped. For example, 3.7 stores 3 for both Unsigned and Signed.
                switch (pAttrValue->DataType)
                {
                    case (int)DNP_DEVICE_ATTR_TYPE.Unsigned:
                        pAttrValue->UIntValue = (uint)value;
                        pAttrValue->Length = 4;
                        break;

                    case (int)DNP_DEVICE_ATTR_TYPE.Signed:
                        pAttrValue->IntValue = (int)value;
                        pAttrValue->Length = 4;
                        break;

                    case (int)DNP_DEVICE_ATTR_TYPE.FloatingPoint:
                        // A 4-byte floating attribute stays single precision, and any other length
                        // is widened to an 8-byte double. Setting Length beforehand therefore
                        // chooses the stored format.
                        if (pAttrValue->Length == 4)
                        {
                            pAttrValue->FloatValue = (float)value;
                        }
                        else
                        {
                            pAttrValue->DoubleValue = value;
                            pAttrValue->Length = 8;
                        }
                        break;

                    default:
                        return false;
                }
            }

            return true;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool GetValue(ref double value)
        {
            unsafe
            {
                DNPDATA_ATTRIBUTE_VALUE* pAttrValue;
                pAttrValue = m_pAttrValue;

                // Mirrors SetValue(double): numeric types are widened to double. Strings and any
                // other type return false and leave value untouched.
                switch (pAttrValue->DataType)
                {
                    case (int)DNP_DEVICE_ATTR_TYPE.Unsigned:
                        value = pAttrValue->UIntValue;
                        break;

                    case (int)DNP_DEVICE_ATTR_TYPE.Signed:
                        value = (int)pAttrValue->IntValue;
                        break;

                    case (int)DNP_DEVICE_ATTR_TYPE.FloatingPoint:
                        // A length of 8 means a double is stored; any other length is read back as
                        // a float.
                        if (pAttrValue->Length == 8)
                        {
                            value = pAttrValue->DoubleValue;
                        }
                        else
                        {
                            value = pAttrValue->FloatValue;
                        }
                        break;

                    default:
                        return false;
                }
            }

            return true;
        }

        public unsafe DNP_DEVICE_ATTR_TYPE DataType
        {
            get
            {
                return (DNP_DEVICE_ATTR_TYPE)(m_pAttrValue->DataType);
            }
        }

        public unsafe byte Length
        {
            get
            {
                return m_pAttrValue->Length;
            }
            set
            {
                m_pAttrValue->Length = value;
            }
        }

        /// <summary>
        /// Kept only in this managed object; nothing here writes it into the native record.
        /// </summary>
        public byte PropertyValue
        {
            get
            {
                return m_propertyValue;
            }
            set
            {
                m_propertyValue = value;
            }
        }

        internal unsafe byte* StringValue
        {
            get
            {
                // Reading is allowed only for visible-string attributes and throws for any other
                // type. The setter below does no such check.
                if(m_pAttrValue->DataType != (int)DALLEVIK.SCL.DNP.DNP_DEVICE_ATTR_TYPE.VisibleString)
                {
                    throw new Exception("Attribute value can't be set to string");
                }
                return m_pAttrValue->StringValue;
            }
            set
            {
                m_pAttrValue->StringValue = value;
                // Setting marks the pointer as owned, so FreeAttrValue and SetValue(string) will
                // later release it with FreeHGlobal. The pointer must therefore come from an
                // HGlobal allocation.
                m_allocated = true;
            }
        }

        private unsafe void FreeAttrValue()
        {
            // The string is released before the record is deleted because its pointer is read from
            // that record.
            if (this.m_allocated)
            {
                Marshal.FreeHGlobal((IntPtr)(this.m_pAttrValue->StringValue));
                this.m_allocated = false;
            }

            Module1.delete(this.m_pAttrValue);
            this.m_pAttrValue = null;
        }

        /// <summary>
        /// This is the native record that this object deletes on disposal; it is null after
        /// FreeAttrValue.
        /// </summary>
        internal unsafe DNPDATA_ATTRIBUTE_VALUE* m_pAttrValue;
        private byte m_propertyValue;
        private bool m_allocated;

        [HandleProcessCorruptedStateExceptions]
        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches free the same unmanaged memory, so the disposing flag makes no
            // difference here.
            if (disposing)
            {
                this.FreeAttrValue();
                return;
            }

            this.FreeAttrValue();
        }

        public void Dispose()
        {
            this.Dispose(true);
            // Suppressing finalization keeps the finalizer from running FreeAttrValue again after
            // the pointer has been nulled.
            GC.SuppressFinalize(this);
        }

        //Destructor
        ~DNPDataDeviceAttrValue()
        {
            // Any exception is swallowed so that a failure while freeing cannot end the process
            // from the finalizer thread.
            try
            {
                this.Dispose(true);
            }
            catch (Exception Ex)
            {
            }
        }

    }
}
