/*
 * Builds the byte frames sent to an active reader and splits the bytes it sends back into frames.
 * Every frame built by the static methods is start byte 0x7C, address low and high bytes, command,
 * message type (0x21 set, 0x22 get), payload length byte, payload and an XOR checksum over the
 * bytes before it, so it is seven bytes plus its payload. Incoming bytes pass through
 * DealPacketByte, which keeps the receive buffer inherited from ADRcp across calls. It cuts out
 * each complete frame starting with 0xCC and hands it to the base class's logging and parsing
 * methods.
 */
using SOLRINIX;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;
using SOLRINIX.Device.Reader.Passive;

namespace SOLRINIX.Device.Reader.Active
{
    public class ActiveRcp : ADRcp
    {
        /// <summary>
        /// 标志
        /// </summary>
        public const byte PREAMBLE = 0x7C;

        /// <summary>
        /// This is the start byte of frames coming from the reader; it has the same value as
        /// SOI_RECIVE, which DealPacketByte scans for.
        /// </summary>
        public const byte PREAMBLE_UP = 0xCC;


        public const byte INDEX_PREAMBLE = 0; //标志
        public const byte INDEX_ADDRESS = 1; //地址值
        public const byte INDEX_CODE = 3; //控制码
        public const byte INDEX_TYPE = 4; //数据类型
        public const byte INDEX_LENGTH = 5; //数据长度
        public const byte INDEX_PAYLOAD = 6; //数据信息位

        public const byte LEN_ENDMARK = 0; //结束符长度
        public const byte LEN_CHECKSUM = 1; //异或校验和的长度
        /// <summary>
        /// Seven is the frame size with an empty payload: start byte, two address bytes, command,
        /// type, length and checksum. The index constants above give where the first six sit.
        /// </summary>
        public const byte LEN_PROTOCOL_MIN = 7; //协议的最小长度

        /// <summary>
        /// GetAddress writes this value as both address bytes; GetInformation writes the same two
        /// 0xFF bytes through a ushort.
        /// </summary>
        public const byte ADDR_PUB = 0xFF;
        /// <summary>
        /// 协议编码
        /// </summary>
        #region 协议编码
        public const int LEN_SIX = 6;
        public const int LEN_SEVEN = 7;
        public const int SOI_SEND = 0x7C;
        public const int SOI_RECIVE = 0xCC;
        public const byte RCP_CMD_INFO = 0xB0;
        public const byte RCP_CMD_ADDRESS = 0xB3;
        public const byte RCP_CMD_PARA = 0x80;
        public const byte RCP_CMD_SENIOR = 0xB5;
        public const byte RCP_CMD_CARDDATA = 0xA4;
        public const byte RCP_CMD_CANBUS = 0xB8;
        public const byte RCP_CMD_TCPIP = 0xB9;
        public const byte RCP_CMD_SYRIS = 0xBA;
        public const byte RCP_CMD_REMOTE = 0xC0;
        public const byte RCP_CMD_INITSYRIS = 0x8D;
        public const byte RCP_CMD_SOFTRESET = 0x8F;
        public const byte RCP_CMD_SEARCH = 0xA1;
        public const byte RCP_CMD_CARDCODE = 0xB1;
        public const byte RCP_CMD_CARDMULT = 0xB2;
        public const byte RCP_CMD_CARDPARA = 0xB4;
        //无线升级
        public const byte RCP_CMD_WIFI_DOWNLOAD = 0xE7;
        public const byte RCP_CMD_WIFI_PUB = 0xE8;
        public const byte RCP_CMD_WIFI_STA = 0xE9;
        public const byte RCP_CMD_WIFI_AP = 0xEA;

        /// <summary>
        /// RCP_TYPE_AUTO_GET and RCP_MSG_SENIOR_SET share the value 0x21. The builders below use
        /// RCP_MSG_SENIOR_SET for set, write and search frames and RCP_MSG_SENIOR_GET for every
        /// query.
        /// </summary>
        public const byte RCP_TYPE_AUTO_GET = 0x21;
        public const byte RCP_MSG_SENIOR_SET = 0x21;
        public const byte RCP_MSG_SENIOR_GET = 0x22;
        #endregion


        /// <summary>
        /// Both overloads hand the work to ByteBuilder.XOR over len bytes from start. Every builder
        /// passes the whole frame built so far, so the checksum covers the start byte through the
        /// last payload byte.
        /// </summary>
        static byte XorCheckSum(byte[] buff, int start, int len)
        {
            return ByteBuilder.XOR(buff, start, len);
        }

        static byte XorCheckSum(List<byte> buff, int start, int len)
        {
            return ByteBuilder.XOR(buff, start, len);
        }

