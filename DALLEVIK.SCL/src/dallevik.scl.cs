/*
 * Wraps a native simulated-point record, reached through a raw TMWSIMPointStruct pointer, in
 * managed objects that read and write it through Module1 native calls or fixed byte offsets.
 * DALLEVIKSimPoint is the abstract base. It hands out DALLEVIKQuality and DALLEVIKPointTime views
 * that hold the same pointer rather than a copy, so their reads see live native state. Typed
 * classes derived from DALLEVIKPointValue keep a managed copy of a value and call back into their
 * owning point. Their Value getters and ToString overrides pull the latest value before reading,
 * and their setters push it after writing. Points add themselves to a dictionary when constructed
 * and remove themselves on dispose, and consumers subscribe to PointEvent to hear of changes.
 * DALLEVIKAuthUser holds secure-authentication user settings with a process-wide handle counter,
 * and DALLEVIKCrypto declares numbered algorithm identifiers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using DALLEVIK.BugReporter;
using System.Runtime.ExceptionServices;
using System.Xml.Schema;

namespace DALLEVIK.SCL
{
    /// <summary>
    /// Thin view over a point's quality flags; it stores no flag value of its own, so every read
    /// and write goes straight to the native point it was built with.
    /// </summary>
    public class DALLEVIKQuality
    {
        /// <summary>
        /// Reads and writes go through the native flag accessors; the setter tags the change with
        /// DALLEVIKDefsChangeReason.SELF.
        /// </summary>
        public virtual unsafe byte Flags
        {
            get
            {
                return (Module1.tmwsim_getFlags((TMWSIMPointStruct*)(this.m_pSimPoint)));
            }
            set
            {
                Module1.tmwsim_setFlags((TMWSIMPointStruct*)(this.m_pSimPoint), value, DALLEVIKDefsChangeReason.SELF);
            }
        }

        public override string ToString()
        {
            // Formats the flag byte as two uppercase hex digits, e.g. flags 5 give "0x05" and
            // flags 0x81 give "0x81".
            return "0x" + Flags.ToString("X2");
        }

        /// <summary>
        /// Native point whose flags this view reads; it is set once by the internal constructor, so
        /// only code in this assembly can create a view.
        /// </summary>
        protected unsafe TMWSIMPointStruct* m_pSimPoint;
        
        /// <summary>
        /// Stores the pointer without checking it; a null pointer is only noticed when Flags is
        /// first used.
        /// </summary>
        internal unsafe DALLEVIKQuality(TMWSIMPointStruct* p)
        {
            this.m_pSimPoint = p;
        }
    }

    public sealed partial class DALLEVIKPointTime
    {
        /// <summary>
        /// Native point record; every property below reads or writes it at a fixed byte offset
        /// instead of going through a native call.
        /// </summary>
        private unsafe TMWSIMPointStruct* m_pSimPoint;

        /// <summary>
        /// Write-only: stores a one-byte bool at offset 196, matching the U1 marshalling on the
        /// parameter.
        /// </summary>
        public unsafe bool GenuineTime 
        { 
            [param: MarshalAs(UnmanagedType.U1)]
            set
            {
                *((bool*)(unchecked(((byte*)m_pSimPoint +196)))) = value;
            }
        }

        /// <summary>
        /// Two-byte value at offset 192, read and written with no range check.
        /// </summary>
        public unsafe UInt16 Year
        {
            get { return *((UInt16*)(unchecked(((byte*)m_pSimPoint +192)))); }
            set { *((UInt16*)(unchecked(((byte*)m_pSimPoint +192)))) = value; }
        }

        /// <summary>
        /// Month at offset 190 and Day at offset 189 are single bytes, stored as given with no
        /// validation.
        /// </summary>
        public unsafe byte Month
        {
            get { return *((byte*)(unchecked(((byte*)m_pSimPoint + 190)))); }
            set { *((byte*)(unchecked(((byte*)m_pSimPoint + 190)))) = value; }
        }

        public unsafe byte Day
        {
            get { return *((byte*)(unchecked(((byte*)m_pSimPoint + 189)))); }
            set { *((byte*)(unchecked(((byte*)m_pSimPoint + 189)))) = value; }
        }

        /// <summary>
        /// Hour at offset 187 and Minute at offset 186 are single bytes, written without a range
        /// check.
        /// </summary>
        public unsafe byte Hour
        {
            get { return *((byte*)(unchecked(((byte*)m_pSimPoint + 187)))); }
            set { *((byte*)(unchecked(((byte*)m_pSimPoint + 187)))) = value; }
        }

        public unsafe byte Minute
        {
            get { return *((byte*)(unchecked(((byte*)m_pSimPoint + 186)))); }
            set { *((byte*)(unchecked(((byte*)m_pSimPoint + 186)))) = value; }
        }

        /// <summary>
        /// Seconds and milliseconds share one 16-bit field at offset 184, holding seconds * 1000 +
        /// milliseconds; e.g. a stored 12345 reads as Second 12.
        /// </summary>
        public unsafe byte Second
        {
            get
            {
                return ((byte)((*(UInt16*)((byte*)m_pSimPoint + 184)) / 1000));
            }
            set
            {

                // Keeps the millisecond part and replaces the seconds part; with 12345 stored,
                // setting Second to 7 writes 345 + 7000 = 7345.
                Int16* p = (Int16*)(unchecked(((byte*)m_pSimPoint + 184)));

                *p = (Int16)((*(UInt16*)p % 1000) + (value * 1000));
            }
        }

        /// <summary>
        /// Millisecond part of the shared field at offset 184; e.g. a stored 12345 reads as 345.
        /// </summary>
        public unsafe UInt16 Millisecond
        {
            get
            {
                return ((UInt16) (*(UInt16*)((byte*)m_pSimPoint + 184) % 1000));
            }
            set
            {

                // Keeps the whole seconds and replaces the remainder; with 12345 stored, setting
                // 20 writes 12000 + 20 = 12020. A value of 1000 or more carries into the seconds
                // part.
                Int16* p = (Int16*)(unchecked(((byte*)m_pSimPoint + 184)));

                *p = (Int16)(*(UInt16*)p / 1000 * 1000 + value);
            }
        }

        /// <summary>
        /// Raw access to the combined seconds * 1000 + milliseconds field, so both parts can be
        /// read or set in one step.
        /// </summary>
        public unsafe UInt16 MSecsAndSecs
        {
            get
            {
                return (*(UInt16*)(unchecked(((byte*)m_pSimPoint + 184))));
            }
            set
            {
                UInt16* p = (UInt16*)(unchecked(((byte*)m_pSimPoint + 184)));

                *p = value;
            }
        }

        /// <summary>
        /// Parses the text with DateTime.Parse under the current culture. A FormatException falls
        /// back to the current local time instead of failing. A null argument raises
        /// ArgumentNullException, which is not caught here.
        /// </summary>
        public void SetFromString(String strTime)
        {
            DateTime tim;

            try
            {
                tim = DateTime.Parse(strTime);
            }
            catch (FormatException)
            {
                tim = DateTime.Now;
            }

            // Both the parsed time and the fallback time take the same path into the point.
            this.SetFromDateTime(tim);
        }


        /// <summary>
        /// Holds the caller's pointer; PointTime creates this view once and caches it.
        /// </summary>
        internal unsafe DALLEVIKPointTime(TMWSIMPointStruct* pPoint)
        {

            this.m_pSimPoint = (TMWSIMPointStruct*)pPoint;
        }

        /// <summary>
        /// Reinterprets the record from offset 184 as a DALLEVIKDateTime, the same start address as
        /// the seconds and milliseconds field.
        /// </summary>
        private unsafe DALLEVIKDateTime* DALLEVIKPointTimeStamp
        {
                    get
                    {
                        return (DALLEVIKDateTime*)(unchecked(((byte*)m_pSimPoint + 184)));
                    }
        }
    }

    /// <summary>
    /// Base for the typed values. A derived class keeps its value in m_value or m_ByteValues and
    /// uses GetOwnerValue and SetOwnerValue to stay in step with the owning point.
    /// </summary>
    public class DALLEVIKPointValue: IDisposable
    {
        public override String ToString()
        {
            // Fallback text for a value type that does not override ToString; it does not query
            // the owner.
            return "unknown";
        }
       
        internal DALLEVIKPointValue(DALLEVIKSimPoint _owner)
        {
            // The owner reference is fixed at construction and used by every later pull and push.
            this.m_ownerPoint = _owner;
        }

        protected void SetOwnerValue()
        {
            // Calls the owner's SetPointValue, which the base point leaves empty; a derived point
            // reads the managed field and applies it.
            this.m_ownerPoint.SetPointValue();
        }

        protected void GetOwnerValue()
        {
            // Calls the owner's GetPointValue, which is empty in the base point; a derived point
            // refreshes the managed field before the caller reads it.
            this.m_ownerPoint.GetPointValue();
        }

        /// <summary>
        /// Holds nothing to release in this class; the pattern is kept so derived values can
        /// override it.
        /// </summary>
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        protected DALLEVIKSimPoint m_ownerPoint;

        public void Dispose()
        {
            // Runs the virtual cleanup and then SuppressFinalize, so no finalizer runs for this
            // object afterwards.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class BytePointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// Managed copy of the value; the owning point reads and writes it directly through
        /// internal access during its pull and push.
        /// </summary>
        internal byte m_value;

        public byte Value
        {
            get 
            { 
                GetOwnerValue();
                return m_value;
            }
            set 
            { 
                // The field is set before SetOwnerValue, so the owner sees the new value when it
                // pushes; the reverse order would push the old one.
                m_value = value; 
                SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }

    public partial class ByteArrayPointValue : DALLEVIKPointValue
    {
        internal byte m_value;
        /// <summary>
        /// Array reference shared with the owner. Changing elements of the array returned by the
        /// getter reaches the owner only at the next pull or set.
        /// </summary>
        internal byte[] m_ByteValues;

        public byte[] ByteValues
        {
            get {
                GetOwnerValue();
                return m_ByteValues;
            }
            set {
                // Stores the caller's array itself, not a copy, and then pushes it to the owner.
                m_ByteValues = value;
                SetOwnerValue();
            }
        }

        public override string ToString()
        {
            // Output is m_value followed by indexed bytes; e.g. m_value 0 and bytes {5, 9} give
            // "0[0] = 5,[1] = 9,".
            GetOwnerValue();

            short i = 0;
            // Starts null; with an empty array it stays null, and concatenating null leaves just
            // m_value's text.
            String t = null;

            foreach(byte val in m_ByteValues)
            {
                t += "[" + i + "] = " + val + ",";
                i += 1;
            }

            return m_value.ToString() + t;
        }
    }


    public partial class CharPointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// Signed 8-bit value, range -128 to 127, following the same pull-before-read and
        /// push-after-write pattern.
        /// </summary>
        internal SByte m_value;

        public SByte Value
        {
            get 
            { 
                GetOwnerValue();
                return m_value;
            }
            set 
            { 
                m_value = value; 
                SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }

    public partial class BoolPointValue : DALLEVIKPointValue
    {
        internal bool m_value;

        public bool Value
        {
            // The U1 attributes marshal the bool as one byte, matching the one-byte layout used by
            // the native side.
            [return: MarshalAs(UnmanagedType.U1)]
            get 
            {
                GetOwnerValue();
                return m_value;
            }
            [param: MarshalAs(UnmanagedType.U1)]
            set 
            { 
                m_value = value;
                SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            // Renders true as "On" and false as "Off" after refreshing from the owner.
            if (m_value == true)
            {
                return "On";
            }
            else
            {
                return "Off";
            }
        }
    }

    public partial class UInt16PointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// Unsigned 16-bit value, 0 to 65535; the getter pulls from the owner first.
        /// </summary>
        internal UInt16 m_value;

        public UInt16 Value
        {
            get 
            { 
                GetOwnerValue();
                return m_value;
            }
            set 
            { 
                m_value = value;
                SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }

    public partial class UInt32PointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// Unsigned 32-bit value with the same owner round trip as the other typed values.
        /// </summary>
        internal UInt32 m_value;

        public UInt32 Value
        {
            get 
            { 
                GetOwnerValue();
                return m_value;
            }
            set 
            { 
                m_value = value;
                SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }

    public partial class Int16PointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// Signed 16-bit value, shown in decimal by ToString.
        /// </summary>
        internal Int16 m_value;

        public Int16 Value
        {
            get {
                GetOwnerValue();
                return m_value;
            }
            set
            {
                m_value = value;
                SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }

    public partial class Int16HexPointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// Same storage as Int16PointValue; only the text form differs.
        /// </summary>
        internal Int16 m_value;

        public Int16 Value
        {
            get
            {
                GetOwnerValue();
                return m_value;
            }
            set
            {
                m_value = value;
                SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            // Hex text uses the 16-bit two's-complement form, e.g. 255 gives "0xFF" and -1 gives
            // "0xFFFF".
            return String.Format("0x{0}", m_value.ToString("X"));
        }
    }

    public partial class Int32PointValue : DALLEVIKPointValue
    {
        internal Int32 m_value;

        public Int32 Value
        {
            get { GetOwnerValue(); return m_value; }
            set
            {
                m_value = value; SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }

    public partial class SinglePointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// Single-precision value; ToString uses the current culture, so the decimal separator can
        /// differ between machines.
        /// </summary>
        internal float m_value;

        public float Value
        {
            get 
            { 
                GetOwnerValue();
                return m_value;
            }
            set 
            { 
                m_value = value; 
                SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }

    public partial class DoublePointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// Double-precision value with culture-dependent text in ToString, like SinglePointValue.
        /// </summary>
        internal double m_value;

        public double Value
        {
            get
            {
                GetOwnerValue();
                return m_value;
            }
            set 
            { 
                m_value = value; 
                SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }
    public partial class RunningCounterPointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// Unsigned 32-bit counter value, synchronized with the owner the same way as
        /// UInt32PointValue.
        /// </summary>
        internal UInt32 m_value;

        public UInt32 Value
        {
            get { GetOwnerValue(); return m_value; }
            set { 
                m_value = value; SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }
    public partial class StatisticPointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// Unsigned 32-bit value kept and synchronized like the other UInt32-backed values.
        /// </summary>
        internal UInt32 m_value;

        public UInt32 Value
        {
            get { GetOwnerValue(); return m_value; }
            set { 
                m_value = value; SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }
    public partial class StepPositionPointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// One-byte value, 0 to 255; a setter argument outside that range cannot reach this field.
        /// </summary>
        internal byte m_value;

        public byte Value
        {
            get { GetOwnerValue(); return m_value; }
            set { m_value = value; SetOwnerValue();
            }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }
    public partial class IntegratedTotalPointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// Unsigned 32-bit total, pulled from the owner before each read.
        /// </summary>
        internal UInt32 m_value;

        public UInt32 Value
        {
            get { GetOwnerValue(); return m_value; }
            // The backing field is a UInt32, so the full value is kept; e.g. setting 300 reads
            // back 300.
            set {  m_value = value; SetOwnerValue(); }
        }

        public override string ToString()
        {
            GetOwnerValue();
            return m_value.ToString();
        }
    }
    public sealed partial class StringPointValue : DALLEVIKPointValue
    {
        /// <summary>
        /// String value; it can be null if nothing has been set and the owner's pull leaves it so.
        /// </summary>
        internal String m_value;

        public String Value
        {
            get 
            { 
                GetOwnerValue();
                return m_value;
            }
            set 
            { 
                m_value = value; 
                SetOwnerValue();
            }
        }

        public sealed override string ToString()
        {
            GetOwnerValue();
            // Returns the refreshed string itself, so the result is null whenever m_value is null.
            return m_value;
        }
    }

    /// <summary>
    /// This class is associated with the DALLEVIKSimPoint and provides for point consumers to be notified
    /// of changes to the point.
    /// </summary>
    public abstract class DALLEVIKSimPoint: DALLEVIKBaseObject, IEquatable<DALLEVIKSimPoint>
    {
        /// <summary>
        /// This method returns true if this object is equal to the type passed in
        /// </summary>
        /// <param name="p">Another DALLEVIKSimPoint object</param>
        /// <returns>Boolean</returns>
        /// <remarks>returns true if the ordinals are the same and if this object is not null and if the addresses are the same</remarks>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool Equals(DALLEVIKSimPoint p)
        {
            // A null argument is never equal.
            if(p == null)
            {
                return false;
            }
            // Points match only if type and point number agree, then session name, then channel
            // name. Sector names are compared only when this point's database has a sector. E.g.
            // two type-1 points numbered 10 in same-named sessions and channels with no sector on
            // this side are equal.
            if (p.PointType == PointType && p.GetPointNumber() == GetPointNumber())
            {
                if (p.m_dataBase.Session.Name == this.m_dataBase.Session.Name)
                {
                    if (p.m_dataBase.Session.Channel.Name == this.m_dataBase.Session.Channel.Name)
                    {
                        // When this side has no sector, sector names are not compared, so any
                        // sector on the other point is ignored.
                        if (this.m_dataBase.Sector != null)
                        {
                            if (p.m_dataBase.Sector.Name != this.m_dataBase.Sector.Name)
                            {
                                return false;
                            }
                        }
                        return true;
                    }
                }
            }
            return false;

        }
        /// <summary>
        /// Combined list of handlers, changed only through the synchronized add and remove
        /// accessors below.
        /// </summary>
        private PointEventDelegate m_pointEvent;

        /// <summary>
        /// Declaration of a delegate type that is called back to the client to notify
        /// that a point has been changed by a protocol master
        /// </summary>
        public delegate void PointEventDelegate(Object ob);

        /// <summary>
        /// This event should be tied to an event handler in the consumer. The event handler
        /// will be called when a point is changed in a protocol master.
        /// </summary>
        public event PointEventDelegate PointEvent
        {
              // Synchronized marks the accessor as locking on the instance, so concurrent
              // subscribe and unsubscribe calls cannot lose a handler while combining.
              [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] 
                    add
                    {
                        this.m_pointEvent = (PointEventDelegate)Delegate.Combine(this.m_pointEvent, value);
                    }
                    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] 
                    remove
                    {
                        this.m_pointEvent = (PointEventDelegate)Delegate.Remove(this.m_pointEvent, value);
                    }
        }

        /// <summary>
        /// The property associated with the name of the flag is a method
        /// </summary>
        /// <param name="flagType">should be from the corresponding enumerated module associated with the object inheriting from DALLEVIKSimPoint</param>
        /// <returns>string, the name of the flag is returned</returns>
        public virtual string GetSupportedFlagName(Byte flagType)
        {
            // Base points report no flag names; derived points override this for their own flag
            // bytes.
            return "";
        }

        /// <summary>
        /// The protected internal method associated with the point number
        /// </summary>
        /// <returns>uint32, The internal point number to return</returns>
        private protected abstract UInt32 GetPointNumber();

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot cause a null invocation.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        protected void raise_PointEvent(Object ob)
        {
            PointEventDelegate pointEvent = this.m_pointEvent;
            if (pointEvent != null)
                pointEvent(ob);
        }

        /// <summary>
        /// Drops the managed callback data and passes zeros to the native callback setter, clearing
        /// the point's native callback registration.
        /// </summary>
        public unsafe void disableEvent()
        {
            this.m_callBackDataOb = null;
            Module1.tmwsim_setCallbackFunc(this.m_pDALLEVIKSimPoint, 0, 0);
        }       

        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AddEvent()
        {
            // Base points return false; derived point types override this to add their own event.
            return false;
        }

        /// <summary>
        /// Object kept with the native callback registration; disableEvent clears it together with
        /// the native callback.
        /// </summary>
        internal object m_callBackDataOb;


        /// <summary>
        /// A textual description of this points type
        /// </summary>
        [Category("Configuration Settings")]
        [Description("A textual description of this points type")]
        [ReadOnly(true)]
        public abstract string PointTypeName
        {
            get;
        }

        /// <summary>
        /// A numerical value for this point type
        /// </summary>
        [Category("Configuration Settings")]
        [Description("A numerical value for this point type")]
        [ReadOnly(true)]
        public abstract Int16 PointType
        {
            get;
        }


        /// <summary>
        /// Free user data kept only on this managed wrapper; it is not written to the native point.
        /// </summary>
        [Category("Configuration Settings")]
        [Browsable(false)]
        [Description("User defined data associated with Point")]
        public virtual object Tag
        {
            get
            {
                return m_objectTag;
            }
            set
            {
                m_objectTag = value;
            }
        }

        [Browsable(false)]
        public virtual List<Byte> SupportedFlags
        {
            get
            {
                // Returns a new empty list on every call, so adding to it does not change the
                // point; derived types override it.
                return new List<Byte>();
            }
        }

        [Category("Configuration Settings")]
        [Description("A textual description of this point")]
        public unsafe string Description
        {
            // Copies the native ANSI description into a managed string on every read.
            get { return Marshal.PtrToStringAnsi(new IntPtr(Module1.tmwsim_getDescription((TMWSIMPointStruct*)(this.m_pDALLEVIKSimPoint)))); }
            set 
            {
                // Makes a temporary unmanaged ANSI copy and frees it as soon as the native setter
                // returns, so the buffer is valid only during that call.
                sbyte* tmpStr = (sbyte*)Marshal.StringToHGlobalAnsi(value).ToPointer();
                Module1.tmwsim_setDescription((TMWSIMPointStruct*)(this.m_pDALLEVIKSimPoint), tmpStr);
                Marshal.FreeHGlobal(new IntPtr(tmpStr));
            }
        }


        /// <summary>
        /// The quality flags associated with the SimPoint
        /// </summary>
        public virtual unsafe DALLEVIKQuality Quality
        {
            // Each read builds a new view over the same native point, so two views of one point
            // always show the same flags.
            get { return new DALLEVIKQuality(this.m_pDALLEVIKSimPoint); }
            // Copies flags from the given view's own native point into this one; a null value
            // throws when Flags is read.
            set { Module1.tmwsim_setFlags((TMWSIMPointStruct*)(this.m_pDALLEVIKSimPoint), (byte)(value.Flags), DALLEVIKDefsChangeReason.SELF); }
        }




        [TypeConverterAttribute(typeof(TMWUInt32ToHexConverter))]
        [Category("Configuration Settings")]
        [Description("A bitmask, specifies which interrogation groups this point belongs to")]
        public unsafe UInt32 Group
        {
            get
            {
                // Interrogation-group bitmask, kept as a 32-bit int at offset 44 and reinterpreted
                // as unsigned with no change to its bits.
                return ((UInt32)(*(Int32*)(unchecked(((byte*)m_pDALLEVIKSimPoint + 44)))));
            }
            set { *(Int32*)(unchecked(((byte*)m_pDALLEVIKSimPoint + 44))) = (Int32)(value); }
        }

        [Category("Configuration Settings")]
        [Description("A textual description of the interrogation groups this point belongs to")]
        [ReadOnly(true)]
        public virtual unsafe String GroupString
        {
            get
            {
                // Builds comma-separated text from the mask; e.g. 0x00020005 gives "GI global, GI
                // group 2, GI private group 17".
                String ret = "";
                String pointStr = "";
                UInt32 temp;
                int i;
                ret = pointStr;
                // Bit 0 gives the global entry; bits 1 to 31 are checked by the loop.
                if ((*(Int32*)(unchecked(((byte*)m_pDALLEVIKSimPoint + 44))) & 0x00000001) != 0)
                {
                    if (ret != pointStr)
                        ret += ", GI global";
                    else
                        ret += "GI global";
                }
                for (i = 1; i < 32; i++)
                {
                    temp = ((UInt32)(*(Int32*)(unchecked(((byte*)m_pDALLEVIKSimPoint + 44)))));
                    // Rereads the mask each pass and tests bit i; set bits above 16 are named
                    // private groups, and bits 1 to 16 are named plain groups.
                    if ((1 << i & temp) != 0)
                    {
                        // The Cyclic and Background tests look at the whole mask, not bit i. When
                        // bit 28 is set, every set bit from 1 upward adds a "Cyclic " entry; when
                        // only bit 29 is set, every set bit adds "Background ".
                        if ((temp & 0x10000000) != 0)
                        {
                            if (ret != "")
                                ret += ", Cyclic ";
                            else
                                ret += "Cyclic ";
                        }
                        else if ((temp & 0x20000000) != 0)
                        {
                            if (ret != "")
                                ret += ", Background ";
                            else
                                ret += "Background ";
                        }
                        else if (i > 16)
                        {
                            if (ret != "")
                                ret += ", GI private group " + i;
                            else
                                ret += "GI private group " + i;
                        }
                        else
                        {
                            if (ret != "")
                                ret += ", GI group "+ i;
                            else
                                ret += "GI group "+ i;
                        }
                    }
                }
                return ret;
            }
        }


        [ReadOnly(true)]
        [Description("The time of the point as a DALLEVIKPointTime")]
        public unsafe DALLEVIKPointTime PointTime
        {
            get
            {
                // Created on first use and cached, so every later read returns the same view over
                // this point.
                if (this.m_pointTime == null)
                    this.m_pointTime = new DALLEVIKPointTime(this.m_pDALLEVIKSimPoint);
                return this.m_pointTime;
            }
        }


        [Category("Configuration Settings")]
        [Description("The address of the point")]
        [ReadOnly(true)]
        public UInt32 PointNumber
        {
            get
            {
                // Delegates to the abstract GetPointNumber, which each derived point type
                // supplies.
                return (GetPointNumber());
            }
        }


        [Browsable(false)]
        public unsafe byte TestMode
        {
            get {
             // Native get and set of the testing-mode byte; hidden from property grids.
             return (Module1.tmwsim_getTestingMode((TMWSIMPointStruct*)(this.m_pDALLEVIKSimPoint))); 
            }
            set { Module1.tmwsim_setTestingMode((TMWSIMPointStruct*)(this.m_pDALLEVIKSimPoint), value); }
        }

        [Browsable(false)]
        public DALLEVIKPointValue PointValue
        {
            get
            {
                // Null unless a derived type's CreatePointValue has set it.
                return this.m_pointValue;
            }
        }

        [Browsable(false)]
        public DALLEVIKSimDataBase SimDataBase
        {
            get {
                return this.m_dataBase;
            }
        }


        [Browsable(false)]
        internal unsafe TMWSIMPointStruct* SCLSimPoint
        {
            get
            {
                // Raw native pointer for other code in this assembly, such as native calls that
                // take the point struct.
                return m_pDALLEVIKSimPoint;
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // On explicit disposal the point first leaves the dictionary. The finally makes base
            // cleanup run even if removal throws.
            if (disposing)
            {
                            try
                            {
                                RemoveFromDictionary();
                            }
                            finally
                            {

                                base.Dispose(true);

                            }
                            // Returns early so the finalizer-path base call below never runs after
                            // an explicit disposal.
                            return;
            }
           
                        // Finalizer path: the dictionary is left alone and only base cleanup runs.
                        base.Dispose(false);
            
        }

        /// <summary>
        /// Base points have no typed value; derived types override this to create the matching
        /// DALLEVIKPointValue subclass.
        /// </summary>
        internal virtual void CreatePointValue(DALLEVIKSimPoint pPoint)
        {
            this.m_pointValue = null;
        }
        /// <summary>
        /// method to be redefined by derived classes to call back to the point provider the updated value
        /// </summary>
        internal virtual void SetPointValue()
        {
        }

        /// <summary>
        /// method to be redefined by derived classes to allow a point provider to get the latest value
        /// </summary>
        internal virtual void GetPointValue()
        {
        }

        internal void firePointEvent(Object ob)
        {
            // Same local-copy invocation as raise_PointEvent, reachable from inside the assembly.
            PointEventDelegate pointEvent = this.m_pointEvent;
            if (pointEvent != null)
                pointEvent(ob);
        }

        /// <summary>
        /// Native record behind this point; null for points made with the parameterless
        /// constructor.
        /// </summary>
        private unsafe TMWSIMPointStruct * m_pDALLEVIKSimPoint;

        private protected DALLEVIKPointTime m_pointTime;
        private protected DALLEVIKPointValue m_pointValue;
        /// <summary>
        /// Registers the point in the dictionary only after all fields are set. If AddToDictionary
        /// throws, constructed stays false and the finally disposes the base object before the
        /// exception leaves.
        /// </summary>
        protected unsafe DALLEVIKSimPoint(TMWSIMPointStruct* p, DALLEVIKSimDataBase dataBase)
        {
            bool constructed = false;
            try
            {
                this.m_pDALLEVIKSimPoint = p;
                this.m_pointTime = null;
                this.m_pointValue = null;
                this.m_dataBase = dataBase;
                this.m_objectTag = null;
                this.AddToDictionary();
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private protected DALLEVIKSimDataBase m_dataBase;

        /// <summary>
        /// Leaves the pointer and database null and does not register in the dictionary;
        /// pointer-based members must not be used on such an instance.
        /// </summary>
        protected unsafe DALLEVIKSimPoint()
        {            
            bool constructed = false;
            try
            {
                this.m_pDALLEVIKSimPoint = (TMWSIMPointStruct*)0;
                this.m_pointTime = null;
                this.m_pointValue = null;
                this.m_dataBase = null;
                this.m_objectTag = null;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        private object m_objectTag;
    }

    /// <summary>
    /// Secure-authentication user record. Each instance gets a unique handle from a static counter,
    /// and XmlIgnore keeps runtime-only fields out of XML.
    /// </summary>
    public class DALLEVIKAuthUser : IDisposable
    {
        public DALLEVIKAuthUser(DALLEVIKAuthUser user)
        {
            // The copy takes a new handle instead of the source's, so the copy and the source
            // never share a handle.
            UserNameDbHandle = m_authNextUserNameHandle;
            m_authNextUserNameHandle++;
            UserNumber = user.UserNumber;
            UserName = user.UserName;
            // Arrays are assigned by reference, so the copy shares the source's UpdateKey and
            // CertificationData arrays. OldUpdateKey is not copied and starts null.
            AsymPrvKey = user.AsymPrvKey;
            AsymPubKey = user.AsymPubKey;
            UpdateKey = user.UpdateKey;
            SequenceNumber = user.SequenceNumber;
            KeyChangeMethod = user.KeyChangeMethod;
            Operation = user.Operation;
            UserRole = user.UserRole;
            UserRoleExpiryInterval = user.UserRoleExpiryInterval;
            CertificationData = user.CertificationData;
            CertFileName = user.CertFileName;
        }


        public DALLEVIKAuthUser()
        {
            UserNumber = 0;
            // Takes the next handle and advances the counter; the first instance made in a process
            // gets 65536.
            UserNameDbHandle = m_authNextUserNameHandle;
            m_authNextUserNameHandle++;
        }

        #region properties
        UInt16 m_authUserNumber;
        /// <summary>
        ///User Number, also link address
        /// </summary>
        [Category("Configuration Settings")]
        [Description("Secure Authentication User Number.")]
        [ReadOnly(false)]
        public UInt16 UserNumber
        {
            get { return m_authUserNumber; }
            set { m_authUserNumber = value; }
        }

        #region Strings as XmlIgnore

        /// <summary>
        /// Excluded from XML, so a deserialized user keeps the new handle given by the
        /// parameterless constructor rather than a saved one.
        /// </summary>
        int m_authUserNameHandle;
        /// <summary>
        ///User Name, also link address handle
        /// </summary>
        [XmlIgnore]
        [Category("Configuration Settings")]
        [Browsable(false)]
        [Description("Secure Authentication User Name Handle.")]
        [ReadOnly(false)]
        public int UserNameDbHandle
        {
            get { return m_authUserNameHandle; }
            set { m_authUserNameHandle = value; }
        }

        /// <summary>
        ///User Name, also link address handle
        /// </summary>
        [Category("Configuration Settings")]
        [Description("Secure Authentication User Name.")]
        [ReadOnly(false)]
        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        string m_userName;
        /// <summary>
        /// IEC 62351-8 Asymmetric Public Key File.
        /// The User Public Key shall be generated by the user(or Authority or Master) and may be transmitted anywhere in the clear,
        /// but the process by which the authority certifies it must be secure.    
        /// </summary>
        /// 
        [XmlIgnore]
        [Category("Configuration Settings")]
        [Description("Secure Authentication User Asymmetric Public Key File. The User Public Key shall be generated by the user (or Authority or Master) and may be transmitted anywhere in the clear, but the process by which the authority certifies it must be secure. This is only set on master by User Status Change command and sent to outstation.")]
        [ReadOnly(true)]
        public string AsymPubKey
        {
            get { return m_asymPubKey; }
            set { m_asymPubKey = value; }
        }
        string m_asymPubKey;
        /// <summary>
        /// IEC 62351-8 Asymmetric Private Key File.
        /// The User Private Key shall be generated by the user((or Authority or Master) and ideally should be carried to the master in a physical token by the user.
        /// The user’s private key must be secure. 
        /// </summary>
        /// 
        [XmlIgnore]
        [Category("Configuration Settings")]
        [Description("Secure Authentication User Asymmetric Private Key File. The User Private Key shall be generated by the user((or Authority or Master) and ideally should be carried to the master in a physical token by the user. The user’s private key must be secure. This is only set on the master by User Status Change command")]
        [ReadOnly(true)]
        public string AsymPrvKey
        {
            get { return m_asymPrvKey; }
            set { m_asymPrvKey = value; }
        }
        string m_asymPrvKey;
        /// <summary>
        /// IEC 62351-8 Certificate file.
        /// </summary>
        [XmlIgnore]
        [Category("Configuration Settings")]
        [Description("Secure Authentication User IEC 62351-8 Certificate File. The User   ")]
        [ReadOnly(true)]
        public string CertFileName
        {
            get { return m_certFileName; }
            set { m_certFileName = value; }
        }
        string m_certFileName;
        #endregion
        #region UpdateKey
        /// <summary>
        /// 128/256 bit symmetric key (key sizes of 160 bits or less need not be transmitted using this secure authentication protocol)
        /// which is configured as part of user Status change command from engineeriung tools/HMI.
        /// </summary>
        /// 
        [Category("Configuration Settings")]
        [Description("Secure Authentication Update Key.")]
        [ReadOnly(false)]
        public byte[] UpdateKey
        {
            // Serialized, unlike OldUpdateKey; XmlSerializer writes a byte array as base64 text.
            get { return m_updateKey; }
            set { m_updateKey = value; }
        }

        private byte[] m_updateKey;

        /// <summary>
        /// 128/256 bit symmetric key (key sizes of 160 bits or less need not be transmitted using this secure authentication protocol)
        /// This is old update key until new key is committed.
        /// </summary>
        /// 
        [XmlIgnore]
        [Category("Configuration Settings")]
        [Browsable(false)]
        [Description("Secure Authentication Old Update Key, till new key is committed.")]
        [ReadOnly(false)]
        public byte[] OldUpdateKey
        {
            // Holds the previous key until a new one is committed; excluded from XML and hidden
            // from grids.
            get { return m_oldUpdateKey; }
            set { m_oldUpdateKey = value; }
        }

        byte[] m_oldUpdateKey;

        /// <summary>
        /// Private session-key fields with no accessors here and not copied by the copy
        /// constructor.
        /// </summary>
        private byte[] m_controlSessionKey;
        private byte[] m_monitorSessionKey;
        #endregion properties
        #region CertificationData

        #region internal fields
        UInt32 m_sequenceNumber;
        byte m_keyChangeMethod;
        byte m_operation;
        ushort m_userRole;
        ushort m_userRoleExpiryInterval;
        byte[] m_certificationData;
        #endregion // internal fields

        [XmlIgnore]
        [Category("Configuration Settings")]
        [Browsable(false)]
        [Description("Status Change Sequence Number.")]
        [ReadOnly(false)]
        public UInt32 SequenceNumber
        {
            get { return m_sequenceNumber; }
            set { m_sequenceNumber = value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        [Category("Configuration Settings")]
        [Description(" Key Change Method specified by Authority.")]
        [ReadOnly(false)]
        public TMWAUTH_KEYCHANGE_METHOD KeyChangeMethod
        {
            // Kept as a byte and cast back to the enum on read.
            get { return (TMWAUTH_KEYCHANGE_METHOD)m_keyChangeMethod; }
            set { m_keyChangeMethod = (byte)value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        [Category("Configuration Settings")]
        [Description("User Status Change Operation specified by Authority.")]
        [ReadOnly(false)]
        public TMWAUTH_OPERATION Operation
        {
            get { return (TMWAUTH_OPERATION)m_operation; }
            set { m_operation = (byte)value; }
        }
        [Category("Configuration Settings")]
        [Description("User Role specified by Authority.")]
        [ReadOnly(false)]
        public TMWAUTH_USERROLE UserRole
        {
            // Stored as a ushort and cast to the enum on read; it is serialized, unlike the
            // status-change fields above it.
            get { return (TMWAUTH_USERROLE)m_userRole; }
            set { m_userRole = (ushort)value; }
        }
        [Category("Configuration Settings")]
        [Description("User Role Expiry Interval in days.")]
        [ReadOnly(false)]
        public UInt16 UserRoleExpiryInterval
        {
            get { return m_userRoleExpiryInterval; }
            set { m_userRoleExpiryInterval = value; }
        }
        [XmlIgnore]
        [Browsable(false)]
        [Category("Configuration Settings")]
        [Description("User Status Change Operation certification data.")]
        [ReadOnly(false)]
        public byte[] CertificationData
        {
            get { return m_certificationData; }
            set { m_certificationData = value; }
        }
        #endregion
        #endregion
        /// <summary>
        /// Matches the known role names ignoring case, e.g. "Engineer" gives ENGINEER.
        /// </summary>
        public static TMWAUTH_USERROLE StringToUserRole(string role)
        {
            if (String.Compare(role, "VIEWER", true) == 0)
            {
                return TMWAUTH_USERROLE.VIEWER;
            }
            else if (String.Compare(role, "OPERATOR", true) == 0)
            {
                return TMWAUTH_USERROLE.OPERATOR;
            }
            else if (String.Compare(role, "ENGINEER", true) == 0)
            {
                return TMWAUTH_USERROLE.ENGINEER;
            }
            else if (String.Compare(role, "INSTALLER", true) == 0)
            {
                return TMWAUTH_USERROLE.INSTALLER;
            }
            else if (String.Compare(role, "RBACMNT", true) == 0)
            {
                return TMWAUTH_USERROLE.RBACMNT;
            }
            else if (String.Compare(role, "SECADM", true) == 0)
            {
                return TMWAUTH_USERROLE.SECADM;
            }
            else if (String.Compare(role, "SECAUD", true) == 0)
            {
                return TMWAUTH_USERROLE.SECAUD;
            }
            else if (String.Compare(role, "SINGLEUSER", true) == 0)
            {
                return TMWAUTH_USERROLE.SINGLEUSER;
            }
            
            // Any unmatched text, including null or empty, falls back to SINGLEUSER, so a typo
            // cannot be told apart from an explicit "SINGLEUSER".
            return TMWAUTH_USERROLE.SINGLEUSER;
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Shared by all instances; each constructor reads and then increments it.
        /// </summary>
        private static int m_authNextUserNameHandle = 65536;
    }

    public sealed class DALLEVIKCrypto : DALLEVIKBaseObject
    {
        /// <summary>
        /// Each member has an explicit number, so conversions to and from int depend on these exact
        /// values rather than on the declaration order.
        /// </summary>
        public enum ALGORITHM : int
        {
            AES128 = 3,/* AES-128 */
            AES256 = 4, /* AES-256*/
            AES128KEYWRAP = 1, /* AESKW-128 */
            AES256KEYWRAP = 2, /* AESKW-256 */
            RSAESOAEP1024 = 5, /* RSAES-OAEP-1024 */
            RSAESOAEP2048 = 6, /* RSAES-OAEP-2048 */
            RSAESOAEP3072 = 7, /* RSAES-OAEP-3072 */
            DSA_SHA1_SIGN = 8,
            DSA_SHA256_SIGN = 9,
            SHA1MAC = 10,
            SHA256MAC = 11,
            AESGMAC = 12,
        }

        public DALLEVIKCrypto()
        {
        }

        public static byte[] GenerateUserUpdateKey(ushort length)
        {
            return null;
        }
    }
}
