/*
 * Reads and writes instrument readings and header fields in a FlexCel workbook whose layout is
 * found from defined names rather than fixed cells. Loading opens the data file, picks a built-in
 * template for a product type, locates each reading column and the first reading row from the data
 * file's own names, counts the side-by-side groups and reads one header per group. A file is
 * accepted only when a product-specific title cell matches the same cell in the template, and the
 * loader tries product types in a set order. Each group sits to the right of the one before it, a
 * fixed number of columns wide. All reading access is relative to the first reading row, and new
 * cells take their format from the template.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using JetBrains.Annotations;
using TaltaTec.Common;
using FlexCel.Core;
using FlexCel.XlsAdapter;
using TaltaTec.Properties;

namespace TaltaTec
{
    public class InstrumentDataFile
    {
        /// <summary>
        /// Each member's ToString() is used as a workbook defined name, so the spelling must match
        /// the names in the templates and data files exactly; renaming a member breaks every lookup
        /// of that name.
        /// </summary>
        public enum TemplateRangeName
        {
            RIGHT_MOST_CELL,
            INSTRUMENT_NAME,
            INSTRUMENT_SERIAL,
            INSTRUMENT_DESCRIPTION,
            INSTRUMENT_CLOCK_STATUS,
            INSTRUMENT_SAMPLE_INTERVAL,
            INSTRUMENT_LOG_INTERVAL,
            FIRST_READING_TIMESTAMP,
            FIRST_READING_AMPERE,
            SAMPLE_INTERVAL_TITLE,
            KILOVARS_TITLE,
            BATTERY_CONDITION_TITLE,
            FIRST_READING_PF_LEAD,
            FIRST_READING_PF_LAG,
            FIRST_READING_KILOVARS,
            FIRST_READING_KWH,
            NOMINAL_PHASE_TO_GROUND_VOLTAGE,
            FIRST_READING_TMS_VOLTAGE,
            FIRST_READING_TMS_CURRENT_A,
            FIRST_READING_TMS_CURRENT_B,
            FIRST_READING_TMS_ENERGY_A,
            FIRST_READING_TMS_ENERGY_B,
            FIRST_READING_TMS_BATTERY_CONDITION,
            FIRST_READING_TMS_LINE_CONDITION,
            FIRST_READING_TMS_POWER_RESTORED,
            INSTRUMENT_TOTAL_BATTERY_CONDITION,
            INSTRUMENT_TOTAL_LINE_CONDITION,
            INSTRUMENT_TOTAL_POWER_RESTORED,
            INSTRUMENT_TOTAL_KWH,
            INSTRUMENT_TOTAL_KWH_TIMESTAMP
        }

        /// <summary>
        /// Title cells that identify a file's product: ValidateDataFile accepts a product type only
        /// when this cell's text in the data file equals the same cell's text in that product's
        /// template.
        /// </summary>
        private const TemplateRangeName MUST_HAVE_AMCORDER_NAMED_RANGE = TemplateRangeName.SAMPLE_INTERVAL_TITLE;
        private const TemplateRangeName MUST_HAVE_VARCORDER_NAMED_RANGE = TemplateRangeName.KILOVARS_TITLE;
        private const TemplateRangeName MUST_HAVE_TMS_NAMED_RANGE = TemplateRangeName.BATTERY_CONDITION_TITLE;

        /// <summary>
        /// Per-group header values; PopulateFileHeader fills only the fields that apply to the
        /// file's product type and leaves the rest null.
        /// </summary>
        public class InstrumentDataFileHeader
        {
            public string Name { get; set; }
            public string Description { get; set; }
            public string Serial { get; set; }
            public string ClockStatus { get; set; }
            public string SampleInterval { get; set; }
            public string LogInterval { get; set; }
            public double? NominalVoltageToGround { get; set; }
            public string BatteryCondition { get; set; }
            public string LineCondition { get; set; }
            public string PowerRestored { get; set; }
            public double? TotalKwh { get; set; }
            public string TotalKwhTimestamp { get; set; }
        }

        /// <summary>
        /// One row of one group; GetReading fills only the fields for the file's product type, so
        /// for example TMS fields stay null in an Amcorder reading.
        /// </summary>
        public class InstrumentDataFileReading
        {
            public DateTime? Timestamp { get; set; }
            public double? Amperes { get; set; }
            public double? PfLead { get; set; }
            public double? PfLag { get; set; }
            public double? Kvars { get; set; }
            public double? Kwh { get; set; }
            public double? Voltage { get; set; }
            public double? CurrentA { get; set; }
            public double? CurrentB { get; set; }
            public double? EnergyA { get; set; }
            public double? EnergyB { get; set; }
            public string BatteryCondition { get; set; }
            public string PowerRestored { get; set; }
        }

        /// <summary>
        /// The workbook that is read and written; in the create path it is the same object as
        /// TemplateFile.
        /// </summary>
        public InstrumentFileTemplate DataFile { get; private set; }
        /// <summary>
        /// Built-in template for the product type, used only to validate title cells and to supply
        /// cell formats for new values.
        /// </summary>
        private InstrumentFileTemplate TemplateFile { get; set; }
        /// <summary>
        /// One header per detected group, indexed by group number.
        /// </summary>
        private readonly List<InstrumentDataFileHeader> fileHeader = new List<InstrumentDataFileHeader>();

        public TaltaTecInstrument.TaltaTecProductType DataFileProductType { get { return DataFile.TemplateProductType; } }
        public List<InstrumentDataFileHeader> FileHeader { get { return fileHeader; } }

        /// <summary>
        /// One-based sheet columns located from named ranges; -1 marks a column the product type
        /// does not use, which never matches a real column and fails the range checks in GetRawData
        /// and SetRawDataReading.
        /// </summary>
        int timestampColumn = -1;
        int firstDataReadingRow = -1;
        int rightMostColumn = -1;
        int ampsColumn = -1;
        int kvarsColumn = -1;
        int kwhColumn = -1;
        /// <summary>
        /// Defaults to 1 but is replaced by DetectNumberOfGroups during construction and grows when
        /// SetRawDataReading writes past the last group.
        /// </summary>
        int numberOfGroups = 1;
        int pfLagColumn = -1;
        int pfLeadColumn = -1;
        int voltageColumn = -1;
        int currentAColumn = -1;
        int currentBColumn = -1;
        int energyAColumn = -1;
        int energyBColumn = -1;
        int batteryConditionColumn = -1;
        int powerRestoredColumn = -1;

        public int NumberOfGroups { get { return numberOfGroups; } }

        /// <summary>
        /// Opens an existing workbook; named ranges are resolved in this file, not in the template,
        /// so a file missing a required name makes SetUpReadingIndices throw.
        /// </summary>
        private InstrumentDataFile([NotNull]string fileName, TaltaTecInstrument.TaltaTecProductType productType)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");

            DataFile = new InstrumentFileTemplate(new XlsFile(fileName, true));
            if (DataFile == null) throw new TaltaTecUnexpectedNullValueException("DataFile");

            // When the data file does not pass IsValidTemplate the legacy template is chosen; only
            // the Varcorder case has a separate legacy template.
            TemplateFile = GetTemplateForProductType(productType, !DataFile.IsValidTemplate);
            if (TemplateFile == null) throw new TaltaTecUnexpectedNullValueException("TemplateFile");

            // Column indices must be set before the header is read, because group detection needs
            // the timestamp column and the first reading row.
            SetUpReadingIndices(productType);
            PopulateFileHeader(productType);
        }

        /// <summary>
        /// Builds a new file from the built-in template itself, so names, layout and formats all
        /// come from the template.
        /// </summary>
        private InstrumentDataFile(TaltaTecInstrument.TaltaTecProductType productType)
        {
            TemplateFile = GetTemplateForProductType(productType);
            if (TemplateFile == null) throw new TaltaTecUnexpectedNullValueException("TemplateFile");

            DataFile = TemplateFile;
            SetUpReadingIndices(productType);
            PopulateFileHeader(productType);
        }

        /// <summary>
        /// Tries one product type; any exception during construction or validation is swallowed and
        /// reported as null, which lets the caller move on to the next type.
        /// </summary>
        private static InstrumentDataFile LoadInstrumentDataFile([NotNull] string fileName, TaltaTecInstrument.TaltaTecProductType taltaTecProductType)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");
            try
            {
                var instrumentDataFile = new InstrumentDataFile(fileName, taltaTecProductType);
                if (ValidateDataFile(instrumentDataFile, taltaTecProductType))
                {
                    // The product type is stamped onto the workbook only after validation, and
                    // DataFileProductType reads it back from there to choose which columns
                    // GetReading and SetReading use.
                    instrumentDataFile.DataFile.TemplateProductType = taltaTecProductType;
                    return instrumentDataFile;
                }
            }
            catch
            {
            }
            return null;
        }

        [CanBeNull]
        public static InstrumentDataFile LoadInstrumentDataFile([NotNull] string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");

            try
            {
                // NOTE: order is important because they all derive from InstrumentProducts,
                //       we need to match a Varcorder format file to a Varcorder instrument, 
                //       match an Amcorder format file to an Amcorder instrument, etc.

                var productTypes = new[]
                {
                    TaltaTecInstrument.TaltaTecProductType.Varcorder,
                    TaltaTecInstrument.TaltaTecProductType.Tms,
                    TaltaTecInstrument.TaltaTecProductType.Amcorder
                };

                // The first product type whose construction and title check both succeed wins; if
                // none match the method returns null rather than throwing.
                foreach (var productType in productTypes)
                {
                    var instrumentDataFile = LoadInstrumentDataFile(fileName, productType);
                    if (instrumentDataFile != null)
                        return instrumentDataFile;
                }
            }
            catch
            {
            }
            return null;
        }

        [CanBeNull]
        public static InstrumentDataFile CreateInstrumentDataFile(TaltaTecInstrument.TaltaTecProductType productType)
        {
            // Only these three product types have templates; any other value throws here before a
            // template is looked up.
            if (productType != TaltaTecInstrument.TaltaTecProductType.Amcorder &&
                productType != TaltaTecInstrument.TaltaTecProductType.Tms &&
                productType != TaltaTecInstrument.TaltaTecProductType.Varcorder)
                throw new TaltaTecNotSupportedException(productType.ToString());

            var newInstrumentDataFile = new InstrumentDataFile(productType);
            // An empty header is written to group 0 so the header cells hold the blank values of a
            // new InstrumentDataFileHeader; a template that fails its own title check yields null.
            if (ValidateDataFile(newInstrumentDataFile, productType))
            {
                var header = new InstrumentDataFileHeader();
                newInstrumentDataFile.SetFileHeader(header);
            }
            else
                // invalid template
                newInstrumentDataFile = null;
            return newInstrumentDataFile;
        }

        [CanBeNull]
        public InstrumentDataFileReading GetReading(int rowIndex, int groupIndex = 0)
        {
            if (rowIndex < 0) throw new ArgumentOutOfRangeException("rowIndex");
            // Unlike SetReading, reading is limited to groups that already exist.
            if (groupIndex < 0 || groupIndex >= NumberOfGroups) throw new ArgumentOutOfRangeException("groupIndex");

            try
            {
                var reading = new InstrumentDataFileReading();

                // reading columns common to ALL instruments
                var rawTimestamp = GetRawDataReading(rowIndex, timestampColumn, groupIndex) as double?;
                // The timestamp cell must hold a number; it is read as an OLE Automation date, so
                // a text or empty cell ends the read with null.
                if (rawTimestamp == null || !rawTimestamp.HasValue)
                    throw new TaltaTecException("Invalid timestamp");
                reading.Timestamp = DateTime.FromOADate(rawTimestamp.Value);

                // The casts below to double? throw InvalidCastException when a cell holds text,
                // and the catch turns that into a null result.
                if (DataFileProductType == TaltaTecInstrument.TaltaTecProductType.Varcorder ||
                    DataFileProductType == TaltaTecInstrument.TaltaTecProductType.Amcorder)
                {
                    // those readings important only to AMCORDER or VARCORDER:
                    reading.Amperes = (double?)GetRawDataReading(rowIndex, ampsColumn, groupIndex);
                    // Amperes is required for both products; an empty cell makes the whole reading
                    // null.
                    if (!reading.Amperes.HasValue)
                        throw new TaltaTecException("Invalid Amperes");

                    // Amcorder leaves the power factor and kilovar columns at -1 in
                    // SetUpReadingIndices, so for Amcorder this block is skipped and only the
                    // timestamp and amperes are filled.
                    if (DataFileProductType == TaltaTecInstrument.TaltaTecProductType.Varcorder ||
                       ((pfLeadColumn >= 0) && (pfLagColumn >= 0) && (kvarsColumn >= 0)))
                    {
                        reading.PfLead = (double?)GetRawDataReading(rowIndex, pfLeadColumn, groupIndex);
                        reading.PfLag = (double?)GetRawDataReading(rowIndex, pfLagColumn, groupIndex);
                        // Only one of lead or lag has to be present, so a reading may carry just
                        // one power factor.
                        if (!reading.PfLead.HasValue && !reading.PfLag.HasValue)
                            throw new TaltaTecException("Invalid power factor");

                        reading.Kvars = (double?)GetRawDataReading(rowIndex, kvarsColumn, groupIndex);
                        if (!reading.Kvars.HasValue)
                            throw new TaltaTecException("Invalid KVARS");

                        // kWh is optional because its named range may be absent; when the column
                        // exists its value becomes required.
                        if (kwhColumn >= 0)
                        {
                            reading.Kwh = (double?)GetRawDataReading(rowIndex, kwhColumn, groupIndex);
                            if (!reading.Kwh.HasValue)
                                throw new TaltaTecException("Invalid kWh");
                        }
                    }
                }
                else if (DataFileProductType == TaltaTecInstrument.TaltaTecProductType.Tms)
                {
                    // those readings important only to TMS
                    reading.Voltage = (double?)GetRawDataReading(rowIndex, voltageColumn, groupIndex);
                    // TMS values are all optional: empty cells stay null, and no check here
                    // rejects the reading.
                    reading.CurrentA = (double?)GetRawDataReading(rowIndex, currentAColumn, groupIndex);
                    reading.CurrentB = (double?)GetRawDataReading(rowIndex, currentBColumn, groupIndex);
                    reading.EnergyA = (double?)GetRawDataReading(rowIndex, energyAColumn, groupIndex);
                    reading.EnergyB = (double?)GetRawDataReading(rowIndex, energyBColumn, groupIndex);
                    reading.BatteryCondition = (string)GetRawDataReading(rowIndex, batteryConditionColumn, groupIndex);
                    reading.PowerRestored = (string)GetRawDataReading(rowIndex, powerRestoredColumn, groupIndex);
                }

                return reading;
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// A null reading is replaced by an empty one, so every column for the product is written
        /// with its null value. Writing to a group index at or beyond NumberOfGroups adds that
        /// group; see SetRawDataReading.
        /// </summary>
        public void SetReading([CanBeNull] InstrumentDataFileReading reading, int rowIndex, int groupIndex = 0)
        {
            if (rowIndex < 0) throw new ArgumentOutOfRangeException("rowIndex");
            if (groupIndex < 0) throw new ArgumentOutOfRangeException("groupIndex");

            if (reading == null)
                reading = new InstrumentDataFileReading();

            // Timestamps are stored as OLE Automation date numbers, the same form GetReading reads
            // back with DateTime.FromOADate.
            var oleTimestamp = reading.Timestamp == null ? null : (double?)reading.Timestamp.Value.ToOADate();

            // reading columns common to ALL instruments
            SetRawDataReading(Utilities.DoubleOrNothing(oleTimestamp), rowIndex, timestampColumn, groupIndex);

            switch (DataFileProductType)
            {
                case TaltaTecInstrument.TaltaTecProductType.Amcorder:
                case TaltaTecInstrument.TaltaTecProductType.Varcorder:
                    // those readings important only to AMCORDER or VARCORDER:
                    SetRawDataReading(Utilities.DoubleOrNothing(reading.Amperes), rowIndex, ampsColumn, groupIndex);

                    // Mirrors the condition in GetReading, so Amcorder writes only timestamp and
                    // amperes while Varcorder also writes power factors, kilovars and, when
                    // located, kWh.
                    if (DataFileProductType == TaltaTecInstrument.TaltaTecProductType.Varcorder ||
                       ((pfLeadColumn >= 0) && (pfLagColumn >= 0) && (kvarsColumn >= 0)))
                    {
                        SetRawDataReading(Utilities.DoubleOrNothing(reading.PfLead), rowIndex, pfLeadColumn, groupIndex);
                        SetRawDataReading(Utilities.DoubleOrNothing(reading.PfLag), rowIndex, pfLagColumn, groupIndex);

                        SetRawDataReading(Utilities.DoubleOrNothing(reading.Kvars), rowIndex, kvarsColumn, groupIndex);
                        if (kwhColumn >= 0)
                        {
                            SetRawDataReading(Utilities.DoubleOrNothing(reading.Kwh), rowIndex, kwhColumn, groupIndex);
                        }
                    }
                    break;

                case TaltaTecInstrument.TaltaTecProductType.Tms:
                    // those readings important only to TMS
                    SetRawDataReading(Utilities.DoubleOrNothing(reading.Voltage),  rowIndex, voltageColumn, groupIndex);
                    SetRawDataReading(Utilities.DoubleOrNothing(reading.CurrentA), rowIndex, currentAColumn, groupIndex);
                    SetRawDataReading(Utilities.DoubleOrNothing(reading.CurrentB), rowIndex, currentBColumn, groupIndex);
                    SetRawDataReading(Utilities.DoubleOrNothing(reading.EnergyA),  rowIndex, energyAColumn,  groupIndex);
                    SetRawDataReading(Utilities.DoubleOrNothing(reading.EnergyB),  rowIndex, energyBColumn,  groupIndex);
                    SetRawDataReading(reading.BatteryCondition, rowIndex, batteryConditionColumn, groupIndex);
                    SetRawDataReading(reading.PowerRestored,    rowIndex, powerRestoredColumn,    groupIndex);
                    break;
            }
        }

        /// <summary>
        /// For groups above 0 the cells are found by shifting the group-0 named cells right, so
        /// group 2 with rightMostColumn 8 writes INSTRUMENT_NAME 16 columns to the right of its
        /// named cell.
        /// </summary>
        public void SetFileHeader([NotNull] InstrumentDataFileHeader header, int groupIndex = 0)
        {
            if (header == null) throw new ArgumentNullException("header");

            // The group must already exist in fileHeader, or the indexer throws. Header cells are
            // written to the group-0 named cells shifted right by the group's column offset.
            fileHeader[groupIndex] = header;

            SetCellValue(TemplateRangeName.INSTRUMENT_NAME, fileHeader[groupIndex].Name, groupIndex);
            SetCellValue(TemplateRangeName.INSTRUMENT_SERIAL, fileHeader[groupIndex].Serial, groupIndex);
            SetCellValue(TemplateRangeName.INSTRUMENT_DESCRIPTION, fileHeader[groupIndex].Description, groupIndex);
            // Only the header fields that PopulateFileHeader reads for the product type are
            // written; the others in the header object are ignored.
            switch (DataFileProductType)
            {
                case TaltaTecInstrument.TaltaTecProductType.Amcorder:
                case TaltaTecInstrument.TaltaTecProductType.Varcorder:
                    SetCellValue(TemplateRangeName.INSTRUMENT_CLOCK_STATUS, fileHeader[groupIndex].ClockStatus, groupIndex);
                    SetCellValue(TemplateRangeName.INSTRUMENT_SAMPLE_INTERVAL, fileHeader[groupIndex].SampleInterval, groupIndex);
                    SetCellValue(TemplateRangeName.INSTRUMENT_LOG_INTERVAL, fileHeader[groupIndex].LogInterval, groupIndex);
                    if (DataFileProductType == TaltaTecInstrument.TaltaTecProductType.Varcorder)
                        SetCellValue(TemplateRangeName.NOMINAL_PHASE_TO_GROUND_VOLTAGE, Utilities.DoubleOrNothing(fileHeader[groupIndex].NominalVoltageToGround), groupIndex);
                    break;

                case TaltaTecInstrument.TaltaTecProductType.Tms:
                    SetCellValue(TemplateRangeName.INSTRUMENT_TOTAL_BATTERY_CONDITION, fileHeader[groupIndex].BatteryCondition, groupIndex);
                    SetCellValue(TemplateRangeName.INSTRUMENT_TOTAL_LINE_CONDITION, fileHeader[groupIndex].LineCondition, groupIndex);
                    SetCellValue(TemplateRangeName.INSTRUMENT_TOTAL_POWER_RESTORED, fileHeader[groupIndex].PowerRestored, groupIndex);
                    // TotalKwh is passed as the nullable value directly, unlike
                    // NominalVoltageToGround, which goes through DoubleOrNothing first.
                    SetCellValue(TemplateRangeName.INSTRUMENT_TOTAL_KWH, fileHeader[groupIndex].TotalKwh, groupIndex);
                    SetCellValue(TemplateRangeName.INSTRUMENT_TOTAL_KWH_TIMESTAMP, fileHeader[groupIndex].TotalKwhTimestamp, groupIndex);
                    break;
            }
        }

        /// <summary>
        /// Any exception while comparing counts as a mismatch, so validation reports false rather
        /// than throwing for everything except a null argument.
        /// </summary>
        private static bool ValidateDataFile([NotNull] InstrumentDataFile newInstrumentDataFile,
                                             TaltaTecInstrument.TaltaTecProductType productType)
        {
            if (newInstrumentDataFile == null) throw new ArgumentNullException("newInstrumentDataFile");

            bool result;
            try
            {
                switch (productType)
                {
                    case TaltaTecInstrument.TaltaTecProductType.Amcorder:
                        result = newInstrumentDataFile.CellValuesAreIdentical(MUST_HAVE_AMCORDER_NAMED_RANGE);
                        break;

                    case TaltaTecInstrument.TaltaTecProductType.Varcorder:
                        result = newInstrumentDataFile.CellValuesAreIdentical(MUST_HAVE_VARCORDER_NAMED_RANGE);
                        break;

                    case TaltaTecInstrument.TaltaTecProductType.Tms:
                        result = newInstrumentDataFile.CellValuesAreIdentical(MUST_HAVE_TMS_NAMED_RANGE);
                        break;

                    default:
                        // An unsupported product type is logged and treated as invalid rather than
                        // thrown.
                        TaltaTecTrace.TraceError("{0} is not supported", productType);
                        result = false;
                        break;
                }
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        /// <summary>
        /// Both cells must hold non-empty strings that are equal by ordinal comparison, so case or
        /// a number stored in place of text counts as a mismatch. Only group 0 of the data file is
        /// compared.
        /// </summary>
        private bool CellValuesAreIdentical(TemplateRangeName templateRangeName)
        {
            var result = false;
            try
            {
                string templateValue = TemplateFile.GetCellValue(templateRangeName) as string;
                string dataValue = GetCellValue(templateRangeName) as string;
                result = !string.IsNullOrEmpty(templateValue) && !string.IsNullOrEmpty(dataValue) && string.CompareOrdinal(templateValue, dataValue) == 0;
            }
            catch
            {
            }
            return result;
        }

        [CanBeNull]
        public TXlsNamedRange GetNamedRange(TemplateRangeName templateRangeName)
        {
            // The enum member name is the defined name, for example SAMPLE_INTERVAL_TITLE.
            return GetNamedRange(templateRangeName.ToString());
        }

        [CanBeNull]
        public TXlsNamedRange GetNamedRange(string templateRangeName)
        {
            // Every lookup goes to the DataFile workbook with sheet index 0; an empty name returns
            // null without querying the workbook.
            return string.IsNullOrEmpty(templateRangeName) ? 
                null : 
                DataFile.XlsFile.GetNamedRange(templateRangeName, 0);
        }

        [CanBeNull]
        private object GetCellValue([CanBeNull] TXlsNamedRange namedRange, int groupIndex = 0)
        {
            // A missing name gives null rather than an exception; only the top-left cell of the
            // range is read, shifted right for groups above 0.
            return namedRange == null ? null : GetRawData(namedRange.Top, namedRange.Left, groupIndex);
        }

        [CanBeNull]
        private object GetCellValue(TemplateRangeName templateRangeName, int groupIndex = 0)
        {
            var namedRange = GetNamedRange(templateRangeName);
            return GetCellValue(namedRange, groupIndex);
        }

        [CanBeNull]
        private object GetCellValue(string templateRangeName, int groupIndex = 0)
        {
            var namedRange = GetNamedRange(templateRangeName);
            return GetCellValue(namedRange, groupIndex);
        }

        /// <summary>
        /// Unlike GetCellValue, writing to a name that does not exist throws, so every header field
        /// written must have its named range in the workbook.
        /// </summary>
        private void SetCellValue(TemplateRangeName templateRangeName, object value, int groupIndex = 0)
        {
            var namedRange = GetNamedRange(templateRangeName);

            if (namedRange == null)
                throw new TaltaTecUnexpectedNullValueException("namedRange");
            // Group 0 writes through the named range itself, and other groups write by row and
            // shifted column.
            if (groupIndex == 0)
                DataFile.SetCellValue(namedRange, value);
            else
                DataFile.SetCellValue(namedRange.Top, GetZeroBasedColumnForGroup(groupIndex) + namedRange.Left, value);
        }

        /// <summary>
        /// Despite its name it returns the column offset of a group, not a column: each group is
        /// rightMostColumn columns wide, so with rightMostColumn 8 group 0 adds 0, group 1 adds 8
        /// and group 2 adds 16.
        /// </summary>
        private int GetZeroBasedColumnForGroup(int groupIndex)
        {
            if (groupIndex < 0)
                throw new ArgumentOutOfRangeException("groupIndex");

            // rightMostColumn comes from RIGHT_MOST_CELL and must be at least 1, or every group
            // would overlap group 0.
            if (rightMostColumn < 1)
                throw new IndexOutOfRangeException("rightMostColumn");

            return rightMostColumn * groupIndex;
        }

        /// <summary>
        /// Row and column here are absolute one-based sheet positions; the column is the group-0
        /// column, and the group offset is added here.
        /// </summary>
        [CanBeNull]
        private object GetRawData(int rowIndex, int oneBasedColumn, int groupIndex)
        {
            if (rowIndex < 0)
                throw new ArgumentOutOfRangeException("rowIndex");

            if (oneBasedColumn <= 0)
                throw new ArgumentOutOfRangeException("oneBasedColumn");

            if (groupIndex < 0)
                throw new ArgumentOutOfRangeException("groupIndex");

            // For example, the timestamp column 1 in group 2 with rightMostColumn 8 is read from
            // sheet column 17.
            return DataFile.GetCellValue(rowIndex, GetZeroBasedColumnForGroup(groupIndex) + oneBasedColumn);
        }
        
        /// <summary>
        /// Converts a row relative to the first reading row into a sheet row; firstDataReadingRow
        /// stays -1 until SetUpReadingIndices runs, and the check stops reads before then.
        /// </summary>
        [CanBeNull]
        private object GetRawDataReading(int rowIndex, int oneBasedColumn, int groupIndex)
        {
            if (firstDataReadingRow <= 0)
                throw new IndexOutOfRangeException("firstDataReadingRow");

            return GetRawData(firstDataReadingRow + rowIndex, oneBasedColumn, groupIndex);
        }

        private void SetRawDataReading(object value, int rowIndex, int oneBasedColumn, int groupIndex)
        {
            if (rowIndex < 0)
                throw new ArgumentOutOfRangeException("rowIndex");

            if (oneBasedColumn <= 0)
                throw new ArgumentOutOfRangeException("oneBasedColumn");

            if (groupIndex < 0)
                throw new ArgumentOutOfRangeException("groupIndex");

            if (firstDataReadingRow <= 0)
                throw new IndexOutOfRangeException("firstDataReadingRow");

            // Writing to a new group raises the group count to include it and copies the header
            // block first, so later group-offset writes land beside a filled header. The count
            // jumps straight to groupIndex + 1 and only one copy is made, even if groups in
            // between were never written.
            if (groupIndex >= NumberOfGroups)
            {
                numberOfGroups = groupIndex + 1;
                // The copy is placed starting at the group offset plus the column of the value
                // being written, which for SetReading's first write is the timestamp column.
                CopyHeader(GetZeroBasedColumnForGroup(groupIndex) + oneBasedColumn);
            }

            // get the correct cell format from the template
            string templateRangeName = null;
            // The column being written picks the template name whose cell format is reused; the
            // first match in this chain wins, and unused columns at -1 never match because
            // oneBasedColumn is positive.
            if (oneBasedColumn == timestampColumn)
            {
                // special case for Timestamp format
                templateRangeName = TemplateRangeName.FIRST_READING_TIMESTAMP.ToString();
            }
            else if (oneBasedColumn == ampsColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_AMPERE.ToString();
            }
            else if (oneBasedColumn == pfLeadColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_PF_LEAD.ToString();
            }
            else if (oneBasedColumn == pfLagColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_PF_LAG.ToString();
            }
            else if (oneBasedColumn == kvarsColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_KILOVARS.ToString();
            }
            else if (oneBasedColumn == kwhColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_KWH.ToString();
            }

            // special for TMS
            else if (oneBasedColumn == voltageColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_TMS_VOLTAGE.ToString();
            }
            else if (oneBasedColumn == currentAColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_TMS_CURRENT_A.ToString();
            }
            else if (oneBasedColumn == currentBColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_TMS_CURRENT_B.ToString();
            }
            else if (oneBasedColumn == energyAColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_TMS_ENERGY_A.ToString();
            }
            else if (oneBasedColumn == energyBColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_TMS_ENERGY_B.ToString();
            }
            else if (oneBasedColumn == batteryConditionColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_TMS_BATTERY_CONDITION.ToString();
            }
            else if (oneBasedColumn == powerRestoredColumn)
            {
                templateRangeName = TemplateRangeName.FIRST_READING_TMS_POWER_RESTORED.ToString();
            }

            var actualRow    = firstDataReadingRow + rowIndex;
            var actualColumn = GetZeroBasedColumnForGroup(groupIndex) + oneBasedColumn;

            // The format is taken from the first-reading cell of the template, so every row of a
            // column gets the same format as the template's first row.
            int? cellFormat = TemplateFile.GetCellFormat(templateRangeName);
            DataFile.SetCellValue(actualRow, actualColumn, value, cellFormat);
        }

        /// <summary>
        /// Copies the block from row 1, column 1 down to the first reading row and across to
        /// RIGHT_MOST_CELL, so the header titles and the formatted first reading row are repeated
        /// for the new group.
        /// </summary>
        private void CopyHeader(int destinationColumn)
        {
            var rightMostCell = GetNamedRange(TemplateRangeName.RIGHT_MOST_CELL);
            if (rightMostCell == null)
                throw new TaltaTecUnexpectedNullValueException("rightMostCell");

            var firstReading = GetNamedRange(TemplateRangeName.FIRST_READING_TIMESTAMP);
            if (firstReading == null)
                throw new TaltaTecUnexpectedNullValueException("firstReadingCell");

            // The copy ends on the first reading row itself, so that row's cells are included in
            // the copied block.
            int destinationRow    = firstReading.Top;
            int maxColumnToCopy   = rightMostCell.Left;

            var sourceRange = new TXlsCellRange(1, 1, destinationRow, maxColumnToCopy);
            // The block is copied into place at the destination column without shifting any
            // existing cells.
            DataFile.XlsFile.InsertAndCopyRange(sourceRange, 1, destinationColumn, 1, TFlxInsertMode.NoneDown);
        }

        /// <summary>
        /// Counts groups by checking the first reading row of group 0, 1, 2 and so on; the count
        /// stops at the first group whose timestamp cell is empty or not a number, because unboxing
        /// null or a non-double throws.
        /// </summary>
        private void DetectNumberOfGroups()
        {
            var i = 0;
            while (true)
            {
                try
                {
                    // A cell past the last used column reads as empty, which ends the loop; a data
                    // file with no first reading in group 0 gives a count of 0.
                    DateTime.FromOADate((double)GetRawDataReading(0, timestampColumn, i));
                }
                catch
                {
                    break;
                }
                i++;
            }
            numberOfGroups = i;
        }

        /// <summary>
        /// Every required name is dereferenced directly, so a missing name throws
        /// NullReferenceException; in the load path that exception makes the caller try the next
        /// product type.
        /// </summary>
        private void SetUpReadingIndices(TaltaTecInstrument.TaltaTecProductType productType)
        {

            // The left edge of RIGHT_MOST_CELL is used as the width of one group for all later
            // offsets.
            rightMostColumn = GetNamedRange(TemplateRangeName.RIGHT_MOST_CELL).Left;

            // The first reading row and the timestamp column both come from the same named cell,
            // so readings start on that row for every column.
            firstDataReadingRow = GetNamedRange(TemplateRangeName.FIRST_READING_TIMESTAMP).Top;

            timestampColumn = GetNamedRange(TemplateRangeName.FIRST_READING_TIMESTAMP).Left;
            switch (productType)
            {
                case TaltaTecInstrument.TaltaTecProductType.Amcorder:
                case TaltaTecInstrument.TaltaTecProductType.Varcorder:
                    {
                        ampsColumn = GetNamedRange(TemplateRangeName.FIRST_READING_AMPERE).Left;

                        // Amcorder locates only the amperes column; the power factor and kilovar
                        // columns stay -1, which is what GetReading and SetReading test to skip
                        // them.
                        if (productType == TaltaTecInstrument.TaltaTecProductType.Varcorder)
                        {
                            pfLeadColumn = GetNamedRange(TemplateRangeName.FIRST_READING_PF_LEAD).Left;
                            pfLagColumn = GetNamedRange(TemplateRangeName.FIRST_READING_PF_LAG).Left;
                            kvarsColumn = GetNamedRange(TemplateRangeName.FIRST_READING_KILOVARS).Left;

                            // kWh is the only optional reading column: when its name is missing
                            // kwhColumn stays -1 and kWh is neither read nor written.
                            var kwhRange = GetNamedRange(TemplateRangeName.FIRST_READING_KWH);
                            if (kwhRange != null)
                                kwhColumn = kwhRange.Left;
                        }
                    }
                    break;

                case TaltaTecInstrument.TaltaTecProductType.Tms:
                    {
                        voltageColumn = GetNamedRange(TemplateRangeName.FIRST_READING_TMS_VOLTAGE).Left;
                        currentAColumn = GetNamedRange(TemplateRangeName.FIRST_READING_TMS_CURRENT_A).Left;
                        currentBColumn = GetNamedRange(TemplateRangeName.FIRST_READING_TMS_CURRENT_B).Left;
                        energyAColumn = GetNamedRange(TemplateRangeName.FIRST_READING_TMS_ENERGY_A).Left;
                        energyBColumn = GetNamedRange(TemplateRangeName.FIRST_READING_TMS_ENERGY_B).Left;
                        batteryConditionColumn = GetNamedRange(TemplateRangeName.FIRST_READING_TMS_BATTERY_CONDITION).Left;
                        powerRestoredColumn = GetNamedRange(TemplateRangeName.FIRST_READING_TMS_POWER_RESTORED).Left;
                    }
                    break;
            }
            // Groups can only be counted after the timestamp column and first reading row are
            // known.
            DetectNumberOfGroups();
        }

        /// <summary>
        /// Adds one header per detected group; each field is read from its group-0 named cell
        /// shifted right by the group offset.
        /// </summary>
        private void PopulateFileHeader(TaltaTecInstrument.TaltaTecProductType productType)
        {
            for (var i = 0; i < numberOfGroups; i++)
            {
                fileHeader.Add(new InstrumentDataFileHeader());

                // The as string casts turn numeric or empty cells into null, so a name stored as a
                // number reads as null.
                fileHeader[i].Name = GetCellValue(TemplateRangeName.INSTRUMENT_NAME, i) as string;
                fileHeader[i].Description = GetCellValue(TemplateRangeName.INSTRUMENT_DESCRIPTION, i) as string;

                var serialNumber = GetCellValue(TemplateRangeName.INSTRUMENT_SERIAL, i);
                // Serial uses ToString instead, so a serial stored as a number is still returned
                // as text.
                fileHeader[i].Serial = (serialNumber == null) ? null : serialNumber.ToString();

                switch (productType)
                {
                    case TaltaTecInstrument.TaltaTecProductType.Amcorder:
                    case TaltaTecInstrument.TaltaTecProductType.Varcorder:
                        fileHeader[i].ClockStatus = GetCellValue(TemplateRangeName.INSTRUMENT_CLOCK_STATUS, i) as string;
                        fileHeader[i].SampleInterval = GetCellValue(TemplateRangeName.INSTRUMENT_SAMPLE_INTERVAL, i) as string;
                        fileHeader[i].LogInterval = GetCellValue(TemplateRangeName.INSTRUMENT_LOG_INTERVAL, i) as string;
                        if (productType == TaltaTecInstrument.TaltaTecProductType.Varcorder)
                            fileHeader[i].NominalVoltageToGround = GetCellValue(TemplateRangeName.NOMINAL_PHASE_TO_GROUND_VOLTAGE, i) as double?;
                        break;

                    case TaltaTecInstrument.TaltaTecProductType.Tms:
                        fileHeader[i].BatteryCondition = GetCellValue(TemplateRangeName.INSTRUMENT_TOTAL_BATTERY_CONDITION, i) as string;
                        fileHeader[i].LineCondition = GetCellValue(TemplateRangeName.INSTRUMENT_TOTAL_LINE_CONDITION, i) as string;
                        fileHeader[i].PowerRestored = GetCellValue(TemplateRangeName.INSTRUMENT_TOTAL_POWER_RESTORED, i) as string;
                        fileHeader[i].TotalKwh = GetCellValue(TemplateRangeName.INSTRUMENT_TOTAL_KWH, i) as double?;
                        fileHeader[i].TotalKwhTimestamp = GetCellValue(TemplateRangeName.INSTRUMENT_TOTAL_KWH_TIMESTAMP, i) as string;
                        break;
                }
            }
        }

        /// <summary>
        /// Always returns a new template object for a supported type and throws for others, so the
        /// null result the attribute allows does not occur in the shown code.
        /// </summary>
        [CanBeNull]
        private static InstrumentFileTemplate GetTemplateForProductType(TaltaTecInstrument.TaltaTecProductType productType, bool useLegacyFileFormat = false)
        {
            InstrumentFileTemplate result;
            switch (productType)
            {
                case TaltaTecInstrument.TaltaTecProductType.Amcorder:
                    result = new InstrumentFileTemplate(Resources.FileTemplate_Amcorder);
                    break;

                case TaltaTecInstrument.TaltaTecProductType.Varcorder:
                    // The legacy Varcorder template is chosen when the constructor finds the data
                    // file is not a valid current template.
                    result = useLegacyFileFormat ?
                             new InstrumentFileTemplate(Resources.FileTemplate_Varcorder_Legacy) :
                             new InstrumentFileTemplate(Resources.FileTemplate_Varcorder);
                    break;

                case TaltaTecInstrument.TaltaTecProductType.Tms:
                    result = new InstrumentFileTemplate(Resources.FileTemplate_TMS);
                    break;

                default:
                    throw new TaltaTecNotSupportedException(String.Format("{0}", productType));
            }

            return result;
        }

        /// <summary>
        /// Interactive check: opens a chosen file, shows every named range value, then shows up to
        /// ten readings of group 0 and stops at the first row GetReading rejects. Only the Amcorder
        /// and Varcorder fields are printed.
        /// </summary>
        public static void TestLoad()
        {
            var openFileDialog = new OpenFileDialog();
            if (openFileDialog.ShowDialog(InstrumentDisplayForm.GetInstance) == DialogResult.OK)
            {
                var instrumentDataFile = InstrumentDataFile.LoadInstrumentDataFile(openFileDialog.FileName);
                // A null file shows the error text and returns before any reading is attempted.
                MessageBox.Show(instrumentDataFile == null ? "Can't open file" : instrumentDataFile.DumpNamedRangeValues());
                if (instrumentDataFile == null)
                    return;

                var rdgs = new StringBuilder();
                for (var i = 0; i < 10; i++)
                {
                    var reading = instrumentDataFile.GetReading(i);
                    if (reading == null)
                        break;
                    rdgs.AppendFormat("RDG #{0}\n", i);
                    rdgs.AppendFormat("\treading.Timestamp = {0}\n", reading.Timestamp);
                    rdgs.AppendFormat("\treading.Amperes   = {0}\n", reading.Amperes);
                    rdgs.AppendFormat("\treading.PfLead    = {0}\n", reading.PfLead);
                    rdgs.AppendFormat("\treading.PfLag     = {0}\n", reading.PfLag);
                    rdgs.AppendFormat("\treading.Kvars     = {0}\n", reading.Kvars);
                }
                MessageBox.Show(rdgs.ToString());
            }
        }

        /// <summary>
        /// Lists every enum name with its value; a missing name, an empty cell or any lookup error
        /// is shown as null.
        /// </summary>
        public string DumpNamedRangeValues()
        {
            var rv = new StringBuilder();
            // The product type heads the dump, followed by a blank line and one line per name.
            rv.AppendLine(DataFileProductType.ToString());
            rv.AppendLine();

            foreach (var rangeName in Enum.GetNames(typeof(TemplateRangeName)))
            {
                rv.AppendFormat("{0} = ", rangeName);
                try
                {
                    // check range value for Group #0 only because this is a test dump
                    object rangeValue = GetCellValue(rangeName);
                    if (rangeValue == null)
                        throw new TaltaTecUnexpectedNullValueException("val");
                    rv.AppendLine(rangeValue.ToString());
                }
                catch
                {
                    rv.AppendLine("null");
                }
            }
            return rv.ToString();
        }

        /// <summary>
        /// Builds a reading whose timestamp and values grow with the seed: seed 5 gives a timestamp
        /// five minutes after now and amperes 65.111, with lead, lag and kilovars at 65.222, 65.333
        /// and 65.444.
        /// </summary>
        private static InstrumentDataFileReading GetRandomInstrumentDataFileReading(int seed)
        {
            return new InstrumentDataFileReading
                   {
                       Timestamp = DateTime.Now.AddMinutes(seed),
                       Amperes   = 60 + seed + 0.111,
                       PfLead    = 60 + seed + 0.222,
                       PfLag     = 60 + seed + 0.333,
                       Kvars     = 60 + seed + 0.444
                   };
        }
    }
}
