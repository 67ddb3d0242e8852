/*
 * Compresses a slice of a byte array to GZip, and decompresses a GZip slice, returning a new array
 * each time.
 */
using System.IO;
using System.IO.Compression;

namespace Assets.Scripts.AlteZo.Utils
{
    /// <summary>
    /// GZip compression of a byte range.
    /// </summary>
    public static class ZipUtils
    {
        public static byte[] DeflateGZ(byte[] data, int offset, int count)
        {
            using (var output = new MemoryStream())
            {
                // The GZipStream is disposed before ToArray runs, so its final block and trailer
                // have reached output by the time it is read.
                using (var gz = new GZipStream(output, CompressionMode.Compress))
                    gz.Write(data, offset, count);
                return output.ToArray();
            }
        }

        public static byte[] InflateGZ(byte[] data, int offset, int count)
        {
            // Reads only data[offset..offset+count); input that is not GZip makes CopyTo throw.
            using (var input = new GZipStream(new MemoryStream(data, offset, count), CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
