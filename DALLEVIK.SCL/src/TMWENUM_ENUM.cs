/*
 * Enums here hold settings for serial and TCP links, timing, authentication, analog value types,
 * event, class and group masks, protocols and I/O types. Several of them declare alias members
 * that reuse an earlier member's value. When a value is converted to text, either name may come
 * back. A switch also can't list both names of one value as separate case labels.
 */
namespace DALLEVIK.SCL
{
	public enum IEC_TIME_FORMAT : int
	{
		TIME_NONE	= 0,
		TIME_24		= 1,
		TIME_56		= 4,
		TIME_UNKNOWN = 7
	}


	/*
	 * 	modbus_eMBP_MODE */
	public enum MBP_MODE : int
	{
		SERVER = 0,
		CLIENT = 1
	}


	/*
	 * 	serial_eTMWSIO_DATA_BITS */
	public enum RS232_DATA_BITS : int
	{
		BITS_7	= 7,
		BITS_8	= 8
	}


	/*
	 * 	serial_eTMWSIO_DTR_MODE */
	public enum RS232_DTR_MODE : int
	{
		/// <summary>
		/// With no initializers, members count up from 0, so DISABLE is 0, ENABLE 1 and HANDSHAKE
		/// 2.
		/// </summary>
		DISABLE,
		ENABLE,
		HANDSHAKE
	}


	/*
	 * 	serial_eTMWSIO_PARITY */
	public enum RS232_PARITY : int
	{
		NONE = 0,
		EVEN = 1,
		ODD  = 2,
		RS232_NO_PARITY = NONE,
		RS232_EVEN = EVEN,
		RS232_ODD = ODD
	}

	
	/*
	 * 	serial_eTMWSIO_PORT_MODE */
	public enum RS232_PORT_MODE : int
	{
		NONE =0,
		HARDWARE =1,
		WINDOWS =2,
		/// <summary>
		/// RS232_NORMAL is another name for NONE, value 0.
		/// </summary>
		RS232_NORMAL = NONE
	}


	/*
	 * 	serial_eTMWSIO_RTS_MODE */
	public enum RS232_RTS_MODE : int
	{
		DISABLE,
		ENABLE,
		HANDSHAKE,
		/// <summary>
		/// TOGGLE continues the implicit numbering at 3.
		/// </summary>
		TOGGLE
	}


	/*
	 * 	serial_eTMWSIO_STOP_BITS */
	public enum RS232_STOP_BITS : int
	{
		BITS_1 = 1,
		BITS_2 = 2
	}

	
	/*
	 * 	sockets_eTMWTCP_MODE */
	public enum TCP_MODE : int
	{
		/// <summary>
		/// Implicit numbering gives SERVER 0, CLIENT 1, UDP 2 and DUAL_ENDPOINT 3.
		/// </summary>
		SERVER,
		CLIENT,
		UDP,
		DUAL_ENDPOINT
	}

	/*
	 * 	sockets_eTMWTCP_ROLE */
	public enum TCP_ROLE : int
	{
		MASTER,
		OUTSTATION
	}


	/*
	 * 	addr_info_eTMWTIME_MODE */
	public enum TIME_MODE : int
	{
		SYSTEM	= 0,
		SYSTEM_NO_SETTIME	= 1,
		SIMULATED	= 2
	}


	/*
	 * 	dnpauth_eTMWAUTH_KEYCHANGE_METHOD */ 
	public enum TMWAUTH_KEYCHANGE_METHOD : byte
	{
		/// <summary>
		/// The byte backing limits values to 0-255. The SYM_ aliases below name 3 to 5, and the
		/// ASYM_ aliases name 67 to 71.
		/// </summary>
		AES128      = 3,  /* TMWAUTH_KEYCHANGE_METHOD_AES_128      */
		AES256      = 4,  /* TMWAUTH_KEYCHANGE_METHOD_AES_256      */
		AES256GMAC  = 5,  /* TMWAUTH_KEYCHANGE_METHOD_AES_256_GMAC */

		RSA1024SHA1    = 67, /* TMWAUTH_KEYCHANGE_METHOD_RSA_1024_SHA1   */
		RSA2048SHA256  = 68, /* TMWAUTH_KEYCHANGE_METHOD_RSA_2048_SHA256 */
		RSA3072SHA256  = 69, /* TMWAUTH_KEYCHANGE_METHOD_RSA_3072_SHA256 */
		RSA2048GMAC    = 70, /* TMWAUTH_KEYCHANGE_METHOD_RSA_2048_GMAC   */
		RSA3072GMAC    = 71, /* TMWAUTH_KEYCHANGE_METHOD_RSA_3072_GMAC   */

