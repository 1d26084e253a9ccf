/*
 * Tests of ExcelParser, resolved from a service provider as FileConverterBuilder registers it; the
 * exported bytes are opened with ClosedXML.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;
using Evrerel.ImportExport;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Evrerel.ImportExport.Tests
{
    public class ExcelParserTests
    {
        /// <summary>
        /// xUnit creates a new instance of this class for each test, so each test gets its own
        /// parser.
        /// </summary>
        private readonly IExcelParser _excel = new FileConverterBuilder(new ServiceCollection()).AddExcelParser<ExcelParser>()
            .Services.BuildServiceProvider().GetRequiredService<IExcelParser>();

        /// <summary>
        /// Two items give body rows 2 and 3 and the Amount sum footer in row 4.
        /// </summary>
        private byte[] Export()
        {
            return _excel.ToFile(Item.Samples, new List<ExportColumn>
            {
                new ExportColumn<Item>(x => x.Name, "Name", headerStyle: new ExportStyle("#FFFF00", "#FF0000")) { Width = 30 },
                new ExportColumn<Item>(x => x.Amount, "Amount", footers: new[] { new ExportFooter { FunctionType = FunctionType.Sum, Format = "0.0" } }),
                new ExportColumn<Item>(x => x.Price, "Price", bodyStyle: new ExportStyle("#00FF00", null, "0.00")),
                new ExportColumn<Item>(x => x.Active, "Active")
            }, "Items");
        }

        [Fact]
        public void ExportWritesStylesWidthsAndFooters()
        {
            using (var workbook = new XLWorkbook(new MemoryStream(Export())))
            {
                var sheet = workbook.Worksheet(1);

                Assert.Equal("Items", sheet.Name);
                Assert.Equal("Name", sheet.Cell("A1").GetString());
                // As the asserts show, the first ExportStyle argument is the background color and
                // the second is the font color.
                Assert.Equal(XLColor.FromHtml("#FF0000").Color.ToArgb(), sheet.Cell("A1").Style.Font.FontColor.Color.ToArgb());
                Assert.Equal(XLColor.FromHtml("#FFFF00").Color.ToArgb(), sheet.Cell("A1").Style.Fill.BackgroundColor.Color.ToArgb());
                Assert.Equal(1.5, sheet.Cell("C2").Value.GetNumber());
                Assert.Equal("0.00", sheet.Cell("C2").Style.NumberFormat.Format);
                Assert.Equal(XLColor.FromHtml("#00FF00").Color.ToArgb(), sheet.Cell("C3").Style.Fill.BackgroundColor.Color.ToArgb());
                Assert.True(sheet.Cell("D2").Value.GetBoolean());
                Assert.Equal(30, sheet.Column(1).Width);
                // The footer sums the amounts 2+3 into B4 with its own format "0.0".
                Assert.Equal(5, sheet.Cell("B4").Value.GetNumber());
                Assert.Equal("0.0", sheet.Cell("B4").Style.NumberFormat.Format);
            }
        }

        [Fact]
        public void ParseReadsTheExportBack()
        {
            // The footer row is not blank, so it is parsed as a third row.
            var rows = _excel.Parse(new MemoryStream(Export()), columns: Item.Columns);

            Assert.Equal(Item.Values(Item.Samples), Item.Values(Item.Read(rows.Take(2))));
            // Only Amount has a value in the footer row: 5.0, converted to int. The blank cells
            // read as null.
            Assert.Equal(new object[] { null, 5, null, null }, rows[2].Select(c => c.Value));
            // Without columns, numbers come back as double and the bool as bool.
            Assert.Equal(new object[] { "a, \"b\"", 2.0, 1.5, true }, _excel.Parse(new MemoryStream(Export()))[0].Select(c => c.Value));
        }

        [Fact]
        public void ErrorFileWritesMessagesAfterTheLastColumn()
        {
            // Row 3 holds the second item, "c". The message goes to E3, one past the last used
            // column D.
            var marked = _excel.ToErrorFile(new MemoryStream(Export()), new Dictionary<int, string> { [3] = "bad" });

            using (var workbook = new XLWorkbook(new MemoryStream(marked)))
            {
                Assert.Equal("bad", workbook.Worksheet(1).Cell("E3").GetString());
                Assert.Equal("c", workbook.Worksheet(1).Cell("A3").GetString());
            }
        }
    }
}
