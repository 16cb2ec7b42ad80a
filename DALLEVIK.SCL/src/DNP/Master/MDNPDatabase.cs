/*
 * Routes callbacks from native DNP master code for one session's database either to a native
 * simulated store or to managed event handlers. Each internal method receives a native handle and
 * raw pointers, then checks one of five static routing flags. When the flag is set, the call goes
 * unchanged to the mdnpsim_ or mdnpfsim_ functions from the statically imported NativeMethods.
 * Otherwise, for most groups, the pointers become managed times, flags, analog values, byte arrays
 * or strings, and the matching instance event is raised, with its result or a default returned.
 * InitDB must run before any other call, because it creates the native structure that CloseDB
 * later closes. The authentication helpers generate random keys and challenges, wrap or encrypt
 * data with a user's update key, and compute truncated MAC values over key structs whose length
 * sits in byte 64.
 */
using System;
using System.Security.Cryptography;
using static NativeMethods;
using DNPAuthHMACAlgorithm = DALLEVIK.SCL.DNP.DNPAUTH_HMAC;
using DNPAuthKeyWrapAlgorithm = DALLEVIK.SCL.DNP.DNPAUTH_KEYWRAP;

namespace DALLEVIK.SCL.DNP.Master
{
	/// <summary>
	/// Inherits Session, m_pSclDataBase, m_maxTotalAIs, m_tag, getHandle, RemoveFromDictionary,
	/// raise_CloseEvent and AuthCryptoDb from MDNPSimDatabase. Because the class is sealed, no
	/// subclass can change how these callbacks are routed.
	/// </summary>
	public sealed class MDNPDatabase : MDNPSimDatabase
	{
		/// <summary>
		/// These switches are static and shared by every MDNPDatabase instance and session.
		/// Changing one reroutes callbacks for all sessions at once.
		/// </summary>
		private static bool m_useSimDatabase = true;
		/// <summary>
		/// Read only by StoreDeviceAttribute and StoreDeviceAttrProperty. Device attributes can
		/// therefore go to events while every other point type stays in the simulated store, or the
		/// reverse.
		/// </summary>
		private static bool m_useSimDevAttrDatabase = true;
		/// <summary>
		/// Read by the file status, file data, file info, file authentication key and local file
		/// open and close methods. None of those methods consults m_useSimDatabase.
		/// </summary>
		private static bool m_useSimFileDatabase = true;
		/// <summary>
		/// Read by every dataset method. Nothing in this class assigns it, and the public property
		/// offers only a getter.
		/// </summary>
		private static bool m_useSimDatasetDatabase = true;
		/// <summary>
		/// Read only by AuthIsCriticalReq. Session key generation, key wrap, AES encryption, MAC
		/// and challenge generation behave the same whatever its value.
		/// </summary>
		private static bool m_useSimAuthDatabase = true;

		/// <summary>
		/// The native simulated structure is not created here. Until InitDB runs, m_pSclDataBase
		/// holds no structure made by this class.
		/// </summary>
		public MDNPDatabase( MDNPSession sesn ) : base( sesn )
		{
		}

