/*
 * Keeps one native pointer slot per point type. Each slot is allocated the first time its type is
 * asked for, and all of them are freed on dispose. Lookups walk a type's points from first to next
 * until one matches. Adding a point goes to CreatePoint. Deleting an existing point and the XML
 * methods throw NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace DALLEVIK.SCL.DNP.Master
{
    /// <summary>
    /// The master session's simulated database: one point table per data type, kept by the
    /// native layer. Point simulation (adding, deleting, XML) is not part of this build.
    /// </summary>
    public abstract class MDNPSimDatabase : DALLEVIKSimDataBase
    {
        /// <summary>
        /// Most analog inputs the native database keeps (0: no limit).
        /// </summary>
        protected ushort m_maxTotalAIs;

        /// <summary>
        /// Maps a point type to a pointer-sized native block that serves as that type's table root;
        /// guarded by locking the dictionary itself.
        /// </summary>
        private readonly Dictionary<short, IntPtr> m_tables = new Dictionary<short, IntPtr>();

        protected MDNPSimDatabase(MDNPSession sesn) : base(sesn, null)
        {
        }

        public override bool IsMaster()
        {
            return true;
        }

        protected override unsafe _dallevikTree** GetTableForType(short type)
        {
            lock (m_tables)
            {
                IntPtr table;
                if (!m_tables.TryGetValue(type, out table))
                {
                    // Allocated on the first request for a type and reused after that, so each
                    // type keeps one root for the life of the database.
                    table = (IntPtr)Module1.@new((uint)IntPtr.Size);
                    m_tables[type] = table;
                }
                return (_dallevikTree**)table;
            }
        }

        public override DALLEVIKSimPoint LookupPoint(short type, uint number)
        {
            // Linear walk: returns the first point with this number, or null if the walk reaches
            // the end.
            for (DALLEVIKSimPoint point = GetFirstPoint(type); point != null; point = GetNextPoint(type, point))
            {
                if (point.PointNumber == number)
                    return point;
            }
            return null;
        }

        public override DALLEVIKSimPoint GetPoint(short type, uint index)
        {
            DALLEVIKSimPoint point = GetFirstPoint(type);
            // The index is a position in walk order, not a point number. Index 0 gives the first
            // point, and an index past the end gives null.
            for (uint i = 0; point != null && i < index; i++)
                point = GetNextPoint(type, point);
            return point;
        }

        public override bool AddPoint(short type, uint pointNumber)
        {
            return CreatePoint(type, pointNumber);
        }

        public override bool DeletePoint(short type, uint pointNumber)
        {
            // An unknown point returns false before the throw, so only an existing point raises
            // NotSupportedException.
            if (LookupPoint(type, pointNumber) == null)
                return false;
            throw new NotSupportedException("Deleting simulated points is not part of this build");
        }

        public override void Clear()
        {
            // Only fireClearDBEvent is called; the native tables are left as they are.
            fireClearDBEvent();
        }

        public override string SaveDatabaseToXML()
        {
            throw new NotSupportedException("Simulated database XML is not part of this build");
        }

        public override bool LoadDatabaseFromXML(string xml)
        {
            throw new NotSupportedException("Simulated database XML is not part of this build");
        }

        protected override unsafe void Dispose(bool disposing)
        {
            lock (m_tables)
            {
                // The dictionary is cleared after freeing, so GetTableForType never hands out a
                // freed block.
                foreach (IntPtr table in m_tables.Values)
                    Module1.delete((void*)table);
                m_tables.Clear();
            }
            base.Dispose(disposing);
        }
    }
}
