/*
 * Uploads a file to the message server as a multipart POST and maps the JSON reply to a
 * FileUploadResult. Both paths share one static HttpClient, the upload URL and a per-request
 * API-key header. UploadImageAsync streams the file unchanged and reports every failure as null.
 * UploadEncryptedImageAsync reads the whole file, encrypts it with FileEncryptionService.Encrypt,
 * and uploads only the blob. It returns the hex key and plaintext hash alongside the server's URLs
 * and throws on failure.
 */
using System.Net.Http.Headers;
using welvorix.avalonia.Services;
using welvorix.services.interfaces;

namespace welvorix.avalonia.utils;

/// <summary>
/// Avalonia implementation of IFileUploadService.
/// Posts to the message server's upload endpoint.
/// </summary>
public class FileUploadService : IFileUploadService
{
    // Shared static client — reused across all uploads to avoid socket exhaustion.
    // Timeout only (below) — we can't set BaseAddress because the upload URL is absolute.
    private static readonly HttpClient _httpClient = new HttpClient
    {
        Timeout = TimeSpan.FromMinutes(5)
    };

    // The setting WELVORIX_UPLOAD_URL points uploads elsewhere (runs and tests here).
    private static readonly string UploadUrl = Environment.GetEnvironmentVariable("WELVORIX_UPLOAD_URL") ?? "https://messages.example/api/upload";

    // Must match what the message server checks.
    private const string ApiKey = "YOUR_API_KEY";

