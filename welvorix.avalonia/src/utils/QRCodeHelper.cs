/*
 * Encodes a string as a QR code at medium error correction, renders it to PNG bytes and loads them
 * into an Avalonia Bitmap.
 */
using QRCoder;
using Avalonia.Media.Imaging;
using System.IO;

namespace welvorix.avalonia.utils;

public static class QRCodeHelper
{
    public static Bitmap GenerateQRCode(string content, int pixelsPerModule = 8)
    {
        using (QRCodeGenerator qrGenerator = new QRCodeGenerator())
        using (QRCodeData qrCodeData = qrGenerator.CreateQrCode(content, QRCodeGenerator.ECCLevel.M))
        using (PngByteQRCode qrCode = new PngByteQRCode(qrCodeData))
        {
            // Each module is drawn as a square pixelsPerModule pixels wide.
            byte[] qrCodeBytes = qrCode.GetGraphic(pixelsPerModule);
            using (var ms = new MemoryStream(qrCodeBytes))
            {
                return new Bitmap(ms);
            }
        }
    }
}
