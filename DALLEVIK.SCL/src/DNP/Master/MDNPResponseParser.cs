/*
 * Decodes one received DNP application fragment. ParseResponse copies status, timing and the
 * last-response flag out of a native response struct and moves the fragment into a zero-padded
 * pinned buffer. It reads the four-byte application header, then alternates ParseObjectHeader and
 * ParseObjectData until the length is used up or a stage returns false. All parsing methods share
 * the cursor m_offset and the pointer m_pRecFragment, and each advances the cursor by exactly the
 * bytes it read, so the next object stays aligned. The header step sets the point count that the
 * data parsers use to size and fill m_currentObject.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace DALLEVIK.SCL.DNP.Master
{
    /// <summary>
    /// Summary description for MDNPResponseParser.
    /// </summary>
    public unsafe partial class MDNPResponseParser : IDisposable
    {
        /// <summary>
        /// Copied unchanged from the response struct on each ParseResponse call and returned by
        /// ResponseTime.
        /// </summary>
        protected UInt32 m_responseTime;
        /// <summary>
        /// Raw status word from the response struct, cast to the channel's enum. It is set even
        /// when the struct carries no received data.
        /// </summary>
        protected DNPChannel.RESPONSE_STATUS m_status;
        /// <summary>
        /// Set from a byte-sized field of the response struct: any nonzero value reads as true.
        /// </summary>
        protected bool m_last;
        /// <summary>
        /// Byte cursor into m_pRecFragment, counted from the first byte of the application header.
        /// ParseApplicationHeader resets it to 4 and every later reader adds what it consumed, so
        /// ParseResponse compares it with m_msgLength to decide whether another object follows.
        /// </summary>
        protected UInt32 m_offset;
        /// <summary>
        /// Length of the received fragment in bytes, read from the receive-data struct. It sizes
        /// the managed copy and bounds the object loop.
        /// </summary>
        protected UInt16 m_msgLength;
        /// <summary>
        /// Counts objects whose header and data both parsed within the length. It is reset to 0 at
        /// the start of each ParseResponse call.
        /// </summary>
        protected UInt32 m_objectIndex;
        /// <summary>
        /// First header byte, stored as read without decoding its bits.
        /// </summary>
        protected Byte m_ac;
        /// <summary>
        /// Second header byte, stored as read.
        /// </summary>
        protected Byte m_fc;
        /// <summary>
        /// Built from header bytes 2 and 3 with byte 2 as the high byte, unlike the little-endian
        /// fields in the object data.
        /// </summary>
        protected UInt16 m_iin;
        /// <summary>
        /// The object being filled. Header and data parsers read its group, variation, qualifier
        /// and count, and write their arrays into it, so it must be set before either runs.
        /// </summary>
        protected MDNPResponseObject m_currentObject;
        /// <summary>
        /// Parsed objects in the order they appear in the fragment. An object is appended before
        /// its header is parsed, so a failing object is also in the list.
        /// </summary>
        protected List<MDNPResponseObject> m_ObjectList;

        /// <summary>
        /// Copied from each response struct and kept with the parser.
        /// </summary>
        DALLEVIKSessionStruct *m_pSession;
        /// <summary>
        /// Native receive data for the current response. When it is null, ParseResponse records
        /// only status, time and the last flag.
        /// </summary>
        DALLEVIKSessionRxDataStruct *m_pRxData;
        /// <summary>
        /// Starts at the native application data for the header read, then is repointed at the
        /// pinned managed copy, so every object reader goes through the padded buffer.
        /// </summary>
        byte *m_pRecFragment;

        /// <summary>
        /// Copies the header and status values of another parser. The object list is assigned by
        /// reference, so both parsers share one List and see each other's additions. The cursor,
        /// object index and native pointers are not copied and keep their default values.
        /// </summary>
        public MDNPResponseParser(MDNPResponseParser responseParser)
        {
            m_responseTime = responseParser.m_responseTime;
            m_status = responseParser.m_status;
            m_msgLength = responseParser.m_msgLength;
            m_last = responseParser.m_last;
            m_ac = responseParser.m_ac;
            m_fc = responseParser.m_fc;
            m_iin = responseParser.m_iin;
            m_ObjectList = responseParser.m_ObjectList;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public MDNPResponseParser()
        {
            // Starts empty. Each ParseResponse call appends to it.
            m_ObjectList = new List<MDNPResponseObject>();
        }

        /// <summary>
        /// Has no body. It is the hook that Dispose(true) calls for managed cleanup.
        /// </summary>
        private void ReleaseResources()
        {
        }

        /// <summary>
        /// Implements the Dispose method for classes that require explicit
        /// cleanup of resources.
        /// </summary>
        public void Dispose()
        {
            // Runs the managed cleanup path, then tells the runtime that no finalizer pass is
            // needed for this instance.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Call the specific XXXDispose methods to free depending objects.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // With disposing false there is no managed work to do, so nothing runs.
            if ( disposing )
            {
                ReleaseResources();
            }
        }

        /// <summary>
        /// Entry point for one response. It must be called with a valid struct pointer, since every
        /// field is read without a null check on pResponse itself. Header and object parsing happen
        /// only when pRxData is non-null. Results land in the member fields and in m_ObjectList.
        /// </summary>
        public void ParseResponse(DNPChannelResponseStruct *pResponse)
        {
            // Initialize the member variables
            m_pSession = pResponse->pSession;
            // A null pointer here skips all parsing, so the header fields and object list keep
            // whatever an earlier call left.
            m_pRxData = pResponse->pRxData;
            // Plain numeric cast: a status number with no matching enum member is kept as an
            // unnamed enum value, not rejected.
            m_status = (DNPChannel.RESPONSE_STATUS)pResponse->status;
            m_responseTime = pResponse->responseTime;
            // Normalises the native flag so that 1, 0xFF or any other nonzero value become true.
            m_last = (pResponse->last != 0);

            if ( m_pRxData != null )
            {
                // Point directly to the L Application Fragment (as to skip the TL) 
                m_pRecFragment = m_pRxData->pApplicationData;

                // Parse Application Header  
                if ( ParseApplicationHeader() )
                {
                    // Points to total bytes in the response
                    DALLEVIKSessionRxDataStruct* pRxData = (DALLEVIKSessionRxDataStruct*)((byte*)m_pRxData + 8);
                    // The 16-bit count eight bytes into the receive-data struct becomes
                    // m_msgLength, which sizes both the copy and the padding. The loop condition
                    // below rereads the same location.
                    m_msgLength = *(UInt16*)pRxData;
                    // Object numbering restarts for each response even though m_ObjectList is not
                    // emptied here.
                    m_objectIndex = 0;

                    // The objects are read from a copy of the fragment followed by zeros, room for two
                    // of the largest points (a device attribute list takes up to 512 bytes): a point
                    // that starts past the end stops its object (GetPointNumber), and an object that
                    // ran past the end is refused below, so no count or range reads beyond the copy.
                    byte[] fragment = new byte[m_msgLength + 0x400];
                    // Copies exactly m_msgLength bytes from the native fragment. The extra 0x400
                    // bytes of the managed array stay zero, so reads past the real data see zeros.
                    // For example, a 20-byte fragment gives a 1044-byte array whose last 1024
                    // bytes are zero.
                    Marshal.Copy((IntPtr)m_pRecFragment, fragment, 0, m_msgLength);
                    // Pinning keeps the array at a fixed address while raw pointers index into it.
                    // Without it the garbage collector could move the array mid-parse.
                    GCHandle pinnedFragment = GCHandle.Alloc(fragment, GCHandleType.Pinned);
                    // The copy starts at the same byte as the native fragment, so m_offset
                    // (already 4 after the header) stays valid against the new pointer.
                    m_pRecFragment = (byte*)pinnedFragment.AddrOfPinnedObject();

                    // go through the objects read
                    // *pRecFragment currently points to the first octet in the first object
                    if ( m_offset < *(UInt16*)pRxData )
                    {
                        // One iteration per object: append a fresh object, parse its header, then
                        // its data. For example, a 10-byte fragment with the header at offset 4
                        // enters the loop because 4 < 10, and exits once the offsets consumed
                        // reach 10.
                        do
                        {
                            // A new object per iteration keeps each object's arrays separate from
                            // the previous one's.
                            m_currentObject = new MDNPResponseObject();
                            // Added before parsing, so a header or data failure still leaves this
                            // partly filled object at the end of m_ObjectList.
                            m_ObjectList.Add(m_currentObject);

                            // Next Parse Object Header
                            if(ParseObjectHeader())
                            {
                                // Next Parse the object itself
                                if(ParseObjectData() && m_offset <= m_msgLength)
                                {
                                    // Setup for next Object
                                    m_objectIndex++;
                                }
                                else
                                    break;
                            }
                            else
                                break;
                        }
                        while ( m_offset < *(UInt16*)((byte*)m_pRxData + 8));
                    }
                    // Unpins the copy once every object has been read. Parsed values already live
                    // in each object's own arrays.
                    pinnedFragment.Free();
                }
            }
        }


        #region Public Properties /////////////////////////////////////////////

        public UInt32 ResponseTime {
            get { return m_responseTime ; }
        }

        public DNPChannel.RESPONSE_STATUS Status {
            get { return m_status ; }
        }
        /** True if this is the last of multiple responses to a single request.
         *  Single, Final Response, or Unsolicitied Response == TRUE
         *  Only First...Interims are FALSE
        */
        public bool Last {
            // Marshals the bool as a single byte when the getter is called across an interop
            // boundary.
            [return: MarshalAs(UnmanagedType.U1)]
            get { return m_last; }
        }

        #endregion Public Properties //////////////////////////////////////////

        #region Private functions

        /// <summary>
        /// Reads the four-byte application header at the start of the fragment and always reports
        /// success, so ParseResponse always goes on to the object loop.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] 
        private bool ParseApplicationHeader()
        {
            byte* pRecFragment = m_pRecFragment;
            m_ac = *(pRecFragment + 0);
            m_fc = *(pRecFragment + 1);
            // For example, header bytes 2 and 3 of 0x80 and 0x02 give m_iin 0x8002.
            m_iin = (UInt16)(((*(pRecFragment + 2)) << 8) |  ((*(pRecFragment + 3))));
            // Object headers start right after the four header bytes. This reset also discards any
            // cursor value left from an earlier response.
            m_offset = 4;
            return true;
        }

        /// <summary>
        /// Reads the three fixed bytes (group, variation, qualifier), then the range or count field
        /// whose size depends on the qualifier, and sets m_numberOfPoints. It returns false for an
        /// unknown qualifier or an inverted range, which ends ParseResponse's loop.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] 
        private bool ParseObjectHeader()
        {
            // Each of the three fixed bytes is read at the cursor, and the cursor moves one byte
            // after each, so the order group, variation, qualifier is fixed.
            m_currentObject.m_group = *(m_pRecFragment + m_offset);
            m_offset += 1;
            m_currentObject.m_variation = *(m_pRecFragment + m_offset);
            m_offset += 1;
            m_currentObject.m_qualifier = *(m_pRecFragment + m_offset);
            m_offset += 1;
            
            MDNPResponseObject thisOne =m_currentObject;

            // Sizes of the range or count field consumed: 0x00 takes 2 bytes, 0x01 takes 4, 0x07
            // takes 1, 0x08 takes 2, 0x17 takes 1, 0x1B and 0x5B take 1, and 0x28 takes 2.
            switch(thisOne.m_qualifier)
            {
                // One-byte start and stop indices, read in that order.
                case 0x00: // Start-Stop 8 bit indices 
                {
                    thisOne.m_firstPointNumber = *(m_pRecFragment + m_offset);
                    m_offset += 1;
                    m_currentObject.m_stop = *(m_pRecFragment + m_offset);
                    m_offset += 1;
                    // A stop below the start would make the count negative, so the object is
                    // refused and parsing stops.
                    if (m_currentObject.m_stop < thisOne.m_firstPointNumber)
                        return false;
                    thisOne = m_currentObject;
                    // Inclusive range. For example, start 3 and stop 7 give 7 - 3 + 1 = 5 points,
                    // and the full 0 to 255 range gives 256.
                    thisOne.m_numberOfPoints = (UInt16)(thisOne.m_stop - thisOne.m_firstPointNumber + 1); 
                }
                break;

                // Two-byte little-endian start and stop indices.
                case 0x01: // Start-Stop 16 bit indices 
                {
                    byte* pTmp = m_pRecFragment + m_offset;
                    // For example, bytes 0x2C 0x01 give 0x012C = 300.
                    thisOne.m_firstPointNumber = (UInt16)(((*(pTmp + 1)) << 8) | (*pTmp));
                    m_offset += 2;
                    byte* pTmp2 = m_pRecFragment + m_offset;
                    m_currentObject.m_stop = (UInt16)(((*(pTmp2 + 1)) << 8) | (*pTmp2));
                    m_offset += 2;
                    if (m_currentObject.m_stop < thisOne.m_firstPointNumber)
                        return false;
                    thisOne = m_currentObject;
                    // Inclusive count as in the one-byte case. For the full range 0 to 65535 the
                    // sum is 65536, which the UInt16 cast wraps to 0 in the default unchecked
                    // context.
                    thisOne.m_numberOfPoints = (UInt16)(thisOne.m_stop - thisOne.m_firstPointNumber + 1); 
                }
                break;

                // One count byte, with numbering forced to start at 0. A count byte of 0 gives
                // empty arrays, and the data parsers then read nothing.
                case 0x07: // Limit = 1 byte 
                {
                    thisOne.m_firstPointNumber = 0;
                    m_currentObject.m_numberOfPoints = *(m_pRecFragment+m_offset);
                    m_offset += 1;
                }
                break;

                // Two-byte little-endian count, numbering from 0. For example, 0x10 0x00 gives 16
                // points.
                case 0x08: // Limit = 2 bytes 
                {
                    thisOne.m_firstPointNumber = 0;
                    byte* pTmp = m_pRecFragment + m_offset;
                    m_currentObject.m_numberOfPoints = (UInt16)(((*(pTmp + 1)) << 8) | (*pTmp));
                    m_offset += 2;
                }
                break;

                // Only the one-byte count is read here. m_firstPointNumber is not assigned in this
                // case and keeps the object's initial value.
                case 0x17: // Limit = 1 byte 
                {
                    thisOne.m_numberOfPoints = *(m_pRecFragment+m_offset);
                    m_offset += 1;
                }
                break;

                // Shares the one-byte count handling of 0x17.
                case 0x1B: 
                case 0x5B: 
                {
                    thisOne.m_numberOfPoints = *(m_pRecFragment+m_offset);
                    m_offset += 1;
                }
                break;
                
                // Two-byte little-endian count. As with 0x17, the first point number is not
                // assigned here.
                case 0x28: // Limit = 2 bytes 
                {
                    byte* pTmp = m_pRecFragment + m_offset;
                    thisOne.m_numberOfPoints = (UInt16)(((*(pTmp + 1)) << 8) | (*pTmp));
                    m_offset += 2;
                }
                break;
                // Any other qualifier makes the header unreadable, so the object stays in the list
                // with only group, variation and qualifier set.
                default: 
                return false; 
            } 
            return true;
        }

        /* Setup to call the appropriate parser for different MDNPResponseObject Types*/
        [return: MarshalAs(UnmanagedType.U1)] 
        private bool ParseObjectData()
        {
            // Values, point numbers and flags are allocated for every object before dispatch,
            // sized by the header's count, so parsers that never write flags or values leave them
            // zero.
            MDNPResponseObject thisOne = m_currentObject;
            thisOne.m_values = new uint[thisOne.m_numberOfPoints];
            thisOne = m_currentObject;
            thisOne.m_points = new ushort[thisOne.m_numberOfPoints];
            thisOne = m_currentObject;
            thisOne.m_flags = new byte[thisOne.m_numberOfPoints];

            // Dispatches on the group byte and returns the chosen parser's result. A group whose
            // case only breaks falls through to the final return false and ends the object loop.
            switch (m_currentObject.m_group)
            {
                case 0x00: return ParseObj0();
                case 0x01: return ParseObj1();
                case 0x02: return ParseObj2();
                case 0x03: return ParseObj3();
                case 0x04: return ParseObj4();
                case 0x05: break;
                case 0x06: break;
                case 0x07: break;
                case 0x08: break;
                case 0x09: break;
                case 0x0A: return ParseObj10();
                case 0x0B: return ParseObj11();
                case 0x0C: return ParseObj12();
                case 0x0D: return ParseObj13();
                case 0x0E: break;
                case 0x0F: break;
                case 0x10: break;
                case 0x11: break;
                case 0x12: break;
                case 0x13: break;
                case 0x14: return ParseObj20();
                case 0x15: return ParseObj21();
                case 0x16: return ParseObj22();
                case 0x17: return ParseObj23();
                case 0x18: break;
                case 0x19: break;
                case 0x1A: break;
                case 0x1B: break;
                case 0x1C: break;
                case 0x1D: break;
                case 0x1E: return ParseObj30();
                case 0x1F: break;
                // Group 0x20 and group 0x2A both go to the same parser, so both are read with the
                // ParseObj32 variation layouts.
                case 0x20: return ParseObj32();
                case 0x21: break;
                case 0x22: return ParseObj34();
                case 0x23: break;
                case 0x24: break;
                case 0x25: break;
                case 0x26: break;
                case 0x27: break;
                case 0x28: return ParseObj40();
                case 0x29: return ParseObj41();
                case 0x2A: return ParseObj32();
                case 0x2B: return ParseObj43();
                case 0x2C: break;
                case 0x2D: break;
                case 0x2E: break;
                case 0x2F: break;
                case 0x30: break;
                case 0x31: break;
                case 0x32: return ParseObj50();
                case 0x33: return ParseObj51();
                case 0x34: return ParseObj52();
                case 0x35: break;
                case 0x36: break;
                case 0x37: break;
                case 0x38: break;
                case 0x39: break;
                case 0x3A: break;
                case 0x3B: break;
                case 0x3C: break;
                case 0x3D: break;
                case 0x3E: break;
                case 0x3F: break;
                case 0x40: break;
                case 0x41: break;
                case 0x42: break;
                case 0x43: break;
                case 0x44: break;
                case 0x45: break;
                case 0x46: return ParseObj70();
                case 0x47: break;
                case 0x48: break;
                case 0x49: break;
                case 0x4A: break;
                case 0x4B: break;
                case 0x4C: break;
                case 0x4D: break;
                case 0x4E: break;
                case 0x4F: break;
                case 0x50: break;
                case 0x51: break;
                case 0x52: break;
                case 0x53: break;
                case 0x54: break;
                case 0x55: break;
                case 0x56: break;
                case 0x57: break;
                case 0x58: break;
                case 0x59: break;
                case 0x5A: break;
                case 0x5B: break;
                case 0x5C: break;
                case 0x5D: break;
                case 0x5E: break;
                case 0x5F: break;
                case 0x60: break;
                case 0x61: break;
                case 0x62: break;
                case 0x63: break;
                case 0x64: break;
                case 0x65: break;
                case 0x66: break;
                case 0x67: break;
                case 0x68: break;
                case 0x69: break;
                case 0x6A: break;
                case 0x6B: break;
                case 0x6C: break;
                case 0x6D: break;
                // Groups 0x6E through 0x71 all share GetString.
                case 0x6E: return GetString();
                case 0x6F: return GetString();
                case 0x70: return GetString();
                case 0x71: return GetString();
                default:
                    break;
            } 
            // Reached for groups with no parser. The false return stops ParseResponse after this
            // object.
            return false;
        }

        /* Parse Object Group 0 -- Test Objects */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj0()
        {
            // Variation 255 is read as a list of attribute variation and property pairs. Every
            // other variation goes to ParseObj0VarOther.
            if (m_currentObject.m_variation == 255)
                return ParseObj0Var255();
            else
                return ParseObj0VarOther();
        }

        /// <summary>
        /// For each point, reads a two-byte length prefix and then that many bytes as variation and
        /// property pairs, into one MDNPDeviceAttrObject added to the object's attribute list. It
        /// always returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj0Var255()
        {
            int len, i;
            // This variation can not be qualified 
            for (UInt16 index = 0; index < m_currentObject.m_numberOfPoints; index++)
            {
                // The point number is taken before the length prefix is read.
                m_currentObject.m_points[index] = GetPointNumber(index);

                MDNPDeviceAttrObject deviceAttrObject = new MDNPDeviceAttrObject();
                m_currentObject.m_DeviceAttrList.Add(deviceAttrObject);

                // The first prefix byte only matters when it is 0xFF, which adds 0x100 to the
                // length.
                Byte tmp = m_pRecFragment[m_offset]; 
                m_offset++; 
                len = m_pRecFragment[m_offset]; 
                m_offset++;
                // Length *2 to get the total size for the list with Variation and Propertie 
                if (tmp == 0xff) 
                    len += 0x100;

                // The length counts bytes, and each pair takes two, so it is halved. For example,
                // a length byte of 0x10 gives 8 pairs (16 bytes). With a 0xFF first byte and 0x10
                // it becomes 0x110 = 272, giving 136 pairs. An odd length drops its last byte from
                // the count, and that byte is not consumed.
                len /= 2;
                deviceAttrObject.m_attrVariationQuantity = (UInt16)len;
                // Both arrays get the same size, so index i in each describes the same pair.
                deviceAttrObject.m_attrVariations = new Byte[len]; 
                deviceAttrObject.m_attrProperties = new Byte[len]; 
            
                // Reads the pairs in wire order, variation byte first, and moves the cursor two
                // bytes per pair.
                for (i=0; i< len ; i++)
                {
                    deviceAttrObject.m_attrVariations[i] = m_pRecFragment[m_offset]; 
                    m_offset++; 
                    deviceAttrObject.m_attrProperties[i] = m_pRecFragment[m_offset]; 
                    m_offset++; 
                }
            } 
                return true;
        }

        /* Parse Object Group 1 -- Binary Input */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj1()
        {   
            // Only variations 1 and 2 are handled. Any other variation returns false and stops the
            // object loop.
            switch (m_currentObject.m_variation)
            {
                case 1 : // Object Packed Format 
                    return ParseObj1Var1();
                case 2 : // Object With Flags 
                    return ParseObj1Var2();
                default: //Else not supported
                    return false;
            } 
        }

        /* Parse Group 1 Var 1 Object Point Data */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj1Var1()
        {
            // Reads one bit per point, starting at bit 0 of the current byte. It sets flags to 1
            // because the packed format carries none. With qualifiers 0x17 and 0x28 each point
            // uses its own byte.
            int point;
            int t = 0 ;
            point = 0 ;
            while (point < m_currentObject.m_numberOfPoints)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                // Tests bit t of the current byte. For example, 0x05 gives 1, 0 and 1 for bits 0,
                // 1 and 2.
                m_currentObject.m_values[point] = ((m_pRecFragment[m_offset] & (1 << t)) == 0) ? (uint)0:1 ;
                m_currentObject.m_flags[point] = 1;

                // Under 0x17 or 0x28, t stays 0 and the cursor moves a whole byte per point.
                switch (m_currentObject.m_qualifier)
                {
                    case 0x17:
                    case 0x28:
                        {
                            m_offset += 1;
                            break;
                        }
                    default:
                        {
                            // Moves to the next bit, and after bit 7 resets to bit 0 of the
                            // following byte.
                            t++ ;
                            if (t > 7)
                            {
                                t = 0 ;                                            
                                m_offset += 1;
                            }
                            break;
                        }
                }
                point++ ;
            }

            // Consumes the last partly used byte. For example, 10 points use bits 0 to 7 of byte
            // one (cursor +1, t back to 0) and bits 0 to 1 of byte two (t = 2), so one more byte
            // is skipped, for 2 bytes in all.
            switch (m_currentObject.m_qualifier)
            {
                case 0x17:
                case 0x28:
                    break;
                default:
                    if (t != 0 )
                        m_offset += 1;
                    break;
            }

            return true;
        }

       /* Parse Group 1 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj1Var2()
        {
            // One byte per point: bit 7 is the value and bits 0 to 6 are kept as flags. For
            // example, 0x81 gives value 1 and flags 0x01.
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_values[point] = (m_pRecFragment[m_offset] >> 7) == 0 ? (uint)0 : (uint)1;
                m_currentObject.m_flags[point] = (Byte)(m_pRecFragment[m_offset] & 0x7f);
                m_offset += 1;
            }
            return true;
        }


        /* Parse Object Group 2 -- Binary Input Event */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj2()
        {
            // Variations 1 to 3 are handled; others return false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj2Var1();
                case 2:
                    return ParseObj2Var2();
                case 3:
                    return ParseObj2Var3();
                default: //Else not supported
                    return false;
            }
        }

        /* Parse Group 2 Var 1 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj2Var1()
        {
            // Same one-byte layout as the group 1 with-flags form: bit 7 is the value and the low
            // seven bits are flags.
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_values[point] = (m_pRecFragment[m_offset] >> 7) == 0 ? (uint)0 : (uint)1;
                m_currentObject.m_flags[point] = (Byte)(m_pRecFragment[m_offset] & 0x7f);
                m_offset += 1;
            }
            return true;
        }

        /* Parse Group 2 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj2Var2()
        {
            // Seven bytes per point: the state byte as in variation 1, then a six-byte time read
            // by GetTime. For example, 4 points consume 28 bytes.
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_values[point] = (m_pRecFragment[m_offset] >> 7) == 0 ? (uint)0 : (uint)1;
                m_currentObject.m_flags[point] = (Byte)(m_pRecFragment[m_offset] & 0x7f);
                m_offset += 1;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
                return true;
        }

        /* Parse Group 2 Var 3 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj2Var3()
        {
            // Three bytes per point: the state byte, then a two-byte little-endian relative time.
            // For example, bytes 0x01 0x00 0xE8 0x03 give value 0, flags 0x01 and relative time
            // 1000.
            m_currentObject.m_relativeTimes = new ushort[m_currentObject.m_numberOfPoints];

            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_values[point] = (m_pRecFragment[m_offset] >> 7) == 0 ? (uint)0 : (uint)1;
                m_currentObject.m_flags[point] = (Byte)(m_pRecFragment[m_offset] & 0x7f);
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_relativeTimes[point] = (UInt16)(((*(pTmp + 1)) << 8) | (*(pTmp + 0)));
                m_offset += 2;
            }
            return true;
        }

        /* Parse Object Group 0x03 -- Double-Bit Binary Input */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj3()
        {
            // Variations 1 and 2 are handled; others return false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj3Var1();
                case 2:
                    return ParseObj3Var2();
                default: //Else not supported
                    return false;
            }
        }

        /* Parse Group 3 Var 1 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj3Var1()
        {
            // Packs two bits per point, four points per byte, starting at bits 0 to 1. Flags are
            // set to 1 because none are carried. Qualifiers 0x17 and 0x28 again give each point
            // its own byte.
            int i, t = 0;
            i = 0 ;
            while ( i < m_currentObject.m_numberOfPoints)
            {
                m_currentObject.m_points[i] = GetPointNumber((ushort)i);

                // Masks the two bits at position t, then shifts them down to 0 to 3. For example,
                // byte 0xB4 yields 0, 1, 3 and 2 for t = 0, 2, 4 and 6.
                m_currentObject.m_values[i] = (uint)((m_pRecFragment[m_offset]) & (3 << t)) >> t;
                m_currentObject.m_flags[i] = 1 ;

                switch (m_currentObject.m_qualifier)
                {
                    case 0x17:
                    case 0x28:
                        {
                            m_offset += 1;
                        }
                        break;

                    default:
                        {
                            // t runs 0, 2, 4, 6. Stepping past 6 means the byte is used up, so the
                            // cursor moves on and t restarts at 0.
                            t += 2 ;

                            if (t > 6)
                            {
                                t = 0 ;                                            
                                m_offset += 1;
                            }
                        }
                        break ;
                }
                i++ ;
            }

            // For example, 5 points fill one byte and the first two bits of a second, leaving t =
            // 2, so the second byte is skipped here, for 2 bytes in all.
            switch (m_currentObject.m_qualifier)
            {
                case 0x17:
                case 0x28:
                    break;
                default:
                    // Move to next octet if previous had points left out.
                    if (t != 0 ) 
                        m_offset += 1;
                    break;
            }
                return true;
        } 

        /* Parse Group 3 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj3Var2()
        {
            // One byte per point: the top two bits are the value (0 to 3) and the low six bits are
            // kept as flags.
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                // For example, 0xC1 gives value 3 and flags 0x01. 0x41 gives value 1.
                m_currentObject.m_values[point] = (uint)(m_pRecFragment[m_offset]) >> 6;
                m_currentObject.m_flags[point] = (Byte)(m_pRecFragment[m_offset] & 0x3f);
                m_offset += 1;
            }
                return true;
        }

        /// <summary>
        /// Variations 1 to 3 are handled; others return false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj4()
        {
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj4Var1();
                case 2:
                    return ParseObj4Var2();
                case 3:
                    return ParseObj4Var3();
                default: //Else not supported
                    return false;
            }
        }

        /* Parse Group 4 Var 1 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj4Var1()
        {
            // Same one-byte split as the group 3 with-flags form: two value bits on top, six flag
            // bits below.
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_values[point] = (uint)(m_pRecFragment[m_offset]) >> 6;
                m_currentObject.m_flags[point] = (Byte)(m_pRecFragment[m_offset] & 0x3f);
                m_offset += 1;
            }
            return true;
        }

        /* Parse Group 4 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj4Var2()
        {
            // Nine bytes per point would be wrong here; each point is the state byte plus a
            // six-byte time, 7 bytes in all.
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];
            
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_values[point] = (uint)(m_pRecFragment[m_offset]) >> 6;
                m_currentObject.m_flags[point] = (Byte)(m_pRecFragment[m_offset] & 0x3f);
                m_offset += 1;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
            return true;
        }

        /* Parse Group 4 Var 3 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj4Var3()
        {
            // Three bytes per point: the state byte, then a two-byte little-endian relative time
            // stored in m_relativeTimes.
            m_currentObject.m_relativeTimes = new UInt16[m_currentObject.m_numberOfPoints];

            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_values[point] = (uint)(m_pRecFragment[m_offset]) >> 6;
                m_currentObject.m_flags[point] = (Byte)(m_pRecFragment[m_offset] & 0x3f);
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_relativeTimes[point] = (UInt16)((*(pTmp + 1)) << 8 | *(pTmp + 0)); 
                m_offset += 2;
            }
            return true;
        }

        /* Parse Object Group 0x0A -- Binary Output Status */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj10()
        {   
            // Variations 1 and 2 are handled; others return false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                        return ParseObj10Var1();
                case 2:
                        return ParseObj10Var2();
                default:
                        return false;
            }
        }

        /* Parse Group 10 Var 1 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj10Var1()
        {
            // Reads one bit per point from packed bytes in the same bit order as group 1 variation
            // 1, with flags set to 1. The cursor steps per qualifier as shown in the switch below.
            int point;
            int t;
            t=0;
            point =0;
            while ( point < m_currentObject.m_numberOfPoints)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_values[point] = ((m_pRecFragment[m_offset] & (1 << t)) == 0 ) ? (uint)0:1 ;
                m_currentObject.m_flags[point] = 1;

                switch (m_currentObject.m_qualifier)
                {
                    case 0x17:
                    case 0x28:
                        {
                            // Obj. Variation points are indexed thru limits ignore for now.
                            m_offset += 2;
                            break;
                        }
                    default:
                        {
                            t++ ;       // Next Bit
                            if (t > 7)
                            {
                                t = 0 ;                                            
                                m_offset += 1;
                            }
                            break;
                        }
                }
                point++ ;
            }

            // Consumes a trailing partly used byte, as in the other packed parsers. For example, 3
            // points leave t = 3, so one byte is consumed in total.
            switch (m_currentObject.m_qualifier)
            {
                case 0x17:
                case 0x28:
                    break;
                default:
                    if (t != 0 )
                        m_offset += 1;
                    break;
            }
            return true;
        }

        /* Parse Group 10 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj10Var2()
        {
            // One byte per point: bit 7 is the value and the low seven bits are flags.
            for (int point = 0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_values[point] = (m_pRecFragment[m_offset] >> 7) == 0 ? (uint)0: (uint)1 ;
                m_currentObject.m_flags[point] = (Byte)(m_pRecFragment[m_offset] & 0x7f);
                m_offset += 1;
            }
            return true;
        }

        /// <summary>
        /// Variations 1 and 2 are handled; others return false.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj11()
        {
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj11Var1();
                case 2:
                    return ParseObj11Var2();
                default:
                        return false;
            }
        }

        /* Parse Group 11 Var 1 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj11Var1()
        {
            // One byte per point, split into a top-bit value and seven flag bits.
            for ( var point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_values[point] = (m_pRecFragment[m_offset] >> 7) == 0 ? (uint)0: (uint)1 ;
                m_currentObject.m_flags[point] = (Byte)(m_pRecFragment[m_offset] & 0x7f);
                m_offset += 1;
            }
            return true;
        }

        /* Parse Group 11 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj11Var2()
        {
            // Seven bytes per point: the state byte, then a six-byte time. For example, 2 points
            // take 14 bytes.
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_values[point] = (m_pRecFragment[m_offset] >> 7) == 0 ? (uint)0: (uint)1 ;
                m_currentObject.m_flags[point] = (Byte)(m_pRecFragment[m_offset] & 0x7f);
                m_offset += 1;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
            return true;
        }

        /* Parse Object Group 0x0C -- Binary Output Command */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj12()
        {
            // Only variations 1 and 2 are dispatched; others return false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj12Var1();
                case 2:
                    return ParseObj12Var2();
                default: //Else not supported
                    return false;
            }
        }

        /* Parse Group 12 Var 1 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj12Var1()
        {
            // Eleven bytes per point, in order: code, count, four-byte on-time, four-byte
            // off-time, status. Each field gets its own array sized by the point count. For
            // example, 2 points consume 22 bytes.
            m_currentObject.m_codes = new byte[m_currentObject.m_numberOfPoints];
            m_currentObject.m_counts = new byte[m_currentObject.m_numberOfPoints];
            m_currentObject.m_onTimes = new UInt32[m_currentObject.m_numberOfPoints];
            m_currentObject.m_offTimes = new UInt32[m_currentObject.m_numberOfPoints];
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_codes[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                m_currentObject.m_counts[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                // Little-endian 32-bit assembly. For example, 0xE8 0x03 0x00 0x00 gives 1000. A
                // top byte of 0x80 or more makes the intermediate int negative, and the cast back
                // to UInt32 keeps the bit pattern.
                m_currentObject.m_onTimes[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
                byte* pTmp2 = m_pRecFragment + m_offset;
                m_currentObject.m_offTimes[point] = (UInt32)(((((*(pTmp2 + 3)) << 8 | (*(pTmp2 + 2))) << 8 | (*(pTmp2 + 1))) << 8) | (*pTmp2));
                m_offset += 4;
                m_currentObject.m_statuses[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
            }
            return true;
        }

        /* Parse Group 12 Var 2 Object Point Data */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj12Var2()
        {
            // Allocates arrays for every point but reads a single eleven-byte block into slot 0 of
            // each, with no point number written to m_points.
            m_currentObject.m_codes = new byte[m_currentObject.m_numberOfPoints];
            m_currentObject.m_counts = new byte[m_currentObject.m_numberOfPoints];
            m_currentObject.m_onTimes = new UInt32[m_currentObject.m_numberOfPoints];
            m_currentObject.m_offTimes = new UInt32[m_currentObject.m_numberOfPoints];
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];

            m_currentObject.m_codes[0] = (Byte)m_pRecFragment[m_offset];
            m_offset += 1;
            m_currentObject.m_counts[0] = (Byte)m_pRecFragment[m_offset];
            m_offset += 1;
            byte* pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_onTimes[0] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
            m_offset += 4;
            byte* pTmp2 = m_pRecFragment + m_offset;
            m_currentObject.m_offTimes[0] = (UInt32)(((((*(pTmp2 + 3)) << 8 | (*(pTmp2 + 2))) << 8 | (*(pTmp2 + 1))) << 8) | (*pTmp2));
            m_offset += 4;
            m_currentObject.m_statuses[0] = (Byte)m_pRecFragment[m_offset];
            m_offset += 1;
            return true;
        }

        /* Parse Group 12 Var 3 Object Point Data */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj12Var3()
        {
            // Always reports failure.
            return false;
        }

        /* Parse Object Group 0x0D -- Binary Output Command Event*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj13()
        {   
            // Variations 1 and 2 are handled; others return false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                        return ParseObj13Var1();
                case 2:
                        return ParseObj13Var2();
                default: //Else not supported
                        return false;
            }
        }

        /* Parse Group 13 Var 1 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj13Var1()
        {
            // One status byte per point goes into m_statuses. The values and flags allocated
            // earlier stay zero.
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_statuses[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
            }
                return true;
        }

        /* Parse Group 13 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj13Var2()
        {
            // Seven bytes per point: the status byte, then a six-byte time.
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_statuses[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
                return true;
        }

        /* Parse Conter Object Group 0x14 -- Running Counter */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj20()
        {
            // Only variations 1, 2, 5 and 6 are handled. Any other variation, including 3 and 4,
            // returns false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj20Var1();
                case 2:
                    return ParseObj20Var2();
                case 5:
                    return ParseObj20Var5();
                case 6:
                    return ParseObj20Var6();

                default: //Else not supported
                        return false;
            }
        }

        /* Parse Group 20 Var 1 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj20Var1()
        { 
            // Five bytes per point: a flag byte, then a little-endian 32-bit value. For example, 3
            // points take 15 bytes.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte *pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
            }
            return true;
        }

        /* Parse Group 20 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj20Var2()
        {    
            // Three bytes per point: a flag byte, then a 16-bit little-endian value widened to
            // UInt32. For example, 0x01 0xFF 0xFF gives flags 1 and value 65535.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte *pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
                m_offset += 2;
            }
            return true;
        }

        /* Parse Group 20 Var 5 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj20Var5()
        {             
            // Four bytes per point, value only. m_flags keeps the zeros from its allocation.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                byte *pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
            }
            return true;
        }

        /* Parse Group 20 Var 6 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj20Var6()
        {             
            // Two bytes per point, value only, zero-extended into m_values.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                byte *pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
                m_offset += 2;
            }
            return true;
        }

        /* Parse Frozen Counter Object Group 0x15  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj21()
        {
            // Variations 1, 2, 5, 6, 9 and 10 are handled; others return false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj21Var1();
                case 2:
                    return ParseObj21Var2();
                case 5:
                    return ParseObj21Var5();
                case 6:
                    return ParseObj21Var6();
                case 9:
                    return ParseObj21Var9();
                case 10:
                    return ParseObj21Var10();
                default: //Else not supported
                        return false;
            }
        }

        /* Parse Group 21 Var 1 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj21Var1()
        {                
            // Five bytes per point: flag byte, then 32-bit little-endian value.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
            }
            return true;
        }

        /* Parse Group 21 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj21Var2()
        {    
            // Three bytes per point: flag byte, then a 16-bit value.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte *pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
                m_offset += 2;
            }
            return true;
        }

        /* Parse Group 21 Var 5 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj21Var5()
        {
            // Eleven bytes per point in the order flag, 32-bit value, six-byte time. Swapping the
            // order would shift every later field.
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];
            
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;

                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
            return true;
        }

        /* Parse Group 21 Var 6 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj21Var6()
        {
            // Nine bytes per point: flag, 16-bit value, six-byte time.
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
                m_offset += 2;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
            return true;
        }

        /* Parse Group 21 Var 9 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj21Var9()
        {             
            // Four bytes per point, value only. Flags stay zero.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                byte *pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp)) ;
                m_offset += 4;
            }
            return true;
        }

        /* Parse Group 21 Var 10 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj21Var10()
        {             
            // Two bytes per point, value only.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                byte *pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
                m_offset += 2;
            }
            return true;
        }



        /* Parse Group 22 Counter Change Object Event Group 0x16 ******************************/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj22()
        {
            // Variations 1, 2, 5 and 6 are handled; others return false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj22Var1();
                case 2:
                    return ParseObj22Var2();
                case 5:
                    return ParseObj22Var5();
                case 6:
                    return ParseObj22Var6();

                default: //Else not supported
                        return false;
            }
        }

        /* Parse Group 22 Var 1 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj22Var1()
        {            
            // Five bytes per point: flag, then 32-bit value.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
            }
            return true;
        }

        /* Parse Group 22 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj22Var2()
        {    
            // Three bytes per point: flag, then 16-bit value.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] =  ((UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0))));
                m_offset += 2;
            }
            return true;
        }

        /* Parse Group 22 Var 5 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj22Var5()
        {
            // Eleven bytes per point: flag, 32-bit value, six-byte time. For example, 2 points
            // consume 22 bytes.
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];
            
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;

                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                
                m_offset += 4;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
            return true;
        }

        /* Parse Group 22 Var 6 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj22Var6()
        {
            // Nine bytes per point: flag, 16-bit value, six-byte time.
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                
                byte* pTmp = m_pRecFragment + m_offset;
                 m_currentObject.m_values[point] =  ((UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0))));
                
                m_offset += 2;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;

            }
            return true;
        }

        /* Parse Frozen Object Group 0x17 */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj23()
        {
            // Variations 1, 2, 5 and 6 are handled; others return false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj23Var1();
                case 2:
                    return ParseObj23Var2();
                case 5:
                    return ParseObj23Var5();
                case 6:
                    return ParseObj23Var6();
                default: //Else not supported
                        return false;
            }
        }

        /* Parse Group 23 Var 1 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj23Var1()
        {            
            // Five bytes per point: flag, then 32-bit value.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
            }
            return true;
        }

        /* Parse Group 23 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj23Var2()
        {    
            // Three bytes per point: flag, then 16-bit value.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;

                byte *pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] =  (UInt16)(((*(pTmp + 1)) << 8 | (*(pTmp + 0))));
                
                m_offset += 2;
            }
            return true;
        }

        /* Parse Group 23 Var 5 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj23Var5()
        {
            // Eleven bytes per point: flag, 32-bit value, then a six-byte time.
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
            return true;
        }

        /* Parse Group 23 Var 6 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj23Var6()
        {
            // Nine bytes per point: flag, 16-bit value, then a six-byte time.
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;

                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] =  ((UInt16)(((*(pTmp + 1)) << 8 | (*(pTmp + 0)))));
                
                m_offset += 2;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
            return true;
        }    

        /* Parse Analog Input Object Group 0x1E -- Analog Input */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj30()
        {
            // Variations 1 to 6 are dispatched. Variation 5 is read by ParseObj30Var5; anything
            // else returns false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj30Var1();
                case 2:
                    return ParseObj30Var2();
                case 3:
                    return ParseObj30Var3();
                case 4:
                    return ParseObj30Var4();
                case 5:
                    return ParseObj30Var5();
                case 6:
                    return ParseObj30Var6();
            
                default: //Else not supported
                        return false;
            }
        }

        /* Parse Group 30 Var 1 Object Point Data   32 Bit With Flag ************/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj30Var1()
        {            
            // Five bytes per point: flag, then a 32-bit value stored unsigned. A reading of 0xFF
            // 0xFF 0xFF 0xFF is stored as 4294967295, and casting it to int gives -1.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
            }
            return true;
        }

        /* Parse Group 30 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj30Var2()
        {
            // Three bytes per point. The 16-bit value is zero-extended, so 0xFF 0xFF becomes
            // 65535. Casting to short recovers -1.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
               
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)((UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0))));
                
                m_offset += 2;
            }
            return true;
        }

        /* Parse Group 30 Var 3 Object Point Data   32 Bit No Flags  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj30Var3()
        {            
            // Four bytes per point, value only. Flags stay zero.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
            }
            return true;
        }

        /* Parse Group 30 Var 4 Object Point Data -- 16 Bit No Flags */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj30Var4()
        {
            // Two bytes per point, value only, zero-extended.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                byte *pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)((UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0))));
                m_offset += 2;
            }
            return true;
        }

 
         /* Parse Group 30 Var 6 Object Point Data -- 64 Bit With Flag */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj30Var6()
        {    
            // Nine bytes per point: flag, then an eight-byte value read by Get64 into
            // m_doubleValues. m_values stays zero for these points.
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;

                m_currentObject.m_doubleValues[point] = Get64((m_pRecFragment + m_offset));
                m_offset += 8;
            }
            return true;
        }

 
        /* Parse Group 32 -- Analog Change Event */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj32()
        {
            // Variations 1 to 8 are dispatched. Variation 5 goes to ParseObj32Var5; others return
            // false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj32Var1();
                case 2:
                    return ParseObj32Var2();
                case 3:
                    return ParseObj32Var3();
                case 4:
                    return ParseObj32Var4();
                case 5:
                    return ParseObj32Var5();
                case 6:
                    return ParseObj32Var6();
                case 7:
                    return ParseObj32Var7();
                case 8:
                    return ParseObj32Var8();
            
                default: //Else not supported
                        return false;
            }
        }


        /* Parse Group 32 Var 1 Object Point Data -- 32 bit Analog Change Event  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj32Var1()
        {            
            // Five bytes per point: flag, then 32-bit value.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
            }
            return true;
        }

        /* Parse Group 32 Var 2 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj32Var2()
        {    
            // Three bytes per point: flag, then 16-bit value.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] =  ((UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0))));
                m_offset += 2;
            }
            return true;
        }

        /* Parse Group 32 Var 3 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj32Var3()
        {
            // Eleven bytes per point: flag, 32-bit value, six-byte time.
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];
            
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;

                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8 | (*pTmp));
                
                m_offset += 4;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
            return true;
        }

        /* Parse Group 32 Var 4 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj32Var4()
        {
            // Nine bytes per point: flag, 16-bit value, six-byte time.
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] =  ((UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0))));
                
                m_offset += 2;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;

            }
            return true;
        }

         /* Parse Group 32 Var 6 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj32Var6()
        {
            // Nine bytes per point: flag, then an eight-byte value from Get64.
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                m_currentObject.m_doubleValues[point] = Get64((m_pRecFragment + m_offset));
                m_offset += 8;

            }
            return true;
        }

        /* Parse Group 32 Var 7 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj32Var7()
        {
            // Eleven bytes per point: flag, a four-byte value read by GetFloat and stored in the
            // double array, then a six-byte time.
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];
            
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;

                m_currentObject.m_doubleValues[point] = GetFloat(m_pRecFragment + m_offset);
                
                m_offset += 4;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
            return true;
        }

        /* Parse Group 32 Var 8 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj32Var8()
        {
            // Fifteen bytes per point: flag, eight-byte value from Get64, six-byte time. For
            // example, 2 points take 30 bytes.
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                m_currentObject.m_doubleValues[point] = Get64((m_pRecFragment + m_offset));
                m_offset += 8;

                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;

            }
            return true;
        }


        
        /* Parse Group 34 -- Analog Input Deadband */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj34()
        {
            // Variations 1 to 3 are dispatched. Variation 3 goes to ParseObj34Var3; others return
            // false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj34Var1();
                case 2:
                    return ParseObj34Var2();
                case 3:
                    return ParseObj34Var3();
            
                default: //Else not supported
                        return false;
            }
        }

        /* Parse Group 34 Var 1 Object Point Data -- 16 Bit Deadband  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj34Var1()
        {            
            // Two bytes per point with no flag byte. The value is zero-extended into m_values.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)((UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0))));
                m_offset += 2;
            }
            return true;
        }

        /* Parse Group 34 Var 2 Object Point Data  -- 32 Bit Deadband*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj34Var2()
        {    
            // Four bytes per point with no flag byte.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] =  (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));

                m_offset += 4;
            }
            return true;
        }

        /* Parse Group 40 -- Analog Output Status */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj40()
        {
            // Variations 1 to 4 are dispatched. Variation 3 goes to ParseObj40Var3; others return
            // false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj40Var1();
                case 2:
                    return ParseObj40Var2();
                case 3:
                    return ParseObj40Var3();
                case 4:
                    return ParseObj40Var4();
            
                default: //Else not supported
                        return false;
            }
        }

        /* Parse Group 40 Var 1 Object Point Data -- 32 Bit with flags */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj40Var1()
        {            
            // Five bytes per point: flag, then 32-bit value.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
            }
            return true;
        }
                /* Parse Group 40 Var 2 Object Point Data  -- 16 bit with Flags*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj40Var2()
        {    
            // Three bytes per point: flag, then a zero-extended 16-bit value.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] =  (UInt32)((UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0))));
                m_offset += 2;
            }
            return true;
        }

        /* Parse Group 40 Var 4 Object Point Data  -- 64 Bit with Flags*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj40Var4()
        {
            // Nine bytes per point: flag, then an eight-byte value from Get64.
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;

                m_currentObject.m_doubleValues[point] = Get64((m_pRecFragment + m_offset));
                m_offset += 8;
            }
            return true;
        }


        /* Parse Group 41 Object  -- Analog Output Control Blocks */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj41()
        {
            // Variations 1 to 4 are dispatched. Variation 3 goes to ParseObj41Var3; others return
            // false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                        return ParseObj41Var1();
                case 2:
                        return ParseObj41Var2();
                case 3:
                        return ParseObj41Var3();
                case 4:
                        return ParseObj41Var4();
                default: //Else not supported
                        return false;
            }
        }

        /* Parse Group 41 Var 1 Object Point Data  -- Analog Output Control Blocks 32 Bit*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj41Var1()
        {
            // Five bytes per point with the value first: 32-bit value, then a trailing byte stored
            // in m_flags. This is the reverse of the group 40 order.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
            }
            return true;
        }

        /* Parse Group 41 Var 2 Object Point Data  -- Analog Output Control Blocks 16 Bit */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj41Var2()
        {    
            // Three bytes per point: 16-bit value, then a trailing byte stored in m_flags.
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                UInt16 tmp;

                byte* pTmp = m_pRecFragment + m_offset;
                tmp = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
                m_offset += 2;
                m_currentObject.m_values[point] = (UInt32)tmp;
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
            }
            return true;
        }

        /* Parse Group 41 Var 4 Object Point Data  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj41Var4()
        {
            // Nine bytes per point: eight-byte value from Get64, then a trailing byte in m_flags.
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);

                m_currentObject.m_doubleValues[point] = Get64((m_pRecFragment + m_offset));
                m_offset += 8;
                m_currentObject.m_flags[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
            }
            return true;
        }

        /* Parse Group 43 Object  -- Analog Output Command Event  */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj43()
        {
            // Variations 1 to 8 are dispatched. Variation 5 goes to ParseObj43Var5; others return
            // false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj43Var1();
                case 2:
                    return ParseObj43Var2();
                case 3:
                    return ParseObj43Var3();
                case 4:
                    return ParseObj43Var4();
                case 5:
                    return ParseObj43Var5();
                case 6:
                    return ParseObj43Var6();
                case 7:
                    return ParseObj43Var7();
                case 8:
                    return ParseObj43Var8();
                default: //Else not supported
                    return false;
            }
        }

        /* Parse Group 43 Var 1 Object Point Data  32 Bit Analog Output Command Event and Flags*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj43Var1()
        { 
            // Five bytes per point: a leading byte stored in m_statuses, not m_flags, then a
            // 32-bit value. Flags stay zero.
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_statuses[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
            }
            return true;
        }

        /* Parse Group 43 Var 2 Object Point Data  16 Bit Analog Output Command Event*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj43Var2()
        {
            // Three bytes per point: a status byte, then a zero-extended 16-bit value.
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_statuses[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
       
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)((UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0))));
                m_offset += 2;
            }
            return true;
        }

        /* Parse Group 43 Var 3 Object Point Data  32 Bit Analog Output Command Event with Time*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj43Var3()
        {
            // Eleven bytes per point: status, 32-bit value, six-byte time.
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];
    
            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_statuses[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;

                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
                m_offset += 4;
                
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
            return true;
        }

        /* Parse Group 43 Var 4 Object Point Data  16 Bit Analog Output Command Event with Time*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj43Var4()
        {
            // Nine bytes per point: status, 16-bit value, six-byte time.
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_statuses[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                
                byte* pTmp = m_pRecFragment + m_offset;
                m_currentObject.m_values[point] =  ((UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0))));
                
                m_offset += 2;
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;

            }
            return true;
        }

        /* Parse Group 43 Var 6 Object Point Data  64 Bit Analog Output Command Event*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj43Var6()
        {
            // Nine bytes per point: status, then an eight-byte value from Get64.
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_statuses[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                m_currentObject.m_doubleValues[point] = Get64((m_pRecFragment + m_offset));
                m_offset += 8;

            }
            return true;
        }

        /* Parse Group 43 Var 7 Object Point Data  32 Bit Analog Output Command Event with Time*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj43Var7()
        { 
            // Eleven bytes per point: status, a four-byte GetFloat value stored as double, then a
            // six-byte time.
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_statuses[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;


                m_currentObject.m_doubleValues[point] = GetFloat(m_pRecFragment + m_offset);
                m_offset += 4;
                
                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;
            }
            return true;
        }

        /* Parse Group 43 Var 8 Object Point Data  64 Bit Analog Output Command Event with Time*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj43Var8()
        {
            // Fifteen bytes per point: status, eight-byte Get64 value, six-byte time.
            m_currentObject.m_statuses = new byte[m_currentObject.m_numberOfPoints];
            m_currentObject.m_doubleValues = new Double[m_currentObject.m_numberOfPoints];
            m_currentObject.m_times = new DNPTime[m_currentObject.m_numberOfPoints];

            for ( int point =0; point < m_currentObject.m_numberOfPoints; point++)
            {
                m_currentObject.m_points[point] = GetPointNumber((ushort)point);
                m_currentObject.m_statuses[point] = (Byte)m_pRecFragment[m_offset];
                m_offset += 1;
                m_currentObject.m_doubleValues[point] = Get64((m_pRecFragment + m_offset));
                m_offset += 8;

                m_currentObject.m_times[point] = GetTime(m_pRecFragment + m_offset);
                m_offset += 6;

            }
            return true;
        }

        /* Parse Group 50 -- Time and Date */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj50()
        {
            // Only variation 1 is read; any other variation returns false.
            if (m_currentObject.m_variation == 1)
            {
                return ParseObj50Var1();
            }
            return false;
        }

        /* Parse Group 50 Var 1 Object Point Data  Time and Date */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj50Var1()
        {
            // Reads one six-byte time into m_time whatever the header's point count, so only 6
            // bytes are consumed.
            m_currentObject.m_time = GetTime(m_pRecFragment + m_offset);
            m_offset += 6;
            return true;
        }

        /* Parse Group 51 -- Time and Date CTO*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj51()
        {
            // Variations 1 and 2 are read identically; others return false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj51Var1();
                case 2:
                    return ParseObj51Var2();
            }
            return false;  
        }

        /* Parse Group 51 Var 1 Object Point Data  Time and Date CTO */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj51Var1()
        {
            // One six-byte time into m_time. The point count is not used.
            m_currentObject.m_time = GetTime(m_pRecFragment + m_offset ); 
            m_offset += 6;
            return true;
        }

        /* Parse Group 51 Var 2 Object Point Data  Time and Date CTO */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj51Var2()
        {
            // Same six-byte layout as variation 1.
            m_currentObject.m_time = GetTime(m_pRecFragment + m_offset); 
            m_offset += 6;
            return true;
        }

        /* Parse Group 52 -- Time Delay */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj52()
        {
            // Both handled variations share one two-byte reader; others return false.
            switch (m_currentObject.m_variation)
            {
                case 1:
                    return ParseObj52Var1_2();
                case 2:
                    return ParseObj52Var1_2();
            }
            return false;               
        }

        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj52Var1_2()
        {
            // Reads one little-endian 16-bit delay. For example, 0xF4 0x01 gives 500. The point
            // count is not used.
            byte *pTmp = m_pRecFragment + m_offset; 
            m_currentObject.m_delay = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
            m_offset += 2;
            return true;
        }

        /* Parse Group 70 File Storage / Control */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj70()
        {
            // Variations 2, 4 and 6 are read here, and 5 and 7 go to their own parsers. Variation
            // 3 and anything else return false.
            switch (m_currentObject.m_variation)
            {
                case 2:
                    return ParseObj70Var2();
                case 3:
                    // Obsolete
                        return false;
                case 4:
                        return ParseObj70Var4();
                case 5:
                        return ParseObj70Var5();
                case 6:
                        return ParseObj70Var6();
                case 7:
                        return ParseObj70Var7();
                default: //Else not supported
                        return false;
            }
        }

        /* Parse Group 70 File Storage / Control Var 2 -- File Specifier */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj70Var2()
        {
            // Reads fourteen fixed bytes (five 16-bit fields and a 32-bit key), then moves the
            // cursor past the name and password bytes without storing them. For example, sizes 4
            // and 6 make the object 14 + 10 = 24 bytes long.
            byte* pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_bytesInObject = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
            m_offset += 2;
            pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_userNameOffset = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
            m_offset += 2;
            pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_userNameSize = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
            m_offset += 2;
            pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_passwordOffset = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
            m_offset += 2;
            pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_passwordSize = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
            m_offset += 2;
            pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_authKey = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
            m_offset += 4;
            // Skipping by the two sizes is what places the cursor on the next object header. The
            // stored offsets play no part in the skip.
            m_offset += m_currentObject.m_userNameSize;
            m_offset += m_currentObject.m_passwordSize;
            return true;
        }

        /* Parse Group 70 File Storage / Control Var 3 -- File Descriptor  OBSOLETE!*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj70Var3()
        {
            // Always reports failure.
            return false;
        }

        /* Parse Group 70 File Storage / Control Var 4 -- File Command */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj70Var4()
        {
            // Fifteen bytes in order: 16-bit size, 32-bit handle, 32-bit file size, 16-bit block
            // size, 16-bit request id, status byte. The point count is not used.
            byte* pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_bytesInObject = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
            m_offset += 2;
            pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_handle = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
            m_offset += 4;
            pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_size = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
            m_offset += 4;
            pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_maxBlockSize = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
            m_offset += 2;
            pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_requestId = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
            m_offset += 2;
            m_currentObject.m_status = (Byte)m_pRecFragment[m_offset];
            m_offset += 1;
            return true;
        }

        /* Parse Group 70 File Storage / Control Var 6 -- File Transport */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj70Var6()
        {
            // Reads eleven bytes in order: 16-bit size, 32-bit handle, 32-bit block, status byte.
            // The cursor moves only past these.
            byte* pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_bytesInObject = (UInt16)((*(pTmp + 1)) << 8 | (*(pTmp + 0)));
            m_offset += 2;
            pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_handle = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
            m_offset += 4;
            pTmp = m_pRecFragment + m_offset;
            m_currentObject.m_block = (UInt32)(((((*(pTmp + 3)) << 8 | (*(pTmp + 2))) << 8 | (*(pTmp + 1))) << 8) | (*pTmp));
            m_offset += 4;
            m_currentObject.m_status = (Byte)m_pRecFragment[m_offset];
            m_offset += 1;
            return true;
        }

        /* Parse Group 110 String - 0*/
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj110()
        {
            // Delegates to GetString.
            return GetString();
        }

        /* Parse Group 111 OctetString - 0 */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj111()
        {
            return GetString();
        }

        /* Parse Group 112 VirutalTerminal - 0 */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj112()
        {
            return GetString();
        }

        /* Parse Group 113 Authentication - 0 */
        [return: MarshalAs(UnmanagedType.U1)] 
        bool ParseObj113()
        {
            return GetString();
        }

        /*****************************************************************************
         * Lower level parsing functions called from all over the place
         *****************************************************************************/
        private UInt16 Get16(byte *pSource)
    {
        // Little-endian 16-bit read: the byte at pSource is low. For example, 0x34 0x12 gives
        // 0x1234.
        return (UInt16)((*(pSource + 1)) << 8 | (*(pSource + 0)));
    }

    private UInt32 Get32(byte *pSource)
    {
        // Little-endian 32-bit read, with the same byte order the parsers write inline. For
        // example, 0x78 0x56 0x34 0x12 gives 0x12345678.
        return (UInt32)(((((*(pSource + 3)) << 8 | (*(pSource + 2))) << 8 | (*(pSource + 1))) << 8) | (*pSource));
    }

    /// <summary>
    /// Consumes six bytes: callers always add 6 to the cursor after calling it.
    /// </summary>
    private DNPTime GetTime(byte *pSource)
    {
        UInt16 msHighBytes = (UInt16)((*(pSource + 1)) << 8 | (*(pSource + 0)));

        // Bytes 2 to 5 form a little-endian 32-bit first argument, and bytes 0 to 1 the 16-bit
        // second argument. For example, 0x01 0x00 0x04 0x03 0x02 0x01 gives 0x01020304 and 0x0001.
        return new DNPTime(
            (UInt32)(((((*(pSource + 2 + 3)) << 8 | (*(pSource + 2 + 2))) << 8 | (*(pSource + 2 + 1))) << 8) | (*(pSource + 2)))
            , msHighBytes );
    }

        #endregion Private Functions
    }
}
