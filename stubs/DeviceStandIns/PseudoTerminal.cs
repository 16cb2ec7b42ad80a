// Pseudo-terminal pair for the device stand-ins: the stand-in holds the master side; the slave is linked as /dev/ttyUSB<N> for the program to open.
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace DeviceStandIns
{
    /// <summary>
    /// A pty pair whose slave is linked as /dev/ttyUSB&lt;N&gt; (listed by SerialPort.GetPortNames under Mono).
    /// The slave is also held open here in raw mode, so reads on the master do not fail while the program has the
    /// port closed. Opening it from Mono's SerialPort needs the ptyshim (LD_PRELOAD).
    /// </summary>
    public sealed class PseudoTerminal : IDisposable
    {
        private const int O_RDWR = 2, O_NOCTTY = 0x100, POLLIN = 1, TCSANOW = 0, CSTOPB = 0x40;

        [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
        [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
        [DllImport("libc")] private static extern IntPtr ptsname(int fd);
        [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
        [DllImport("libc")] private static extern int close(int fd);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)] private static extern int poll(ref PollFd fds, uint nfds, int timeout);
        [DllImport("libc", SetLastError = true)] private static extern int symlink(string target, string link);
        [DllImport("libc")] private static extern int unlink(string path);
        [DllImport("libc")] private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc")] private static extern int tcsetattr(int fd, int action, byte[] termios);
        [DllImport("libc")] private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc")] private static extern uint cfgetospeed(byte[] termios);

        [StructLayout(LayoutKind.Sequential)]
        private struct PollFd
        {
            public int fd;
            public short events;
            public short revents;
        }

        private int master = -1, slave = -1;
        private readonly object writeLock = new object();

        /// <summary>The port number N of /dev/ttyUSB&lt;N&gt;.</summary>
        public int PortNumber { get; }
        public string SlavePath { get; }
        public string LinkPath { get; }
        public bool IsClosed => master < 0;

        public PseudoTerminal(int portNumber)
        {
            PortNumber = portNumber;
            master = posix_openpt(O_RDWR | O_NOCTTY);
            if (master < 0 || grantpt(master) != 0 || unlockpt(master) != 0)
            {
                throw new IOException("cannot open a pseudo-terminal: errno " + Marshal.GetLastWin32Error());
            }
            SlavePath = Marshal.PtrToStringAnsi(ptsname(master));
            slave = open(SlavePath, O_RDWR | O_NOCTTY);
            var termios = new byte[64];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, TCSANOW, termios);
            LinkPath = "/dev/ttyUSB" + portNumber;
            unlink(LinkPath);
            if (symlink(SlavePath, LinkPath) != 0)
            {
                Dispose();
                throw new IOException("cannot link " + LinkPath + ": errno " + Marshal.GetLastWin32Error());
            }
        }

        /// <summary>Waits up to timeoutMs for bytes from the program.</summary>
        /// <returns>the number of bytes read, 0 on timeout, -1 once closed</returns>
        public int Read(byte[] buffer, int timeoutMs)
        {
            var fd = master;
            if (fd < 0)
            {
                return -1;
            }
            var pollFd = new PollFd { fd = fd, events = POLLIN };
            if (poll(ref pollFd, 1, timeoutMs) <= 0 || (pollFd.revents & POLLIN) == 0 || master < 0)
            {
                return master < 0 ? -1 : 0;
            }
            var n = (int)read(fd, buffer, (IntPtr)buffer.Length);
            return n < 0 ? (master < 0 ? -1 : 0) : n;
        }

        public void Write(byte[] data, int offset, int count)
        {
            lock (writeLock)
            {
                var chunk = new byte[count];
                Array.Copy(data, offset, chunk, 0, count);
                var done = 0;
                while (done < count && master >= 0)
                {
                    var rest = new byte[count - done];
                    Array.Copy(chunk, done, rest, 0, rest.Length);
                    var n = (int)write(master, rest, (IntPtr)rest.Length);
                    if (n <= 0)
                    {
                        throw new IOException("pty write failed: errno " + Marshal.GetLastWin32Error());
                    }
                    done += n;
                }
            }
        }

        /// <summary>The baud rate the program set on its end (0 if unknown).</summary>
        public int BaudRate
        {
            get
            {
                var termios = new byte[64];
                if (slave < 0 || tcgetattr(slave, termios) != 0)
                {
                    return 0;
                }
                switch (cfgetospeed(termios))
                {
                    case 12: return 4800;
                    case 13: return 9600;
                    case 14: return 19200;
                    case 15: return 38400;
                    case 0x1001: return 57600;
                    case 0x1002: return 115200;
                    default: return 0;
                }
            }
        }

        /// <summary>Whether the program set two stop bits on its end.</summary>
        public bool TwoStopBits
        {
            get
            {
                var termios = new byte[64];
                return slave >= 0 && tcgetattr(slave, termios) == 0 && (BitConverter.ToUInt32(termios, 8) & CSTOPB) != 0;
            }
        }

        /// <summary>Removes the link and closes both ends.</summary>
        public void Dispose()
        {
            if (LinkPath != null)
            {
                unlink(LinkPath);
            }
            var fd = master;
            master = -1;
            if (fd >= 0)
            {
                close(fd);
            }
            if (slave >= 0)
            {
                close(slave);
                slave = -1;
            }
        }
    }
}
