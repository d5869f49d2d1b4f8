/*
 * Provides static helpers that write values into a List<byte> and read them back from a byte[].
 * Writers use BitConverter, so numbers are in host byte order. Each reader with a ref offset
 * advances it by the field's size, so reading fields in the order they were written recovers them.
 * AddByteHeader prepends a host-order length, whereas StringToByteArrayWithLengthPrepend writes a
 * big-endian one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace com.syvefen.core.network.socket
{
    public static class Serialize
    {
        /// <summary>
        /// Prepends list.Count as four bytes. Inserting from the last byte to the first at index 0
        /// leaves them in their original order. On a little-endian host, a count of 5 becomes 05 00
        /// 00 00 followed by the payload. Each Insert shifts the whole list.
        /// </summary>
        public static void AddByteHeader(List<byte> list)
        {
            byte[] lengthByteArray = BitConverter.GetBytes(list.Count);
            for( int i = lengthByteArray.Length-1; i >= 0; i-- )
            {
                list.Insert(0, lengthByteArray[i]);
            }
        }
        /// <summary>
        /// Appends 4 bytes, while AddLong and AddDouble append 8, all in host order.
        /// </summary>
        public static void AddInt(List<byte> list, int number)
        {
            byte[] byteArray = BitConverter.GetBytes(number);
            AddBytesToList (list, byteArray);
        }
        public static void AddLong(List<byte> list, long number)
        {
            byte[] byteArray = BitConverter.GetBytes(number);
            AddBytesToList (list, byteArray);
        }
        public static void AddDouble(List<byte> list, double number)
        {
            byte[] byteArray = BitConverter.GetBytes(number);
            AddBytesToList (list, byteArray);
        }
        /// <summary>
        /// Appends 12 bytes in x, y, z order, which ParseVector3 reads back the same way.
        /// </summary>
        public static void AddVector3(List<byte> list, Vector3 vector)
        {
            AddFloat(list, vector.x);
            AddFloat(list, vector.y);
            AddFloat(list, vector.z);
        }
        /// <summary>
        /// Appends 16 bytes in x, y, z, w order, matching ParseQuaternion.
        /// </summary>
        public static void AddQuaternion(List<byte> list, Quaternion quaternion)
        {
            AddFloat(list, quaternion.x);
            AddFloat(list, quaternion.y);
            AddFloat(list, quaternion.z);
            AddFloat(list, quaternion.w);
        }
        public static void AddFloat(List<byte> list, float number)
        {
            byte[] byteArray = BitConverter.GetBytes(number);
            AddBytesToList(list, byteArray);
        }
        /// <summary>
        /// Appends 2 bytes in host order.
        /// </summary>
        public static void AddShort(List<byte> list, short number)
        {
            byte[] byteArray = BitConverter.GetBytes(number);
            AddBytesToList(list, byteArray);
        }
        /// <summary>
        /// Writes the UTF-8 byte count as an int, then the bytes, so the prefix counts bytes, not
        /// characters: "é" gets a length of 2. A null string makes GetBytes throw
        /// ArgumentNullException.
        /// </summary>
        public static void AddString(List<byte> list, string str)
        {   
            byte[] byteArray = StringToByteArray(str);
            AddInt(list, byteArray.Length);
            AddBytesToList(list, byteArray);
        }
        public static byte[] StringToByteArray(string str)
        {
           return System.Text.Encoding.UTF8.GetBytes(str);
        }
        /// <summary>
        /// The length is big-endian whatever the host, so "hi" becomes 00 00 00 02 68 69.
        /// </summary>
        public static byte[] StringToByteArrayWithLengthPrepend(string str)
        {
            var strBytes = StringToByteArray(str);
            byte[] bytes = BitConverter.GetBytes(strBytes.Length);
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            return bytes.Concat(strBytes).ToArray();

        }
        public static void AddByte(List<byte> list, byte character)
        {
            list.Add (character);
        }
        public static void AddBytesToList(List<byte> list, byte[] bytes) 
        {
            for(int i = 0; i < bytes.Length; i++ )
            {
                list.Add (bytes[i]);
            }
        }
        public static Vector3 ParseVector3(byte[] bytes, ref int _bufferOffset) 
        {
            float x = ParseFloat(bytes, ref _bufferOffset);
            float y = ParseFloat(bytes, ref _bufferOffset);
            float z = ParseFloat(bytes, ref _bufferOffset);
            return new Vector3(x, y, z);
        }
        public static Quaternion ParseQuaternion(byte[] bytes, ref int _bufferOffset) 
        {
            float x = ParseFloat(bytes, ref _bufferOffset);
            float y = ParseFloat(bytes, ref _bufferOffset);
            float z = ParseFloat(bytes, ref _bufferOffset);
            float w = ParseFloat(bytes, ref _bufferOffset);
            return new Quaternion(x, y, z, w);
        }
        /// <summary>
        /// The ref overloads read at the current offset and then move it past the value: 4 bytes
        /// here, 1 for a byte, 4 for a float and 8 for a long.
        /// </summary>
        public static int ParseInt32(this byte[] bytes, ref int _bufferOffset) 
        {
            int outInt = ParseInt32(bytes, _bufferOffset);
            _bufferOffset += 4;
            return outInt;
        }
        /// <summary>
        /// BitConverter throws ArgumentException when fewer than 4 bytes remain from offset.
        /// </summary>
        public static int ParseInt32(byte[] bytes, int offset) 
        {
            return BitConverter.ToInt32 (bytes, offset);
        }
        public static byte ParseByte(this byte[] bytes, ref int _bufferOffset)
        {
            byte outByte = ParseByte(bytes, _bufferOffset);
            _bufferOffset += 1;
            return outByte;
        }
        public static byte ParseByte(byte[] bytes, int offset)
        {
            return bytes[offset];
        }
        public static float ParseFloat(byte[] bytes, ref int _bufferOffset)
        {
            float outFloat = ParseFloat(bytes, _bufferOffset);
            _bufferOffset += 4;
            return outFloat;
        }
        public static float ParseFloat(byte[] bytes, int offset)
        {
            return BitConverter.ToSingle(bytes, offset);
        }
        public static long ParseLong(byte[] bytes, ref int _bufferOffset)
        {
            long outLong = ParseLong(bytes, _bufferOffset);
            _bufferOffset += 8;
            return outLong;
        }
        public static long ParseLong(byte[] bytes, int offset)
        {
            return BitConverter.ToInt64(bytes, offset);
        }
        /// <summary>
        /// Decodes the whole array with no length prefix.
        /// </summary>
        public static string ParseString(byte[] bytes) 
        {
            return System.Text.Encoding.UTF8.GetString(bytes, 0, bytes.Length);
        }
        /// <summary>
        /// Reads the host-order length that AddString wrote, then leaves the offset just past the
        /// string bytes.
        /// </summary>
        public static string ParseString(byte[] bytes, ref int _bufferOffset )
        {
            int length = ParseInt32(bytes, ref _bufferOffset);
            string outString = System.Text.Encoding.UTF8.GetString(bytes, _bufferOffset, length);
            _bufferOffset += length;
            return outString;
        }
    }
}
