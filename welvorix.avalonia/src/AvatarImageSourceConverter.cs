/*
 * Rescales avatar image bytes into an Avalonia Bitmap. The bytes are decoded with SkiaSharp,
 * resized to a size chosen by the converter parameter, re-encoded as PNG, and loaded from a
 * rewound memory stream. Values that are not a byte array, and any failure, yield null.
 */
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using SkiaSharp;
using System;
using System.Globalization;
using System.IO;

namespace welvorix.avalonia
{
    public class AvatarImageSourceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                if (value is byte[] imageAsBytes)
                {
                    using (SKManagedStream stream = new SKManagedStream(new MemoryStream(imageAsBytes)))
                    {
                        var bitmap = SKBitmap.Decode(stream);
                        int height = 100;
                        int width = 100;

                        // SKImageInfo takes width then height, so "Logo" produces an image 92 wide
                        // and 36 high, "About" one 350 wide and 600 high, and any other parameter
                        // 100 by 100.
                        if (parameter as string == "Logo")
                        {
                            height = 92;
                            width = 36;
                        }                        
                        else if (parameter as string == "About")
                        {
                            height = 350;
                            width = 600;
                        }

                        using (var image = SKImage.FromBitmap(bitmap.Resize(new SKImageInfo(height, width), SKFilterQuality.High)))
                        using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                        using (var imageStream = new MemoryStream())
                        {
                            data.SaveTo(imageStream);
                            // The stream must be rewound after SaveTo, because Bitmap reads from
                            // the current position.
                            imageStream.Seek(0, SeekOrigin.Begin);
                            return new Bitmap(imageStream);
                        }
                    }
                }
            }
            catch (Exception ex) 
            {
                // Exceptions are only printed as a stack trace, so the binding receives null.
                Console.WriteLine (ex.StackTrace);
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
