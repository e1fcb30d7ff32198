/*
 * Holds the outcome of a file upload: ids, URLs, type and name default to empty strings, while the
 * encryption key and plaintext hash stay null when absent.
 */
using welvorix.core;

namespace welvorix.services.interfaces;

public class FileUploadResult
{
    public string FileId { get; set; } = "";
    public string GetUrl { get; set; } = "";
    public string ThumbUrl { get; set; } = "";
    public long FileSize { get; set; }
    public string ContentType { get; set; } = "";
    public string FileName { get; set; } = "";

    public string? EncryptionKey { get; set; }

    public string? PlaintextHash { get; set; }
}
