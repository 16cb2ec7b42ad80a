using System;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;

namespace DALLEVIK.SCL
{
    /// <summary>
    /// A buffer which can contain integers and floating point numbers in various forms, as well as
    /// pairs of a value and a state number.
    /// </summary>
    public unsafe partial class DALLEVIKAnalogVal : IDisposable
    {
        /// <summary>
        /// Internal pointer to the value buffer
        /// </summary>
        unsafe DALLEVIKAnalogValue* m_pValue;

        /// <summary>
        /// True only when this instance owns m_pValue and must delete it on release.
        /// </summary>
        private bool m_allocated;

        /// <summary>
        /// Get the type of the value contained in the structure
        /// </summary>
        /// <returns>
        /// A DALLEVIK_ANALOG_TYPE enumeration indicating the type of the value
        /// </returns>
        public DALLEVIK_ANALOG_TYPE GetType()
        {
            // Every accessor dereferences m_pValue without a null check, so none of them may be
            // called after the buffer has been released.
            DALLEVIKAnalogValue* pValue = m_pValue;
            return (DALLEVIK_ANALOG_TYPE)pValue->type;
        }

        /// <summary>
        /// Set the value of the contained data to a double value
        /// </summary>
        /// <param name="val">The double value to be placed into the structure</param>
        public void SetDoubleValue(double val)
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            // Each setter writes the type tag before the matching union member. The tag decides
            // which member GetDoubleValue and ToString read back.
            pValue->type = (int)DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_DOUBLE;
            pValue->analogValue.doubleValue = val;
        }

