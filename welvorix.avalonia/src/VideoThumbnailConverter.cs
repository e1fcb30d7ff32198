/*
 * Produces a thumbnail bitmap for a video given as an http(s) URL or a local path, using the
 * settable Extractor to pull a frame. Convert only reads the shared cache and, on a miss, starts
 * one background DownloadAndExtractAsync per URL, returning null until it finishes. Remote videos
 * are downloaded once into a per-user cache folder and decrypted when a key is registered; the
 * extracted frame is decoded, cached, then announced through ImageLoaded on the UI thread. Any
 * failure stores null, and no code here removes entries, so a failed URL is not retried.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Avalonia.Data.Converters;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using welvorix.avalonia.Services;
using welvorix.core;

namespace welvorix.avalonia
{
    public class VideoThumbnailConverter : IValueConverter
    {
        /// <summary>
        /// Shared by all instances; a download running past 30 seconds throws and caches null.
        /// </summary>
        private static readonly HttpClient _httpClient = new HttpClient(new HttpClientHandler
        {
            AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
        })
        { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>
        /// Null values mark failed URLs, and Convert returns them directly.
        /// </summary>
        private static readonly ConcurrentDictionary<string, Bitmap?> _cache = new();
        private static readonly ConcurrentDictionary<string, bool> _loading = new();

        /// <summary>Extracts a frame from a local video file; thumbnails are only produced when set.</summary>
        public static IVideoThumbnailExtractor? Extractor { get; set; }

        /// <summary>Fires on UI thread when a video thumbnail is ready.</summary>
        public static event Action<string>? ImageLoaded;

        /// <summary>
        /// Creates the folder under local application data if it is missing, on every read, so
        /// callers can write into it directly.
        /// </summary>
        private static string CacheDir
        {
            get
            {
                var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "DorriNix", "VideoCache");
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            if (value is not string url || string.IsNullOrWhiteSpace(url))
                return null;

            // Without an extractor nothing is cached or started, so a call after Extractor is set
            // can still load the thumbnail.
            if (Extractor == null)
                return null;

            if (_cache.TryGetValue(url, out var cached))
                return cached;

            if (_loading.TryAdd(url, true))
                _ = DownloadAndExtractAsync(url);

            return null;
        }

        private static async Task DownloadAndExtractAsync(string url)
        {
            try
            {
                string localPath;
                // Any value starting with 'http', including 'https', counts as remote; anything
                // else is a local path.
                if (url.StartsWith("http", StringComparison.OrdinalIgnoreCase))
                {
                    // Download to cache
                    var fileName = ImageUrlDetector.GetFileNameFromUrl(url);
                    if (string.IsNullOrEmpty(fileName)) fileName = "video.mp4";
                    
                    // Use .mp4 when the name has no extension or ends in .enc
                    if (!Path.HasExtension(fileName) || Path.GetExtension(fileName).Equals(".enc", StringComparison.OrdinalIgnoreCase))
                    {
                        // For example 'clip.enc' and 'clip' both become 'clip.mp4'.
                        fileName = Path.GetFileNameWithoutExtension(fileName) + ".mp4";
                    }

                    using var sha = SHA256.Create();
                    // The hex SHA-256 of the URL is 64 characters, giving names like '<64
                    // hex>_clip.mp4'.
                    var urlHash = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(url))).Replace("-", "");
                    localPath = Path.Combine(CacheDir, urlHash + "_" + fileName);
                    // An existing file with the same name is reused without downloading; the name
                    // includes a hash of the URL, so different URLs get different cached files.
                    if (!File.Exists(localPath))
                    {
                        var data = await _httpClient.GetByteArrayAsync(url).ConfigureAwait(false);

                        if (EncryptionKeyStore.TryGet(url, out var enc) && enc != null)
                        {
                            var decrypted = FileEncryptionService.Decrypt(data, enc.HexKey);
                            if (decrypted == null) { _cache.TryAdd(url, null); return; }
                            if (!string.IsNullOrEmpty(enc.PlaintextHash) &&
                                !FileEncryptionService.VerifyHash(decrypted, enc.PlaintextHash))
                            {
                                _cache.TryAdd(url, null);
                                return;
                            }
                            data = decrypted;
                        }

                        // The written file holds decrypted bytes when a key exists, so a later run
                        // reuses it without decrypting.
                        await File.WriteAllBytesAsync(localPath, data).ConfigureAwait(false);
                    }
                }
                else
                {
                    localPath = url;
                    if (!File.Exists(localPath))
                    {
                        _cache.TryAdd(url, null);
                        return;
                    }
                }

                // Checked again because Extractor is a settable static and may have been cleared
                // after Convert started this task.
                if (Extractor == null) { _cache.TryAdd(url, null); return; }
                var frameData = await Extractor.ExtractAsync(localPath).ConfigureAwait(false);
                // A null or empty frame counts as failure.
                if (frameData == null || frameData.Length == 0)
                {
                    _cache.TryAdd(url, null);
                    return;
                }

                using var stream = new MemoryStream(frameData);
                var bmp = new Bitmap(stream);
                _cache.TryAdd(url, bmp);
                // The event follows caching, so a handler that converts the URL again receives the
                // bitmap.
                Dispatcher.UIThread.Post(() => ImageLoaded?.Invoke(url));
            }
            catch (Exception)
            {
                // Any exception, such as a failed download or an undecodable frame, caches null
                // for the URL.
                _cache.TryAdd(url, null);
            }
            finally
            {
                // Runs on every exit, including early returns, so the URL never stays marked as
                // loading.
                _loading.TryRemove(url, out _);
            }
        }

        public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture) =>
            throw new NotSupportedException();
    }
}
