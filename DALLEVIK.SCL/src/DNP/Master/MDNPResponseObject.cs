/*
 * Gathers, in public fields with no logic, the parts of a DNP response object seen by a master. It
 * covers the object header and point range, per-point arrays, file-transfer fields and
 * authentication details. The constructor creates only the two lists. Every array, time and other
 * reference stays null until a caller assigns it, so readers must check before use.
 */
namespace DALLEVIK.SCL.DNP.Master
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Security;

    public sealed class MDNPResponseObject
    {
        public MDNPResponseObject()
        {
            m_FileInfoList = new List<MDNPFileInfoObject>();
            m_DeviceAttrList = new List<MDNPDeviceAttrObject>();
        }

        public Byte m_group;
        public Byte m_variation;
        public Byte m_qualifier;

        public UInt16 m_firstPointNumber;
        public UInt16 m_stop;
        public UInt16 m_numberOfPoints;

        public UInt16 m_delay;

        public DNPTime m_time;

        /// <summary>
        /// None of these arrays is created here; each one is null until a caller assigns an array
        /// of its own length.
        /// </summary>
        public uint []  m_values;
        public double []  m_doubleValues;

        public byte []  m_flags;
        public UInt16 [] m_points;
        public UInt16 [] m_relativeTimes;
        public DNPTime [] m_times;
        public string []  m_strings;
        public byte [] m_codes;
        public byte [] m_counts;
        public byte []  m_statuses;
        public uint [] m_onTimes;
        public uint [] m_offTimes;

        public UInt16 m_bytesInObject;

        public UInt16 m_userNameOffset;
        public UInt16 m_userNameSize;
        public UInt16 m_passwordOffset;
        public UInt16 m_passwordSize;

        public uint m_authKey;			/* authentication key is 32 bits	*/
        public uint m_handle;				/* file open file handle			*/
        public uint m_size;				/* Size in Bytes	        		*/
        public UInt16 m_maxBlockSize;
        public UInt16 m_requestId;
        public byte m_status;
        public uint m_block;	/* block number */

        //File Info Objects
        public MDNPFileInfoObject m_currentFileInfo;
        /// <summary>
        /// Created empty in the constructor, so entries can be added straight away, unlike
        /// m_currentFileInfo, which starts null.
        /// </summary>
        public List<MDNPFileInfoObject> m_FileInfoList; 

        //AttributeObjects
        public List<MDNPDeviceAttrObject> m_DeviceAttrList; 
    }
}
