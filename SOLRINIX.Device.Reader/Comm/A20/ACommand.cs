/*
 * Builds request frames for a device as byte arrays, one static method per request. Every frame is
 * assembled in the same order: a start byte (SOI_SEND), a two-byte target address sent low byte
 * first (or ADDR_PUB twice), a command code, a get or set code (COMM_GET or COMM_SET), a
 * payload-length byte, the payload, and finally a checksum over all the bytes before it. The
 * methods share no state; each builds a new list and returns a new array for the caller to send.
 * Read requests mostly carry an empty payload, while set requests carry the bytes the caller
 * supplies.
 */
using System;
using System.Collections.Generic;

namespace SOLRINIX.Device.Reader.Comm.A20
{
    /// <summary>
    /// All members are static. The frame values SOI_SEND, ADDR_PUB, COMM_GET, COMM_SET and every
    /// command code come from AConstClass, so changing one there changes every frame that uses it.
    /// </summary>
    public class ACommand : AConstClass
    {
        /// <summary>
        /// 求校验和，亦或
        /// </summary>
        /// <param name="buff">byte array</param>
        /// <param name="start">start point</param>
        /// <param name="len">how long from start point</param>
        /// <returns>result</returns>
        private static byte XorCheckSum(byte[] buff, int start, int len)
        {
            // Array counterpart of the List overload below. start and len select the range, and
            // the cast keeps only the low eight bits of whatever ByteBuilder.XOR returns.
            return (byte)ByteBuilder.XOR(buff, start, len);
        }
        /// <summary>
        /// 求校验和，亦或
        /// </summary>
        /// <param name="buff">byte array</param>
        /// <param name="start">start point</param>
        /// <param name="len">how long from start point</param>
        /// <returns>result</returns>
        private static byte XorCheckSum(List<byte> buff, int start, int len)
        {
            // Every builder in this class calls this overload with start 0 and len equal to the
            // list's current Count. The checksum therefore covers the start byte and everything
            // after it, and the cast makes the result fit in one frame byte.
            return (byte)ByteBuilder.XOR(buff, start, len);
        }

