/*
 * Decodes DNP3 object payloads from the received fragment m_pRecFragment into m_currentObject, and
 * every routine moves the shared m_offset past the bytes it reads. The point routines loop over
 * m_numberOfPoints, get each point number from GetPointNumber, and write into m_points and
 * m_flags, which must already have room for that many entries. Get64, GetFloat and GetUnsigned
 * turn raw bytes into values. The group 70 routines each read one object that starts with its own
 * 16-bit size, instead of looping over points.
 */
using System;
using System.Runtime.InteropServices;

namespace DALLEVIK.SCL.DNP.Master
{
    /// <summary>
    /// The object readers the parse routines share, and the float, device attribute and file
    /// objects. All values are little endian, as DNP3 sends them.
    /// </summary>
    public unsafe partial class MDNPResponseParser
    {
        /// <summary>
        /// The point number of the index-th object: taken from its index prefix (qualifiers 0x17
        /// and 0x28, which the read moves past), else counted from the range start. A point that
        /// starts past the received fragment is the object's last: the parse then refuses it.
        /// </summary>
        private UInt16 GetPointNumber(UInt16 index)
        {
            // Each caller's loop rechecks m_numberOfPoints, so setting it to index ends the loop
            // after this pass. Example: 5 points are declared and the fragment runs out at index
            // 3, so the count becomes 3.
            if (m_offset >= m_msgLength)
                m_currentObject.m_numberOfPoints = index;
            switch (m_currentObject.m_qualifier)
            {
                // Qualifier 0x17 puts a one-byte index before each object.
                case 0x17:
                    return m_pRecFragment[m_offset++];
                // Qualifier 0x28 puts a two-byte index before each object.
                case 0x28:
                    {
                        UInt16 point = Get16(m_pRecFragment + m_offset);
                        m_offset += 2;
                        return point;
                    }
                default:
                    // Range qualifiers have no prefix, so the point is the start plus the
                    // position. Example: start 10 and index 2 give point 12.
                    return (UInt16)(m_currentObject.m_firstPointNumber + index);
            }
        }

        private double Get64(byte* pSource)
        {
            double value;
            byte* pValue = (byte*)&value;
            // Copying byte by byte lets the source sit at any alignment inside the fragment.
            for (int i = 0; i < 8; i++)
                pValue[i] = pSource[i];
            return value;
        }

        private float GetFloat(byte* pSource)
        {
            UInt32 bits = Get32(pSource);
            // The 32 bits are read as an IEEE single without any numeric conversion. Example:
            // 0x3F800000 reads as 1.0.
            return *(float*)&bits;
        }

        /// <summary>
        /// Groups 110 to 113: the variation is the length of each string.
        /// </summary>
        private bool GetString()
        {
            m_currentObject.m_strings = new string[m_currentObject.m_numberOfPoints];
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                // Exactly m_variation bytes are read as the string, and the offset then moves by
                // the same amount.
                m_currentObject.m_strings[point] = Marshal.PtrToStringAnsi((IntPtr)(m_pRecFragment + m_offset), m_currentObject.m_variation);
                m_offset += m_currentObject.m_variation;
            }
            return true;
        }

        /* Group 0, a single device attribute: data type, length, value */
        private bool ParseObj0VarOther()
        {
            for (UInt16 index = 0; index < m_currentObject.m_numberOfPoints; index++)
            {
                m_currentObject.m_points[index] = GetPointNumber(index);
                DNPDATA_ATTRIBUTE_VALUE record = new DNPDATA_ATTRIBUTE_VALUE();
                // Each attribute starts with a data type byte and a length byte, and the value
                // follows them.
                record.DataType = m_pRecFragment[m_offset];
                record.Length = m_pRecFragment[m_offset + 1];
                m_offset += 2;
                byte* pValue = m_pRecFragment + m_offset;
                // UINT and INT keep at most 4 bytes. INT is sign-extended by shifting left and
                // then arithmetically right. Example: length 2 and 0xFFFE shift to 0xFFFE0000 and
                // back, giving -2. A FLT of length 4 is read as a single, and any other FLT length
                // is read as 8 bytes.
                if (record.DataType == (int)DNP_DEVICE_ATTR_TYPE.UINT)
                    record.UIntValue = (UInt32)GetUnsigned(pValue, record.Length);
                else if (record.DataType == (int)DNP_DEVICE_ATTR_TYPE.INT)
                    record.IntValue = (Int32)GetUnsigned(pValue, record.Length) << (32 - 8 * record.Length) >> (32 - 8 * record.Length);
                else if (record.DataType == (int)DNP_DEVICE_ATTR_TYPE.FLT && record.Length == 4)
                    record.FloatValue = GetFloat(pValue);
                else if (record.DataType == (int)DNP_DEVICE_ATTR_TYPE.FLT)
                    record.DoubleValue = Get64(pValue);

                MDNPDeviceAttrObject deviceAttrObject = new MDNPDeviceAttrObject();
                deviceAttrObject.m_attrValue = new DNPDataDeviceAttrValue(&record);
                // A VSTR value is decoded only after the record copy, from the same Length bytes.
                if (record.DataType == (int)DNP_DEVICE_ATTR_TYPE.VSTR)
                    deviceAttrObject.m_attrValue.SetValue(Marshal.PtrToStringAnsi((IntPtr)pValue, record.Length));
                m_currentObject.m_DeviceAttrList.Add(deviceAttrObject);
                // The offset moves by Length for every type, so a type that matched no branch
                // above is still skipped.
                m_offset += record.Length;
            }
            return true;
        }

