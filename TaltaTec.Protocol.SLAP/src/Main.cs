/*
 * Exposes the native SLAP protocol routines in Imp.Main through instances whose virtual members
 * each make one call to the static class and hand back its result, so a subclass can stand in for
 * the device one member at a time. Apart from the forwarding members, the class holds a static
 * monitor that callers take with AcquireLock and give back with ReleaseLock around a series of
 * calls. The wrappers never take that monitor themselves, so serializing access is left to the
 * caller. Native character pointers become managed strings in one of two ways: the String(char*)
 * constructor in XBeeFindRadios, or Module1.StringFromCString. getSegmentString instead returns
 * the raw pointer as an IntPtr.
 */
using System;

using System.Threading;
using System.Diagnostics;

namespace TaltaTec.Protocol.SLAP
{
    /// <summary>
    /// Thin facade over the static members of Imp.Main. Every call goes to the same static class,
    /// so all instances of Main share one set of native state: ports, handles, segments and
    /// calibration values. Every member is virtual, so a subclass can replace any single call.
    /// </summary>
    public class Main 
    {
        /// <summary>
        /// The padding pushes these lines rightward in trace output, so they stand apart from other
        /// trace messages.
        /// </summary>
        private const String LOGGING_PREFIX = "###                                                                         SLP: ";

        private static void WriteTrace(String message)
        {
            Trace.WriteLine(LOGGING_PREFIX + message);
        }

        /// <summary>
        /// Returns whether the monitor was entered within the timeout. Call ReleaseLock only after
        /// a true result, because Monitor.Exit throws SynchronizationLockException on a lock this
        /// thread does not hold.
        /// </summary>
        private static bool AcquireLockWithTimeout(double timeoutInMilliseconds)
        {
            DateTime begin = DateTime.Now;
            string message = "AcquireLockWithTimeout...";
            Trace.WriteLine(LOGGING_PREFIX + message);
            // A timeout of -1 milliseconds waits indefinitely. Other negative values make TryEnter
            // throw ArgumentOutOfRangeException. For example, 1500 becomes 1.5 seconds.
            TimeSpan timeout = TimeSpan.FromMilliseconds(timeoutInMilliseconds);
            bool entered = System.Threading.Monitor.TryEnter(acquire_lock, timeout);

            // The elapsed time is measured and logged on both outcomes.
            DateTime finish = DateTime.Now;
            TimeSpan duration = finish.Subtract(begin);
            message = "Acquired after " + duration.TotalSeconds + " seconds";
            Trace.WriteLine(LOGGING_PREFIX + message);
            return entered;
        }

        /// <summary>
        /// Blocks with no time limit, so it only ever returns true.
        /// </summary>
        public static bool AcquireLock()
        {
            // The start time is taken before Monitor.Enter, so the logged duration includes any
            // time spent blocked behind another thread that holds the lock.
            DateTime attempt_time = DateTime.Now;
            string message = "AcquireLock...";
            // This is written before blocking, so a thread stuck waiting shows in the trace as an
            // "AcquireLock..." line with no "Acquired" line after it.
            Trace.WriteLine(LOGGING_PREFIX + message);

            // Monitor is reentrant, so the same thread may enter again without blocking. Each
            // entry then needs its own ReleaseLock before other threads can get in.
            System.Threading.Monitor.Enter(acquire_lock);

            // The duration comes from DateTime.Now wall-clock readings. For example, a 250 ms wait
            // logs as 0.25 seconds.
            DateTime acquisition_time = DateTime.Now;
            TimeSpan duration = acquisition_time.Subtract(attempt_time);
            // The double is formatted with the current culture when it is concatenated, so in some
            // locales a wait of 0.25 seconds prints as "0,25".
            message = "Acquired after " + duration.TotalSeconds + " seconds";
            Trace.WriteLine(LOGGING_PREFIX + message);
            // Monitor.Enter gives no path to a false result; an interrupted wait throws instead of
            // returning, so callers can treat the returned value as a plain success flag.
            return true;
        }

        /// <summary>
        /// Must run on the thread that entered the lock, once per successful acquire.
        /// </summary>
        public static void ReleaseLock()
        {
            // The trace line is written before Monitor.Exit, so it still appears when Exit throws
            // on a thread that does not hold the lock.
            string message = "ReleaseLock";
            Trace.WriteLine(LOGGING_PREFIX + message);
            // Each call removes one level of this thread's hold. After two AcquireLock calls on
            // one thread, other threads get in only after the second ReleaseLock.
            System.Threading.Monitor.Exit(acquire_lock);
        }

