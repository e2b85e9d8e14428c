/*
 * Holds the byte values for this reader protocol's frames. These are a broadcast address, two
 * length values and the start byte for sent frames and for received frames. It also holds the
 * function codes for ISO6B and EPC tag operations, parameter identifiers, and query and set
 * command bytes. There is no state or logic.
 */
namespace SOLRINIX.Device.Reader.Comm.P30
{
    /// <summary>
    /// Contains only const members, which are compile-time values inlined wherever they are
    /// referenced.
    /// </summary>
    public class PConstClass
    {

        #region 公共常量

        //地址标识符,SOI标识符,长度标识符均为公共常量
        public const byte ADDR_PUB = 0xFF;
        public const int LEN_SIX = 6;
        public const int LEN_SEVEN = 7;
        /// <summary>
        /// 124 is 0x7C.
        /// </summary>
        public const int SOI_SEND = 124;//发送数据帧的SOI
        /// <summary>
        /// 204 is 0xCC, so received frames start differently from sent ones.
        /// </summary>
        public const int SOI_RECIVE = 204;//接收数据帧的SOI

        #endregion


        #region 功能常量

        //ISO6B功能码
        public const byte ISO6B_IDEN = 0x01;
        /// <summary>
        /// Each of these four codes is its EPC counterpart minus 0x10, for example 0x12 - 0x10 =
        /// 0x02. The identify codes (0x01 and 0x10) do not follow this pattern.
        /// </summary>
        public const int ISO6B_RW = 0x02;
        public const int ISO6B_LOCK = 0x04;
        public const int ISO6B_UNLOCK = 0x05;
        public const int ISO6B_KILL = 0x06;

        //EPC功能码
        public const byte EPC_IDEN = 0x10;
        public const byte EPC_MULT = 0x11;
        public const int EPC_RW = 0x12;
        public const int EPC_LOCK = 0x14;
        public const int EPC_UNLOCK = 0x15;
        public const int EPC_KILL = 0x16;
        /// <summary>
        /// This code has the same value as SENIOR_GET, so the two cannot be told apart by value
        /// alone.
        /// </summary>
        public const int EPC_APPOINT = 0x22;

        //参数功能码
        public const byte PARA = 0x81;

        //CAN参数
        public const byte CANBUS = 0xB8;//CANBUS标识符

        //TCP参数
        public const byte TCPIP = 0xB9;  //TCPIP标识符

        //同步串口参数
        public const byte SYRIS = 0xBA;

        //远端地址参数
        public const byte REMOTE = 0xBB;//远端的标识符

        //信息标识符
        public const byte INFO = 0x82;

        //时间标识符
        public const byte TIME = 0x83;

        //加密标识符
        public const byte SECRET = 0x30;

        //返空卡标志
        public const byte OUTCARD = 0x31;

        //同步串口清零标识符
        public const byte INITSYRIS = 0x8D;

        //复位标识符
        public const byte SOFTRESET = 0x8F;

        //usb供电
        public const byte USBPOWER = 0xBC;
        //读取供电参数
        public const byte USBPARA = 0xBD;

        //查询命令
        public const byte COMM_GET = 0x32;

        //设置命令
        public const byte COMM_SET = 0x31;

        //高级指令查询命令
        public const byte SENIOR_GET = 0x22;

        //高级指令设置命令
        public const byte SENIOR_SET = 0x21;
        #endregion

    }
}
