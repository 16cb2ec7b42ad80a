using System;


namespace DALLEVIK.SCL.DNP
{
	/*
	 * 	dnpdefs_eDNP_CROB_CTRL */
	public enum DNP_CROB_CTRL : int
	{
		/// <summary>
		/// Values 1 to 4 are exclusive operation codes, not bits. QUEUE, CLEAR and the paired codes
		/// are separate bits that combine with one operation, e.g. LATCH_ON|CLEAR = 0x23.
		/// </summary>
		NUL			= 0x00,
		PULSE_ON	= 0x01,
		PULSE_OFF	= 0x02,
		LATCH_ON	= 0x03,
		LATCH_OFF	= 0x04,
		QUEUE		= 0x10,
		CLEAR		= 0x20,
		PAIRED_CLOSE				= 0x40,
		PAIRED_TRIP	= 0x80
	}


	/*
	 * 	dnpdefs_eDNP_DATASET_CHAR */
	public enum DNP_DATASET_CHAR : int
	{
		/// <summary>
		/// Bit flags, e.g. READABLE|WRITABLE|STATIC = 7.
		/// </summary>
		READABLE	= 1,
		WRITABLE	= 2,
		STATIC		= 4,
		EVENT		= 8,
		MASTER		= 16
	}


	/*
	 * 	dnpdefs_eDNP_DATASET_DATA_TYPE */
	public enum DNP_DATASET_DATA_TYPE : int
	{
		NONE	= 0,
		VSTR	= 1,
		UINT	= 2,
		INT	= 3,
		FLT	= 4,
		OSTR	= 5,
		BSTR	= 6,
		TIME	= 7
	}


	/*
	 * 	dnpdefs_eDNP_DATASET_DESCR_TYPE */
	public enum DNP_DATASET_DESCR_TYPE : int
	{
		/// <summary>
		/// Declared out of numeric order (CTLV is 7, CTLS is 8), and values 1 and 2 are absent.
		/// </summary>
		NSPC	= 3,
		NAME	= 4,
		DAEL	= 5,
		PROTO	= 6,
		CTLS	= 8,
		CTLV	= 7
	}


	/*
	 * 	dnpdefs_eDNP_DEVICE_ATTR_TYPE */
	public enum DNP_DEVICE_ATTR_TYPE : int
	{
		/// <summary>
		/// Shares numbers 1 to 6 with DNP_DATASET_DATA_TYPE but has no NONE or TIME, so casting
		/// between them keeps meaning only for 1 to 6.
		/// </summary>
		VSTR	= 1,
		UINT	= 2,
		INT	= 3,
		FLT	= 4,
		OSTR	= 5,
		BSTR	= 6,
		VisibleString	= VSTR,
		Unsigned	= UINT,
		Signed	= INT,
		FloatingPoint	= FLT
	}


