/*
 * Recorder XStick device that fixes the baud rate at 115200; all other behavior comes from its
 * base.
 */
namespace TaltaTec {
    public class SlapRecorderXStickSerialPortDevice : RecorderXStickSerialPortDevice {
        public SlapRecorderXStickSerialPortDevice(string portName)
            : base(portName, 115200) {
        }
    }
}
