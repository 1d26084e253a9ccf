/*
 * Extends IFileParser with a CSV export overload that controls the header row, the cell separator
 * and blank rows. By default the header is included and cells are separated by a comma. The file
 * is returned as bytes.
 */
using System.Collections;
using System.Collections.Generic;

namespace Evrerel.ImportExport
{
    public interface ICsvParser : IFileParser
    {
        /// <summary>
        /// Convert an enumerable to csv file
        /// </summary>
        /// <param name="source">data source</param>
        /// <param name="columns">columns</param>
        /// <param name="includeHeader">wheter to include header row</param>
        /// <param name="splitString">string to split the cells</param>
        /// <param name="spaceRow">blank rows</param>
        /// <returns></returns>
        byte[] ToFile(IEnumerable source, IList<ExportColumn> columns, bool includeHeader = true, string splitString = ",", int spaceRow = 0);
    }
}
