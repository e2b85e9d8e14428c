namespace SOLRINIX.Device.Reader.Comm.A20
{
    public class AConstClass
    {
        public const byte ADDR_PUB = 0xff;
        public const int LEN_SIX = 6;
        public const int LEN_SEVEN = 7;

        public const int SOI_SEND = 0x7C;
        public const int SOI_RECIVE = 0xCC;

        /// <summary>
        /// 设备基本信息
        /// </summary>
        public const byte BASEINFO = 0xB0;

        /// <summary>
        /// 设备地址
        /// </summary>
        public const byte ADDRESS = 0xB3;
        /// <summary>
        /// 设备参数信息
        /// </summary>
        public const byte PARA = 0x80;
        /// <summary>
        /// 设备配置信息
        /// </summary>
        public const byte SENIOR = 0xB5;
        /// <summary>
        /// 精确寻卡
        /// </summary>
        public const byte SEARCH = 0xA2;
        /// <summary>
        /// 卡片数据转发
        /// </summary>
        public const byte FORWARD = 0xA3;
        /// <summary>
        /// 卡片数据读写
        /// </summary>
        public const byte CARDDATA = 0xA4;
        /// <summary>
        /// CANBUS设置
        /// </summary>
        public const byte CANBUS = 0xB8;
        /// <summary>
        /// TCP/IP设置
        /// </summary>
        public const byte TCPIP = 0xB9;
        /// <summary>
        /// 设置SYRIS系统
        /// </summary>
        public const byte SYRIS = 0xBA;
        /// <summary>
        /// 设置数据转换模块
        /// </summary>
        public const byte CONVENT = 0x10;
        /// <summary>
        /// 设置炫彩灯模式
        /// </summary>
        public const byte REMOTE = 0xC0;
        /// <summary>
        /// SYRIS系统初始化
        /// </summary>
        public const byte INITSYRIS = 0x8D;
        /// <summary>
        /// 软复位
        /// </summary>
        public const byte SOFTRESET = 0x8F;
        /// <summary>
        /// 单张卡片读取数据
        /// </summary>
        public const byte CARDCODE = 0xB1;
        /// <summary>
        /// 多张卡片读取数据
        /// </summary>
        public const byte CARDMULT = 0xB2;
        /// <summary>
        /// 卡片读取
        /// </summary>
        public const byte CARDPARA = 0xB4;

        public const byte AUTO_GET = 0x33;
        public const byte COMM_GET = 0x22;
        public const byte COMM_SET = 0x21;

        public AConstClass()
        {
        }
    }
}