        /// <summary>
        /// 基本信息读取命令
        /// </summary>
        /// <returns>命令字节</returns>
        public static byte[] GetInformation()
        {
            // GetInformation takes no address: both address bytes are ADDR_PUB. It produces the
            // minimum seven-byte frame: start, two address bytes, command, get code, zero length
            // and checksum.
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add(ADDR_PUB);
            cmd.Add(ADDR_PUB);
            cmd.Add(BASEINFO);
            cmd.Add(COMM_GET);
            cmd.Add(0x00);
            // The checksum must be added last. It reads cmd.Count at this moment, so any byte
            // appended afterwards would fall outside the checked range.
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 配置参数读取指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <returns>命令字节</returns>
        public static byte[] GetConfig(int address)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            // The address is sent low byte first. For address 300 this adds 0x2C (300 % 256 = 44)
            // and then 0x01 (300 / 256). Only 0 to 65535 survives unchanged: for 70000 the high
            // byte 273 is cast down to 0x11, and the frame carries 4464 instead.
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(PARA);
            cmd.Add(COMM_GET);
            cmd.Add(0x00);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 配置参数设置命令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="para">参数</param>
        /// <returns>命令字节</returns>
        public static byte[] SetConfig(int address, byte[] para)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(PARA);
            cmd.Add(COMM_SET);
            // The length byte is para.Length cast to byte, so it matches the payload only when
            // para is at most 255 bytes; a 300-byte para would be labelled 44. A null para throws
            // NullReferenceException here, before anything is returned.
            cmd.Add((byte)para.Length);
            cmd.AddRange(para);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 高级参数读取指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <returns>命令字节</returns>
        public static byte[] GetSenior(int address)
        {
            // This overload reads the whole SENIOR group with an empty payload. The overload below
            // names a single sub-parameter instead.
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(SENIOR);
            cmd.Add(COMM_GET);
            cmd.Add(0x00);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 高级参数读取指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="key">子参数id</param>
        /// <returns>命令字节</returns>
        public static byte[] GetSenior(int address,byte key)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(SENIOR);
            cmd.Add(COMM_GET);
            // The payload is one byte holding the sub-parameter id. The length is fixed at 1 and
            // the frame is eight bytes long.
            cmd.Add(0x01);
            cmd.Add(key);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 高级参数设置指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="iPara">参数</param>
        /// <returns>命令字节</returns>
        public static byte[] SetSenior(int address, byte[] iPara)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(SENIOR);
            cmd.Add(COMM_SET);
            // Same layout as SetConfig, with SENIOR as the command code. iPara is copied into the
            // frame as given, with no check on its content.
            cmd.Add((byte)iPara.Length);
            cmd.AddRange(iPara);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// TCP/IP参数读取指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <returns>命令字节</returns>
        public static byte[] GetTcpip(int address)
        {
            // Same empty-payload read as GetConfig; only the TCPIP command code differs.
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(TCPIP);
            cmd.Add(COMM_GET);
            cmd.Add(0x00);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// TCP/IP参数设置指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="para">参数</param>
        /// <returns>命令字节</returns>
        public static byte[] SetTcpip(int address, byte[] para)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(TCPIP);
            cmd.Add(COMM_SET);
            // Write counterpart of GetTcpip. The 255-byte limit on the length byte applies as in
            // SetConfig.
            cmd.Add((byte)para.Length);
            cmd.AddRange(para);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// CAN bus 参数读取指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <returns>命令字节</returns>
        public static byte[] GetCanbus(int address)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            // Empty-payload read, differing from the other reads only in the CANBUS code.
            cmd.Add(CANBUS);
            cmd.Add(COMM_GET);
            cmd.Add(0x00);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// CAN bus 参数设置指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="para">参数</param>
        /// <returns>命令字节</returns>
        public static byte[] SetCanbus(int address, byte[] para)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(CANBUS);
            cmd.Add(COMM_SET);
            // The caller's para becomes the payload under the CANBUS code, with the same one-byte
            // length rule.
            cmd.Add((byte)para.Length);
            cmd.AddRange(para);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// Syris 门禁参数读取指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <returns>命令字节</returns>
        public static byte[] GetSyris(int address)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            // Empty-payload read under the SYRIS code.
            cmd.Add(SYRIS);
            cmd.Add(COMM_GET);
            cmd.Add(0x00);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// Syris 门禁参数设置指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="para">参数</param>
        /// <returns>命令字节</returns>
        public static byte[] SetSyris(int address, byte[] para)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(SYRIS);
            cmd.Add(COMM_SET);
            // The SYRIS write uses the same length-plus-payload layout as the other set builders.
            cmd.Add((byte)para.Length);
            cmd.AddRange(para);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 读取地址指令
        /// </summary>
        /// <returns>命令字节</returns>
        public static byte[] GetAddress()
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            // Like GetInformation, this targets ADDR_PUB, so the caller supplies no device
            // address.
            cmd.Add(ADDR_PUB);
            cmd.Add(ADDR_PUB);
            cmd.Add(ADDRESS);
            cmd.Add(COMM_GET);
            cmd.Add(0x00);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 设置地址指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="paraAddr">待设地址</param>
        /// <returns>命令字节</returns>
        public static byte[] SetAddress(int address,int paraAddr)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(ADDRESS);
            cmd.Add(COMM_SET);
            // The payload is always two bytes: the new address, also sent low byte first. A
            // paraAddr of 258 is sent as 0x02, 0x01. The frame itself goes to the current address,
            // giving nine bytes in all.
            cmd.Add((byte)2);
            cmd.Add((byte)(paraAddr % 256));
            cmd.Add((byte)(paraAddr / 256));
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 远程控制指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="para">参数</param>
        /// <returns>命令字节</returns>
        public static byte[] SetRemote(int address, byte para)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(REMOTE);
            cmd.Add(COMM_SET);
            // The single control byte is passed through unchanged, so the length is fixed at 1.
            cmd.Add(0x01);
            cmd.Add(para);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 复位指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <returns>命令字节</returns>
        public static byte[] SetReset(int address)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(SOFTRESET);
            cmd.Add(COMM_SET);
            // This is a set request with an empty payload: the command code alone carries it,
            // giving a seven-byte frame.
            cmd.Add(0x00);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 读取转发器参数
        /// </summary>
        /// <returns>命令字节</returns>
        public static byte[] GetConverter()
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            // GetConverter and SetConverter both take no device address and always use ADDR_PUB
            // for both address bytes.
            cmd.Add(ADDR_PUB);
            cmd.Add(ADDR_PUB);
            cmd.Add(CONVENT);
            cmd.Add(COMM_GET);
            cmd.Add(0x00);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 设置转发器参数
        /// </summary>
        /// <param name="para">参数</param>
        /// <returns>命令字节</returns>
        public static byte[] SetConverter(byte[] para)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add(ADDR_PUB);
            cmd.Add(ADDR_PUB);
            cmd.Add(CONVENT);
            cmd.Add(COMM_SET);
            // The same one-byte length rule applies. Every byte of para is appended after the
            // length byte, even past 255.
            cmd.Add((byte)para.Length);
            cmd.AddRange(para);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }

        /// <summary>
        /// 单标签返回数据读卡命令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <returns>命令字节</returns>
        public static byte[] GetCardSingle(int address)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            // The CARDCODE get with an empty payload. The three SetCardPara overloads below use
            // the same command code with COMM_SET.
            cmd.Add(CARDCODE);
            cmd.Add(COMM_GET);
            cmd.Add(0x00);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 连续标签读取指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="count">数量</param>
        /// <returns>命令字节</returns>
        public static byte[] GetCardMult(int address,int count)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(CARDMULT);
            cmd.Add(COMM_GET);
            cmd.Add(0x01);
            // count is cast to byte, so only 0 to 255 is sent as given: 256 becomes 0 and 300
            // becomes 44.
            cmd.Add((byte)count);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 单次标签返回数据读卡指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="iPara">参数</param>
        /// <returns>命令字节</returns>
        public static byte[] SetCardPara(int address, byte[] iPara)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(CARDCODE);
            cmd.Add(COMM_SET);
            // In this overload the payload is iPara alone. Its length byte follows the same
            // 255-byte rule as the other set builders.
            cmd.Add((byte)iPara.Length);
            cmd.AddRange(iPara);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 指定标签读数据指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="iCard">待读标签</param>
        /// <param name="iPara">参数</param>
        /// <returns>命令字节</returns>
        public static byte[] SetCardPara(int address, byte[] iCard, byte[] iPara)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(CARDCODE);
            cmd.Add(COMM_SET);
            // The length counts iPara plus five bytes, the 0x04 byte and four card bytes. It
            // agrees with the bytes actually appended only when iCard is exactly four bytes long.
            // For a four-byte card and a three-byte iPara it is 8.
            cmd.Add((byte)(iPara.Length + 5));
            cmd.Add(0x04);
            cmd.AddRange(iCard);
            cmd.AddRange(iPara);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 指定标签读数据指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="iCard">待读标签</param>
        /// <param name="iPara">参数</param>
        /// <returns>命令字节</returns>
        public static byte[] SetCardPara(int address, int iCard, byte[] iPara)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(CARDCODE);
            cmd.Add(COMM_SET);
            // Same length rule as the array overload, but here the four card bytes always come
            // from the int, so the length always matches.
            cmd.Add((byte)(iPara.Length + 5));
            cmd.Add(0x04);
            // The card number is sent most significant byte first, the opposite order to the
            // address: 0x12345678 becomes 0x12, 0x34, 0x56, 0x78. Each cast keeps the low eight
            // bits of its shift.
            cmd.Add((byte)(iCard >> 24));
            cmd.Add((byte)(iCard >> 16));
            cmd.Add((byte)(iCard >> 8));
            cmd.Add((byte)(iCard));
            cmd.AddRange(iPara);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 单标签读参数指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <returns>命令字节</returns>
        public static byte[] GetCardPara(int address)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            // This overload reads the whole CARDPARA group with an empty payload; the overload
            // below asks for one sub-parameter by key.
            cmd.Add(CARDPARA);
            cmd.Add(COMM_GET);
            cmd.Add(0x00);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 单标签读参数指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="key">子参数id</param>
        /// <returns>命令字节</returns>
        public static byte[] GetCardPara(int address, byte key)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(CARDPARA);
            cmd.Add(COMM_GET);
            // The one-byte payload is the sub-parameter id, so the length is fixed at 1.
            cmd.Add(0x01);
            cmd.Add(key);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 选择标签指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="iCard">待选择标签(0xFF,0xFF,0xFF,0xFF)</param>
        /// <returns>命令字节</returns>
        public static byte[] SearchCard(int address, byte[] iCard)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(SEARCH);
            cmd.Add(COMM_SET);
            // The length byte is taken from iCard itself, so a card field of any size up to 255 is
            // framed consistently.
            cmd.Add((byte)iCard.Length);
            cmd.AddRange(iCard);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 透传数据指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="iCard">待发送标签(0xFF,0xFF,0xFF,0xFF)</param>
        /// <param name="iData">数据</param>
        /// <returns>命令字节</returns>
        public static byte[] ForwardData(int address, byte[] iCard, byte[] iData)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(FORWARD);
            cmd.Add(COMM_SET);
            // The length counts the card bytes, the data bytes and the one byte holding
            // iData.Length that sits between them. For a four-byte card and three data bytes it is
            // 8, followed by the card, 0x03 and the data. Data over 255 bytes leaves both length
            // bytes wrapped.
            cmd.Add((byte)(iCard.Length+iData.Length+1));
            cmd.AddRange(iCard);
            cmd.Add((byte)(iData.Length));
            cmd.AddRange(iData);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 写数据指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="start">起始地址</param>
        /// <param name="length">长度</param>
        /// <param name="iData">输入数据</param>
        /// <returns>命令字节</returns>
        public static byte[] SetCardData(int address, byte start, byte length, byte[] iData)
        {
            // Fills the card field with four 0xFF bytes and delegates, so this and the full
            // overload give identical frames for that card.
            byte[] iCard = { 0xFF, 0xFF, 0xFF, 0xFF };
            return SetCardData(address, iCard, start, length, iData);
        }
        /// <summary>
        /// 写数据指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="iCard">卡号</param>
        /// <param name="start">起始地址</param>
        /// <param name="length">长度</param>
        /// <param name="iData">输入数据</param>
        /// <returns>命令字节</returns>
        public static byte[] SetCardData(int address, byte[] iCard, byte start, byte length, byte[] iData)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(CARDDATA);
            cmd.Add(COMM_SET);
            // The length counts the card, iData and the two bytes for start and length. For a
            // four-byte card and eight data bytes it is 14. The length argument is sent as given;
            // nothing here compares it with iData.Length.
            cmd.Add((byte)(iCard.Length + iData.Length + 2));
            cmd.AddRange(iCard);
            cmd.Add(start);
            cmd.Add(length);
            cmd.AddRange(iData);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
        /// <summary>
        /// 读数据指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="start">起始地址</param>
        /// <param name="length">长度</param>
        /// <returns>命令字节</returns>
        public static byte[] GetCardData(int address, byte start, byte length)
        {
            // Uses the same four-0xFF card field as the short SetCardData overload.
            byte[] iCard = { 0xFF, 0xFF, 0xFF, 0xFF };
            return GetCardData(address, iCard, start, length);
        }
        /// <summary>
        /// 读数据指令
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="iCard">卡号</param>
        /// <param name="start">起始地址</param>
        /// <param name="length">长度</param>
        /// <returns>命令字节</returns>
        public static byte[] GetCardData(int address, byte[] iCard, byte start, byte length)
        {
            List<byte> cmd = new List<byte>();
            cmd.Add(SOI_SEND);
            cmd.Add((byte)(address % 256));
            cmd.Add((byte)(address / 256));
            cmd.Add(CARDDATA);
            cmd.Add(COMM_GET);
            // This is a read that carries a payload: the card bytes, start and length. A four-byte
            // card gives a length byte of 6 and a 13-byte frame.
            cmd.Add((byte)(iCard.Length + 2));
            cmd.AddRange(iCard);
            cmd.Add(start);
            cmd.Add(length);
            cmd.Add(XorCheckSum(cmd, 0, cmd.Count));
            return cmd.ToArray();
        }
    }
}
