/*
 * Loads an Excel workbook through FlexCel, either from a byte buffer or from an XlsFile the caller
 * already opened, and treats it as a template whose cells are found by workbook names that match
 * the TemplateRangeName enum. Both constructors run Init once. Init records which of those names
 * the workbook defines, picks the product type whose required name set is fully present, and only
 * for a matched type caches the first-cell value of every found name. Readers then use the name
 * lookups and GetCellValue, which unwraps rich strings and formulas. SetCellValue writes back into
 * the same XlsFile, so callers fill the template in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using JetBrains.Annotations;
// ReSharper disable FunctionComplexityOverflow
// ReSharper disable TooManyArguments

namespace TaltaTec
{
    public class InstrumentFileTemplate
    {
        #region Public Properties
        /// <summary>
        /// The workbook that all reads and writes go through; edits made by SetCellValue land in
        /// this object.
        /// </summary>
        public XlsFile XlsFile { get; private set; }

        /// <summary>
        /// True when Init matched one of the three required name sets; it is set once there and
        /// does not follow later changes to TemplateProductType.
        /// </summary>
        public bool IsValidTemplate { get; private set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// The memory stream lives only for the Open call; Init then scans the loaded workbook for
        /// template names.
        /// </summary>
        public InstrumentFileTemplate([NotNull] byte[] fileTemplateBuffer)
        {
            if (fileTemplateBuffer == null)
            {
                throw new ArgumentNullException("fileTemplateBuffer");
            }
            XlsFile = new XlsFile(true);

            // Create a stream from the buffer
            using (var memoryStream = new MemoryStream(fileTemplateBuffer))
            {
                // Open the stream with the Excel adapter
                XlsFile.Open(memoryStream);
            }

            // Initialize
            Init();
        }

        /// <summary>
        /// Keeps the caller's workbook reference as is, so later writes through this template
        /// change the caller's object too.
        /// </summary>
        public InstrumentFileTemplate([NotNull] XlsFile xlsFile)
        {
            if (xlsFile == null)
            {
                throw new ArgumentNullException("xlsFile");
            }
            
            XlsFile = xlsFile;
            
            // Initialize
            Init();
        }

        /// <summary>
        /// Answers from the cache filled by ReadRangeValues, not from the sheet, so it returns raw
        /// FlexCel values (a TRichString or TFormula is not unwrapped as in GetCellValue) as they
        /// were during Init. It returns null when the template was invalid, when any found name had
        /// an empty first cell, or when the name is absent.
        /// </summary>
        [CanBeNull]
        public object GetNamedRangeValue(InstrumentDataFile.TemplateRangeName templateRangeName)
        {
            // Attempt to get the range value
            // Return null if it is not found
            return rangeValues == null || !rangeValues.ContainsKey(templateRangeName.ToString()) ? null : rangeValues[templateRangeName.ToString()];
        }



        /// <summary>
        /// Uses the enum member's name as the key, matching how Init stored the names.
        /// </summary>
        [CanBeNull]
        public TXlsNamedRange GetNamedRange(InstrumentDataFile.TemplateRangeName templateRangeName)
        {
            // Convert the range name enum to its string representation
            var rangeName = templateRangeName.ToString();

            // Pass it off the primary method
            return GetNamedRange(rangeName);
        }

        /// <summary>
        /// Init stored only names that are TemplateRangeName members and exist in the workbook, so
        /// any other workbook name gives null here, as does a null or empty string.
        /// </summary>
        [CanBeNull]
        public TXlsNamedRange GetNamedRange([CanBeNull] string templateRangeName)
        {   
            // Check for valid named range name
            if (String.IsNullOrEmpty(templateRangeName))
            {
                return null;
            }

            // Check for match
            return namedRanges.ContainsKey(templateRangeName) ? namedRanges[templateRangeName] : null;
        }

        /// <summary>
        /// Unlike the lookup methods, a null or empty name throws here, while an unknown name still
        /// yields null; the value is read live from the sheet.
        /// </summary>
        [CanBeNull]
        public object GetCellValue([NotNull] string templateRangeName)
        {
            if (String.IsNullOrEmpty(templateRangeName))
            {
                throw new ArgumentNullException("templateRangeName");
            }

            // Find the name
            var namedRange = GetNamedRange(templateRangeName);

            // Return the value
            return namedRange != null ? GetCellValue(namedRange) : null;
        }

        [CanBeNull]
        public object GetCellValue(InstrumentDataFile.TemplateRangeName templateRangeName)
        {
            // Find the name
            var namedRange = GetNamedRange(templateRangeName);

            // Return the value
            return namedRange != null ? GetCellValue(namedRange) : null;
        }

        /// <summary>
        /// Reads only the top-left cell of the range, so a name covering several cells yields a
        /// single value.
        /// </summary>
        [CanBeNull]
        public object GetCellValue([NotNull] TXlsNamedRange namedRange)
        {
            if (namedRange == null)
            {
                throw new ArgumentNullException("namedRange");
            }

            // Access the cell
            return GetCellValue(namedRange.Top, namedRange.Left);
        }

        /// <summary>
        /// Writes to the range's top-left cell only; the format is applied as in the row and column
        /// overload.
        /// </summary>
        public void SetCellValue([NotNull] TXlsNamedRange namedRange, [CanBeNull] object value, int? cellFormat = null)
        {
            if (namedRange == null)
            {
                throw new ArgumentNullException("namedRange");
            }

            // Assign value
            SetCellValue(namedRange.Top, namedRange.Left, value, cellFormat);
        }

        /// <summary>
        /// The value is written before the format. When cellFormat is null no format call is made;
        /// passing an ID from GetCellFormat or GetDefaultCellFormat gives the written cell that
        /// format.
        /// </summary>
        public void SetCellValue(int row, int column, [CanBeNull] object value, int? cellFormat = null)
        {
            XlsFile.SetCellValue(row, column, value);

            // Check the cell format
            if (cellFormat != null)
            {
                XlsFile.SetCellFormat(row, column, cellFormat.Value);
            }
        }

        /// <summary>
        /// The returned ID can be passed as cellFormat to SetCellValue to give a cell the
        /// workbook's default format.
        /// </summary>
        public int GetDefaultCellFormat()
        {
            // Return the default format ID
            return XlsFile.DefaultFormatId;
        }

        /// <summary>
        /// Gives the format ID of the named range's top-left cell. It returns null for a null or
        /// empty name and for one Init did not record. The result can be passed to SetCellValue so
        /// written cells take on the template cell's format.
        /// </summary>
        [CanBeNull]
        public int? GetCellFormat(string formatTemplateRangeName)
        {
            // Check for a valid named range name
            int? retVal = null;
            if (string.IsNullOrEmpty(formatTemplateRangeName))
            {
                return null;
            }

            // Check for match
            if (namedRanges.ContainsKey(formatTemplateRangeName))
            {
                var template = GetNamedRange(formatTemplateRangeName);
                if (template != null)
                {
                    retVal = GetCellFormat(template.Top, template.Left);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Row and column go straight to FlexCel, which counts both from 1.
        /// </summary>
        public int GetCellFormat(int row, int column)
        {
            // Return the cell format ID
            return XlsFile.GetCellFormat(row, column);
            
        }

        /// <summary>
        /// Normalizes what FlexCel returns for a cell. A TRichString becomes a plain string built
        /// with the invariant culture. A formula error value becomes null and is traced as an
        /// error. A TFormula is replaced by its cached Result, or by null, also traced as an error,
        /// when it has none. Every other type, such as a number, passes through unchanged.
        /// </summary>
        [CanBeNull]
        public object GetCellValue(int row, int column)
        {
            // Get the cell value
            object xlsCellValue = XlsFile.GetCellValue(row, column);

            // Check for null value
            if (xlsCellValue == null)
            {
                // An empty cell yields null without any trace output.
                return null;
            }

            // Translate as necessary
            object retVal = null;
            if (xlsCellValue is TRichString)
            {
                // Cast it first
                var richStr = xlsCellValue as TRichString;

                // Create a string out of it
                var retStr = richStr.ToString(CultureInfo.InvariantCulture);
                
                // Trace debug
                TaltaTecTrace.TraceDebug(String.Format("GetCellValue: Cell contains TRichString - returning '{0}'", retStr));

                // Assign the string to the return value
                retVal = retStr;
            }
            else if (xlsCellValue is TFlxFormulaErrorValue)
            {
                // Trace debug                  
                TaltaTecTrace.TraceError("GetCellValue: Cell contains TFlxFormulaErrorValue - returning null");

                // Null string
                retVal = null;
            }
            else if (xlsCellValue is TFormula)
            {
                // Cast it first
                var formula = xlsCellValue as TFormula;

                // Attempt to retrieve the result, which should be a double
                var result = formula.Result;

                // Check for null value (maybe the formula was invalid?)
                if (result == null)
                {
                    // Trace debug                    
                    TaltaTecTrace.TraceError("GetCellValue: TFormula.Result is null");

                    // Null string
                    retVal = null;
                }
                else
                {
                    // Trace debug                    
                    TaltaTecTrace.TraceDebug(String.Format("GetCellValue: Cell contains TFormula - returning type='{0}', value={1}", result.GetType(), result));

                    // Assign the result to the return value
                    retVal = result;
                }
            }
            else
            {
                // Assign xlsCellValue to the return value
                retVal = xlsCellValue;
            }

            // Done
            return retVal;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Runs once per instance from the constructors. The product checks go Varcorder, then
        /// Amcorder, then Tms, and the first complete match wins. For example, a workbook defining
        /// all 14 Varcorder names plus SAMPLE_INTERVAL_TITLE also holds the 10 Amcorder names, yet
        /// it is classed as a Varcorder.
        /// </summary>
        private void Init()
        {
            // Read instrument range name names
            foreach (var rangeName in Enum.GetNames(typeof(InstrumentDataFile.TemplateRangeName)))
            {
                // The name is looked up with 0 as the sheet argument. Names the workbook does not
                // define come back null and are skipped, which TestRangeNames later detects.
                var xlsNamedRange = XlsFile.GetNamedRange(rangeName, 0);
                if (xlsNamedRange != null)
                {
                    // Keys are the enum member names, which are unique, so Add never meets a
                    // duplicate key here.
                    namedRanges.Add(rangeName, xlsNamedRange);
                }
            }

            // Check for all the proper range names
            // Start with Varcorders - they are unique
            if (TestRangeNames(VarcorderRangeNames))
            {
                // Set the validity flag
                TemplateProductType = TaltaTecInstrument.TaltaTecProductType.Varcorder;

                // Read name values
                ReadRangeValues();
            }
            else if (TestRangeNames(AmcorderRangeNames))
            {
                // Set the validity flag
                TemplateProductType = TaltaTecInstrument.TaltaTecProductType.Amcorder;

                // Read name values
                ReadRangeValues();
            }

            else if (TestRangeNames(TmsRangeNames))
            {
                // Set the validity flag
                TemplateProductType = TaltaTecInstrument.TaltaTecProductType.Tms;

                // Read name values
                ReadRangeValues();
            }
            else
            {
                // No range values are read for an unknown template, so rangeValues stays null and
                // GetNamedRangeValue returns null for every name.
                TemplateProductType = TaltaTecInstrument.TaltaTecProductType.Unknown;
            }

            IsValidTemplate = (TemplateProductType != TaltaTecInstrument.TaltaTecProductType.Unknown);
        }

        /// <summary>
        /// True only when every listed name was found by Init; an empty list would count as a match
        /// because All returns true for no elements.
        /// </summary>
        private bool TestRangeNames([NotNull] IEnumerable<InstrumentDataFile.TemplateRangeName> rangeNamesToTest)
        {
            if (rangeNamesToTest == null)
            {
                throw new ArgumentNullException("rangeNamesToTest");
            }
            return rangeNamesToTest.All(t => namedRanges.ContainsKey(t.ToString()));
        }

        /// <summary>
        /// Caches the top-left cell value of every found name, not only those of the matched
        /// product. The cache is all or nothing: one empty cell drops the whole dictionary,
        /// GetNamedRangeValue then returns null for every name, and GetCellValue, which reads the
        /// sheet, is the remaining way to get values.
        /// </summary>
        private void ReadRangeValues()
        {
            // Allocate dictionary
            rangeValues = new Dictionary<string, object>();

            // Read the values into an easily-accessible format
            foreach (var namedRange in namedRanges)
            {
                // Values are stored raw from FlexCel, without GetCellValue's translation.
                var value = XlsFile.GetCellValue(namedRange.Value.Top, namedRange.Value.Left);
                if (value == null)
                {
                    // Reset the dictionary
                    rangeValues = null;

                    // Exit
                    return;
                }

                // Cache the value
                rangeValues.Add(namedRange.Key, value);
            }
        }
        #endregion

        #region Instance Fields
        #region Private Fields
        /// <summary>
        /// Filled only in Init and not changed afterwards; GetNamedRange, GetCellFormat and
        /// TestRangeNames all look names up here.
        /// </summary>
        private readonly Dictionary<string, TXlsNamedRange> namedRanges = new Dictionary<string, TXlsNamedRange>();
        /// <summary>
        /// Null until ReadRangeValues runs, and null again if any cached cell is empty.
        /// </summary>
        private Dictionary<string, object> rangeValues;
        #endregion
        #endregion

        #region Static Fields
        /// <summary>
        /// The 10 names an Amcorder template needs. Its first nine match the Varcorder list, and
        /// only SAMPLE_INTERVAL_TITLE is its own.
        /// </summary>
        private static readonly InstrumentDataFile.TemplateRangeName[] AmcorderRangeNames =
        {
            InstrumentDataFile.TemplateRangeName.RIGHT_MOST_CELL,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_NAME,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_SERIAL,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_DESCRIPTION,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_CLOCK_STATUS,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_SAMPLE_INTERVAL,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_LOG_INTERVAL,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_TIMESTAMP,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_AMPERE,
            InstrumentDataFile.TemplateRangeName.SAMPLE_INTERVAL_TITLE
        };

        /// <summary>
        /// The 14 names a Varcorder template needs; this list is tested first in Init.
        /// </summary>
        private static readonly InstrumentDataFile.TemplateRangeName[] VarcorderRangeNames =
        {
            InstrumentDataFile.TemplateRangeName.RIGHT_MOST_CELL,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_NAME,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_SERIAL,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_DESCRIPTION,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_CLOCK_STATUS,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_SAMPLE_INTERVAL,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_LOG_INTERVAL,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_TIMESTAMP,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_AMPERE,
            InstrumentDataFile.TemplateRangeName.KILOVARS_TITLE,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_PF_LEAD,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_PF_LAG,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_KILOVARS,
            InstrumentDataFile.TemplateRangeName.NOMINAL_PHASE_TO_GROUND_VOLTAGE
        };

        /// <summary>
        /// The 17 names a Tms template needs; it is tested only after both recorder lists fail.
        /// </summary>
        private static readonly InstrumentDataFile.TemplateRangeName[] TmsRangeNames =
        {
            InstrumentDataFile.TemplateRangeName.RIGHT_MOST_CELL,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_NAME,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_SERIAL,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_DESCRIPTION,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_TOTAL_BATTERY_CONDITION,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_TOTAL_LINE_CONDITION,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_TOTAL_POWER_RESTORED,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_TOTAL_KWH,
            InstrumentDataFile.TemplateRangeName.INSTRUMENT_TOTAL_KWH_TIMESTAMP,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_TIMESTAMP,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_TMS_VOLTAGE,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_TMS_CURRENT_A,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_TMS_CURRENT_B,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_TMS_ENERGY_A,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_TMS_ENERGY_B,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_TMS_BATTERY_CONDITION,
            InstrumentDataFile.TemplateRangeName.FIRST_READING_TMS_POWER_RESTORED
        };
        #endregion

        #region Public Properties
        /// <summary>
        /// Set by Init from the name test; writing it later neither re-evaluates IsValidTemplate
        /// nor refreshes the value cache.
        /// </summary>
        public TaltaTecInstrument.TaltaTecProductType TemplateProductType { get; set; }
        #endregion
    }
}
