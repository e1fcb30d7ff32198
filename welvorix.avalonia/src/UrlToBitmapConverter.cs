/*
 * Turns a bound string, either a local file path or a remote URL, into an Avalonia Bitmap for
 * display. Convert answers at once from a process-wide cache or a local file. On a miss it starts
 * DownloadAsync in the background and returns null for now. DownloadAsync fetches the bytes,
 * decrypts them when EncryptionKeyStore holds a key for the URL, checks the leading bytes with
 * IsImageData, caches the result and raises ImageLoaded on the UI thread. Failures are cached as
 * null entries, so the same URL is not fetched again until InvalidateCache removes it.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using welvorix.avalonia.Services;
using welvorix.core;

namespace welvorix.avalonia
{
    public class UrlToBitmapConverter : IValueConverter
    {
        /// <summary>
        /// One client is shared by every converter instance; a request running past 15 seconds
        /// throws and ends in the catch of DownloadAsync, which caches null for the URL.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
        })
        { Timeout = TimeSpan.FromSeconds(15) };

        /// <summary>
        /// Keyed by the string given to Convert, or by the thumbnail path for local videos; a null
        /// value marks a known failure, and Convert returns it directly instead of loading again.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Bitmap> _cache = new();
        /// <summary>
        /// Marks URLs with a download in progress, so repeated Convert calls start only one
        /// DownloadAsync; its finally block removes the entry.
        /// </summary>
        private static readonly ConcurrentDictionary<string, bool> _loading = new();

        // URLs/extensions that are definitely NOT images — skip network fetch entirely
        private static readonly string[] SkipExtensions = { ".mp4", ".mov", ".avi", ".mkv", ".webm", ".3gp", ".mp3", ".wav", ".ogg", ".pdf", ".txt", ".doc", ".docx", ".zip", ".rar" };

        private static void Log(string msg) => Console.WriteLine($"[BmpConv] {msg}");

        /// <summary>
        /// Clears both the cached result and the in-progress marker, so the next Convert loads the
        /// URL again; a download already running can still store its result afterwards.
        /// </summary>
        public static void InvalidateCache(string url)
        {
            _cache.TryRemove(url, out _);
            _loading.TryRemove(url, out _);
        }

        /// <summary>Fires on the UI thread when a remote image finishes downloading / decrypting.</summary>
        public static event Action<string>? ImageLoaded;

        /// <summary>
        /// Returns null whenever the bitmap is not ready yet, so the image appears only through a
        /// later call.
        /// </summary>
        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is string urlOrPath && !string.IsNullOrWhiteSpace(urlOrPath))
            {
                Log($"Convert: url={urlOrPath}");

                // Videos are never loaded as images; a local video gets its thumbnail instead
                var pathPart = urlOrPath;
                var qIdx = pathPart.IndexOf('?');
                if (qIdx >= 0) pathPart = pathPart.Substring(0, qIdx);

                if (ImageUrlDetector.IsVideoUrl(urlOrPath) || 
                    pathPart.EndsWith(".mp4", StringComparison.OrdinalIgnoreCase) ||
                    pathPart.EndsWith(".mov", StringComparison.OrdinalIgnoreCase) ||
                    pathPart.EndsWith(".avi", StringComparison.OrdinalIgnoreCase) ||
                    pathPart.EndsWith(".mkv", StringComparison.OrdinalIgnoreCase) ||
                    pathPart.EndsWith(".webm", StringComparison.OrdinalIgnoreCase) ||
                    pathPart.EndsWith(".3gp", StringComparison.OrdinalIgnoreCase))
                {
                    // Only a local video yields an image; a remote or missing video returns null
                    // without starting a download.
                    if (System.IO.File.Exists(urlOrPath))
                    {
                        // Generate/Load thumbnail for local video file
                        var thumbPath = MessageDetailViewModel.GetLocalVideoThumbnail(urlOrPath);

                        // When no existing thumbnail is found, the generator delegate is tried if
                        // it is set; otherwise the video gets no image.
                        if (string.IsNullOrEmpty(thumbPath) || !System.IO.File.Exists(thumbPath))
                        {
                            if (MessageDetailViewModel.GenerateVideoThumbnail != null)
                            {
                                Log($"Generating thumbnail directly for local video: {urlOrPath}");
                                thumbPath = MessageDetailViewModel.GenerateVideoThumbnail(urlOrPath);
                            }
                        }

                        if (!string.IsNullOrEmpty(thumbPath) && System.IO.File.Exists(thumbPath))
                        {
                            // Thumbnails are cached under the thumbnail path, not the video path.
                            if (_cache.TryGetValue(thumbPath, out var cachedThumb)) return cachedThumb;
                            try
                            {
                                var thumb = new Bitmap(thumbPath);
                                _cache.TryAdd(thumbPath, thumb);
                                return thumb;
                            }
                            catch (Exception ex) { Log($"ERROR loading video thumb {thumbPath}: {ex.Message}"); }
                        }
                    }
                    return null;
                }

                // Check cache first (by URL or local path)
                if (_cache.TryGetValue(urlOrPath, out var cached))
                    return cached;

                // Check for local cached file first
                try
                {
                    if (System.IO.File.Exists(urlOrPath))
                    {
                        Log($"Loading local file: {urlOrPath}");
                        // The decoded bitmap is cached under the path, so the file is read once
                        // until the entry is invalidated.
                        var bmp = new Bitmap(urlOrPath);
                        _cache.TryAdd(urlOrPath, bmp);
                        return bmp;
                    }
                }
                catch (System.ArgumentException)
                {
                    // Path contains invalid characters (e.g. #), not a real local image — cache the miss
                    _cache.TryAdd(urlOrPath, null!);
                    return null;
                }
                catch (Exception ex)
                {
                    // Other read or decode errors are only logged, not cached; control falls
                    // through and the string is tried as a remote URL below.
                    Log($"ERROR loading local file {urlOrPath}: {ex.Message}");
                }

                // TryAdd succeeds for the first caller only, so concurrent bindings for one URL
                // start a single download; the task is not awaited and DownloadAsync catches its
                // own exceptions.
                if (_loading.TryAdd(urlOrPath, true))
                {
                    _ = DownloadAsync(urlOrPath);
                }
            }
            return null;
        }

        /// <summary>Returns true if the first bytes look like an image (JPEG, PNG, GIF, BMP, WebP, TIFF, ICO).</summary>
        private static bool IsImageData(byte[] data)
        {
            // Fewer than 4 bytes can match no signature; WebP also needs 12 bytes because its tag
            // sits at offsets 8 to 11.
            if (data.Length < 4) return false;
            // JPEG: FF D8 FF
            if (data[0] == 0xFF && data[1] == 0xD8 && data[2] == 0xFF) return true;
            // PNG: 89 50 4E 47
            if (data[0] == 0x89 && data[1] == 0x50 && data[2] == 0x4E && data[3] == 0x47) return true;
            // GIF: 47 49 46 38
            if (data[0] == 0x47 && data[1] == 0x49 && data[2] == 0x46 && data[3] == 0x38) return true;
            // BMP: 42 4D
            if (data[0] == 0x42 && data[1] == 0x4D) return true;
            // WebP: 52 49 46 46 ... 57 45 42 50
            if (data.Length >= 12 && data[0] == 0x52 && data[1] == 0x49 && data[2] == 0x46 && data[3] == 0x46
                && data[8] == 0x57 && data[9] == 0x45 && data[10] == 0x42 && data[11] == 0x50) return true;
            // TIFF: 49 49 2A 00 or 4D 4D 00 2A
            if ((data[0] == 0x49 && data[1] == 0x49 && data[2] == 0x2A && data[3] == 0x00) ||
                (data[0] == 0x4D && data[1] == 0x4D && data[2] == 0x00 && data[3] == 0x2A)) return true;
            // ICO: 00 00 01 00
            if (data[0] == 0x00 && data[1] == 0x00 && data[2] == 0x01 && data[3] == 0x00) return true;
            return false;
        }

        private static async Task DownloadAsync(string url)
        {
            try
            {
                // Extract file extension from URL (strip query params)
                var pathPart = url;
                var qIdx = pathPart.IndexOf('?');
                if (qIdx >= 0) pathPart = pathPart.Substring(0, qIdx);

                // Skip non-image extensions immediately
                foreach (var ext in SkipExtensions)
                {
                    // A URL ending in a listed non-image extension is cached as null with no
                    // request made.
                    if (pathPart.EndsWith(ext, StringComparison.OrdinalIgnoreCase))
                    {
                        _cache.TryAdd(url, null!);
                        return;
                    }
                }

                Log($"Downloading {url}");
                // ConfigureAwait(false) lets the rest run on a pool thread, which is why the
                // notification below is posted to the UI thread.
                byte[] data = await _httpClient.GetByteArrayAsync(url).ConfigureAwait(false);
                Log($"Downloaded {data.Length} bytes from {url}");

                // Check if the downloaded data is encrypted (key available)
                if (EncryptionKeyStore.TryGet(url, out var enc) && enc != null)
                {
                    // Uses the key registered for this exact URL; a null result, or a mismatch
                    // with the stored plaintext hash when one is stored, caches null.
                    Log($"Decrypting {url}");
                    var decrypted = FileEncryptionService.Decrypt(data, enc.HexKey);
                    if (decrypted == null)
                    {
                        Log($"Decryption FAILED for {url}");
                        _cache.TryAdd(url, null!);
                        return;
                    }
                    Log($"Decrypted to {decrypted.Length} bytes");

                    if (!string.IsNullOrEmpty(enc.PlaintextHash) &&
                        !FileEncryptionService.VerifyHash(decrypted, enc.PlaintextHash))
                    {
                        Log($"Hash mismatch for {url}");
                        _cache.TryAdd(url, null!);
                        return;
                    }

                    // From here the decrypted bytes replace the downloaded ones for the signature
                    // check and decoding.
                    data = decrypted;
                }

                // Validate data looks like an image before passing to Avalonia
                if (!IsImageData(data))
                {
                    Log($"Not a valid image (magic bytes): {url}");
                    _cache.TryAdd(url, null!);
                    return;
                }

                using var stream = new MemoryStream(data);
                var bmp = new Bitmap(stream);

                // TryAdd leaves any existing entry in place; the event is raised only after
                // caching, so a handler that converts the URL again gets the bitmap.
                _cache.TryAdd(url, bmp);

                // Notify subscribers that this image is now ready
                Dispatcher.UIThread.Post(() => ImageLoaded?.Invoke(url));
            }
            catch (Exception ex)
            {
                Log($"ERROR {url}: {ex.Message}");
                // Any failure, including timeout, an HTTP error status or a decode error, is
                // cached as null until InvalidateCache.
                _cache.TryAdd(url, null!);
            }
            finally
            {
                // Runs on every exit, including the early returns, so a finished URL never stays
                // marked as loading.
                _loading.TryRemove(url, out _);
            }
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            // Conversion is one-way; a bitmap cannot be turned back into a URL.
            throw new NotSupportedException();
        }
    }
}
