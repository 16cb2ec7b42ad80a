/*
 * Base class for a simulated point database owned by a sector or, failing that, a session,
 * wrapping a raw pointer to a native database. Derived classes supply point lookup, per-type
 * native tables and XML load/save. This class walks those tables and maps native points back to
 * managed objects. Internal fire* methods take a data type and point number, look the point up and
 * raise the matching event. Event subscription is synchronized, and each raise copies the handler
 * to a local before calling it.
 */
namespace DALLEVIK.SCL
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    public abstract class DALLEVIKSimDataBase : DALLEVIKBaseObject
    {
        private CloseDelegate m_closeEvent;
        /// <summary>
        /// Result codes are plain static fields, not const, so any code can reassign them.
        /// </summary>
        public static byte SUCCESS = 0;
        public static byte FAILURE = 1;
        public static byte DELAY = 2;
        public static byte OPERATEFAIL = 3;
        public static byte SELECTFAIL = 4;
        /// <summary>
        /// Class mask bits: ONE, TWO and THREE are the single bits 1, 2 and 4, and ALL is their OR,
        /// 7.
        /// </summary>
        public static byte CLASS_MASK_NONE = 0;
        public static byte CLASS_MASK_ONE = 1;
        public static byte CLASS_MASK_TWO = 2;
        public static byte CLASS_MASK_THREE = 4;
        public static byte CLASS_MASK_ALL = 7;
        private UpdateDBEventDelegate m_updateDBEvent;
        private AddPointEventDelegate m_addPointEvent;
        private DeletePointEventDelegate m_deletePointEvent;
        private ClearDBEventDelegate m_clearDBEvent;
        /// <summary>
        /// Owner passed to ClearDBEvent handlers: the sector when the constructor got one,
        /// otherwise the session.
        /// </summary>
        protected DALLEVIKBaseObject dallevikObject;
        /// <summary>
        /// Native database pointer; it is null from construction until SetSclDB and is set back to
        /// null by Close.
        /// </summary>
        protected unsafe void* m_pSclDataBase;
        protected object m_tag;
        private DALLEVIKSector m_managedSector;
        private DALLEVIKSession m_managedSession;
        private DALLEVIKCryptoDataBase m_cryptoDb;

        public event CloseDelegate CloseEvent
        {
            // Synchronized add and remove lock the instance, so two threads subscribing at once
            // can't overwrite each other's Delegate.Combine result.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_closeEvent = (CloseDelegate)System.Delegate.Combine(this.m_closeEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_closeEvent = (CloseDelegate)System.Delegate.Remove(this.m_closeEvent, value);
            }
        }
        [SpecialName]
        protected void raise_CloseEvent(DALLEVIKSimDataBase db, object tag)
        {
           // Reading the field once into a local means that a handler removed on another thread
           // between the check and the call can't lead to a null call.
           CloseDelegate eventHandler = this.m_closeEvent;
          if (eventHandler != null)
          {
               eventHandler(db, tag);
          }
        }
        public event UpdateDBEventDelegate UpdateDBEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_updateDBEvent = (UpdateDBEventDelegate)System.Delegate.Combine(this.m_updateDBEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_updateDBEvent = (UpdateDBEventDelegate)System.Delegate.Remove(this.m_updateDBEvent, value);
            }
        }
        [SpecialName]
        protected void raise_UpdateDBEvent(DALLEVIKSimPoint simPoint)
        {
           UpdateDBEventDelegate eventHandler = this.m_updateDBEvent;
          if (eventHandler != null)
          {
               eventHandler(simPoint);
          }
        }
        public event AddPointEventDelegate AddPointEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_addPointEvent = (AddPointEventDelegate)System.Delegate.Combine(this.m_addPointEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_addPointEvent = (AddPointEventDelegate)System.Delegate.Remove(this.m_addPointEvent, value);
            }
        }
        [SpecialName]
        protected void raise_AddPointEvent(DALLEVIKSimPoint simPoint)
        {
           AddPointEventDelegate eventHandler = this.m_addPointEvent;
          if (eventHandler != null)
          {
               eventHandler(simPoint);
          }
        }
        public event DeletePointEventDelegate DeletePointEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_deletePointEvent = (DeletePointEventDelegate)System.Delegate.Combine(this.m_deletePointEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_deletePointEvent = (DeletePointEventDelegate)System.Delegate.Remove(this.m_deletePointEvent, value);
            }
        }
        [SpecialName]
        protected void raise_DeletePointEvent(DALLEVIKSimPoint simPoint)
        {
           DeletePointEventDelegate eventHandler = this.m_deletePointEvent;
          if (eventHandler != null)
          {
               eventHandler(simPoint);
          }
        }
        public event ClearDBEventDelegate ClearDBEvent
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.m_clearDBEvent = (ClearDBEventDelegate)System.Delegate.Combine(this.m_clearDBEvent, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.m_clearDBEvent = (ClearDBEventDelegate)System.Delegate.Remove(this.m_clearDBEvent, value);
            }
        }
        [SpecialName]
        protected void raise_ClearDBEvent(DALLEVIKBaseObject dallevikObject)
        {
           ClearDBEventDelegate eventHandler = this.m_clearDBEvent;
          if (eventHandler != null)
          {
               eventHandler(dallevikObject);
          }
        }

        /// <summary>
        /// Lookup by type and number used by every point fire* method; a null result suppresses the
        /// event.
        /// </summary>
        public abstract DALLEVIKSimPoint GetPoint(short type, uint index);
        public abstract DALLEVIKSimPoint LookupPoint(short type, uint number);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool IsMaster();
        public abstract void Clear();
        /// <summary>
        /// By default a reset does nothing beyond Clear; derived classes may override it.
        /// </summary>
        public virtual void Reset()
        {
            this.Clear();
        }

        public abstract string SaveDatabaseToXML();
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool LoadDatabaseFromXML(string xml);
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool DeletePoint(short type, uint pointNumber);
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Add102Point(short type, byte recordAddress, uint pointNumber)
        {
            return false;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Add103Point(short type, byte functionType, byte informationNumber, byte elementIndex)
        {
            return false;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        public abstract bool AddPoint(short type, uint pointNumber);
        /// <summary>
        /// Returns null when the table for type is missing or empty; otherwise asks the native
        /// table for its first point and maps it through FindPoint.
        /// </summary>
        public virtual unsafe DALLEVIKSimPoint GetFirstPoint(short type)
        {
            _dallevikTree** tablePtr = this.GetTableForType(type);
            // Tests the pointer stored at tablePtr, read as a 32-bit int, for zero before calling
            // into native code.
            if ((tablePtr != null) && (*((int*)tablePtr) != 0))
            {
                return FindPoint((void*)Module1.tmwsim_tableGetFirstPoint(tablePtr));
            }
            return null;
        }

        /// <summary>
        /// The cursor is the passed point's native pointer; the walk ends when the native call
        /// returns null, which FindPoint maps to null.
        /// </summary>
        public virtual unsafe DALLEVIKSimPoint GetNextPoint(short type, DALLEVIKSimPoint pPoint)
        {
            _dallevikTree** tablePtr = this.GetTableForType(type);
            if ((tablePtr != null) && (*((int*)tablePtr) != 0))
            {
                return FindPoint((void*)Module1.tmwsim_tableGetNextPoint(tablePtr, pPoint.SCLSimPoint));
            }
            return null;
        }

        /// <summary>
        /// Not virtual, unlike GetFirstPoint and GetNextPoint.
        /// </summary>
        public unsafe DALLEVIKSimPoint GetLastPoint(short type)
        {
            _dallevikTree** tablePtr = this.GetTableForType(type);
            if ((tablePtr != null) && (*((int*)tablePtr) != 0))
            {
                return FindPoint((void*)Module1.tmwsim_tableGetLastPoint(tablePtr));
            }
            return null;
        }

        [Description("Secure Authentication ."), Category("Configuration Settings"), ReadOnly(false)]
        public DALLEVIKCryptoDataBase AuthCryptoDb
        {
            get
            {
                return this.m_cryptoDb;
            }
            set
            {
                this.m_cryptoDb = value;
            }
        }

        [Browsable(false)]
        public DALLEVIKSector Sector
        {
            get
            {
                return this.m_managedSector;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public DALLEVIKSession Session
        {
            get
            {
                return this.m_managedSession;
            }
        }

        [Browsable(false)]
        public object Tag
        {
            get
            {
                return this.m_tag;
            }
            set
            {
                this.m_tag = value;
            }
        }

        /// <summary>
        /// The sector takes priority: when sctr is given, only the sector is notified, and the
        /// early return skips the session. With both arguments null, the session call throws, and
        /// the catch disposes and rethrows.
        /// </summary>
        public unsafe DALLEVIKSimDataBase(DALLEVIKSession sesn, DALLEVIKSector sctr)
        {
            try
            {
                this.m_pSclDataBase = null;
                this.m_managedSector = sctr;
                this.m_managedSession = sesn;
                base.AddToDictionary();
                if (sctr != null)
                {
                    this.dallevikObject = this.m_managedSector;
                    this.m_managedSector.fireDataBaseOpenEvent(this);
                    return;
                }
                this.dallevikObject = this.m_managedSession;
                this.m_managedSession.fireDataBaseOpenEvent(this);
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// An unknown point raises nothing. The ushort type is cast to short, so values above 32767
        /// become negative.
        /// </summary>
        internal void fireAddPointEvent(ushort dataType, uint pointNumber)
        {
            DALLEVIKSimPoint value = this.LookupPoint((short)dataType, pointNumber);
            if (value != null)
            {
             AddPointEventDelegate eventHandler = this.m_addPointEvent;
            if (eventHandler != null)
            {
                 eventHandler(value);
            }
            }
        }

        internal void fireUpdateDBEvent(ushort dataType, uint pointNumber)
        {
            DALLEVIKSimPoint value = this.LookupPoint((short)dataType, pointNumber);
            if (value != null)
            {
             UpdateDBEventDelegate eventHandler = this.m_updateDBEvent;
            if (eventHandler != null)
            {
                 eventHandler(value);
            }
            }
        }

        /// <summary>
        /// Handlers run before the managed point is disposed, so they must not keep using it after
        /// the call. The point is disposed even when no handler is attached.
        /// </summary>
        internal void fireDeletePointEvent(ushort dataType, uint pointNumber)
        {
            DALLEVIKSimPoint value = this.LookupPoint((short)dataType, pointNumber);
            if (value != null)
            {
             DeletePointEventDelegate eventHandler = this.m_deletePointEvent;
            if (eventHandler != null)
            {
                 eventHandler(value);
            }
             ((IDisposable)value).Dispose();
            }
        }

        /// <summary>
        /// Unlike the point events, there is no lookup here; handlers receive the owning sector or
        /// session.
        /// </summary>
        internal void fireClearDBEvent()
        {
            ClearDBEventDelegate eventHandler = this.m_clearDBEvent;
            if (eventHandler != null)
            {
                eventHandler(dallevikObject);
            }
        }

        /// <summary>
        /// Reads the 32-bit value 12 bytes into the native point and resolves it through
        /// static_get, casting the result to DALLEVIKSimPoint; a null native pointer yields null.
        /// </summary>
        internal static unsafe DALLEVIKSimPoint FindPoint(void* pPoint)
        {
            if (pPoint == null)
            {
                return null;
            }
            return (DALLEVIKSimPoint)DALLEVIKBaseObject.static_get(new IntPtr(*(int*)((byte*)pPoint + 12)));
        }

        internal unsafe void SetSclDB(void* pDB)
        {
            this.m_pSclDataBase = pDB;
        }

        internal unsafe void* GetSclDB()
        {
            return this.m_pSclDataBase;
        }
        [return: MarshalAs(UnmanagedType.U1)]
        protected virtual bool CreatePoint(short type, uint pointNumber)
        {
            return false;
        }

        /// <summary>
        /// Narrows each UTF-16 char to its low byte, one byte per char: 'A' (0x41) gives 0x41 and
        /// '€' (0x20AC) gives 0xAC. An empty string gives an empty array.
        /// </summary>
        protected byte[] ToBYTES(string @string)
        {
            byte[] bytes = new byte[@string.Length];
            for (int i = 0; i < @string.Length; i++)
            {
                char ch = @string[i];
                bytes[i] = (byte)ch;
            }
            return bytes;
        }

        protected abstract unsafe _dallevikTree** GetTableForType(short type);

        /// <summary>
        /// Unregisters the object and drops the native pointer, so GetSclDB then returns null; it
        /// doesn't raise CloseEvent.
        /// </summary>
        protected unsafe void Close()
        {
            base.RemoveFromDictionary();
            this.m_pSclDataBase = null;
        }

        /// <summary>
        /// Handler signatures for the public events above.
        /// </summary>
        public delegate void AddPointEventDelegate(DALLEVIKSimPoint simPoint);

        public delegate void ClearDBEventDelegate(DALLEVIKBaseObject dallevikObject);

        public delegate void CloseDelegate(DALLEVIKSimDataBase db, object tag);

        public delegate void DeletePointEventDelegate(DALLEVIKSimPoint simPoint);

        public delegate void UpdateDBEventDelegate(DALLEVIKSimPoint simPoint);
    }
}