		/// <summary>
		/// A byte of 3 cast to this enum equals both AES128 and SYM_AES128_SHA1.
		/// </summary>
		SYM_AES128_SHA1 = AES128,
		SYM_AES256_SHA256 = AES256,
		SYM_AES256_GMAC = AES256GMAC,
		ASYM_RSA1024_SHA1 = RSA1024SHA1,
		ASYM_RSA2048_SHA256 = RSA2048SHA256,
		ASYM_RSA3072_SHA256 = RSA3072SHA256,
		ASYM_RSA2048_GMAC = RSA2048GMAC,
		ASYM_RSA3072_GMAC = RSA3072GMAC
	}


	/*
	 * 	dnpauth_eTMWAUTH_OPERATION */
	public enum TMWAUTH_OPERATION : byte
	{
		ADD = 1,   /* TMWAUTH_OPERATION_ADD */
		DELETE = 2, /* TMWAUTH_OPERATION_DELETE */
		CHANGE = 3  /* TMWAUTH_OPERATION_CHANGE */
	}


	/*
	 * 	dnpauth_eTMWAUTH_USERROLE */
	public enum TMWAUTH_USERROLE : ushort
	{
		VIEWER		= 0,	/* TMWAUTH_USERROLE_VIEWER		*/
		OPERATOR	= 1,	/* TMWAUTH_USERROLE_OPERATOR	*/
		ENGINEER	= 2,	/* TMWAUTH_USERROLE_ENGINEER	*/
		INSTALLER	= 3,	/* TMWAUTH_USERROLE_INSTALLER	*/
		SECADM		= 4,	/* TMWAUTH_USERROLE_SECADM		*/
		SECAUD		= 5,	/* TMWAUTH_USERROLE_SECAUD		*/
		RBACMNT		= 6,	/* TMWAUTH_USERROLE_RBACMNT		*/
		/// <summary>
		/// SINGLEUSER is 32768 (0x8000), the top bit of the ushort, apart from roles 0 to 6.
		/// </summary>
		SINGLEUSER	= 32768,	/* TMWAUTH_USERROLE_SINGLEUSER	*/
	}


	/*
	 * 	tmwexam_eDALLEVIK_ANALOG_TYPE */
	public enum DALLEVIK_ANALOG_TYPE : int
	{
		ANALOG_TYPE_SHORT = 0,
		ANALOG_TYPE_USHORT = 1,
		ANALOG_TYPE_LONG = 2,
		ANALOG_TYPE_ULONG = 3,
		ANALOG_TYPE_CHAR = 4,
		ANALOG_TYPE_UCHAR = 5,
		ANALOG_TYPE_SFLOAT = 6,
		ANALOG_TYPE_SCALED = 7,
		ANALOG_TYPE_DOUBLE = 8,
		ANALOG_TYPE_DSCALED = 9,
		ANALOG_TYPE_PAIR = 10,
		ANALOG_TYPE_DOUBLE_PAIR = 11,

		/// <summary>
		/// Aliases reuse the ANALOG_TYPE_ values; SCALED (7) and DSCALED (9) have no alias.
		/// </summary>
		DALLEVIK_ANALOG_SHORT = ANALOG_TYPE_SHORT,
		DALLEVIK_ANALOG_USHORT = ANALOG_TYPE_USHORT,
		DALLEVIK_ANALOG_LONG = ANALOG_TYPE_LONG,
		DALLEVIK_ANALOG_ULONG = ANALOG_TYPE_ULONG,
		DALLEVIK_ANALOG_CHAR = ANALOG_TYPE_CHAR,
		DALLEVIK_ANALOG_UCHAR = ANALOG_TYPE_UCHAR,
		DALLEVIK_ANALOG_FLOAT = ANALOG_TYPE_SFLOAT,
		DALLEVIK_ANALOG_DOUBLE = ANALOG_TYPE_DOUBLE,
		DALLEVIK_ANALOG_PAIR = ANALOG_TYPE_PAIR,
		DALLEVIK_ANALOG_DOUBLE_PAIR = ANALOG_TYPE_DOUBLE_PAIR
	}


	/*
	 * 	tmwtarg_eDALLEVIK_CHANGE_REASON */
	public enum DALLEVIK_CHANGE_REASON : int
	{
		NONE		= 0,
		LOCAL_OP	= 1,
		REMOTE_OP	= 2,
		SPONTANEOUS	= 3
	}


