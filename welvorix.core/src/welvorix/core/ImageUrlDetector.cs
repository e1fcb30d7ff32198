/*
 * Classifies message text as an image, file or video link by looking only at its first line. It
 * also offers helpers for the caption after that line, local file paths, file names, readable
 * sizes and thumbnail links. Each classifier trims the text, cuts off the caption, and rejects a
 * first line that has a space or an unaccepted scheme. It then strips the query string and matches
 * the path ending against its extension list. IsFileUrl calls IsImageUrl first, so a link counted
 * as an image is never also reported as a file.
 */
namespace welvorix.core;

public static class ImageUrlDetector
{
    /// <summary>
    /// Matched case-insensitively against the end of the path after the query is removed; the three
    /// lists share no entry.
    /// </summary>
    static readonly string[] ImageExtensions = { ".jpg", ".jpeg", ".png", ".gif", ".webp" };

    static readonly string[] FileExtensions = {
        ".pdf", ".txt", ".doc", ".docx", ".xls", ".xlsx", ".csv",
        ".zip", ".rar", ".7z", ".ppt", ".pptx", ".rtf", ".odt",
        ".ods", ".odp", ".xml", ".json", ".mp3", ".wav"
    };

    static readonly string[] VideoExtensions = {
        ".mp4", ".mov", ".avi", ".mkv", ".webm", ".3gp"
    };

    /// <summary>
    /// Extracts caption text from a message body.
    /// URL messages have url + "\n" + caption; this returns the caption part.
    /// </summary>
    public static string? ExtractCaption(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return null;
        var trimmed = text.Trim();
        var newlineIdx = trimmed.IndexOf('\n');
        // Without a line break there is no caption. Trim runs first, so a URL followed only by a
        // line break also gives null.
        if (newlineIdx < 0) return null;
        // Everything after the first line break is the caption, trimmed: a URL line followed by "
        // Nice " gives "Nice"; any later line breaks stay inside the caption.
        var caption = trimmed.Substring(newlineIdx + 1).Trim();
        return string.IsNullOrEmpty(caption) ? null : caption;
    }

    /// <summary>
    /// Extracts the URL line from a message body (strips caption if present).
    /// </summary>
    public static string ExtractUrl(string text)
    {
        // Unlike ExtractCaption there is no null guard, so text must not be null. Without a line
        // break, the whole trimmed text is returned.
        var trimmed = text.Trim();
        var newlineIdx = trimmed.IndexOf('\n');
        return newlineIdx >= 0 ? trimmed.Substring(0, newlineIdx).Trim() : trimmed;
    }

