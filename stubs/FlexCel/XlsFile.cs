// Stand-in for FlexCel.XlsAdapter.XlsFile: opens, reads, writes and saves .xlsx/.xls workbooks through NPOI.
using System;
using System.Collections.Generic;
using System.IO;
using FlexCel.Core;
using NPOI.HSSF.UserModel;
using NPOI.SS;
using NPOI.SS.UserModel;
using NPOI.SS.Util;
using NPOI.XSSF.UserModel;

namespace FlexCel.XlsAdapter
{
    /// <summary>
    /// One workbook; rows and columns are 1-based and cell access goes to the active sheet.
    /// </summary>
    public class XlsFile
    {
        private IWorkbook workbook;
        private readonly bool allowOverwritingFiles;

        public XlsFile(bool allowOverwritingFiles)
        {
            this.allowOverwritingFiles = allowOverwritingFiles;
        }

        public XlsFile(string fileName, bool allowOverwritingFiles) : this(allowOverwritingFiles)
        {
            using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                Open(stream);
            }
        }

        /// <summary>Reads a whole .xlsx or .xls workbook from the stream.</summary>
        public void Open(Stream stream)
        {
            workbook = WorkbookFactory.Create(stream);
        }

        /// <summary>Index of the format an untouched cell has.</summary>
        public int DefaultFormatId
        {
            get { return workbook is HSSFWorkbook ? 0x0F : 0; }
        }

        private ISheet Sheet
        {
            get { return workbook.GetSheetAt(workbook.ActiveSheetIndex); }
        }

        /// <summary>
        /// The defined name, global when sheetIndex is 0 or local to the 1-based sheet; null when
        /// absent or when it does not point at cells.
        /// </summary>
        public TXlsNamedRange GetNamedRange(string name, int sheetIndex)
        {
            for (var i = 0; i < workbook.NumberOfNames; i++)
            {
                var xlsName = workbook.GetNameAt(i);
                if (!string.Equals(xlsName.NameName, name, StringComparison.OrdinalIgnoreCase) || xlsName.SheetIndex != sheetIndex - 1)
                    continue;
                try
                {
                    var first = new AreaReference(xlsName.RefersToFormula, workbook.SpreadsheetVersion).FirstCell;
                    return new TXlsNamedRange { Top = first.Row + 1, Left = first.Col + 1 };
                }
                catch (Exception)
                {
                    return null;
                }
            }
            return null;
        }

        /// <summary>
        /// Null for an empty cell, else a double, string, bool, TRichString, TFormula or
        /// TFlxFormulaErrorValue.
        /// </summary>
        public object GetCellValue(int row, int col)
        {
            var cell = Sheet.GetRow(row - 1)?.GetCell(col - 1);
            if (cell == null)
                return null;
            if (cell.CellType == CellType.Formula)
                return new TFormula(GetValue(cell, cell.CachedFormulaResultType));
            return GetValue(cell, cell.CellType);
        }

