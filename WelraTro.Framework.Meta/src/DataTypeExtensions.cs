/*
 * Maps the DataType enumeration to CLR types and tells which values count as numeric, as extension
 * methods on DataType.
 */
namespace WelraTro.Framework.Meta
{
    using System;
    using System.Linq;

    public static class DataTypeExtensions
    {
        /// <summary>
        /// Long, Money and Number are numeric; Text, DateTime and Boolean are not.
        /// </summary>
        private static readonly DataType[] NumericTypes = new[] { DataType.Long, DataType.Money, DataType.Number };

        public static bool IsNumeric(this DataType dataType)
        {
            return NumericTypes.Contains(dataType);
        }

        public static Type ToType(this DataType dataType)
        {
            switch (dataType)
            {
                case DataType.Text: return typeof(String);
                case DataType.Long: return typeof(Int64);
                case DataType.Money: return typeof(Decimal);
                case DataType.Number: return typeof(Decimal);
                case DataType.DateTime: return typeof(DateTime);
                case DataType.Boolean: return typeof(Boolean);
                // Any value without its own case maps to Object.
                default: return typeof(Object);
            }
        }
    }
}
