/*
 * Fluent builder around a single ExportOption. Each setter mutates that instance and returns the
 * builder. Builder hands out the same instance, so changes made after calling Builder still show
 * in the option returned earlier.
 */
using System;
using Evrerel.ImportExport.Options;

namespace Evrerel.ImportExport
{
    public class ExportOptionBuilder : IExportOptionBuilder
    {
        private ExportOption _option;

        public ExportOptionBuilder() : this(new ExportOption())
        {
        }

        public ExportOptionBuilder(ExportOption option)
        {
            _option = option;
        }

        public ExportOption Builder()
        {
            return _option;
        }

        /// <summary>
        /// Configure the format that the boolean
        /// </summary>
        /// <param name="format"></param>
        /// <returns></returns>
        public virtual ExportOptionBuilder FormatBoolean(BooleanFormat format)
        {
            // Replaces the whole format object, null included.
            _option.BooleanFormat = format;
            return this;
        }

        /// <summary>
        /// Configure the format that the boolean
        /// </summary>
        /// <param name="actionFormat"></param>
        /// <returns></returns>
        public virtual ExportOptionBuilder FormatBoolean(Action<BooleanFormat> actionFormat)
        {
            // Creates the default Yes/No format only when none exists; otherwise the action edits
            // the existing one. For example, f => f.TrueValue = "Y" on a fresh option leaves
            // TrueValue "Y" and FalseValue "No".
            if (_option.BooleanFormat == null)
                _option.BooleanFormat = new BooleanFormat();

            actionFormat.Invoke(_option.BooleanFormat);
            return this;
        }
    }
}
