using System;
using System.Collections.Generic;
using System.Globalization;
using Avalonia.Data;
using Avalonia.Data.Converters;
using welvorix.core;

namespace welvorix.avalonia;

public class IsVideoMultiConverter : IMultiValueConverter
{
    // Known video extensions
    private static readonly string[] VideoExtensions =
    {
        ".mp4", ".mov", ".avi", ".mkv", ".webm", ".3gp"
    };

    // Values: [mimeType, fileName, fileUrl, encryptionKey]
    // parameter: "Invert" to invert the result
    // Returns true if video, false otherwise
    public object? Convert(IList<object?> values, Type targetType, object? parameter, CultureInfo culture)
    {
        var mimeType = values.Count > 0 ? values[0] as string : null;
        var fileName = values.Count > 1 ? values[1] as string : null;
        var fileUrl = values.Count > 2 ? values[2] as string : null;
        // Any value that is missing or not a string counts as null.
        var encKey = values.Count > 3 ? values[3] as string : null;

        // Only the exact, case-sensitive "Invert" turns inversion on.
        var invert = parameter as string == "Invert";

        // If there's no file URL, this message has no file component — return false immediately
        if (string.IsNullOrEmpty(fileUrl))
        {
            System.Console.WriteLine($"[IsVideoMulti] NO FILE - fileUrl empty, returning false (invert={invert})");
            // Returns false even when inverting, so a message with no file shows neither the video
            // nor the non-video content.
            return false;
        }

        System.Console.WriteLine($"[IsVideoMulti] mimeType='{mimeType}' fileName='{fileName}' fileUrl='{fileUrl}' encKey={!string.IsNullOrEmpty(encKey)} param={parameter}");

        // Check MIME type first
        bool isVideo = false;
        if (!string.IsNullOrEmpty(mimeType))
        {
            // The MIME string is also passed to the URL detector, in case it holds a name or URL.
            isVideo = mimeType.StartsWith("video/", StringComparison.OrdinalIgnoreCase)
                      || ImageUrlDetector.IsVideoUrl(mimeType);
        }

        // Check filename as fallback
        if (!isVideo && !string.IsNullOrEmpty(fileName))
        {
            isVideo = ImageUrlDetector.IsVideoUrl(fileName);
        }

        // Check file URL as fallback
        if (!isVideo && !string.IsNullOrEmpty(fileUrl))
        {
            isVideo = ImageUrlDetector.IsVideoUrl(fileUrl);
        }

        // Check encryption key metadata ContentType (encrypted files)
        if (!isVideo && !string.IsNullOrEmpty(fileUrl)
            && Services.EncryptionKeyStore.TryGet(fileUrl, out var meta)
            && meta?.ContentType is { } ct)
        {
            // This looks only at the stored content type, and only when all the earlier checks
            // found no video.
            isVideo = ct.StartsWith("video/", StringComparison.OrdinalIgnoreCase);
        }

        // For encrypted files with generic extension (.enc), check the original filename (last known fallback)
        if (!isVideo && !string.IsNullOrEmpty(encKey) && !string.IsNullOrEmpty(fileUrl))
        {
            // The filename is preferred; the URL is checked only when no filename is given. An
            // empty filename is not null, so it is checked as is and matches nothing.
            var nameToCheck = fileName ?? fileUrl;
            foreach (var ext in VideoExtensions)
            {
                // For example, "clip.MOV" matches ".mov" because the comparison ignores case.
                if (nameToCheck.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                {
                    isVideo = true;
                    break;
                }
            }
        }

        // Inversion applies only after a file URL exists; see the early return above.
        var result = invert ? !isVideo : isVideo;
        System.Console.WriteLine($"[IsVideoMulti] isVideo={isVideo} invert={invert} RESULT={result}");
        return result;
    }
}