        /// <summary>
        /// The wrappers from here on forward their arguments and results to Imp.Main unchanged,
        /// with no validation, conversion or locking of their own.
        /// </summary>
        virtual public void activatePortRequest()
        {
            // Every instance reaches the same static Imp.Main. To keep a request and the reads
            // that follow it together, wrap them in AcquireLock and ReleaseLock; this only holds
            // off other threads that take the same lock.
            Imp.Main.activatePortRequest();
        }

        virtual public void calibratePotentiometerRequest()
        {
            Imp.Main.calibratePotentiometerRequest();
        }

        virtual public void cancelRequest()
        {
            Imp.Main.cancelRequest();
        }
        virtual public void closeSerial()
        {
            Imp.Main.closeSerial();
        }

        virtual public void debugInputSegment()
        {
            Imp.Main.debugInputSegment();
        }

        virtual public void debugOutputSegment()
        {
            Imp.Main.debugOutputSegment();
        }

        virtual public void downloadConfigRequest()
        {
            Imp.Main.downloadConfigRequest();
        }

        virtual public void downloadExtConfigRequest()
        {
            Imp.Main.downloadExtConfigRequest();
        }

        virtual public void downloadDataRequest()
        {
            Imp.Main.downloadDataRequest();
        }

        virtual public void downloadFrequencyRequest()
        {
            Imp.Main.downloadFrequencyRequest();
        }

        virtual public void initializeDocumentRequest()
        {
            Imp.Main.initializeDocumentRequest();
        }

        virtual public void setLogFilePath(String logFilePath)
        {
            Imp.Main.setLogFilePath(logFilePath);
        }

        virtual public void initializeOutput()
        {
            Imp.Main.initializeOutput();
        }

        virtual public void reestablishIRConnection()
        {
            Imp.Main.reestablishIRConnection();
        }

        virtual public void restoreApplicationStatus()
        {
            Imp.Main.restoreApplicationStatus();
        }

        virtual public void sendAttentionBytes()
        {
            Imp.Main.sendAttentionBytes();
        }

        virtual public void startLogDataRequest()
        {
            Imp.Main.startLogDataRequest();
        }

        virtual public void storeApplicationStatus()
        {
            Imp.Main.storeApplicationStatus();
        }

        virtual public byte advanceToNextSegment()
        {
            return Imp.Main.advanceToNextSegment();
        }

        
        virtual public bool areCommunicationsCompleteRequest()
        {
            return Imp.Main.areCommunicationsCompleteRequest();
        }

        /// <summary>
        /// The calibration members take a uint handle, while setHandleRequest takes a ushort, so
        /// the two handle parameters accept different ranges.
        /// </summary>
        virtual public void CalibrationExecute(uint handle)
        {
            Imp.Main.CalibrationExecute(handle);
        }

        virtual public void CalibrationInitialization(uint function)
        {
            Imp.Main.CalibrationInitialization(function);
        }

        virtual public void CalibrationMeasurement(uint handle, uint index)
        {
            Imp.Main.CalibrationMeasurement(handle, index);
        }

        virtual public void debugFailure(uint error_number)
        {
            Imp.Main.debugFailure(error_number);
        }

        virtual public void debugRecord(uint n)
        {
            Imp.Main.debugRecord(n);
        }

        virtual public void executeFunctionRequest(uint functionNumber)
        {
            Imp.Main.executeFunctionRequest(functionNumber);
        }

        virtual public ushort FindActIr224Request(bool forcePortScan)
        {
            // The native call takes an int flag, so the bool is mapped to 1 for true and 0 for
            // false.
            return Imp.Main.FindActIr224Request(forcePortScan ? 1 : 0);
        }

        virtual public String XBeeFindRadios()
        {
            // The unsafe blocks and members in this class require the assembly to be built with
            // unsafe code enabled.
            unsafe
            {
                char* ret = Imp.Main.XBeeFindRadios();
                // A null native pointer becomes a null String rather than an exception from the
                // String constructor.
                if (null == ret)
                {
                    return null;
                }
                else
                {
                    // The String(char*) constructor copies characters up to the first null
                    // terminator, so the managed result does not depend on the native buffer
                    // afterwards.
                    return new String(ret);
                }
            }
        }

