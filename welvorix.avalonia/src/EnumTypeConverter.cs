/*
 * Turns an enum value from the view into display text, with the converter parameter saying which
 * enum type the value is. For three of the types, the member name is looked up in the string
 * resource. The import option supplies its own localised text. Null values, unknown parameters and
 * reverse conversion leave the target unchanged.
 */
using Avalonia.Data;
using Avalonia.Data.Converters;
using Prism.Ioc;
using welvorix.core;
using System;
using System.Globalization;
using System.Text;

namespace welvorix.avalonia
{
    public class EnumTypeConverter : IValueConverter
    {
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value != null)
            {
                // The string resource is resolved from the container on every non-null conversion,
                // so the container must be built before these bindings run.
                var stringRes = ContainerLocator.Container.Resolve<IStringResource>();

                if ((parameter as string) == "GroupOptions")
                {
                    var groupOption = (GroupOption)value;
                    // The enum member name, not its number, is the resource key. For example, a
                    // member named Fred looks up "Fred".
                    return stringRes.GetString(groupOption.ToString()!);
                }
                else if ((parameter as string) == "MultiIncallOptions")
                {
                    var multiIncallOption = (MultiIncallOption)value;
                    return stringRes.GetString(multiIncallOption.ToString()!);
                }
                else if ((parameter as string) == "ContactDetail")
                {
                    var detailOption = (ContactDetail)value;
                    return stringRes.GetString(detailOption.ToString()!);
                }
                else if ((parameter as string) == "ImportContactsOptions")
                {
                    var importOptions = (DisplayImportOptions)value;
                    return importOptions.Localised;
                }
            }

            // Returning DoNothing keeps the target's previous value instead of clearing it.
            return BindingOperations.DoNothing;
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            return BindingOperations.DoNothing;
        }
    }
}
