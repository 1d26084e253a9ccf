/*
 * Example program: converts a file between CSV, text and .xlsx. It parses INPUT, prints its rows
 * and writes them to OUTPUT as JSON rows through one custom column per header name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Evrerel.ImportExport;
using Evrerel.ImportExport.Options;
using Microsoft.Extensions.DependencyInjection;

namespace Evrerel.ImportExport.Example
{
    public static class Program
    {
        /// <summary>
        /// Maps each lower-cased extension to the parser interface resolved for it. The argument
        /// check and parserFor both look paths up here, so an extension added here must also have
        /// its parser registered on the provider.
        /// </summary>
        private static readonly Dictionary<string, Type> Parsers = new Dictionary<string, Type>
        {
            [".csv"] = typeof(ICsvParser),
            [".txt"] = typeof(ITextParser),
            [".xlsx"] = typeof(IExcelParser)
        };

        public static int Main(string[] args)
        {
            // Only the first two arguments are checked, and any further ones are ignored. The
            // extension is lower-cased first, so a path ending in ".CSV" is accepted.
            if (args.Length < 2 || !args.Take(2).All(a => Parsers.ContainsKey(Path.GetExtension(a).ToLowerInvariant())))
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- INPUT OUTPUT (each ending in .csv, .txt or .xlsx)");
                return 1;
            }

            var services = new ServiceCollection();
            // Registered before the parsers are built, so a bool value in the exported rows is
            // written as Yes or No rather than True or False.
            services.AddSingleton<IExportOptionBuilder>(new ExportOptionBuilder().FormatBoolean(new BooleanFormat("Yes", "No")));
            new FileConverterBuilder(services).AddCSVParser<CsvParser>().AddTextParser<TextParser>().AddExcelParser<ExcelParser>();
            var provider = services.BuildServiceProvider();
            // Picks the parser for a path by its extension, which the check above has already
            // accepted.
            Func<string, IFileParser> parserFor = path => (IFileParser)provider.GetRequiredService(Parsers[Path.GetExtension(path).ToLowerInvariant()]);

            IList<Row> rows;
            using (var stream = File.OpenRead(args[0]))
                rows = parserFor(args[0]).Parse(stream);
            foreach (var row in rows)
                Console.WriteLine(string.Join(" ", row.Select(c => c.ColumnName + "=" + c.Value)));

            // Each distinct non-null header name becomes one column. Its type is the type of the
            // first non-null value under that name, or string when every row has null there. For
            // example, an .xlsx Amount column whose first value is 2.0 gets typeof(double).
            var columns = rows.SelectMany(r => r.Select(c => c.ColumnName)).Where(n => n != null).Distinct()
                .Select(name => new ExportColumn(name, null, rows.Select(r => r[name]?.Value).FirstOrDefault(v => v != null)?.GetType() ?? typeof(string), name))
                .ToList<ExportColumn>();
            // Cells with a null name (fields past the header) are dropped. When a name repeats,
            // only the first cell is kept, which matches the row's lookup by name.
            var json = rows.Select(r => new JsonObject(r.Where(c => c.ColumnName != null).GroupBy(c => c.ColumnName)
                .Select(g => KeyValuePair.Create(g.Key, JsonSerializer.SerializeToNode(g.First().Value)))));

            // The rows are materialised with ToList before ToFile enumerates them through the
            // columns.
            File.WriteAllBytes(args[1], parserFor(args[1]).ToFile(json.ToList(), columns));
            Console.WriteLine(args[1]);
            return 0;
        }
    }
}
