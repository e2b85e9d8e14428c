/*
 * Frames commands for a Phychips-based reader and reassembles its replies from a byte stream.
 * Outgoing packets get preamble 0x7C and are assembled by the base builder from an address, type,
 * command code and argument bytes; both overloads end in the same base call, the shorter one
 * supplying the inherited Address. Incoming chunks passed to DealPacketByte accumulate in the
 * inherited m_oByteRxPkt buffer, which carries partial frames from one call to the next. Each
 * frame that starts with 0xCC and passes its XOR check is logged, handed to ParseMsgRspType and
 * removed, while leftover bytes wait for more data.
 */
namespace SOLRINIX.Device.Reader.Phychips
{
    #region using

    using System;
    using SOLRINIX.Device.Reader;
    using SOLRINIX.Device.Reader.Passive;
    #endregion

    /// <summary>
    /// Phychips芯片的读写器协议命令类
    /// </summary>
    public class PhychipsRcp : ADRcp
    {
        #region public

        /// <summary>
        /// Frame layout by byte offset: preamble at 0, address in bytes 1 and 2 (the code byte
        /// starts at 3), then code, type and payload length, with the payload from 6 and one
        /// checksum byte directly after it.
        /// </summary>
        public const byte INDEX_PREAMBLE = 0;
        public const byte INDEX_ADDRESS = 1;
        public const byte INDEX_CODE = 3;
        public const byte INDEX_TYPE = 4;
        public const byte INDEX_LENGTH = 5;
        public const byte INDEX_PAYLOAD = 6;

        /// <summary>
        /// No end-mark byte is counted, so the shortest frame is the 6 header bytes plus the
        /// checksum: LEN_PROTOCOL_MIN = 1 + 6 = 7, a frame with an empty payload.
        /// </summary>
        public const byte LEN_ENDMARK = 0;
        public const byte LEN_CHECKSUM = 1;
        public const byte LEN_PROTOCOL_MIN = LEN_CHECKSUM + INDEX_PAYLOAD;

        /// <summary>
        /// Frames built by this class begin with PREAMBLE, while DealPacketByte only synchronizes
        /// on PREAMBLE_UP, so a received frame must begin with 0xCC.
        /// </summary>
        public const byte PREAMBLE = 0x7C;
        public const byte PREAMBLE_UP = 0xCC;
        public const byte ENDMARK = 0x7E;
        
        // tx
        /// <summary>
        /// Control commands for Reader
        /// </summary>
        public const byte HEADER_CMD = 0x00;		
        public const byte RCP_MSG_CMD = 0x00;
        public const byte RCP_MSG_RSP = 0x01;		
        /// <summary>
        /// How Tag response to transmitted command(unsolicited)
        /// </summary>
        public const byte RCP_MSG_NOTI = 0x02;
        public const byte RCP_MSG_TEST = 0x03;
        public const byte RCP_MSG_CAP = 0x04;		
        public const byte RCP_MSG_AUTO = 0x05;
        
        //read/write/lock 
        public const byte RCP_MSG_SET = 0x31;
        public const byte RCP_MSG_GET = 0x32;
        
