/*
 * A row is a list of cells with an added lookup by column name; the position-based List indexer
 * still works alongside it.
 */
using System.Collections.Generic;
using System.Linq;

namespace Evrerel.ImportExport
{
    /// <summary>
    /// Row
    /// </summary>
    public class Row : List<Cell>
    {
        public Row()
        {
        }

        public Row(Cell[] cells)
        {
            this.AddRange(cells);
        }

        /// <summary>
        /// Get cell by column name
        /// </summary>
        /// <param name="colName"></param>
        /// <returns></returns>
        public Cell this[string colName]
        {
            get
            {
                // Uses an exact, case-sensitive match. The first cell wins when names repeat, and
                // null is returned when none matches.
                return this.FirstOrDefault(f => f.ColumnName == colName);
            }
        }
    }
}