    public static bool IsImageUrl(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return false;

        var trimmed = text.Trim();
        // Check only the URL part (first line) for URL detection, but allow caption elsewhere
        var urlPart = trimmed;
        var newlineIdx = urlPart.IndexOf('\n');
        if (newlineIdx >= 0) urlPart = urlPart.Substring(0, newlineIdx).Trim();

        // The first line is already trimmed, so any remaining space means it is prose rather than
        // a bare link.
        if (urlPart.Contains(' ')) return false;
        if (!urlPart.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
            !urlPart.StartsWith("https://", StringComparison.OrdinalIgnoreCase) &&
            !urlPart.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            return false;

        // Messaging CDN URLs are always images
        if (urlPart.Contains("mmsg.welvorix.example/", StringComparison.OrdinalIgnoreCase))
            return true;

        // DigitalOcean Spaces CDN URLs for messaging
        if (urlPart.Contains("welvorix-msg.", StringComparison.OrdinalIgnoreCase) &&
            urlPart.Contains("digitaloceanspaces.com/", StringComparison.OrdinalIgnoreCase))
            return true;

        // Reaching this point means neither messaging host matched; links on those hosts are
        // images whatever their ending.
        var pathPart = urlPart;
        var queryIndex = pathPart.IndexOf('?');
        if (queryIndex >= 0)
            pathPart = pathPart.Substring(0, queryIndex);

        foreach (var ext in ImageExtensions)
        {
            if (pathPart.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                return true;
        }

        return false;
    }

    public static string? GetLocalPath(string url)
    {
        if (string.IsNullOrWhiteSpace(url)) return null;
        var trimmed = url.Trim();
        if (trimmed.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            return trimmed.Substring(7);
        return null;
    }

    public static bool IsFileUrl(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return false;

        var trimmed = text.Trim();
        // Check only the URL part (first line) for URL detection
        var urlPart = trimmed;
        var newlineIdx = urlPart.IndexOf('\n');
        if (newlineIdx >= 0) urlPart = urlPart.Substring(0, newlineIdx).Trim();

        if (urlPart.Contains(' ')) return false;
        if (!urlPart.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
            !urlPart.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            return false;

        // Passing the whole text works because IsImageUrl derives the same first line; this
        // excludes image links before the extension test runs.
        if (IsImageUrl(text)) return false;

        var pathPart = urlPart;
        var queryIndex = pathPart.IndexOf('?');
        if (queryIndex >= 0)
            pathPart = pathPart.Substring(0, queryIndex);

        foreach (var ext in FileExtensions)
        {
            if (pathPart.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                return true;
        }

        // A path containing both the upload and brand markers counts as a file even without a
        // known extension.
        if (pathPart.Contains("upload.", StringComparison.OrdinalIgnoreCase) &&
            pathPart.Contains("welvorix.", StringComparison.OrdinalIgnoreCase))
            return true;

        return false;
    }

    public static bool IsVideoUrl(string text)
    {
        if (string.IsNullOrWhiteSpace(text)) return false;

        var trimmed = text.Trim();
        // Check only the URL part (first line) for URL detection
        var urlPart = trimmed;
        var newlineIdx = urlPart.IndexOf('\n');
        if (newlineIdx >= 0) urlPart = urlPart.Substring(0, newlineIdx).Trim();

        if (urlPart.Contains(' ')) return false;
        if (!urlPart.StartsWith("http://", StringComparison.OrdinalIgnoreCase) &&
            !urlPart.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            return false;

        var pathPart = urlPart;
        var queryIndex = pathPart.IndexOf('?');
        if (queryIndex >= 0)
            pathPart = pathPart.Substring(0, queryIndex);

        foreach (var ext in VideoExtensions)
        {
            if (pathPart.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                return true;
        }

        return false;
    }

    public static string GetFileNameFromUrl(string url)
    {
        if (string.IsNullOrWhiteSpace(url)) return "file";

        var pathPart = url.Trim();
        var queryIndex = pathPart.IndexOf('?');
        if (queryIndex >= 0)
            pathPart = pathPart.Substring(0, queryIndex);

        var lastSlash = pathPart.LastIndexOf('/');
        if (lastSlash >= 0 && lastSlash < pathPart.Length - 1)
            return Uri.UnescapeDataString(pathPart.Substring(lastSlash + 1));

        return "file";
    }

    public static string FormatFileSize(long bytes)
    {
        // Uses binary steps of 1024 and one decimal, formatted in the current culture: 1536 gives
        // "1.5 KB" and 1048576 gives "1.0 MB".
        if (bytes < 1024)
            return $"{bytes} B";
        else if (bytes < 1048576)
            return $"{bytes / 1024.0:F1} KB";
        else if (bytes < 1024 * 1024 * 1024)
            return $"{bytes / (1024.0 * 1024.0):F1} MB";
        else
            return $"{bytes / (1024.0 * 1024.0 * 1024.0):F1} GB";
    }

    public static string? GetThumbnailUrl(string? imageUrl)
    {
        // Null or blank input comes back unchanged, hence the nullable return. A messaging image
        // link ending in /img/abc/ becomes /img/abc/thumb, and one already ending in /thumb is
        // left alone.
        if (string.IsNullOrWhiteSpace(imageUrl)) return imageUrl;

        // MMSG secure URLs: /img/{hash} → /img/{hash}/thumb
        if (imageUrl.Contains("mmsg.welvorix.example/img/", StringComparison.OrdinalIgnoreCase) &&
            !imageUrl.EndsWith("/thumb", StringComparison.OrdinalIgnoreCase))
            return imageUrl.TrimEnd('/') + "/thumb";

        // DigitalOcean Spaces CDN: replace /originals/ with /thumbs/
        if (imageUrl.Contains("/originals/", StringComparison.OrdinalIgnoreCase))
            return imageUrl.Replace("/originals/", "/thumbs/");

        // Links matching neither pattern are returned exactly as given.
        return imageUrl;
    }
}
