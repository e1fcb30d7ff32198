/*
 * Reads a video file's thumbnail through the Windows storage API and returns its image bytes. It
 * returns null when there is no thumbnail, the thumbnail is empty, or any call fails.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using welvorix.avalonia.Services;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace welvorix.services.windows
{
	public class WindowsVideoThumbnailExtractor : IVideoThumbnailExtractor
	{
		public async Task<byte[]?> ExtractAsync(string localVideoPath)
		{
			try
			{
				var storageFile = await StorageFile.GetFileFromPathAsync(localVideoPath);
				using var thumbnail = await storageFile.GetThumbnailAsync(ThumbnailMode.VideosView, 
					200); // hint size
				if (thumbnail == null || thumbnail.Size == 0)
					return null;

				using var ms = new MemoryStream();
				await thumbnail.AsStreamForRead().CopyToAsync(ms);
				return ms.ToArray();
			} catch
			{
				return null;
			}
		}
    }
}
