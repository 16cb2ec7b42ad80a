/*
 * Runs the SLAP discovery against devices started from text descriptions, and checks how a radio's
 * instrument is remembered. PortsLock takes an operating-system file lock through libc and returns
 * a disposable that drops it. The discovery test holds that lock from starting the ports until
 * they are disposed. The second test takes no lock, since it only records and reads back
 * remembered radios.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using TaltaTec;
using Xunit;

// The discovery probes every listed serial port and the SLAP engine is one per process: no two tests at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TaltaTec.Tests
{
    /// <summary>
    /// A machine-wide lock for tests that probe the serial ports: the discovery opens every /dev/ttyUSB* listed, so two test
    /// runs on one machine would talk to each other's pseudo-terminals.
    /// </summary>
    internal static class PortsLock
    {
        /// <summary>
        /// The C library's open, flock and close are called directly, so the operating system holds
        /// the lock and other processes see it, not just this one.
        /// </summary>
        [DllImport("libc")] private static extern int open(string path, int flags, int mode);
        [DllImport("libc")] private static extern int flock(int fd, int operation);
        [DllImport("libc")] private static extern int close(int fd);

        public static IDisposable Take()
        {
            int fd = open("/tmp/taltatec-ports.lock", 0x42, 0x1B6);
            // The flock lock belongs to this open descriptor and lasts until the descriptor is
            // closed.
            flock(fd, 2);
            return new Releaser { Fd = fd };
        }

        private sealed class Releaser : IDisposable
        {
            public int Fd;

            public void Dispose()
            {
                // Closing the descriptor is what ends the flock lock; the lock file itself stays
                // in /tmp for the next run to open.
                close(this.Fd);
            }
        }
    }

    public class DiscoveryTests
    {
        [Fact]
        public void DiscoveryFindsStickAndRadiosAndResolvesRecorders()
        {
            using (PortsLock.Take())
            {
            // Each bracketed header starts a device and the key = value lines below it configure
            // that device; the number after slap-stick is the one the stick's port name ends with
            // below.
            var ports = DeviceStandIns.Program.Start(new[]
            {
                "[slap-stick 71]",
                "[slap-recorder 13A200 406E4FC4 VC1]", "type = 910", "handle = 7", "name = Feeder 9", "start = 2026-12-01 08:00:00", "reading = 120, 0.9",
                "[slap-recorder 13A200 406E5A11 AC1]", "type = 920", "handle = 8", "name = Tap 3", "start = 2026-12-01 08:00:00", "reading = 60",
            });
            try
            {
                var portManager = new SerialPortDeviceManager(null);
                portManager.AvailableDeviceTypes.Add(typeof(SlapRecorderXStickSerialPortDevice));
                var manager = new InstrumentManager(portManager);

                // Transports must be discovered before instruments: DiscoverInstruments then works
                // through the stick that DiscoverTransports found.
                manager.DiscoverTransports();
                var stick = portManager.Transports.OfType<SlapRecorderXStickSerialPortDevice>().Single(t => t.PortName == "/dev/ttyUSB71");
                manager.DiscoverInstruments(true);

                // Two recorder sections give two radios; the one whose section says type = 920
                // resolves to an AmcorderInstrument named from its name line.
                Assert.Equal(2, stick.RadioInstruments.Count);
                var tap = stick.RadioInstruments.Single(r => r.Radio.DestinationLow == 0x406E5A11);
                Assert.IsType<AmcorderInstrument>(tap.Instrument);
                Assert.Equal("Tap 3", tap.Instrument.Configuration.InstrumentName);
                Assert.Equal(2, stick.Instruments.Count);
            }
            finally
            {
                ports.ForEach(p => p.Dispose());
            }
            }
        }

        [Fact]
        public void RememberedRadioShowsItsRecorderBeforeItIsAskedAgain()
        {
            // No port behind this name: nothing can be asked, only remembered.
            var stick = new SlapRecorderXStickSerialPortDevice("/dev/ttyUSB-none");
            var configuration = new VarcorderInstrument.VarcorderConfiguration { InstrumentName = "Feeder 7" };
            // SynchRadioInstrumentDatabase records this radio's Varcorder with its configuration,
            // although no port exists to ask.
            new RadioInstrument(new VarcorderInstrument(stick, configuration), stick, new XBeeRadio(0x13A200, 0x40AA0001)).SynchRadioInstrumentDatabase();

            // Built with a null instrument, it picks up what was recorded for the same radio; a
            // radio differing only in its low address finds nothing, so its Instrument stays null.
            var again = new RadioInstrument(null, stick, new XBeeRadio(0x13A200, 0x40AA0001));

            Assert.IsType<VarcorderInstrument>(again.Instrument);
            Assert.Equal("Feeder 7", again.Instrument.Configuration.InstrumentName);
            Assert.Null(new RadioInstrument(null, stick, new XBeeRadio(0x13A200, 0x40AA0002)).Instrument);
        }
    }
}
