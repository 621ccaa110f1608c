using System;
using System.ComponentModel;
using System.Globalization;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// Fail-safe value type conversion.
    /// </summary>
    public static class Converter
    {
        /// <summary>
        /// Converts an arbitrary object to a specific type.
        /// </summary>
        public static T ConvertTo<T>(object? value)
        {
            // Throws InvalidCastException when the conversion returns an object that is not a T.
            return (T)ConvertTo(value, typeof(T));
        }

        /// <summary>
        /// Converts an arbitrary object to a specific type.
        /// </summary>
        public static object ConvertTo(object? value, Type targetType)
        {
            // Order matters: the target type's converter is tried first, then the source's, then
            // enum parsing, then ChangeType. Changing the order can change results for types that
            // more than one step can handle.
            TypeConverter converter = targetType.GetTypeConverter();
            // A null value skips the type converter steps and goes on to the later steps.
            if (value != null && converter?.CanConvertFrom(value.GetType()) == true)
            {
                return converter.ConvertFrom(value)!;
            }

            converter = value?.GetType().GetTypeConverter();
            if (converter?.CanConvertTo(targetType) == true)
            {
                return converter.ConvertTo(value, targetType)!;
            }

            if (targetType.IsEnum)
            {
                // Enum names match without regard to case.
                return Enum.Parse(targetType, value?.ToString() ?? "", ignoreCase: true);
            }

            if (targetType == typeof(string))
            {
                return value.ToString(CultureInfo.InvariantCulture)!;
            }

            // Invariant culture makes number and date conversions the same on every machine.
            return Convert.ChangeType(value, targetType, CultureInfo.InvariantCulture)!;
        }

        /// <summary>
        /// Converts an arbitrary object to a specific type without throwing on failure.
        /// </summary>
        public static bool TryConvertTo<T>(object? value, out T output)
        {
            try
            {
                output = (T)ConvertTo(value, typeof(T));
                return true;
            }
            catch
            {
                // Any exception, including a cast failure, gives default(T) and false.
                output = default;
                return false;
            }
        }
    }
}