        virtual public bool XBeeSetRadio(Int32 destinationHigh, Int32 destinationLow)
        {
            return Imp.Main.XBeeSetRadio(destinationHigh, destinationLow);
        }

        virtual public bool UsingXBee()
        {
            return Imp.Main.UsingXBee();
        }

        /// <summary>
        /// Pairs with UsingXBee; both pass a plain bool to Imp.Main with no conversion.
        /// </summary>
        virtual public void SetUsingXBee(bool _usingXbee)
        {
            Imp.Main.SetUsingXBee(_usingXbee);
        }

        virtual public ushort getAckStatus()
        {
            return Imp.Main.getAckStatus();
        }

        virtual public uint getCalibrationFunction()
        {
            return Imp.Main.getCalibrationFunction();
        }

        virtual public uint getCalibrationIndex()
        {
            return Imp.Main.getCalibrationIndex();
        }

        virtual public float getCalibrationTargetValue(uint index)
        {
            return Imp.Main.getCalibrationTargetValue(index);
        }

        virtual public ushort getCalStatusRequest()
        {
            return Imp.Main.getCalStatusRequest();

        }

        /// <summary>
        /// The getter and setCommunicationStatusRequest both use short, so a value read here can be
        /// passed back to the setter without a cast.
        /// </summary>
        virtual public short getCommunicationStatusRequest()
        {
            return Imp.Main.getCommunicationStatusRequest();
        }

        virtual public short getFrequencyRequest()
        {
            return Imp.Main.getFrequencyRequest();
        }

        /// <summary>
        /// The value comes back as int, while executeFunctionRequest takes a uint. Passing it back
        /// therefore needs a cast, and a negative int such as -1 becomes 4294967295 under an
        /// unchecked cast.
        /// </summary>
        virtual public int getFunctionNumber()
        {
            return Imp.Main.getFunctionNumber();
        }

        /// <summary>
        /// The function selector here is a short, while setFunctionValueRequest takes a uint index,
        /// so the read and write sides of a function value use different parameter types.
        /// </summary>
        virtual public float getFunctionValueRequest(short function)
        {
            return Imp.Main.getFunctionValueRequest(function);
        }

        /// <summary>
        /// Returns the handle as a ushort. getHandleRequest returns it as a String converted from a
        /// native character pointer.
        /// </summary>
        virtual public ushort getHandleAsIntRequest()
        {
            return Imp.Main.getHandleAsIntRequest();
        }

        virtual public ushort getExtHandleAsIntRequest()
        {
            return Imp.Main.getExtHandleAsIntRequest();
        }

        virtual public ushort getInterCharTimeoutRequest()
        {
            return Imp.Main.getInterCharTimeoutRequest();
        }

        virtual public ushort getInterPacketTimeoutRequest()
        {
            return Imp.Main.getInterPacketTimeoutRequest();
        }		
		
		/// <summary>
		/// The locale getter and setLocaleIdentificationRequest both use int, so the two signatures
		/// match.
		/// </summary>
		virtual public int getLocaleIdentificationRequest()
		{
			return Imp.Main.getLocaleIdentificationRequest();
		}

        /// <summary>
        /// The getter returns a ushort but setLogIntervalRequest takes a uint. The read side
        /// therefore covers only 0 to 65535, a narrower range than the setter accepts.
        /// </summary>
        virtual public ushort getLogIntervalRequest()
        {
            return Imp.Main.getLogIntervalRequest();
        }

        virtual public uint getNominalVoltageRequest()
        {
            return Imp.Main.getNominalVoltageRequest();
        }

        /// <summary>
        /// Returns a uint count. The matching setter returns a bool from Imp.Main rather than
        /// nothing.
        /// </summary>
        virtual public uint getNumberOfRecordsRequest()
        {
            return Imp.Main.getNumberOfRecordsRequest();
        }

        virtual public uint getNumOfCalibrationMeasurements()
        {
            return Imp.Main.getNumOfCalibrationMeasurements();
        }

        virtual public uint getNumOfDownloadedRecordsRequest()
        {
            return Imp.Main.getNumOfDownloadedRecordsRequest();
        }

