/*
 * Holds a reader's radio settings and converts them to and from a fixed 27-byte record. ToArray
 * writes the fields in declaration order and AddRange reads them back in the same order, so any
 * change to one must be mirrored in the other. The constructor's array sizes (4, 2, 4, 2, 4) match
 * the lengths AddRange assigns, so a fresh object already has the record's layout. ToString shows
 * the ToArray bytes as hex, and Clone gives a copy that shares no arrays with the original.
 */
#region using

using System;
using System.Collections.Generic;

#endregion

namespace SOLRINIX.Device.Reader
{
    public class ARadioParameters : ICloneable
    {
        /// <summary>
        /// ID长度
        /// </summary>
        public byte IDLength { get; set; }
        /// <summary>
        /// 卡机的ID
        /// </summary>
        public Byte[] ID { get; set; }

        /// <summary>
        /// 工作模式（保留） 
        /// </summary>
        public byte WorkMode { get; set; }

        /// <summary>
        /// 跳频开关
        /// </summary>
        public byte HopEnable { get; set; }

        /// <summary>
        /// 工作频段，在射频板存储设置
        /// </summary>
        public Byte[] HopValue { get; set; }

        /// <summary>
        /// 射频速率
        /// </summary>
        public byte Rate { get; set; }

        /// <summary>
        /// 射频发射功率dbm
        /// </summary>
        public byte Power { get; set; }

        /// <summary>
        /// 读卡机速度
        /// </summary>
        public byte ReadFre { get; set; }

        /// <summary>
        ///  读卡报警时间
        /// </summary>
        public byte Alarm { get; set; }

        /// <summary>
        /// 双向验证密钥
        /// </summary>
        public byte[] Password { get; set; }

        /// <summary>
        /// 除法模式 1 为开
        /// </summary>
        public byte ShockBurst { get; set; }

        /// <summary>
        /// 保留
        /// </summary>
        public Byte[] Rev { get; set; }

        /// <summary>
        /// 需关联的远程机序列
        /// </summary>
        public Byte[] RemoteID { get; set; }

        /// <summary>
        /// 输出类型  韦根26 为0 ，发送 1 ，韦根34为2
        /// </summary>
        public byte OutputType { get; set; }

        /// <summary>
        /// 用户数据开始位置
        /// </summary>
        public byte UserStart { get; set; }

        /// <summary>
        /// 用户数据长度
        /// </summary>
        public byte UserLength { get; set; }

        /// <summary>
        /// 转换为字节数组
        /// </summary>
        /// <returns></returns>
        public Byte[] ToArray()
        {
            // Each array is copied at its current length, so with the default sizes the result is
            // 27 bytes: 1 + 4 + 1 + 1 + 2 + 4×1 + 4 + 1 + 2 + 4 + 3×1. Replacing an array with one
            // of another size changes the total and shifts every later field, and a null array
            // makes List.AddRange throw.
            var temp = new List<byte>();
            temp.Add(this.IDLength);
            // IDLength is written as stored; it is not derived from ID.Length.
            temp.AddRange(this.ID);
            temp.Add(this.WorkMode);
            temp.Add(this.HopEnable);
            temp.AddRange(this.HopValue);
            temp.Add(this.Rate);
            temp.Add(this.Power);
            temp.Add(this.ReadFre);
            temp.Add(this.Alarm);
            temp.AddRange(this.Password);
            temp.Add(this.ShockBurst);
            temp.AddRange(this.Rev);
            temp.AddRange(this.RemoteID);
            temp.Add(this.OutputType);
            temp.Add(this.UserStart);
            temp.Add(this.UserLength);

            return temp.ToArray();
        }
        /// <summary>
        /// 从数据中设置参数值
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool AddRange(byte[] data)
        {
            // Reads bytes 0 to 26 in the same order ToArray writes them; any bytes beyond index 26
            // are ignored.
            int position = 0;
            try
            {
                // ID is always read as 4 bytes, whatever value IDLength holds.
                this.IDLength = data[position++];

                this.ID = new byte[4];
                this.ID[0] = data[position++];
                this.ID[1] = data[position++];
                this.ID[2] = data[position++];
                this.ID[3] = data[position++];

                this.WorkMode = data[position++];
                this.HopEnable = data[position++];

                this.HopValue = new byte[2];
                this.HopValue[0] = data[position++];
                this.HopValue[1] = data[position++];

                this.Rate = data[position++];
                this.Power = data[position++];
                this.ReadFre = data[position++];
                this.Alarm = data[position++];

                this.Password = new byte[4];
                this.Password[0] = data[position++];
                this.Password[1] = data[position++];
                this.Password[2] = data[position++];
                this.Password[3] = data[position++];

                this.ShockBurst = data[position++];

                this.Rev = new byte[2];
                this.Rev[0] = data[position++];
                this.Rev[1] = data[position++];

                this.RemoteID = new byte[4];
                this.RemoteID[0] = data[position++];
                this.RemoteID[1] = data[position++];
                this.RemoteID[2] = data[position++];
                this.RemoteID[3] = data[position++];

                this.OutputType = data[position++];
                this.UserStart = data[position++];
                this.UserLength = data[position++];

                return true;
            }
            catch (Exception ex)
            {
                // An index past the end of data (fewer than 27 bytes) or a null data ends up here.
                // Fields assigned before the failure keep their new values, so a false result can
                // leave the object partly updated.
                Console.WriteLine(ex.ToString());

                return false;
            }
        }
        /// <summary>
        /// 转换为固定格式的字符串输出
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // Hex pairs joined by hyphens; with the constructor defaults the text begins
            // 04-00-00-00-00-00-00-73-60-00-1E-0A-0F.
            return BitConverter.ToString(this.ToArray());
        }

        public ARadioParameters()
        {
            // The array sizes set here match what AddRange allocates, so a new object serializes
            // to the same 27-byte layout that AddRange reads back.
            IDLength = 4;
            ID = new byte[4];
            WorkMode = 0x00;
            HopEnable = 0x00;
            HopValue = new byte[2] { 0x73, 0x60 };
            Rate = 0x00;
            Power = 30;
            ReadFre = 10;
            Alarm = 15;
            Password = new byte[4];
            ShockBurst = 0x00;
            Rev = new byte[2];
            RemoteID = new byte[4];
            OutputType = 0x00;
            UserStart = 0;
            UserLength = 8;
        }

        #region ICloneable 成员

        public object Clone()
        {
            // MemberwiseClone copies the byte fields but shares the arrays, so each array is
            // cloned to keep edits to the copy from reaching the original; a null array here
            // throws NullReferenceException.
            ARadioParameters copy = (ARadioParameters)this.MemberwiseClone();
            copy.ID = (byte[])ID.Clone();
            copy.HopValue = (byte[])HopValue.Clone();
            copy.Password = (byte[])Password.Clone();
            copy.Rev = (byte[])Rev.Clone();
            copy.RemoteID = (byte[])RemoteID.Clone();
            return copy;
        }

        #endregion
    }
}
