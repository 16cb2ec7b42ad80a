/*
 * Drives an XBee-style USB stick over a serial port by sending text AT commands while the stick is
 * in command mode. The constructor probes the port: it opens it, enters command mode, asks for the
 * hardware version, and keeps the SerialPort only if the reply is exactly five characters long;
 * otherwise TransportSerialPort is left null, and every later method that needs the port throws.
 * SetDestinationRadio and FindRadios share one pattern. Each opens the port if it is closed and
 * enters command mode unless the caller says it is already on. Each then sends commands with fixed
 * sleeps between them, exits command mode, and closes the port only if it opened it. CurrentRadio
 * caches the last destination that was set successfully, so a repeat request skips the serial
 * exchange. Node discovery replies are split on carriage returns into XBeeRadio objects, and
 * duplicates are dropped.
 */
namespace TaltaTec
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO.Ports;
    using System.Linq;
    using System.Text.RegularExpressions;
    using System.Threading;

    using JetBrains.Annotations;

    using TaltaTec.Properties;

    /// <summary>The Xstick serial port recorder driver.</summary>
    public abstract class XStickSerialPortDevice : SerialPortDevice
    {
        #region Constants

        /// <summary>The command mode guard time, time cannot send characters before or after the escape sequence</summary>
        private const int CommandModeGuardTime = 1000;

        /// <summary>The command completion wait, wait in ms for commands to complete.</summary>
        private const int CommandCompletionWait = 500;

        /// <summary>The command string to enter command mode.</summary>
        private const string EnterCommandModeString = "+++";

        /// <summary>The command string to exit command mode.</summary>
        private const string ExitCommandModeString = "ATCN\r";

        /// <summary>The command string to send a node discovery command to peers.</summary>
        private const string NodeDiscoveryCommandString = "ATND\r";

        /// <summary>The destination high address command prefix string.</summary>
        private const string DestinationHighCommandString = "ATDH";

        /// <summary>The destination low address command prefix string.</summary>
        private const string DestinationLowCommandString = "ATDL";

        /// <summary>The hardware version command string.</summary>
        private const string HardwareVersionCommandString = "ATHV\r";

        /// <summary>The node discover time command string.</summary>
        private const string NodeDiscoverTimeCommandString = "ATNT\r";

        #endregion

        #region Constructors and Destructors

        /// <summary>Initializes a new instance of the <see cref="XStickSerialPortDevice"/> class.</summary>
        /// <param name="portName">Name of the port.</param>
        /// <param name="baudRate">The baud rate.</param>
        /// <exception cref="ArgumentNullException">Invalid portName parameter.</exception>
        protected XStickSerialPortDevice([NotNull] string portName, int baudRate)
        {
            // An empty name is rejected the same way as null, so both throw ArgumentNullException.
            if (string.IsNullOrEmpty(portName))
            {
                throw new ArgumentNullException("portName");
            }

            // get full information for Xstick
            bool isXstick = false;

            // Both start null. If the probe below fails, TransportSerialPort stays null, and
            // ReadNodeDiscoveryTime, SetDestinationRadio, FindRadios, EnterCommandMode and
            // ExitCommandMode then throw TaltaTecUnexpectedNullValueException.
            this.CurrentRadio = null;
            this.TransportSerialPort = null;

            try
            {
                // Read and write timeouts equal the 1000 ms guard time. The frame is 8 data bits,
                // no parity and two stop bits, with DTR and RTS held off.
                this.TransportSerialPort = new SerialPort
                {
                    PortName = portName,

                    // ReSharper disable once RedundantAssignment
                    ReadTimeout = CommandModeGuardTime, 
                    WriteTimeout = CommandModeGuardTime, 
                    BaudRate = baudRate, 
                    DtrEnable = false, 
                    RtsEnable = false, 
                    StopBits = StopBits.Two, 
                    Parity = Parity.None, 
                    DataBits = 8
                };

                SerialPortFixer.Execute(portName);

                // The port must be open before EnterCommandMode, which throws TaltaTecException on
                // a closed port.
                this.TransportSerialPort.Open();

                try
                {
                    // EnterCommandMode alone takes about 3.5 s, made of a 1000 ms guard sleep and
                    // a 2500 ms wait for the reply, so each constructed instance costs at least
                    // that much.
                    if (this.EnterCommandMode())
                    {
                        this.TransportSerialPort.Write(HardwareVersionCommandString);
                        Thread.Sleep(CommandCompletionWait);

                        string response = this.TransportSerialPort.ReadExisting();

                        // Identification rests only on the length of the untrimmed ReadExisting
                        // reply; its content is never checked. A five-character reply marks the
                        // device as an Xstick, and any other length leaves isXstick false.
                        if (response.Length == 5)
                        {
                            isXstick = true;
                            TaltaTecTrace.TraceInformation("XStickSerialPortDevice: FOUND");
                        }

                        // Reached only when command mode was entered; if Write or ReadExisting
                        // throws, the stick may be left in command mode.
                        this.ExitCommandMode();
                    }
                }
                catch (Exception exc)
                {
                    TaltaTecTrace.LogException(exc, TaltaTecTrace.TraceMessageLevel.DBG, false);
                }
                finally
                {
                    // The port is closed whether or not it matched, so a constructed instance
                    // holds a closed port. SetDestinationRadio and FindRadios reopen it on demand.
                    if ((this.TransportSerialPort != null) && this.TransportSerialPort.IsOpen)
                    {
                        this.TransportSerialPort.Close();
                    }
                }
            }
            catch (Exception exc)
            {
                // Failures from opening the port, for example a missing or busy port, are only
                // logged at debug level, so the constructor never throws for them.
                TaltaTecTrace.LogException(exc, TaltaTecTrace.TraceMessageLevel.DBG, false);
            }

            // Covers both a non-matching reply and any exception after the SerialPort was created.
            if (!isXstick && (this.TransportSerialPort != null))
            {
                this.TransportSerialPort.Dispose();
                this.TransportSerialPort = null;
            }
        }

        #endregion

        #region Public Properties

        /// <summary>Gets the current radio address.</summary>
        public XBeeRadio CurrentRadio { get; private set; }

        /// <summary>Gets the Name property.</summary>
        public override string Name
        {
            get
            {
                // A generic resource string is used when PortName is null or empty; otherwise the
                // port name is formatted into the second resource string.
                if (string.IsNullOrEmpty(this.PortName))
                {
                    return Resources.XStickSerialPortDevice_Xstick;
                }

                return string.Format(Resources.XStickSerialPortDevice_XStick_on__0, this.PortName);
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Returns the Name property value.
        /// </summary>
        /// <returns>
        /// The Name value.
        /// </returns>
        public override string ToString()
        {
            return this.Name;
        }

        /// <summary>Reads the node discovery time to determine range.</summary>
        /// <returns>
        /// The node discovery time.
        /// </returns>
        /// <exception cref="TaltaTecUnexpectedNullValueException">Expected TransportSerialPort to be non-null.</exception>
        public int ReadNodeDiscoveryTime()
        {
            TaltaTecTrace.TraceInformation("ReadNodeDiscoveryTime");

            if (this.TransportSerialPort == null)
            {
                throw new TaltaTecUnexpectedNullValueException("TransportSerialPort");
            }

            // The default of 25 is returned whenever the reply is missing, times out, fails to
            // parse or falls outside 1 to 252.
            int result = 25;

            string sResult = string.Empty;

            try
            {
                // Command mode must already be on and the port open. This method sends ATNT
                // without entering command mode itself, and on a closed port the Write exception
                // is logged and the default is returned.
                this.TransportSerialPort.Write(NodeDiscoverTimeCommandString);
                Thread.Sleep(CommandCompletionWait);

                // ReadTo blocks until a carriage return arrives or ReadTimeout expires. A timeout
                // is caught below and leaves sResult empty.
                sResult = this.TransportSerialPort.ReadTo("\r");
                sResult = sResult.Trim();
            }
            catch (Exception exc)
            {
                TaltaTecTrace.LogException(exc, TaltaTecTrace.TraceMessageLevel.DBG, false);
            }

            if (sResult.Length > 0)
            {
                try
                {
                    // The reply is hexadecimal. For example, "3C" gives 60 and is accepted, while
                    // "FF" gives 255 and exceeds 252 (0xFC), so the default is kept.
                    int tempValue = int.Parse(sResult, NumberStyles.HexNumber);

                    if ((tempValue >= 1) && (tempValue <= 252))
                    {
                        TaltaTecTrace.TraceInformation(
                            string.Format(
                                "Setting nodeDiscoverTime to 0x{0} ({1})", tempValue.ToString("X"), tempValue));
                        result = tempValue;
                    }
                    else
                    {
                        TaltaTecTrace.TraceWarning(
                            string.Format(
                                "tempValue(0x{0}) out of range. Using default: 0x{1}",
                                tempValue.ToString("X"),
                                result.ToString("X")));
                    }
                }
                catch (Exception exc)
                {
                    TaltaTecTrace.LogException(exc, TaltaTecTrace.TraceMessageLevel.ERR, true);
                }
            }

            return result;
        }

        /// <summary>Sets the destination XBee radio.</summary>
        /// <param name="radio">The XBee radio to configure.</param>
        /// <param name="commandModeEnabled">A flag indicating whether the command mode was enabled before this operation.</param>
        /// <returns>
        /// A flag indicating a successful operation.
        /// </returns>
        /// <exception cref="ArgumentNullException">Missing radio parameter.</exception>
        /// <exception cref="TaltaTecUnexpectedNullValueException">Expected TransportSerialPort to be non-null.</exception>
        [Localizable(false)]
        public bool SetDestinationRadio([NotNull] XBeeRadio radio, bool commandModeEnabled = false)
        {
            if (radio == null)
            {
                throw new ArgumentNullException("radio");
            }

            if (this.TransportSerialPort == null)
            {
                throw new TaltaTecUnexpectedNullValueException("TransportSerialPort");
            }

            TaltaTecTrace.TraceInformation(
                string.Format("SetDestinationRadio({0}, commandModeEnabled={1})", radio, commandModeEnabled));

            bool result = false;

            // A match under == returns true with no serial traffic, even when IsValid is false or
            // the port is closed.
            if (this.CurrentRadio == radio)
            {
                result = true;

                TaltaTecTrace.TraceInformation(string.Format("Radio already set: {0}", radio));
            }
            else
            {
                if (this.IsValid)
                {
                    // The cache is cleared before any command is sent, so a failure part way
                    // through leaves no destination cached. It is set again only on success.
                    this.CurrentRadio = null;

                    try
                    {
                        bool serialPortReopened = false;

                        if (!this.TransportSerialPort.IsOpen)
                        {
                            // A port that was closed is opened here and closed again at the end,
                            // so a caller who kept the port open finds it still open.
                            this.TransportSerialPort.Open();
                            serialPortReopened = true;
                        }

                        // When commandModeEnabled is true, the caller must already have entered
                        // command mode, because entry is skipped.
                        if (commandModeEnabled || this.EnterCommandMode())
                        {
                            // Addresses are written in uppercase hex without padding. For example,
                            // DestinationHigh 0x1A2B produces "ATDH1A2B\r", and DestinationLow
                            // follows as a separate ATDL command after a 500 ms wait.
                            string command = string.Format("{0}{1:X}\r", DestinationHighCommandString, radio.DestinationHigh);
                            this.TransportSerialPort.Write(command);
                            Thread.Sleep(CommandCompletionWait);

                            command = string.Format("{0}{1:X}\r", DestinationLowCommandString, radio.DestinationLow);
                            this.TransportSerialPort.Write(command);
                            Thread.Sleep(CommandCompletionWait);

                            // Command mode is left on when the caller had it on, so the caller can
                            // keep issuing commands.
                            if (!commandModeEnabled)
                            {
                                this.ExitCommandMode();
                            }

                            Thread.Sleep(CommandCompletionWait);

                            // Success means only that both commands were written without an
                            // exception; no reply from the stick is read or checked.
                            result = true;
                        }

                        if (serialPortReopened)
                        {
                            this.TransportSerialPort.Close();
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any exception leaves result false, so CurrentRadio stays null and false
                        // is returned.
                        TaltaTecTrace.LogException(exc, TaltaTecTrace.TraceMessageLevel.ERR, true);
                    }
                }
            }

            if (result)
            {
                this.CurrentRadio = radio;
            }

            return result;
        }

        #endregion

        #region Methods

        /// <summary>Finds the radios.</summary>
        /// <param name="numberOfCycles">The number of cycles.</param>
        /// <param name="commandModeEnabled">A flag indicating whether the command mode was enabled before this operation.</param>
        /// <returns>
        /// The list of radios found.
        /// </returns>
        /// <exception cref="ArgumentOutOfRangeException">numberOfCycles must be positive.</exception>
        /// <exception cref="TaltaTecUnexpectedNullValueException">Expected TransportSerialPort to be non-null.</exception>
        [Localizable(false)]
        protected List<XBeeRadio> FindRadios(int numberOfCycles = 2, bool commandModeEnabled = false)
        {
            // At least one discovery cycle is required.
            if (numberOfCycles <= 0)
            {
                throw new ArgumentOutOfRangeException("numberOfCycles");
            }

            if (this.TransportSerialPort == null)
            {
                throw new TaltaTecUnexpectedNullValueException("TransportSerialPort");
            }

            TaltaTecTrace.TraceInformation(string.Format("FindRadios on {0}", this));

            var radios = new List<XBeeRadio>();
            bool serialPortReopened = false;

            if (this.IsValid)
            {
                try
                {
                    if (!this.TransportSerialPort.IsOpen)
                    {
                        this.TransportSerialPort.Open();
                        serialPortReopened = true;
                    }

                    // This guard-time timeout applies to the ATNT read inside
                    // ReadNodeDiscoveryTime, which runs before the timeout is raised below.
                    this.TransportSerialPort.ReadTimeout = CommandModeGuardTime;

                    if (commandModeEnabled || this.EnterCommandMode())
                    {
                        int nodeDiscoverTime = this.ReadNodeDiscoveryTime();
                        // For example, the default node discovery time of 25 gives 25 * 100 + 300
                        // = 2800 ms. A time of 1 gives 400 ms, which Math.Max lifts to 500 ms. The
                        // largest accepted time, 252, gives 25500 ms.
                        int nodeDiscoverWait = (nodeDiscoverTime * 100) + 300;
                        nodeDiscoverWait = Math.Max(nodeDiscoverWait, CommandCompletionWait);

                        // This is the limit for ReadTo waiting on the reply terminator after the
                        // sleep; the value is not restored when the method returns.
                        this.TransportSerialPort.ReadTimeout = 6000;

                        TaltaTecTrace.TraceInformation(
                            string.Format(
                                "nodeDiscoverTime = {0}, nodeDiscoverWait = {1}, " + "TransportSerialPort.ReadTimeout = {2}", 
                                nodeDiscoverTime, 
                                nodeDiscoverWait, 
                                this.TransportSerialPort.ReadTimeout));

                        // Every cycle sends ATND again and merges its replies into the same list,
                        // so a radio heard in several cycles appears only once.
                        for (int i = 0; i < numberOfCycles; i++)
                        {
                            TaltaTecTrace.TraceInformation(
                                string.Format("Sending NodeDiscoveryCommand (Cycle {0}/{1})", i + 1, numberOfCycles));

                            try
                            {
                                this.TransportSerialPort.Write(NodeDiscoveryCommandString);
                                Thread.Sleep(nodeDiscoverWait);

                                // The whole discovery reply is read up to three consecutive
                                // carriage returns, which ReadTo removes; the remaining record and
                                // field separators are split apart by ParseNodeDiscoverResponse.
                                string response = this.TransportSerialPort.ReadTo("\r\r\r");
                                response = response.Trim();

                                TaltaTecTrace.TraceInformation(string.Format("response = {0}", response.Replace("\r", "|")));

                                ParseNodeDiscoverResponse(radios, response);
                            }
                            catch (TimeoutException)
                            {
                                TaltaTecTrace.TraceWarning("NodeDiscoveryCommand timeout");
                            }
                        }

                        if (!commandModeEnabled)
                        {
                            this.ExitCommandMode();
                        }
                    }

                    TaltaTecTrace.TraceInformation(string.Format("{0} radios found", radios.Count));

                    if (serialPortReopened)
                    {
                        this.TransportSerialPort.Close();
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // SerialPort.Open raises this when the port cannot be accessed, for example
                    // when another process holds it; a warning is logged and the partial list is
                    // returned.
                    TaltaTecTrace.TraceWarning(string.Format("UnauthorizedAccessException for {0}", this.PortName));
                }
                catch (Exception exc)
                {
                    TaltaTecTrace.LogException(exc, TaltaTecTrace.TraceMessageLevel.ERR, true);
                }
            }

            // The list is empty when IsValid is false, when command mode could not be entered, or
            // when no reply parsed.
            return radios;
        }

        /// <summary>Enters the command mode.</summary>
        /// <returns>
        /// A flag indicating command mode was successfully entered.
        /// </returns>
        /// <exception cref="TaltaTecUnexpectedNullValueException">Expected TransportSerialPort to be non-null.</exception>
        /// <exception cref="TaltaTecException">TransportSerialPort is not open.</exception>
        protected bool EnterCommandMode()
        {
            if (this.TransportSerialPort == null)
            {
                throw new TaltaTecUnexpectedNullValueException("TransportSerialPort");
            }

            if (!this.TransportSerialPort.IsOpen)
            {
                throw new TaltaTecException("TransportSerialPort is not open");
            }

            string response = string.Empty;

            try
            {
                // Drain the port of any existing contents.
                this.TransportSerialPort.DiscardOutBuffer();
                // Output is discarded, the guard time is waited out in silence, and only then is
                // input discarded, so late bytes from earlier traffic are not mistaken for the
                // reply.
                Thread.Sleep(CommandModeGuardTime);
                this.TransportSerialPort.DiscardInBuffer();

                this.TransportSerialPort.Write(EnterCommandModeString);

                // The escape sequence must be followed by guard-time silence before the stick
                // answers, and this wait also covers the stick's reply delay.
                Thread.Sleep(2500);

                // Note:  There is an odd problem with the SerialPort ReadTo call:  sometimes, only one port in the
                // system results in returning the requested string; the other port times out...  There is a delay for
                // the xbee entering Command Mode on the Recorder side, however, ReadTo does not block if only one character
                // has been received.  This is a workaround for the problem.
                response = this.TransportSerialPort.ReadExisting().Trim();
            }
            catch (Exception exc)
            {
                TaltaTecTrace.LogException(exc, TaltaTecTrace.TraceMessageLevel.DBG, false);
            }

            // Success is a reply containing "OK" anywhere; if an exception left response empty,
            // the result is false.
            bool result = response.Contains("OK");

            // The format arguments are the result, then the reply text, then the port name, in
            // that order.
            TaltaTecTrace.TraceInformation(
                "EnterCommandMode ({2}) returning {0} (response = '{1}')", 
                result, 
                response, 
                this.TransportSerialPort.PortName);

            return result;
        }

        /// <summary>Exits the command mode.</summary>
        /// <exception cref="TaltaTecUnexpectedNullValueException">Expected TransportSerialPort to be non-null.</exception>
        /// <exception cref="TaltaTecException">TransportSerialPort is not open.</exception>
        protected void ExitCommandMode()
        {
            if (this.TransportSerialPort == null)
            {
                throw new TaltaTecUnexpectedNullValueException("TransportSerialPort");
            }

            if (!this.TransportSerialPort.IsOpen)
            {
                throw new TaltaTecException("TransportSerialPort is not open");
            }

            try
            {
                TaltaTecTrace.TraceInformation("ExitCommandMode");
                // Write failures are only logged at debug level and not rethrown, so callers
                // cannot tell whether the stick actually left command mode.
                this.TransportSerialPort.Write(ExitCommandModeString);
                Thread.Sleep(CommandCompletionWait);
            }
            catch (Exception exc)
            {
                TaltaTecTrace.LogException(exc, TaltaTecTrace.TraceMessageLevel.DBG, false);
            }
        }

        #endregion

        /// <summary>The parse node response.</summary>
        /// <param name="radios">The radios.</param>
        /// <param name="response">The response.</param>
        [Localizable(false)]
        private static void ParseNodeDiscoverResponse(ICollection<XBeeRadio> radios, string response)
        {
            // Records are separated by two carriage returns and fields by one. For example,
            // "a\r1A2B\r3C4D\rb\r\rc\r5\r6\rd" yields two records of four fields each.
            string[] outerStrings = Regex.Split(response, "\r\r");
            TaltaTecTrace.TraceDebug(string.Format("{0} outer strings", outerStrings.Length));

            foreach (string outerString in outerStrings)
            {
                TaltaTecTrace.TraceDebug(string.Format("outerString = {0}", outerString.Trim().Replace("\r", "|")));

                // Each record is trimmed before splitting, so stray leading or trailing carriage
                // returns do not create empty fields.
                string[] innerStrings = Regex.Split(outerString.Trim(), "\r");

                // Records with fewer than four fields are logged and skipped. An empty response
                // splits into a single empty record of one field and lands here.
                if (innerStrings.Length >= 4)
                {
                    XBeeRadio newRadio = ParseRadioFromNodeDiscoverResult(innerStrings);
                    if (newRadio != null)
                    {
                        // The comparison uses == against every radio already collected, including
                        // those from earlier discovery cycles.
                        bool isPreviousRadio = radios.Any(radio => radio == newRadio);

                        if (!isPreviousRadio)
                        {
                            TaltaTecTrace.TraceInformation(string.Format("Adding radio: {0}", newRadio));
                            radios.Add(newRadio);
                        }
                        else
                        {
                            TaltaTecTrace.TraceInformation(string.Format("Radio previously added: {0}", newRadio));
                        }
                    }
                }
                else
                {
                    TaltaTecTrace.TraceError(string.Format("Parsed string count < 4 ({0})", innerStrings.Length));
                }
            }
        }

        /// <summary>Parses the radio from node discover result.</summary>
        /// <param name="result">The result.</param>
        /// <returns>
        /// The radio from the result.
        /// </returns>
        [CanBeNull]
        private static XBeeRadio ParseRadioFromNodeDiscoverResult(string[] result)
        {
            XBeeRadio radio = null;

            try
            {
                // Only fields 1 and 2 are used; field 0 and any fields after index 2 are ignored.
                string shortAddress = result[1];
                string longAddress = result[2];

                // Both fields are parsed as hex. For example, "1A2B" gives 6699 and "3C4D" gives
                // 15437. A value with the top bit set, such as "80000000", parses as negative and
                // is rejected below.
                int destinationHigh = int.Parse(shortAddress, NumberStyles.HexNumber);
                int destinationLow = int.Parse(longAddress, NumberStyles.HexNumber);

                // A zero or negative value in either field yields no radio, so null is returned.
                if ((destinationHigh > 0) && (destinationLow > 0))
                {
                    radio = new XBeeRadio(destinationHigh, destinationLow);
                }
            }
            catch (Exception exc)
            {
                // Parse errors, such as non-hex text or more than eight hex digits, are logged and
                // also yield null.
                TaltaTecTrace.LogException(exc, TaltaTecTrace.TraceMessageLevel.ERR, true);
            }

            return radio;
        }
    }
}