		/// <summary>
		/// Browsable(false) hides these static switches from designer property grids. Code can
		/// still read and set them.
		/// </summary>
		[System.ComponentModel.Browsable( false )]
		public static bool UseSimDatabase
		{
			// UnmanagedType.U1 marshals the bool as a single byte instead of the default four-byte
			// Win32 BOOL, so one-byte C booleans match it across interop.
			[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return m_useSimDatabase;
			}
			[param:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
			set
			{
				// Each routed method reads its flag once, at entry. A change made here affects
				// only calls that start afterwards.
				m_useSimDatabase = value;
			}
		}

		[System.ComponentModel.Browsable( false )]
		public static bool UseSimDevAttrDatabase
		{
			[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return m_useSimDevAttrDatabase;
			}

			[param:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			set
			{
				// Clearing only this switch sends device attribute values and properties to their
				// events while all other stores keep their current route.
				m_useSimDevAttrDatabase = value;
			}
		}

		[System.ComponentModel.Browsable( false )]
		public static bool UseSimFileDatabase
		{
			[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return m_useSimFileDatabase;
			}
			[param:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
			set
			{
				// Once this is cleared, a missing handler makes the file methods report false, and
				// GetFileAuthKey return 0.
				m_useSimFileDatabase = value;
			}
		}

		/// <summary>
		/// This property has no setter, so the dataset routing stays at its initial value of true.
		/// </summary>
		[System.ComponentModel.Browsable( false )]
		public static bool UseSimDatasetDatabase
		{
			[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return m_useSimDatasetDatabase;
			}
		}

		[System.ComponentModel.Browsable( false )]
		public static bool UseSimAuthDatabase
		{
			[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
			get
			{
				return m_useSimAuthDatabase;
			}
			[param:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
			set
			{
				// Clearing this stops AuthIsCriticalReq from consulting the native one-shot
				// critical flag and hands each received message to AuthIsCriticalReqEvent instead.
				m_useSimAuthDatabase = value;
			}
		}

		//
		// events serviced by the master
		//
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool AuthIsCriticalReqDelegate( MDNPDatabase db, byte[] msg );
		public delegate ushort AuthGetStatThresholdDelegate( MDNPDatabase db, ushort index );
		public delegate void InitDelegate( MDNPDatabase db );
		/// <summary>
		/// IIN is passed by ref, so a handler's changes reach the value that ProcessIIN writes back
		/// into native memory.
		/// </summary>
		public delegate void ProcessIINDelegate( MDNPDatabase db, MDNPSession session, ref ushort IIN );
		/// <summary>
		/// This delegate returns nothing, so StoreIIN reports neither success nor failure to native
		/// code.
		/// </summary>
		public delegate void StoreIINDelegate( MDNPDatabase db, ushort pointNumber, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value );
		/// <summary>
		/// For each Store delegate that returns bool, the handler's result is exactly what the
		/// matching Store method hands back to native code. A handler that returns false signals
		/// failure.
		/// </summary>
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreReadTimeDelegate( MDNPDatabase db, DALLEVIKTime pTimeStamp );
		/// <summary>
		/// Handlers receive the flags as DNPDatabaseFlags wrapped from the raw byte, and the time
		/// as a DALLEVIKTime built from the native timestamp.
		/// </summary>
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreBinaryInputDelegate( MDNPDatabase db, ushort pointNumber, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value, DNPDatabaseFlags flags, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent,  DALLEVIKTime pTimeStamp );
		/// <summary>
		/// Unlike binary input, there is no value parameter, so only the point number, flags, event
		/// flag and time reach the handler.
		/// </summary>
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreDoubleInputDelegate( MDNPDatabase db, ushort pointNumber, DNPDatabaseFlags flags, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent,  DALLEVIKTime pTimeStamp );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreBinaryOutputDelegate( MDNPDatabase db, ushort pointNumber, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool value, DNPDatabaseFlags flags, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent,  DALLEVIKTime pTimeStamp );
		/// <summary>
		/// The status arrives as the raw byte from native code and is not wrapped or range-checked.
		/// </summary>
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreBinaryCmdStatusDelegate( MDNPDatabase db, ushort pointNumber, byte status, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent, DALLEVIKTime pTimeStamp );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreBinaryCounterDelegate( MDNPDatabase db, ushort pointNumber, uint value, DNPDatabaseFlags flags, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent,  DALLEVIKTime pTimeStamp );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreFrozenCounterDelegate( MDNPDatabase db, ushort pointNumber, uint value, DNPDatabaseFlags flags, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent,  DALLEVIKTime pTimeStamp );
		/// <summary>
		/// The value is a DALLEVIKAnalogVal built from the native analog struct, not the native
		/// pointer itself.
		/// </summary>
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreAnalogInputDelegate( MDNPDatabase db, ushort pointNumber, DALLEVIKAnalogVal value, DNPDatabaseFlags flags, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent, DALLEVIKTime pTimeStamp );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreAnalogInputDeadbandDelegate( MDNPDatabase db, ushort pointNumber, DALLEVIKAnalogVal value );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreAnalogOutputDelegate( MDNPDatabase db, ushort pointNumber, DALLEVIKAnalogVal value, DNPDatabaseFlags flags, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent,DALLEVIKTime pTimeStamp );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreAnalogCmdStatusDelegate( MDNPDatabase db, ushort pointNumber, DALLEVIKAnalogVal value, byte status, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent, DALLEVIKTime pTimeStamp );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreRestartTimeDelegate( MDNPDatabase db, uint time );
		/// <summary>
		/// buf is a managed copy, so a handler may keep it after returning without touching native
		/// memory.
		/// </summary>
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreStringDelegate( MDNPDatabase db, ushort pointNumber, byte[] buf );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreActiveConfigDelegate( MDNPDatabase db, byte index, uint timeDelay, byte statusCode, byte[] buf );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreVirtualTerminalDelegate( MDNPDatabase db, ushort pointNumber, byte[] vtermBuf );

		/// <summary>
		/// fileMode reaches the handler as the native ushort cast to DNP_FILE_MODE, with no check
		/// that the number is a defined member.
		/// </summary>
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] 
		public delegate bool OpenLocalFileDelegate( MDNPDatabase db, string localFileName, DNP_FILE_MODE fileMode );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool CloseLocalFileDelegate( MDNPDatabase db );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool GetLocalFileInfoDelegate( MDNPDatabase db, string localFileName, ref uint fileSize, ref DALLEVIKTime creationTime );
		public delegate ushort ReadLocalFileDelegate( MDNPDatabase db, byte[] buf, ref bool pLastBlock );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreFileAuthKeyDelegate( MDNPDatabase db, uint authKey );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreFileStatusDelegate( MDNPDatabase db, uint handle, uint fileSize, ushort maxBlockSize, ushort requestId, DNP_FILE_CMD_STAT status, string optionalChars );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreFileDataDelegate( MDNPDatabase db, uint handle, uint blockNumber, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool lastBlockFlag, byte[] blockData );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreFileDataStatusDelegate( MDNPDatabase db, uint handle, uint blockNumber, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool lastBlockFlag, DNP_FILE_TFER_STAT status, string optionalChars );
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreFileInfoDelegate( MDNPDatabase db, DNP_FILE_TYPE fileType, uint fileSize, DALLEVIKTime fileCreationTime, DNP_FILE_PERMISSIONS permissions, string fileName );
		/// <summary>
		/// Whatever the handler returns is passed back to native code as the file authentication
		/// key.
		/// </summary>
		public delegate uint GetFileAuthKeyDelegate( MDNPDatabase db );
		/// <summary>
		/// data wraps the native attribute value before the handler is called.
		/// </summary>
		public delegate void StoreDeviceAttributeDelegate( MDNPDatabase db, ushort pointNumber, byte variation, DNPDataDeviceAttrValue data );
		public delegate void StoreDeviceAttrPropertyDelegate( MDNPDatabase db, ushort pointNumber, byte variation, byte property );

		/// <summary>
		/// InitEvent is static, unlike the other events. A handler subscribed here runs for every
		/// database instance initialised while the sim flag is off.
		/// </summary>
		public static event InitDelegate InitEvent;
		/// <summary>
		/// These events belong to each instance, so every session's database keeps its own
		/// handlers. Each fires only while its routing flag is off.
		/// </summary>
		public event ProcessIINDelegate ProcessIINEvent;
		public event StoreIINDelegate StoreIINEvent;
		public event StoreReadTimeDelegate StoreReadTimeEvent;
		public event StoreBinaryInputDelegate StoreBinaryInputEvent;
		public event StoreDoubleInputDelegate StoreDoubleInputEvent;
		public event StoreBinaryOutputDelegate StoreBinaryOutputEvent;
		public event StoreBinaryCmdStatusDelegate StoreBinaryCmdStatusEvent;
		public event StoreBinaryCounterDelegate StoreBinaryCounterEvent;
		public event StoreFrozenCounterDelegate StoreFrozenCounterEvent;
		public event StoreAnalogInputDelegate StoreAnalogInputEvent;
		public event StoreAnalogInputDeadbandDelegate StoreAnalogInputDeadbandEvent;
		public event StoreAnalogOutputDelegate StoreAnalogOutputEvent;
		public event StoreAnalogCmdStatusDelegate StoreAnalogCmdStatusEvent;
		public event StoreRestartTimeDelegate StoreRestartTimeEvent;
		public event StoreStringDelegate StoreStringEvent;
		public event StoreActiveConfigDelegate StoreActiveConfigEvent;
		public event StoreVirtualTerminalDelegate StoreVirtualTerminalEvent;
		public event StoreFileAuthKeyDelegate StoreFileAuthKeyEvent;
		public event StoreFileStatusDelegate StoreFileStatusEvent;
		public event StoreFileDataDelegate StoreFileDataEvent;
		public event StoreFileDataStatusDelegate StoreFileDataStatusEvent;
		public event StoreFileInfoDelegate StoreFileInfoEvent;
		public event GetFileAuthKeyDelegate GetFileAuthKeyEvent;
		public event OpenLocalFileDelegate OpenLocalFileEvent;
		public event CloseLocalFileDelegate CloseLocalFileEvent;
		public event GetLocalFileInfoDelegate GetLocalFileInfoEvent;
		public event ReadLocalFileDelegate ReadLocalFileEvent;
		public event StoreDeviceAttributeDelegate StoreDeviceAttributeEvent;
		public event StoreDeviceAttrPropertyDelegate StoreDeviceAttrPropertyEvent;
		public event AuthIsCriticalReqDelegate AuthIsCriticalReqEvent;
		public event AuthGetStatThresholdDelegate AuthGetStatThreshold;
		/// <summary>
		/// The delegate type is declared just below. C# resolves member types regardless of their
		/// order in the class.
		/// </summary>
		public event StoreAuthSecStatDelegate StoreAuthSecStatEvent;

		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public delegate bool StoreAuthSecStatDelegate( MDNPDatabase db,
													   [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool fromOS,
		                                               ushort assocId,
		                                               ushort pointNumber,
		                                               uint value,
		                                               DNPDatabaseFlags flags,
		                                               [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent,
		                                               DALLEVIKTime pTimeStamp );


		/// <summary>
		/// In sim mode this returns at once, and the native IIN keeps the value it arrived with.
		/// Session must be an MDNPSession, or the cast throws InvalidCastException.
		/// </summary>
		unsafe internal void ProcessIIN (DALLEVIKSessionStruct *pSession, ushort *pIIN)
		{
			if( !m_useSimDatabase )
			{
				ProcessIINDelegate pEv;
				ushort IIN;
				// The IIN is copied into a local so the handler can change it by ref. The result
				// is written back to the native pointer afterwards, so a handler that does nothing
				// leaves the value unchanged.
				IIN = *pIIN;
				// The event is copied to a local before the null test. A handler removed on
				// another thread between the test and the call then cannot leave a null to invoke.
				// Every method below follows this pattern.
				pEv = ProcessIINEvent;
				if( pEv != null )
					pEv(this,(MDNPSession) Session,ref IIN);
				*pIIN = IIN;
			}
		}

		/// <summary>
		/// In sim mode this does nothing, and no native store call is made for IIN bits on that
		/// route.
		/// </summary>
		unsafe internal void StoreIIN (void *pHandle, 
									   ushort pointNumber,
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool value)
		 {
			if( !m_useSimDatabase )
			{
				StoreIINDelegate pEv = StoreIINEvent;
				if( pEv != null )
					pEv(this,pointNumber,value);
			}
		  }


		/// <summary>
		/// The simulated database is always created and its handle is stored, even when callbacks
		/// are in use. m_pSclDataBase and dbHandle are set before InitEvent fires, so a handler
		/// sees an initialised instance.
		/// </summary>
		unsafe internal void *InitDB(DALLEVIKSessionStruct *pSession, void *pUserHandle ) 
		{
			MDNPSimDatabaseStruct *pSim;
			
			// The native init call returns the session's simulated structure, which is cast to
			// MDNPSimDatabaseStruct so its fields can be set directly.
			pSim = (MDNPSimDatabaseStruct *)mdnpsim_init(pSession);
			pSim->pUserHandle = pUserHandle;
			m_pSclDataBase = pSim;
			// The AI limit from the base class is copied into the native structure before this
			// method returns, so it is in place before any store is issued against the handle.
			pSim->maxTotalAIs = m_maxTotalAIs;
			pSim->dbHandle = (int)getHandle();
			if( !m_useSimDatabase )
			{
				InitDelegate pEv = InitEvent;
				if( pEv != null )
					pEv(this);
			}
			// The same pointer is also held in m_pSclDataBase for the base class.
			return(pSim);
		}

		/// <summary>
		/// The native simulated database is closed first, then the close event is raised, then the
		/// instance leaves the dictionary. m_pSclDataBase is cleared last, so it must not be used
		/// after this returns.
		/// </summary>
		unsafe internal void CloseDB(void *pHandle)
		{
			// The native close runs whatever the flag, matching InitDB, which creates the
			// structure in both modes.
			mdnpsim_close(pHandle);

			if( !m_useSimDatabase )
			{
				// The tag is passed with the close event so handlers can tell which database
				// closed.
				raise_CloseEvent(this,this.m_tag);
			}

			RemoveFromDictionary();
			m_pSclDataBase = null;
		}

		/// <summary>
		/// In sim mode true is returned regardless of the native call, whose result is not read.
		/// </summary>
		unsafe internal bool StoreReadTime(void *pHandle, 
			DALLEVIKDateTime *pTimeStamp)
		{
			if( m_useSimDatabase )
			{
				mdnpsim_storeReadTime(pHandle,pTimeStamp);
				return true;
			}
			StoreReadTimeDelegate pEv = StoreReadTimeEvent;
			// The timestamp is converted before the handler null check, so the conversion runs
			// even when no handler is attached. The other stores that take a time do the same.
			DALLEVIKTime stamp = new DALLEVIKTime(pTimeStamp);
			// With the sim flag off and no handler attached, the store reports failure by
			// returning false. The same holds for every Store method below.
			return pEv != null ? pEv(this,stamp) : false;
		}

		/// <summary>
		/// The sim store is not given isEvent. Only the event route passes it on.
		/// </summary>
		unsafe internal bool StoreBinaryInput (void* pHandle, 
			           ushort poingNumber,
					   [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool value,
			           byte flags,
					   [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool isEvent, 
			           DALLEVIKDateTime *pTimeStamp)
		{
			if( m_useSimDatabase )
			{ 
				return mdnpsim_storeBinaryInput(pHandle,poingNumber,value,flags,pTimeStamp);
			}

			StoreBinaryInputDelegate pEv = StoreBinaryInputEvent;
			DALLEVIKTime stamp = new DALLEVIKTime(pTimeStamp);
			// The raw flag byte is wrapped once per call. The sim route receives the same byte
			// unwrapped.
			DNPDatabaseFlags f = new DNPDatabaseFlags(flags);
			return pEv != null ? pEv(this,poingNumber,value,f,isEvent,stamp) : false;
		}

		/// <summary>
		/// Both routes carry only flags and time for this point type, and isEvent again reaches
		/// only the handler.
		/// </summary>
		unsafe internal bool StoreDoubleInput (void* pHandle, 
			           ushort poingNumber,
			           byte flags,
					   [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool isEvent, 
			           DALLEVIKDateTime *pTimeStamp)
		{
			if( m_useSimDatabase )
			{ 
				return mdnpsim_storeDoubleInput(pHandle,poingNumber,flags,pTimeStamp);
			}

			StoreDoubleInputDelegate pEv = StoreDoubleInputEvent;
			DALLEVIKTime stamp = new DALLEVIKTime(pTimeStamp);
			DNPDatabaseFlags f = new DNPDatabaseFlags(flags);
			return pEv != null ? pEv(this,poingNumber,f,isEvent,stamp) : false;
		}

		unsafe internal bool StoreBinaryOutput (void* pHandle, 
			           ushort poingNumber,
			           [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool value,
			           byte flags,
					   [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool isEvent, 
			           DALLEVIKDateTime *pTimeStamp)
		{
			if( m_useSimDatabase )
			{ 
				return mdnpsim_storeBinaryOutput(pHandle,poingNumber,value,flags,pTimeStamp);
			}

			StoreBinaryOutputDelegate pEv = StoreBinaryOutputEvent;
			DALLEVIKTime stamp = new DALLEVIKTime(pTimeStamp);
			DNPDatabaseFlags f = new DNPDatabaseFlags(flags);
			return pEv != null ? pEv(this,poingNumber,value,f,isEvent,stamp) : false;
		}

		unsafe internal bool StoreBinaryCmdStatus (void* pHandle, ushort pointNumber, byte status, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent, DALLEVIKDateTime *pTimeStamp)
		{
			// Command status has no simulated store, so false is returned while the sim database
			// is in use.
			if( m_useSimDatabase )
			{ 
				return false;
			}

			StoreBinaryCmdStatusDelegate pEv = StoreBinaryCmdStatusEvent;
			DALLEVIKTime stamp = new DALLEVIKTime(pTimeStamp);
			return pEv != null ? pEv(this,pointNumber,status,isEvent,stamp) : false;
		}

		/// <summary>
		/// Same shape as StoreBinaryInput, with a 32-bit count value passed through unchanged on
		/// both routes.
		/// </summary>
		unsafe internal bool StoreBinaryCounter (void* pHandle, 
			           ushort poingNumber,
			           uint value,
			           byte flags,
					   [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool isEvent, 
			           DALLEVIKDateTime *pTimeStamp)
		{
			if( m_useSimDatabase )
			{ 
				return mdnpsim_storeBinaryCounter(pHandle,poingNumber,value,flags,pTimeStamp);
			}

			StoreBinaryCounterDelegate pEv = StoreBinaryCounterEvent;
			DALLEVIKTime stamp = new DALLEVIKTime(pTimeStamp);
			DNPDatabaseFlags f = new DNPDatabaseFlags(flags);
			return pEv != null ? pEv(this,poingNumber,value,f,isEvent,stamp) : false;
		}

		/// <summary>
		/// Identical in routing to StoreBinaryCounter. Only the native function and the event
		/// differ.
		/// </summary>
		unsafe internal bool StoreFrozenCounter (void* pHandle, 
			ushort poingNumber,
			uint value,
			byte flags,
			[System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool isEvent, 
			DALLEVIKDateTime *pTimeStamp)
		{
			if( m_useSimDatabase )
			{ 
				return mdnpsim_storeFrozenCounter(pHandle,poingNumber,value,flags,pTimeStamp);
			}

			StoreFrozenCounterDelegate pEv = StoreFrozenCounterEvent;
			DALLEVIKTime stamp = new DALLEVIKTime(pTimeStamp);
			DNPDatabaseFlags f = new DNPDatabaseFlags(flags);
			return pEv != null ? pEv(this,poingNumber,value,f,isEvent,stamp) : false;
		}

		unsafe internal bool StoreAnalogInput (void* pHandle, 
			           ushort pointNumber,
			           DALLEVIKAnalogValue *pValue,
			           byte flags,
					   [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool isEvent, 
			           DALLEVIKDateTime *pTimeStamp)
		{
			if( m_useSimDatabase )
			{ 
				// The sim route receives the native analog pointer directly, with no managed copy
				// made.
				return mdnpsim_storeAnalogInput(pHandle,pointNumber,pValue,flags,pTimeStamp);
			}

			StoreAnalogInputDelegate pEv = StoreAnalogInputEvent;
			DALLEVIKTime stamp = new DALLEVIKTime(pTimeStamp);
			DALLEVIKAnalogVal value = new DALLEVIKAnalogVal(pValue,false);
			DNPDatabaseFlags f = new DNPDatabaseFlags(flags);
			return pEv != null ? pEv(this,pointNumber,value,f,isEvent,stamp) : false;
		}

		/// <summary>
		/// Deadband stores carry neither flags nor a timestamp, so only the point number and value
		/// are converted.
		/// </summary>
		unsafe internal bool StoreAnalogInputDeadband (void* pHandle, 
			           ushort pointNumber,
			           DALLEVIKAnalogValue *pValue)
		{
			if( m_useSimDatabase )
			{ 
				return mdnpsim_storeAnalogInputDeadband(pHandle,pointNumber,pValue);
			}

			StoreAnalogInputDeadbandDelegate pEv = StoreAnalogInputDeadbandEvent;
			DALLEVIKAnalogVal value = new DALLEVIKAnalogVal(pValue,false);
			return pEv != null ? pEv(this,pointNumber,value) : false;
		}

		unsafe internal bool StoreAnalogOutput (void* pHandle, 
			           ushort pointNumber,
			           DALLEVIKAnalogValue *pValue,
			           byte flags,
					   [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool isEvent, 
			           DALLEVIKDateTime *pTimeStamp)
		{
			if( m_useSimDatabase )
			{ 
				return mdnpsim_storeAnalogOutput(pHandle,pointNumber,pValue,flags,pTimeStamp);
			}
			// Converts time, value and flags in that order, then calls the handler if one is
			// attached.
			StoreAnalogOutputDelegate pEv = StoreAnalogOutputEvent;
			DALLEVIKTime stamp = new DALLEVIKTime(pTimeStamp);
			DALLEVIKAnalogVal value = new DALLEVIKAnalogVal(pValue,false);
			DNPDatabaseFlags f = new DNPDatabaseFlags(flags);
			return pEv != null ? pEv(this,pointNumber,value,f,isEvent,stamp) : false;
		}

		unsafe internal bool StoreAnalogCmdStatus (void* pHandle, 
			           ushort pointNumber,
			           DALLEVIKAnalogValue *pValue,
			           byte status,
					   [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]  bool isEvent, 
			           DALLEVIKDateTime *pTimeStamp)
		{
			if( m_useSimDatabase )
			{ 
				// As with binary command status, there is no simulated store, so false is returned
				// in sim mode.
				return false;
			}

			StoreAnalogCmdStatusDelegate pEv = StoreAnalogCmdStatusEvent;
			DALLEVIKTime stamp = new DALLEVIKTime(pTimeStamp);
			DALLEVIKAnalogVal value = new DALLEVIKAnalogVal(pValue,false);
			return pEv != null ? pEv(this,pointNumber,value,status,isEvent,stamp) : false;
		}

		/// <summary>
		/// As with StoreReadTime, sim mode reports true without reading any result from the native
		/// call.
		/// </summary>
		unsafe internal bool StoreRestartTime(void* pHandle, uint time)
		{
			if( m_useSimDatabase )
			{	
				mdnpsim_storeRestartTime(pHandle,time);
			  return true;
			}
			StoreRestartTimeDelegate pEv = StoreRestartTimeEvent;
			return pEv != null ? pEv(this,time) : false;
		}

		/// <summary>
		/// strLen is a byte, so at most 255 bytes are copied. For example, strLen 12 gives a
		/// 12-byte array copied from pStrBuf.
		/// </summary>
		unsafe internal bool StoreString(void* pHandle, ushort pointNumber, byte *pStrBuf, byte strLen)
		{
			if( m_useSimDatabase )
			{
				return mdnpsim_storeString(pHandle,pointNumber,pStrBuf,strLen);
			}

			StoreStringDelegate pEv = StoreStringEvent;
			// The array is sized exactly strLen. A zero length yields an empty array, and the copy
			// moves nothing.
			byte[] by = new byte[strLen];
			System.Runtime.InteropServices.Marshal.Copy((IntPtr)pStrBuf,by,0,strLen);
			return pEv != null ? pEv(this,pointNumber,by) : false;
		}

		/// <summary>
		/// The buffer is copied before the null check. With no handler attached the copy is made
		/// and then false is returned.
		/// </summary>
		unsafe internal bool StoreActiveConfig(void* pHandle, byte index, uint timeDelay, byte statusCode, byte *pStrBuf, byte strLen)
		{
			if( m_useSimDatabase )
			{
				// Active config is only delivered through the event. In sim mode it returns false.
				return false;
			}

			StoreActiveConfigDelegate pEv = StoreActiveConfigEvent;
			byte[] by = new byte[strLen];
			System.Runtime.InteropServices.Marshal.Copy((IntPtr)pStrBuf,by,0,strLen);
			return pEv != null ? pEv(this,index,timeDelay,statusCode,by) : false;
		}

		/// <summary>
		/// vtermLen is a byte, limiting each copy to 255 bytes. The sim route receives the native
		/// buffer and length directly.
		/// </summary>
		unsafe internal bool StoreVirtualTerminal(void* pHandle, ushort pointNumber, byte *pVtermBuf, 
			byte vtermLen)
		{
			if( m_useSimDatabase )
			{
				return mdnpsim_storeVirtualTerminal(pHandle,pointNumber,pVtermBuf,vtermLen);
			}

			StoreVirtualTerminalDelegate pEv = StoreVirtualTerminalEvent;
			byte[] by = new byte[vtermLen];
			System.Runtime.InteropServices.Marshal.Copy((IntPtr)pVtermBuf,by,0,vtermLen);
			return pEv != null ? pEv(this,pointNumber,by) : false;
		}

		/// <summary>
		/// Follows the file routing flag, not the general one. Without a handler, false is
		/// returned.
		/// </summary>
		unsafe internal bool StoreFileAuthKey(void* pHandle, uint authKey)
		{
			if( m_useSimFileDatabase )
			{ 
				return mdnpfsim_storeFileAuthKey(pHandle,authKey);
			}

			StoreFileAuthKeyDelegate pEv = StoreFileAuthKeyEvent;
			return pEv != null ? pEv(this,authKey) : false;
		}

		/// <summary>
		/// In sim mode the count and raw pointer go to the native store. Only the event route
		/// builds a string.
		/// </summary>
		unsafe internal bool StoreFileStatus(void* pHandle, uint handle, uint fileSize,
											 ushort maxBlockSize,
											 ushort requestId, byte status,
											 ushort nOptionalChars, sbyte* pOptionalChars)
		{
			if( m_useSimFileDatabase )
			{ 
				return mdnpfsim_storeFileStatus(pHandle, handle, fileSize, maxBlockSize,
											  requestId, status, nOptionalChars, pOptionalChars);
			}

			StoreFileStatusDelegate pEv = StoreFileStatusEvent;
			// The optional characters are read with their given count, so the native buffer
			// need not be zero-terminated on this path.
			string str = new String(pOptionalChars,0,nOptionalChars);
			// The status byte is cast to DNP_FILE_CMD_STAT. An undefined number passes through as
			// a numeric enum value.
			return pEv != null ? pEv(this,handle,fileSize,maxBlockSize,requestId,(DNP_FILE_CMD_STAT)status,str) : false;
		}

		/// <summary>
		/// nBytesInBlockData is a ushort, so a single block carries at most 65535 bytes to the
		/// handler.
		/// </summary>
		unsafe internal bool StoreFileData(void* pHandle, uint handle, uint blockNumber,
			                       [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool lastBlockFlag,
								   ushort nBytesInBlockData, byte* pBlockData)
		{
			if( m_useSimFileDatabase )
			{ 
				return mdnpfsim_storeFileData(pHandle, handle, blockNumber, lastBlockFlag,
											  nBytesInBlockData, pBlockData);
			}

			StoreFileDataDelegate pEv = StoreFileDataEvent;
			byte[] ba = new byte[nBytesInBlockData];
			// The guard skips the copy for an empty block. The handler still receives a
			// zero-length array rather than null.
			if( nBytesInBlockData > 0 )
				System.Runtime.InteropServices.Marshal.Copy((IntPtr)pBlockData,ba,0,nBytesInBlockData);
			return pEv != null ? pEv(this,handle,blockNumber,lastBlockFlag,ba) : false;
		}

		unsafe internal bool StoreFileDataStatus(void* pHandle, uint handle,
			                             uint blockNumber,
										 [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool lastBlockFlag,
										 byte status, ushort nOptionalChars, sbyte* pOptionalChars)
		{
			if( m_useSimFileDatabase )
			{ 
				return mdnpfsim_storeFileDataStatus(pHandle, handle, blockNumber, lastBlockFlag,
										  status, nOptionalChars, pOptionalChars);
			}

			StoreFileDataStatusDelegate pEv = StoreFileDataStatusEvent;
			// As in StoreFileStatus, the optional characters are read with their explicit count.
			string str = new String(pOptionalChars,0,nOptionalChars);
			return pEv != null ? pEv(this,handle,blockNumber,lastBlockFlag,(DNP_FILE_TFER_STAT)status,str) : false;
		}

		/// <summary>
		/// fileType and permissions arrive as ushort and are cast to their enums for the handler
		/// without validation.
		/// </summary>
		unsafe internal bool StoreFileInfo(void* pHandle, ushort fileType, uint fileSize,
                                           DALLEVIKDateTime *pFileCreationTime,
                                           ushort permissions, sbyte* pFileName, 
                                           ushort fileNameSize)
		{
			if( m_useSimFileDatabase )
			{ 
				return mdnpfsim_storeFileInfo(pHandle,fileType,fileSize,pFileCreationTime,permissions,pFileName);
			}

			StoreFileInfoDelegate pEv = StoreFileInfoEvent;
			// The file name is taken with its explicit length, so it need not be zero-terminated
			// here.
			string str = new String(pFileName,0,fileNameSize);
			DALLEVIKTime stamp = new DALLEVIKTime(pFileCreationTime);
			return pEv != null ? pEv(this,(DNP_FILE_TYPE)fileType,fileSize,stamp,(DNP_FILE_PERMISSIONS)permissions,str) : false;
		}

		/// <summary>
		/// Follows the file routing flag. The handler's result, or 0 without one, is what native
		/// code receives.
		/// </summary>
		unsafe internal uint GetFileAuthKey(void* pHandle)
		{
			if( m_useSimFileDatabase )
			{ 
				return mdnpfsim_getFileAuthKey(pHandle);
			}

			GetFileAuthKeyDelegate pEv = GetFileAuthKeyEvent;
			// With no handler attached, 0 is returned as the authentication key.
			return pEv != null ? pEv(this) : 0;
		}

		/// <summary>
		/// fileMode is cast from ushort to DNP_FILE_MODE for the handler. The sim route keeps the
		/// raw number.
		/// </summary>
		unsafe internal bool OpenLocalFile(void* pHandle, sbyte* pLocalFileName, ushort fileMode)
		{
			if( m_useSimFileDatabase )
			{ 
				return mdnpfsim_openLocalFile(pHandle,pLocalFileName,fileMode);
			}

			OpenLocalFileDelegate pEv = OpenLocalFileEvent;
			// The local file name is read up to the first zero byte and must be terminated.
			string str = new String(pLocalFileName);
			return pEv != null ? pEv(this,str,(DNP_FILE_MODE)fileMode) : false;
		}

		/// <summary>
		/// Without a handler on the event route, false is returned.
		/// </summary>
		unsafe internal bool CloseLocalFile(void* pHandle )
		{
			if( m_useSimFileDatabase )
			{
				return mdnpfsim_closeLocalFile(pHandle);
			}

			CloseLocalFileDelegate pEv = CloseLocalFileEvent;
			return pEv != null ? pEv(this) : false;
		}

		/// <summary>
		/// This method returns nothing, so on the event route a missing handler silently discards
		/// the attribute.
		/// </summary>
		unsafe internal void StoreDeviceAttribute(void* pHandle, ushort point, byte variation,
		 	                      DNPDATA_ATTRIBUTE_VALUE *pData)
		{
			if( m_useSimDevAttrDatabase )
				mdnpsim_storeDeviceAttribute(pHandle,point,variation,pData);
			else
			{
				StoreDeviceAttributeDelegate pEv = StoreDeviceAttributeEvent;
				// The native attribute is wrapped before the handler null check, so the wrapping
				// runs even when nobody listens.
				DNPDataDeviceAttrValue data = new DNPDataDeviceAttrValue(pData);
				if( pEv != null )
					pEv(this,point,variation,data);
			}
		}

		/// <summary>
		/// The property byte is passed unchanged on both routes, and nothing is reported back.
		/// </summary>
		unsafe internal void StoreDeviceAttrProperty(void* pHandle, ushort point, byte variation,
			                             byte property)
		{
			if( m_useSimDevAttrDatabase )
				mdnpsim_storeDeviceAttrProperty(pHandle,point,variation,property);
			else
			{
				StoreDeviceAttrPropertyDelegate pEv = StoreDeviceAttrPropertyEvent;
				if( pEv != null )
					pEv(this,point,variation,property);
			}
		}

		/// <summary>
		/// Each dataset method either calls the matching native sim function or returns a neutral
		/// value. None of them raises an event.
		/// </summary>
		unsafe internal ushort DatasetProtoQuantity(void* pHandle)
		{
		if( m_useSimDatasetDatabase )
		  return mdnpsim_datasetProtoQuantity(pHandle);
		// Dataset calls have no event route. Outside sim mode the quantities are 0 and lookups
		// return null or false.
		return 0;
		}


		unsafe internal ushort DatasetProtoSlaveQty(void* pHandle)
		{
		if( m_useSimDatasetDatabase )
		   return mdnpsim_datasetProtoSlaveQty(pHandle);
		return 0;
		}

		/// <summary>
		/// Outside sim mode the UUID is not stored anywhere.
		/// </summary>
		unsafe internal void StoreDatasetProtoUUID(void* pHandle, ushort pointNumber, byte *pUUID)
		{
		if( m_useSimDatasetDatabase )
		  mdnpsim_storeDatasetProtoUUID(pHandle,pointNumber,pUUID,true);
		}

		/// <summary>
		/// elemIndex selects the element within the prototype at pointNumber. Both are passed
		/// unchanged to the native store.
		/// </summary>
		unsafe internal void StoreDatasetProto(void* pHandle, ushort pointNumber, byte elemIndex, DNPDATA_DATASET_DESCR_ELEM *pDescr)
		{
		if( m_useSimDatasetDatabase )
		  mdnpsim_storeDatasetProto(pHandle,pointNumber,elemIndex,pDescr);
		}

		/// <summary>
		/// On the fallback path pPointNum is left untouched, so callers must check the false result
		/// before reading it.
		/// </summary>
		unsafe internal bool DatasetProtoGetID(void* pHandle, byte *pUUID, ushort *pPointNum)
		{
		if( m_useSimDatasetDatabase )
		  return mdnpsim_datasetProtoGetID(pHandle,pUUID,pPointNum);
		return false;
		}

		/// <summary>
		/// The native call fills pNumberElems and pUUID. The fallback leaves both untouched and
		/// returns null, which callers must test before dereferencing.
		/// </summary>
		unsafe internal DNPDATA_DATASET_DESCR_ELEM * DatasetProtoGet(void* pHandle, ushort pointNumber, byte *pNumberElems,
		byte *pUUID)
		{
		if( m_useSimDatasetDatabase )
		  return mdnpsim_datasetProtoGet(pHandle,pointNumber,pNumberElems,pUUID);
		return null;
		}

		/// <summary>
		/// Nothing is released here, because the prototype pointers returned above belong to the
		/// simulated database.
		/// </summary>
		unsafe internal void DatasetProtoRelease(void* pHandle)
		{
		}

		/// <summary>
		/// Returns the native descriptor count in sim mode and 0 otherwise.
		/// </summary>
		unsafe internal ushort DatasetDescrQuantity(void* pHandle)
		{
		if( m_useSimDatasetDatabase )
		  return mdnpsim_datasetDescrQuantity(pHandle);

		return 0;
		}

		unsafe internal ushort DatasetDescrSlaveQty(void* pHandle)
		{
		if( m_useSimDatasetDatabase )
		  return mdnpsim_datasetDescrSlaveQty(pHandle);

		return 0;
		}

		/// <summary>
		/// The descriptor element is forwarded with its point and element index.
		/// </summary>
		unsafe internal void StoreDatasetDescrCont(void* pHandle,ushort pointNumber, byte elemIndex, DNPDATA_DATASET_DESCR_ELEM *pDescr)
		{
		if( m_useSimDatasetDatabase )
		  mdnpsim_storeDatasetDescrCont(pHandle,pointNumber,elemIndex,pDescr,true);
		}

		/// <summary>
		/// A single characteristics byte per point is forwarded unchanged.
		/// </summary>
		unsafe internal void StoreDatasetDescrChars(void* pHandle, ushort pointNumber, byte value)
		{
		if( m_useSimDatasetDatabase )
		  mdnpsim_storeDatasetDescrChars(pHandle,pointNumber,value);
		}

		/// <summary>
		/// Empty like DatasetProtoRelease, so nothing returned by DatasetGet is freed here.
		/// </summary>
		unsafe internal void DatasetRelease(void* pHandle)
		{
		}

		/// <summary>
		/// isEvent is accepted but not forwarded to the native store.
		/// </summary>
		unsafe internal void StoreDataset(void* pHandle, ushort pointNumber, byte elemIndex,
			DNPDATA_DATASET_VALUE *pElem, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent)
		{
		if( m_useSimDatasetDatabase )
		 mdnpsim_storeDataset(pHandle,pointNumber,elemIndex,pElem);
		}

		/// <summary>
		/// The native call fills pNumberElems and pTimeStamp. On the fallback path both are left
		/// untouched, and null is returned.
		/// </summary>
		unsafe internal DNPDATA_DATASET_VALUE *	DatasetGet(void* pHandle, ushort pointNumber, byte *pNumberElems, DALLEVIKDateTime *pTimeStamp)
		{
		if( m_useSimDatasetDatabase )
		 return mdnpsim_datasetGet(pHandle,pointNumber,pNumberElems,pTimeStamp);
		return null;
		}

		/// <summary>
		/// As with StoreDataset, isEvent is not forwarded.
		/// </summary>
		unsafe internal void StoreDatasetTime(void* pHandle, ushort pointNumber, DALLEVIKDateTime *pTimeSTamp,
										  [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool isEvent)
		{
		if( m_useSimDatasetDatabase )
		 mdnpsim_storeDatasetTime(pHandle,pointNumber,pTimeSTamp);
		}


		unsafe internal void DatasetDescrRelease(void* pHandle)
		{
		}

		/// <summary>
		/// Returns the index array from the native lookup, with its element count written to
		/// pNumberElems. Outside sim mode it returns null.
		/// </summary>
		unsafe internal DNPDATA_DATASET_DESCR_INDEX * StoreDatasetDescrGetIndex(void* pHandle,
		                                           ushort pointNumber, byte *pNumberElems)
		{
		if( m_useSimDatasetDatabase )
		  return mdnpsim_datasetDescrGetIndex(pHandle,pointNumber,pNumberElems);
		return null;
		}

		/// <summary>
		/// Same contract as StoreDatasetDescrGetIndex, but for descriptor contents.
		/// </summary>
		unsafe internal DNPDATA_DATASET_DESCR_ELEM * StoreDatasetDescrGetCont(void* pHandle,
		                                           ushort pointNumber, byte *pNumberElems)
		{
		if( m_useSimDatasetDatabase )
		  return mdnpsim_datasetDescrGetCont(pHandle,pointNumber,pNumberElems);
		return null;
		}

		/// <summary>
		/// Forwards one index element for pointNumber at elemIndex.
		/// </summary>
		unsafe internal void StoreDatasetDescrIndex(void* pHandle, ushort pointNumber, byte elemIndex, DNPDATA_DATASET_DESCR_INDEX *pDescr)
		{
		if( m_useSimDatasetDatabase )
		  mdnpsim_storeDatasetDescrIndex(pHandle,pointNumber,elemIndex,pDescr,true);
		}

		/// <summary>
		/// The event route copies msgLength bytes, up to 65535 since the length is a ushort, before
		/// calling the handler. The sim route ignores the message entirely.
		/// </summary>
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		unsafe internal bool AuthIsCriticalReq(void* pHandle, byte *pRxMsg, ushort msgLength)
		{
			if ( ! m_useSimAuthDatabase )
			{
				AuthIsCriticalReqDelegate pEv = AuthIsCriticalReqEvent;
				// The received message is copied into a managed array of exactly msgLength bytes
				// before the handler sees it.
				byte[] by = new byte[msgLength];
				System.Runtime.InteropServices.Marshal.Copy((IntPtr) pRxMsg,by,0,msgLength);
				return pEv != null ? pEv(this,by) : false;
			}
			else
			{
				// Under the simulated database the critical flag is one-shot. Reading it as set
				// clears it, so only the next received request is treated as critical.
				if ( mdnpsim_getNextRcvdIsCritical(pHandle) )
				{
					mdnpsim_setNextRcvdIsCritical(pHandle,false);
					return true;
				}
				else
				{
					return false;
				}
			}
		}

		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		unsafe internal bool AuthGetNewSessionKeys(void* pHandle, dnpauth_key *pControlSessionKey,
                                         dnpauth_key *pMonitorSessionKey)
		{
			// Session must be an MDNPSession for the key length to be read. Otherwise the cast
			// throws.
			MDNPSession tmwsess = (MDNPSession) this.Session; 

			// The length is a byte from the session settings. A length of 0 yields empty draws,
			// writes 0 into byte 64 of both keys, and still returns true.
			byte sessionKeyLength = tmwsess.AuthSessionKeyLength;

			// The key buffer holds key bytes at offsets 0 to 63 and the key length in byte 64. A
			// length above 64 would write key bytes over that length byte and past it, so it is
			// refused before anything is written.
			if ( sessionKeyLength > 64 )
				return false;

			// Each call draws fresh random bytes. The control key and the monitor key come from
			// separate draws, so they differ.
			RandomNumberGenerator rng = new RNGCryptoServiceProvider();
			// The length is checked before this allocation, so it holds at most 64 bytes. For
			// example, 16 fills key bytes 0 to 15.
			byte[] tempKey = new byte[sessionKeyLength];
			rng.GetBytes(tempKey);

			for ( int i=0;i<sessionKeyLength;i++)
			{
				((byte*)pControlSessionKey)[i] = tempKey[i];
			}
			((byte*)pControlSessionKey)[64] = sessionKeyLength;

			// A new array receives the second draw. The first key's bytes were already copied out,
			// so nothing still depends on the old array.
			tempKey = new byte[sessionKeyLength];
			rng.GetBytes(tempKey);
			for ( int i=0;i<sessionKeyLength;i++)
			{
				((byte*)pMonitorSessionKey)[i] = tempKey[i];
			}
			((byte*)pMonitorSessionKey)[64] = sessionKeyLength;

			return true;
		}

		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		unsafe internal bool AuthEncryptKeyWrapData(void* pHandle, ushort userNumber, byte keyWrapAlgorithm,
			 byte *pPlainData, ushort plainDataLength, byte *pEncryptedData, ushort *pEncryptedLength)
		{
			// Starting at null makes every algorithm other than AES128 fall through to the false
			// return.
			byte[] encryptedMessage = null;

			// The update key of the given user is the key-encryption key. Without one, nothing is
			// wrapped and false is returned.
			byte[] updateKey = AuthCryptoDb.GetAuthUser(userNumber).UpdateKey; 

			if ( updateKey != null )
			{
				// The plain data is copied byte by byte into a managed array for the key wrap
				// routine. A length of 0 gives an empty array.
				byte[] keyWrapPlainData = new byte[plainDataLength];
				for ( int i=0;i<plainDataLength;i++)
					keyWrapPlainData[i] = pPlainData[i];

				// Only AES128 is handled here. Any other algorithm leaves encryptedMessage null,
				// which gives false.
				if ( keyWrapAlgorithm == (byte) DNPAuthKeyWrapAlgorithm.AES128 )
					encryptedMessage = DNPAESEncryptorDecryptor.KeyWrap(keyWrapPlainData,updateKey);
	
				// Nothing is written to pEncryptedData or pEncryptedLength on this path.
				if ( encryptedMessage == null )
					return false;

				// The output buffer must be large enough for the whole wrapped result. The length
				// is stored as a ushort.
				for ( int i=0;i<encryptedMessage.Length;i++)
					pEncryptedData[i] = encryptedMessage[i];
				*pEncryptedLength = (ushort)encryptedMessage.Length;

				return true;
			}
			else
			{
				return false;
			}
		}
					
		/// <summary>
		/// Unlike AuthEncryptKeyWrapData, no algorithm selector is taken. The update key is the
		/// only input besides the data.
		/// </summary>
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		unsafe internal bool AuthAESEncrypt(void* pHandle, ushort userNumber,
			 byte *pPlainData, ushort plainDataLength, byte *pEncryptedData, ushort *pEncryptedLength)
		{
			byte[] encryptedMessage;

			// The same per-user update key as in the key wrap method is looked up by user number.
			byte[] updateKey = AuthCryptoDb.GetAuthUser(userNumber).UpdateKey; 

			if ( updateKey != null ) 
			{
				byte[] dncPlainData = new byte[plainDataLength];
				for ( int i=0;i<plainDataLength;i++)
					dncPlainData[i] = pPlainData[i];

				// The data is encrypted with the user's update key. A null result is reported as
				// failure, and nothing is written to the output.
				encryptedMessage = DNPAESEncryptorDecryptor.Encrypt(dncPlainData,updateKey);
				if ( encryptedMessage == null )
					return false;

				for ( int i=0;i<encryptedMessage.Length;i++)
					pEncryptedData[i] = encryptedMessage[i];
				*pEncryptedLength = (ushort)encryptedMessage.Length;

				return true;
			}
			else
			{
				return false;
			}
		}

		/// <summary>
		/// Static, so it touches no instance state. The key length read from byte 64 can be
		/// anything from 0 to 255.
		/// </summary>
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		unsafe internal static bool AuthHMACValue(byte algorithm, dnpauth_key *pKey, byte *pData, 
			ushort dataLength, byte* pHMACValue, ushort* pHMACValueLength)
		{
			// The key length comes from byte 64 of the key struct, the same slot
			// AuthGetNewSessionKeys fills in. For example, a 16 in byte 64 copies bytes 0 to 15 as
			// the HMAC key.
			byte[] key = new byte[((byte*)pKey)[64]];
			for ( int i=0;i<((byte*)pKey)[64];i++)
				key[i] = ((byte*)pKey)[i];

			byte[] plainText = new byte[dataLength];
			for ( int i=0;i<dataLength;i++)
				plainText[i] = pData[i];

			// Debug.WriteLine is marked Conditional("DEBUG"), so this trace and its hex conversion
			// exist only in debug builds.
			System.Diagnostics.Debug.WriteLine("mdnpdata_authMACValue plainText" + convertByteArrayToHexString(plainText));

			byte[] hashedText;
			// 4 is the output length that stays in effect for the plain SHA1 branch, which sets no
			// length of its own. Every other accepted algorithm overrides it.
			int hashedTextLength = 4;
			// For example, SHA1_96 copies 10 bytes of the digest and stores 10 as the length.
			if ( algorithm == (byte) DNPAuthHMACAlgorithm.SHA1_96 )
			{
				hashedTextLength = 10;
				hashedText = DNPMACAlgorithm.SHA1(plainText,key);
			}
			else if ( algorithm == (byte) DNPAuthHMACAlgorithm.AES_GMAC )
			{
				hashedTextLength = 8;
				hashedText = DNPMACAlgorithm.SHA256(plainText,key);
			}
			else if ( algorithm == (byte) DNPAuthHMACAlgorithm.SHA256_128 )
			{
				hashedTextLength = 16;
				hashedText = DNPMACAlgorithm.SHA256(plainText,key);
			}
			else if ( algorithm == (byte) DNPAuthHMACAlgorithm.SHA1 )
			{
				hashedText = DNPMACAlgorithm.SHA1(plainText,key);
			}
			else
			{
				// An unknown algorithm returns false before pHMACValue or its length is written.
				return false;
			}

			// Only the first hashedTextLength bytes of the digest are copied. For example,
			// SHA256_128 gives 16 of 32 bytes and SHA1_96 gives 10 of 20. The caller's buffer must
			// hold at least that many bytes.
			for ( int i=0;i<hashedTextLength;i++)
				pHMACValue[i] = hashedText[i];

			*pHMACValueLength = (ushort)hashedTextLength;

			// Traces the full digest, not just the truncated bytes copied out above.
			System.Diagnostics.Debug.WriteLine("mdnpdata_authMACValue hashedText" + convertByteArrayToHexString(hashedText));

			return true;
		}

		/// <summary>
		/// Static and stateless. A minLength of 0 writes nothing, sets *pLength to 0 and returns
		/// true.
		/// </summary>
		[return:System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		unsafe internal static bool AuthRandomChallengeData(byte* pBuf, ushort minLength, ushort *pLength)
		{
			// A new generator is created for each call, and the method never returns false.
			RandomNumberGenerator rng = new RNGCryptoServiceProvider();
			byte[] challenge = new byte[minLength];
			rng.GetBytes(challenge);
			// Exactly minLength random bytes are produced and reported, so pBuf must hold at least
			// minLength bytes.
			for ( int i=0;i<minLength;i++)
				pBuf[i] = challenge[i];

			*pLength = minLength;
			
			return true;
		}

		/// <summary>
		/// Each byte becomes two uppercase hex digits followed by a space. For example, { 0x3A,
		/// 0x05 } gives "3A 05 ". This output is used only for debug trace lines.
		/// </summary>
		private static string convertByteArrayToHexString(byte[] data)
		{
			// Lookup table from nibble value to hex digit, so value 10 maps to 'A'.
			string HexValues = "0123456789ABCDEF";
			string sH = "";

			// An empty array skips the loop and returns an empty string.
			for ( int i = 0; i < data.Length; i++ )
			{
				// The shift yields the high nibble, 0 to 15. It indexes the 16-character table
				// directly.
				byte hi = (byte) (data[i] >> 4);
				sH += HexValues[hi];
				// Masking keeps the low nibble. For example, 0x3A gives 0x0A, which indexes 'A'.
				byte lo = (byte) (data[i] & 0x0F);
				sH += (HexValues[lo] + " ");
			}
			return sH;
		}
	}
}
