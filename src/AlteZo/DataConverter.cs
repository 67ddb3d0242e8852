/*
 * Turns bools, ints, floats, strings, Unity colors and vectors into base64 text and back. Each
 * encoder takes the value's raw bytes from BitConverter, or UTF-8 for strings. Colors and vectors
 * have their float parts packed back to back at 4-byte steps before the bytes are base64-encoded.
 * Each decoder reverses this with the same offsets and returns a default value for null or empty
 * text instead of decoding it. The bytes follow the machine's byte order, so text must be decoded
 * on a machine with the same byte order it was written on.
 */
using System;
using UnityEngine;

namespace AlteZo
{
    // base64 编码二进制数据
    public static class DataConverter
    {
        #region 数据->字符串

        public static string GetString(bool value)
        {
            // BitConverter gives one byte for a bool, which base64 turns into a 4-character
            // string.
            return Convert.ToBase64String(BitConverter.GetBytes(value));
        }

        public static string GetString(float value)
        {
            return Convert.ToBase64String(BitConverter.GetBytes(value));
        }

        public static string GetString(int value)
        {
            // An int's 4 bytes become 8 base64 characters, the last two being padding.
            return Convert.ToBase64String(BitConverter.GetBytes(value));
        }

        public static string GetString(string value)
        {
            // Null is encoded like the empty string, and the empty byte array's base64 form is
            // itself empty, so it decodes back to "" rather than null.
            return Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(value == null ? "" : value));
        }

        public static string GetString(Color value)
        {
            // Layout is r, g, b, a at offsets 0, 4, 8 and 12, and ToColor reads the same offsets,
            // so the order must change in both places together; the 16 bytes give a 24-character
            // string.
            byte[] data = new byte[4 * 4];
            Buffer.BlockCopy(BitConverter.GetBytes(value.r), 0, data, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(value.g), 0, data, 4, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(value.b), 0, data, 8, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(value.a), 0, data, 12, 4);
            return Convert.ToBase64String(data);
        }

        public static string GetString(Vector2 value)
        {
            // x sits at offset 0 and y at offset 4; 8 bytes give 12 base64 characters.
            byte[] data = new byte[4 * 2];
            Buffer.BlockCopy(BitConverter.GetBytes(value.x), 0, data, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(value.y), 0, data, 4, 4);
            return Convert.ToBase64String(data);
        }

        public static string GetString(Vector3 value)
        {
            byte[] data = new byte[4 * 3];
            Buffer.BlockCopy(BitConverter.GetBytes(value.x), 0, data, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(value.y), 0, data, 4, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(value.z), 0, data, 8, 4);
            return Convert.ToBase64String(data);
        }

        public static string GetString(Vector4 value)
        {
            byte[] data = new byte[4 * 4];
            Buffer.BlockCopy(BitConverter.GetBytes(value.x), 0, data, 0, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(value.y), 0, data, 4, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(value.z), 0, data, 8, 4);
            Buffer.BlockCopy(BitConverter.GetBytes(value.w), 0, data, 12, 4);
            return Convert.ToBase64String(data);
        }

        #endregion

        #region 字符串->数据

        public static bool ToBoolean(string value)
        {
            // Null or empty text returns false without decoding; malformed base64 makes
            // Convert.FromBase64String throw.
            if (string.IsNullOrEmpty(value))
                return false;
            return BitConverter.ToBoolean(Convert.FromBase64String(value), 0);
        }

        public static float ToSingle(string value)
        {
            if (string.IsNullOrEmpty(value))
                return 0;
            return BitConverter.ToSingle(Convert.FromBase64String(value), 0);
        }

        public static int ToInt32(string value)
        {
            if (string.IsNullOrEmpty(value))
                return 0;
            // Fewer than 4 decoded bytes make BitConverter throw, so text from GetString(bool)
            // can't be read as an int.
            return BitConverter.ToInt32(Convert.FromBase64String(value), 0);
        }

        public static string ToString(string value)
        {
            if (string.IsNullOrEmpty(value))
                return "";
            return System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }

        public static Color ToColor(string value)
        {
            // Empty input yields white here, while the vector decoders yield zero.
            if (string.IsNullOrEmpty(value))
                return Color.white;
            byte[] data = Convert.FromBase64String(value);
            Color result = Color.white;
            result.r = BitConverter.ToSingle(data, 0);
            result.g = BitConverter.ToSingle(data, 4);
            result.b = BitConverter.ToSingle(data, 8);
            // A payload shorter than 16 bytes throws by this read at the latest, so a Vector3
            // string, with its 12 bytes, can't be read as a color.
            result.a = BitConverter.ToSingle(data, 12);
            return result;
        }

        public static Vector2 ToVector2(string value)
        {
            if (string.IsNullOrEmpty(value))
                return Vector2.zero;
            // Only the first 8 bytes are read, so a longer payload such as a Vector4 string
            // decodes without error into its x and y.
            byte[] data = Convert.FromBase64String(value);
            Vector2 result = Vector2.zero;
            result.x = BitConverter.ToSingle(data, 0);
            result.y = BitConverter.ToSingle(data, 4);
            return result;
        }

        public static Vector3 ToVector3(string value)
        {
            if (string.IsNullOrEmpty(value))
                return Vector3.zero;
            byte[] data = Convert.FromBase64String(value);
            Vector3 result = Vector3.zero;
            result.x = BitConverter.ToSingle(data, 0);
            result.y = BitConverter.ToSingle(data, 4);
            result.z = BitConverter.ToSingle(data, 8);
            return result;
        }

        public static Vector4 ToVector4(string value)
        {
            if (string.IsNullOrEmpty(value))
                return Vector4.zero;
            byte[] data = Convert.FromBase64String(value);
            Vector4 result = Vector4.zero;
            result.x = BitConverter.ToSingle(data, 0);
            result.y = BitConverter.ToSingle(data, 4);
            result.z = BitConverter.ToSingle(data, 8);
            result.w = BitConverter.ToSingle(data, 12);
            return result;
        }
        #endregion
    }
}
