/*
 * Describes one summary entry shown under an export column; a column can carry several through
 * ExportColumn.Footers. Because FunctionType is nullable, null is distinct from FunctionType.Null.
 */
namespace Evrerel.ImportExport
{
    public class ExportFooter
    {
        public FunctionType? FunctionType { get; set; }

        /// <summary>
        /// text
        /// </summary>
        public string Text { get; set; }

        /// <summary>
        /// format for double data
        /// </summary>
        public string Format { get; set; }

        public ExportStyle Style { get; set; }

        public ExportFooter()
        {
        }
    }
}