        private static UInt32 GetUnsigned(byte* pSource, int length)
        {
            UInt32 value = 0;
            // Bytes are combined from the highest address down, so the first byte is least
            // significant. Example: 34 12 gives 0x1234. A length of 0 gives 0.
            for (int i = Math.Min(length, 4) - 1; i >= 0; i--)
                value = (value << 8) | pSource[i];
            return value;
        }

        /* Flag, then a single-precision float: groups 30, 32 and 40 variation 5, 5 and 3 */
        private bool ParseFlagAndFloat()
        {
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                // Each point takes 5 bytes: one flag byte, then the float.
                m_currentObject.m_flags[point] = m_pRecFragment[m_offset];
                m_offset += 1;
                m_currentObject.m_doubleValues[point] = GetFloat(m_pRecFragment + m_offset);
                m_offset += 4;
            }
            return true;
        }

        bool ParseObj30Var5() { return ParseFlagAndFloat(); }

        bool ParseObj32Var5() { return ParseFlagAndFloat(); }

        bool ParseObj40Var3() { return ParseFlagAndFloat(); }

        /* Group 34 Var 3 -- floating point deadband */
        bool ParseObj34Var3()
        {
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_doubleValues[point] = GetFloat(m_pRecFragment + m_offset);
                m_offset += 4;
            }
            return true;
        }

        /* Group 41 Var 3 -- floating point output block: value, then control status */
        bool ParseObj41Var3()
        {
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_doubleValues[point] = GetFloat(m_pRecFragment + m_offset);
                m_offset += 4;
                // In this group the status byte follows the value, the reverse of
                // ParseFlagAndFloat.
                m_currentObject.m_flags[point] = m_pRecFragment[m_offset];
                m_offset += 1;
            }
            return true;
        }

        /* Group 43 Var 5 -- floating point output command event: status, then value */
        bool ParseObj43Var5()
        {
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                // Here the leading status byte goes into m_statuses instead of m_flags.
                m_currentObject.m_statuses[point] = m_pRecFragment[m_offset];
                m_offset += 1;
                m_currentObject.m_doubleValues[point] = GetFloat(m_pRecFragment + m_offset);
                m_offset += 4;
            }
            return true;
        }

        /* Group 70 Var 5 -- File Transport: handle, block number, then the block's data */
        bool ParseObj70Var5()
        {
            m_currentObject.m_bytesInObject = Get16(m_pRecFragment + m_offset);
            m_offset += 2;
            m_currentObject.m_handle = Get32(m_pRecFragment + m_offset);
            m_offset += 4;
            m_currentObject.m_block = Get32(m_pRecFragment + m_offset);
            m_offset += 4;
            // The object size counts the 4-byte handle and the 4-byte block number. Example: 108
            // gives 100 data bytes, which are skipped over but not copied.
            m_currentObject.m_size = (UInt32)(m_currentObject.m_bytesInObject - 8);
            m_offset += m_currentObject.m_size;
            return true;
        }

        /* Group 70 Var 7 -- File Descriptor (one directory entry) */
        bool ParseObj70Var7()
        {
            MDNPFileInfoObject info = new MDNPFileInfoObject();
            m_currentObject.m_bytesInObject = Get16(m_pRecFragment + m_offset);
            // The header fields sit at fixed offsets counted from the size prefix. Among them, the
            // time takes the 6 bytes from offset 12 through 17.
            info.m_fileNameOffset = Get16(m_pRecFragment + m_offset + 2);
            UInt16 fileNameSize = Get16(m_pRecFragment + m_offset + 4);
            info.m_fileType = Get16(m_pRecFragment + m_offset + 6);
            info.m_fileSize = Get32(m_pRecFragment + m_offset + 8);
            info.m_time = GetTime(m_pRecFragment + m_offset + 12);
            info.m_permissions = Get16(m_pRecFragment + m_offset + 18);
            info.m_requestId = Get16(m_pRecFragment + m_offset + 20);
            // The name is always read from offset 22, directly after the header; m_fileNameOffset
            // is only stored.
            info.m_fileName = Marshal.PtrToStringAnsi((IntPtr)(m_pRecFragment + m_offset + 22), fileNameSize);
            // Example: a 5-byte name moves the offset by 27.
            m_offset += (UInt32)(22 + fileNameSize);
            m_currentObject.m_currentFileInfo = info;
            // m_currentFileInfo holds the entry just read, and the list gathers every entry parsed
            // into this object.
            m_currentObject.m_FileInfoList.Add(info);
            return true;
        }
    }
}
