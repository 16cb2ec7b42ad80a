using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using TaltaTec.Common;


namespace TaltaTec
{
    /// <summary>
    /// Object to assist in writing audit logs
    /// </summary>
    public class DeviceAudit
    {
        /// <summary>
        /// Joins CSV fields with no quoting or escaping, so a value that itself holds a comma or
        /// line break shifts the columns of that row.
        /// </summary>
        const string Delimiter = ",";


        const string SubFolderName = "AUDIT";
        const string DataFileName  = "data.csv";
        const string InfoFileName  = "info.txt";

        string FolderPath       {get; set;}
        /// <summary>
        /// Read-only and set once in the constructor, so a change to the configured documents path
        /// only affects audit objects created after it.
        /// </summary>
        string TopLevelLogfileDirPath { get; }
        string SubfolderPath    {get; set;}
        string AuditFolderPath  {get; set;}
        string DataFilePath     {get; set;}
        string InfoFilePath     {get; set;}

        string DeviceSerial     {get; set;}
        string DeviceName       {get; set;}
        string OperationIdentifier { get; set;}

        public bool SessionIsOpen { get; private set; }
        public bool HasHeader { get; private set; }
        public bool HasFirstLine { get; private set; }


        //------------------------------------------------------------------------------
        //                         DeviceAudit
        //------------------------------------------------------------------------------
        /// <summary>DeviceAudit Constructor</summary>
        //------------------------------------------------------------------------------
        public DeviceAudit()
        {
            // The directory is not created here. CreateAuditFolder creates it on the first
            // OpenSession.
            TopLevelLogfileDirPath = TaltaTecConfiguration.DocumentsDirPath;
        }



        //------------------------------------------------------------------------------
        //                         OpenSession
        //------------------------------------------------------------------------------
        /// <summary>
        ///   Create necessary directories and files.
        ///   Write session-based data to the info file.
        ///   Prepare to receive data to be written to the data file.
        /// </summary>
        /// <param name="deviceSerial">the serial number of the device</param>
        /// <param name="operationIdentifier">the calibration procedure, e.g. azel, or the test number, e.g. 5000-1</param>
        //------------------------------------------------------------------------------
        public void OpenSession(string deviceSerial, string deviceName, string operationIdentifier)
        {
            // Every public entry point returns early when auditing is disabled, so callers never
            // need to check the setting and no folders or files are created.
            if (!TaltaTecConfiguration.EnableAuditing)
                return;

            // One object handles one session at a time. CloseSession must run before the next
            // OpenSession.
            if (SessionIsOpen)
                throw new TaltaTecException("Session already open");

            // Set before the folders and files are created, so if CreateAuditFolder or the header
            // write throws, the object still counts as open and a retry of OpenSession will throw.
            SessionIsOpen = true;

            // Placeholders keep the folder name and info lines from being empty when no serial,
            // name or operation is given.
            if(string.IsNullOrWhiteSpace(deviceSerial))
                deviceSerial = "UNKNOWN_SERIAL";

            if(string.IsNullOrWhiteSpace(deviceName))
                deviceName = "UNKNOWN_NAME";

            if(string.IsNullOrWhiteSpace(operationIdentifier))
                operationIdentifier = "UNKNOWN_OPERATION";


            DeviceSerial = deviceSerial;
            DeviceName   = deviceName;
            OperationIdentifier = operationIdentifier;


            // The folders must exist and InfoFilePath and DataFilePath must be set before the
            // header is written to them.
            CreateAuditFolder();

            WriteInfoFileHeader();
        }


        //------------------------------------------------------------------------------
        //                         CloseSession
        //------------------------------------------------------------------------------
        /// <summary>
        /// Close the data file.  Update info file.
        /// </summary>
        //------------------------------------------------------------------------------
        public void CloseSession()
        {
            if (!TaltaTecConfiguration.EnableAuditing)
                return;

            // Closing twice throws, and so does closing when OpenSession returned early because
            // auditing was off when it ran but is on now.
            if (!SessionIsOpen)
                throw new TaltaTecException("Session is not open");

            // The footer goes in before the flag is cleared, because after that the session counts
            // as closed.
            WriteInfoFileFooter();

            // HasHeader and HasFirstLine are not reset here. If the object is reused, the next
            // session's first data line starts with a line break.
            SessionIsOpen = false;
        }




        //------------------------------------------------------------------------------
        //                         WriteInfoAndTrace
        //------------------------------------------------------------------------------
        /// <summary>
        /// This method has the convenience of writing informational 
        /// information to the Info file (info.txt) AND to the Trace file.
        /// </summary>
        /// <param name="s">string to write</param>
        /// <param name="messageLevel">Level of the message written to the file.  
        ///     Leave this blank/default for important or mandatory messages.
        /// </param>
        //------------------------------------------------------------------------------
        public void WriteInfoAndTrace(string s, TaltaTecTrace.TraceMessageLevel messageLevel = TaltaTecTrace.TraceMessageLevel.DBG)
        {
            if (!TaltaTecConfiguration.EnableAuditing)
                return;

            WriteInfoLines(s);
            // The trace message level applies only to the trace output. The info file always gets
            // the line.
            TaltaTecTrace.WriteTrace(s, messageLevel, 3);
        }