        virtual public byte getPacketType()
        {
            return Imp.Main.getPacketType();
        }

        virtual public uint getPortListAsUint32Request()
        {
            return Imp.Main.getPortListAsUint32Request();
        }

        virtual public bool getPortStatusRequest()
        {
            return Imp.Main.getPortStatusRequest();
        }

        /// <summary>
        /// All three record getters take the same uint index type that validateRecordIndex checks
        /// and getNumberOfRecordsRequest returns, so these values can be compared without casts.
        /// </summary>
        virtual public float getRecordFromFixedRequest(uint index)
        {
            return Imp.Main.getRecordFromFixedRequest(index);
        }

        virtual public float getRecordFromIntegerRequest(uint index)
        {
            return Imp.Main.getRecordFromIntegerRequest(index);
        }

        virtual public float getRecordFromRealRequest(uint index)
        {
            return Imp.Main.getRecordFromRealRequest(index);
        }

        virtual public uint getRecordNumberRequest()
        {
            return Imp.Main.getRecordNumberRequest();
        }

        /// <summary>
        /// As with the log interval, the getter returns a ushort while setSampleInervalRequest
        /// takes a uint.
        /// </summary>
        virtual public ushort getSampleIntervalRequest()
        {
            return Imp.Main.getSampleIntervalRequest();
        }

        /// <summary>
        /// Every segment accessor takes a ushort position, the same type getSegmentLength returns,
        /// so a position and the length compare without casts.
        /// </summary>
        virtual public float getSegment12_4(ushort index)
        {
            return Imp.Main.getSegment12_4(index);
        }

        virtual public byte getSegmentByte(ushort i)
        {
            return Imp.Main.getSegmentByte(i);
        }

        virtual public float getSegmentFloat(ushort p)
        {
            return Imp.Main.getSegmentFloat(p);
        }

        virtual public ushort getSegmentInt(ushort index)
        {
            return Imp.Main.getSegmentInt(index);
        }

        virtual public ushort getSegmentLength()
        {
            return Imp.Main.getSegmentLength();
        }

        virtual public uint getSegmentLong(ushort index)
        {
            return Imp.Main.getSegmentLong(index);
        }

        virtual public uint getSegmentType()
        {
            return Imp.Main.getSegmentType();
        }

        /// <summary>
        /// The serial port number uses different types across members: short here, uint in
        /// setSerialPortRequest, ushort in openSerialDos and int in Test224. Moving a value between
        /// them needs casts.
        /// </summary>
        virtual public short getSerialPortRequest()
        {
            return Imp.Main.getSerialPortRequest();
        }

        virtual public ushort getSourcePacketHandle()
        {
            return Imp.Main.getSourcePacketHandle();
        }

        virtual public ushort getSynchronizationStatusRequest()
        {
            return Imp.Main.getSynchronizationStatusRequest();
        }

        /// <summary>
        /// getTime returns a uint, the same type timedOut takes as its start value.
        /// </summary>
        virtual public uint getTime()
        {
            return Imp.Main.getTime();
        }

        virtual public double getTimeRequest(uint index)
        {
            return Imp.Main.getTimeRequest(index);
        }

        virtual public ushort isPowerOf2(ushort length)
        {
            return Imp.Main.isPowerOf2(length);
        }

        virtual public ushort isStyleOfWinDateReversed()
        {
            return Imp.Main.isStyleOfWinDateReversed();
        }

        virtual public int open224()
        {
            return Imp.Main.open224();
        }

        virtual public int Test224( int portNum )
        {
            return Imp.Main.Test224(portNum);
        }

        virtual public int openSerialDos(ushort port)
        {
            return Imp.Main.openSerialDos(port);
        }

        virtual public int readPacket(byte sequence, ushort waitForResponseTime)
        {
            return Imp.Main.readPacket(sequence, waitForResponseTime);
        }

        virtual public double roundReal(double mixedNumber, ushort digits)
        {
            return Imp.Main.roundReal(mixedNumber, digits);
        }

        virtual public void setCalibrationFrequency(uint frequency)
        {
            Imp.Main.setCalibrationFrequency(frequency);
        }

        virtual public void setCalibrationFunction(uint handle)
        {
            Imp.Main.setCalibrationFunction(handle);
        }

        virtual public void setCalibrationIndex(uint index)
        {
            Imp.Main.setCalibrationIndex(index);
        }

