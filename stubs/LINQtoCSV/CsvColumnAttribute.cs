// Stand-in for LINQtoCSV's CsvColumnAttribute: names a property's CSV column and its position.
namespace LINQtoCSV
{
    using System;

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class CsvColumnAttribute : Attribute
    {
        public CsvColumnAttribute()
        {
            this.FieldIndex = int.MaxValue;
        }

        /// <summary>Gets or sets the column's name in the header line.</summary>
        public string Name { get; set; }

        /// <summary>Gets or sets the column's position; columns are ordered by it.</summary>
        public int FieldIndex { get; set; }
    }
}
