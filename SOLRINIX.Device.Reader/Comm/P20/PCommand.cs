/*
 * Builds the byte frames sent to a P20 reader. Each public method fills a new array with the start
 * byte SOI_SEND, a two-byte reader address (low byte first), a command byte, a command-class byte
 * and any parameters. It then appends an XOR checksum computed over every byte written before it.
 * The methods keep no state and only return the frame, so any call order works. GetInformation,
 * GetConverter and SetConverter write fixed address bytes instead of taking an address.
 */
using System.Collections.Generic;

namespace SOLRINIX.Device.Reader.Comm.P20
{
    /// <summary>
    /// Derives from PConstClass, so its constants such as SOI_SEND and LEN_SEVEN are used
    /// unqualified here.
    /// </summary>
    public class PCommand:PConstClass
    {
        private byte XorCheckSum(byte[] buff, int start, int len)
        {
            // Narrows the ByteBuilder.XOR result over the given range to one byte; every caller
            // passes start 0 and the current write index, so the checksum covers the start byte
            // through the last payload byte.
            return (byte)ByteBuilder.XOR(buff, start, len);
        }
        private byte XorCheckSum(List<byte> buff, int start, int len)
        {
            // Same checksum for a List<byte> buffer.
            return (byte)ByteBuilder.XOR(buff, start, len);
        }
        #region P20 新协议
        /// <summary>
        /// 获取读写器信息，7C AA BB 80 20 XX
        /// </summary>
        public byte[] GetInformation()
        {
            int idx = 0;
            byte[] sendData = new byte[LEN_SEVEN];
            sendData[idx++] = SOI_SEND;
            // AA BB is the fixed address ADDR_INFO (0xBBAA) written low byte first, not a
            // caller-supplied address.
            sendData[idx++] = 0xAA;
            sendData[idx++] = 0xBB;
            sendData[idx++] = 0x80;
            sendData[idx++] = 0x20;
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// 自动识别ISO18000_6B自动识别过程，格式如下：7C XX XX 01 07 XX
        /// </summary>
        public byte[] Identify6B(int address)
        {
            int idx = 0;
            byte[] sendData = new byte[LEN_SEVEN];
            sendData[idx++] = SOI_SEND;
            // The address goes low byte first: address 300 gives 0x2C then 0x01. The cast keeps
            // only the low eight bits of address / 256, so values above 0xFFFF do not fit.
            sendData[idx++] = (byte)(address % 256);
            sendData[idx++] = (byte)(address / 256);
            sendData[idx++] = 0x01;
            // Read low byte first, bytes 01 07 form IDEN_6B (0x0701); every method pairs its
            // command byte and class byte this way.
            sendData[idx++] = 0x07;
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// ISO18000_6B读，7C XX XX 02 07 STAT LEN XX
        /// </summary>
        public byte[] Read6B(int address, byte state, byte length)
        {
            int idx = 0;
            byte[] sendData = new byte[LEN_SEVEN + 2];
            sendData[idx++] = SOI_SEND;
            sendData[idx++] = (byte)(address % 256);
            sendData[idx++] = (byte)(address / 256);
            sendData[idx++] = 0x02;
            sendData[idx++] = 0x07;
            sendData[idx++] = state;
            sendData[idx++] = length;
            // The checksum lands at index 7, after STAT and LEN.
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// ISO18000_6B写，7C XX XX 03 07 STAT LEN DD XX
        /// STAT:字节4，块状态,1 个 WORD ，用于表示 LEN 字节数据的状态，图定值，置 0；
        /// LEN:字节6，:数私长度,1 个 WORD，表示 STAT 指示的数据状态对应的数据字节数，
        /// </summary>
        public byte[] Write6B(int address, byte state, byte length, byte[] data)
        {
            int idx = 0;
            // LEN here is a byte count, unlike Write6C; the loop reads length bytes from data, so
            // data must hold at least that many or an IndexOutOfRangeException is thrown.
            byte[] sendData = new byte[LEN_SEVEN + 2 + length];
            sendData[idx++] = SOI_SEND;
            sendData[idx++] = (byte)(address % 256);
            sendData[idx++] = (byte)(address / 256);
            sendData[idx++] = 0x03;
            sendData[idx++] = 0x07;
            sendData[idx++] = state;
            sendData[idx++] = length;
            for (int i = 0; i < length; i++)
            { 
                sendData[idx++] = data[i];
            }
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// 自动识别ISO18000_6C自动识别过程，格式如下：7C XX XX 01 08 XX
        /// </summary>
        public byte[] Identify6C(int address)
        {
            int idx = 0;
            byte[] sendData = new byte[LEN_SEVEN];
            sendData[idx++] = SOI_SEND;
            sendData[idx++] = (byte)(address % 256);
            sendData[idx++] = (byte)(address / 256);
            sendData[idx++] = 0x01;
            sendData[idx++] = 0x08;
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// ISO18000_6C批量识别卡
        /// </summary>
        public byte[] Identify6CMult(int address)
        {
            int idx = 0;
            byte[] sendData = new byte[LEN_SEVEN];
            sendData[idx++] = SOI_SEND;
            sendData[idx++] = (byte)(address % 256);
            sendData[idx++] = (byte)(address / 256);
            // 0x11 instead of 0x01 selects batch identification (IDEN_6C_Mult, 0x0811).
            sendData[idx++] = 0x11;
            sendData[idx++] = 0x08;
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// ISO18000_6C读，7C XX XX 02 08 MEM STAT CN XX
        /// </summary>
        public byte[] Read6C(int address, byte mem, byte state, byte length)
        {
            int idx = 0;
            byte[] sendData = new byte[LEN_SEVEN + 3];
            sendData[idx++] = SOI_SEND;
            sendData[idx++] = (byte)(address % 256);
            sendData[idx++] = (byte)(address / 256);
            sendData[idx++] = 0x02;
            sendData[idx++] = 0x08;
            sendData[idx++] = mem;
            sendData[idx++] = state;
            // CN is a word count rounded up from the byte length: length 5 gives 3, length 4 gives
            // 2, and length 0 gives 0.
            sendData[idx++] = (byte)((length % 2) > 0 ? (length / 2 + 1) : (length / 2));
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// ISO18000_6C写，7C XX XX 03 08 MEM STAT CN DATA XX
        /// STAT:字节4，块状态,1 个 WORD ，用于表示 LEN 字节数据的状态，图定值，置 0；
        /// LEN:字节6，:数私长度,数据字数, 指示 DATA 数据域包含 WORD 的个数；
        /// 注意：如果 LEN 为奇数的时候需要追加一个 0 字节，补足一个 WORD 个数据长度。
        /// </summary>
        public byte[] Write6C(int address, byte mem, byte state, byte length, byte[] data)
        {
            // Word count rounded up, as in Read6C; for example, length 5 gives len 3 and an array
            // of 7 + 3 + 6 = 16 bytes.
            int len = (length % 2) > 0 ? (length / 2 + 1) : (length / 2);
            int idx = 0;
            byte[] sendData = new byte[LEN_SEVEN + 3 + len * 2];//数据加校验
            sendData[idx++] = SOI_SEND;
            sendData[idx++] = (byte)(address % 256);
            sendData[idx++] = (byte)(address / 256);
            sendData[idx++] = 0x03;
            sendData[idx++] = 0x08;
            sendData[idx++] = mem;
            sendData[idx++] = state;
            sendData[idx++] = (byte)len;
            // Copies length bytes from data, which must hold at least that many.
            for (int i = 0; i < length; i++)
            {
                sendData[idx++] = data[i];
            }
            // An odd byte count gets one zero pad byte so the data fills len whole words; for
            // length 5 the data ends at index 12, the pad goes at 13 and the checksum at 14.
            if (length % 2 > 0)
                sendData[idx++] = 0;
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// 查询读写器参数，7C XX XX 82 30 XX
        /// </summary>
        public byte[] GetConfig(int address)
        {
            int idx = 0;
            byte[] sendData = new byte[LEN_SEVEN];
            sendData[idx++] = SOI_SEND;
            sendData[idx++] = (byte)(address % 256);
            sendData[idx++] = (byte)(address / 256);
            // 82 30 is GET_PARA (0x3082); SetConfig sends 81 30 (SET_PARA) with the same address
            // layout.
            sendData[idx++] = 0x82;
            sendData[idx++] = 0x30;
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// 设置读写器参数，7C XX XX 81 30 DD XX
        /// </summary>
        public byte[] SetConfig(int address, byte[] para)
        {
            int idx = 0;
            int len = para.Length + LEN_SEVEN;
            byte[] sendData = new byte[len];
            sendData[idx++] = SOI_SEND;
            sendData[idx++] = (byte)(address % 256);
            sendData[idx++] = (byte)(address / 256);
            sendData[idx++] = 0x81;
            sendData[idx++] = 0x30;
            // para is copied as-is with no count byte in front, unlike SetConverter; a null para
            // throws a NullReferenceException at para.Length above.
            for (int i = 0; i < para.Length; i++)
            {
                sendData[idx++] = para[i];
            }
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// 设置读写器地址
        /// </summary>
        public byte[] SetAddress(int address, int paraAddr)
        {
            int idx = 0;
            byte[] sendData = new byte[9];
            sendData[idx++] = SOI_SEND;
            sendData[idx++] = (byte)(address % 256);
            sendData[idx++] = (byte)(address / 256);
            sendData[idx++] = 0x8C;
            sendData[idx++] = 0x70;
            // The new address paraAddr follows the current one, also low byte first.
            sendData[idx++] = (byte)(paraAddr % 256);
            sendData[idx++] = (byte)(paraAddr / 256);
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// 设置继电器对于卡片检测事件的响应
        /// </summary>
        public byte[] SetRemote(int address, int position, int action)
        {
            int idx = 0;
            byte[] sendData = new byte[9];
            sendData[idx++] = SOI_SEND;
            sendData[idx++] = (byte)(address % 256);
            sendData[idx++] = (byte)(address / 256);
            sendData[idx++] = 0x87;
            sendData[idx++] = 0x20;
            // position and action are each truncated to their low byte.
            sendData[idx++] = (byte)position;
            sendData[idx++] = (byte)action;
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// 获取韦根模式参数
        /// </summary>
        public byte[] GetConverter()
        {
            int idx = 0;
            byte[] sendData = new byte[LEN_SEVEN];
            sendData[idx++] = SOI_SEND;
            // FF FF is the broadcast address ADDR_PUB (0xFFFF) rather than a specific reader's
            // address.
            sendData[idx++] = 0xFF;
            sendData[idx++] = 0xFF;
            sendData[idx++] = 0x10;
            sendData[idx++] = 0x22;
            // Parameter count of zero, so the query carries no payload; it sits where SetConverter
            // writes its count byte.
            sendData[idx++] = 0;
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        /// <summary>
        /// 设置韦根模式参数
        /// </summary>
        public byte[] SetConverter(byte[] para)
        {
            int idx = 0;
            int len = para.Length + LEN_SEVEN;
            byte[] sendData = new byte[len];
            sendData[idx++] = SOI_SEND;
            sendData[idx++] = 0xFF;
            sendData[idx++] = 0xFF;
            sendData[idx++] = 0x10;
            sendData[idx++] = 0x21;
            // The count byte is para.Length cast to byte, so more than 255 parameters would wrap
            // it.
            sendData[idx++] = (byte)para.Length;
            for (int i = 0; i < para.Length; i++)
            {
                sendData[idx++] = para[i];
            }
            sendData[idx++] = this.XorCheckSum(sendData, 0, idx);

            return sendData;
        }
        #endregion
    }
}
