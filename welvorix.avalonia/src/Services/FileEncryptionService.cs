using System.Collections.Concurrent;
using System.Security.Cryptography;
using System.Text.Json;

namespace welvorix.avalonia.Services;

/// <summary>
/// In-memory cache of media URL → encryption metadata.
/// </summary>
public static class EncryptionKeyStore
{
    public class EncryptionInfo
    {
        public string HexKey      { get; set; } = "";
        public string? PlaintextHash { get; set; }
        public string? ContentType { get; set; }
    }

    private static readonly ConcurrentDictionary<string, EncryptionInfo> _store = new();

    /// <summary>
    /// Registering the same URL again replaces the earlier entry. The bitmap cache entry for that
    /// URL is invalidated so a previously failed or undecrypted image is loaded again with the new
    /// key.
    /// </summary>
    public static void Register(string url, string hexKey, string? plaintextHash = null, string? contentType = null)
    {
        _store[url] = new EncryptionInfo { HexKey = hexKey, PlaintextHash = plaintextHash, ContentType = contentType };
        UrlToBitmapConverter.InvalidateCache(url);
    }

    public static bool TryGet(string url, out EncryptionInfo info)
        => _store.TryGetValue(url, out info!);
}

/// <summary>
/// Client-side file encryption using AES-256-GCM.
/// Each blob is encrypted with a random 32-byte key and 12-byte nonce.
/// The blob format sent to the server is: nonce(12) + ciphertext + GCM-tag(16).
/// </summary>
public static class FileEncryptionService
{
    private const int NonceSize = 12;  // bytes
    private const int TagSize   = 16;  // bytes (GCM authentication tag)
    private const int KeySize   = 32;  // bytes (AES-256)

    /// <summary>
    /// Encrypts a plaintext byte array.
    /// Returns the encrypted blob (nonce + ciphertext + tag), the hex-encoded key and the plaintext hash.
    /// </summary>
    public static (byte[] EncryptedBlob, string HexKey, string PlaintextHash) Encrypt(byte[] plaintext)
    {
        // A fresh key and nonce are made on every call, so a nonce is never reused with the same
        // key.
        var key   = RandomNumberGenerator.GetBytes(KeySize);
        var nonce = RandomNumberGenerator.GetBytes(NonceSize);

        var ciphertext = new byte[plaintext.Length];
        var tag        = new byte[TagSize];

        using var gcm = new AesGcm(key, TagSize);
        gcm.Encrypt(nonce, plaintext, ciphertext, tag);

        // Pack into deliverable blob
        var blob = new byte[NonceSize + ciphertext.Length + TagSize];
        Buffer.BlockCopy(nonce,      0, blob, 0,                    NonceSize);
        Buffer.BlockCopy(ciphertext, 0, blob, NonceSize,            ciphertext.Length);
        Buffer.BlockCopy(tag,        0, blob, NonceSize + ciphertext.Length, TagSize);

        // The key comes out as 64 lowercase hex characters; whoever holds it together with the
        // blob can decrypt the file.
        var hexKey        = Convert.ToHexString(key).ToLowerInvariant();
        var plaintextHash = "sha256:" + Convert.ToHexString(SHA256.HashData(plaintext)).ToLowerInvariant();

        return (blob, hexKey, plaintextHash);
    }

    /// <summary>
    /// Decrypts an encrypted blob produced by <see cref="Encrypt"/>.
    /// Returns null if the key/nonce/tag don't match (tampered or wrong key).
    /// </summary>
    public static byte[]? Decrypt(byte[] encryptedBlob, string hexKey)
    {
        // Anything shorter than nonce plus tag (28 bytes) cannot be a blob from Encrypt.
        if (encryptedBlob.Length < NonceSize + TagSize)
            return null;

        try
        {
            var key        = Convert.FromHexString(hexKey);
            // FromHexString throws on odd-length or non-hex input, and that is caught below; this
            // check rejects keys that decode cleanly but are not 32 bytes.
            if (key.Length != KeySize)
                return null;

            var nonce      = new byte[NonceSize];
            var tag        = new byte[TagSize];
            var ciphertext = new byte[encryptedBlob.Length - NonceSize - TagSize];

            Buffer.BlockCopy(encryptedBlob, 0,                                    nonce,      0, NonceSize);
            Buffer.BlockCopy(encryptedBlob, NonceSize,                             ciphertext, 0, ciphertext.Length);
            Buffer.BlockCopy(encryptedBlob, NonceSize + ciphertext.Length,         tag,        0, TagSize);

            var plaintext = new byte[ciphertext.Length];
            using var gcm = new AesGcm(key, TagSize);
            gcm.Decrypt(nonce, ciphertext, tag, plaintext);

            return plaintext;
        }
        catch (CryptographicException)
        {
            return null; // tag mismatch — wrong key or corrupted file
        }
        catch (Exception)
        {
            // Any other failure, such as a malformed hex key, also maps to null, so callers can't
            // tell a bad key apart from a corrupt blob.
            return null;
        }
    }

    /// <summary>
    /// Verifies that the SHA-256 of the given plaintext matches the expected hash string ("sha256:…").
    /// </summary>
    public static bool VerifyHash(byte[] plaintext, string expectedHash)
    {
        // A missing hash or one with any other prefix counts as a pass, so only "sha256:" hashes
        // are actually checked.
        if (string.IsNullOrEmpty(expectedHash) || !expectedHash.StartsWith("sha256:"))
            return true; // no hash provided — skip check

        var computed = "sha256:" + Convert.ToHexString(SHA256.HashData(plaintext)).ToLowerInvariant();
        return string.Equals(computed, expectedHash, StringComparison.OrdinalIgnoreCase);
    }
}
