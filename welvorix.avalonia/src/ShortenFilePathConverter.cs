/*
 * Shows only the file-name part of a path string by passing it to Path.GetFileName.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using welvorix.core;
using System.IO;


namespace welvorix.avalonia
{
    public class ShortenFilePathConverter : BaseValueConverter<ShortenFilePathConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value becomes null, which Path.GetFileName returns as null. A path
            // ending in a separator gives an empty string.
            return Path.GetFileName(value as string);
        }
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => BindingOperations.DoNothing;
    }
}
