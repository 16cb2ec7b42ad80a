/*
 * Holds protocol analyzer output as ProtocolDataObject records. Each record pairs a text chunk
 * with a timestamp and an ANLZ_ID naming its channel, session and sector. Each record takes a
 * serial id from a static counter. Text and source flags build up through Add until the text ends
 * in a newline. For XML serialization the object references are ignored, and only the names
 * captured at creation, the text, the time and the source id as a number are written.
 */
namespace DALLEVIK.SCL.ProtocolAnalyzer
{
    using System;
    using System.Runtime.InteropServices;
    using System.Xml;
    using System.Xml.Serialization;

    /// <summary>
    /// Mutable bundle of the diagnostic source flags, the channel, session and sector objects, and
    /// their names as copied when the record was built.
    /// </summary>
    public sealed class ANLZ_ID
    {
        public SCLDIAG_ID sourceId;
        public string ChannelName;
        public string SessionName;
        public string SectorName;
        public DALLEVIKChannel Channel;
        public DALLEVIKSession Session;
        public DALLEVIKSector Sector;

        public ANLZ_ID()
        {
        }
    }

    public sealed class ProtocolDataObject : IDisposable {
        private string m_str;
        private static long curID;
        private long m_pdoID;
        private readonly ANLZ_ID m_anlzID = new ANLZ_ID();
        private DALLEVIKTime m_time;
        private int m_lines;

        /// <summary>
        /// Names are copied here, so later renames of the channel, session or sector are not
        /// reflected. Passing "" keeps the text empty.
        /// </summary>
        public ProtocolDataObject(SCLDIAG_ID sourceId, DALLEVIKChannel _channel, DALLEVIKSession _session, DALLEVIKSector _sector, DALLEVIKTime _time, string s)
        {
            m_str = "";
            m_pdoID = curID;
            curID = curID + 1L;
            m_anlzID.Channel = _channel;
            m_anlzID.ChannelName = _channel != null ? _channel.Name : "";
            m_anlzID.Session = _session;
            m_anlzID.SessionName = _session != null ? _session.Name : "";
            m_anlzID.Sector = _sector;
            m_anlzID.SectorName = _sector != null ? _sector.Name : "";
            m_time = _time;
            m_anlzID.sourceId = sourceId;
            if (s != "")
            {
                m_str = s;
            }
        }

        /// <summary>
        /// Takes the source's PdoID and leaves the counter alone, so the copy and the original
        /// share one id.
        /// </summary>
        public ProtocolDataObject(ProtocolDataObject _pdo)
        {
            Copy(_pdo);
        }

        public ProtocolDataObject()
        {
            m_anlzID.Channel = null;
            m_anlzID.ChannelName = "";
            m_anlzID.Session = null;
            m_anlzID.SessionName = "";
            m_anlzID.Sector = null;
            m_anlzID.SectorName = "";
            m_anlzID.sourceId = SCLDIAG_ID.EMPTY;
            m_str = "";
            m_pdoID = curID;
            curID = curID + 1L;
        }

        /// <summary>
        /// Copies values into this record's own ANLZ_ID. The channel, session and sector objects
        /// stay shared by reference.
        /// </summary>
        public void Copy(ProtocolDataObject _pdo)
        {
            m_anlzID.sourceId = _pdo.m_anlzID.sourceId;
            m_anlzID.ChannelName = _pdo.m_anlzID.ChannelName;
            m_anlzID.SessionName = _pdo.m_anlzID.SessionName;
            m_anlzID.SectorName = _pdo.m_anlzID.SectorName;
            m_anlzID.Channel = _pdo.m_anlzID.Channel;
            m_anlzID.Session = _pdo.m_anlzID.Session;
            m_anlzID.Sector = _pdo.m_anlzID.Sector;
            m_str = _pdo.m_str;
            m_time = _pdo.m_time;
            m_pdoID = _pdo.m_pdoID;
            m_lines = _pdo.m_lines;
        }

        [XmlIgnore]
        public bool IsComplete { [return: MarshalAs(UnmanagedType.U1)] get { return m_str.EndsWith("\n"); } }

        [XmlIgnore]
        public DALLEVIKChannel Channel { get { return m_anlzID.Channel; } set { m_anlzID.Channel = value; } }
        [XmlIgnore]
        public DALLEVIKSession Session { get { return m_anlzID.Session; } set { m_anlzID.Session = value; } }
        [XmlIgnore]
        public DALLEVIKSector Sector { get { return m_anlzID.Sector; } set { m_anlzID.Sector = value; } }
        public long PdoID { get { return m_pdoID; } }
        /// <summary>
        /// Counts newline characters. A non-zero count is cached in m_lines and returned as is,
        /// while a zero result rescans the text on every read.
        /// </summary>
        public int Lines
        {
            get
            {
                if (m_lines != 0)
                {
                    return m_lines;
                }
                m_lines = 0;
                string text = m_str;
                for (int i = 0; i < text.Length; i++)
                {
                    if ((sbyte)text[i] == '\n')
                    {
                        m_lines++;
                    }
                }
                return m_lines;
            }
        }
        [XmlElement(ElementName="ProtocolText", IsNullable=false)]
        public string ProtocolText { get { return m_str; } set { m_str = value; } }
        [XmlElement(ElementName="ProtocolTime", IsNullable=false)]
        public DALLEVIKTime Time { get { return m_time; } set { m_time = value; } }
        [XmlIgnore]
        public SCLDIAG_ID SourceID { get { return m_anlzID.sourceId; } set { m_anlzID.sourceId = value; } }
        [XmlElement(ElementName="SourceID", IsNullable=false)]
        public uint SourceIDasUint { get { return (uint)m_anlzID.sourceId; } set { m_anlzID.sourceId = (SCLDIAG_ID)value; } }
        [XmlElement(ElementName="ChannelName", IsNullable=false)]
        public string ChannelName { get { return m_anlzID.ChannelName; } set { m_anlzID.ChannelName = value; } }
        [XmlElement(ElementName="SessionName", IsNullable=false)]
        public string SessionName { get { return m_anlzID.SessionName; } set { m_anlzID.SessionName = value; } }
        [XmlElement(ElementName="SectorName", IsNullable=false)]
        public string SectorName { get { return m_anlzID.SectorName; } set { m_anlzID.SectorName = value; } }

        /// <summary>
        /// Appends text and merges the new source into the existing flags with bitwise OR, so a
        /// record built from several pieces keeps every contributing source.
        /// </summary>
        public void Add(SCLDIAG_ID sourceID, string s)
        {
            if (s != "")
            {
                m_str = m_str + s;
            }
            m_anlzID.sourceId = m_anlzID.sourceId | sourceID;
        }

        /// <summary>
        /// Makes the next record created take id 0.
        /// </summary>
        public static void ResetCurID()
        {
            curID = 0L;
        }

        protected void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