        //------------------------------------------------------------------------------
        //                         WriteDataHeader
        //------------------------------------------------------------------------------
        /// <summary>
        ///   Writes a CSV header (column names) to the data file.  
        /// </summary>
        /// <param name="values">values (column names) to write on the header line</param>
        //------------------------------------------------------------------------------
        public void WriteDataHeader(params string[] values)
        {
            if (!TaltaTecConfiguration.EnableAuditing)
                return;

            // Nothing here stops a second header, or a header written after data lines. The flag
            // is set before the write, so it is true even if the write then throws.
            HasHeader = true;

            WriteDataLines(values);
        }


        //------------------------------------------------------------------------------
        //                         WriteDataLines
        //------------------------------------------------------------------------------
        /// <summary>
        ///   Writes data (one comma delimited line) to the data file
        /// </summary>
        /// <param name="values">values (column data) to write on the line</param>
        //------------------------------------------------------------------------------
        public void WriteDataLines(params string[] values)
        {
            if(!TaltaTecConfiguration.EnableAuditing)
                return;

            // The whole values array becomes one line. For example, ("a","b","c") gives "a,b,c".
            string s = FormatCsvLine(values);

            WriteCsvLines(s);
        }


        //------------------------------------------------------------------------------
        //                         WriteInfoLines
        //------------------------------------------------------------------------------
        /// <summary>
        ///   Writes one or more lines of data to the info file
        /// </summary>
        /// <param name="values">lines to write to the info file</param>
        //------------------------------------------------------------------------------
        public void WriteInfoLines(params string[] values)
        {
            if (!TaltaTecConfiguration.EnableAuditing)
                return;

            if (!SessionIsOpen)
                throw new TaltaTecException("Session is not open");

            // Each value goes on its own line. AppendAllLines adds a line break after every value,
            // including the last one.
            File.AppendAllLines(InfoFilePath, values);
        }

        //------------------------------------------------------------------------------
        //                         WriteInfoFileHeader
        //------------------------------------------------------------------------------
        /// <summary>
        /// Writes general system information and other important information 
        /// pertaining to the operation.
        /// </summary>
        //------------------------------------------------------------------------------
        void WriteInfoFileHeader()
        {
            // An unset environment variable is turned into an empty string so the info lines show
            // nothing instead of failing.
            var ProcessorArchitecture = Utilities.GetStringOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_ARCHITECTURE"));
            var ProcessorIdentifier   = Utilities.GetStringOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_IDENTIFIER"));
            var ProcessorLevel        = Utilities.GetStringOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_LEVEL"));
            var ProcessorRevision     = Utilities.GetStringOrEmpty(Environment.GetEnvironmentVariable("PROCESSOR_REVISION"));

            // Appends rather than overwrites. A fresh session normally gets a new timestamped
            // folder, so the file starts empty.
            File.AppendAllLines(InfoFilePath, new[]
            {
                // Information Included in Every Info File
                "------------------------------------------------------------------------",
                string.Format("File Created:     {0} ({1})", Utilities.GetStandardizedTimestamp(),Utilities.GetTimeZoneName()),
                string.Format("Info File:        {0}", InfoFilePath),
                string.Format("Data File:        {0}", DataFilePath),
                
                string.Format("User:             {0}", Environment.UserName),
                string.Format("Machine Name:     {0}", Environment.MachineName),
                string.Format("Domain:           {0}", Environment.UserDomainName),
                string.Format("Processor Count:  {0}", Environment.ProcessorCount),
                string.Format("Processor Type:   {0}", ProcessorArchitecture), 
                string.Format("Processor ID:     {0}", ProcessorIdentifier),    
                string.Format("Processor Level:  {0}", ProcessorLevel),         
                string.Format("Processor Rev:    {0}", ProcessorRevision),      
                string.Format("Drive Count:      {0}", Environment.GetLogicalDrives().Length),
                string.Format("OS Version:       {0}{1}", Environment.OSVersion, (Environment.Is64BitOperatingSystem ? " (64bit)":"(32bit)")),
                Environment.NewLine + string.Format("START SESSION:    {0}", Utilities.GetStandardizedTimestamp()),
                string.Format("DEVICE SERIAL:    {0}",DeviceSerial),
                string.Format("DEVICE NAME:      {0}",DeviceName),
                string.Format("OPERATION:        {0}",OperationIdentifier),
                "------------------------------------------------------------------------",

                // Information Specific to this file
                Environment.NewLine,
            });
        }



        //------------------------------------------------------------------------------
        //                         WriteInfoFileFooter
        //------------------------------------------------------------------------------
        /// <summary>
        /// Write summary information at the end of the file.
        /// </summary>
        //------------------------------------------------------------------------------
        void WriteInfoFileFooter()
        {
            // The leading NewLine leaves a blank line between the session lines and the closing
            // separator.
            File.AppendAllLines(InfoFilePath, new[]
            {
                Environment.NewLine +"------------------------------------------------------------------------",
                string.Format("END SESSION:      {0}", Utilities.GetStandardizedTimestamp()),
            });
        }


