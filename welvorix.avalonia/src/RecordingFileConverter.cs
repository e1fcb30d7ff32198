/*
 * Reports whether a stored recording path, once resolved through RecordingPathResolver, points to
 * an existing file.
 */
using System;
using System.Globalization;
using Avalonia.Data;
using welvorix.core;
using System.IO;


namespace welvorix.avalonia
{
    public class RecordingFileConverter : BaseValueConverter<RecordingFileConverter>
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string path = value as string;
                // Null, empty or non-string values count as no file, without calling the resolver.
                if (string.IsNullOrEmpty(path)) return false;
                return File.Exists(RecordingPathResolver.Resolve(path));
            }
            catch (Exception e)
            {
                // Any exception from resolving or checking the path is printed and treated as no
                // file, so the binding never sees the error.
                Console.WriteLine(e.Message);
                return false;
            }
        }
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => BindingOperations.DoNothing;
    }
}