        /// <summary>
        /// Set the value of the contained data to a floating point value
        /// </summary>
        /// <param name="val">The floating point value to be placed into the structure</param>
        public void SetFloatValue(float val)
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            pValue->type = (int)DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_FLOAT;
            pValue->analogValue.floatValue = val;
        }

        /// <summary>
        /// Set the value of the contained data to a character value
        /// </summary>
        /// <param name="val">The char value to be placed into the structure</param>
        public void SetCharValue(sbyte val)
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            pValue->type = (int)DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_CHAR;
            pValue->analogValue.charValue = val;
        }

        /// <summary>
        /// Set the value of the contained data to an unsigned character value
        /// </summary>
        /// <param name="val">The unsigned char value to be placed into the structure</param>
        public void SetUCharValue(byte val)
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            pValue->type = (int)DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_UCHAR;
            pValue->analogValue.ucharValue = val;
        }

        /// <summary>
        /// Set the value of the contained data to an integer value
        /// </summary>
        /// <param name="val">The integer value to be placed into the structure</param>
        public void SetShortValue(short val)
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            pValue->type = (int)DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_SHORT;
            pValue->analogValue.shortValue = val;
        }

        /// <summary>
        /// Set the value of the contained data to an unsigned value
        /// </summary>
        /// <param name="val">The unsigned short value to be placed into the structure</param>
        public void SetUShortValue(ushort val)
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            pValue->type = (int)DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_USHORT;
            pValue->analogValue.ushortValue = val;
        }

        /// <summary>
        /// Set the value of the contained data to an integer value
        /// </summary>
        /// <param name="val">The integer value to be placed into the structure</param>
        public void SetLongValue(int val)
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            pValue->type = (int)DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_LONG;
            pValue->analogValue.longValue = val;
        }

        /// <summary>
        /// Set the value of the contained data to an unsigned value
        /// </summary>
        /// <param name="val">The unsigned long value to be placed into the structure</param>
        public void SetULongValue(uint val)
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            pValue->type = (int)DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_ULONG;
            pValue->analogValue.ulongValue = val;
        }

        /// <summary>
        /// Get the value in the structure as a double
        /// </summary>
        /// <returns>A double value</returns>
        public double GetDoubleValue()
        {
            // Widens whichever union member the type tag selects, so the result is exact for every
            // integer width and for float. For example, a stored ushort of 65535 comes back as
            // 65535.0, not as -1.
            DALLEVIKAnalogValue* pValue = m_pValue;
            switch ((DALLEVIK_ANALOG_TYPE)pValue->type)
            {
                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_SHORT:
                    return pValue->analogValue.shortValue;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_USHORT:
                    return pValue->analogValue.ushortValue;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_LONG:
                    return pValue->analogValue.longValue;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_ULONG:
                    return pValue->analogValue.ulongValue;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_CHAR:
                    return pValue->analogValue.charValue;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_UCHAR:
                    return pValue->analogValue.ucharValue;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_FLOAT:
                    return pValue->analogValue.floatValue;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_DOUBLE:
                    return pValue->analogValue.doubleValue;
            }
            // Reached for the pair types and any unlisted tag, so a value of zero cannot be told
            // apart from an unsupported type.
            return 0.0;
        }

        /// <summary>
        /// Get the value in the structure as a float
        /// </summary>
        /// <returns>A float value</returns>
        public float GetFloatValue()
        {
            // Unlike GetDoubleValue, the typed getters ignore the type tag and reinterpret
            // whatever bytes share the union. They return the stored value only when it was set
            // with the matching setter.
            DALLEVIKAnalogValue* pValue = m_pValue;
            return pValue->analogValue.floatValue;
        }

        /// <summary>
        /// Get the value in the structure as a char
        /// </summary>
        /// <returns>A char value</returns>
        public sbyte GetCharValue()
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            return pValue->analogValue.charValue;
        }

        /// <summary>
        /// Get the value in the structure as an unsigned char
        /// </summary>
        /// <returns>A unsigned char value</returns>
        public byte GetUCharValue()
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            return pValue->analogValue.ucharValue;
        }

        /// <summary>
        /// Get the value in the structure as an short
        /// </summary>
        /// <returns>A short value</returns>
        public short GetShortValue()
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            return pValue->analogValue.shortValue;
        }

        /// <summary>
        /// Get the value in the structure as an unsigned short
        /// </summary>
        /// <returns>A unsigned short value</returns>
        public ushort GetUShortValue()
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            return pValue->analogValue.ushortValue;
        }

        /// <summary>
        /// Get the value in the structure as an int
        /// </summary>
        /// <returns>A int value</returns>
        public int GetLongValue()
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            return pValue->analogValue.longValue;
        }

        /// <summary>
        /// Get the value in the structure as an unsigned int
        /// </summary>
        /// <returns>A unsigned int value</returns>
        public uint GetULongValue()
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            return pValue->analogValue.ulongValue;
        }

        /// <summary>
        /// Get the value in the structure as a string
        /// </summary>
        /// <returns>A string</returns>
        public override String ToString()
        {
            String retStr;
            DALLEVIKAnalogValue* pValue = m_pValue;

            switch ((DALLEVIK_ANALOG_TYPE)pValue->type)
            {
                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_SHORT:
                    retStr = Convert.ToString(pValue->analogValue.shortValue);
                    break;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_USHORT:
                    retStr = Convert.ToString(pValue->analogValue.ushortValue);
                    break;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_LONG:
                    retStr = Convert.ToString(pValue->analogValue.longValue);
                    break;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_ULONG:
                    retStr = Convert.ToString(pValue->analogValue.ulongValue);
                    break;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_CHAR:
                    retStr = Convert.ToString(pValue->analogValue.charValue);
                    break;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_UCHAR:
                    retStr = Convert.ToString(pValue->analogValue.ucharValue);
                    break;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_FLOAT:
                    retStr = Convert.ToString(pValue->analogValue.floatValue);
                    break;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_PAIR:
                    // Pairs print as the value, one space, then the state number. Convert.ToString
                    // uses the current culture, so the decimal separator of the value varies with
                    // the thread's culture.
                    retStr = Convert.ToString(pValue->analogValue.floatPairValue.waypoint_value) + " " + Convert.ToString(pValue->analogValue.floatPairValue.state_number);
                    break;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_DOUBLE:
                    retStr = Convert.ToString(pValue->analogValue.doubleValue);
                    break;

                case DALLEVIK_ANALOG_TYPE.DALLEVIK_ANALOG_DOUBLE_PAIR:
                    retStr = Convert.ToString(pValue->analogValue.doublePairValue.waypoint_value) + " " + Convert.ToString(pValue->analogValue.doublePairValue.state_number);
                    break;

                default:
                    // An unknown type tag yields an empty string rather than throwing.
                    retStr = "";
                    break;
            }
            return retStr;
        }

        /// <summary>
        /// Exposes the raw buffer to code in this assembly. The pointer is valid only until this
        /// object is disposed, because releasing it nulls the stored pointer.
        /// </summary>
        internal unsafe DALLEVIKAnalogValue* Value
        {
            get
            {
                return m_pValue;
            }
        }

        private void ReleaseOnFinalize()
        {
            ReleaseValue();
        }

        private unsafe void ReleaseValue()
        {
            DALLEVIKAnalogValue* pValue = m_pValue;
            // Memory is deleted only when this object allocated it. A buffer borrowed from
            // elsewhere stays with its owner, and the pointer is left untouched in that case.
            if (pValue != null && m_allocated)
            {
                void* ptr = pValue;
                Module1.delete(ptr);
                // Clearing the pointer makes a second release a no-op, so calling Dispose more
                // than once, or Dispose followed by finalization, cannot delete the buffer twice.
                m_pValue = (DALLEVIKAnalogValue*)0;
            }
        }

        /// <summary>
        /// The attribute lets a catch handler in this method observe corrupted-state exceptions
        /// from native code. The method itself has no handler.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Both branches call ReleaseValue, so the native buffer is freed whether the call
            // comes from Dispose or from a finalizer path.
            if (disposing)
            {
                ReleaseValue();
            }
            else
            {
                ReleaseValue();
            }
        }

        /// <summary>
        /// Releases the value buffer owned by this object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // The buffer has already been released, so finalization would have nothing more to do.
            GC.SuppressFinalize(this);
        }
    }
}
