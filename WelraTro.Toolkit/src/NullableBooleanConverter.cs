/*
 * Offers a nullable boolean as an exclusive list of three standard values: null, true and false.
 * It maps null to and from the text Default.
 */
using System;
using System.ComponentModel;
using System.Globalization;

namespace WelraTro.Toolkit
{
    /// <summary>
    /// A converter for nullable booleans
    /// </summary>
    public class NullableBooleanConverter : TypeConverter
    {
        public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
        {
            return true;
        }

        public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
        {
            return true;
        }

        static readonly StandardValuesCollection s_svc = new StandardValuesCollection(new object[] { null, true, false });

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            return s_svc;
        }

        /// <summary>
        /// Strings go through bool.TryParse, which accepts True or False in any case. Any other
        /// text, including Default, gives null, so ConvertTo's Default output round-trips back to
        /// null.
        /// </summary>
        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            if (value is string)
            {
                bool boolResult;
                if (bool.TryParse((string)value, out boolResult))
                {
                    return boolResult;
                }
                return null;
            }
            return base.ConvertFrom(context, culture, value);
        }

        /// <summary>
        /// Null becomes Default whatever the destination type is; non-null values use the base
        /// conversion.
        /// </summary>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (value == null)
            {
                return "Default";
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
