using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using Xunit;

namespace TaltaTec.Tests
{
    public class OhmstikTests
    {
        [Theory]
        [InlineData("en-US")]
        [InlineData("de-DE")]
        public void FinalMeasurementsFromTheRadioBecomeCsvLines(string culture)
        {
            // On the tests' one UI thread: under Mono the first thread that makes a control receives every form's
            // posted calls (a BackgroundWorker's completion among them).
            ChartUi.Run(() =>
            {
                // No port behind this name: the stick probe fails and the Ohmstik is read from a stream instead.
                var ohmstik = new RadioOhmstikUi(new OhmstikXStickSerialPortDevice("/dev/ttyUSB-none"));
                string path = Path.GetTempFileName();
                var form = (RadioOhmstikForm)Activator.CreateInstance(
                    typeof(RadioOhmstikForm), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { ohmstik, path }, null);
                // Under a culture whose decimal separator is a comma the numbers keep their points.
                CultureInfo userCulture = CultureInfo.CurrentCulture;
                CultureInfo.CurrentCulture = new CultureInfo(culture);
                try
                {
                    // As the form subscribes once the connection is open.
                    var handler = typeof(RadioOhmstikForm).GetMethod("radioOhmStik_NewMeasurementFromDevice", BindingFlags.NonPublic | BindingFlags.Instance);
                    ohmstik.NewMeasurementFromDevice += (EventHandler)Delegate.CreateDelegate(typeof(EventHandler), form, handler);

                    ohmstik.ReadMessages(new MemoryStream(Encoding.ASCII.GetBytes(
                        "L,8,1,FF\r\nM,412.6,35.21,20261201101500,P\r\nM,413,35.17,20261201101502,F\r\nM,398.1,x,20261201101509,F\r\n")));

                    string[] lines = File.ReadAllLines(path);
                    var time = new DateTime(2026, 12, 1, 10, 15, 2);
                    Assert.Equal(4, lines.Length);
                    Assert.Equal("1,413,35.17," + time.ToShortDateString() + "," + time.ToLongTimeString() + ",,,,,,,,", lines[3]);
                    Assert.Equal(8, ohmstik.RemoteLcdBitmap.Width);
                }
                finally
                {
                    CultureInfo.CurrentCulture = userCulture;
                    form.Dispose();
                    File.Delete(path);
                }
            });
        }
    }
}
