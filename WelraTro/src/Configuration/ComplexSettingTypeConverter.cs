/*
 * Converts setting values between text and objects that implement IComplexSetting or
 * IComplexUserSetting, and hands the text work to SettingsServiceExtensions. All conversion goes
 * through ConvertTo: a target of either interface type is built by Deserialize from the value's
 * text, and a string target is produced by Serialize.
 */
using System.ComponentModel;
using System.Globalization;

namespace WelraTro.Configuration
{
    public class ComplexSettingTypeConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
        {
            // Accepts only non-string sources that implement one of the two interfaces, so a
            // string source gives false.
            return sourceType != typeof(string)
                   && (typeof(IComplexSetting).IsAssignableFrom(sourceType) || typeof(IComplexUserSetting).IsAssignableFrom(sourceType));
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
        {
            return destinationType == typeof(string)
                   || typeof(IComplexSetting).IsAssignableFrom(destinationType)
                   || typeof(IComplexUserSetting).IsAssignableFrom(destinationType);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
        {
            if (destinationType == null)
                return null;

            if (typeof(IComplexSetting).IsAssignableFrom(destinationType)
                || typeof(IComplexUserSetting).IsAssignableFrom(destinationType))
            {
                // A null value is passed on as an empty string, so Deserialize always receives
                // text.
                return SettingsServiceExtensions.Deserialize(destinationType, value?.ToString() ?? string.Empty);
            }

            if (destinationType == typeof(string))
            {
                return SettingsServiceExtensions.Serialize(value);
            }

            // Any other destination type yields null rather than an exception.
            return null;
        }
    }
}
