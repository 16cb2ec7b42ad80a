namespace TaltaTec
{
    /// <summary>The recorder DNP3 serial port Xstick driver.</summary>
    public class DnpRecorderXStickSerialPortDevice : RecorderXStickSerialPortDevice
    {
        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the DnpRecorderXStickSerialPortDevice class.
        /// </summary>
        /// <param name="portName">
        /// The port name.
        /// </param>
        public DnpRecorderXStickSerialPortDevice(string portName)
            : base(portName, 57600)
        {
        }

        #endregion

        #region Public Properties

        /// <summary>Gets or sets a value indicating whether is open.</summary>
        public override bool IsOpen { get; set; }

        #endregion

        #region Public Methods and Operators

        /// <summary>Opens a serial port connection.</summary>
        public override void Open()
        {
            // Only the flag changes; the serial port is opened on demand by the radio operations
            // themselves.
            this.IsOpen = true;
        }

        /// <summary>Closes a serial port connection.</summary>
        public override void Close()
        {
            // Only the flag is cleared; the serial port itself is not touched here.
            this.IsOpen = false;
        }

        #endregion
    }
}
