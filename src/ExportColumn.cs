/*
 * Pairs a field accessor and Column placement, inherited from FieldColumn, with settings used only
 * for export: header and body styles, footer summaries and a width. The non-generic constructors
 * accept a ready ExtFieldInfo, copy an existing FieldColumn, or build the accessor from a field
 * name on a class type. The generic ExportColumn<T> builds the accessor from a member name or a
 * member lambda on T. Every constructor leaves Width at 0 and leaves any style or footer argument
 * that is not supplied as null. Lists of these columns are what the ToFile methods of the parser
 * interfaces take.
 */
using System;
using System.Linq.Expressions;

namespace Evrerel.ImportExport
{
    public class ExportColumn : FieldColumn
    {
        /// <summary>
        /// table cell style
        /// </summary>
        public ExportStyle BodyStyle { get; set; }

        /// <summary>
        /// table header style
        /// </summary>
        public ExportStyle HeaderStyle { get; set; }

        /// <summary>
        /// Footer of column
        /// </summary>
        public ExportFooter[] Footers { get; set; }

        /// <summary>
        /// Colummn width
        /// </summary>
        public int Width { get; set; } = 0;

        public ExportColumn(ExtFieldInfo field, Column column, ExportStyle headerStyle = null, ExportStyle bodyStyle = null, ExportFooter[] footers = null)
            : base(field, column)
        {
            Column = column;
            HeaderStyle = headerStyle;
            BodyStyle = bodyStyle;
            Footers = footers;
        }

        /// <summary>
        /// Takes the accessor and the very same Column instance from fieldColumn, so a later change
        /// to that Column's Index or ColumnName is seen by both objects.
        /// </summary>
        public ExportColumn(FieldColumn fieldColumn, ExportStyle headerStyle = null, ExportStyle bodyStyle = null, ExportFooter[] footers = null)
            : base(fieldColumn.GetField(), fieldColumn.Column)
        {
            HeaderStyle = headerStyle;
            BodyStyle = bodyStyle;
            Footers = footers;
        }

        /// <summary>
        /// fieldType is used only when classType is null, which is the custom case read from JSON.
        /// Otherwise the type is found by reflecting fieldName on classType. The column is located
        /// by colIndex and gets no ColumnName.
        /// </summary>
        public ExportColumn(string fieldName, Type classType, Type fieldType, int colIndex, bool key = false, Func<object, object> fieldConvert = null,
            ExportStyle headerStyle = null, ExportStyle bodyStyle = null, ExportFooter[] footers = null)
            : base(fieldName, classType, fieldType, colIndex, key, fieldConvert)
        {
            HeaderStyle = headerStyle;
            BodyStyle = bodyStyle;
            Footers = footers;
        }

        /// <summary>
        /// Locates the column by columnName and leaves Index null; fieldType is handled as in the
        /// index-based constructor.
        /// </summary>
        public ExportColumn(string fieldName, Type classType, Type fieldType, string columnName, bool key = false, Func<object, object> fieldConvert = null,
            ExportStyle headerStyle = null, ExportStyle bodyStyle = null, ExportFooter[] footers = null)
            : base(fieldName, classType, fieldType, columnName, key, fieldConvert)
        {
            HeaderStyle = headerStyle;
            BodyStyle = bodyStyle;
            Footers = footers;
        }

        /// <summary>
        /// Lets the ExportColumn&lt;T&gt; constructors skip base wiring and assign Column,
        /// FieldConvert and Field themselves.
        /// </summary>
        protected ExportColumn() { }
    }

    /// <summary>
    /// ExportColumn
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ExportColumn<T> : ExportColumn where T : class
    {
        /// <summary>
        /// ExportColumn constructor
        /// </summary>
        /// <param name="field">field information</param>
        /// <param name="column">field column of csv or excel</param>
        /// <param name="headerStyle">the header style of the column</param>
        /// <param name="bodyStyle">the data style of the column</param>
        /// <param name="footers">the summary in footer</param>
        public ExportColumn(ExtFieldInfo<T> field, Column column, ExportStyle headerStyle = null, ExportStyle bodyStyle = null, ExportFooter[] footers = null)
            : base(field, column, headerStyle, bodyStyle, footers)
        {
            Width = 0;
        }

        /// <summary>
        /// ExportColumn constructor
        /// </summary>
        /// <param name="fieldName">the name of the field</param>
        /// <param name="columnName">column name in file of excel or csv</param>
        /// <param name="colIndex">index of column, starting from 0</param>
        /// <param name="key">whether the field is unique</param>
        /// <param name="fieldConvert">convert value before importing</param>
        /// <param name="headerStyle">the header style of the column</param>
        /// <param name="bodyStyle">the data style of the column</param>
        /// <param name="footers">the summary in footer</param>
        public ExportColumn(string fieldName, string columnName = null, int? colIndex = null, bool key = false,
            Func<object, object> fieldConvert = null, ExportStyle headerStyle = null, ExportStyle bodyStyle = null, ExportFooter[] footers = null)
        {
            // Unlike the base constructors, this one can set both Index and ColumnName; either one
            // left null stays null.
            Column = new Column { Key = key, Index = colIndex, ColumnName = columnName };
            FieldConvert = fieldConvert;

            // The name is looked up on T as a public field first and then as a property. If
            // neither matches, reads return null and writes do nothing.
            Field = new ExtFieldInfo<T>(fieldName);

            Width = 0;
            HeaderStyle = headerStyle;
            BodyStyle = bodyStyle;
            Footers = footers;
        }

        /// <summary>
        /// ExportColumn constructor
        /// </summary>
        /// <param name="field">field information</param>
        /// <param name="columnName">column name in file of excel or csv</param>
        /// <param name="colIndex">index of column, starting from 0</param>
        /// <param name="key">whether the field is unique</param>
        /// <param name="fieldConvert">convert value before importing</param>
        /// <param name="headerStyle">the header style of the column</param>
        /// <param name="bodyStyle">the data style of the column</param>
        /// <param name="footers">the summary in footer</param>
        public ExportColumn(Expression<Func<T, object>> field, string columnName = null, int? colIndex = null, bool key = false,
            Func<object, object> fieldConvert = null, ExportStyle headerStyle = null, ExportStyle bodyStyle = null, ExportFooter[] footers = null)
        {
            Column = new Column { Key = key, Index = colIndex, ColumnName = columnName };
            FieldConvert = fieldConvert;

            // Only the final member name is taken from the lambda, so x => x.Amount and x =>
            // (object)x.Amount both give "Amount". A path such as x => x.A.B resolves "B" against
            // T itself.
            Field = new ExtFieldInfo<T>(field);

            Width = 0;
            HeaderStyle = headerStyle;
            BodyStyle = bodyStyle;
            Footers = footers;
        }
    }
}
