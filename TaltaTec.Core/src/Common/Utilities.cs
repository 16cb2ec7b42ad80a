/*
 * Gathers stateless helpers used across the program: brand colours, numeric checks and formatting,
 * thread naming, file-name cleanup, bounded waiting on tasks, and conversion of logging intervals
 * and instrument clock statuses to and from display text. CreateIntervalString and
 * ParseLogIntervalString share the seconds, minutes and hours resource texts, so each reads what
 * the other writes. ClockStatusToString and ParseClockStatus share the parenthesised clock-status
 * constants in the same way. WaitForTaskToComplete reports the elapsed wait through
 * GetTimeSpanString.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using TaltaTec.Protocol.SLAP;

namespace TaltaTec.Common
{
    [SuppressMessage("StyleCop.CSharp.DocumentationRules", "SA1650:ElementDocumentationMustBeSpelledCorrectly", Justification="Reviewed. Suppression is OK here."),
    PublicAPI, SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1401:FieldsMustBePrivate", Justification="Reviewed. Suppression is OK here.")]
    public static class Utilities
    {
        /// <summary>
        /// Brand palette. Color.FromArgb with three arguments gives a fully opaque colour, so each
        /// of these has alpha 255. They are public static fields, so any code can reassign them for
        /// every later reader.
        /// </summary>
        [UsedImplicitly]
        public static Color TaltaTecBlue = Color.FromArgb(0, 71, 109);

        [UsedImplicitly]
        public static Color TaltaTecLimeGreen = Color.FromArgb(35, 110, 0);

        [UsedImplicitly]
        public static Color TaltaTecMagenta = Color.FromArgb(110, 0, 68);

        [UsedImplicitly]
        public static Color TaltaTecGray = Color.FromArgb(84, 84, 84);

        [UsedImplicitly]
        public static Color TaltaTecGreen = Color.FromArgb(99, 127, 126);

        /// <summary>
        /// Display texts that ClockStatusToString emits and ParseClockStatus searches for. The
        /// parser lowercases both sides, so the case of these constants does not affect matching.
        /// </summary>
        private const string LoggingClockSynchronizedString = "(Logging Clock Synchronized)";
        private const string LoggingClockSetString = "(Logging Clock Set)";
        private const string LoggingClockUnsetString = "(Logging Clock Unset)";
        private const string LoggingClockOlderVarcorder1String = "(Older Varcorder)";
        private const string LoggingClockOlderVarcorder2String = "(Older Varcorder)";

        public static float ScaleReading(float rawReading, float slope, float intercept)
        {
            // Linear calibration of a raw reading: with raw 10, slope 0.5 and intercept 2 the
            // result is 10 * 0.5 + 2 = 7.
            return rawReading * slope + intercept;
        }

        /// <summary>
        /// Determines whether VARiable type data is valid and potentially should be displayed to user.
        /// </summary>
        /// <param name="val">The data value.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <returns>
        /// True if value is VARiable type data.
        /// </returns>
        [Pure]
        public static bool ValidDouble(double val, double min, double max = double.PositiveInfinity)
        {
            // Both bounds are exclusive, and NaN or infinities always fail. So ValidDouble(0, 0)
            // is false while ValidDouble(0.1, 0) is true. With the default max, only the lower
            // bound and finiteness matter.
            return !double.IsNaN(val) && !double.IsInfinity(val) && val > min && val < max;
        }

        /// <summary>
        /// Replaces a missing value with a default value.
        /// </summary>
        /// <param name="val">The value to check</param>
        /// <param name="defaultValue">The default value.</param>
        /// <returns>The default value if <paramref name="val"/> is null.</returns>
        [Pure]
        public static double DoubleOrDefault([CanBeNull] this double? val, double defaultValue = 0)
        {
            // Null falls back to defaultValue, which is 0 unless given. A stored NaN is returned
            // as it is.
            if (val == null)
            {
                return defaultValue;
            }

            return val.Value;
        }

        [Pure]
        [CanBeNull]
        public static object DoubleOrNothing([CanBeNull] double? d)
        {
            // Returns the value boxed as a double, or null when there is no value, for callers
            // that need an object.
            if (d == null)
            {
                return null;
            }

            return d.Value;
        }

        /// <summary>
        /// General converter for a double value to a string.
        /// Human unfriendly special strings are replaced with English words.
        /// </summary>
        /// <param name="val">The value.</param>
        /// <returns>
        /// A string representation of the double value.
        /// </returns>
        [Pure, NotNull]
        public static string DoubleToString([CanBeNull] double? val)
        {
            string rtn;
            // Checks run in the order null, negative infinity, positive infinity, NaN. Only finite
            // values reach the invariant-culture branch, so 1.5 prints as "1.5" whatever the
            // current culture's decimal separator.
            if (val == null)
            {
                rtn = "null";
            }
            else if (double.IsNegativeInfinity(val.Value))
            {
                rtn = "negative-infinity";
            }
            else if (double.IsPositiveInfinity(val.Value))
            {
                rtn = "positive-infinity";
            }
            else if (double.IsNaN(val.Value))
            {
                rtn = "not-a-number";
            }
            else
            {
                rtn = val.Value.ToString(CultureInfo.InvariantCulture);
            }

            return rtn;
        }

        public static void SetThreadName(
            [NotNull] this Thread thread,
            [NotNull] string threadName)
        {
            if (thread == null)
            {
                throw new ArgumentNullException("thread");
            }

            if (threadName == null)
            {
                throw new ArgumentNullException("threadName");
            }

            // ReSharper disable EmptyGeneralCatchClause
            try
            {
                // Only unnamed threads are renamed, and an existing name is kept. Failures of the
                // assignment are ignored by the empty catch, so after the argument checks the call
                // does not throw.
                if (string.IsNullOrEmpty(thread.Name))
                {
                    thread.Name = threadName;
                }
            }
            catch
            {
                // exception may be raised if thread is dead or if the
                // name is set more than once (can only set once)
            }

            // ReSharper restore EmptyGeneralCatchClause
        }

        public static string CleanFileName([NotNull] string fileName)
        {
            // An empty name is rejected with ArgumentNullException, just as null is.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }

            // Every invalid file-name character, then every invalid path character, is replaced
            // with '-'. On Windows "logs/run:1" becomes "logs-run-1". The length is unchanged,
            // since each character is swapped one for one.
            fileName =
                Path.GetInvalidFileNameChars().Aggregate(
                    fileName, (current, pathChar) => current.Replace(pathChar, '-')
                );

            fileName =
                Path.GetInvalidPathChars().Aggregate(
                    fileName, (current, pathChar) => current.Replace(pathChar, '-')
                );

            return fileName;
        }

        /// <summary>
        /// Waits for task to complete.
        /// </summary>
        /// <param name="task">The task object.</param>
        /// <param name="taskName">Name of the task.</param>
        /// <param name="timeoutMs">The timeout in milliseconds.</param>
        /// <returns>
        /// True if task completed withintimeout; otherwise, false.
        /// </returns>
        /// <remarks>
        /// Null task objects are OK.
        /// </remarks>
        public static bool WaitForTaskToComplete(
            [CanBeNull] Task task,
            [NotNull] string taskName,
            int timeoutMs = 10000)
        {
            if (string.IsNullOrEmpty(taskName))
            {
                throw new ArgumentNullException("taskName");
            }

            bool rtn = true;
            // A null or already completed task counts as done at once, and the method returns true
            // without waiting or logging.
            if (task != null && !task.IsCompleted)
            {
                TaltaTecTrace.TraceInformation(string.Format("Waiting for {0} task to complete...", taskName));
                DateTime start = DateTime.Now;

                // Wait returns after timeoutMs even if the task is still running, so the result is
                // read from IsCompleted. A task that faults or is canceled within the wait makes
                // Wait throw an AggregateException to the caller.
                task.Wait(timeoutMs);

                TimeSpan duration = DateTime.Now.Subtract(start);
                rtn = task.IsCompleted;

                // Example: a task named "Saver" still running after the default 10000 ms gives
                // "Saver task NOT stopped after waiting" followed by about 10 and the lowercased
                // seconds text. That text is logged as an error.
                string text = string.Format(
                    "{0} task {1}stopped after waiting {2}",
                    taskName,
                    rtn ? string.Empty : "NOT ",
                    GetTimeSpanString(duration)
                    );

                if (rtn)
                {
                    TaltaTecTrace.TraceInformation(text);
                }
                else
                {
                    TaltaTecTrace.TraceError(text);
                }

            }

            return rtn;
        }

        public static string CreateIntervalString(int interval)
        {
            if (interval < 0)
            {
                throw new ArgumentOutOfRangeException("interval");
            }

            string unitOfTime = Properties.Resources.Utilities_Interval_unit_of_time_Seconds;
            int divisor = 1;

            // Picks the largest unit that divides the interval exactly. 7200 gives 2 with the
            // hours text, 3600 gives 1 with the singular hour text, and 120 gives 2 minutes. 90
            // stays in seconds because it is not a multiple of 60, and 0 stays in seconds because
            // it fails the >= tests.
            if (interval >= 3600 && interval % 3600 == 0)
            {
                unitOfTime = interval == 3600
                    ? Properties.Resources.Utilities_Interval_unit_of_time_Hour
                    : Properties.Resources.Utilities_Interval_unit_of_time_Hours;
                divisor = 3600;
            }
            else if (interval >= 60 && interval % 60 == 0)
            {
                unitOfTime = interval == 60
                    ? Properties.Resources.Utilities_Interval_unit_of_time_Minute
                    : Properties.Resources.Utilities_Interval_unit_of_time_Minutes;
                divisor = 60;
            }

            return string.Format("{0} {1}", interval / divisor, unitOfTime);
        }

        [CanBeNull]
        public static int? ParseLogIntervalString([NotNull] string intervalString)
        {
            // Empty input throws as well as null. Every other failure below yields null instead.
            if (string.IsNullOrEmpty(intervalString))
            {
                throw new ArgumentNullException("intervalString");
            }

            int? rtn = null;
            try
            {
                // replaces 2 or more spaces with a single space
                Regex r = new Regex("[ ]{2,}", RegexOptions.None);
                // Collapsing runs of spaces first lets "5   minute" split into exactly two parts.
                // Only the first two parts are read, so extra words are ignored.
                intervalString = r.Replace(intervalString, " ");

                string[] parts = intervalString.Trim().Split(' ');
                // Input with no space, such as "5", has no parts[1]. The IndexOutOfRangeException
                // is caught and the method returns null.
                string unitOfTime = parts[1].ToLowerInvariant();

                int divisor = 1;
                // The unit and the resource text are both lowercased before they are compared. An
                // unrecognised unit falls back to seconds.
                if (unitOfTime.Contains(Properties.Resources.Utilities_Interval_unit_of_time_Minute.ToLowerInvariant()))
                {
                    divisor = 60;
                }
                else if (unitOfTime.Contains(Properties.Resources.Utilities_Interval_unit_of_time_Hour.ToLowerInvariant()))
                {
                    divisor = 3600;
                }

                // int.Parse uses the current culture and rejects decimals, so "1.5" with the hours
                // text yields null. "2" with the hour text yields 2 * 3600 = 7200, the value
                // CreateIntervalString turns back into that text.
                int value = int.Parse(parts[0]);
                rtn = value * divisor;
            }
            catch
            {
            }

            return rtn;
        }

        public static string ClockStatusToString(this InstrumentClockStatus status)
        {
            string statusString;
            // Each listed status maps to one constant. Any other enum value throws
            // TaltaTecException.
            switch (status)
            {
                case InstrumentClockStatus.Synchronized:
                    statusString = LoggingClockSynchronizedString;
                    break;
                case InstrumentClockStatus.Set:
                    statusString = LoggingClockSetString;
                    break;
                case InstrumentClockStatus.Unset:
                    statusString = LoggingClockUnsetString;
                    break;
                case InstrumentClockStatus.Varcorder8:
                    statusString = LoggingClockOlderVarcorder1String;
                    break;
                case InstrumentClockStatus.Varcorder6:
                    statusString = LoggingClockOlderVarcorder2String;
                    break;
                default:
                    throw new TaltaTecException("Unknown logging clock status: " + status);
            }

            return statusString;
        }

        public static InstrumentClockStatus ParseClockStatus([NotNull] string clokStatusString)
        {
            if (string.IsNullOrEmpty(clokStatusString))
            {
                throw new ArgumentNullException("clokStatusString");
            }

            // Matching is case-insensitive and by substring, so the status text may sit inside a
            // longer line. The first branch that matches wins. Text with none of the markers gives
            // default(InstrumentClockStatus).
            InstrumentClockStatus status = default(InstrumentClockStatus);
            clokStatusString = clokStatusString.Trim().ToLowerInvariant();
            if (clokStatusString.Contains(LoggingClockSynchronizedString.ToLowerInvariant()))
            {
                status = InstrumentClockStatus.Synchronized;
            }
            else if (clokStatusString.Contains(LoggingClockSetString.ToLowerInvariant()))
            {
                status = InstrumentClockStatus.Set;
            }
            else if (clokStatusString.Contains(LoggingClockUnsetString.ToLowerInvariant()))
            {
                status = InstrumentClockStatus.Unset;
            }
            else if (clokStatusString.Contains(LoggingClockSetString.ToLowerInvariant()))
            {
                status = InstrumentClockStatus.Set;
            }
            else if (clokStatusString.Contains(LoggingClockOlderVarcorder1String.ToLowerInvariant()))
            {
                status = InstrumentClockStatus.Varcorder8;
            }
            else if (clokStatusString.Contains(LoggingClockOlderVarcorder2String.ToLowerInvariant()))
            {
                status = InstrumentClockStatus.Varcorder6;
            }

            return status;
        }

        /// <summary>
        /// Creates the file dialog filter help.
        /// </summary>
        /// <param name="fileTypes">The file types, file extensions (w/o '.') are the dictionary Keys and descriptions are Values.</param>
        /// <param name="all">Entry for all files (text displayed).</param>
        /// <returns>
        /// A filter string that can be used in a file dialog to filter for file types.
        /// </returns>
        [NotNull]
        public static string CreateFileDialogFilter(
            [NotNull] Dictionary<string, string> fileTypes,
            string all = null)
        {
            if (fileTypes == null)
            {
                throw new ArgumentNullException("fileTypes");
            }

            StringBuilder filters = new StringBuilder();
            // When all is given, a combined first entry lists every extension. For example {"csv":
            // "CSV files", "txt": "Text"} with "All" gives "All (*.csv, *.txt)|*.csv;*.txt|CSV
            // files (*.csv)|*.csv|Text (*.txt)|*.txt". Entries follow the dictionary's enumeration
            // order.
            if (!string.IsNullOrEmpty(all))
            {
                StringBuilder x = new StringBuilder();
                foreach (string fileExtension in fileTypes.Keys)
                {
                    if (x.Length > 0) {
                        x.Append(";");
                    }
                    x.AppendFormat("*.{0}", fileExtension);
                }

                filters.AppendFormat("{0} ({1})|{2}", all, x.ToString().Replace(";", ", "), x);
            }

            foreach (var fileType in fileTypes)
            {
                // '|' goes only between entries, so an empty dictionary with no all text yields an
                // empty string.
                if (filters.Length > 0)
                {
                    filters.Append("|");
                }

                filters.AppendFormat("{0} (*.{1})|*.{1}", fileType.Value, fileType.Key);
            }

            return filters.ToString();
        }

        public static string GetTimeSpanString(this TimeSpan timeSpan)
        {
            string spanString;

            // The unit is chosen by the Hours and Minutes components, not the totals. The total in
            // that unit is rounded to two decimals with banker's rounding. So 90 minutes has Hours
            // 1 and prints 1.5 with the lowercased hours text, while 45 seconds prints 45 with the
            // seconds text.
            if (timeSpan.Hours > 0)
            {
                spanString = string.Format(
                    "{0} {1}", 
                    Math.Round(timeSpan.TotalHours, 2, MidpointRounding.ToEven),
                    Properties.Resources.Utilities_Interval_unit_of_time_Hours.ToLower(CultureInfo.CurrentCulture));
            }
            else if (timeSpan.Minutes > 0)
            {
                spanString = string.Format(
                    "{0} {1}", 
                    Math.Round(timeSpan.TotalMinutes, 2, MidpointRounding.ToEven),
                    Properties.Resources.Utilities_Interval_unit_of_time_Minutes.ToLower(CultureInfo.CurrentCulture));
            }
            else
            {
                spanString = string.Format(
                    "{0} {1}",
                    Math.Round(timeSpan.TotalSeconds, 2, MidpointRounding.ToEven),
                    Properties.Resources.Utilities_Interval_unit_of_time_Seconds.ToLower(CultureInfo.CurrentCulture));
            }

            return spanString;
        }

        [Pure]
        [NotNull]
        public static string ObjectOrNull([CanBeNull] this object o)
        {
            // Null becomes the text "null", the same word DoubleToString uses, so both kinds of
            // output read alike.
            if (o == null)
            {
                return "null";
            }
            else
            {
                return o.ToString();
            }
        }

        /// <summary>Rounds to the given number of decimals and shows it with group separators, e.g. 1234.56 with 1 gives "1,234.6".</summary>
        [Pure]
        [NotNull]
        public static string DoubleToRoundedString(this double val, int decimals)
        {
            // Rounding happens before formatting and goes away from zero, so 2.5 with 0 decimals
            // gives "3". Group and decimal separators come from the current culture, unlike
            // DoubleToString.
            return Math.Round(val, decimals, MidpointRounding.AwayFromZero).ToString("N" + decimals, CultureInfo.CurrentCulture);
        }

        [Pure]
        [NotNull]
        public static string GetStringOrEmpty([CanBeNull] string s)
        {
            return s ?? string.Empty;
        }

        /// <summary>The local time in one sortable form that also fits in file names, e.g. "2024-03-05_14-07-09".</summary>
        [NotNull]
        public static string GetStandardizedTimestamp()
        {
            return DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss", CultureInfo.InvariantCulture);
        }

        /// <summary>The local time zone's name, in its daylight-saving form while that applies.</summary>
        [NotNull]
        public static string GetTimeZoneName()
        {
            var zone = TimeZoneInfo.Local;
            // The daylight check uses the current local time, so the returned name can change with
            // the season for the same zone.
            return zone.IsDaylightSavingTime(DateTime.Now) ? zone.DaylightName : zone.StandardName;
        }
    }
}
