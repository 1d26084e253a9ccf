/*
 * Contract shared by the spreadsheet, CSV and text parsers. It covers reading a file stream into
 * rows of cells, writing objects out as file bytes, and producing a copy of a file with error
 * messages added. Row numbers here start at 1, while Column.Index starts at 0.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace Evrerel.ImportExport
{
    public interface IFileParser
    {
        /// <summary>
        /// Parse an excel or csv file to rows
        /// </summary>
        /// <param name="stream">file stream of execel or csv</param>
        /// <param name="headerRow">header row index, the column name is contained by this row , starting from 1</param>
        /// <param name="firstDataRow">data row index , starting from 1</param>
        /// <param name="splitChars">separator character , this setting only work in csv</param>
        /// <param name="columns">columns</param>
        /// <returns></returns>
        IList<Row> Parse(Stream stream, int headerRow = 1, int firstDataRow = 2,
                         char[] splitChars = null, IList<FieldColumn> columns = null);

        /// <summary>
        /// Convert an enumerable to file
        /// </summary>
        /// <param name="source">data source</param>
        /// <param name="columns">columns</param>
        /// <param name="otherParams">other params</param>
        /// <returns></returns>
        byte[] ToFile(IEnumerable source, IList<ExportColumn> columns, Dictionary<string, object> otherParams = null);

        /// <summary>
        /// Add a new column for a file to record error messages and return new file
        /// </summary>
        /// <param name="stream">file to return</param>
        /// <param name="errorRows">the error and messages (row index - message pairs)</param>
        /// <returns></returns>
        byte[] ToErrorFile(Stream stream, Dictionary<int, string> errorRows);
    }
}
