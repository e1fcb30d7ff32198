/*
 * Declares two async services: one fetches an account balance for a Profile from a URL, and one
 * uploads images, plain or encrypted, and returns a FileUploadResult.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using welvorix.core;

namespace welvorix.services.interfaces;

public interface IBalanceChecker
{
    Task<string> GetBalance(string url, Profile p);
}

public interface IFileUploadService
{
    Task<FileUploadResult> UploadImageAsync(string filePath, string sender);

    Task<FileUploadResult> UploadEncryptedImageAsync(string filePath, string sender);
    /// <summary>
    /// This overload adds progress reporting and cancellation; progress may be null.
    /// </summary>
    Task<FileUploadResult> UploadEncryptedImageAsync(string filePath, string sender, IProgress<double>? progress, CancellationToken cancellationToken = default);

}