	/*
	 * 	tmwtarg_eDALLEVIK_CHANNEL_OR_SESSION_TYPE */
	public enum DALLEVIK_CHANNEL_OR_SESSION_TYPE : int
	{
		MASTER	= 0,
		SLAVE	= 1,
		MONITOR	= 2,
		PEER	= 3,
		UNKNOWN	= 0xFFFE,
		ALL		= 0xFFFF
	}


	/*
	 * 	tmwexam_eDALLEVIK_CLASS_MASK */
	public enum DALLEVIK_CLASS_MASK : int
	{
		NONE	= 0,
		ONE		= 0x01,
		TWO		= 0x02,
		THREE	= 0x04,
		/// <summary>
		/// ALL is 0x01 | 0x02 | 0x04 = 0x07; NOTCLASS0 at 0x08 lies outside ALL.
		/// </summary>
		ALL		= 0x07,
		NOTCLASS0	= 0x08
	}


	/*
	 * 	tmwtarg_eDALLEVIK_COMMAND_STATE */
	public enum DALLEVIK_COMMAND_STATUS : int
	{
		/// <summary>
		/// Implicit numbering runs from SELECTING = 0 to SUCCESS = 4.
		/// </summary>
		SELECTING,
		EXECUTING,
		MONITORING,
		FAILED,
		SUCCESS
	}


	/*
	 * 	tmwtarg_eDALLEVIK_EVENT_MODE */
	public enum DALLEVIK_EVENT_MODE : int
	{
		SOE = 0,
		MOST_RECENT = 1,
		CURRENT = 2
	}

 	/*
	 * 	tmwtarg_eDALLEVIK_GROUP_MASK */
	public enum DALLEVIK_GROUP_MASK : int
	{
		NONE		= 0x00,
		GENERAL		= 0x01,
		MASK_1		= 0x02,
		MASK_2		= 0x04,
		MASK_3		= 0x08,
		MASK_4		= 0x10,
		MASK_5		= 0x20,
		MASK_6		= 0x40,
		MASK_7		= 0x80,
		MASK_8		= 0x100,
		MASK_9		= 0x200,
		MASK_10		= 0x400,
		MASK_11		= 0x800,
		MASK_12		= 0x1000,
		MASK_13		= 0x2000,
		MASK_14		= 0x4000,
		MASK_15		= 0x8000,
		MASK_16		= 0x10000,
		MASK_PRIVATE_1	= 0x20000,
		MASK_PRIVATE_2	= 0x40000,
		MASK_PRIVATE_3	= 0x80000,
		MASK_PRIVATE_4	= 0x100000,
		MASK_PRIVATE_5	= 0x200000,
		/// <summary>
		/// These sit at bits 28 and 29, above MASK_PRIVATE_5 at bit 21, so bits 22 to 27 are
		/// unassigned.
		/// </summary>
		MASK_CYCLIC		= 0x10000000,
		MASK_BACKGROUND	= 0x20000000,
		/// <summary>
		/// -1 sets all 32 bits of the int, so ANDing MASK_ANY with any mask returns that mask
		/// unchanged.
		/// </summary>
		MASK_ANY		= -1
	}

	/*
	 * 	tmwtarg_eDALLEVIK_PROTOCOL */
	public enum DALLEVIK_PROTOCOL : int
	{
		I101 = 0,
		I102 = 1,
		I103 = 2,
		I104 = 3,
		DNP = 4,
		MB = 5,
		/// <summary>
		/// UNKNOWN and ALL sit at 0xFFFE and 0xFFFF, well above protocol values 0 to 5.
		/// </summary>
		UNKNOWN = 0xFFFE,
		ALL = 0xFFFF
	}

	/*
	 * 	addr_info_eTMWAPPL_SIMULATOR */
	public enum DALLEVIK_SIMULATOR : int
	{
		TCL	= 0,
		PYTHON	= 1,
		PLUGIN	= 2,
		UNKNOWN	= 0xFFFF
	}

	/*
	 * 	winio_eWINIO_TYPE */
	public enum WINIO_TYPE : int
	{
		RS232		= 0,
		TCP			= 4,
		UDP_TCP		= 5,
		MBP			= 6,
		MONITOR		= 7,
		NONE		= 8,
		/// <summary>
		/// WIN232 and WINIO_SERIAL both alias RS232, so all three are 0; values 1 to 3 have no
		/// member.
		/// </summary>
		WIN232		= RS232,
		WINIO_SERIAL	= RS232
	}

}