	/*
	 * 	dnpdefs_eDNP_DEVICE_ATTR_VAR */
	public enum DNP_DEVICE_ATTR_VAR : int
	{
		/// <summary>
		/// Contiguous from 211 to 255, so each value can be tested by range.
		/// </summary>
		USER_SPECIFIC	= 211,
		MASTER_PROTOS	= 212,
		OUTSTATION_PROTOS	= 213,
		MASTER_DATASETS	= 214,
		OUTSTATION_DATASETS	= 215,
		MAX_BIN_OUT_PER	= 216,
		LOCAL_TIME_ACCUR	= 217,
		TIME_ACCURACY_DUR	= 218,
		ANLG_OUT_EV_SUPP	= 219,
		MAX_ANLG_OUT_INDEX	= 220,
		NUM_ANLG_OUT_PNTS	= 221,
		BIN_OUT_EVENT_SUPP	= 222,
		MAX_BIN_OUT_INDEX	= 223,
		NUM_BIN_OUT_PNTS	= 224,
		FRZN_CNTR_EV_SUPP	= 225,
		FRZN_CNTR_SUPP	= 226,
		CNTR_EVENT_SUPP	= 227,
		MAX_CNTR_INDEX	= 228,
		NUM_CNTR_PNTS	= 229,
		FRZN_ANLG_IN_SUPP	= 230,
		ANLG_IN_EVENT_SUPP	= 231,
		MAX_ANLG_IN_INDEX	= 232,
		NUM_ANLG_IN_PNTS	= 233,
		DBL_IN_EVENTS_SUPP	= 234,
		MAX_DBL_IN_INDEX	= 235,
		NUM_DBL_IN_PNTS	= 236,
		BIN_IN_EVENTS_SUPP	= 237,
		MAX_BIN_IN_INDEX	= 238,
		NUM_BIN_IN_PNTS	= 239,
		MAX_TX_FRAG_SIZE	= 240,
		MAX_RX_FRAG_SIZE	= 241,
		SFTW_VERSION_STR	= 242,
		HDWR_VERSION_STR	= 243,
		RESERVED	= 244,
		USER_LOCATION	= 245,
		USER_ID_CODE	= 246,
		USER_NAME	= 247,
		SERIAL_NUMBER	= 248,
		SUBSET_LEVEL	= 249,
		PRODUCT_NAME	= 250,
		DEVICE_CODE	= 251,
		DEVICE_MANU_NAME	= 252,
		ATTRIBUTE_NAMES	= 253,
		ALL_ATTRIBUTES	= 254,
		LIST_ATTRIBUTES	= 255
	}

	/*
	 * 	dnpdefs_eDNP_FILE_CMD_STAT */
	public enum DNP_FILE_CMD_STAT : int
	{
		/// <summary>
		/// ASYNC is listed first, but SUCCESS is 0 and therefore the default value.
		/// </summary>
		ASYNC	= 254,
		SUCCESS	= 0,	/* Successful command */
		DENIED	= 1,	/* Permission was denied due to improper authentication key, user name, or password */
		INV_MODE	= 2,	/* Request contains an invalid operational mode for file being opened */
		NOT_FOUND	= 3,	/* File name or path was not found */
		LOCKED	= 4,	/* File is locked by another user */
		TOO_MANY	= 5,	/* Too many files are open, close a file before attempting to open another */
		INV_HANDLE	= 6,	/* Handle is invalid */
		INV_BLOCK	= 7,	/* Request contains an invalid block number */
		LOST_COMM	= 8,	/* Communication was lost with device servicing file function */
		CANT_ABORT	= 9,	/* Cannot abort command */
		MISC	= 255	/* General command failure */
	}


	/*
	 * 	dnpdefs_eDNP_FILE_MODE */
	public enum DNP_FILE_MODE : int
	{
		FNULL	= 0,	
		READ	= 1,
		WRITE	= 2,
		APPEND	= 3
	}


	/*
	 * 	dnpdefs_eDNP_FILE_PERMISSIONS */
	public enum DNP_FILE_PERMISSIONS : int
	{
		/// <summary>
		/// Bit flags, with three bits each for owner, group and others. For example,
		/// OWNER_READ|OWNER_WRITE = 384.
		/// </summary>
		EXECUTE	= 1,
		WRITE	= 2,
		WORLD_READ	= 4,
		GROUP_EXECUTE	= 8,
		GROUP_WRITE	= 16,
		GROUP_READ	= 32,
		OWNER_EXECUTE	= 64,
		OWNER_WRITE	= 128,
		OWNER_READ	= 256
	}


