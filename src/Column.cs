/*
 * Describes where a field's value sits in a file, either by Index or by ColumnName. FieldColumn
 * constructors set one of the two, while ExportColumn<T> constructors can set both. Key and Ignore
 * start as false.
 */
using System;

namespace Evrerel.ImportExport
{
    /// <summary>
    /// Parse column info
    /// </summary>
    public class Column
    {
        public Column()
        {
            Key = false;
            Ignore = false;
        }

        /// <summary>
        /// index of column, start with 0
        /// </summary>
        public int? Index { get; set; }

        /// <summary>
        /// column name
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// unique or key
        /// </summary>
        public bool Key { get; set; }

        /// <summary>
        /// the specified colum will not be included when parsing 
        /// </summary>
        public bool Ignore { get; set; }
    }
}
