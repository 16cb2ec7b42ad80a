// Stand-in for the control library's grid (on DataGridView), its columns and its CSV export.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace Telerik.WinControls.UI
{
    public enum GridViewAutoSizeColumnsMode { None, Fill }
    public enum GridViewSelectionMode { FullRowSelect, CellSelect }
    public enum SystemRowPosition { Top, Bottom }
    public enum BestFitColumnMode { None, DisplayedDataCells, AllCells }

    /// <summary>A grid column: FieldName is the bound property, FormatString ("{0:N1}") formats the shown value.</summary>
    public class GridViewDataColumn : DataGridViewTextBoxColumn
    {
        public string FieldName { get => DataPropertyName; set => DataPropertyName = value; }
        public string FormatString { get; set; }
        public Type DataType { get => ValueType; set => ValueType = value; }
    }

    public class GridViewTextBoxColumn : GridViewDataColumn
    {
    }

    public class GridViewDecimalColumn : GridViewDataColumn
    {
        /// <summary>
        /// This is stored only. Shown values are formatted by FormatString alone and edits go
        /// through the plain text box cell, while Telerik applies DecimalPlaces to its spin editor.
        /// </summary>
        public int DecimalPlaces { get; set; }
    }

    public class GridViewDateTimeColumn : GridViewDataColumn
    {
        public GridViewDateTimeColumn() { DataType = typeof(DateTime); }

        public DateTimePickerFormat Format { get; set; }

        public new BestFitColumnMode AutoSizeMode
        {
            get => base.AutoSizeMode == DataGridViewAutoSizeColumnMode.DisplayedCells ? BestFitColumnMode.DisplayedDataCells : BestFitColumnMode.None;
            set => base.AutoSizeMode = value == BestFitColumnMode.DisplayedDataCells ? DataGridViewAutoSizeColumnMode.DisplayedCells
                : value == BestFitColumnMode.AllCells ? DataGridViewAutoSizeColumnMode.AllCells : DataGridViewAutoSizeColumnMode.NotSet;
        }
    }

    public class GridViewColumnCollection
    {
        private readonly DataGridView grid;

        internal GridViewColumnCollection(DataGridView grid) { this.grid = grid; }

        public int Count => grid.Columns.Count;
        public void Clear() => grid.Columns.Clear();
        public void Add(GridViewDataColumn column) => grid.Columns.Add(column);
        public void AddRange(params GridViewDataColumn[] columns) => grid.Columns.AddRange(columns);
    }

    public class TableViewDefinition
    {
    }

    /// <summary>The grid's settings, handed on to the DataGridView.</summary>
    public class GridViewTemplate : ISupportInitialize
    {
        private readonly RadGridView grid;

        internal GridViewTemplate(RadGridView grid)
        {
            this.grid = grid;
            Columns = new GridViewColumnCollection(grid);
        }

        public GridViewColumnCollection Columns { get; }
        public bool AllowAddNewRow { get => grid.AllowUserToAddRows; set => grid.AllowUserToAddRows = value; }
        public bool AllowDeleteRow { get => grid.AllowUserToDeleteRows; set => grid.AllowUserToDeleteRows = value; }
        public bool AllowColumnReorder { get => grid.AllowUserToOrderColumns; set => grid.AllowUserToOrderColumns = value; }
        public bool AllowRowResize { get => grid.AllowUserToResizeRows; set => grid.AllowUserToResizeRows = value; }
        public bool AllowEditRow { get => !grid.ReadOnly; set => grid.ReadOnly = !value; }
        /// <summary>
        /// AllowColumnChooser, AllowDragToGroup, AddNewRowPosition, EnableGrouping, EnableSorting
        /// and EnableFiltering only store their values here. Unlike in Telerik, no column chooser,
        /// group panel, filter row or moved new row follows from them.
        /// </summary>
        public bool AllowColumnChooser { get; set; }
        public bool AllowDragToGroup { get; set; }
        public SystemRowPosition AddNewRowPosition { get; set; }
        public bool AutoGenerateColumns { get => grid.AutoGenerateColumns; set => grid.AutoGenerateColumns = value; }
        public GridViewAutoSizeColumnsMode AutoSizeColumnsMode { get => grid.AutoSizeColumnsMode; set => grid.AutoSizeColumnsMode = value; }
        public bool EnableAlternatingRowColor { get => grid.EnableAlternatingRowColor; set => grid.EnableAlternatingRowColor = value; }
        public bool EnableGrouping { get; set; }
        public bool EnableSorting { get; set; } = true;
        public bool EnableFiltering { get; set; }
        public bool MultiSelect { get => grid.MultiSelect; set => grid.MultiSelect = value; }
        public bool ReadOnly { get => grid.ReadOnly; set => grid.ReadOnly = value; }
        public bool ShowRowHeaderColumn { get => grid.RowHeadersVisible; set => grid.RowHeadersVisible = value; }
        public GridViewSelectionMode SelectionMode
        {
            get => grid.SelectionMode == DataGridViewSelectionMode.FullRowSelect ? GridViewSelectionMode.FullRowSelect : GridViewSelectionMode.CellSelect;
            set => grid.SelectionMode = value == GridViewSelectionMode.FullRowSelect ? DataGridViewSelectionMode.FullRowSelect : DataGridViewSelectionMode.CellSelect;
        }
        public TableViewDefinition ViewDefinition { get; set; }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GridCellElement
    {
        internal GridCellElement(object value) { Value = value; }
        public object Value { get; }
        public Color BackColor { get; set; }
    }

    public class CellFormattingEventArgs : EventArgs
    {
        internal CellFormattingEventArgs(GridCellElement cellElement) { CellElement = cellElement; }
        public GridCellElement CellElement { get; }
    }

    public delegate void CellFormattingEventHandler(object sender, CellFormattingEventArgs e);

    /// <summary>
    /// This derives from DataGridView rather than from Telerik's own control base, so the WinForms
    /// grid's members and events show through beside these.
    /// </summary>
    public class RadGridView : DataGridView
    {
        private RootRadElement root;
        private bool enableAlternatingRowColor;

        public RadGridView()
        {
            MasterTemplate = new GridViewTemplate(this);
            // Telerik's grid shows the row for adding items by default. This stub starts with it
            // hidden, and AllowAddNewRow turns it on.
            AllowUserToAddRows = false;
        }

        public RootRadElement RootElement => root ?? (root = RadControlHelper.CreateRoot(this));
        public bool EnableCodedUITests { get; set; }
        public string ThemeName { get; set; }
        public GridViewTemplate MasterTemplate { get; }
        public bool EnableFastScrolling { get; set; }
        public bool EnableKineticScrolling { get; set; }
        public bool ShowGroupPanel { get; set; }
        public bool AutoGenerateHierarchy { get; set; }

        public bool EnableAlternatingRowColor
        {
            get => enableAlternatingRowColor;
            set
            {
                enableAlternatingRowColor = value;
                AlternatingRowsDefaultCellStyle.BackColor = value ? Color.FromArgb(235, 240, 247) : Color.Empty;
            }
        }

        public new GridViewAutoSizeColumnsMode AutoSizeColumnsMode
        {
            get => base.AutoSizeColumnsMode == DataGridViewAutoSizeColumnsMode.Fill ? GridViewAutoSizeColumnsMode.Fill : GridViewAutoSizeColumnsMode.None;
            set => base.AutoSizeColumnsMode = value == GridViewAutoSizeColumnsMode.Fill ? DataGridViewAutoSizeColumnsMode.Fill : DataGridViewAutoSizeColumnsMode.None;
        }

        private System.Collections.IList dataSource;

        /// <summary>
        /// The rows, read through the columns' FieldName from each item's own properties (a list of plain objects
        /// binds too, even while empty); a list that tells of its changes keeps the rows current.
        /// </summary>
        public new object DataSource
        {
            get => dataSource;
            set
            {
                if (dataSource is IBindingList old) old.ListChanged -= OnListChanged;
                // Only an IList binds. A DataTable or DataSet, which Telerik's grid binds through
                // IListSource, becomes null here, so the grid shows no rows.
                dataSource = value as System.Collections.IList;
                VirtualMode = dataSource != null;
                if (dataSource == null) RowCount = 0;
                if (dataSource is IBindingList list) list.ListChanged += OnListChanged;
                ShowRows();
            }
        }

        private void OnListChanged(object sender, ListChangedEventArgs e) => RadControlHelper.OnUiThread(this, ShowRows);

        /// <summary>Rows can only stand once there are columns; adding a column shows them.</summary>
        private void ShowRows()
        {
            if (dataSource == null || ColumnCount == 0) return;
            if (RowCount != dataSource.Count) RowCount = dataSource.Count;
            Invalidate();
        }

        protected override void OnColumnAdded(DataGridViewColumnEventArgs e)
        {
            base.OnColumnAdded(e);
            ShowRows();
        }

        protected override void OnCellValueNeeded(DataGridViewCellValueEventArgs e)
        {
            base.OnCellValueNeeded(e);
            if (dataSource == null || e.RowIndex >= dataSource.Count) return;
            object item = dataSource[e.RowIndex];
            string field = Columns[e.ColumnIndex].DataPropertyName;
            if (item != null && !string.IsNullOrEmpty(field)) e.Value = TypeDescriptor.GetProperties(item)[field]?.GetValue(item);
        }

        /// <summary>Raised for each cell shown or exported, with its raw value; a BackColor set on the cell colours it.</summary>
        public new event CellFormattingEventHandler CellFormatting;

        protected override void OnCellFormatting(DataGridViewCellFormattingEventArgs e)
        {
            if (e.RowIndex >= 0 && e.ColumnIndex >= 0)
            {
                // A fresh cell object is made for each call, holding only the value and a
                // BackColor. Setting BackColor alone colours the cell here, while Telerik's reused
                // cell elements also need DrawFill and a solid GradientStyle, and keep those
                // settings until they are reset.
                var cell = new GridCellElement(e.Value);
                CellFormatting?.Invoke(this, new CellFormattingEventArgs(cell));
                if (!cell.BackColor.IsEmpty) e.CellStyle.BackColor = cell.BackColor;
                if (Columns[e.ColumnIndex] is GridViewDataColumn column && !string.IsNullOrEmpty(column.FormatString) && e.Value != null && !(e.Value is DBNull))
                {
                    e.Value = string.Format(CultureInfo.CurrentCulture, column.FormatString, e.Value);
                    e.FormattingApplied = true;
                }
            }
            base.OnCellFormatting(e);
        }
    }
}

namespace Telerik.WinControls.UI.Export.CSV
{
    /// <summary>The rows an export writes before the grid's own.</summary>
    public class TableElement
    {
        internal List<string[]> Rows { get; } = new List<string[]>();
    }

    public class CSVTableCreatedEventArgs : EventArgs
    {
        internal CSVTableCreatedEventArgs(TableElement table) { CSVTableElement = table; }
        public TableElement CSVTableElement { get; }
    }

    public delegate void CSVTableCreatedEventHandler(object sender, CSVTableCreatedEventArgs e);
}

namespace Telerik.WinControls.UI.Export
{
    using Telerik.WinControls.UI.Export.CSV;

    /// <summary>Writes a grid to a CSV file: the custom rows added while CSVTableCreated runs, the column headers, then every row's shown values.</summary>
    public class ExportToCSV
    {
        private readonly RadGridView grid;

        public ExportToCSV(RadGridView grid) { this.grid = grid; }

        public string ColumnDelimiter { get; set; } = ",";
        public string RowDelimiter { get; set; } = "\r\n";

        public event CSVTableCreatedEventHandler CSVTableCreated;

        public void AddCustomCSVRow(TableElement table, string[] values) => table.Rows.Add(values);

        public void RunExport(string fileName)
        {
            var table = new TableElement();
            CSVTableCreated?.Invoke(this, new CSVTableCreatedEventArgs(table));
            List<DataGridViewColumn> columns = grid.Columns.Cast<DataGridViewColumn>().Where(c => c.Visible).OrderBy(c => c.DisplayIndex).ToList();
            table.Rows.Add(columns.Select(c => c.HeaderText).ToArray());
            foreach (DataGridViewRow row in grid.Rows)
            {
                if (row.IsNewRow) continue;
                table.Rows.Add(columns.Select(c => Convert.ToString(row.Cells[c.Index].FormattedValue, CultureInfo.CurrentCulture)).ToArray());
            }
            var text = new StringBuilder();
            foreach (string[] values in table.Rows)
            {
                text.Append(string.Join(ColumnDelimiter, values.Select(Quote))).Append(RowDelimiter);
            }
            File.WriteAllText(fileName, text.ToString(), Encoding.UTF8);
        }

        private string Quote(string value)
        {
            value = value ?? string.Empty;
            if (value.Contains(ColumnDelimiter) || value.Contains("\"") || value.Contains("\n") || value.Contains("\r"))
                return "\"" + value.Replace("\"", "\"\"") + "\"";
            return value;
        }
    }
}