        //------------------------------------------------------------------------------
        //                         FormatCsvLine
        //------------------------------------------------------------------------------
        /// <summary>
        ///   Write multiple terms as a comma delimited line
        /// </summary>
        /// <param name="values">strings to write as a comma delimited line</param>
        /// <returns>string</returns>
        //------------------------------------------------------------------------------
        static string FormatCsvLine(params string[] values)
        {
            var sb = new StringBuilder();

            // A zero-length array gives an empty string, which still becomes its own row in the
            // data file.
            for (var i = 0; i < values.Length; i++)
            {
                if (i > 0)
                    sb.Append(Delimiter);

                sb.Append(values[i]);
            }

            return sb.ToString();
        }



        //------------------------------------------------------------------------------
        //                         WriteCsvLines
        //------------------------------------------------------------------------------
        /// <summary>
        ///   Write one or more lines of CSV data.  Each item in the params array 
        ///   will be its own line.
        /// </summary>
        /// <param name="values">lines of csv data to write to file</param>
        //------------------------------------------------------------------------------
        void WriteCsvLines(params string[] values)
        {
            // Writing data before OpenSession, or after CloseSession, throws instead of writing to
            // a null path.
            if (!SessionIsOpen)
                throw new TaltaTecException("Session is not open");

            foreach (var value in values)
            {
                // The line break goes before every line except the first. This way the data file
                // never ends with a trailing newline.
                if (HasFirstLine)
                    File.AppendAllText(DataFilePath, Environment.NewLine);             

                File.AppendAllText(DataFilePath, value);

                // Set after the first successful write, so a failed write does not add a line
                // break in front of the next one.
                HasFirstLine = true;
            }
        }


        //------------------------------------------------------------------------------
        //                         CreateAuditFolder
        //------------------------------------------------------------------------------
        /// <summary>
        ///   Create AUDIT folder within the current layer.
        /// </summary>
        //------------------------------------------------------------------------------
        void CreateAuditFolder()
        {
            // CreateDirectory also builds any missing parent folders. The existence checks here
            // skip the call when it is not needed.
            if (!Directory.Exists(TopLevelLogfileDirPath))
                Directory.CreateDirectory(TopLevelLogfileDirPath);

            FolderPath = Path.Combine(TopLevelLogfileDirPath, SubFolderName);

            if (!Directory.Exists(FolderPath))
                Directory.CreateDirectory(FolderPath);


            // A serial made only of invalid characters cleans down to an empty string.
            // Path.Combine then returns FolderPath, and the sessions land directly in AUDIT.
            var cleanSerial = CleanStringForFileSystem(DeviceSerial);

            SubfolderPath = Path.Combine(FolderPath, cleanSerial);

            if (!Directory.Exists(SubfolderPath))
                Directory.CreateDirectory(SubfolderPath);



            // create subfolder using current time and date and operation identifier
            string subFolderName = Utilities.GetStandardizedTimestamp();
            // The timestamp comes first in the name so that session folders for one serial sort in
            // time order.
            subFolderName = subFolderName + "_" + OperationIdentifier;

            // Cleaned after joining, because both the timestamp and the operation identifier may
            // hold characters that cannot appear in a folder name.
            subFolderName = CleanStringForFileSystem(subFolderName);

            AuditFolderPath = Path.Combine(SubfolderPath, subFolderName);

            // Two sessions that get the same timestamp and operation share one folder and append
            // to the same files.
            if (!Directory.Exists(AuditFolderPath))
                Directory.CreateDirectory(AuditFolderPath);


            // create full name of .csv file and '.info'/README file
            DataFilePath = Path.Combine(AuditFolderPath, DataFileName);
            // The file names are fixed, so each session folder holds exactly one data file and one
            // info file.
            InfoFilePath = Path.Combine(AuditFolderPath, InfoFileName);
        }


        //------------------------------------------------------------------------------
        //                         CleanStringForFileSystem
        //------------------------------------------------------------------------------
        /// <summary>
        ///   Remove invalid characters from the string.  
        /// </summary>
        /// <param name="s">string to clean</param>
        /// <returns>clean string.  Returns empty string if s is null or empty</returns>
        //------------------------------------------------------------------------------
        static string CleanStringForFileSystem(string s)
        {
            // A whitespace-only string also returns empty, not just null or empty.
            if (string.IsNullOrWhiteSpace(s))
                return string.Empty;


            // Both character sets are combined, and any duplicates between them make no difference
            // inside a character class.
            var invalidChars = new string(Path.GetInvalidFileNameChars()) +
                               new string(Path.GetInvalidPathChars());

            // Regex.Escape does not escape ']', but neither character set includes it, so the
            // class stays well formed.
            var regex = new Regex(string.Format("[{0}]",Regex.Escape(invalidChars)));

            return regex.Replace(s, string.Empty);
        }
    }
}
