/*
 * GZip-compresses byte arrays behind a four-byte prefix that holds the uncompressed length, and
 * reverses it. Compress writes the prefix with BitConverter, so its byte order is the machine's.
 * Decompress reads the same prefix to size its output.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace core.models
{
    public class Compressor
    {
        public static byte[] Compress(byte[] buffer, CompressionLevel level = CompressionLevel.Optimal)
        {
            MemoryStream stream = new MemoryStream();
            // leaveOpen is true so the MemoryStream stays readable after gz.Dispose, which flushes
            // the final gzip data; reading before Dispose would miss it.
            GZipStream gz = new GZipStream(stream, level, true);
            gz.Write(buffer, 0, buffer.Length);
            gz.Dispose();
            stream.Position = 0;

            var compressed = new byte[stream.Length];
            stream.Read(compressed, 0, compressed.Length);
            var output = new byte[compressed.Length + 4];
            Buffer.BlockCopy(compressed, 0, output, 4, compressed.Length);
            // Layout is [length:4][gzip data]; a 1000-byte input gets the prefix 1000.
            Buffer.BlockCopy(BitConverter.GetBytes(buffer.Length), 0, output, 0, 4);
            return output;
        }

        public static byte[] Decompress(byte[] gzBuffer)
        {
            MemoryStream stream = new MemoryStream();
            var dataLength = BitConverter.ToInt32(gzBuffer, 0);
            stream.Write(gzBuffer, 4, gzBuffer.Length - 4);
            var buffer = new byte[dataLength];
            stream.Position = 0;
            GZipStream gz = new GZipStream(stream, CompressionMode.Decompress, true);
            int total = 0;
            // The loop reads until the declared length is filled, since one Read may return fewer
            // bytes. If the data ends early, the rest of the buffer stays zero.
            while (total < buffer.Length)
            {
                int read = gz.Read(buffer, total, buffer.Length - total);
                if (read <= 0)
                    break;
                total += read;
            }
            gz.Dispose();
            return buffer;
        }
    }
}