        public static byte[] GetInformation()
        {//获取模块信息
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            // A ushort of 0xFFFF gives two 0xFF bytes whichever byte order ByteBuilder uses, so
            // the address field matches that of GetAddress.
            bb.Append((ushort)0xFFFF);
            bb.Append(RCP_CMD_INFO);
            bb.Append(RCP_MSG_SENIOR_GET);
            // The payload is empty: the length byte is zero and the checksum follows directly,
            // seven bytes in all.
            bb.Append((sbyte)0x00);//APP_TYPE
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] GetConfig(int address)
        {//查询基本设置  
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            // The address is split low byte first: address 300 gives 300 % 256 = 0x2C, then 300 /
            // 256 = 0x01. Only 0–65535 fits, since the cast keeps just the low eight bits of the
            // quotient.
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_PARA);
            bb.Append(RCP_MSG_SENIOR_GET);
            bb.Append((sbyte)0);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] SetConfig(int address, byte[] para)
        {//设置基本设置
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_PARA);
            bb.Append(RCP_MSG_SENIOR_SET);
            // The length byte holds para.Length, so a parameter block must stay within 255 bytes
            // for the byte to match what follows. For example, 10 bytes give a 17-byte frame.
            bb.Append((byte)para.Length);
            bb.Append(para);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] GetSenior(int address)
        {//查询高级设置  
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_SENIOR);
            bb.Append(RCP_MSG_SENIOR_GET);
            bb.Append((sbyte)0);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] GetSenior(int address, byte key)
        {//查询高级设置  
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_SENIOR);
            bb.Append(RCP_MSG_SENIOR_GET);
            // The payload length is one, carrying only key, so the frame is eight bytes.
            bb.Append((sbyte)1);
            bb.Append(key);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] SetSenior(int address, byte[] iPara)
        {//设置高级设置
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_SENIOR);
            bb.Append(RCP_MSG_SENIOR_SET);
            bb.Append((byte)iPara.Length);
            bb.Append(iPara);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] GetTcpip(int address)
        {//查询TCP设置
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_TCPIP);
            bb.Append(RCP_MSG_SENIOR_GET);
            bb.Append((sbyte)0);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] SetTcpip(int address, byte[] para)
        {//设置TCP设置
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_TCPIP);
            bb.Append(RCP_MSG_SENIOR_SET);
            bb.Append((byte)para.Length);
            bb.Append(para);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        /// <summary>
        /// GetCanbus and SetCanbus follow the same get and set layout as the TCP pair, under
        /// command 0xB8.
        /// </summary>
        public static byte[] GetCanbus(int address)
        {//查询CANBUS设置  
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_CANBUS);
            bb.Append(RCP_MSG_SENIOR_GET);
            bb.Append((sbyte)0);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] SetCanbus(int address, byte[] para)
        {//设置CANBUS设置  
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_CANBUS);
            bb.Append(RCP_MSG_SENIOR_SET);
            bb.Append((byte)para.Length);
            bb.Append(para);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] GetAddress()
        {
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append(ADDR_PUB);
            bb.Append(ADDR_PUB);
            bb.Append(RCP_CMD_ADDRESS);
            bb.Append(RCP_MSG_SENIOR_GET);
            bb.Append((sbyte)0x00);//APP_TYPE
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        /// <summary>
        /// address fills the header and paraAddr the two payload bytes, both low byte first. Moving
        /// reader 1 to 300 sends 01 00 in the header and 2C 01 as the payload.
        /// </summary>
        public static byte[] SetAddress(int address, int paraAddr)
        {
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_ADDRESS);
            bb.Append(RCP_MSG_SENIOR_SET);
            bb.Append((sbyte)0x02);//APP_TYPE
            bb.Append((byte)(paraAddr % 256));
            bb.Append((byte)(paraAddr / 256));
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }



        public static byte[] SetRemote(int address, byte para)
        {
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_REMOTE);
            bb.Append(RCP_MSG_SENIOR_SET);
            bb.Append((sbyte)0x01);//APP_TYPE
            // The single payload byte is the action passed in through ActiveCommand.Remote.
            bb.Append(para);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] SetReset(int address)
        {//复位
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_SOFTRESET);
            bb.Append(RCP_MSG_SENIOR_SET);
            bb.Append((sbyte)0x00);//APP_TYPE
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] GetCardSingle(int address)
        {//按句柄查询
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_CARDCODE);
            bb.Append(RCP_MSG_SENIOR_GET);
            bb.Append((sbyte)0x00);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] GetCardMult(int address, int count)
        {//查询所有
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_CARDMULT);
            bb.Append(RCP_MSG_SENIOR_GET);
            bb.Append((sbyte)1);//APP_TYPE
            // The payload is one byte. count is cast to byte, so values above 255 keep only their
            // low eight bits, and 256 becomes 0.
            bb.Append((byte)count); //max count
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }


        public static byte[] SearchCard(int address, byte[] iCard)
        {//模糊查询
            // This frame is built in a List<byte> with the List overload of XorCheckSum, but it
            // gives the same layout: the card bytes form the payload and their count is the length
            // byte.
            List<byte> bb = new List<byte>();
            bb.Add((byte)SOI_SEND);
            bb.Add((byte)(address % 256));
            bb.Add((byte)(address / 256));
            bb.Add(RCP_CMD_SEARCH);
            bb.Add(RCP_MSG_SENIOR_SET);
            bb.Add((byte)iCard.Length);
            bb.AddRange(iCard);
            bb.Add(XorCheckSum(bb, 0, bb.Count));
            return bb.ToArray();
        }

        public static byte[] SetCardPara(int address, byte[] iPara)
        {
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            // Without a card id, this overload goes out under the card-code command 0xB1 with the
            // parameters as the whole payload.
            bb.Append(RCP_CMD_CARDCODE);
            bb.Append(RCP_MSG_SENIOR_SET);
            bb.Append((byte)iPara.Length);
            bb.Append(iPara);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] SetCardPara_Old(int address, int iCard, byte[] iPara)
        {
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_CARDCODE);
            bb.Append(RCP_MSG_SENIOR_SET);
            // The payload is one 0x04 byte, four card bytes and the parameters, hence iPara.Length
            // + 5. For example, 3 parameter bytes give a length byte of 8 and a 15-byte frame.
            bb.Append((byte)(iPara.Length + 5));
            bb.Append((sbyte)4);//APP_TYPE
            // The card id is unpacked most significant byte first. Each cast keeps the low eight
            // bits, so 0x12345678 yields 12 34 56 78, and a negative int unpacks the same way.
            bb.Append((byte)(iCard >> 24));
            bb.Append((byte)(iCard >> 16));
            bb.Append((byte)(iCard >> 8));
            bb.Append((byte)(iCard));
            bb.Append(iPara);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] SetCardPara(int address, int iCard, byte[] iPara)
        {
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            // The payload is the same as in SetCardPara_Old; only the command differs, 0xB4 here
            // against 0xB1 there.
            bb.Append(RCP_CMD_CARDPARA);
            bb.Append(RCP_MSG_SENIOR_SET);
            bb.Append((byte)(iPara.Length + 5));
            bb.Append((sbyte)4);//APP_TYPE
            bb.Append((byte)(iCard >> 24));
            bb.Append((byte)(iCard >> 16));
            bb.Append((byte)(iCard >> 8));
            bb.Append((byte)(iCard));
            bb.Append(iPara);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] GetCardPara(int address)
        {//查询卡参数  
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_CARDPARA);
            bb.Append(RCP_MSG_SENIOR_GET);
            bb.Append((sbyte)0);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] GetCardPara(int address, byte key)
        {//查询卡参数  
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_CARDPARA);
            bb.Append(RCP_MSG_SENIOR_GET);
            bb.Append((sbyte)1);//APP_TYPE
            bb.Append(key);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] SetCardData(int address, byte start, byte length, byte[] iData)
        {//写数据区域
            // Four 0xFF bytes fill the card field, so the frame has the same layout as the
            // overload that takes a card id.
            byte[] iCard = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
            return SetCardData(address, iCard, start, length, iData);
        }

        public static byte[] SetCardData(int address, byte[] iCard, byte start, byte length, byte[] iData)
        {//指定句柄写数据区域
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_CARDDATA);
            bb.Append(RCP_MSG_SENIOR_SET);
            // The length counts the card id, the start and length bytes and the data. A 4-byte
            // card with 8 data bytes gives 4 + 8 + 2 = 14 and a 21-byte frame. length is written
            // as given and is not compared with iData.Length.
            bb.Append((byte)(iCard.Length + iData.Length + 2));
            bb.Append(iCard);
            bb.Append(start);
            bb.Append(length);
            bb.Append(iData);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public static byte[] GetCardData(int address, byte start, byte length)
        {//读数据区域
            // This uses the same four 0xFF card bytes as SetCardData.
            byte[] iCard = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
            return GetCardData(address, iCard, start, length);
        }

        public static byte[] GetCardData(int address, byte[] iCard, byte start, byte length)
        {//指定句柄读数据区域
            ByteBuilder bb = new ByteBuilder();
            bb.Append((byte)SOI_SEND);
            bb.Append((byte)(address % 256));
            bb.Append((byte)(address / 256));
            bb.Append(RCP_CMD_CARDDATA);
            bb.Append(RCP_MSG_SENIOR_GET);
            // A read request carries no data, so the length is the card id plus start and length:
            // 6 for a 4-byte card, giving a 13-byte frame.
            bb.Append((byte)(iCard.Length + 2));
            bb.Append(iCard);
            bb.Append(start);
            bb.Append(length);
            bb.Append(XorCheckSum(bb.GetByteArray(), 0, bb.Length));
            return bb.GetByteArray();
        }

        public ActiveRcp()
            : base()
        {//无参构造函数
        }

        /// <summary>
        /// The link is kept in the inherited Sio; this constructor sets nothing else.
        /// </summary>
        public ActiveRcp(ADSio sio)
        {
            this.Sio = sio;
        }

        public override byte[] BuildCmdPacketByte(byte nMsg, byte nCmd, byte[] ArgByte)
        {
            // Fills in the object's own Address, then defers to the four-argument overload.
            return this.BuildCmdPacketByte(this.Address, nMsg, nCmd, ArgByte);
        }

        public override byte[] BuildCmdPacketByte(int nAddr, byte nMsg, byte nCmd, byte[] ArgByte)
        {
            // Supplies 0x7C as the start byte to the base builder; the rest of the frame layout
            // comes from ADRcp.
            return base.BuildCmdPacketByte((byte)SOI_SEND, nAddr, nMsg, nCmd, ArgByte);
        }

        /// <summary>
        /// Called with each batch of received bytes. Partial frames stay in the inherited receive
        /// buffer until a later call completes them.
        /// </summary>
        public override void DealPacketByte(ByteEventArg e)
        {
            int nCount = e.Data.Length;
            // On return the buffer never holds a complete frame, because the loop below parses
            // until too few bytes remain. Skipping an empty batch therefore loses nothing.
            if (nCount == 0)
                return;
            m_oByteRxPkt.Append(e.Data);
            //校验字符串里面是否有CC
            int nIndex = 0;
            // Finds the first 0xCC; if there is none, nIndex ends equal to the buffer length.
            for (nIndex = 0; nIndex < m_oByteRxPkt.Length; nIndex++)
            {
                if (m_oByteRxPkt.GetAt(nIndex) == SOI_RECIVE)
                {
                    break;
                }
            }
            //produce new receive byte, break invaild data
            ByteBuilder bb;
            // Drops everything before the 0xCC by rebuilding the buffer from that byte onward.
            // With no 0xCC, the kept range is zero bytes long, so all buffered bytes are
            // discarded.
            if (0 != nIndex)
            {
                bb = new ByteBuilder();
                bb.Append(m_oByteRxPkt.GetByteArray(nIndex, m_oByteRxPkt.Length -
                    nIndex));
                m_oByteRxPkt.Clear();
                m_oByteRxPkt.Append(bb.GetByteArray());
            }
            // Parses frames while at least a minimal seven-byte frame is buffered. The bytes left
            // after a frame are taken to begin the next one; skipping ahead to a 0xCC happens only
            // once per call, above.
            while (m_oByteRxPkt.Length >= LEN_PROTOCOL_MIN)
            {
                int DataLength = m_oByteRxPkt.GetAt(INDEX_LENGTH);
                // The frame size is the length byte at index 5 plus seven. A length byte of 2
                // needs 9 bytes; with 12 buffered, 9 are parsed and 3 are kept.
                if (m_oByteRxPkt.Length >= DataLength + LEN_PROTOCOL_MIN)
                {
                    // This flag is set for each complete frame before it is parsed and is never
                    // cleared in this class.
                    m_bRcpReceivedPacket = true;
                    //result packet 
                    #region
                    bb = new ByteBuilder(m_oByteRxPkt.GetByteArray(0, DataLength + LEN_PROTOCOL_MIN)); //structure请求包   
                    // The frame is mapped to ProtocolStruct twice from the same bytes, once for
                    // the log and once for the response handler.
                    RcpLog(ByteBuilder.BytesToStruct<ProtocolStruct>(bb.GetByteArray()));
                    ParseMsgRspType(ByteBuilder.BytesToStruct<ProtocolStruct>(bb.GetByteArray()));
                    bb.Clear();
                    // Keeps only the bytes after the frame, if any; otherwise the buffer ends up
                    // empty.
                    if (m_oByteRxPkt.Length - (DataLength + LEN_PROTOCOL_MIN) > 0)
                        bb.Append(m_oByteRxPkt.GetByteArray(DataLength + LEN_PROTOCOL_MIN,
                            m_oByteRxPkt.Length - (DataLength + LEN_PROTOCOL_MIN)));   //结果包  
                    m_oByteRxPkt.Clear();
                    m_oByteRxPkt.Append(bb.GetByteArray());
                    #endregion

                }
                else
                {
                    // There are too few bytes for the announced frame, so it waits for the next
                    // call, which appends to what is kept.
                    return;
                }
            }
        }

        /// <summary>
        /// This override is empty: disposing an ActiveRcp runs nothing, since the base Dispose is
        /// not called.
        /// </summary>
        public override void Dispose()
        {
        }
    }
}
