/*
 * Holds one value read from a file together with its column position, row number and column name.
 * Row groups these cells and finds them by ColumnName. The constructor takes the column before the
 * row.
 */
namespace Evrerel.ImportExport
{
    public class Cell
    {
        /// <summary>
        /// column
        /// </summary>
        public int Column { get; set; }

        /// <summary>
        /// row
        /// </summary>
        public int Row { get; set; }

        /// <summary>
        /// column name
        /// </summary>
        public string ColumnName { get; set; }

        /// <summary>
        /// value
        /// </summary>
        public object Value { get; set; }

        public Cell(int column, int row, string colName, object value)
        {
            Column = column;
            ColumnName = colName;
            Value = value;
            Row = row;
        }
    }
}
