/*
 * Converts enum values to display text, using a member's DescriptionAttribute when it is non-empty
 * and the member name otherwise. Conversion to string looks up the field named by
 * value.ToString(). A null value, or one with no matching member such as an undefined number or a
 * combined flags value, therefore gives an empty string. Other target types go to EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace WelvoRix.Core
{
    public class EnumDescriptionTypeConverter : EnumConverter
    {
        public EnumDescriptionTypeConverter(Type type)
            : base(type)
        {
        }

        public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture,
            object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                if (value != null)
                {
                    var fi = value.GetType().GetField(value.ToString());
                    if (fi != null)
                    {
                        var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        return ((attributes.Length > 0) && !string.IsNullOrEmpty(attributes[0].Description))
                            ? attributes[0].Description
                            : value.ToString();
                    }
                }

                return string.Empty;
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
