/*
 * Binds a field accessor (ExtFieldInfo) to a Column that says where the value sits in a file, with
 * an optional value converter and a default value. GetValue and SetValue forward to the accessor;
 * with no accessor, a read returns null and a write does nothing. Constructors locate the column
 * either by index or by name. The generic FieldColumn<T> reflects the member on T from a name or a
 * lambda. IFileParser.Parse accepts a list of these, and ExportColumn extends them for export.
 */
using System;
using System.Linq.Expressions;

namespace Evrerel.ImportExport
{
    public class FieldColumn
    {
        /// <summary>
        /// Protected so that only subclasses replace the accessor; other code reaches it through
        /// GetField.
        /// </summary>
        protected ExtFieldInfo Field { get; set; }

        public Column Column { get; set; }

        public object DefaultValue { get; set; }

        /// <summary>
        /// Convert field value before importing or exporting
        /// </summary>
        public Func<object, object> FieldConvert { get; protected set; }

        /// <summary>
        /// field name
        /// </summary>
        public string FieldName => this.Field.FieldName;

        public Type FieldType => this.Field.FieldType;

        public object GetValue(object source)
        {
            // The null-conditional returns null when no accessor has been assigned, as happens
            // after the protected constructor.
            return this.Field?.GetValue(source);
        }

        public void SetValue(object source, object value)
        {
            this.Field?.SetValue(source, value);
        }

        public ExtFieldInfo GetField()
        {
            return this.Field;
        }

        protected FieldColumn() { }

        public FieldColumn(ExtFieldInfo field, Column column)
        {
            Column = column;
            Field = field;
        }

        public FieldColumn(string fieldName, Type classType, Type fieldType, int colIndex, bool key = false, Func<object, object> fieldConvert = null)
        {
            // Columns built by index get no ColumnName, and columns built by name get no Index.
            Column = new Column { Index = colIndex, Key = key };
            FieldConvert = fieldConvert;
            Field = new ExtFieldInfo(fieldName, classType, fieldType);
        }

        public FieldColumn(string fieldName, Type classType, Type fieldType, string columnName, bool key = false, Func<object, object> fieldConvert = null)
        {
            Column = new Column { ColumnName = columnName, Key = key };
            FieldConvert = fieldConvert;
            Field = new ExtFieldInfo(fieldName, classType, fieldType);
        }

        /// <summary>
        /// When Column is set, its ColumnName is returned as is, even if null as in index-based
        /// columns. FieldName is used only when Column itself is null.
        /// </summary>
        public string GetColumnName()
        {
            return Column == null ? FieldName : Column.ColumnName;
        }
    }

    public class FieldColumn<T> : FieldColumn where T : class
    {
        public FieldColumn(ExtFieldInfo<T> field, Column column)
            : base(field, column) { }

        /// <summary>
        /// Passes a null field type because a non-null class type makes ExtFieldInfo reflect the
        /// real type from T.
        /// </summary>
        public FieldColumn(string fieldName, int colIndex, bool key = false, Func<object, object> fieldConvert = null)
            : base(fieldName, typeof(T), null, colIndex, key, fieldConvert) { }

        public FieldColumn(string fieldName, string columnName, bool key = false, Func<object, object> fieldConvert = null)
            : base(fieldName, typeof(T), null, columnName, key, fieldConvert) { }

        public FieldColumn(Expression<Func<T, object>> field, int colIndex, bool key = false, Func<object, object> fieldConvert = null)
        {
            Column = new Column { Key = key, Index = colIndex };
            FieldConvert = fieldConvert;
            this.Field = new ExtFieldInfo<T>(field);
        }

        public FieldColumn(Expression<Func<T, object>> field, string columnName, bool key = false, Func<object, object> fieldConvert = null)
        {
            Column = new Column { ColumnName = columnName, Key = key };
            FieldConvert = fieldConvert;
            this.Field = new ExtFieldInfo<T>(field);
        }

        public object GetValue(T source)
        {
            return this.Field?.GetValue(source);
        }

        public void SetValue(T source, object value)
        {
            this.Field?.SetValue(source, value);
        }
    }
}
