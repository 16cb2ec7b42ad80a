/*
 * Bit flags for diagnostic categories, combined with bitwise OR.
 */
namespace DALLEVIK.SCL.ProtocolAnalyzer
{
	/*
	 * 	sclDiag_eSCLDIAG_ID */
	public enum SCLDIAG_ID : int
	{
		PHYS	= 0x01,
		LINK	= 0x02,
		TPRT	= 0x04,
		APPL	= 0x08,
		USER	= 0x10,
		MMI		= 0x20,
		OPC		= 0x40,
		STATIC_DATA		= 0x80,
		STATIC_HDRS		= 0x100,
		EVENT_DATA		= 0x200,
		EVENT_HDRS		= 0x400,
		CYCLIC_DATA		= 0x800,
		CYCLIC_HDRS		= 0x1000,
		TX				= 0x8000,
		RX				= 0x10000,
		TIMESTAMP		= 0x20000,
		ERROR			= 0x40000,
		SECURITY_DATA	= 0x2000,
		SECURITY_HDRS	= 0x4000,
		TARGET			= 0x80000,
		ID_61850		= 0x100000,
		TASE2			= 0x200000,
		ODBC			= 0x400000,
		OPC_DEEP		= 0x800000,
		EMPTY			= 0x00,
		/// <summary>
		/// ALL covers bits 0 to 19 (0x0FFFFF), so ID_61850, TASE2, ODBC and OPC_DEEP, at 0x100000
		/// and above, fall outside it.
		/// </summary>
		ALL				= 0x0FFFFF,
		/// <summary>
		/// This is ALL with TARGET cleared: 0x0FFFFF minus 0x80000 gives 0x07FFFF.
		/// </summary>
		ALL_BUT_TARGET	= 0x07FFFF
	}

}
