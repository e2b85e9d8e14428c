/*
 * Holds a CAN bus parameter block as a byte array, copying it on the way in and out.
 */
using System;

namespace SOLRINIX.Device
{
    public class CanbusParameters : ICloneable //CAN bus 参数块，按读写器给出的原样保存
    {
        private byte[] data = new byte[0];

        /// <summary>
        /// 把参数转为数据数组
        /// </summary>
        public Byte[] ToArray()
        {
            return (byte[])data.Clone();
        }

        /// <summary>
        /// 从数据数组中读取参数
        /// </summary>
        public bool AddRange(byte[] data)
        {
            // Replaces any earlier block rather than appending to it.
            this.data = (byte[])data.Clone();
            return true;
        }

        public object Clone()
        {
            // The clone shares the array; data is only ever replaced, never written in place.
            return MemberwiseClone();
        }
    }
}
