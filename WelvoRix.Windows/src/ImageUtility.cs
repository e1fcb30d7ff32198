using System.IO;
using System.Windows.Media.Imaging;

namespace WelvoRix.Windows
{
    /// <summary>
    /// Image conversions for contact pictures.
    /// </summary>
    public static class ImageUtility
    {
        /// <summary>
        /// The image as PNG file bytes.
        /// </summary>
        public static byte[] BitMaptoByteArray(BitmapSource image)
        {
            var encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(image));
            using (var stream = new MemoryStream())
            {
                encoder.Save(stream);
                return stream.ToArray();
            }
        }
    }
}
