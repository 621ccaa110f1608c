/*
 * Wraps a DataRow for string templates, exposing its columns by name or index and turning column
 * values into SQL text, either a bracketed condition or a quoted literal.
 */
using System;
using System.Data;
using System.Globalization;

namespace WelraTro.Toolkit.StringTemplate
{
    public class DataRowTypeExtender : ITypeExtender
    {

        private readonly DataRow _row;

        public DataRowTypeExtender(DataRow row)
        {
            this._row = row;
        }

        /// <summary>
        /// A missing value gives [col] is null; otherwise the result is [col]= followed by the
        /// value rendered using the column's DataType.
        /// </summary>
        public string MakeCondition(string columnName)
        {
            object val = _row[columnName];
            string name = "[" + columnName + "]";
            if (val == null || val == System.DBNull.Value)
            {
                return name + " is null";
            }
            return name + "=" + ToConstant(val, _row.Table.Columns[columnName].DataType);
        }

        /// <summary>
        /// A missing value gives the empty literal ''; any other value goes through ToConstant with
        /// typeof(object) as the type.
        /// </summary>
        public string Escape(string columnName)
        {
            object val = _row[columnName];
            if (val == null || val == System.DBNull.Value)
            {
                return "''";
            }
            return ToConstant(val);
        }

        private static string ToConstant(object val)
        {
            return ToConstant(val, typeof(object));
        }

        /// <summary>
        /// Formats the value with the invariant culture. The text stays bare only when
        /// TypeUtils.IsNumeric accepts both the value and the type; otherwise it is quoted with
        /// single quotes doubled, so it's becomes 'it''s'.
        /// </summary>
        private static string ToConstant(object val, Type dataType)
        {
            string s = Convert.ToString(val, System.Globalization.CultureInfo.InvariantCulture);
            if (Toolkit.TypeUtils.IsNumeric(val) && Toolkit.TypeUtils.IsNumeric(dataType))
                return s;
            return "'" + s.Replace("'", "''") + "'";
        }

        public object this[string columnName]
        {
            get { return this._row[columnName]; }
        }

        public object this[int columnIndex]
        {
            get { return this._row[columnIndex]; }
        }

        /// <summary>
        /// The index arrives as text and is parsed with Convert.ToInt32.
        /// </summary>
        public object ColumnByIndex(string columnIndex)
        {
            return this._row[Convert.ToInt32(columnIndex)];
        }

        public object FirstColumn
        {
            get { return this._row[0]; }
        }

        #region ITypeExtender Members

        public override string ToString()
        {
            return this._row[0].ToString();
        }


        /// <summary>
        /// Unwraps an extender back to its DataRow; ConvertTo does the reverse.
        /// </summary>
        object ITypeExtender.ConvertFrom(object extender)
        {
            return ((DataRowTypeExtender)extender)._row;
        }

        object ITypeExtender.ConvertTo(object value)
        {
            return new DataRowTypeExtender((DataRow)value);
        }

        #endregion
    }
}
