using System;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace TaltaTec.Protocol.SLAP.Imp {

	/// <summary>A frame buffer: 16-byte header, body at 16 (at most 239 bytes), then three bookkeeping bytes:
	/// [256] body length, [257] offset of the current segment, [258] offset where the segment data ends.</summary>
	[StructLayout(LayoutKind.Sequential)]
	public unsafe struct Packet {
		public fixed byte bytes[260];
	}

	/// <summary>
	/// The protocol engine: serial port, frames, jobs on a worker thread and the record store.
	///
	/// Frame (both ways), all numbers little-endian:
	///   [0] 0xF5 preamble    [1] packet type: request command, the reply carries command | 0x80
	///   [2] sequence: a reply repeats its request's    [3] body length (0..239)
	///   [4..5] destination handle (0xFFFF = any recorder)    [6..7] source handle (0 = host)
	///   [8] 0 = the body of length [3] follows    [9..11] 0
	///   [12..13] sum of the body bytes    [14..15] sum of header bytes 0..13
	/// Body = segments [len][typeHi][typeLo][payload], len counting the bytes after itself; type big-endian.
	///   0x2041 version: type u16, version u16, driver level u32, max flash u32, record size u16, synchronizability u32
	///   0x2042 name, 0x2043 description, 0x2045 firmware text: C strings
	///   0x2044 intervals: log s u16, sample s u16, synchronization status u8
	///   0x2046 time: u32 seconds since 2000-01-01 00:00 (log start in replies, host clock in a start-log request)
	///   0x2047 logged byte count u32    0x2048 data request: offset u32, count u16    0x2090 data: offset u32, bytes
	///   0x204A frequency u32    0x204B function: number u16, value float    0x204C calibration: function u16, index u16, value float
	///   0x2081 ack: acknowledged command u8, status u16 (1 = ok, else nak)
	/// Commands: 0x01 test, 0x02 configuration, 0x03 version codes, 0x04 upload configuration, 0x05 start logging
	/// (erase, synchronise with the hour), 0x06 data page, 0x07/0x08 get/set frequency, 0x09 execute function,
	/// 0x0A calibration measurement, 0x0B calibration execute, 0x0C calibrate potentiometer.
	/// Each request is tried up to three times; a reply must come within interPacketTimeout ms, and before a retry
	/// the port is read until it has been quiet for interCharTimeout ms.
	/// IR adapter handshake (Test224): at 9600 8N1 the host sends ESC "224"; the adapter answers "IR224\r".
	/// </summary>
	public unsafe partial class Main {

		private const byte CMD_TEST = 0x01, CMD_CONFIG = 0x02, CMD_VERSION = 0x03, CMD_UPLOAD = 0x04, CMD_START_LOG = 0x05, CMD_DATA = 0x06,
			CMD_GET_FREQUENCY = 0x07, CMD_SET_FREQUENCY = 0x08, CMD_FUNCTION = 0x09, CMD_CAL_MEASURE = 0x0A, CMD_CAL_EXECUTE = 0x0B, CMD_CAL_POT = 0x0C;
		private const ushort SEG_VERSION = 0x2041, SEG_NAME = 0x2042, SEG_DESCRIPTION = 0x2043, SEG_INTERVALS = 0x2044, SEG_FIRMWARE = 0x2045,
			SEG_TIME = 0x2046, SEG_COUNT = 0x2047, SEG_DATA_REQUEST = 0x2048, SEG_FREQUENCY = 0x204A, SEG_FUNCTION = 0x204B, SEG_CALIBRATION = 0x204C,
			SEG_DATA = 0x2090;
		private const ushort ANY_HANDLE = 0xFFFF;
		private const int MAX_BODY = 239, DATA_PAGE = 192, RETRIES = 3, MAX_CAL = 8;
		private static readonly DateTime TIME_BASE = new DateTime(2000, 1, 1);

		// State read by the getters of the other part.
		private static volatile short communicationStatus = 1;
		private static volatile uint numberOfRecords, numOfDownloadedRecords, recordNumber;
		private static ushort logInterval, sampleInterval;
		private static ushort interCharTimeout = 200, interPacketTimeout = 1500;
		private static uint serialPort;
		private static bool portStatus;
		private static int gCOM_PORT_OVERRIDE;
		private static int currentIRPort = -1, currentXStickPort = -1;
		private static bool gUsingXbee;
		private static Packet* incomingPacket, outgoingPacket;
		private static int instrumentType, instrumentVersion;
		private static uint instrumentDriverLevel;
		private static int maxFlashLength;
		private static ushort recordSize;
		private static uint synchronizabilityLevel;
		private static byte m_synchronizationStatus;
		private static ushort calStatus;
		private static uint configFrequency;
		private static short frequencySetting;
		private static float functionValue;
		private static uint functionNumber;
		private static short localeId;
		private static int spreadsheetType;
		private static uint spreadsheetDriverLevel;

		// State of this part.
		private static SerialPort port;
		private static Thread worker;
		private static byte sequenceNumber;
		private static ushort instrumentHandle, extHandle, sessionHandle = ANY_HANDLE;
		private static double logStartTime;
		private static uint nominalVoltage;
		private static uint calibrationFunction, calibrationIndex, numOfCalibrationMeasurements;
		private static readonly float[] calibrationTargets = new float[MAX_CAL], calibrationMeasurements = new float[MAX_CAL];
		private static readonly byte[] records = new byte[65536 * 8];
		private static readonly byte[] serialBuffer = new byte[256];
		private static byte* nameString, descriptionString, handleString, firmwareString;
		private static char* radioList;
		private static string logFilePath;
		private static readonly object logLock = new object();
		private static readonly System.Diagnostics.Stopwatch clockWatch = System.Diagnostics.Stopwatch.StartNew();
		private static uint[] storedStatus;

		static Main() {
			initializeOutput();
		}

		#region Serial port

		/// The C-runtime clock: milliseconds since start.
		private static int clock() {
			return (int)clockWatch.ElapsedMilliseconds;
		}

		/// <summary>Finds the listed port with the given number: COMn, or the trailing number of a device name (/dev/ttyUSB7 is 7).</summary>
		private static string portName(int number) {
			return SerialPort.GetPortNames()
				.Where(name => { Match m = Regex.Match(name, "(\\d+)$"); return m.Success && int.Parse(m.Groups[1].Value) == number; })
				.OrderBy(name => name.StartsWith("/dev/ttyS", StringComparison.Ordinal) ? 1 : 0).FirstOrDefault();
		}

		private static SerialPort newSerial(int number, bool xbee) {
			string name = portName(number);
			if (name == null) {
				return null;
			}
			return new SerialPort(name, xbee ? 115200 : 9600, Parity.None, 8, xbee ? StopBits.Two : StopBits.One) {
				Handshake = Handshake.None, DtrEnable = !xbee, RtsEnable = !xbee, ReadTimeout = 500, WriteTimeout = 1000
			};
		}

		/// <returns>1 when the port opened</returns>
		public static int openSerialDos(ushort portNumber) {
			closeSerial();
			try {
				port = newSerial(portNumber, gUsingXbee);
				if (port == null) {
					return 0;
				}
				port.Open();
				port.DiscardInBuffer();
				portStatus = true;
				log("opened " + port.PortName + (gUsingXbee ? " (XBee)" : " (IR)"));
				return 1;
			} catch (Exception ex) {
				log("cannot open port " + portNumber + ": " + ex.Message);
				port = null;
				return 0;
			}
		}

		public static void closeSerial() {
			Thread job = worker;
			if (job != null && job != Thread.CurrentThread && job.IsAlive) {
				job.Join(interPacketTimeout + 1000);
			}
			if (port != null) {
				try {
					port.Close();
				} catch (Exception ex) {
					log("close: " + ex.Message);
				}
				port = null;
			}
			portStatus = false;
		}

		/// <summary>Reads n bytes within timeoutMs. A timeout past 2^31 is a deadline already passed.</summary>
		/// <returns>1 when all bytes came, 0 on timeout or failure</returns>
		public static int readSerial(byte* buf, int n, uint timeoutMs) {
			SerialPort p = port;
			if (p == null || timeoutMs > int.MaxValue) {
				return 0;
			}
			uint deadline = getTime() + timeoutMs;
			int got = 0;
			try {
				while (got < n) {
					uint left = deadline - getTime();
					if (left == 0 || left > int.MaxValue) {
						return 0;
					}
					p.ReadTimeout = (int)left;
					int r = p.Read(serialBuffer, 0, Math.Min(n - got, serialBuffer.Length));
					for (int i = 0; i < r; i++) {
						buf[got + i] = serialBuffer[i];
					}
					got += r;
				}
			} catch (TimeoutException) {
				return 0;
			} catch (Exception ex) {
				log("read: " + ex.Message);
				return 0;
			}
			return 1;
		}

		private static int writeSerial(byte* buf, int n) {
			SerialPort p = port;
			if (p == null) {
				return 0;
			}
			try {
				byte[] bytes = new byte[n];
				Marshal.Copy((IntPtr)buf, bytes, 0, n);
				p.Write(bytes, 0, n);
				return 1;
			} catch (Exception ex) {
				log("write: " + ex.Message);
				return 0;
			}
		}

		/// Reads and drops bytes until the port has been quiet for interCharTimeout ms.
		private static void drainSerial() {
			byte b;
			while (readSerial(&b, 1, interCharTimeout) != 0) {
			}
		}

		public static void setSerialPortRequest(uint portNumber) {
			serialPort = portNumber;
			communicationStatus = (short)(openSerialDos((ushort)portNumber) == 1 ? 1 : 6);
		}

		public static void activatePortRequest() {
			communicationStatus = (short)(openSerialDos((ushort)serialPort) == 1 ? 1 : 6);
		}

		public static void reestablishIRConnection() {
			activatePortRequest();
			sendAttentionBytes();
		}

		/// Wakes the recorder's receiver; the recorder drops bytes until a preamble.
		public static void sendAttentionBytes() {
			byte* wake = stackalloc byte[4];
			for (int i = 0; i < 4; i++) {
				wake[i] = 0x55;
			}
			writeSerial(wake, 4);
		}

		public static void SetUsingXBee(bool usingXbee) {
			gUsingXbee = usingXbee;
		}

		/// <summary>Bit n-1 is set for each port n (1..32) that opens.</summary>
		public static uint getPortListAsUint32Request() {
			ushort* list = stackalloc ushort[33];
			getPortList(list, 33);
			uint mask = 0;
			for (int i = 0; i < 33 && list[i] != 0; i++) {
				mask |= list[i] <= 32 ? 1u << (list[i] - 1) : 0;
			}
			return mask;
		}

		/// <summary>The IR adapter handshake on a port of its own.</summary>
		/// <returns>portNum when an IR adapter answers, else 0</returns>
		public static int Test224(int portNum) {
			SerialPort p = null;
			try {
				p = newSerial(portNum, false);
				if (p == null) {
					return 0;
				}
				p.Open();
				p.DiscardInBuffer();
				p.Write(new byte[] { 0x1B, (byte)'2', (byte)'2', (byte)'4' }, 0, 4);
				string reply = "";
				uint deadline = getTime() + 500;
				while (!reply.Contains("IR224\r") && deadline - getTime() <= int.MaxValue) {
					try {
						reply += p.ReadExisting();
					} catch (TimeoutException) {
					}
					Thread.Sleep(20);
				}
				return reply.Contains("IR224\r") ? portNum : 0;
			} catch (Exception) {
				return 0;
			} finally {
				if (p != null) {
					p.Dispose();
				}
			}
		}

		#endregion

		#region XBee (AT command mode)

		private static string xbeeCommand(SerialPort p, string command, int waitMs, string until = null) {
			p.Write(command);
			string reply = "";
			uint deadline = getTime() + (uint)waitMs;
			while (deadline - getTime() <= int.MaxValue && (until == null || !reply.Contains(until))) {
				reply += p.ReadExisting();
				Thread.Sleep(20);
			}
			return reply;
		}

		private static bool xbeeCommandMode(SerialPort p) {
			p.DiscardOutBuffer();
			Thread.Sleep(1000);
			p.DiscardInBuffer();
			return xbeeCommand(p, "+++", 2500, "OK").Contains("OK");
		}

		/// <returns>the number of the first port other than irPort where a radio stick answers, else 0</returns>
		public static int FindXStick(int irPort) {
			foreach (int number in SerialPort.GetPortNames().Select(name => Regex.Match(name, "(\\d+)$")).Where(m => m.Success).Select(m => int.Parse(m.Groups[1].Value)).Distinct()) {
				if (number == irPort || (port != null && number == serialPort)) {
					continue;
				}
				SerialPort p = newSerial(number, true);
				try {
					p.Open();
					if (xbeeCommandMode(p)) {
						xbeeCommand(p, "ATCN\r", 500);
						return number;
					}
				} catch (Exception) {
				} finally {
					p.Dispose();
				}
			}
			return 0;
		}

		private static SerialPort xbeePort() {
			if (port == null) {
				gUsingXbee = true;
				openSerialDos((ushort)serialPort);
			}
			return port;
		}

		/// <summary>Node discovery on the stick of the current port.</summary>
		/// <returns>the stick's node list (records separated by an empty line), or null</returns>
		public static char* XBeeFindRadios() {
			try {
				SerialPort p = xbeePort();
				if (p == null || !xbeeCommandMode(p)) {
					return null;
				}
				string radios = xbeeCommand(p, "ATND\r", 6000, "\r\r\r");
				xbeeCommand(p, "ATCN\r", 500);
				if (radioList != null) {
					Marshal.FreeHGlobal((IntPtr)radioList);
				}
				radioList = (char*)Marshal.StringToHGlobalUni(radios);
				return radioList;
			} catch (Exception ex) {
				log("XBeeFindRadios: " + ex.Message);
				return null;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool XBeeSetRadio(int destinationHigh, int destinationLow) {
			try {
				SerialPort p = xbeePort();
				if (p == null || !xbeeCommandMode(p)) {
					return false;
				}
				xbeeCommand(p, "ATDH" + destinationHigh.ToString("X") + "\r", 500);
				xbeeCommand(p, "ATDL" + destinationLow.ToString("X") + "\r", 500);
				xbeeCommand(p, "ATCN\r", 500);
				return true;
			} catch (Exception ex) {
				log("XBeeSetRadio: " + ex.Message);
				return false;
			}
		}

		#endregion

		#region Frames

		private static ushort checkSum(byte* p, int n) {
			ushort sum = 0;
			for (int i = 0; i < n; i++) {
				sum += p[i];
			}
			return sum;
		}

		/// <summary>Checks the header in the incoming buffer and sets its body length and segment offsets.</summary>
		public static int ValidatePacket(byte sequence) {
			byte* p = (byte*)incomingPacket;
			if (getInt(p + 14) != checkSum(p, 14) || *(p + 2) != sequence) {
				return 0;
			}
			byte length = *(p + 8) == 0 ? *(p + 3) : (byte)0;
			if (length > MAX_BODY) {
				return 0;
			}
			*(p + 256) = length;
			*(p + 257) = 16;
			*(p + 258) = (byte)(16 + length);
			return 1;
		}

		public static int ValidatePacketBody(ushort totalLength, byte sequence) {
			byte* p = (byte*)incomingPacket;
			return getInt(p + 12) == checkSum(p + 16, totalLength - 16) ? 1 : 0;
		}

		public static float getFloat(byte* buf) {
			uint bits = getLong(buf);
			return *(float*)&bits;
		}

		private static void setFloat(byte* buf, float val) {
			setLong(buf, *(uint*)&val);
		}

		private static void beginOutgoing() {
			*((byte*)outgoingPacket + 256) = 0;
		}

		/// <returns>pointer to the payload of a new segment in the outgoing body</returns>
		private static byte* addSegment(ushort type, int payloadLength) {
			byte* body = (byte*)outgoingPacket + 16 + *((byte*)outgoingPacket + 256);
			*body = (byte)(payloadLength + 2);
			*(body + 1) = (byte)(type >> 8);
			*(body + 2) = (byte)type;
			*((byte*)outgoingPacket + 256) += (byte)(payloadLength + 3);
			return body + 3;
		}

		private static void addStringSegment(ushort type, string text, int maxLength) {
			byte[] chars = Encoding.GetEncoding(28591).GetBytes((text ?? "").Length > maxLength ? text.Substring(0, maxLength) : text ?? "");
			byte* payload = addSegment(type, chars.Length + 1);
			Marshal.Copy(chars, 0, (IntPtr)payload, chars.Length);
			*(payload + chars.Length) = 0;
		}

		private static int writePacket(byte command, byte sequence, ushort destinationHandle) {
			byte* p = (byte*)outgoingPacket;
			byte length = *(p + 256);
			*p = 0xF5;
			*(p + 1) = command;
			*(p + 2) = sequence;
			*(p + 3) = length;
			setInt(p + 4, destinationHandle);
			setInt(p + 6, 0);
			*(p + 8) = *(p + 9) = *(p + 10) = *(p + 11) = 0;
			setInt(p + 12, checkSum(p + 16, length));
			setInt(p + 14, checkSum(p, 14));
			debugOutputSegment();
			return writeSerial(p, 16 + length);
		}

		/// <summary>Sends the outgoing body as a command and reads the reply into the incoming buffer,
		/// with retries. Sets the communication status on failure.</summary>
		/// <returns>1 on a good reply, 0 otherwise</returns>
		public static uint transpondPacket(byte command, ushort manditoryHandle, ushort intertransmissionTimeout) {
			for (int attempt = 0; attempt < RETRIES; attempt++) {
				if (communicationStatus == 3) {
					return 0;
				}
				if (attempt > 0) {
					log("retry " + command);
					drainSerial();
				}
				byte sequence = ++sequenceNumber;
				if (writePacket(command, sequence, manditoryHandle) == 0) {
					setStatus(6);
					return 0;
				}
				if (readPacket(sequence, intertransmissionTimeout) == 0 || getPacketType() != (command | 0x80)) {
					continue;
				}
				debugInputSegment();
				if (manditoryHandle != ANY_HANDLE && getSourcePacketHandle() != manditoryHandle) {
					setStatus(10);
					return 0;
				}
				if (*((byte*)incomingPacket + 256) != 0 && getSegmentType() == 0x2081 && getAckStatus() != 1) {
					setStatus(8);
					return 0;
				}
				return 1;
			}
			log("no reply to command " + command);
			setStatus(-2);
			return 0;
		}

		/// <summary>Calls handle for each segment of the incoming body.</summary>
		private static void forEachSegment(Action<ushort> handle) {
			if (*((byte*)incomingPacket + 256) == 0) {
				return;
			}
			do {
				handle(getSegmentType());
			} while (advanceToNextSegment() != 0);
		}

		private static void copyString(byte* destination, byte* source, int max) {
			int i = 0;
			for (; i < max && source[i] != 0; i++) {
				destination[i] = source[i];
			}
			destination[i] = 0;
		}

		private static void setString(byte* destination, string text, int max) {
			byte[] chars = Encoding.GetEncoding(28591).GetBytes(text ?? "");
			int n = Math.Min(chars.Length, max);
			Marshal.Copy(chars, 0, (IntPtr)destination, n);
			destination[n] = 0;
		}

		#endregion

		#region Jobs

		/// The status a job reports, unless a cancel came first.
		private static void setStatus(short status) {
			if (communicationStatus != 3) {
				communicationStatus = status;
			}
		}

		/// <summary>Runs a job on the worker thread. The status is 0 while it prepares; the job ends with 7 or an error status.</summary>
		private static void startJob(string name, Func<bool> job) {
			Thread previous = worker;
			if (previous != null && previous.IsAlive) {
				previous.Join();
			}
			communicationStatus = 0;
			if (port == null) {
				communicationStatus = 6;
				return;
			}
			worker = new Thread(() => {
				try {
					log(name);
					if (!gUsingXbee) {
						sendAttentionBytes();
					}
					if (job()) {
						setStatus(7);
					}
				} catch (Exception ex) {
					log(name + ": " + ex);
					setStatus(-1);
				}
				log(name + " ends with status " + communicationStatus);
			}) { IsBackground = true, Name = "SLAP " + name };
			worker.Start();
		}

		/// <summary>Asks for the configuration and keeps what the reply holds.</summary>
		private static bool configExchange() {
			beginOutgoing();
			if (transpondPacket(CMD_CONFIG, sessionHandle, interPacketTimeout) != 1) {
				return false;
			}
			instrumentHandle = getSourcePacketHandle();
			sessionHandle = instrumentHandle;
			setString(handleString, instrumentHandle.ToString(CultureInfo.InvariantCulture), 7);
			forEachSegment(readConfigurationSegment);
			return true;
		}

		private static void readConfigurationSegment(ushort type) {
			switch (type) {
				case SEG_VERSION:
					instrumentType = getSegmentInt(3);
					instrumentVersion = getSegmentInt(5);
					instrumentDriverLevel = getSegmentLong(7);
					maxFlashLength = (int)getSegmentLong(11);
					recordSize = getSegmentInt(15);
					synchronizabilityLevel = getSegmentLong(17);
					break;
				case SEG_NAME:
					copyString(nameString, getSegmentString(3), 16);
					break;
				case SEG_DESCRIPTION:
					copyString(descriptionString, getSegmentString(3), 46);
					break;
				case SEG_FIRMWARE:
					copyString(firmwareString, getSegmentString(3), 63);
					break;
				case SEG_INTERVALS:
					logInterval = getSegmentInt(3);
					sampleInterval = getSegmentInt(5);
					m_synchronizationStatus = getSegmentByte(7);
					break;
				case SEG_TIME:
					logStartTime = TIME_BASE.AddSeconds(getSegmentLong(3)).ToOADate();
					break;
				case SEG_COUNT:
					numberOfRecords = Math.Min(getSegmentLong(3), (uint)records.Length);
					break;
			}
		}

		public static void downloadConfigRequest() {
			startJob("download configuration", configExchange);
		}

		public static void downloadExtConfigRequest() {
			startJob("download extended configuration", () => {
				if (!configExchange() || !VER_downloadVersionCodes()) {
					return false;
				}
				extHandle = instrumentHandle;
				return true;
			});
		}

		/// <summary>Reads the configuration, then the logged bytes page by page into the record store.</summary>
		public static void downloadDataRequest() {
			numOfDownloadedRecords = 0;
			startJob("download data", () => {
				if (!configExchange()) {
					return false;
				}
				numOfDownloadedRecords = recordNumber = 0;
				setStatus(9);
				while (numOfDownloadedRecords < numberOfRecords) {
					uint offset = numOfDownloadedRecords;
					ushort count = (ushort)Math.Min(DATA_PAGE, numberOfRecords - offset);
					beginOutgoing();
					byte* request = addSegment(SEG_DATA_REQUEST, 6);
					setLong(request, offset);
					setInt(request + 4, count);
					if (transpondPacket(CMD_DATA, sessionHandle, interPacketTimeout) != 1) {
						return false;
					}
					uint received = 0;
					forEachSegment(type => {
						if (type == SEG_DATA && getSegmentLong(3) == offset) {
							received = getSegmentLength() > 6 ? Math.Min((uint)getSegmentLength() - 6, count) : 0;
							Marshal.Copy((IntPtr)getSegmentString(7), records, (int)offset, (int)received);
						}
					});
					if (received == 0) {
						setStatus(12);
						return false;
					}
					Thread.MemoryBarrier();
					numOfDownloadedRecords = offset + received;
					recordNumber = recordSize != 0 ? numOfDownloadedRecords / recordSize : 0;
				}
				return true;
			});
		}

		public static void uploadConfigRequest(string name, string description, ushort log_interval, ushort sample_interval) {
			startJob("upload configuration", () => {
				beginOutgoing();
				addStringSegment(SEG_NAME, name, 16);
				addStringSegment(SEG_DESCRIPTION, description, 46);
				byte* intervals = addSegment(SEG_INTERVALS, 5);
				setInt(intervals, log_interval);
				setInt(intervals + 2, sample_interval);
				*(intervals + 4) = m_synchronizationStatus;
				if (transpondPacket(CMD_UPLOAD, sessionHandle, interPacketTimeout) != 1) {
					return false;
				}
				setString(nameString, name, 16);
				setString(descriptionString, description, 46);
				logInterval = log_interval;
				sampleInterval = sample_interval;
				return true;
			});
		}

		/// <summary>Erases the log and has the recorder start logging on the next hour by the host's clock, then reads the configuration again.</summary>
		public static void startLogDataRequest() {
			startJob("start logging", () => {
				beginOutgoing();
				setLong(addSegment(SEG_TIME, 4), (uint)(DateTime.Now - TIME_BASE).TotalSeconds);
				if (transpondPacket(CMD_START_LOG, sessionHandle, interPacketTimeout) != 1) {
					return false;
				}
				numberOfRecords = numOfDownloadedRecords = recordNumber = 0;
				return configExchange();
			});
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool VER_downloadVersionCodes() {
			beginOutgoing();
			if (transpondPacket(CMD_VERSION, sessionHandle, interPacketTimeout) != 1) {
				return false;
			}
			forEachSegment(readConfigurationSegment);
			return true;
		}

		/// <returns>1 when the recorder answers the test command</returns>
		public static uint testCommunication() {
			short status = communicationStatus;
			communicationStatus = 0;
			beginOutgoing();
			uint result = transpondPacket(CMD_TEST, sessionHandle, interPacketTimeout);
			communicationStatus = result == 1 ? status : communicationStatus;
			return result;
		}

		public static void downloadFrequencyRequest() {
			startJob("download frequency", () => {
				beginOutgoing();
				if (transpondPacket(CMD_GET_FREQUENCY, sessionHandle, interPacketTimeout) != 1) {
					return false;
				}
				forEachSegment(type => {
					if (type == SEG_FREQUENCY) {
						configFrequency = getSegmentLong(3);
						frequencySetting = (short)configFrequency;
					}
				});
				return true;
			});
		}

		public static void uploadFrequencyRequest(uint frequency) {
			startJob("upload frequency", () => {
				beginOutgoing();
				setLong(addSegment(SEG_FREQUENCY, 4), frequency);
				if (transpondPacket(CMD_SET_FREQUENCY, sessionHandle, interPacketTimeout) != 1) {
					return false;
				}
				configFrequency = frequency;
				frequencySetting = (short)frequency;
				return true;
			});
		}

		public static void executeFunctionRequest(uint function) {
			startJob("execute function", () => {
				beginOutgoing();
				setInt(addSegment(SEG_FUNCTION, 2), (ushort)function);
				if (transpondPacket(CMD_FUNCTION, sessionHandle, interPacketTimeout) != 1) {
					return false;
				}
				forEachSegment(type => {
					if (type == SEG_FUNCTION) {
						functionNumber = getSegmentInt(3);
						functionValue = getSegmentFloat(5);
					}
				});
				return true;
			});
		}

		public static void calibratePotentiometerRequest() {
			startJob("calibrate potentiometer", () => {
				beginOutgoing();
				return transpondPacket(CMD_CAL_POT, sessionHandle, interPacketTimeout) == 1;
			});
		}

		public static void CalibrationInitialization(uint function) {
			calibrationFunction = function;
			calibrationIndex = 0;
			calStatus = 0;
			Array.Clear(calibrationMeasurements, 0, MAX_CAL);
		}

		/// <summary>Has the recorder measure for calibration point index of the current function.</summary>
		public static void CalibrationMeasurement(uint handle, uint index) {
			sessionHandle = (ushort)handle;
			calibrationIndex = index;
			startJob("calibration measurement", () => {
				beginOutgoing();
				byte* request = addSegment(SEG_CALIBRATION, 8);
				setInt(request, (ushort)calibrationFunction);
				setInt(request + 2, (ushort)index);
				setFloat(request + 4, getCalibrationTargetValue(index));
				if (transpondPacket(CMD_CAL_MEASURE, sessionHandle, interPacketTimeout) != 1) {
					return false;
				}
				forEachSegment(type => {
					if (type == SEG_CALIBRATION && index < MAX_CAL) {
						calibrationMeasurements[index] = getSegmentFloat(7);
					}
				});
				return true;
			});
		}

		/// <summary>Sends the target values of the current function's points for the recorder to apply.</summary>
		public static void CalibrationExecute(uint handle) {
			sessionHandle = (ushort)handle;
			startJob("calibration", () => {
				beginOutgoing();
				for (uint i = 0; i < numOfCalibrationMeasurements && i < MAX_CAL; i++) {
					byte* point = addSegment(SEG_CALIBRATION, 8);
					setInt(point, (ushort)calibrationFunction);
					setInt(point + 2, (ushort)i);
					setFloat(point + 4, calibrationTargets[i]);
				}
				if (transpondPacket(CMD_CAL_EXECUTE, sessionHandle, interPacketTimeout) != 1) {
					return false;
				}
				calStatus = 1;
				return true;
			});
		}

		#endregion

		#region Session and results

		/// <summary>Allocates the packet and string buffers and sets the timeouts to their defaults.</summary>
		public static void initializeOutput() {
			if (incomingPacket == null) {
				initializePacketBuffers((byte*)Marshal.AllocHGlobal(sizeof(Packet)), (byte*)Marshal.AllocHGlobal(sizeof(Packet)));
				byte* strings = (byte*)Marshal.AllocHGlobal(256);
				nameString = strings;
				descriptionString = strings + 32;
				handleString = strings + 96;
				firmwareString = strings + 128;
			}
			interCharTimeout = 200;
			interPacketTimeout = 1500;
			initializeDocumentRequest();
		}

		/// <summary>Forgets the last recorder: strings, counts, handle and status.</summary>
		public static void initializeDocumentRequest() {
			*nameString = *descriptionString = *handleString = *firmwareString = 0;
			numberOfRecords = numOfDownloadedRecords = recordNumber = 0;
			instrumentType = instrumentVersion = 0;
			instrumentHandle = extHandle = 0;
			sessionHandle = ANY_HANDLE;
			logInterval = sampleInterval = 0;
			m_synchronizationStatus = 0;
			logStartTime = 0;
			communicationStatus = 1;
		}

		public static void setLogFilePath(string path) {
			logFilePath = path;
			log("SLAP log " + GetDateStampRequest());
		}

		private static void log(string message) {
			if (string.IsNullOrEmpty(logFilePath)) {
				return;
			}
			lock (logLock) {
				try {
					File.AppendAllText(logFilePath, DateTime.Now.ToString("HH:mm:ss.fff ", CultureInfo.InvariantCulture) + message + Environment.NewLine);
				} catch (Exception) {
				}
			}
		}

		public static void debugFailure(uint error_number) {
			log("failure: " + getErrorMessage((short)error_number));
		}

		public static void storeApplicationStatus() {
			storedStatus = new uint[] { serialPort, gUsingXbee ? 1u : 0u, interCharTimeout, interPacketTimeout, (uint)gCOM_PORT_OVERRIDE };
		}

		public static void restoreApplicationStatus() {
			if (storedStatus == null) {
				return;
			}
			serialPort = storedStatus[0];
			gUsingXbee = storedStatus[1] != 0;
			interCharTimeout = (ushort)storedStatus[2];
			interPacketTimeout = (ushort)storedStatus[3];
			gCOM_PORT_OVERRIDE = (int)storedStatus[4];
		}

		public static sbyte* getNameRequest() {
			return (sbyte*)nameString;
		}

		public static sbyte* getDescriptionRequest() {
			return (sbyte*)descriptionString;
		}

		public static sbyte* getHandleRequest() {
			return (sbyte*)handleString;
		}

		public static sbyte* VER_getInstrumentDescriptionRequest() {
			return (sbyte*)firmwareString;
		}

		public static ushort getHandleAsIntRequest() {
			return instrumentHandle;
		}

		public static ushort getExtHandleAsIntRequest() {
			return extHandle;
		}

		public static void setHandleRequest(ushort handle) {
			sessionHandle = handle;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public static bool setNumberOfRecordsRequest(uint n) {
			if (n > records.Length) {
				return false;
			}
			numberOfRecords = n;
			return true;
		}

		/// <param name="index">byte offset of the value in the record store</param>
		public static float getRecordFromRealRequest(uint index) {
			if (!validateRecordIndex(index) || index + 4 > records.Length) {
				return 0;
			}
			fixed (byte* p = &records[index]) {
				return getFloat(p);
			}
		}

		public static float getRecordFromFixedRequest(uint index) {
			if (!validateRecordIndex(index) || index + 2 > records.Length) {
				return 0;
			}
			fixed (byte* p = &records[index]) {
				return getFloatFromFixed12_4(p);
			}
		}

		public static float getRecordFromIntegerRequest(uint index) {
			if (!validateRecordIndex(index) || index + 2 > records.Length) {
				return 0;
			}
			fixed (byte* p = &records[index]) {
				return getInt(p);
			}
		}

		/// <summary>The time of reading number index (1 is the first): log start plus index log intervals.</summary>
		/// <returns>an OLE date, or -1 before a configuration was read</returns>
		public static double getTimeRequest(uint index) {
			if (logStartTime == 0) {
				return -1;
			}
			return logStartTime + index * (double)logInterval / 86400.0;
		}

		public static uint getNominalVoltageRequest() {
			return nominalVoltage;
		}

		public static void setNominalVoltageRequest(uint voltage) {
			nominalVoltage = voltage;
		}

		public static uint getCalibrationFunction() {
			return calibrationFunction;
		}

		public static void setCalibrationFunction(uint function) {
			calibrationFunction = function;
		}

		public static uint getCalibrationIndex() {
			return calibrationIndex;
		}

		public static void setCalibrationIndex(uint index) {
			calibrationIndex = index;
		}

		public static float getCalibrationTargetValue(uint index) {
			return index < MAX_CAL ? calibrationTargets[index] : 0;
		}

		public static void setCalibrationTargetValue(uint index, float value) {
			if (index < MAX_CAL) {
				calibrationTargets[index] = value;
			}
		}

		public static uint getNumOfCalibrationMeasurements() {
			return numOfCalibrationMeasurements;
		}

		public static void setNumOfCalibrationMeasurements(uint num) {
			numOfCalibrationMeasurements = num;
		}

		#endregion

		#region Utilities

		public static string getErrorMessage(short index) {
			return getErrorMessage(index, (short)serialPort);
		}

		/// <param name="shortParameter">the port number, for the port messages</param>
		public static string getErrorMessage(short index, short shortParameter) {
			switch (index) {
				case -2: return "The instrument did not answer.";
				case 1: return "Done.";
				case 2: return "There is no reading with that number.";
				case 3: return "Cancelled.";
				case 4: case 11: return "The instrument does not support this command.";
				case 5: return "The instrument is not ready.";
				case 6: return string.Format(CultureInfo.CurrentCulture, "Serial port {0} cannot be used.", shortParameter);
				case 8: return "The instrument refused the command.";
				case 10: return "Another instrument answered.";
				case 12: return "The instrument sent bad readings.";
				case 13: case 14: return "The program and the instrument do not match.";
				case 15: return "The instrument measures no current.";
				default: return "Communication failed.";
			}
		}

		public static string GetDateStampRequest() {
			return DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
		}

		public static void TIM_convertExcelTimeToString(double excelTime, out string strTime) {
			strTime = DateTime.FromOADate(excelTime).ToString(CultureInfo.CurrentCulture);
		}

		/// <returns>1 when the short date puts the day before the month</returns>
		public static ushort isStyleOfWinDateReversed() {
			string pattern = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern;
			return (ushort)(pattern.IndexOf('d') < pattern.IndexOf('M') ? 1 : 0);
		}

		#endregion
	}
}