        private static object GetValue(ICell cell, CellType type)
        {
            switch (type)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;
                case CellType.String:
                    var text = cell.RichStringCellValue;
                    return text.NumFormattingRuns > 0 ? new TRichString(text.String) : (object)text.String;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                case CellType.Error:
                    return (TFlxFormulaErrorValue)cell.ErrorCellValue;
                default:
                    return null;
            }
        }

        /// <summary>Writes a number or text; null empties the cell and keeps its format.</summary>
        public void SetCellValue(int row, int col, object value)
        {
            var cell = GetOrCreateCell(row, col);
            if (value == null)
                cell.SetBlank();
            else if (value is string)
                cell.SetCellValue((string)value);
            else
                cell.SetCellValue(Convert.ToDouble(value));
        }

        public int GetCellFormat(int row, int col)
        {
            var cell = Sheet.GetRow(row - 1)?.GetCell(col - 1);
            return cell == null ? DefaultFormatId : cell.CellStyle.Index;
        }

        public void SetCellFormat(int row, int col, int formatIndex)
        {
            GetOrCreateCell(row, col).CellStyle = workbook.GetCellStyleAt(formatIndex);
        }

        private ICell GetOrCreateCell(int row, int col)
        {
            var sheetRow = Sheet.GetRow(row - 1) ?? Sheet.CreateRow(row - 1);
            return sheetRow.GetCell(col - 1) ?? sheetRow.CreateCell(col - 1);
        }

        /// <summary>
        /// Copies count copies of the source block side by side from (destRow, destCol), over the
        /// cells already there (NoneDown, the one mode callers use).
        /// </summary>
        public void InsertAndCopyRange(TXlsCellRange sourceRange, int destRow, int destCol, int count, TFlxInsertMode insertMode)
        {
            var height = sourceRange.Bottom - sourceRange.Top + 1;
            var width = sourceRange.Right - sourceRange.Left + 1;

            // Take the source first, as the copy may overlap it.
            var source = new CellCopy[height, width];
            for (var r = 0; r < height; r++)
                for (var c = 0; c < width; c++)
                {
                    var cell = Sheet.GetRow(sourceRange.Top - 1 + r)?.GetCell(sourceRange.Left - 1 + c);
                    source[r, c] = cell == null ? null : new CellCopy(cell);
                }

            for (var n = 0; n < count; n++)
                for (var r = 0; r < height; r++)
                    for (var c = 0; c < width; c++)
                        source[r, c]?.Put(GetOrCreateCell(destRow + r, destCol + n * width + c), source[r, c].Style);
        }

        /// <summary>
        /// Automatic saves .xlsx (and .xlsm) as Office Open XML and any other name as the older
        /// binary .xls, converting the workbook when it was read in the other format.
        /// </summary>
        public void Save(string fileName, TFileFormats fileFormat, char delimiter)
        {
            if (!allowOverwritingFiles && File.Exists(fileName))
                throw new IOException(string.Format("File \"{0}\" already exists", fileName));

            var extension = Path.GetExtension(fileName).ToLowerInvariant();
            var xlsx = extension == ".xlsx" || extension == ".xlsm";
            var target = workbook;
            if (xlsx != workbook is XSSFWorkbook)
                target = ConvertTo(xlsx ? (IWorkbook)new XSSFWorkbook() : new HSSFWorkbook());

            using (var stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
            {
                target.Write(stream, true);
            }
        }

        /// <summary>Copies sheets, cells, number formats, column widths and names into target.</summary>
        private IWorkbook ConvertTo(IWorkbook target)
        {
            var styles = new Dictionary<short, ICellStyle>();
            var dataFormat = target.CreateDataFormat();
            for (var s = 0; s < workbook.NumberOfSheets; s++)
            {
                var sheet = workbook.GetSheetAt(s);
                var targetSheet = target.CreateSheet(sheet.SheetName);
                for (var r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
                {
                    var row = sheet.GetRow(r);
                    if (row == null)
                        continue;
                    var targetRow = targetSheet.CreateRow(r);
                    foreach (var cell in row.Cells)
                    {
                        ICellStyle style;
                        if (!styles.TryGetValue(cell.CellStyle.Index, out style))
                        {
                            // Only the number format, horizontal alignment and wrap setting go
                            // into the new style, so fonts, fills and borders are lost when the
                            // workbook changes format, and merged cells and row heights are not
                            // carried over either; FlexCel keeps a workbook's formatting when it
                            // saves in the other format.
                            style = target.CreateCellStyle();
                            style.DataFormat = dataFormat.GetFormat(cell.CellStyle.GetDataFormatString());
                            style.Alignment = cell.CellStyle.Alignment;
                            style.WrapText = cell.CellStyle.WrapText;
                            styles.Add(cell.CellStyle.Index, style);
                        }
                        new CellCopy(cell).Put(targetRow.CreateCell(cell.ColumnIndex), style);
                    }
                    for (var c = 0; c < row.LastCellNum; c++)
                        targetSheet.SetColumnWidth(c, sheet.GetColumnWidth(c));
                }
            }
            target.SetActiveSheet(workbook.ActiveSheetIndex);

            for (var i = 0; i < workbook.NumberOfNames; i++)
            {
                var name = workbook.GetNameAt(i);
                var targetName = target.CreateName();
                targetName.NameName = name.NameName;
                targetName.SheetIndex = name.SheetIndex;
                targetName.RefersToFormula = name.RefersToFormula;
            }
            return target;
        }

        /// <summary>A cell's content and format, taken so it can be written elsewhere.</summary>
        private class CellCopy
        {
            private readonly CellType type;
            private readonly object value;

            public CellCopy(ICell cell)
            {
                type = cell.CellType;
                Style = cell.CellStyle;
                switch (type)
                {
                    case CellType.Numeric: value = cell.NumericCellValue; break;
                    case CellType.String: value = cell.StringCellValue; break;
                    case CellType.Boolean: value = cell.BooleanCellValue; break;
                    case CellType.Formula: value = cell.CellFormula; break;
                    case CellType.Error: value = cell.ErrorCellValue; break;
                }
            }

            public ICellStyle Style { get; }

            public void Put(ICell cell, ICellStyle style)
            {
                switch (type)
                {
                    case CellType.Numeric: cell.SetCellValue((double)value); break;
                    case CellType.String: cell.SetCellValue((string)value); break;
                    case CellType.Boolean: cell.SetCellValue((bool)value); break;
                    case CellType.Formula: cell.SetCellFormula((string)value); break;
                    case CellType.Error: cell.SetCellErrorValue((byte)value); break;
                    default: cell.SetBlank(); break;
                }
                cell.CellStyle = style;
            }
        }
    }
}
