/*
 * Each GetBytes overload pairs with the To method of the same type. The bytes carry no type tag or
 * length, so a value comes back right only when it is read with its own reader. Rects, vectors and
 * colours go through Floats, which packs each float into 4 bytes one after another, and come back
 * through Float. All numbers use BitConverter, so the bytes follow the byte order of the machine
 * that wrote them.
 */
using System;
using System.Text;
using UnityEngine;

namespace plyCommon
{
    /// <summary>
    /// Turns the values plyBloxData saves into bytes and back. Strings are UTF-8, with null saved
    /// as "", and vectors, colours and rects are their floats in order.
    /// </summary>
    public static class plyConversionUtil
    {
        public static byte[] GetBytes(bool value) { return BitConverter.GetBytes(value); }
        public static byte[] GetBytes(char value) { return BitConverter.GetBytes(value); }
        public static byte[] GetBytes(int value) { return BitConverter.GetBytes(value); }
        public static byte[] GetBytes(float value) { return BitConverter.GetBytes(value); }
        /// <summary>
        /// A null string and an empty one both give zero bytes, so ToString returns "" for either,
        /// and a saved null cannot be told apart from "".
        /// </summary>
        public static byte[] GetBytes(string value) { return Encoding.UTF8.GetBytes(value ?? ""); }
        public static byte[] GetBytes(Rect value) { return Floats(value.x, value.y, value.width, value.height); }
        public static byte[] GetBytes(Vector2 value) { return Floats(value.x, value.y); }
        public static byte[] GetBytes(Vector3 value) { return Floats(value.x, value.y, value.z); }
        public static byte[] GetBytes(Color value) { return Floats(value.r, value.g, value.b, value.a); }

        /// <summary>
        /// Only the first byte is read, and any non-zero byte counts as true.
        /// </summary>
        public static bool ToBool(byte[] data) { return BitConverter.ToBoolean(data, 0); }
        public static char ToChar(byte[] data) { return BitConverter.ToChar(data, 0); }
        public static int ToInt(byte[] data) { return BitConverter.ToInt32(data, 0); }
        public static float ToFloat(byte[] data) { return BitConverter.ToSingle(data, 0); }
        public static string ToString(byte[] data) { return Encoding.UTF8.GetString(data); }
        public static Rect ToRect(byte[] data) { return new Rect(Float(data, 0), Float(data, 1), Float(data, 2), Float(data, 3)); }
        public static Vector2 ToVector2(byte[] data) { return new Vector2(Float(data, 0), Float(data, 1)); }
        public static Vector3 ToVector3(byte[] data) { return new Vector3(Float(data, 0), Float(data, 1), Float(data, 2)); }
        public static Color ToColor(byte[] data) { return new Color(Float(data, 0), Float(data, 1), Float(data, 2), Float(data, 3)); }

        static byte[] Floats(params float[] values)
        {
            // Each float takes four bytes: a Vector3 gives 12 bytes, with x at offsets 0 to 3 and
            // z at offsets 8 to 11.
            byte[] data = new byte[values.Length * 4];
            for (int i = 0; i < values.Length; i++)
            {
                BitConverter.GetBytes(values[i]).CopyTo(data, i * 4);
            }
            return data;
        }

        static float Float(byte[] data, int index)
        {
            // Float 2 starts at byte 8; an array too short for the float asked for makes
            // BitConverter throw.
            return BitConverter.ToSingle(data, index * 4);
        }
    }
}