        /// <summary>
        /// Command invalid
        /// </summary>
        public const byte RCP_CMD_INVALID = 0x00;
        public const byte RCP_CMD_CTL_RD_PWR = 0x01;
        public const byte RCP_CMD_CTL_RD_CON = 0x02;
        public const byte RCP_CMD_GET_RD_INF = 0x03;
        public const byte RCP_CMD_GET_SIG_ST = 0x04;
        public const byte RCP_CMD_SET_SIG_ST = 0x05;
        public const byte RCP_CMD_GET_REGION = 0x06;
        public const byte RCP_CMD_SET_REGION = 0x07;
        public const byte RCP_CMD_CTL_RESET = 0x08;
        public const byte RCP_CMD_GET_CH = 0x11;
        public const byte RCP_CMD_SET_CH = 0x12;
        public const byte RCP_CMD_GET_FH_LBT = 0x13;
        public const byte RCP_CMD_SET_FH_LBT = 0x14;
        public const byte RCP_CMD_GET_TX_PWR = 0x15;
        public const byte RCP_CMD_SET_TX_PWR = 0x16;
        public const byte RCP_CMD_SET_CW = 0x17;
        public const byte RCP_CMD_GET_C_SEL_PARM = 0x0B;
        public const byte RCP_CMD_SET_C_SEL_PARM = 0x0C;
        public const byte RCP_CMD_GET_C_QRY_PARM = 0x0D;
        public const byte RCP_CMD_SET_C_QRY_PARM = 0x0E;
        public const byte RCP_CMD_GET_AT_RD_PARM = 0x0F;
        public const byte RCP_CMD_SET_AT_RD_PARM = 0x10;
        public const byte RCP_CMD_SET_INV_MODE = 0x12; //Single, Multiple or PC mode
        public const byte RCP_CMD_VENDOR_SPECIFIC_02 = 0x13;  
        public const byte RCP_CMD_VENDOR_SPECIFIC_03 = 0x14;
        public const byte RCP_CMD_VENDOR_SPECIFIC_04 = 0x15;
        public const byte RCP_CMD_VENDOR_SPECIFIC_05 = 0x16;
        public const byte RCP_CMD_READ_C_UII = 0x22;
        public const byte RCP_CMD_READ_C_USR_DT = 0x24;
        public const byte RCP_CMD_READ_C_ENTIRE = 0x26;
        public const byte RCP_CMD_STRT_AUTO_READ = 0x27; //Start AutoReading on the air. 
        public const byte RCP_CMD_STOP_AUTO_READ = 0x28; //Stop AutoReading on the air.
        public const byte RCP_CMD_READ_C_DT = 0x29;
        public const byte RCP_CMD_GET_HOPPING_TBL = 0x30;
        public const byte RCP_CMD_SET_HOPPING_TBL = 0x31;
        public const byte RCP_CMD_GET_MODULATION = 0x32;
        public const byte RCP_CMD_SET_MODULATION = 0x33;
        public const byte RCP_CMD_GET_ANTICOL_MODE = 0x34;
        public const byte RCP_CMD_SET_ANTICOL_MODE = 0x35;
        public const byte RCP_CMD_STRT_AUTO_READ_EX = 0x36;
        public const byte RCP_CMD_STOP_AUTO_READ_EX = 0x37;
        public const byte RCP_CMD_WRIT_C_DT = 0x46;
        public const byte RCP_CMD_BLOCKWRITE_C_DT = 0x47;
        public const byte RCP_CMD_BLOCKERASE_C_DT = 0x48;
        public const byte RCP_CMD_NXP_READPROTECT = 0x52;
        public const byte RCP_CMD_NXP_RESET_READPROTECT = 0x53;
        public const byte RCP_CMD_NXP_CHANGE_EAS = 0x54;
        public const byte RCP_CMD_NXP_EAS_ALARM = 0x55;
        public const byte RCP_CMD_NXP_CALIBRATE = 0x56;
        public const byte RCP_CMD_KILL_RECOM_C = 0x65;
        public const byte RCP_CMD_LOCK_C = 0x82;
        public const byte RCP_CMD_PERMALOCK_C = 0x83;
        public const byte RCP_CMD_SET_DOWNLOAD = 0xB1;
        public const byte RCP_CMD_SET_DUMP = 0xB3;
        public const byte RCP_CMD_SET_MODEM92_REG = 0x8D;// Set register value of modem IC
        public const byte RCP_CMD_GET_MODEM92_REG = 0x8E; // Get register value of modem IC
        public const byte RCP_CMD_GET_LAST_RST = 0xA1; // Reason of reset
        public const byte RCP_CMD_STRT_TEST_MOD = 0xA2;// Start Test Mode 
        public const byte RCP_CMD_STOP_TEST_MOD = 0xA3; // Stop Test Mode 
        public const byte RCP_CMD_STRT_RX_TEST = 0xA4; // Start RX Test
        public const byte RCP_CMD_STOP_RX_TEST = 0xA5; // Stop RX Test
        public const byte RCP_CMD_SET_MODEM_REG = 0xA6; // Set HDLM(Modem) Reg.
        public const byte RCP_CMD_SET_RF_REG = 0xA7; // Set HDLM(RF) Reg.
        public const byte RCP_CMD_GET_MODEM_REG = 0xA8; // Get HDLM(Modem) Reg.
        public const byte RCP_CMD_GET_RF_REG = 0xA9; // Get HDLM(RF) Reg.
        public const byte RCP_CMD_SET_ANT_PATH = 0xB4; // Set Antenna path
        public const byte RCP_GET_TEMPERATURE = 0xB7;
        public const byte RCP_CMD_SET_TX_OFFSET = 0xB8; // Set TX power offset
        public const byte RCP_CMD_SET_MOD_DEPTH = 0xBC; // Set ReaderToTag modulation depth
        public const byte RCP_CMD_SET_MODULE_TABLE = 0xBD;  //Set MCU Internal Para
        public const byte RCP_CMD_SET_DELI = 0xBE;
        public const byte RCP_CMD_SET_MOD_BLF = 0xBF; // Set modulation blf
        public const byte RCP_CMD_GET_RX_GAIN = 0xC0; // Get RF RX gain table index & Gain value
        public const byte RCP_CMD_SET_RX_GAIN = 0xC1; // Set RF RX gain table index
        public const byte RCP_CMD_GET_RSSI = 0xC5; // Get RSSI value
        public const byte RCP_CMD_SCAN_RSSI = 0xC6; // Scan RSSI for Dwell time
        public const byte RCP_SET_INT_PARAM = 0xD0;
        public const byte RCP_UPDATE_FLASH = 0xD2;
        public const byte RCP_ERASE_FLASH = 0xD3;

