/*
 * Buffers an entire input stream into memory when constructed, then writes it to the request
 * stream in 8192-byte chunks, calling the progress callback with cumulative and total byte counts
 * after each chunk. Because the length is known in advance, it sets Content-Length and reports it
 * as computable.
 */
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.IO;
using System.Threading.Tasks;
using System;

namespace welvorix.avalonia
{
    public class ProgressStreamContent : HttpContent
    {
        private const int BufferSize = 8192;
        private readonly byte[] _data;
        private readonly Action<long, long> _onProgress;

        /// <summary>
        /// The constructor reads the whole stream synchronously and disposes it, so the caller must
        /// not reuse it afterwards.
        /// </summary>
        public ProgressStreamContent(Stream stream, string contentType, Action<long, long> onProgress)
        {
            // Copy the input stream into a buffer we own
            using (stream)
            using (MemoryStream buffer = new MemoryStream())
            {
                stream.CopyTo(buffer);
                _data = buffer.ToArray();
            }

            _onProgress = onProgress;

            Headers.ContentType = new MediaTypeHeaderValue(contentType);
            Headers.ContentLength = _data.Length;
        }

        protected override async Task SerializeToStreamAsync(Stream stream, TransportContext context)
        {
            long totalBytes = _data.Length;
            long bytesSent = 0;

            int offset = 0;
            while (offset < _data.Length)
            {
                // For 20000 bytes the chunks are 8192, 8192 and 3616, giving callbacks (8192,
                // 20000), (16384, 20000) and (20000, 20000); empty data writes nothing and never
                // calls back.
                int count = Math.Min(BufferSize, _data.Length - offset);
                await stream.WriteAsync(_data.AsMemory(offset, count));
                offset += count;
                bytesSent += count;
                _onProgress(bytesSent, totalBytes);
            }
        }

        protected override bool TryComputeLength(out long length)
        {
            length = _data.Length;
            return true;
        }
    }

}
