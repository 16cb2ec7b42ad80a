/*
 * Wraps a SerialPort as a TaltaTecTransport that subclasses supply through the protected
 * TransportSerialPort setter. Open and Close first call the base transport and then open or drain
 * and close the port, so both layers move together. Port name, port number and the text from
 * ToString are all read from the current port, with fallbacks when there is none.
 */
using System;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using TaltaTec.Common;
using TaltaTec.Properties;

namespace TaltaTec
{
    public abstract class SerialPortDevice : TaltaTecTransport, IDisposable
    {
        public SerialPort TransportSerialPort { get; protected set; }

        public override bool IsOpen
        {
            // Open if either the base transport reports open or a port exists and is open; IsValid
            // is the same null check, so the port test needs both.
            get { return base.IsOpen || (TransportSerialPort != null && IsValid && TransportSerialPort.IsOpen); }
        }

        public string PortName
        {
            get
            {
                if (IsValid == false || TransportSerialPort == null)
                    return "COM Port";

                return TransportSerialPort.PortName;
            }
        }

        public bool IsValid { get { return TransportSerialPort != null; } }

        public Int32 ComPortNumber
        {
            get
            {
                int retNum = 0;
                // The trailing number of the name: "COM12" and "/dev/ttyUSB12" give 12. Names
                // without one, such as "COM" or the placeholder "COM Port", give 0.
                if (string.IsNullOrEmpty(PortName) == false &&
                    PortName.Length > 3 &&
                    char.IsDigit(PortName[PortName.Length - 1]))
                {
                    // For "COM12", TrimEnd strips the digits to "COM" (length 3), so Substring(3)
                    // yields "12" and the result is 12.
                    string portString = PortName.Substring(PortName.TrimEnd("0123456789".ToCharArray()).Length);
                    try
                    {
                        retNum = Convert.ToInt32(portString);
                    }
                    catch (Exception ex)
                    {
                        // A digit run too long for Int32 makes Convert throw; the error is logged
                        // and 0 is returned.
                        TaltaTecTrace.LogException(ex, TaltaTecTrace.TraceMessageLevel.ERR, true);
                    }
                }
                return retNum;
            }
        }

        #region IDispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The port is a managed object, so it is disposed only on the explicit Dispose path; the
        /// finalizer path releases nothing.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (TransportSerialPort != null)
                    TransportSerialPort.Dispose();
            }
        }

        ~SerialPortDevice()
        {
            Dispose(false);
        }

        #endregion

        #region Object Overload

        public override string ToString()
        {
            return string.IsNullOrEmpty(PortName)
                       ? base.ToString()
                       : string.Format(Resources.SerialPortDevice_Generic_Transport_Name, GetType(), PortName);
        }

        #endregion

        public override void Open()
        {
            // The base transport opens before the null check, so a missing port throws after the
            // base is already open.
            base.Open();
            if (TransportSerialPort == null)
                throw new TaltaTecUnexpectedNullValueException("TransportSerialPort");

            // Skipping an already open port keeps repeated Open calls from failing on
            // SerialPort.Open.
            if (TransportSerialPort.IsOpen == false)
                TransportSerialPort.Open();
        }

        public override void Close()
        {
            base.Close();
            if (TransportSerialPort == null)
                throw new TaltaTecUnexpectedNullValueException("TransportSerialPort");

            if (TransportSerialPort.IsOpen)
            {
                //If COM Driver Buffers don't get cleared before closing the port on WIN-7, the computer CPU load will sit at 100% until cleared.
                //http://social.msdn.microsoft.com/Forums/en-US/netfxnetcom/thread/cd969a35-c675-4f60-99df-d1ad7a794dd2
                Thread.Sleep(1);
                TransportSerialPort.ReadExisting();
                Thread.Sleep(1);

                // Close runs on a separate task, and the wait for it is bounded by the 3000 limit
                // passed to Utilities.WaitForTaskToComplete.
                Task closeSerialPortTask = Task.Factory.StartNew(TransportSerialPort.Close);
                Utilities.WaitForTaskToComplete(closeSerialPortTask, "closeSerialPortTask", 3000);
            }
        }
    }
}
