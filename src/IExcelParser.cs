/*
 * Extends IFileParser with a spreadsheet export overload that names the worksheet ("Sheet1" unless
 * given) and returns the file as bytes.
 */
using System.Collections;
using System.Collections.Generic;

namespace Evrerel.ImportExport
{
    public interface IExcelParser : IFileParser
    {
        /// <summary>
        /// Convert an enumerable to excel file
        /// </summary>
        /// <param name="source">data source</param>
        /// <param name="columns">columns</param>
        /// <param name="sheetName">excel sheet name</param>
        /// <returns></returns>
        byte[] ToFile(IEnumerable source, IList<ExportColumn> columns, string sheetName = "Sheet1");
    }
}
