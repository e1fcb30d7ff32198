/*
 * Enum converter that, when converting to string, returns the value's Description attribute text
 * if present and non-empty, otherwise the enum member name. A null value or a number with no
 * matching member yields an empty string. For example, a member marked [Description("Busy")]
 * converts to "Busy", and one without the attribute converts to its own name. Other target types
 * use the base EnumConverter.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace welvorix.core;
public class EnumDescriptionTypeConverter : EnumConverter
{
    public EnumDescriptionTypeConverter(Type type)
        : base(type)
    {
    }

    public override object? ConvertTo(ITypeDescriptorContext? context, CultureInfo? culture, object? value, Type? destinationType)
    {
        if (destinationType == typeof(string))
        {
            if (value != null)
            {
                FieldInfo? fi = value.GetType().GetField(value.ToString() ?? string.Empty);
                if (fi != null)
                {
                    var attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    return ((attributes.Length > 0) && (!String.IsNullOrEmpty(attributes[0].Description)))
                        ? attributes[0].Description
                        : value.ToString();
                }
            }

            return string.Empty;
        }

        return base.ConvertTo(context, culture, value, destinationType);
    }
}
