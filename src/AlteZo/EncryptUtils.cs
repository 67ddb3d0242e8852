/*
 * An RC4 stream cipher over byte arrays, wrapped by EncryptUtils, which ties the cipher and file
 * I/O to the s_bIsOpen switch. RC4 XORs data with a key-derived stream, so the same call both
 * encrypts and decrypts. EncryptFile reads a file, transforms it in place and writes it back.
 * GetFileContent reads a file and passes it through Decrypt only when the switch is on. While the
 * switch is off, RC4 and EncryptFile do nothing and GetFileContent returns the bytes as read.
 */
using UnityEngine;
using System.Security.Cryptography;
using AlteZo;
using System.IO;
using XLua;
using XLua.LuaDLL;
using System.Text;

namespace AlteZo
{
    /// <summary>
    /// 加密解密工具(RC4)
    /// </summary>
    public static class EncryptUtils
    {
        const string c_sDefault_RC4_Key = "RC4_KEY_PLACEHOLDER";
        /// <summary>
        /// Private and assigned only here, so it decides for the whole process whether RC4,
        /// EncryptFile and the decrypt step run.
        /// </summary>
        private static bool s_bIsOpen = false;
        /// <summary>
        /// RC4加密
        /// </summary>
        public static void RC4(byte[] bytes, string key = c_sDefault_RC4_Key)
        {
            if (!s_bIsOpen)
                return;

            AlteZo.RC4.Encrypt(bytes, key);
        }

        /// <summary>
        /// Overwrites the file with its encrypted bytes. An empty file is logged and left
        /// untouched. Only IOException is caught; other exceptions reach the caller.
        /// </summary>
        public static void EncryptFile(string filepath)
        {
            if (!s_bIsOpen)
                return;

            try
            {
                //读入文件
                byte[] bytes = File.ReadAllBytes(filepath);
                if (bytes != null && bytes.Length > 0)
                {
                    RC4(bytes, c_sDefault_RC4_Key);
                    File.WriteAllBytes(filepath, bytes);
                }
                else
                {
                    Logger.LogError("empty target file <{0}>", filepath);
                }
            }
            catch (IOException e)
            {
                Logger.LogException(e);
            }
        }

        /// <summary>
        /// Returns null if reading fails with an IOException, and the empty array for an empty
        /// file.
        /// </summary>
        public static byte[] GetFileContent(string filepath)
        {
            byte[] fileBytes = null;
            try
            {
                fileBytes = File.ReadAllBytes(filepath);
                if (fileBytes != null && fileBytes.Length > 0)
                {
                    if (s_bIsOpen)
                        fileBytes = Decrypt(fileBytes);
                }
                else
                {
                    Logger.LogError("empty target file <{0}>", filepath);
                }
            }
            catch (IOException e)
            {
                Logger.LogException(e);
            }
            return fileBytes;
        }

        public static byte[] Decrypt(byte[] src)
        {
            return src;
        }
    }
}

namespace AlteZo
{
    /// <summary>
    /// RC4加密
    /// </summary>
    public static class RC4
    {
        /// <summary>
        /// Transforms bytes in place. The first two loops turn box into a permutation of 0..255
        /// mixed by the key. Because the state starts fresh on every call, encrypting data in two
        /// calls differs from encrypting it in one.
        /// </summary>
        public static void Encrypt(byte[] bytes, byte[] key)
        {
            byte[] box = new byte[256];
            byte[] InputPass = new byte[256];
            byte bTemp;

            int i, j;
            var PassLen = key.GetLength(0);
            for (i = 0; i < 256; i++)
            {
                box[i] = (byte)i;
                // The key repeats to fill 256 slots: a 3-byte key k0,k1,k2 gives k0,k1,k2,k0,...
                // An empty key makes i % PassLen throw DivideByZeroException.
                InputPass[i] = key[(i % PassLen)];
            }
            j = 0;
            for (i = 0; i < 256; i++)
            {
                j = (j + box[i] + InputPass[i]) % 256;
                bTemp = box[i];
                box[i] = box[j];
                box[j] = bTemp;
            }

            // Generates one keystream byte per data byte and XORs it in, so running this twice
            // with the same key restores the original data.
            j = i = 0;
            for (int k = 0, Datalen = bytes.GetLength(0); k < Datalen; k++)
            {
                j = (j + 1) % 256;
                i = (i + box[j]) % 256;

                bTemp = box[j];
                box[j] = box[i];
                box[i] = bTemp;
                int iCryptIndex = (box[j] + box[i]) % 256;
                bytes[k] = (byte)(bytes[k] ^ box[iCryptIndex]);
            }
            return;
        }

        public static void Encrypt(byte[] bytes,string key)
        {
            // The key string is UTF-8 encoded, so non-ASCII characters contribute several key
            // bytes each.
            byte[] bytesKey = Encoding.UTF8.GetBytes(key);
            Encrypt(bytes,bytesKey);
        }
    }
}
