/*
 * Produces the image for a logo or avatar slot. When SessionCloud() on the resolved
 * IAppConfiguration returns false, the bundled logo asset is returned whatever bytes are bound.
 * Otherwise the first value's bytes are decoded, resized for the parameter and platform, and
 * re-encoded as a PNG Bitmap. Missing bytes leave the target unchanged, while an exception yields
 * null.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Prism.Ioc;
using welvorix.services.interfaces;
using SkiaSharp;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace welvorix.avalonia
{
    public class AvatarImageSourceTrigger : IMultiValueConverter
    {
        public object Convert(IList<object> values, System.Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // This passes when at least one of the first two values is set; if both are unset
                // the result is DoNothing.
                if (!(values[0] is UnsetValueType) || !(values[1] is UnsetValueType))
                {
                    bool IsWhitelabelService = ContainerLocator.Container.Resolve<IAppConfiguration>().SessionCloud();
                    if (!IsWhitelabelService)
                    {
                        Bitmap logo = new Bitmap(AssetLoader.Open(new Uri("avares://welvorix.avalonia/Assets/logo.png")));
                        // Wrapping the logo in an Image and reading Source back returns the same
                        // bitmap object.
                        return new Image { Source = logo }.Source;
                    }

                    var image = values[0] as byte[];
                    if (image != null)
                    {
                        using (SKManagedStream stream = new SKManagedStream(new MemoryStream(image)))
                        {
                            var bitmap = SKBitmap.Decode(stream);
                            int height = 100;
                            int width = 100;

                            // Sizes go to SKImageInfo as width then height. "Logo" gives 92 by 36
                            // on desktop and 300 by 192 on Android or iOS, "About" gives 350 by
                            // 600, and other parameters keep 100 by 100.
                            switch (parameter as string)
                            {
                                case "Logo":

                                    if (!OperatingSystem.IsAndroid() && !OperatingSystem.IsIOS())
                                    {
                                        height = 92;
                                        width = 36;
                                    }
                                    else
                                    {                                        
                                        height = 300;
                                        width = 192;
                                    }

                                    break;
                                case "About":

                                    height = 350;
                                    width = 600;

                                    break;
                            }

                            using (var img = SKImage.FromBitmap(bitmap.Resize(new SKImageInfo(height, width), SKFilterQuality.High)))
                            using (var data = img.Encode(SKEncodedImageFormat.Png, 100))
                            using (var imageStream = new MemoryStream())
                            {
                                data.SaveTo(imageStream);
                                // Rewinding lets Bitmap read the PNG from its start.
                                imageStream.Seek(0, SeekOrigin.Begin);
                                return new Bitmap(imageStream);
                            }
                        }

                    }
                    return BindingOperations.DoNothing;
                }
                return BindingOperations.DoNothing;
            }
            catch (Exception ex)
            {
                // A decode or resize failure is only logged, and null reaches the binding.
                Console.WriteLine (ex.StackTrace);
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return null;
        }
    }
}