        public const byte RCP_GET_REGISTRY_ITEM = 0xD4; // Get registry item
        public const byte RCP_SET_REGISTRY_ITEM = 0xD5; // Set registry item

        public const byte RCP_GET_MSG_BUF_CNT = 0xD8;
        public const byte RCP_SET_LT = 0xDA;
        public const byte RCP_CMD_MODEM_SINGLEREAD = 0xE2;
        public const byte RCP_CMD_NACK = 0xFF; // Protocol error

        public const byte RCP_TEST_MODEM_RX = 0x01;
        public const byte RCP_TEST_SEL_REP = 0x02;
        public const byte RCP_TEST_MODEM_SEL_REP_E = 0x03;
        public const byte RCP_TEST_QRY_REP = 0x04;
        public const byte RCP_TEST_QRYREP_REP = 0x05;
        public const byte RCP_TEST_EPC_SEL = 0x20;
        public const byte RCP_TEST_EPC_SELQRY = 0x21;
        public const byte RCP_TEST_EPC_QRYACK = 0x22;
        public const byte RCP_TEST_EPC_QRYQRYREP = 0x23;
        public const byte RCP_TEST_PKT_CAPTURE = 0x10;
        public const byte RCP_TEST_PKT_CAP_ACK = 0x11;
        public const byte RCP_TEST_PKT_CAP_UII = 0x12;
        public const byte RCP_CMD_INFO = 0x82;
        // 远距离 读卡命令---全局   客户自有协议
        public const byte RCP_CMD_AD_REMOTE = 0xBB;
        public const byte RCP_CMD_AD_CUSTOM = 0xE1;
        public const byte RCP_CMD_AD_ADDR = 0xE2; //读卡使用只具体地址卡，写配置使用多地址
        public const byte RCP_CMD_AD_OUTCARD = 0xE3;
        public const byte RCP_CMD_AD_IOOUT = 0xE4;
        public const byte RCP_CMD_WIFI_DOWNLOAD = 0xE7;
        public const byte RCP_CMD_WIFI_PUB = 0xE8;
        public const byte RCP_CMD_WIFI_STA = 0xE9;
        public const byte RCP_CMD_WIFI_AP = 0xEA;
        public const byte RCP_CMD_SET_LED = 0xEE;     
        #endregion
        #region enum

