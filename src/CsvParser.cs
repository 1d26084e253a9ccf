/*
 * Reads, writes and marks CSV files. Lines are numbered from 1, fields are split on any of the
 * given chars, a field in double quotes may hold separators, quotes ("") and line breaks, and a
 * blank line gives no record.
 * The static helpers that turn read values into cells, prepare exported values and compute
 * footers are shared with ExcelParser.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Evrerel.ImportExport.Options;

namespace Evrerel.ImportExport
{
    public class CsvParser : ICsvParser
    {
        /// <summary>
        /// May be null. ExportValue then gets a null option, so a bool is written through
        /// Convert.ToString as "True" or "False".
        /// </summary>
        private readonly IExportOptionBuilder _optionBuilder;

        public CsvParser(IExportOptionBuilder optionBuilder = null)
        {
            _optionBuilder = optionBuilder;
        }

        /// <summary>
        /// includeHeader of the otherParams overload when it is not given
        /// </summary>
        protected virtual bool IncludeHeaderByDefault => true;

        public IList<Row> Parse(Stream stream, int headerRow = 1, int firstDataRow = 2,
                                char[] splitChars = null, IList<FieldColumn> columns = null)
        {
            // The whole stream is read as UTF-8. The reader is not disposed, so the caller still
            // owns the stream and closes it.
            var records = ReadRecords(new StreamReader(stream, Encoding.UTF8).ReadToEnd(), splitChars ?? new[] { ',' });
            // Records are keyed by the line they start on. A headerRow pointing at a blank line,
            // or inside a multi-line quoted field, finds no record; the header is then empty and
            // every cell gets a null column name.
            var header = records.Where(r => r.Key == headerRow).Select(r => r.Value).FirstOrDefault() ?? new List<string>();
            return records.Where(r => r.Key >= firstDataRow)
                          .Select(r => ToRow(r.Key, r.Value.Cast<object>().ToList(), header, columns))
                          .ToList();
        }

        /// <summary>
        /// Reads the keys "includeHeader", "splitString" and "spaceRow" through Convert, so "false"
        /// or 0 both turn the header off. A missing key takes the default; for includeHeader that
        /// is IncludeHeaderByDefault, which TextParser turns off.
        /// </summary>
        public byte[] ToFile(IEnumerable source, IList<ExportColumn> columns, Dictionary<string, object> otherParams = null)
        {
            otherParams = otherParams ?? new Dictionary<string, object>();
            return ToFile(source, columns,
                          otherParams.TryGetValue("includeHeader", out var includeHeader) ? Convert.ToBoolean(includeHeader) : IncludeHeaderByDefault,
                          otherParams.TryGetValue("splitString", out var splitString) ? Convert.ToString(splitString) : ",",
                          otherParams.TryGetValue("spaceRow", out var spaceRow) ? Convert.ToInt32(spaceRow) : 0);
        }

        /// <summary>
        /// Called directly, this overload's includeHeader defaults to true whatever
        /// IncludeHeaderByDefault says.
        /// </summary>
        public byte[] ToFile(IEnumerable source, IList<ExportColumn> columns, bool includeHeader = true, string splitString = ",", int spaceRow = 0)
        {
            var text = new StringBuilder();
            var option = _optionBuilder?.Builder();
            // Values are read once, so the body and the footers work from the same lists. Position
            // i of each inner list belongs to columns[i].
            var rows = ReadValues(source, columns);

            if (includeHeader)
                AppendLine(text, columns.Select(c => c.GetColumnName() ?? c.FieldName), splitString);

            foreach (var row in rows)
                AppendLine(text, columns.Select((c, i) => Text(ExportValue(c, row[i], option), c.BodyStyle?.Format)), splitString);

            // spaceRow empty lines separate the body from the footers.
            for (int i = 0; i < spaceRow; i++)
                text.Append("\r\n");

            // The number of footer lines is the longest Footers array. DefaultIfEmpty makes it 0
            // when there are no columns.
            int levels = columns.Select(c => c.Footers?.Length ?? 0).DefaultIfEmpty().Max();
            for (int level = 0; level < levels; level++)
            {
                // A column with fewer footers than this level gets an empty field. Footers are
                // computed from the raw GetValue values, not the exported ones. For example,
                // prices 4 and 3 average to 3.5, which format "0.00" writes as 3.50.
                AppendLine(text, columns.Select((c, i) => level < (c.Footers?.Length ?? 0)
                    ? Text(FooterValue(c.Footers[level], rows.Select(r => r[i]).ToList()), c.Footers[level].Format)
                    : ""), splitString);
            }

            return Encoding.UTF8.GetBytes(text.ToString());
        }

        /// <summary>
        /// errorRows keys are 1-based physical lines of the "\n"-split text, not record numbers,
        /// and keys outside the file are skipped. The message is always added after a comma,
        /// whatever separator the file uses.
        /// </summary>
        public byte[] ToErrorFile(Stream stream, Dictionary<int, string> errorRows)
        {
            var lines = new StreamReader(stream, Encoding.UTF8).ReadToEnd().Split('\n');
            foreach (var error in errorRows.Where(e => e.Key >= 1 && e.Key <= lines.Length))
            {
                var line = lines[error.Key - 1];
                // A trailing "\r" is put back after the added field, so CRLF endings survive the
                // rejoin with "\n".
                var end = line.EndsWith("\r") ? "\r" : "";
                lines[error.Key - 1] = line.Substring(0, line.Length - end.Length) + "," + Quote(error.Value, ",") + end;
            }
            return Encoding.UTF8.GetBytes(string.Join("\n", lines));
        }

        /// <summary>
        /// Splits the text into records of fields, each keyed by the line it starts on
        /// </summary>
        private static List<KeyValuePair<int, List<string>>> ReadRecords(string text, char[] splitChars)
        {
            var records = new List<KeyValuePair<int, List<string>>>();
            var fields = new List<string>();
            var field = new StringBuilder();
            bool quoted = false;
            // line counts physical lines, including those inside quoted fields. start holds the
            // line on which the current record began.
            int line = 1, start = 1;

            // The loop runs one character past the end. The extra '\n' closes the last record when
            // the text has no final line break.
            for (int i = 0; i <= text.Length; i++)
            {
                // Outside quotes, a '\r' directly before '\n' is dropped, so CRLF and LF files
                // read alike. Inside quotes it stays in the field.
                char c = i < text.Length ? text[i] : '\n';
                if (quoted)
                {
                    // Inside quotes, "" yields one quote. A lone quote only ends the quoting, so
                    // any text after it joins the same field: "ab"c reads as abc.
                    if (c == '"' && i + 1 < text.Length && text[i + 1] == '"')
                        field.Append(text[++i]);
                    else if (c == '"')
                        quoted = false;
                    else
                        field.Append(c);
                    // The field keeps the line break, but later records still get their true
                    // physical line numbers.
                    if (c == '\n')
                        line++;
                }
                else if (c == '"' && field.Length == 0)
                    quoted = true;
                else if (splitChars.Contains(c))
                {
                    fields.Add(field.ToString());
                    field.Clear();
                }
                else if (c == '\n')
                {
                    fields.Add(field.ToString());
                    field.Clear();
                    // A blank line gives a single empty field and is skipped. A line made only of
                    // separators, such as ",,", gives three empty fields and is kept.
                    if (fields.Count > 1 || fields[0] != "")
                        records.Add(new KeyValuePair<int, List<string>>(start, fields));
                    fields = new List<string>();
                    start = ++line;
                }
                else if (c != '\r' || i + 1 >= text.Length || text[i + 1] != '\n')
                    field.Append(c);
            }
            return records;
        }

        /// <summary>
        /// Builds a row from the values of one line or worksheet row, in the order of the file's
        /// columns: one cell per value, or one per column that is not ignored
        /// </summary>
        internal static Row ToRow(int rowNumber, IList<object> values, IList<string> header, IList<FieldColumn> columns)
        {
            var row = new Row();
            // Without columns, cells follow the values by position. A value past the end of the
            // header gets a null column name.
            if (columns == null)
            {
                for (int i = 0; i < values.Count; i++)
                    row.Add(new Cell(i, rowNumber, i < header.Count ? header[i] : null, values[i]));
                return row;
            }

            // Ignored columns produce no cell, so the cell order is the order of the remaining
            // columns, not the order in the file.
            foreach (var column in columns.Where(c => !c.Column.Ignore))
            {
                // An Index takes precedence over the name. A name missing from the header gives
                // -1; the value is then null, the column's DefaultValue is used, and the cell's
                // column is -1.
                int index = column.Column.Index ?? header.IndexOf(column.Column.ColumnName);
                var value = index >= 0 && index < values.Count ? values[index] : null;
                row.Add(new Cell(index, rowNumber, index >= 0 && index < header.Count ? header[index] : null, ConvertValue(column, value)));
            }
            return row;
        }

        /// <summary>
        /// Turns a value read from a file into the column's value
        /// </summary>
        internal static object ConvertValue(FieldColumn column, object value)
        {
            // This runs before FieldConvert, so an empty field gets DefaultValue without calling
            // the converter. In the tests an empty Amount field gives -1.
            if (value == null || value as string == "")
                return column.DefaultValue;
            if (column.FieldConvert != null)
                return column.FieldConvert(value);

            // Nullable types are unwrapped so Convert.ChangeType can target int? and similar. The
            // invariant culture makes "1.50" read as 1.5 on any locale.
            var type = column.FieldType == null ? null : Nullable.GetUnderlyingType(column.FieldType) ?? column.FieldType;
            return type == null ? value : Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The value written for a column's value: converted by FieldConvert, and a bool given as the
        /// option's BooleanFormat when one is set
        /// </summary>
        internal static object ExportValue(ExportColumn column, object value, ExportOption option)
        {
            // The converter runs first, so a converter that returns a bool still gets the
            // BooleanFormat.
            if (column.FieldConvert != null)
                value = column.FieldConvert(value);
            if (value is bool flag && option?.BooleanFormat != null)
                return flag ? option.BooleanFormat.TrueValue : option.BooleanFormat.FalseValue;
            return value;
        }

        /// <summary>
        /// Each item's values as the columns' GetValue returns them
        /// </summary>
        internal static List<List<object>> ReadValues(IEnumerable source, IList<ExportColumn> columns)
        {
            // Accepts any non-generic sequence and materialises it once, with one inner list per
            // item in column order.
            return source.Cast<object>().Select(item => columns.Select(c => c.GetValue(item)).ToList()).ToList();
        }

        /// <summary>
        /// Computes a footer over the values that a column's GetValue returned
        /// </summary>
        internal static object FooterValue(ExportFooter footer, IList<object> values)
        {
            // Only values of a numeric type take part; a string "3" is skipped. On no numbers, Sum
            // of nullable decimals gives 0 and Average gives null, which is written as empty.
            var numbers = values.Where(v => v != null && TypeCheck.IsNumeric(v.GetType())).Select(v => (decimal?)Convert.ToDecimal(v));
            switch (footer.FunctionType)
            {
                case FunctionType.Sum:
                    return numbers.Sum();
                case FunctionType.Avarage:
                    return numbers.Average();
                case FunctionType.Count:
                    // Counts every non-null value, numeric or not.
                    return values.Count(v => v != null);
                case FunctionType.String:
                    return footer.Text;
                // Any other function type gives null, written as an empty field.
                default:
                    return null;
            }
        }

        private static string Text(object value, string format)
        {
            // A format applies only to IFormattable values. Anything else, including null, goes
            // through Convert.ToString, and null becomes "".
            return value is IFormattable formattable && format != null
                ? formattable.ToString(format, CultureInfo.InvariantCulture)
                : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private static void AppendLine(StringBuilder text, IEnumerable<string> fields, string splitString)
        {
            // Every line, the last one included, ends with CRLF.
            text.Append(string.Join(splitString, fields.Select(f => Quote(f, splitString)))).Append("\r\n");
        }

        private static string Quote(string text, string splitString)
        {
            text = text ?? "";
            // A field is quoted when it holds the separator string, a quote, CR or LF, and its
            // quotes are doubled. For example, a, "b" becomes "a, ""b""".
            return text.Contains(splitString) || text.IndexOfAny(new[] { '"', '\r', '\n' }) >= 0
                ? "\"" + text.Replace("\"", "\"\"") + "\""
                : text;
        }
    }
}