    /// <summary>
    /// Never throws. It returns null when the file is missing, the status is not success, the JSON
    /// is literally null, or anything throws, including the five-minute client timeout.
    /// </summary>
    public async Task<FileUploadResult?> UploadImageAsync(
        string filePath,
        string sender)
    {
        try
        {
            if (!File.Exists(filePath))
                return null;

            var fileName    = Path.GetFileName(filePath);
            // The stream must stay open until SendAsync finishes, because StreamContent reads from
            // it during the send; the using declaration disposes it only when the method ends.
            using var fileStream  = File.OpenRead(filePath);
            using var content     = new MultipartFormDataContent();

            // File part
            var fileContent = new StreamContent(fileStream);
            var ext         = Path.GetExtension(filePath).ToLowerInvariant();
            // The extension is lowered first, so "photo.JPG" is sent as image/jpeg. Unlisted
            // extensions, and files without one, fall back to application/octet-stream.
            var contentType = ext switch
            {
                ".jpg" or ".jpeg" => "image/jpeg",
                ".png"            => "image/png",
                ".gif"            => "image/gif",
                ".webp"           => "image/webp",
                _                 => "application/octet-stream"
            };
            fileContent.Headers.ContentType =
                new MediaTypeHeaderValue(contentType);
            content.Add(fileContent, "file", fileName);

            // Sender part
            content.Add(new StringContent(sender), "sender");

            // Build request so we can attach a per-request header (avoids static headers
            // being set from code-behind or multiple threads on HttpClient.DefaultRequestHeaders)
            using var request = new HttpRequestMessage(HttpMethod.Post, UploadUrl);
            request.Headers.Add("X-Api-Key", ApiKey);
            request.Content = content;

            var response = await _httpClient.SendAsync(request);

            if (!response.IsSuccessStatusCode)
            {
                Console.WriteLine($"FileUploadService: Upload failed: {response.StatusCode}");
                return null;
            }

            var json   = await response.Content.ReadAsStringAsync();
            // Case-insensitive matching lets keys such as "fileId" fill the PascalCase properties.
            // Missing strings become empty strings below, and a missing size stays 0.
            var result = System.Text.Json.JsonSerializer.Deserialize<UploadResponse>(
                json,
                new System.Text.Json.JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                });

            if (result == null) return null;

            // The server's content type wins; the extension guess is used only when the reply
            // omits it.
            return new FileUploadResult
            {
                FileId      = result.FileId   ?? "",
                GetUrl      = result.GetUrl   ?? "",
                ThumbUrl    = result.ThumbUrl ?? "",
                ContentType = result.ContentType ?? contentType,
                FileSize    = result.FileSize,
                FileName    = fileName
            };
        }
        catch (Exception ex)
        {
            Console.WriteLine($"FileUploadService: {ex.Message}");
            return null;
        }
    }

    public Task<FileUploadResult?> UploadEncryptedImageAsync(string filePath, string sender)
        => UploadEncryptedImageAsync(filePath, sender, null, CancellationToken.None);

    public async Task<FileUploadResult?> UploadEncryptedImageAsync(
        string filePath, string sender, IProgress<double>? progress,
        CancellationToken cancellationToken = default)
    {
        // Unlike UploadImageAsync, a missing file throws here instead of returning null, so
        // callers of either overload must catch.
        if (!File.Exists(filePath))
            throw new FileNotFoundException("File not found", filePath);

        // ── Encrypt ───────────────────────────────────────────────────────────
        var plaintext = await File.ReadAllBytesAsync(filePath, cancellationToken);
        // Progress values are fixed milestones on a 0–1 scale rather than byte counts (0.2 read,
        // 0.4 encrypted, 0.5 sending, 0.9 sent, 1.0 parsed); the send itself reports nothing in
        // between.
        progress?.Report(0.2); // file read
        // The blob is 28 bytes longer than the file (12-byte nonce plus 16-byte tag), so a
        // 1,000-byte photo uploads as 1,028 bytes.
        var (encryptedBlob, hexKey, plaintextHash) = FileEncryptionService.Encrypt(plaintext);
        progress?.Report(0.4); // encrypted blob ready

        // ── Upload encrypted blob ─────────────────────────────────────────────
        using var content = new MultipartFormDataContent();
        var blobContent   = new ByteArrayContent(encryptedBlob);
        blobContent.Headers.ContentType = new MediaTypeHeaderValue("application/octet-stream");
        // The base name is kept but the extension becomes .enc, so "cat.png" is sent as "cat.enc";
        // the real name is restored in the result.
        content.Add(blobContent, "file", Path.GetFileNameWithoutExtension(filePath) + ".enc");
        content.Add(new StringContent(sender), "sender");
        content.Add(new StringContent("true"), "encrypted");   // signals server

        // Per-request header — avoids mutating the static DefaultRequestHeaders
        using var request = new HttpRequestMessage(HttpMethod.Post, UploadUrl);
        request.Headers.Add("X-Api-Key", ApiKey);
        request.Content = content;

        Console.WriteLine($"[FileUpload] uploading {Path.GetFileName(filePath)} ({plaintext.Length} bytes → {encryptedBlob.Length} encrypted)");
        progress?.Report(0.5); // starting upload

        var response = await _httpClient.SendAsync(request, cancellationToken);
        progress?.Report(0.9); // upload complete
        var json     = await response.Content.ReadAsStringAsync(cancellationToken);

        Console.WriteLine($"[FileUpload] response {response.StatusCode}: {json}");

        // The response body goes into the exception message, so callers see the server's error
        // text.
        if (!response.IsSuccessStatusCode)
            throw new HttpRequestException($"Server {(int)response.StatusCode}: {json}");

        var result = System.Text.Json.JsonSerializer.Deserialize<UploadResponse>(
            json,
            new System.Text.Json.JsonSerializerOptions { PropertyNameCaseInsensitive = true });

        if (result == null)
            throw new InvalidOperationException("Could not parse response: " + json);
        progress?.Report(1.0); // done
        // ── Guess content type from extension
        var ext = Path.GetExtension(filePath).ToLowerInvariant();
        // The type comes only from the extension, because the server received an octet-stream
        // blob. This list also covers video, audio and PDF.
        var contentType = ext switch
        {
            ".jpg" or ".jpeg" => "image/jpeg",
            ".png"            => "image/png",
            ".gif"            => "image/gif",
            ".webp"           => "image/webp",
            ".mp4"            => "video/mp4",
            ".mov"            => "video/quicktime",
            ".avi"            => "video/x-msvideo",
            ".mkv"            => "video/x-matroska",
            ".webm"           => "video/webm",
            ".3gp"            => "video/3gpp",
            ".mp3"            => "audio/mpeg",
            ".wav"            => "audio/wav",
            ".m4a"            => "audio/mp4",
            ".ogg"            => "audio/ogg",
            ".pdf"            => "application/pdf",
            _                 => "application/octet-stream"
        };

        // FileSize is the plaintext length, not the blob's size. EncryptionKey and PlaintextHash
        // are the inputs FileEncryptionService.Decrypt and VerifyHash take to recover and check
        // the downloaded blob.
        return new FileUploadResult
        {
            FileId        = result.FileId   ?? "",
            GetUrl        = result.GetUrl   ?? "",
            ThumbUrl      = result.GetUrl   ?? "",
            ContentType   = contentType,
            FileSize      = plaintext.Length,   // original plaintext size
            EncryptionKey = hexKey,
            PlaintextHash = plaintextHash,
            FileName      = Path.GetFileName(filePath)
        };
    }

    // ── Response model (private, only used internally) ────────────────────────

    private class UploadResponse
    {
        /// <summary>
        /// The encrypted path reads only FileId and GetUrl; the plain path reads all five.
        /// </summary>
        public string? FileId      { get; set; }
        public string? GetUrl      { get; set; }
        public string? ThumbUrl    { get; set; }
        public string? ContentType { get; set; }
        public long    FileSize    { get; set; }
    }
}
