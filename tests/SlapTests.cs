using System;
using System.Linq;
using System.Threading;
using DeviceStandIns;
using TaltaTec.Protocol.SLAP;
using Xunit;

namespace TaltaTec.Tests
{
    public class SlapTests
    {
        private static SlapRecorderSetup Varcorder() => new SlapRecorderSetup
        {
            Type = 910, Handle = 1234, Name = "Feeder 7", Description = "North substation", LogInterval = 900, SampleInterval = 60,
            SyncStatus = 2, Firmware = "VC 8.1", LogStart = new DateTime(2026, 3, 1, 10, 0, 0),
            Amps = Enumerable.Range(0, 60).Select(i => 100.0 + i).ToList(),
            PowerFactors = Enumerable.Range(0, 60).Select(i => i % 2 == 0 ? 0.9 : -0.8).ToList()
        };

        private static short WaitDone(Main slap)
        {
            var end = DateTime.Now.AddSeconds(30);
            while (!slap.areCommunicationsCompleteRequest() && DateTime.Now < end) Thread.Sleep(20);
            return slap.getCommunicationStatusRequest();
        }

        [Fact]
        public void EngineDownloadsVarcorderReadings()
        {
            using (var pty = new PseudoTerminal(41))
            {
                var recorder = new SlapRecorderStandIn(Varcorder());
                recorder.ServeInBackground(pty);
                var slap = new Main();
                slap.setLogFilePath("/tmp/slaptry/slap.log");
                slap.initializeDocumentRequest();
                slap.SetUsingXBee(false);
                slap.setSerialPortRequest(41);
                Assert.Equal(1, slap.getCommunicationStatusRequest());
                slap.downloadDataRequest();
                Assert.Equal(1, WaitDone(slap));
                Assert.Equal("Feeder 7", slap.getNameRequest());
                Assert.Equal(480u, slap.getNumOfDownloadedRecordsRequest());
                Assert.Equal(159f, slap.getRecordFromRealRequest(8 * 59));
                Assert.Equal(-0.8f, slap.getRecordFromRealRequest(8 * 59 + 4));
                Assert.Equal(new DateTime(2026, 3, 1, 10, 15, 0), DateTime.FromOADate(slap.getTimeRequest(1)));
                slap.closeSerial();
            }
        }
    }
}
