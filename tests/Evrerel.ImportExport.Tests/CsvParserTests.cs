/*
 * Tests of CsvParser and TextParser, resolved from a service provider as FileConverterBuilder
 * registers them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Evrerel.ImportExport;
using Evrerel.ImportExport.Options;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Evrerel.ImportExport.Tests
{
    public class CsvParserTests
    {
        /// <summary>
        /// Builds a fresh provider on each call, so an option builder registered for one test does
        /// not reach the others.
        /// </summary>
        private static T Resolve<T>(IExportOptionBuilder optionBuilder = null)
        {
            var services = new ServiceCollection();
            if (optionBuilder != null)
                services.AddSingleton(optionBuilder);
            new FileConverterBuilder(services).AddCSVParser<CsvParser>().AddTextParser<TextParser>();
            return services.BuildServiceProvider().GetRequiredService<T>();
        }

        private static string Text(byte[] bytes)
        {
            return Encoding.UTF8.GetString(bytes);
        }

        private static Stream Stream(string text)
        {
            return new MemoryStream(Encoding.UTF8.GetBytes(text));
        }

        /// <summary>
        /// Exports the samples, then parses the bytes back by header name. "1.50" converts to
        /// decimal 1.5 and "True" to a bool.
        /// </summary>
        [Fact]
        public void CsvRoundTripsATypedList()
        {
            var csv = Resolve<ICsvParser>();
            var export = new List<ExportColumn>
            {
                new ExportColumn<Item>(x => x.Name, "Name"),
                new ExportColumn<Item>(x => x.Amount, "Amount"),
                new ExportColumn<Item>(x => x.Price, "Price", bodyStyle: new ExportStyle { Format = "0.00" }),
                new ExportColumn<Item>(x => x.Active, "Active")
            };

            var bytes = csv.ToFile(Item.Samples, export);
            var read = Item.Read(csv.Parse(new MemoryStream(bytes), columns: Item.Columns));

            // The first name is quoted because it holds a comma and quotes. Price uses the body
            // format "0.00".
            Assert.Contains("\"a, \"\"b\"\"\",2,1.50,True\r\n", Text(bytes));
            Assert.Equal(Item.Values(Item.Samples), Item.Values(read));
        }

        [Fact]
        public void TextExportLeavesTheHeaderOutByDefault()
        {
            var text = Resolve<ITextParser>();

            // Only the second sample remains, and no header line is written.
            Assert.Equal("c,3\r\n", Text(text.ToFile(Item.Samples.Skip(1), new List<ExportColumn> { new ExportColumn<Item>("Name", "Name"), new ExportColumn<Item>("Amount") })));
        }

        [Fact]
        public void OtherParamsTakeTheirNamesOrTheInterfaceDefaults()
        {
            var columns = new List<ExportColumn> { new ExportColumn<Item>("Name"), new ExportColumn<Item>("Amount", "Count") };
            var items = Item.Samples.Skip(1);

            // The ";" separator applies to the header too, and the header shows the given name
            // "Count". spaceRow 1 adds the final empty line.
            Assert.Equal("Name;Count\r\nc;3\r\n\r\n", Text(Resolve<ICsvParser>().ToFile(items, columns, new Dictionary<string, object> { ["splitString"] = ";", ["spaceRow"] = 1 })));
            Assert.Equal("c,3\r\n", Text(Resolve<ITextParser>().ToFile(items, columns, (Dictionary<string, object>)null)));
        }

        [Fact]
        public void ErrorFileAddsTheMessageToItsLine()
        {
            var marked = Resolve<ICsvParser>().ToErrorFile(Stream("A,B\r\nc,d\r\ne,f"), new Dictionary<int, string> { [2] = "bad, \"d\"" });

            Assert.Equal("A,B\r\nc,d,\"bad, \"\"d\"\"\"\r\ne,f", Text(marked));
        }

        [Fact]
        public void FootersFollowTheBlankRows()
        {
            var columns = new List<ExportColumn>
            {
                new ExportColumn<Item>("Name", footers: new[] { new ExportFooter { FunctionType = FunctionType.String, Text = "Total" } }),
                new ExportColumn<Item>("Amount", footers: new[] { new ExportFooter { FunctionType = FunctionType.Sum }, new ExportFooter { FunctionType = FunctionType.Count } }),
                new ExportColumn<Item>("Price", footers: new[] { new ExportFooter { FunctionType = FunctionType.Avarage, Format = "0.00" }, new ExportFooter() })
            };

            // The header is off, and 2 blank lines come before the footers. The footers are Total,
            // a sum of 3+5=8 and an average of 4 and 3 written as 3.50. The second footer line
            // holds an empty Name field, a Count of 2 and an empty Price.
            var text = Text(Resolve<ICsvParser>().ToFile(Item.Samples.Skip(1).Append(new Item { Amount = 5, Price = 3m }), columns, false, ",", 2));

            Assert.Equal("c,3,4\r\n,5,3\r\n\r\n\r\nTotal,8,3.50\r\n,2,\r\n", text);
        }

        [Fact]
        public void ParseFindsColumnsByIndexAndByName()
        {
            var ignored = new FieldColumn<Item>(x => x.Price, 1);
            ignored.Column.Ignore = true;
            var columns = new List<FieldColumn>
            {
                new FieldColumn<Item>("Name", 0),
                new FieldColumn<Item>(x => x.Amount, "Amount") { DefaultValue = -1 },
                ignored,
                new FieldColumn<Item>("Name", "Note", fieldConvert: v => ((string)v).ToUpper())
            };
            var file = "Name;Amount;Note\r\n\"x; \"\"y\"\"\";;n\r\n\r\nz;7;m;extra\r\n";

            var rows = Resolve<ICsvParser>().Parse(Stream(file), splitChars: new[] { ';' }, columns: columns);
            var plain = Resolve<ICsvParser>().Parse(Stream(file), splitChars: new[] { ';' });

            Assert.Equal(new[] { 2, 4 }, rows.Select(r => r[0].Row));
            // The ignored Price column gives no cell. The empty Amount takes DefaultValue -1, and
            // Note is upper-cased by its converter.
            Assert.Equal(new object[] { "x; \"y\"", -1, "N" }, rows[0].Select(c => c.Value));
            Assert.Equal(new object[] { "z", 7, "M" }, rows[1].Select(c => c.Value));
            Assert.Equal(new[] { "Name", "Amount", "Note" }, rows[1].Select(c => c.ColumnName));
            // Without columns, values stay strings, and the extra field gets a null column name.
            Assert.Equal(new object[] { "z", "7", "m", "extra" }, plain[1].Select(c => c.Value));
            Assert.Equal(new[] { "Name", "Amount", "Note", null }, plain[1].Select(c => c.ColumnName));
            Assert.Equal(new[] { 0, 1, 2, 3 }, plain[1].Select(c => c.Column));
        }

        [Fact]
        public void BooleansTakeTheRegisteredFormat()
        {
            var csv = Resolve<ICsvParser>(new ExportOptionBuilder().FormatBoolean(new BooleanFormat("Y", "N")));

            // The registered BooleanFormat replaces True and False with Y and N.
            Assert.Equal("Y\r\nN\r\n", Text(csv.ToFile(Item.Samples, new List<ExportColumn> { new ExportColumn<Item>("Active") }, false)));
        }
    }
}