        /// <summary>
        /// Backed by byte, so each member converts to a single byte; the values jump from 0x04 to
        /// 0xA0.
        /// </summary>
        public enum InfoType : byte
        {
            RDR_MODEL = 0x00,			
		    RDR_SN = 0x01,			
		    RDR_MANFACT = 0x02,		
		    RDR_FREQ = 0x03,			
		    RDR_TAG_TYPE = 0x04,		
		    RDR_FW_TIME = 0xA0,		
		    RDR_CHIP_VER = 0xA1			
        }
        #endregion

        #region 构造方法

        /// <summary>
        /// 默认构造方法
        /// </summary>
        public PhychipsRcp()
        {
        }
        /// <summary>
        /// 使用数据收发对象构造协议命令对象
        /// </summary>
        /// <param name="sio">数据收发对象</param>
        public PhychipsRcp(ADSio sio)
        {
            // Only this overload sets Sio; the parameterless constructor leaves it as the base
            // class initializes it.
            this.Sio = sio;
        }
        #endregion

        #region method
        /// <summary>
        /// 根据功能号确定发送协议数据包，
        /// </summary>
        /// <param name="nType">协议包的类型</param>
        /// <param name="nCmd">协议包的命令</param>
        /// <param name="ArgByte">发送的数据字节数组</param>
        /// <returns></returns>
        public override byte[] BuildCmdPacketByte(byte nType, byte nCmd, byte[] ArgByte)
        {
            // Uses the inherited Address, so callers that pass no address get this instance's
            // current one.
            return BuildCmdPacketByte(Address, nType, nCmd, ArgByte);
        }
        /// <summary>
        /// 根据功能号确定发送协议数据包，
        /// </summary>
        /// <param name="nAddr">协议包的地址</param>
        /// <param name="nType">协议包的类型</param>
        /// <param name="nCmd">协议包的命令</param>
        /// <param name="ArgByte">发送的数据字节数组</param>
        /// <returns></returns>
        public override byte[] BuildCmdPacketByte(int nAddr, byte nType, byte nCmd, byte[] ArgByte)
        {
            // Every frame built by this class passes through here and receives PREAMBLE (0x7C) as
            // its first byte; the rest of the frame is assembled by the base builder.
            return base.BuildCmdPacketByte(PhychipsRcp.PREAMBLE, nAddr, nType, nCmd, ArgByte);
        }
        /// <summary>
        /// 处理从读写器获得的数据
        /// </summary>
        /// <param name="e">接收读写器发送过来的数据</param>
        public override void DealPacketByte(ByteEventArg e)
        {
            // An empty chunk returns before logging, so it neither logs nor disturbs a partly
            // received frame in the buffer.
            int nLen = e.Data.Length;
            if (0 == nLen)
                return;
            //log
            RcpLogAscii(e.Data);
            //保存数据
            m_oByteRxPkt.Append(e.Data);
            // Finds the first 0xCC; if none is present, nIndex ends equal to the buffer length.
            int nIndex = 0;
            for (nIndex = 0; nIndex < m_oByteRxPkt.Length; nIndex++)
            {
                if (PREAMBLE_UP == m_oByteRxPkt.GetAt(nIndex))
                    break;
            }
            //除去前面数据
            if (0 != nIndex)
            {
                // Rebuilds the buffer so it starts at the preamble. With no preamble, the
                // remainder taken is zero bytes long and the buffer ends empty. This step is
                // skipped when the buffer already starts with 0xCC.
                ByteBuilder tmp = new ByteBuilder();
                tmp.Append(m_oByteRxPkt.GetByteArray(nIndex, m_oByteRxPkt.Length - nIndex));
                m_oByteRxPkt.Clear();
                m_oByteRxPkt.Append(tmp.GetByteArray());
            }
            //处理报文
            while (PhychipsRcp.LEN_PROTOCOL_MIN <= m_oByteRxPkt.Length)
            {
                //接受中
                int nPayloadLen = m_oByteRxPkt.GetAt(INDEX_LENGTH);
                //如果接收到最小长度的数据
                if (PhychipsRcp.LEN_PROTOCOL_MIN + nPayloadLen <= m_oByteRxPkt.Length)
                {
                    //正确性校验
                    if (m_oByteRxPkt.GetAt(INDEX_PAYLOAD + nPayloadLen) ==
                        ByteBuilder.XOR(m_oByteRxPkt.GetByteArray(), 0, INDEX_PAYLOAD + nPayloadLen))
                    {
                        // Reached when the byte after the payload equals ByteBuilder.XOR over the
                        // buffer from 0 for 6 + length bytes; for example, a payload length of 3
                        // compares index 9 against bytes 0 to 8. The flag is set for each frame
                        // that passes.
                        m_bRcpReceivedPacket = true;
                        // Copies exactly one frame: 7 + payload length bytes, so 10 bytes when the
                        // length field is 3.
                        ByteBuilder rcp = new ByteBuilder(m_oByteRxPkt.GetByteArray(0, PhychipsRcp.LEN_PROTOCOL_MIN + nPayloadLen));
                        // Frames whose code byte is RCP_CMD_SET_DOWNLOAD (0xB1) are not logged,
                        // but they still reach ParseMsgRspType.
                        if (m_oByteRxPkt.GetAt(INDEX_CODE) != RCP_CMD_SET_DOWNLOAD)
                            RcpLog(ByteBuilder.BytesToStruct<ProtocolStruct>(rcp.GetByteArray()));
                        // Dispatches the frame as a ProtocolStruct; this runs inside
                        // DealPacketByte, before the frame is removed from the buffer.
                        ParseMsgRspType(ByteBuilder.BytesToStruct<ProtocolStruct>(rcp.GetByteArray()));
                        rcp.Clear();
                        // Keeps whatever follows this frame. For example, 15 buffered bytes with a
                        // 10-byte frame leave 5 bytes, which the loop then tries as the next frame
                        // from their first byte.
                        if (m_oByteRxPkt.Length - (PhychipsRcp.LEN_PROTOCOL_MIN + nPayloadLen) > 0)
                            rcp.Append(m_oByteRxPkt.GetByteArray(LEN_PROTOCOL_MIN + nPayloadLen, m_oByteRxPkt.Length - (LEN_PROTOCOL_MIN + nPayloadLen)));
                        m_oByteRxPkt.Clear();
                        m_oByteRxPkt.Append(rcp.GetByteArray());
                    }
                    else
                    {
                        // The checksum failed: at least the first byte is dropped, and the search
                        // moves to the next 0xCC, so every pass shortens the buffer. If no other
                        // 0xCC exists, nNext reaches the length, the buffer empties and the loop
                        // ends.
                        int nNext = 1;
                        while (nNext < m_oByteRxPkt.Length && PREAMBLE_UP != m_oByteRxPkt.GetAt(nNext)) nNext++;
                        ByteBuilder rest = new ByteBuilder(m_oByteRxPkt.GetByteArray(nNext, m_oByteRxPkt.Length - nNext));
                        m_oByteRxPkt.Clear();
                        m_oByteRxPkt.Append(rest.GetByteArray());
                    }
                }
                else
                {
                    // A header is present but the whole frame is not; the bytes stay buffered
                    // until a later DealPacketByte call appends the rest.
                    return;
                }
            }
        }
        /// <summary>
        /// 释放所占有资源
        /// </summary>
        public override void Dispose()
        {

        }

        #endregion

    }
}