        virtual public void setCalibrationTargetValue(uint index, float value)
        {
            Imp.Main.setCalibrationTargetValue(index, value);
        }        

        virtual public void setCalStatusRequest(ushort status)
        {
            Imp.Main.setCalStatusRequest(status);
        }

        virtual public void setCommunicationStatusRequest(short status)
        {
            Imp.Main.setCommunicationStatusRequest(status);
        }

        virtual public void setFrequencyRequest(short frequency)
        {
            Imp.Main.setFrequencyRequest(frequency);
        }

        virtual public void setFunctionValueRequest(uint index, float value)
        {
            Imp.Main.setFunctionValueRequest(index, value);
        }

        virtual public void setHandleRequest(ushort handle)
        {
            Imp.Main.setHandleRequest(handle);
        }

        virtual public void setInterCharTimeoutRequest(ushort timeout)
        {
            Imp.Main.setInterCharTimeoutRequest(timeout);
        }

        virtual public void setInterPacketTimeoutRequest(ushort timeout)
        {
            Imp.Main.setInterPacketTimeoutRequest(timeout);
        }		
		
		virtual public void setLocaleIdentificationRequest(int localeIdentification)
		{
			Imp.Main.setLocaleIdentificationRequest(localeIdentification);
		}

        virtual public void setLogIntervalRequest(uint log_interval)
        {
            Imp.Main.setLogIntervalRequest(log_interval);
        }

        virtual public void setNominalVoltageRequest(uint voltage)
        {
            Imp.Main.setNominalVoltageRequest(voltage);
        }

        /// <summary>
        /// This is one of the few setters that returns a result: the bool from Imp.Main is passed
        /// back unchanged.
        /// </summary>
        virtual public bool setNumberOfRecordsRequest(uint n)
        {
            return Imp.Main.setNumberOfRecordsRequest(n);
        }

        virtual public void setNumOfCalibrationMeasurements(uint num)
        {
            Imp.Main.setNumOfCalibrationMeasurements(num);
        }

        virtual public void setNumOfDownloadedRecordsRequest(uint n)
        {
            Imp.Main.setNumOfDownloadedRecordsRequest(n);
        }

        virtual public void setSampleInervalRequest(uint sample_interval)
        {
            Imp.Main.setSampleInervalRequest(sample_interval);
        }

        virtual public void setSerialPortRequest(uint port)
        {
            Imp.Main.setSerialPortRequest(port);
        }

        /// <summary>
        /// The status goes in as a byte but getSynchronizationStatusRequest returns a ushort, so a
        /// value read back needs a cast before it can be passed here again.
        /// </summary>
        virtual public void setSynchronizationStatusRequest(byte status)
        {
            Imp.Main.setSynchronizationStatusRequest(status);
        }

        virtual public uint testCommunication()
        {
            return Imp.Main.testCommunication();
        }

        /// <summary>
        /// Both arguments go to Imp.Main as given. The start value has the type getTime returns,
        /// and the period has the ushort type waitTime takes.
        /// </summary>
        virtual public bool timedOut(uint u_start, ushort u_period)
        {
            return Imp.Main.timedOut(u_start, u_period);
        }

        virtual public uint transpondPacket(byte command, ushort manditoryHandle, ushort intertransmissionTimeout)
        {
            return Imp.Main.transpondPacket(command, manditoryHandle, intertransmissionTimeout);
        }

        /// <summary>
        /// The native version query carries the VER_ prefix; only the managed name drops it.
        /// </summary>
        virtual public short getInstrumentVersion()
        {
            return Imp.Main.VER_getInstrumentVersionRequest();
        }

        /// <summary>
        /// Returns the raw short from the native side, not an InstrumentType value.
        /// </summary>
        virtual public short getInstrumentType()
        {
            // A caller that wants the enum can cast the short. For example, 910 becomes
            // InstrumentType.Varcorder; a number with no matching member still casts without error
            // and simply matches no named value.
            return Imp.Main.VER_getInstrumentTypeRequest();
        }

        virtual public void uploadFrequencyRequest(uint frequency)
        {
            Imp.Main.uploadFrequencyRequest(frequency);
        }

        virtual public bool validateRecordIndex(uint index)
        {
            return Imp.Main.validateRecordIndex(index);
        }

