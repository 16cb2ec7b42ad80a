/*
 * Fills in the TMS partial methods that RadioInstrument declares: one downloads a configuration
 * over the stick, the other builds a TmsInstrument from it.
 */
namespace TaltaTec
{
    public partial class RadioInstrument
    {
        static partial void DownloadTmsInstrument(RecorderXStickSerialPortDevice transport, ref RecorderInstrument instrument)
        {
            TmsInstrumentFrom(transport, TmsInstrument.DownloadConfiguration(transport), ref instrument);
        }

        static partial void TmsInstrumentFrom(RecorderXStickSerialPortDevice transport, RecorderInstrument.RecorderConfiguration configuration, ref RecorderInstrument instrument)
        {
            var tmsConfiguration = configuration as TmsInstrument.TmsConfiguration;
            // A non-TMS or null configuration leaves instrument unchanged, so callers that pass
            // null get null back.
            if (tmsConfiguration != null)
            {
                instrument = new TmsInstrument(transport, tmsConfiguration);
            }
        }
    }
}
