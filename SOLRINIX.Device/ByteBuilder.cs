/*
 * Accumulates bytes in a growable list and offers static helpers for XOR checksums, sub-range
 * copies, hex text and struct marshalling. Instances build outgoing frames, while the parsers call
 * the static methods on both arrays and lists.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace SOLRINIX.Device
{
    /// <summary>
    /// 可增长的字节缓冲区及字节转换工具
    /// </summary>
    public class ByteBuilder
    {
        private List<byte> data = new List<byte>();

        public ByteBuilder()
        {
        }

        public ByteBuilder(byte[] value)
        {
            Append(value);
        }

        public int Length
        {
            get { return data.Count; }
        }

        public void Append(byte value)
        {
            data.Add(value);
        }

        public void Append(sbyte value)
        {
            // The bit pattern is kept, so -1 is stored as 0xFF.
            data.Add((byte)value);
        }

        /// <summary>
        /// 低字节在前
        /// </summary>
        public void Append(ushort value)
        {
            data.Add((byte)value);
            data.Add((byte)(value >> 8));
        }

        public void Append(byte[] value)
        {
            if (value != null) data.AddRange(value);
        }

        public byte GetAt(int index)
        {
            return data[index];
        }

        public byte[] GetByteArray()
        {
            // Returns a copy, so later appends do not change it.
            return data.ToArray();
        }

        public byte[] GetByteArray(int start, int count)
        {
            return data.GetRange(start, count).ToArray();
        }

        public void Clear()
        {
            data.Clear();
        }

        /// <summary>
        /// 异或校验
        /// </summary>
        public static byte XOR(byte[] buff, int start, int count)
        {
            // A count of 0 gives 0; e.g. 0x01, 0x02, 0x04 give 0x07. A range past the end throws
            // IndexOutOfRangeException.
            byte cs = 0;
            for (int i = start; i < start + count; i++) cs ^= buff[i];
            return cs;
        }

        public static byte XOR(List<byte> buff, int start, int count)
        {
            return XOR(buff.ToArray(), start, count);
        }

        public static byte[] GetData(byte[] buff, int start, int count)
        {
            byte[] result = new byte[count];
            // Throws when start + count runs past the source array.
            Array.Copy(buff, start, result, 0, count);
            return result;
        }

        public static byte[] GetData(List<byte> buff, int start, int count)
        {
            return buff.GetRange(start, count).ToArray();
        }

        /// <summary>
        /// 字节数组转为 "AA BB CC" 格式
        /// </summary>
        public static string ByteArrayToHexString(byte[] data)
        {
            // An empty array gives an empty string; e.g. {0x0A, 0xFF} gives "0A FF".
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < data.Length; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(data[i].ToString("X2"));
            }
            return sb.ToString();
        }

        public static byte[] HexStringToByteArray(string s)
        {
            // Spaces are dropped first, so "0A FF" and "0AFF" give the same two bytes. An odd
            // trailing digit is ignored, and a non-hex pair throws FormatException.
            s = s.Replace(" ", "");
            byte[] buffer = new byte[s.Length / 2];
            for (int i = 0; i < buffer.Length; i++)
                buffer[i] = Convert.ToByte(s.Substring(i * 2, 2), 16);
            return buffer;
        }

        /// <summary>
        /// 字节数组转为结构体,不足补零,多余忽略
        /// </summary>
        public static T BytesToStruct<T>(byte[] bytes)
        {
            // Copying into a buffer of the marshalled size makes a short input read as trailing
            // zeros instead of running past its end.
            byte[] buffer = new byte[Marshal.SizeOf(typeof(T))];
            Array.Copy(bytes, buffer, Math.Min(bytes.Length, buffer.Length));
            // Pinning keeps the buffer from moving while its address is used, and finally frees
            // the handle even if marshalling throws.
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                return (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            }
            finally
            {
                handle.Free();
            }
        }

        public static byte[] StructToBytes<T>(T value)
        {
            byte[] buffer = new byte[Marshal.SizeOf(typeof(T))];
            GCHandle handle = GCHandle.Alloc(buffer, GCHandleType.Pinned);
            try
            {
                // false, because the fresh buffer holds no earlier structure to release.
                Marshal.StructureToPtr(value, handle.AddrOfPinnedObject(), false);
            }
            finally
            {
                handle.Free();
            }
            return buffer;
        }
    }
}
