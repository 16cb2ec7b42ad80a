namespace TaltaTec.Common
{
    using System;
    using System.IO;

    /// <summary>
    /// Settings the library reads; the program fills them from its own settings at start.
    /// </summary>
    public static class TaltaTecConfiguration
    {
        static TaltaTecConfiguration()
        {
            NominalPhaseToGroundVoltage = 7200;
            DocumentsDirPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "TaltaTec");
            LogfileDirPath = string.Empty;
        }

        /// <summary>Gets or sets the site's nominal phase-to-ground voltage, used for kVAR.</summary>
        public static double NominalPhaseToGroundVoltage { get; set; }

        /// <summary>Gets or sets a value indicating whether DeviceAudit writes its files.</summary>
        public static bool EnableAuditing { get; set; }

        /// <summary>Gets or sets the folder for the user's files (audit files go below it).</summary>
        public static string DocumentsDirPath { get; set; }

        /// <summary>Gets or sets the folder of the log files.</summary>
        public static string LogfileDirPath { get; set; }
    }
}
