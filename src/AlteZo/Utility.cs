/*
 * Holds static helpers: byte-order swaps for 16- and 32-bit values, an unsigned right shift on int
 * that drives a custom checksum, and MD5 digests of strings, bytes and files as lowercase hex. It
 * also has small file, path and network queries.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using UnityEngine;

namespace AlteZo
{
    public class Utility
    {
        public static ushort byteReverse_ushort(ushort value)
        {
            // Swapping the two bytes of GetBytes' output yields the byte-swapped value on any
            // machine, e.g. 0x1234 becomes 0x3412; the array passed in is changed in place.
            return byteReverse_ushort(BitConverter.GetBytes(value));
        }

        public static ushort byteReverse_ushort(byte[] data)
        {
            byte t0 = data[0]; data[0] = data[1]; data[1] = t0;
            return BitConverter.ToUInt16(data, 0);
        }

        public static int byteReverse_int(int value)
        {
            return byteReverse_int(BitConverter.GetBytes(value));
        }

        public static int byteReverse_int(byte[] data)
        {
            // Two swaps, 0 with 3 and 1 with 2, reverse all four bytes: 0x01020304 becomes
            // 0x04030201.
            for (int i = 0; i < 2; i++)
            {
                byte t0 = data[i];
                data[i] = data[3 - i];
                data[3 - i] = t0;
            }
            return BitConverter.ToInt32(data, 0);
        }

        public static int UintMoveRight(int x, int y)
        {
            int clearSignBitMask = Int32.MaxValue;
            for (int i = 0; i < y; i++)
            {
                // C#'s >> on int copies the sign bit, so each step clears bit 31 to shift in a
                // zero instead: -8 shifted once gives 2147483644. A y of 0 or less returns x
                // unchanged.
                x >>= 1;
                x &= clearSignBitMask;
            }
            return x;
        }

        /// <summary>
        /// 是否是http://形式的地址
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        internal static bool IsRemote(string name)
        {
            return name.StartsWith("http://") || name.StartsWith("https://");
        }

        /// <summary>
        /// 取得crc
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="offset"></param>
        /// <param name="size"></param>
        /// <param name="crc"></param>
        /// <returns></returns>
        public static int calcCRC(byte[] bytes, int offset, int size, int crc)
        {
            int result;
            int i;

            result = crc;
            // The parity of the absolute index i picks the formula, so the same bytes placed at a
            // different offset can hash differently; a size of 0 returns crc unchanged.
            for (i = offset; i < offset + size; ++i)
            {
                if ((i & 1) == 0)
                {
                    // Example: crc 0 and byte 5 at index 0 give 5, and a byte 0 at index 1 then
                    // gives -10246; the shifts drop high bits without any overflow error.
                    result ^= (result << 7) ^ (bytes[i] & 0xff) ^ UintMoveRight(result, 3);
                }
                else
                {
                    result ^= ~((result << 11) ^ (bytes[i] & 0xff) ^ UintMoveRight(result, 5));
                }
            }

            return result;
        }

        public static string GetMD5(string s)
        {
            using MD5CryptoServiceProvider provider = new MD5CryptoServiceProvider();
            byte[] bytes = System.Text.Encoding.UTF8.GetBytes(s);
            byte[] result = provider.ComputeHash(bytes);
            // Appending to null works like appending to an empty string, and the 16-byte digest
            // gives 32 lowercase hex characters.
            string md5Str = null;
            for (int i = 0; i < result.Length; i++)
            {
                md5Str += result[i].ToString("x2");
            }
            return md5Str;
        }

        public static string ComputeMD5_16Bits(byte[] bytes)
        {
            using (MD5 md5 = new MD5CryptoServiceProvider())
            {
                // Takes digest bytes 4 to 11, which are characters 8 to 23 of the full
                // 32-character hex string, giving 16 characters.
                return BitConverter.ToString(md5.ComputeHash(bytes), 4, 8).Replace("-", "").ToLower();
            }
        }
        public static string GetMD5_16Bits(string s)
        {
            return ComputeMD5_16Bits(System.Text.Encoding.UTF8.GetBytes(s));
        }

        public static string GetFileMD5_16Bits(string path)
        {
            return ComputeMD5_16Bits(File.ReadAllBytes(path));
        }

        public static string ExternalDataPath
        {
            get
            {
                return Application.persistentDataPath;
            }
        }

        public static string BuildFileMD5(string filePath)
        {
            // This empty string is returned, after logging, when the file can't be opened or read,
            // so callers must treat an empty result as failure.
            string md5 = string.Empty;
            try
            {
                using (FileStream fs = File.OpenRead(filePath))
                {
                    using (MD5 md5Calc = MD5.Create())
                    {
                        md5 = BitConverter.ToString(md5Calc.ComputeHash(fs)).Replace("-", "").ToLower();
                    }
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("Compute md5 of file: " + filePath + " Error: " + exception);
            }
            return md5;
        }

        public static long GetFileSize(string filePath)
        {
            // A missing file reports 0, the same as an empty file.
            long length = 0L;
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Exists)
            {
                length = fileInfo.Length;
            }
            return length;
        }

        public static string GetPathWithoutExtension(string filepath)
        {
            // Example: "data/img.png" gives "data/img", rejoined with the platform's separator.
            return Path.Combine(Path.GetDirectoryName(filepath), Path.GetFileNameWithoutExtension(filepath));
        }

        public static bool HasNetwork()
        {
            return Application.internetReachability != NetworkReachability.NotReachable;
        }

        public static string GetPathNoExt(string path)
        {
            string fileExt = Path.GetExtension(path);
            // Cuts only the last extension and keeps the path's own separators: "dir/a.tar.gz"
            // gives "dir/a.tar", and a path without an extension is returned as is.
            return path.Substring(0, path.Length - fileExt.Length);
        }
    }
}
