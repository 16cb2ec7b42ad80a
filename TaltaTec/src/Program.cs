/*
 * Starts the desktop application and handles process-wide setup and teardown around its main
 * window. Main enforces a single running instance, hooks unhandled-exception logging and shows a
 * splash form. It then opens the log files, loads settings, applies the Telerik theme and builds
 * InstrumentDisplayForm, and only after that runs the message loop. On a normal exit it saves
 * settings, then closes, zips and deletes the logs. The known-radio list round-trips through
 * settings as a base64 BinaryFormatter blob, and the version, build string and build date are
 * computed once and cached in static fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading;
using System.Windows.Forms;
using TaltaTec.Common;
using TaltaTec.Properties;
using Telerik.WinControls;
using Telerik.WinControls.Themes;
using Telerik.WinControls.Zip;
using Telerik.WinControls.Zip.Extensions;
using Path = System.IO.Path;

#pragma warning disable 1591

namespace TaltaTec
{
    /// <summary>
    /// Holds static state shared by startup, shutdown and the error handlers; the log paths set by
    /// OpenLogFiles are read again by CloseLogFiles at exit.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Theme assemblies are located and loaded by this prefix; it is also stripped from file
        /// names to get the bare theme name.
        /// </summary>
        private const string ThemeAssemblyPrefix = "Telerik.WinControls.Themes.";

        /// <summary>
        /// Kept so CloseLogFiles can flush and close the same listener that OpenLogFiles added to
        /// Trace.Listeners.
        /// </summary>
        private static TextWriterTraceListener _textFileTraceListener;
        private static string _buildString;
        private static Version _applicationVersion;
        private static DateTime? _buildDate;
        /// <summary>
        /// Once set by LogException it stays true, so only the first unhandled exception of the
        /// process is written to the log.
        /// </summary>
        private static bool _unhandledExceptionHandled;

        /// <summary>
        /// Set in Main from the TransportsToLoad setting; when true, Main runs the licence check
        /// before the main window is shown.
        /// </summary>
        public static bool SteelheadOnly { get; set; }
        public static bool RadioOhmstikOnly { get; set; }
        public static bool Activated { get; set; }
        /// <summary>
        /// Both paths stay null if OpenLogFiles fails before assigning them, and ZipLogFile then
        /// returns without doing anything.
        /// </summary>
        public static string SlapLogfilePath { get; private set; }
        public static string LogfilePath { get; private set; }

        /// <summary>
        ///     The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // make sure only one copy of this is running...
            if (!SingleInstance.Start())
            {
                // show the first instance and exit
                SingleInstance.ShowFirstInstance();
                // A second copy returns here before any handlers, logs or settings are touched, so
                // the first instance's files are left alone.
                return;
            }

            // catch all unhandled exceptions
            Application.ThreadException += Application_ThreadException;
            // Both handlers end in LogException, which records only the first exception that
            // reaches either of them.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            // Visual styles and text rendering must be set before the first form is created, which
            // is why the splash form comes after them.
            Utilities.SetThreadName(Thread.CurrentThread, "MAIN UI");

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            try
            {
                // create the splash screen and show it (note the non-blocking show()
                var splashForm = new SplashForm();
                // Show does not block, so the splash stays visible while the slower setup below
                // runs.
                splashForm.Show();

                // create main application form (note: if this constructor fails, we'll notify the user and kill the app)
                InstrumentDisplayForm mainAppForm;
                try
                {
                    // The order matters: logs open first so later steps can trace, settings load
                    // before the theme and flags read Settings.Default, and the main form is built
                    // last.
                    OpenLogFiles();

                    LoadSettings();
                    SetApplicationTheme(Settings.Default.TelerikThemeName);
                    // True only when exactly one transport is listed and it is that name; an empty
                    // list or two transports gives false.
                    SteelheadOnly = (Settings.Default.TransportsToLoad.Count == 1) &&
                                    (Settings.Default.TransportsToLoad.Contains("DnpRecorderXStickSerialPortDevice"));
                    RadioOhmstikOnly = Settings.Default.RadioOhmstikOnly;

                    mainAppForm = new InstrumentDisplayForm();
                }
                catch (Exception ex)
                {
                    var errorForm = new CriticalErrorForm(ex);
                    errorForm.ShowDialog();

                    // Rethrowing after the dialog skips Application.Run; the outer catch logs the
                    // message and the finally still releases the single-instance hold.
                    throw;
                }

                if (SteelheadOnly)
                {
                    // Runs after the main form exists but before the splash closes and the message
                    // loop starts.
                    TaltaTecLicenser.Check(null);
                }

                // close the splash form before showing the main analysis form
                splashForm.Close();

                // run the main application on the main thread
                Application.Run(mainAppForm);

                // Reached only when Application.Run returns normally, so an exception during
                // startup means settings are not saved and the logs are not zipped.
                SaveSettings();
                CloseLogFiles();
            }
            catch (Exception ex)
            {
                // Only the message goes to the trace, not the stack; it still goes out through the
                // listener when the logs were never closed.
                TaltaTecTrace.TraceWriteLine($"Exception in Main(): {ex.Message}");
            }
            finally
            {
                // In finally so the single-instance hold is released on both normal and failed
                // exits.
                SingleInstance.Stop();
            }
        }

        /// <summary>
        /// Returns theme names sorted alphabetically, taken from theme assembly files in the
        /// current working directory rather than the executable's folder.
        /// </summary>
        public static List<string> GetAvailableThemes()
        {
            var currentDirectory = new DirectoryInfo(Directory.GetCurrentDirectory());

            var availableThemes = new List<string>();

            // For example, a file Telerik.WinControls.Themes.Office2010Blue.dll becomes
            // "Office2010Blue" once the extension is removed and the prefix length is cut off.
            foreach (FileInfo plugin in currentDirectory.GetFiles("Telerik.WinControls.Themes.*"))
            {
                //Since these are C# assemblies, the name of the .dll has to also 
                //be the name of 1 of the 9 namespaces defined within the .dll, otherwise it won't load
                string themeName = Path.GetFileNameWithoutExtension(plugin.FullName).Substring(ThemeAssemblyPrefix.Length);
                availableThemes.Add(themeName);
            }
            availableThemes.Sort();
            return availableThemes;
        }

        /// <summary>
        /// Expects a bare name such as one from GetAvailableThemes; it loads the assembly with the
        /// prefix added and creates its type whose name ends in "Theme".
        /// </summary>
        public static void SetApplicationTheme(string themeName)
        {
            try
            {
                string assemblyName = ThemeAssemblyPrefix + themeName;
                string typeName = assemblyName + "Theme";
                Assembly assembly = Assembly.Load(assemblyName);
                // The instance is created only for its side effects; it is not stored anywhere.
                object obj = assembly.CreateInstance(typeName);

                // Reached only when loading and creation do not throw; on any failure the current
                // theme is kept and nothing is reported.
                ThemeResolutionService.ApplicationThemeName = themeName;
            }
            catch
            {
                //Ignore plugins that does no exist.
            }
        }


        #region LoadSettings

        /// <summary>
        /// Builds Documents\&lt;main folder&gt;\&lt;log folder&gt;\&lt;build string&gt; and creates
        /// each level that is missing, then opens the main and SLAP log files inside it.
        /// </summary>
        private static void OpenLogFiles()
        {
            // start by clearing the logfile path just in case we're consuming too much
            // processing power opening/writing the logfile
            TaltaTecConfiguration.LogfileDirPath = string.Empty;

            // Any failure here is traced and swallowed, so startup continues even when no log
            // directory or listener exists.
            try
            {
                // make sure our documents directory exists
                TaltaTecConfiguration.DocumentsDirPath = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal), Resources.Common_MainDocumentsFolderName);
                if(!Directory.Exists(TaltaTecConfiguration.DocumentsDirPath))
                {
                    Directory.CreateDirectory(TaltaTecConfiguration.DocumentsDirPath);
                }

                // make sure our logfile directory exists
                TaltaTecConfiguration.LogfileDirPath = Path.Combine(TaltaTecConfiguration.DocumentsDirPath,
                    Resources.Common_MainLogFolderName);
                if(!Directory.Exists(TaltaTecConfiguration.LogfileDirPath))
                {
                    Directory.CreateDirectory(TaltaTecConfiguration.LogfileDirPath);
                }

                // add the build as sub-folder to keep our logfiles organized...
                string specialDirName = GetCurrentAssemblyBuildString();
                // The build string contains spaces and parentheses, so it is passed through
                // CleanFileName before being used as a directory name.
                specialDirName = Utilities.CleanFileName(specialDirName);
                TaltaTecConfiguration.LogfileDirPath = Path.Combine(TaltaTecConfiguration.LogfileDirPath, specialDirName);
                if(!Directory.Exists(TaltaTecConfiguration.LogfileDirPath))
                {
                    Directory.CreateDirectory(TaltaTecConfiguration.LogfileDirPath);
                }

                // One shared tick value gives the MAIN and SLAP files the same stamp, so the pair
                // from one run can be matched, and each run gets new file names.
                long ticks = DateTime.Now.Ticks;
                string logFileBasePath = Path.Combine(TaltaTecConfiguration.LogfileDirPath, Settings.Default.ApplicationName);
                // For example, with an application name App and ticks 123, the files become
                // App.123.SLAP.<log file name> and App.123.MAIN.<log file name>.
                SlapLogfilePath = $"{logFileBasePath}.{ticks}.SLAP.{Resources.Common_MainLogFileName}";
                LogfilePath = $"{logFileBasePath}.{ticks}.MAIN.{Resources.Common_MainLogFileName}";

                // add header to logfile for easier identification...
                AddLogFileHeader(LogfilePath);

                // make sure that we capture SLAP protocol logfile events
                new Protocol.SLAP.Main().setLogFilePath(SlapLogfilePath);

                // make sure that we capture System.Diagnostics.Trace calls
                _textFileTraceListener = new LogFileTraceListener(LogfilePath);
                // From here on, every Trace write also lands in the MAIN file through
                // LogFileTraceListener's prefixing rules.
                Trace.Listeners.Add(_textFileTraceListener);
                // AutoFlush writes each trace line to disk at once, so the file keeps its content
                // even if the process dies without reaching CloseLogFiles.
                Trace.AutoFlush = true;

                // indicate that we're starting...
                WriteStartEndTag(true);
            }
            catch(Exception ex)
            {
                TaltaTecTrace.TraceWriteLine($"Exception in Main() setting up log file: {ex}");
            }
        }

        /// <summary>
        ///     Adds headers (typically empty strings) from the trace output (typically from UnitTests).
        ///     This makes it easier to distinguish separate trace outputs in the logfile (e.g. test fixtures).
        /// </summary>
        private class LogFileTraceListener : TextWriterTraceListener
        {
            public LogFileTraceListener(string logFilePath) : base(logFilePath)
            {
            }

            /// <summary>
            /// Whitespace-only text and text starting with the "### " marker are written unchanged;
            /// everything else gets a "MISSING_TOKEN: " prefix.
            /// </summary>
            public override void Write(string message)
            {
                if(string.IsNullOrWhiteSpace(message) || ContainsUniqueTraceOutputToken(message))
                {
                    base.Write(message);
                    return;
                }
                base.Write("MISSING_TOKEN: " + message);
            }

            public override void WriteLine(string message)
            {
                if(string.IsNullOrWhiteSpace(message) || ContainsUniqueTraceOutputToken(message))
                {
                    base.WriteLine(message);
                    return;
                }
                base.WriteLine("MISSING_TOKEN: " + message);
            }

            private static bool ContainsUniqueTraceOutputToken(string message)
            {
                // The check is case-sensitive and requires the marker at the very start, so a
                // leading space or newline counts as missing.
                return message.StartsWith("### ");
            }
        }

        /// <summary>
        /// Every exception is swallowed, including one from a listener that was never created, so
        /// shutdown always finishes.
        /// </summary>
        private static void CloseLogFiles()
        {
            try
            {
                WriteStartEndTag(false);

                // make sure stuff gets flushed
                Trace.Flush();
                _textFileTraceListener.Flush();
                // The listener has to release the file before ZipLogFile reads it into the archive
                // and then deletes it.
                _textFileTraceListener.Close();

                ZipLogFile(LogfilePath);
                ZipLogFile(SlapLogfilePath);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes filepath.zip holding one entry named after the file, then deletes the original
        /// whether or not the archive was written.
        /// </summary>
        private static void ZipLogFile(string filepath)
        {
            if(string.IsNullOrEmpty(filepath))
            {
                return;
            }
            if(!File.Exists(filepath))
            {
                return;
            }
            try
            {
                // FileMode.Create replaces any existing archive of the same name.
                using(Stream fileStream = File.Open(filepath + ".zip", FileMode.Create))
                {
                    using(var archive = new ZipArchive(fileStream, ZipArchiveMode.Create, false, null))
                    {
                        string filename = Path.GetFileName(filepath);
                        archive.CreateEntryFromFile(filepath, filename).Dispose();
                    }
                }
            }
            catch
            // ReSharper restore EmptyGeneralCatchClause
            {
            }
            finally
            {
                // try not to leave mess behind...
                // ReSharper disable EmptyGeneralCatchClause
                try
                {
                    // Any failure to delete is ignored, so the plain log can remain next to its
                    // archive.
                    File.Delete(filepath);
                }
                catch
                {
                }
                // ReSharper restore EmptyGeneralCatchClause
            }
        }

        private static void WriteStartEndTag(bool start)
        {
            TaltaTecTrace.TraceWriteLine($"{Environment.NewLine}{Environment.NewLine}{Environment.NewLine}" +
                                           $"*******\tAPP {(start ? "START" : "END")} at {DateTime.Now} ({"RELEASE"}: {GetCurrentAssemblyBuildString()})" +
                                           $"\t*******{Environment.NewLine}{Environment.NewLine}");
        }

        /// <summary>
        /// Writes the machine, user and OS header only when the file does not exist yet, which is
        /// always the case for a new tick-stamped name.
        /// </summary>
        private static void AddLogFileHeader(string logfilePath)
        {
            if(File.Exists(logfilePath))
            {
                return;
            }
            File.AppendAllLines(logfilePath, new[]
                {
                    @"------------------------------------------------------------------------",
                    $"{logfilePath} created at {DateTime.Now}",
                    $"Machine Name:{Environment.MachineName}",
                    $"User Name:{Environment.UserDomainName}/{Environment.UserName}",
                    $"Operating System Version: {Environment.OSVersion}{(Environment.Is64BitOperatingSystem ? " (64bit)" : string.Empty)}",
                    @"------------------------------------------------------------------------",
                    Environment.NewLine,
                    Environment.NewLine
                });
        }

        #endregion

        #region SaveSettings

        /// <summary>
        /// Logs each known radio with the instrument name decoded from its stored value, then
        /// writes the whole dictionary back to settings as base64 and saves.
        /// </summary>
        public static void SaveSettings()
        {
            // save StringDictionary of RadioInstruments using a special trick
            // because it isn't really serializable...
            TaltaTecTrace.TraceWriteLine($"Storing {RadioInstrument.KnownRadioInstruments.Count} radio(s) in KnownRadioInstruments");
            foreach(string key in RadioInstrument.KnownRadioInstruments.Keys)
            {
                // Stays "unknown" for an empty value, for data that fails to deserialize, or for a
                // configuration without a name.
                string name = "unknown";
                string base64Config = RadioInstrument.KnownRadioInstruments[key];
                if(!string.IsNullOrEmpty(base64Config))
                {
                    using(var mem = new MemoryStream(Convert.FromBase64String(base64Config)))
                    {
                        var formatter = new BinaryFormatter { Binder = new RadioInstrument.ConfigurationBinder() };
                        RecorderInstrument.RecorderConfiguration radioConfiguration = null;
                        // Only SerializationException is caught here, so a malformed base64 string
                        // or another exception type stops SaveSettings before anything is saved.
                        try
                        {
                            radioConfiguration =
                                formatter.Deserialize(mem) as RecorderInstrument.RecorderConfiguration;
                        }
                        catch(SerializationException)
                        {
                        }
                        if(!string.IsNullOrEmpty(radioConfiguration?.InstrumentName))
                        {
                            name = radioConfiguration.InstrumentName;
                        }
                    }
                }
                TaltaTecTrace.TraceWriteLine($"Storing key = {key}, value = {name}");
            }
            // Cleared first so that, if serialization throws, the old blob is not left in place.
            Settings.Default.KnownRadioInstruments = string.Empty;
            using(var mem = new MemoryStream())
            {
                var formatter = new BinaryFormatter();
                // The whole StringDictionary is serialized; LoadSettings reads it back through a
                // binder that accepts only StringDictionary and Hashtable.
                formatter.Serialize(mem, RadioInstrument.KnownRadioInstruments);
                mem.Position = 0;
                var data = new byte[mem.Length];
                mem.Read(data, 0, data.Length);
                Settings.Default.KnownRadioInstruments = Convert.ToBase64String(data);
            }
            // Copies the voltage back so a value changed at runtime survives to the next start.
            Settings.Default.NominalPhaseToGroundVoltage = TaltaTecConfiguration.NominalPhaseToGroundVoltage;

            // start by cached settings
            Settings.Default.Save();
        }

        /// <summary>
        /// Reload discards any in-memory settings changes before reading, so the values come from
        /// the stored file.
        /// </summary>
        private static void LoadSettings()
        {
            // make sure we're reading the correct settings...
            Settings.Default.Reload();

            // read StringDictionary of RadioInstruments using a special trick
            // because it isn't really serializable...
            string base64Config = Settings.Default.KnownRadioInstruments;
            StringDictionary knownRadioInstruments = null;
            if(!string.IsNullOrEmpty(base64Config))
            {
                using(var mem = new MemoryStream(Convert.FromBase64String(base64Config)))
                {
                    // A type the binder rejects raises SerializationException, which is not caught
                    // here, so Main reports it through CriticalErrorForm.
                    var formatter = new BinaryFormatter { Binder = new KnownRadioInstrumentsBinder() };
                    knownRadioInstruments = formatter.Deserialize(mem) as StringDictionary;
                }
            }
            // Null covers both an empty setting and data that deserialized to something other than
            // a StringDictionary; either way the list starts empty.
            if(knownRadioInstruments == null)
            {
                TaltaTecTrace.TraceWriteLine("Creating StringDictionary for KnownRadioInstruments");
                knownRadioInstruments = new StringDictionary();
            }
            else
            {
                TaltaTecTrace.TraceWriteLine($"Reading {knownRadioInstruments.Count} radios from KnownRadioInstruments");
                foreach(string key in knownRadioInstruments.Keys)
                {
                    TaltaTecTrace.TraceWriteLine($"Reading key={key}({knownRadioInstruments[key]})");
                }
            }
            // Replaces the shared list that SaveSettings later reads and writes back.
            RadioInstrument.KnownRadioInstruments = knownRadioInstruments;
            TaltaTecConfiguration.NominalPhaseToGroundVoltage = Settings.Default.NominalPhaseToGroundVoltage;
            TaltaTecConfiguration.EnableAuditing = Settings.Default.EnableAuditing;
            TaltaTecTrace.ParseLoggingLevel(Settings.Default.LoggingLevel);
        }

        /// <summary>
        ///     Restricts deserialization of the stored radio list to the types it is made of.
        /// </summary>
        private sealed class KnownRadioInstrumentsBinder : SerializationBinder
        {
            /// <summary>
            /// Matches on the full type name only and ignores assemblyName; StringDictionary stores
            /// its entries in a Hashtable, so both types must be allowed.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                if(typeName == typeof(StringDictionary).FullName)
                {
                    return typeof(StringDictionary);
                }
                if(typeName == typeof(Hashtable).FullName)
                {
                    return typeof(Hashtable);
                }
                // Any other type stops deserialization of the whole blob.
                throw new SerializationException($"Unexpected type in KnownRadioInstruments: {typeName}");
            }
        }

        #endregion

        #region ApplicationVersion

        /// <summary>
        /// Computed once and cached; an empty string is cached as well when no version is found, so
        /// later calls never retry.
        /// </summary>
        public static string GetCurrentAssemblyBuildString()
        {
            if(_buildString != null)
            {
                return _buildString;
            }

            _buildString = string.Empty;
            if(GetCurrentApplicationVersion() != null)
            {
                // The version part may come from the deployment while the date part always comes
                // from the assembly version, as GetCurrentAssemblyBuildDate shows.
                _buildString = $"v{GetCurrentApplicationVersion()} ({GetCurrentAssemblyBuildDate().ToString("yyyyMMdd-HHmm")})";
            }

            return _buildString;
        }

        public static Version GetCurrentApplicationVersion()
        {
            if( _applicationVersion == null )
            {
                // A network-deployed app reports the deployment version; otherwise the executing
                // assembly's version is used.
                _applicationVersion = System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed
                                          ? System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion
                                          : Assembly.GetExecutingAssembly().GetName().Version;
            }
            return _applicationVersion;
        }

        /// <summary>
        /// Decodes the date from the assembly version's build and revision numbers and caches it,
        /// so the daylight-saving check happens only on the first call.
        /// </summary>
        public static DateTime GetCurrentAssemblyBuildDate()
        {
            if (_buildDate.HasValue)
            {
                return _buildDate.Value;
            }

            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            var buildDate = new DateTime(2000, 1, 1);
            buildDate = buildDate.AddDays(version.Build);
            // Build counts days from the base date and Revision counts two-second steps; for
            // example, Revision 21600 adds 43200 seconds, which is 12:00 on that day.
            _buildDate = buildDate.AddSeconds(version.Revision * 2);
            // When daylight saving is in effect at the moment of the call, one hour is added to
            // the decoded time.
            if (TimeZone.CurrentTimeZone.IsDaylightSavingTime(DateTime.Now))
            {
                buildDate = _buildDate.Value;
                _buildDate = buildDate.AddHours(1.0d);
            }
            return _buildDate.Value;
        }

        #endregion

        #region Error handling

        // ReSharper disable UnusedParameter.Local

        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // ReSharper disable EmptyGeneralCatchClause
            try
            {
                // Because this handler is attached, the exception is logged and the message loop
                // keeps running instead of ending the process.
                LogException(e.Exception, "Application_ThreadException");
            }
            catch
            {
            }
            // ReSharper restore EmptyGeneralCatchClause
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ReSharper disable EmptyGeneralCatchClause
            try
            {
                // ExceptionObject is typed object, so LogException accepts object and handles
                // values that are not Exception.
                LogException(e.ExceptionObject, "CurrentDomain_UnhandledException");
            }
            catch
            {
            }
            // ReSharper restore EmptyGeneralCatchClause
        }

        // ReSharper restore UnusedParameter.Local

        private static void LogException(object exceptionObject, string handlerName, bool logInnerExceptions = true)
        {
            // avoid... unlikely condition, but why waste cycles?
            if(_unhandledExceptionHandled)
            {
                return;
            }

            // The flag is set before logging, so an exception thrown while logging cannot come
            // back into this method and log again.
            _unhandledExceptionHandled = true;

            // ReSharper disable EmptyGeneralCatchClause
            try
            {
                var exception = exceptionObject as Exception;
                if(exception != null)
                {
                    TaltaTecTrace.TraceWriteLine($"UNHANDLED: {handlerName}: {exception.GetType()} thrown: {exception.Message}");
                    if(!string.IsNullOrEmpty(exception.StackTrace))
                    {
                        TaltaTecTrace.TraceWriteLine(@"Stack trace:" + Environment.NewLine + exception.StackTrace);
                    }

                    // log inner exceptions until none are left
                    while(logInnerExceptions)
                    {
                        // Walks the InnerException chain one level at a time until it reaches
                        // null; a single exception with no inner one writes nothing here.
                        if(exception.InnerException == null)
                        {
                            break;
                        }

                        TaltaTecTrace.TraceWriteLine($"INNER {exception.InnerException.GetType()} thrown: {exception.InnerException.Message}");
                        if(!string.IsNullOrEmpty(exception.InnerException.StackTrace))
                        {
                            TaltaTecTrace.TraceWriteLine(@"Stack trace:" + Environment.NewLine + exception.InnerException.StackTrace);
                        }

                        // Moving to the inner exception makes the next pass log that exception's
                        // own inner one.
                        exception = exception.InnerException;
                    }
                }
                else
                {
                    // For a thrown value that is not an Exception, only its string form is logged,
                    // without a stack trace.
                    TaltaTecTrace.TraceWriteLine($@"{handlerName}: {exceptionObject}");
                }
            }
            catch
            {
            }
            // ReSharper restore EmptyGeneralCatchClause
        }

        #endregion
    }
}