	/*
	 * 	dnpdefs_eDNP_FILE_TFER_STAT */
	public enum DNP_FILE_TFER_STAT : int
	{
		/// <summary>
		/// INV_HANDLE (6) and LOS_COMM (8) carry the same numbers as INV_HANDLE and LOST_COMM in
		/// DNP_FILE_CMD_STAT.
		/// </summary>
		ASYNC	= 254,/* asynchronous 254 */
		SUCCESS	= 0,	/* Successful transfer */
		INV_HANDLE	= 6,	/* Invalid handle */
		LOS_COMM	= 8,	/* Communication was lost with device servicing data block messages */
		NOT_OPEN	= 16,	/* File is not open */
		HANDLE_EXP	= 17,	/* File handle has expired */
		OVERRUN	= 18,	/* Block sequence number overrun */
		BAD_FILE	= 19,	/* Bad or invalid file */
		BAD_BLOCK	= 20,	/* Bad or unobtainable block */
		MISC	= 255	/* General data block messaging error */
	}


	/*
	 * 	dnpdefs_eDNP_FILE_TYPE */
	public enum DNP_FILE_TYPE : int
	{
		DIRECTORY	= 0,	/* Object is a directory */
		SIMPLE	= 1	/* Object is a simple file, data file */
	}


	/*
	 * 	dnpdefs_eDNP_IIN */
	public enum DNP_IIN : int
	{
		/// <summary>
		/// Bits of one 16-bit word. Bits 0x0040 and 0x0080 have no member here.
		/// </summary>
		RESTART	= 0x8000,
		TROUBLE	= 0x4000,
		LOCAL	= 0x2000,
		NEED_TIME	= 0x1000,
		CLASS_3	= 0x0800,
		CLASS_2	= 0x0400,
		CLASS_1	= 0x0200,
		ALL_STATIONS	= 0x0100,
		BAD_CONFIG	= 0x0020,
		ALREADY_EXECUTING	= 0x0010,
		BUFFER_OVFL	= 0x0008,
		OUT_OF_RANGE	= 0x0004,
		OBJECT_UNKNOWN	= 0x0002,
		BAD_FUNCTION	= 0x0001
	}


	/*
	 * 	dnpdefs_eDNP_OBJECT_GROUP */
	public enum DNP_OBJECT_GROUP : int
	{
		/// <summary>
		/// Values are sparse object group numbers, so they are not usable as a dense index.
		/// </summary>
		DEVICE_ATTRS	= 0,
		BIN_INPUTS	= 1,
		BIN_EVENTS	= 2,
		DBL_INPUTS	= 3,
		DBL_EVENTS	= 4,
		BIN_OUTS	= 10,
		BIN_OUT_EVENTS	= 11,
		BIN_OUT_CTRLS	= 12,
		BIN_CMD_EVENTS	= 13,
		RUNNING_CNTRS	= 20,
		FROZEN_CNTRS	= 21,
		CNTR_EVENTS	= 22,
		FCTR_EVENTS	= 23,
		ANA_INPUTS	= 30,
		DFRZN_ANA_INPUTS	= 31,
		ANA_CHNG_EVENTS	= 32,
		FRZN_ANA_EVENTS	= 33,
		ANA_INPUT_DBANDS	= 34,
		ANA_OUT_STATUSES	= 40,
		ANA_OUT_CTRLS	= 41,
		ANA_OUT_EVENTS	= 42,
		ANA_CMD_EVENTS	= 43,
		TIME_AND_DATE	= 50,
		FILE_IDENTIFIER	= 70,
		DATASET_PROTO	= 85,
		DATASET_DESCR	= 86,
		DATASET_VALUE	= 87,
		DATASET_EVENTS	= 88,
		STRING	= 110,
		VTERM	= 112,
		AUTH	= 120,
		AUTH_SEC_STATS	= 121,	
		AUTH_SEC_STAT_EVENTS = 122
	}

	/*
	 * 	dnpdefs_eDNP_DOUBLEPOINT_STATE: a double-bit input's two bits */
	public enum DNP_DOUBLEPOINT_STATE : int
	{
		dnp_DoublePoint_Intermediate	= 0,
		dnp_DoublePoint_Off	= 1,
		dnp_DoublePoint_On	= 2,
		dnp_DoublePoint_Undefined	= 3
	}
}
