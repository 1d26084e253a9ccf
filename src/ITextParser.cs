/*
 * Extends IFileParser with a plain-text export overload taking the same options as the CSV one.
 * The difference is that the header row is left out unless includeHeader is true.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Evrerel.ImportExport
{
    public interface ITextParser : IFileParser
    {
        /// <summary>
        /// Convert an enumerable to text file
        /// </summary>
        /// <param name="source">data source</param>
        /// <param name="columns">columns</param>
        /// <param name="includeHeader">wheter to include header row</param>
        /// <param name="splitString">string to split the cells</param>
        /// <param name="spaceRow">blank rows</param>
        /// <returns></returns>
        byte[] ToFile(IEnumerable source, IList<ExportColumn> columns, bool includeHeader = false, string splitString = ",", int spaceRow = 0);
    }
}
