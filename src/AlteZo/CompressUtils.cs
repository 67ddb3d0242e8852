/*
 * Compresses and decompresses whole files in place: gzip goes through ZipUtils, and raw LZ4 blocks
 * go through native functions exported by the xlua library. Each file helper reads the entire
 * file, transforms it in memory and overwrites the same path. The LZ4 helpers leave the file
 * untouched when the native call reports failure.
 */
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using Assets.Scripts.AlteZo.Utils;
using UnityEngine;

namespace AlteZo {
    public static class CompressUtils
    {
        public const string LIBNAME = "xlua";

        [DllImport(LIBNAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LZ4_compress_default")]
        public static extern int LZ4_compress_default([In]byte[] src,
            [Out] byte[] dst, int srcSize, int dstCapacity);

        [DllImport(LIBNAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LZ4_decompress_safe")]
        public static extern int LZ4_decompress_safe([In]byte[] src,
            [Out] byte[] dst, int compressedSize, int dstCapacity);

        [DllImport(LIBNAME, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LZ4_compressBound")]
        public static extern int LZ4_compressBound(int inputSize);

        public static void ZipFile(string path)
        {
            var data = File.ReadAllBytes(path);
            data = ZipUtils.DeflateGZ(data, 0, data.Length);
            File.WriteAllBytes(path, data);
        }

        public static void UnzipFile(string path)
        {
            var data = File.ReadAllBytes(path);
            data = ZipUtils.InflateGZ(data, 0, data.Length);
            File.WriteAllBytes(path, data);
        }

        public static int LZ4_CompressFile(string path)
        {
            var src = File.ReadAllBytes(path);
            var srcSize = src.Length;
            // LZ4_compressBound gives the worst-case output size for srcSize bytes, so the
            // destination buffer is always large enough for the compressor.
            var dstCap = LZ4_compressBound(srcSize);
            var dst = new byte[dstCap];
            var compressedLen = LZ4_compress_default(src, dst, srcSize, dstCap);

            // A result of zero or less means compression failed; the file keeps its original bytes
            // and the code is still returned to the caller.
            if (compressedLen > 0)
            {
                File.WriteAllBytes(path, dst.Take(compressedLen).ToArray());
            }
            else
                Logger.LogError(string.Format("Failed in compress, return code: {0}", compressedLen));
            return compressedLen;
        }

        public static void LZ4_DecompressFile(string path)
        {
            // LZ4_Decompress returns null on failure, and in that case the file is not rewritten.
            var data = LZ4_Decompress(File.ReadAllBytes(path));
            if(data != null)
                File.WriteAllBytes(path, data);
        }

        /// <summary>
        /// Returns an exact-length copy of the decompressed bytes, or null after logging. A result
        /// of zero also counts as failure, because only a positive length is accepted.
        /// </summary>
        public static byte[] LZ4_Decompress(byte[] src)
        {
            var size = src.Length;
            var dstCap = size * 3;
            var dst = new byte[dstCap];
            var uncompressedLen = LZ4_decompress_safe(src, dst, size, dstCap);
            // the block keeps no original size: grow the buffer up to LZ4's greatest ratio (255:1)
            while (uncompressedLen < 0 && dstCap < size * 255L && dstCap < int.MaxValue / 2)
            {
                // Example for a 1000-byte input: the tries use 3000, 6000, 12000 and so on up to
                // 384000 bytes; the loop then stops because 384000 is not below 255000.
                dstCap *= 2;
                dst = new byte[dstCap];
                uncompressedLen = LZ4_decompress_safe(src, dst, size, dstCap);
            }
            if (uncompressedLen > 0)
            {
                return dst.Take(uncompressedLen).ToArray();
            }
            Logger.LogError(string.Format("Failed in decompress, return code: {0}", uncompressedLen));
            return null;
        }

    }
}
