/*
 * Reads, writes and marks text files as CsvParser does; only the header is left out of an export
 * unless it is asked for.
 */
namespace Evrerel.ImportExport
{
    public class TextParser : CsvParser, ITextParser
    {
        public TextParser(IExportOptionBuilder optionBuilder = null) : base(optionBuilder)
        {
        }

        protected override bool IncludeHeaderByDefault => false;
    }
}
