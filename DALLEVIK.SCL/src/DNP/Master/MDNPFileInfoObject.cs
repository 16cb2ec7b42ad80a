/*
 * Plain public-field holder describing one file entry seen by a master. Nothing here fills or
 * checks its fields.
 */
namespace DALLEVIK.SCL.DNP.Master
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.ExceptionServices;
    using System.Security;

    public sealed class MDNPFileInfoObject
    {
        public UInt16 m_fileType;
        public UInt32 m_fileSize;
        public UInt16 m_fileNameOffset;
        public UInt16 m_permissions;
        public UInt16 m_requestId;
        public DNPTime m_time;
        public string m_fileName;
    }
}
