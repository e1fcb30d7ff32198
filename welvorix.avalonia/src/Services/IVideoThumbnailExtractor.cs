/*
 * Asynchronously yields thumbnail bytes for a local video file, or null.
 */
using System.Threading.Tasks;

namespace welvorix.avalonia.Services
{
    public interface IVideoThumbnailExtractor
    {
        Task<byte[]?> ExtractAsync(string localVideoPath);
    }
}
