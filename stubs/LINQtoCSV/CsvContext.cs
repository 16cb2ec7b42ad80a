// Stand-in for LINQtoCSV's CsvContext, CsvFileDescription, IDataRow and DataRowItem: reads a CSV file (quoted fields, doubled quotes, line breaks inside quotes) into raw rows.
namespace LINQtoCSV
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Text;

    /// <summary>How a CSV file is laid out.</summary>
    public class CsvFileDescription
    {
        public CsvFileDescription()
        {
            this.SeparatorChar = ',';
            this.FirstLineHasColumnNames = true;
        }

        public char SeparatorChar { get; set; }

        /// <summary>Gets or sets a value indicating whether the first line holds the column names (and is skipped).</summary>
        public bool FirstLineHasColumnNames { get; set; }
    }

    /// <summary>One field of a row, with the line it starts on (1-based).</summary>
    public class DataRowItem
    {
        public DataRowItem(string value, int lineNbr)
        {
            this.Value = value;
            this.LineNbr = lineNbr;
        }

        public string Value { get; private set; }

        public int LineNbr { get; private set; }
    }

    /// <summary>A row read as raw fields.</summary>
    public interface IDataRow
    {
        int Count { get; }

        DataRowItem this[int index] { get; set; }

        void Add(DataRowItem item);
    }

    public class CsvContext
    {
        /// <summary>Reads every row of the file as raw fields.</summary>
        public IEnumerable<T> Read<T>(string fileName, CsvFileDescription fileDescription) where T : class, IDataRow, new()
        {
            if (fileDescription == null)
            {
                throw new ArgumentNullException("fileDescription");
            }

            // Every row is read and the file closed before Read returns, so a missing file fails
            // at the call itself; LINQtoCSV's Read defers reading the file until the result is
            // enumerated.
            var rows = new List<T>();
            using (var reader = new StreamReader(fileName, Encoding.UTF8, true))
            {
                var lineNbr = 1;
                var first = true;
                List<DataRowItem> fields;
                while ((fields = ReadRow(reader, fileDescription.SeparatorChar, ref lineNbr)) != null)
                {
                    if (first && fileDescription.FirstLineHasColumnNames)
                    {
                        first = false;
                        continue;
                    }

                    first = false;
                    var row = new T();
                    foreach (var field in fields)
                    {
                        row.Add(field);
                    }

                    rows.Add(row);
                }
            }

            return rows;
        }

        /// <summary>Reads one record; null at the end of the file. Blank lines give no record.</summary>
        private static List<DataRowItem> ReadRow(TextReader reader, char separator, ref int lineNbr)
        {
            while (reader.Peek() == '\r' || reader.Peek() == '\n')
            {
                if (reader.Read() == '\n')
                {
                    lineNbr++;
                }
            }

            if (reader.Peek() < 0)
            {
                return null;
            }

            var fields = new List<DataRowItem>();
            var value = new StringBuilder();
            var fieldLine = lineNbr;
            var quoted = false;
            while (true)
            {
                var c = reader.Read();
                if (quoted)
                {
                    if (c < 0)
                    {
                        break;
                    }

                    if (c == '"')
                    {
                        if (reader.Peek() == '"')
                        {
                            value.Append('"');
                            reader.Read();
                        }
                        else
                        {
                            quoted = false;
                        }
                    }
                    else
                    {
                        if (c == '\n')
                        {
                            lineNbr++;
                        }

                        value.Append((char)c);
                    }
                }
                else if (c == '"')
                {
                    quoted = true;
                }
                else if (c == separator)
                {
                    fields.Add(new DataRowItem(value.ToString(), fieldLine));
                    value.Clear();
                    fieldLine = lineNbr;
                }
                else if (c < 0 || c == '\n' || c == '\r')
                {
                    if (c == '\r' && reader.Peek() == '\n')
                    {
                        reader.Read();
                    }

                    if (c >= 0)
                    {
                        lineNbr++;
                    }

                    break;
                }
                else
                {
                    value.Append((char)c);
                }
            }

            fields.Add(new DataRowItem(value.ToString(), fieldLine));
            return fields;
        }
    }
}
