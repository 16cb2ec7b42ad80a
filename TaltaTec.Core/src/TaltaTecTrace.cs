namespace TaltaTec
{
    using System;
    using System.Diagnostics;
    using System.Threading;

    /// <summary>
    /// The program's trace: every line starts with "### " (the log file listener tags other lines)
    /// and names its level; lines above <see cref="CurrentMessageLevel"/> are dropped.
    /// </summary>
    public static class TaltaTecTrace
    {
        /// <summary>
        /// The levels, most severe first. The Options drop-down lists them in this order and casts
        /// its index to and from this enum.
        /// </summary>
        public enum TraceMessageLevel
        {
            Critical = 0,
            Error = 1,
            ERR = 2,
            Warning = 3,
            Medium = 4,
            Information = 5,
            DBG = 6,
        }

        private const string Prefix = "### ";

        private static volatile TraceMessageLevel currentMessageLevel = TraceMessageLevel.Information;

        public static TraceMessageLevel CurrentMessageLevel
        {
            get { return currentMessageLevel; }
            set { currentMessageLevel = value; }
        }

        /// <summary>
        /// Sets the current level from its name (any case); unknown text leaves it unchanged.
        /// </summary>
        public static TraceMessageLevel ParseLoggingLevel(string levelName)
        {
            TraceMessageLevel level;
            if (!string.IsNullOrWhiteSpace(levelName) && Enum.TryParse(levelName.Trim(), true, out level) && Enum.IsDefined(typeof(TraceMessageLevel), level))
            {
                CurrentMessageLevel = level;
            }

            return CurrentMessageLevel;
        }

        /// <summary>Writes a line whatever the current level.</summary>
        public static void TraceWriteLine(string message)
        {
            Trace.WriteLine(Prefix + message);
        }

        public static void TraceInformation(string message)
        {
            WriteTrace(message, TraceMessageLevel.Information, 2);
        }

        public static void TraceInformation(string format, params object[] args)
        {
            WriteTrace(Format(format, args), TraceMessageLevel.Information, 2);
        }

        public static void TraceDebug(string message)
        {
            WriteTrace(message, TraceMessageLevel.DBG, 2);
        }

        public static void TraceDebug(string format, params object[] args)
        {
            WriteTrace(Format(format, args), TraceMessageLevel.DBG, 2);
        }

        public static void TraceWarning(string message)
        {
            WriteTrace(message, TraceMessageLevel.Warning, 2);
        }

        public static void TraceWarning(string format, params object[] args)
        {
            WriteTrace(Format(format, args), TraceMessageLevel.Warning, 2);
        }

        public static void TraceError(string message)
        {
            WriteTrace(message, TraceMessageLevel.Error, 2);
        }

        public static void TraceError(string format, params object[] args)
        {
            WriteTrace(Format(format, args), TraceMessageLevel.Error, 2);
        }

        public static void TraceEnterFunction(string functionName)
        {
            WriteTrace("Enter " + functionName, TraceMessageLevel.DBG, 2);
        }

        public static void TraceExitFunction(string functionName)
        {
            WriteTrace("Exit " + functionName, TraceMessageLevel.DBG, 2);
        }

        /// <summary>
        /// Logs the exception with its stack trace and, when asked, each inner exception.
        /// </summary>
        public static void LogException(Exception exception, TraceMessageLevel messageLevel = TraceMessageLevel.Error, bool logInnerExceptions = true)
        {
            if (exception == null || messageLevel > CurrentMessageLevel)
            {
                return;
            }

            var ex = exception;
            var prefix = "Exception";
            do
            {
                WriteTrace(string.Format("{0} {1}: {2}{3}{4}", prefix, ex.GetType(), ex.Message, Environment.NewLine, ex.StackTrace), messageLevel, 2);
                prefix = "Inner exception";
                ex = ex.InnerException;
            }
            while (logInnerExceptions && ex != null);
        }

        /// <summary>
        /// Writes one trace line at the given level, naming the method <paramref name="depth"/>
        /// frames above this one as its source.
        /// </summary>
        public static void WriteTrace(string message, TraceMessageLevel messageLevel, int depth)
        {
            if (messageLevel > CurrentMessageLevel)
            {
                return;
            }

            var method = new StackFrame(Math.Max(depth, 0)).GetMethod();
            var source = method == null ? string.Empty : (method.DeclaringType != null ? method.DeclaringType.Name + "." : string.Empty) + method.Name;
            Trace.WriteLine(string.Format(
                "{0}{1:yyyy-MM-dd HH:mm:ss.fff} {2} [{3}] {4}: {5}",
                Prefix,
                DateTime.Now,
                messageLevel,
                Thread.CurrentThread.ManagedThreadId,
                source,
                message));
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }
    }
}
