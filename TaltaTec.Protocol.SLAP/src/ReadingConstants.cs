/*
 * Holds shared limits, per-reading byte sizes and paired loop and total wait values for
 * configuration and reading transfers, as static fields that are not readonly, so any code can
 * change them process-wide.
 */
namespace TaltaTec.Protocol.SLAP
{
    public class ReadingConstants
    {
        public static uint MaxNumOfDownloadableReadings = 65536;
        public static uint BytesPerReading_Varcorder = 8;
        public static uint BytesPerReading_Amcorder = 2;

        public static int DownloadConfigurationLoopWait = 500;
        public static int DownloadConfigurationTotalWait = 30000;

        public static int UploadConfigurationLoopWait = 500;
        public static int UploadConfigurationTotalWait = 300000;

        public static int DownloadReadingsLoopWait = 50;
        public static int DownloadReadingsTotalWait = 300000;
    }
}
