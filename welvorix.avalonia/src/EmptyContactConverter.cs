/*
 * Decides which contact header parts to show, from image bytes in the first binding and a name
 * string in the second. "Image" reports whether the image is present and "Label" whether the name
 * is present. Any other parameter is true only when neither is present, which suits a placeholder.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia;
using Avalonia.Data;
using Avalonia.Data.Converters;

namespace welvorix.avalonia
{
    public class EmptyContactConverter : IMultiValueConverter
    {
        public object Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
        {
            // The check runs unless both bindings are unset. With just one of them unset, that
            // value counts as absent.
            if ( !(values[0] is UnsetValueType) || !(values[1] is UnsetValueType) )
            {
                bool Image = false;
                bool Label = false;
                byte[]? ArrayImage = values[0] as byte[];
                // A zero-length array counts as no image, the same as null.
                if (ArrayImage != null &&
                    ArrayImage.Length != 0)
                {
                    Image = true;
                }
                // "Image" returns before the name is read, so it does not depend on the second
                // binding.
                if ( parameter as string == "Image")
                {
                    return Image;
                }

                string? othername = values[1] as string;
                // An empty string counts as no name, the same as null.
                if ( othername != null && othername != "")
                {
                    Label = true;
                }
                if ( parameter as string == "Label")
                {
                    return Label;
                }

                // True only when there is neither image nor name. For example, image bytes and an
                // empty name give false.
                return  (Image || Label) == false;
            }
            return false;
        }

        /// <summary>
        /// One-way only; returns null.
        /// </summary>
        public object[]? ConvertBack(object? value, Type[] targetTypes, object? parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
