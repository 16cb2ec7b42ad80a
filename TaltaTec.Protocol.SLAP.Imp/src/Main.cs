/*
 * Static members of a partial class hold shared protocol state (record counts, intervals,
 * timeouts, status codes, locale and version values) behind small get and set calls, and parse
 * packets held in an incoming buffer registered by initializePacketBuffers. Every segment reader
 * addresses that buffer through a current-segment offset kept in its byte 257, which
 * advanceToNextSegment moves forward by the segment's leading length byte. readPacket fills the
 * buffer from the serial link under one shared deadline taken from getTime. Little-endian helpers
 * decode and encode multi-byte fields, and the port routines probe serial ports and select the one
 * used. A stored communication status of 7 is turned into 1 whenever it is queried.
 */
using System.Runtime.InteropServices;

namespace TaltaTec.Protocol.SLAP.Imp {
	public unsafe partial class Main {

		/// Debugging function.
		public static void debugRecord(uint n) {
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool validateRecordIndex(uint index) {
			// An index is valid only when it is below numberOfRecords. Otherwise status 2 is
			// stored before returning false, so the failure can be read back through
			// getCommunicationStatusRequest.
			if (index < numberOfRecords) {
				return true;
			}
			communicationStatus = 2;
			return false;
		}

		public static uint getNumOfDownloadedRecordsRequest() {
			return numOfDownloadedRecords;
		}

		public static uint getRecordNumberRequest() {
			return recordNumber;
		}

		public static ushort getLogIntervalRequest() {
			return logInterval;
		}

		public static ushort getSampleIntervalRequest() {
			return sampleInterval;
		}

		public static uint getNumberOfRecordsRequest() {
			return numberOfRecords;
		}

		public static short getCommunicationStatusRequest() {
			// Status 7 is written back as 1, not only returned, so every later read also sees 1.
			communicationStatus = (communicationStatus == 7) ? (short)1 : communicationStatus;
			return communicationStatus;
		}

		public static ushort getInterCharTimeoutRequest() {
			return interCharTimeout;
		}

		public static ushort getInterPacketTimeoutRequest() {
			return interPacketTimeout;
		}

		public static short getSerialPortRequest() {
			return (short)serialPort;
		}

		public static short getFrequencyRequest() {
			return frequencySetting;
		}

		public static float getFunctionValueRequest(short function) {
			return functionValue;
		}

		public static int getFunctionNumber() {
			return (int)functionNumber;
		}

		public static ushort getSynchronizationStatusRequest() {
			return m_synchronizationStatus;
		}

		public static void setCalStatusRequest(ushort status) {
			calStatus = status;
		}

		public static ushort getCalStatusRequest() {
			return calStatus;
		}

		/// <returns>Success</returns>
		[return: MarshalAs(UnmanagedType.U1)]
		public static bool getPortStatusRequest() {
			return portStatus;
		}

		public static int getLocaleIdentificationRequest() {
			return localeId;
		}

		public static ushort VER_getSpreadsheetTypeRequest() {
			return (ushort)spreadsheetType;
		}

		public static void setInterCharTimeoutRequest(ushort timeout) {
			interCharTimeout = timeout;
		}

		public static void setNumOfDownloadedRecordsRequest(uint n) {
			numOfDownloadedRecords = n;
		}

		public static void setSampleInervalRequest(uint sample_interval) {
			// The value is narrowed to 16 bits, so 70000 is stored as 4464.
			sampleInterval = (ushort)sample_interval;
		}

		public static void setLogIntervalRequest(uint log_interval) {
			logInterval = (ushort)log_interval;
		}

		public static void setCommunicationStatusRequest(short status) {
			communicationStatus = status;
		}

		public static void setInterPacketTimeoutRequest(ushort timeout) {
			interPacketTimeout = timeout;
		}

		public static void setFrequencyRequest(short frequency) {
			frequencySetting = frequency;
		}

		public static void setFunctionValueRequest(uint index, float value) {
			functionValue = value;
		}

		public static void setSynchronizationStatusRequest(byte status) {
			m_synchronizationStatus = status;
		}

		public static void setLocaleIdentificationRequest(int localeIdentification) {
			localeId = (short)localeIdentification;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool areCommunicationsCompleteRequest() {
			// This folds status 7 to 1 in the same way as getCommunicationStatusRequest. Only
			// statuses 0 and 9 count as still running; any other value, including 1 and the cancel
			// value 3, reports completion.
			communicationStatus = (communicationStatus == 7) ? (short)1 : communicationStatus;
			switch (communicationStatus) {
				case 9:
				case 0:
				return false;
				default:
				return true;
			}
		}

		public static ushort FindActIr224Request(int forcePortScan) {
			int oldOverridePort = gCOM_PORT_OVERRIDE;
			int oldSerialPort = (int)serialPort;
			// The open link is closed before any scan, so the port probes can open ports
			// themselves.
			closeSerial();
			if (forcePortScan != 0) {
				// A nonzero argument clears both cached ports, so both scans below run again;
				// otherwise a scan runs only for a cache still at -1.
				currentIRPort = currentXStickPort = -1;
			}
			if (currentIRPort == -1) {
				currentIRPort = open224();
			}
			if (currentXStickPort == -1) {
				currentXStickPort = FindXStick(currentIRPort);
			}
			int bestport;
			// With no override, the XStick port is used when gUsingXbee is set; otherwise a
			// positive IR port is used, or else 0.
			if (oldOverridePort == 0) {
				bestport = gUsingXbee ? currentXStickPort : currentIRPort > 0 ? currentIRPort : 0;
			} else {
				bestport = oldOverridePort;
			}
			// When no port was found, the previous serial port is selected again, but 0 is still
			// returned.
			if (bestport != 0) {
				setSerialPortRequest((uint)bestport);
			} else {
				setSerialPortRequest((uint)oldSerialPort);
			}
			return (ushort)bestport;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool UsingXBee() {
			return gUsingXbee;
		}

		public static void debugFailure(sbyte* message) {
		}

		public static void cancelRequest() {
			communicationStatus = 3;
		}

		public static void debugInputSegment() {
		}

		public static void debugOutputSegment() {
		}

		public static byte advanceToNextSegment() {
			// The byte at 257 is the current segment offset, and the segment's first byte is its
			// length. The new offset is offset + length + 1, stored as a byte, so it wraps past
			// 255. The result is 1 while new offset + 2 is below byte 258. For example, offset 16
			// and length 5 give 22, and with byte 258 = 30, 24 < 30 returns 1.
			return (byte)((*((byte*)incomingPacket + 257) = (byte)(*((byte*)incomingPacket + 257) + *((byte*)incomingPacket + *((byte*)incomingPacket + 257)) + 1)) + 2 < *((byte*)incomingPacket + 257 + 1) ? 1 : 0);
		}

		public static void* getIncomingPacketBuffer() {
			return incomingPacket;
		}

		public static byte getSegmentByte(ushort i) {
			// i counts from the segment start, so i = 0 reads the length byte itself.
			return *((byte*)incomingPacket + i + *((byte*)incomingPacket + 257));
		}

		public static ushort getSegmentLength() {
			byte segment_length;
			segment_length = *((byte*)incomingPacket + *((byte*)incomingPacket + 257));
			// A length above offset + 238 is reported as 0. For example, at offset 16 the largest
			// accepted length is 254.
			return (ushort)((segment_length <= *((byte*)incomingPacket + 257) + 238) ? segment_length : 0);
		}

		public static ushort getSegmentType() {
			ushort segment_type;
			byte* segment;
			segment = (byte*)incomingPacket + *((byte*)incomingPacket + 257);
			// The type is read high byte first from segment bytes 1 and 2, the opposite order from
			// getInt.
			segment_type = (ushort)((*(segment + 1) << 8) | (*(segment + 2)));
			// When the low byte is below 64, the mask 65520 clears its low four bits, so 0x2035
			// becomes 0x2030 while 0x2041 is kept.
			return (ushort)(((((ushort)(segment_type & 255)) < 64)) ? (segment_type & 65520) : segment_type);
		}

		public static uint getSegmentLong(ushort index) {
			return getLong((byte*)incomingPacket + index + *((byte*)incomingPacket + 257));
		}

		public static ushort getSegmentInt(ushort index) {
			return getInt((byte*)incomingPacket + index + *((byte*)incomingPacket + 257));
		}

		public static float getSegmentFloat(ushort p) {
			return (getFloat((byte*)incomingPacket + p + *((byte*)incomingPacket + 257)));
		}

		public static byte* getSegmentString(ushort index) {
			return ((byte*)incomingPacket + index + *((byte*)incomingPacket + 257));
		}

		public static float getSegment12_4(ushort index) {
			return getFloatFromFixed12_4((byte*)incomingPacket + index + *((byte*)incomingPacket + 257));
		}

		/// <summary>get the status from an ack segment 1=ok, 8=fail</summary>
		public static ushort getAckStatus() {
			// Status 1 requires a segment length of 5, type 8321 and a little-endian value of 1 at
			// segment offset 4. Any mismatch gives 8.
			return (ushort)((getSegmentLength() != 5) ? 8 : (getSegmentType() != 8321) ? 8 : getInt((byte*)incomingPacket + *((byte*)incomingPacket + 257) + 4) == 1 ? 1 : 8);
		}

		public static byte getPacketType() {
			// Byte 0 holds the 245 preamble that readPacket waits for, so the type follows it.
			return *((byte*)incomingPacket + 1);
		}

		/// <summary>Initialize both the incoming and outgoing packet buffers</summary>
		/// <param name="ac_in">pointer to the incoming packet buffer</param>
		/// <param name="ac_out">pointer to the output packet buffer</param>
		public static void initializePacketBuffers(byte* ac_in, byte* ac_out) {
			// The buffers are kept only as pointers. Every segment reader and readPacket
			// dereferences incomingPacket, so this call must come first and the memory must stay
			// valid.
			incomingPacket = (Packet*)ac_in;
			outgoingPacket = (Packet*)ac_out;
		}

		/// <summary>Returns the packet handle for the packet in the input buffer</summary>
		public static ushort getSourcePacketHandle() {
			// The handle is little-endian: byte 7 is the high byte and byte 6 the low byte.
			return (ushort)(*((byte*)incomingPacket + 7) << 8 | *((byte*)incomingPacket + 6));
		}

		/// <summary>Takes a packet out of the receive serial buffer and places it in the incoming packet buffer.
		/// Reads one character at a time until the 0xf5 preamble arrives, then reads the 15 bytes
		/// following it and validates them. If needed, the packet data is read next.
		/// All reads share the given response time.</summary>
		/// <returns>1 if a valid packet was read, otherwise 0</returns>
		public static int readPacket(byte sequence, ushort waitForResponseTime) {
			uint remainingTime;
			uint startTime;
			// Despite its name, startTime is the deadline; each read gets whatever time remains
			// before it.
			startTime = getTime() + waitForResponseTime;
			while ((remainingTime = (startTime - getTime())) > 0) {
				if (readSerial((byte*)incomingPacket, 1, remainingTime) == 0) {
					return 0;
				}
				// Each non-preamble byte is overwritten by the next single-byte read at offset 0.
				if ((*((byte*)incomingPacket)) == 245) {
					break;
				}
			}
			remainingTime = startTime - getTime();
			// The 15 header bytes land at offsets 1 to 15, after the preamble.
			if (readSerial((byte*)incomingPacket + 1, 15, remainingTime) == 0) {
				return 0;
			}
			if (ValidatePacket(sequence) == 0) {
				return 0;
			}
			remainingTime = startTime - getTime();
			// The body is read only when byte 8 is zero; its length comes from byte 256, and it is
			// stored from offset 16.
			if (*((byte*)incomingPacket + 8) == 0 && readSerial((byte*)incomingPacket + 16, *((byte*)incomingPacket + 256), remainingTime) == 0) {
				return 0;
			}
			// The body check uses the full length of the 16 header bytes plus the body length.
			return ValidatePacketBody((ushort)(*((byte*)incomingPacket + 256) + 16), sequence) != 0 ? 1 : 0;
		}

		public static uint getLong(byte* buf) {
			// Byte 0 is least significant, so bytes 01 02 03 04 decode as 0x04030201. setLong
			// writes the same order.
			return ((((((uint)*(buf + 3)) * 256) + ((uint)*(buf + 2))) * 256 + ((uint)*(buf + 1))) * 256 + (uint)*buf);
		}

		public static void setLong(byte* buf, uint val) {
			*buf = (byte)val;
			*(buf + 1) = (byte)(val >> 8);
			*(buf + 2) = (byte)(val >> 16);
			*(buf + 3) = (byte)(val >> 24);
		}

		public static ushort isPowerOf2(ushort length) {
			// Halving stops at the first odd value above 1, so 12 fails at 3. Both 0 and 1 skip
			// the loop and return 1.
			while (length > 1) {
				if (length % 2 != 0) {
					return 0;
				}
				length = (ushort)(length >> 1);
			}
			return 1;
		}

		public static ushort getInt(byte* buf) {
			// This is little-endian, so bytes 34 12 give 0x1234.
			return (ushort)(*(buf + 1) * 256 + *buf);
		}

		public static void setInt(byte* buf, ushort val) {
			*buf = (byte)val;
			*(buf + 1) = (byte)(val >> 8);
		}

		public static float getFloatFromFixed12_4(byte* buf) {
			// The raw 16-bit value is read in machine byte order and divided by 16, so 400 gives
			// 25.0.
			return (float)((*(ushort*)buf) * 0.0625);
		}

		public static double roundReal(double mixedNumber, ushort digits) {
			// Only one decimal place is supported; any other digits value returns 0.
			if (digits != 1) {
				return 0;
			}
			int Ipart;
			double val = mixedNumber * 10.0;
			Ipart = (int)val;
			// Half-up rounding on the tenths: 1.25 becomes 12.5, then 13, then 1.3.
			Ipart += ((val - Ipart) >= 0.5) ? 1 : 0;
			return (((double)Ipart) / 10.0);
		}

		/// <summary>
		/// Each value is two ints, a day count followed by seconds; they are added field by field
		/// and then normalized.
		/// </summary>
		public static void UTL_addDateTime(void* subject, void* increase) {
			*(int*)subject += *(int*)increase;
			*((int*)subject + 1) += *((int*)increase + 1);
			UTL_rectifyDateTime(subject);
		}

		public static void UTL_rectifyDateTime(void* when) {
			// Seconds above 86400 carry into days. Exactly 86400 is left as it is, because the
			// test is strictly greater.
			while (*((int*)when + 1) > 60 * 60 * 24) {
				*((int*)when + 1) -= 60 * 60 * 24;
				(*(int*)when)++;
			}
			while (*((int*)when + 1) < 0) {
				*((int*)when + 1) += 60 * 60 * 24;
				(*(int*)when)--;
			}
			// Negative day counts are clamped to 0 after borrowing.
			if (*(int*)when < 0) {
				*(int*)when = 0;
			}
		}

		/// <summary>Fills portList with the numbers of the serial ports that openSerialDos can open.
		/// The list is set to all zeros first. If the list fills up before all ports were tried,
		/// the communication status is set to 6.</summary>
		public static void getPortList(ushort* portList, ushort listSize) {
			ushort port, index;
			ushort i = 0;
			if (0 < listSize) {
				do {
					*(portList + i) = 0;
				} while (++i < listSize);
			}
			for (index = 0, port = 1; port < 255; port++) {
				// The last slot is never filled, so at most listSize - 1 ports are stored and a
				// zero ends the list. With listSize 0, the int comparison index >= -1 holds at
				// once, so status 6 is set without probing.
				if (index >= listSize - 1) {
					setCommunicationStatusRequest(6);
					break;
				}
				if (openSerialDos(port) == 1) {
					*(portList + index) = port;
					index++;
					// Each port that opened is closed right away, so the next probe starts with no
					// port open.
					closeSerial();
				}
			}
			closeSerial();
		}

		public static uint getTime() {
			int timeRead;
			timeRead = clock();
			// The quotient is 0 for every clock value below 0xEFFFFFFF as unsigned, and then the
			// result equals the clock reading.
			return (uint)timeRead / 0xEFFFFFFF * 268435457 + (uint)timeRead;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool timedOut(uint u_start, ushort u_period) {
			int DOS_time;
			int currentTime;
			DOS_time = clock();
			currentTime = (int)((uint)DOS_time / 0xEFFFFFFF) * 268435457 + DOS_time;
			// A reading below the start value is shifted down by the same constant getTime adds,
			// before comparing.
			if (currentTime < (int)u_start) {
				currentTime -= 268435457;
			}
			// The result is true once the current reading reaches start + period.
			return ((currentTime >= (int)(u_period + u_start)) ? 1 : 0) != 0;
		}

		public static void waitTime(ushort u_period) {
			int currentTime;
			int sysTime;
			int DOS_time;
			DOS_time = clock();
			sysTime = (int)((uint)DOS_time / 0xEFFFFFFF) * 268435457 + DOS_time;
			uint targetTime = (uint)sysTime + u_period;
			// This busy-polls clock() with no pause, holding the thread for the whole period.
			do {
				DOS_time = clock();
				currentTime = (int)((uint)DOS_time / 0xEFFFFFFF) * 268435457 + DOS_time;
				if (currentTime < sysTime) {
					currentTime = currentTime - 268435457;
				}
			} while (currentTime < (int)targetTime);
		}

		public static void setCalibrationFrequency(uint frequency) {
			configFrequency = frequency;
		}

		public static ushort VER_getRecordSize() {
			return recordSize;
		}

		public static short VER_getInstrumentTypeRequest() {
			return (short)instrumentType;
		}

		public static short VER_getInstrumentVersionRequest() {
			return (short)instrumentVersion;
		}

		public static uint VER_getInstrumentDriverLevelRequest() {
			return instrumentDriverLevel;
		}

		public static uint VER_getMaxFlashLength() {
			return (uint)maxFlashLength;
		}

		public static double VER_getSoftlinkDriverLevel() {
			return 20;
		}

		public static uint VER_synchronizabilityLevel() {
			return synchronizabilityLevel;
		}

		public static void VER_setSpreadsheetDriverLevelRequest(uint driver) {
			spreadsheetDriverLevel = driver;
		}

		public static void VER_setSpreadsheetVersionRequest(uint type, uint level) {
			spreadsheetType = (int)type;
			spreadsheetDriverLevel = level;
		}

		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public static bool VER_isFirstReleaseAmcorder() {
			// True only for instrument type 920 with a version below 8.
			if (instrumentType == 920 && instrumentVersion < 8) {
				return true;
			}
			return false;
		}

		/// <summary>Tries the ports from 3 (smallest legal IR port) to 255 and returns the first one found, or 0</summary>
		public static int open224() {
			int port_number;
			int result;
			port_number = 3;
			// The loop returns Test224's own positive result, which may differ from port_number,
			// and gives up after port 255.
			do {
				result = Test224(port_number);
				if (result > 0) {
					return result;
				}
			} while (++port_number < 256);
			return 0;
		}
	}
}
