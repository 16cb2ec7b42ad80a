/*
 * On Windows NT platforms, opens the named COM port directly through Win32, clears any pending
 * line error, reads the port's DCB, clears one bit of its flags and writes the DCB back. On other
 * platforms it returns at once. The steps run in that order on one handle, which the using block
 * closes on every path. Each failing call throws, carrying the Win32 error code from
 * Marshal.GetLastWin32Error, so a caller sees either a fully applied change or an exception.
 */
namespace TaltaTec
{
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Runtime.InteropServices;

    using Microsoft.Win32.SafeHandles;

    /// <summary>
    /// Clears the Windows serial driver's abort-on-error flag (fAbortOnError in the port's DCB),
    /// which otherwise makes every read fail after a line error until it is cleared. Off Windows
    /// there is no such flag, and this does nothing.
    /// </summary>
    internal static class SerialPortFixer
    {
        private const int DcbFlagAbortOnError = 14;
        private const uint GenericRead = 0x80000000;
        private const uint GenericWrite = 0x40000000;
        private const uint OpenExisting = 3;

        public static void Execute(string portName)
        {
            // Any platform other than Win32NT skips all the kernel32 calls below, so none of them
            // is reached off Windows.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                return;
            }

            // Null, empty and any name not starting with "COM" in any case throw here; for example
            // "com3" passes and "/dev/ttyS0" throws.
            if (string.IsNullOrEmpty(portName) || !portName.StartsWith("COM", StringComparison.OrdinalIgnoreCase))
            {
                throw new ArgumentException("Invalid serial port: " + portName, "portName");
            }

            using (var handle = CreateFile(@"\\.\" + portName, GenericRead | GenericWrite, 0, IntPtr.Zero, OpenExisting, 0, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                {
                    throw new IOException("Can't open " + portName, new Win32Exception(Marshal.GetLastWin32Error()));
                }

                int errors;
                ComStat comStat;
                // Clears the driver's error state before the DCB is changed. The returned error
                // bits and queue counts are not used afterwards.
                if (!ClearCommError(handle, out errors, out comStat))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                var dcb = new Dcb();
                // GetCommState expects DcbLength to hold the struct size. With the sequential
                // layout of Dcb that is 4+4+4 + 2+2+2 + 8×1 + 2 = 28 bytes.
                dcb.DcbLength = (uint)Marshal.SizeOf(dcb);
                if (!GetCommState(handle, ref dcb))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                // Read-modify-write: only bit 14 is cleared, and every other setting read by
                // GetCommState is written back unchanged.
                dcb.Flags &= ~(1u << DcbFlagAbortOnError);
                if (!SetCommState(handle, ref dcb))
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }
            }
        }

        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, int shareMode, IntPtr securityAttributes, uint creationDisposition, int flagsAndAttributes, IntPtr templateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool ClearCommError(SafeFileHandle file, out int errors, out ComStat stat);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool GetCommState(SafeFileHandle file, ref Dcb dcb);

        [DllImport("kernel32.dll", SetLastError = true)]
        private static extern bool SetCommState(SafeFileHandle file, ref Dcb dcb);

        /// <summary>
        /// Mirrors COMSTAT: the Win32 bit fields are packed into Flags, ahead of the two queue
        /// counts.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct ComStat
        {
            public uint Flags;
            public uint InQueue;
            public uint OutQueue;
        }

        /// <summary>
        /// Field order and sizes follow the Win32 DCB, and all of its bit fields share the single
        /// Flags word.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct Dcb
        {
            public uint DcbLength;
            public uint BaudRate;
            public uint Flags;
            public ushort Reserved;
            public ushort XonLim;
            public ushort XoffLim;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public byte XonChar;
            public byte XoffChar;
            public byte ErrorChar;
            public byte EofChar;
            public byte EvtChar;
            public ushort Reserved1;
        }
    }
}
