/*
 * Tests of the model classes: member access by reflection and through JSON rows, TypeCheck, Row's
 * lookup by name and ExportOptionBuilder.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Evrerel.ImportExport;
using Xunit;

namespace Evrerel.ImportExport.Tests
{
    /// <summary>
    /// Name is a field and the rest are properties, so member access is tested on both.
    /// </summary>
    public class Item
    {
        public string Name;
        public int Amount { get; set; }
        public decimal Price { get; set; }
        public bool Active { get; set; }

        public static readonly List<Item> Samples = new List<Item>
        {
            new Item { Name = "a, \"b\"", Amount = 2, Price = 1.5m, Active = true },
            new Item { Name = "c", Amount = 3, Price = 4m, Active = false }
        };

        /// <summary>
        /// Columns that read every member back by its header name
        /// </summary>
        public static readonly List<FieldColumn> Columns = new List<FieldColumn>
        {
            new FieldColumn<Item>(x => x.Name, "Name"),
            new FieldColumn<Item>(x => x.Amount, "Amount"),
            new FieldColumn<Item>(x => x.Price, "Price"),
            new FieldColumn<Item>(x => x.Active, "Active")
        };

        public static IEnumerable<(string, int, decimal, bool)> Values(IEnumerable<Item> items)
        {
            return items.Select(i => (i.Name, i.Amount, i.Price, i.Active));
        }

        /// <summary>
        /// The rows are read lazily. Cells must be in the same order as Columns, which ToRow gives
        /// when no column is ignored.
        /// </summary>
        public static IEnumerable<Item> Read(IEnumerable<Row> rows)
        {
            return rows.Select(row =>
            {
                var item = new Item();
                for (int i = 0; i < Columns.Count; i++)
                    Columns[i].SetValue(item, row[i].Value);
                return item;
            });
        }
    }

    public class ModelTests
    {
        [Fact]
        public void ReadsAndWritesTypedMembers()
        {
            var item = new Item { Name = "a", Amount = 3 };
            var field = new ExtFieldInfo<Item>(x => x.Name);
            var property = new FieldColumn<Item>("Amount", 1);
            var valueType = new ExtFieldInfo<Item>(x => x.Amount);
            // "Nothing" is not a member of Item: setting it has no effect and reading it gives
            // null.
            var missing = new FieldColumn<Item>("Nothing", "Col");

            field.SetValue(item, "b");
            property.SetValue(item, 5);
            missing.SetValue(item, 1);

            Assert.Equal("b", new FieldColumn<Item>(x => x.Name, 0).GetValue(item));
            Assert.Equal(5, valueType.GetValue(item));
            Assert.Equal(typeof(int), valueType.FieldType);
            Assert.Null(missing.GetValue(item));
            Assert.Equal("Col", missing.GetColumnName());
            // A column built with only an index has no column name. With a null name, the member's
            // name is used instead, as the next assert shows.
            Assert.Null(property.GetColumnName());
            Assert.Equal("Name", new FieldColumn(new ExtFieldInfo<Item>("Name"), null).GetColumnName());
        }

        [Fact]
        public void ReadsAndWritesJsonRows()
        {
            // Members are read from a JsonObject by name. A missing key and a JSON null both read
            // as null.
            var row = new JsonObject { ["Amount"] = 4, ["Gone"] = null };
            var reflected = new FieldColumn<Item>(x => x.Amount, 0);
            var custom = new ExtFieldInfo("Amount", null, typeof(int));

            Assert.Equal(4, reflected.GetValue(row));
            reflected.SetValue(row, 6);
            Assert.Equal(6, custom.GetValue(row));
            Assert.Null(new ExtFieldInfo("Missing", null, typeof(int)).GetValue(row));
            Assert.Null(new ExtFieldInfo("Gone", null, typeof(int)).GetValue(row));
            // An ExtFieldInfo built from a name and a type can set values on a JSON row but not on
            // an Item.
            Assert.Throws<InvalidOperationException>(() => custom.SetValue(new Item(), 1));
        }

        [Fact]
        public void TypeCheckClassifiesPlainAndNullableTypes()
        {
            // Nullable types count as their underlying type, and a null type is false in every
            // check.
            Assert.True(TypeCheck.IsNumeric<decimal>() && TypeCheck.IsNumeric<int?>());
            Assert.False(TypeCheck.IsNumeric<string>() || TypeCheck.IsNumeric(null));
            Assert.True(TypeCheck.IsInteger<long>() && TypeCheck.IsInteger<short?>());
            Assert.False(TypeCheck.IsInteger<double>() || TypeCheck.IsInteger(null));
            Assert.True(TypeCheck.IsDateTime<DateTime>() && TypeCheck.IsDateTime<DateTime?>());
            Assert.False(TypeCheck.IsDateTime<DateTimeOffset>() || TypeCheck.IsDateTime(null));
            Assert.True(TypeCheck.IsDateTimeOffset<DateTimeOffset>() && TypeCheck.IsDateTimeOffset<DateTimeOffset?>());
            Assert.False(TypeCheck.IsDateTimeOffset<DateTime>() || TypeCheck.IsDateTimeOffset(null));
            Assert.True(TypeCheck.IsBoolean<bool>() && TypeCheck.IsBoolean<bool?>());
            Assert.False(TypeCheck.IsBoolean<string>() || TypeCheck.IsBoolean(null));
        }

        [Fact]
        public void RowFindsTheFirstCellByName()
        {
            // Both cells are named "A"; the indexer returns the first, and an unknown name gives
            // null.
            var row = new Row(new[] { new Cell(0, 2, "A", 1), new Cell(1, 2, "A", 2) });

            Assert.Equal(1, row["A"].Value);
            Assert.Null(row["B"]);
        }

        [Fact]
        public void ExportOptionBuilderEditsItsOneOption()
        {
            var builder = new ExportOptionBuilder();
            var option = builder.Builder();

            // The edit changes the same option instance that was returned earlier, and the
            // untouched FalseValue keeps "No".
            builder.FormatBoolean(f => f.TrueValue = "Y");

            Assert.Same(option, builder.Builder());
            Assert.Equal("Y", option.BooleanFormat.TrueValue);
            Assert.Equal("No", option.BooleanFormat.FalseValue);
        }
    }
}
