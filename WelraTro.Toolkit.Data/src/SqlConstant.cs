// Literal value of a SQL expression; the renderer formats it by Type.
using System;

namespace WelraTro.Toolkit.Data
{
    public class SqlConstant
    {
        public SqlDataType Type { get; private set; }
        public object Value { get; private set; }

        private SqlConstant()
        {
        }

        /// <summary>
        /// Dates and booleans are read from the text so the renderer gets typed values.
        /// </summary>
        public SqlConstant(SqlDataType type, string value)
        {
            Type = type;
            Value = type == SqlDataType.Date ? Convert.ToDateTime(value) : type == SqlDataType.Boolean ? (object)Convert.ToBoolean(value) : value;
        }

        public static SqlConstant String(string value) { return new SqlConstant { Type = SqlDataType.String, Value = value }; }
        public static SqlConstant Number(int value) { return new SqlConstant { Type = SqlDataType.Number, Value = value }; }
        public static SqlConstant Number(double value) { return new SqlConstant { Type = SqlDataType.Number, Value = value }; }
        public static SqlConstant Number(decimal value) { return new SqlConstant { Type = SqlDataType.Number, Value = value }; }
        public static SqlConstant Date(DateTime value) { return new SqlConstant { Type = SqlDataType.Date, Value = value }; }
    }
}