        virtual public bool VER_downloadVersionCodes()
        {
            return Imp.Main.VER_downloadVersionCodes();
        }

        virtual public uint VER_getInstrumentDriverLevelRequest()
        {
            return Imp.Main.VER_getInstrumentDriverLevelRequest();
        }

        virtual public uint VER_getMaxFlashLength()
        {
            return Imp.Main.VER_getMaxFlashLength();
        }

        virtual public ushort VER_getRecordSize()
        {
            return Imp.Main.VER_getRecordSize();
        }

        virtual public double VER_getSoftlinkDriverLevel()
        {
            return Imp.Main.VER_getSoftlinkDriverLevel();
        }

        virtual public ushort VER_getSpreadsheetTypeRequest()
        {
            return Imp.Main.VER_getSpreadsheetTypeRequest();
        }

        virtual public bool VER_isFirstReleaseAmcorder()
        {
            return Imp.Main.VER_isFirstReleaseAmcorder();
        }

        virtual public void VER_setSpreadsheetDriverLevelRequest(uint driver)
        {
            Imp.Main.VER_setSpreadsheetDriverLevelRequest(driver);
        }

        virtual public void VER_setSpreadsheetVersionRequest(uint type, uint level)
        {
            Imp.Main.VER_setSpreadsheetVersionRequest(type, level);
        }

        virtual public uint VER_synchronizabilityLevel()
        {
            return Imp.Main.VER_synchronizabilityLevel();
        }

        /// <summary>
        /// The period is a ushort, the same type timedOut takes.
        /// </summary>
        virtual public void waitTime(ushort u_period)
        {
            Imp.Main.waitTime(u_period);
        }
        
        /// <summary>
        /// These three string getters convert through Module1.StringFromCString, unlike
        /// XBeeFindRadios, which calls the String(char*) constructor directly.
        /// </summary>
        virtual public unsafe String getDescriptionRequest() { return Module1.StringFromCString(Imp.Main.getDescriptionRequest()); }
        virtual public unsafe String getHandleRequest() { return Module1.StringFromCString(Imp.Main.getHandleRequest()); }
        virtual public unsafe String getNameRequest() { return Module1.StringFromCString(Imp.Main.getNameRequest()); }
        virtual public String GetDateStampRequest() { return Imp.Main.GetDateStampRequest(); }
        /// <summary>
        /// The two overloads forward to the matching Imp.Main overloads; the one-argument form
        /// passes no short parameter.
        /// </summary>
        virtual public String getErrorMessage(short index, short shortParameter) { return Imp.Main.getErrorMessage(index, shortParameter); }
        virtual public String getErrorMessage(short index) { return Imp.Main.getErrorMessage(index); }
        /// <summary>
        /// The out argument is handed straight through, so strTime holds whatever Imp.Main assigns
        /// to it.
        /// </summary>
        virtual public void TIM_convertExcelTimeToString(double excelTime, out String strTime) { Imp.Main.TIM_convertExcelTimeToString(excelTime, out strTime); }

        /// <summary>
        /// The raw pointer is wrapped as it is and nothing is copied. The IntPtr is only as valid
        /// as the memory it points to, and the caller must read it itself.
        /// </summary>
        virtual public unsafe IntPtr getSegmentString(ushort index)
        {
            // A null native pointer comes back as IntPtr.Zero rather than throwing, so callers
            // should compare against IntPtr.Zero before reading.
            return new IntPtr(Imp.Main.getSegmentString(index));
        }

        /// <summary>
        /// The intervals here are ushort, while setLogIntervalRequest and setSampleInervalRequest
        /// take uint.
        /// </summary>
        virtual public void uploadConfigRequest(String name, String description, ushort log_interval, ushort sample_interval)
        {
            Imp.Main.uploadConfigRequest(name, description, log_interval, sample_interval);
        }

        /// <summary>
        /// This uses the same Module1.StringFromCString conversion as getDescriptionRequest and
        /// getNameRequest.
        /// </summary>
        virtual public unsafe String VER_getInstrumentDescriptionRequest() { return Module1.StringFromCString(Imp.Main.VER_getInstrumentDescriptionRequest()); }

        /// <summary>
        /// A single static lock object covers all instances, matching the shared static state in
        /// Imp.Main. It is initialized before any static member of this class runs.
        /// </summary>
        private static object acquire_lock = new object();
    }
}
