/*
 * Reads, writes and marks .xlsx files through ClosedXML. Rows are worksheet rows from 1 and cell
 * positions start at 0, as in CsvParser, whose shared helpers turn values into cells, prepare
 * exported values and compute footers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace Evrerel.ImportExport
{
    public class ExcelParser : IExcelParser
    {
        private readonly IExportOptionBuilder _optionBuilder;

        public ExcelParser(IExportOptionBuilder optionBuilder = null)
        {
            _optionBuilder = optionBuilder;
        }

        public IList<Row> Parse(Stream stream, int headerRow = 1, int firstDataRow = 2,
                                char[] splitChars = null, IList<FieldColumn> columns = null)
        {
            using (var workbook = new XLWorkbook(stream))
            {
                // Only the first worksheet is read.
                var sheet = workbook.Worksheet(1);
                // An empty sheet gives 0 for both, which leaves an empty header and no rows.
                int lastColumn = sheet.LastColumnUsed()?.ColumnNumber() ?? 0;
                int lastRow = sheet.LastRowUsed()?.RowNumber() ?? 0;
                // Every row is read from column 1 to lastColumn, so all rows have the same length.
                // Position 0 is column A, and blank cells are null.
                Func<int, List<object>> values = row => Enumerable.Range(1, lastColumn).Select(c => ValueOf(sheet.Cell(row, c))).ToList();

                // Blank header cells become null column names.
                var header = headerRow >= 1 && headerRow <= lastRow
                    ? values(headerRow).Select(v => v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture)).ToList()
                    : new List<string>();
                // Math.Max keeps the count from going negative when firstDataRow lies past the
                // last row. Rows whose cells are all blank are skipped, but footer rows have
                // values and come back as data.
                return Enumerable.Range(firstDataRow, Math.Max(0, lastRow - firstDataRow + 1))
                                 .Select(row => new KeyValuePair<int, List<object>>(row, values(row)))
                                 .Where(row => row.Value.Any(v => v != null))
                                 .Select(row => CsvParser.ToRow(row.Key, row.Value, header, columns))
                                 .ToList();
            }
        }

        /// <summary>
        /// Only the "sheetName" key is read; without it the sheet is named Sheet1.
        /// </summary>
        public byte[] ToFile(IEnumerable source, IList<ExportColumn> columns, Dictionary<string, object> otherParams = null)
        {
            return ToFile(source, columns, otherParams != null && otherParams.TryGetValue("sheetName", out var sheetName) ? Convert.ToString(sheetName) : "Sheet1");
        }

        public byte[] ToFile(IEnumerable source, IList<ExportColumn> columns, string sheetName = "Sheet1")
        {
            var option = _optionBuilder?.Builder();
            var rows = CsvParser.ReadValues(source, columns);
            using (var workbook = new XLWorkbook())
            {
                var sheet = workbook.Worksheets.Add(sheetName);
                // Header cells go in row 1 and body rows start at row 2. Footers follow the last
                // body row with no gap: with 2 items, the first footer is in row 4.
                for (int c = 0; c < columns.Count; c++)
                {
                    var column = columns[c];
                    Write(sheet.Cell(1, c + 1), column.GetColumnName() ?? column.FieldName, column.HeaderStyle);
                    for (int r = 0; r < rows.Count; r++)
                        Write(sheet.Cell(r + 2, c + 1), CsvParser.ExportValue(column, rows[r][c], option), column.BodyStyle);

                    for (int level = 0; level < (column.Footers?.Length ?? 0); level++)
                    {
                        var footer = column.Footers[level];
                        // The footer is computed from the raw GetValue values. The footer's Format
                        // then overrides any number format set by its Style.
                        var cell = Write(sheet.Cell(rows.Count + 2 + level, c + 1), CsvParser.FooterValue(footer, rows.Select(row => row[c]).ToList()), footer.Style);
                        if (footer.Format != null)
                            cell.Style.NumberFormat.Format = footer.Format;
                    }

                    // The width is set only when positive; otherwise the column keeps the
                    // workbook's width.
                    if (column.Width > 0)
                        sheet.Column(c + 1).Width = column.Width;
                }
                return Save(workbook);
            }
        }

        public byte[] ToErrorFile(Stream stream, Dictionary<int, string> errorRows)
        {
            using (var workbook = new XLWorkbook(stream))
            {
                var sheet = workbook.Worksheet(1);
                // The message column is one past the last used column, fixed before any message is
                // written. Keys are worksheet row numbers, so with columns A to D a message for
                // row 3 lands in E3.
                int column = (sheet.LastColumnUsed()?.ColumnNumber() ?? 0) + 1;
                foreach (var error in errorRows)
                    sheet.Cell(error.Key, column).Value = error.Value;
                return Save(workbook);
            }
        }

        /// <summary>
        /// Numbers come back as double, so an exported int reads as 2.0 unless a column converts
        /// it. Types not listed here come back as invariant strings.
        /// </summary>
        private static object ValueOf(IXLCell cell)
        {
            var value = cell.Value;
            switch (value.Type)
            {
                case XLDataType.Blank:
                    return null;
                case XLDataType.Boolean:
                    return value.GetBoolean();
                case XLDataType.Number:
                    return value.GetNumber();
                case XLDataType.DateTime:
                    return value.GetDateTime();
                default:
                    return value.ToString(CultureInfo.InvariantCulture);
            }
        }

        private static IXLCell Write(IXLCell cell, object value, ExportStyle style)
        {
            // Every numeric type is stored as double. A DateTimeOffset keeps only its DateTime
            // part. A null value leaves the cell empty, but the style below is still applied.
            if (value != null && TypeCheck.IsNumeric(value.GetType()))
                cell.Value = Convert.ToDouble(value);
            else if (value is DateTime date)
                cell.Value = date;
            else if (value is DateTimeOffset offset)
                cell.Value = offset.DateTime;
            else if (value is bool flag)
                cell.Value = flag;
            else if (value != null)
                cell.Value = Convert.ToString(value, CultureInfo.InvariantCulture);

            if (style?.FontColor != null)
                cell.Style.Font.FontColor = XLColor.FromHtml(style.FontColor);
            if (style?.BackgroundColor != null)
                cell.Style.Fill.BackgroundColor = XLColor.FromHtml(style.BackgroundColor);
            if (style?.Format != null)
                cell.Style.NumberFormat.Format = style.Format;
            return cell;
        }

        private static byte[] Save(XLWorkbook workbook)
        {
            using (var stream = new MemoryStream())
            {
                workbook.SaveAs(stream);
                return stream.ToArray();
            }
        }
    }
}
