/*
 * Constants shared by the P20 frame builder: start bytes, base frame sizes, fixed addresses and
 * command codes, inherited by PCommand.
 */
namespace SOLRINIX.Device.Reader.Comm.P20
{
    public class PConstClass
    {
        public const int ADDR_PUB = 0xFFFF;//广播地址
        public const int LEN_SIX = 6;
        /// <summary>
        /// The base size to which PCommand adds payload lengths when it allocates frames.
        /// </summary>
        public const int LEN_SEVEN = 7;
        public const int SOI_SEND = 0x7C;
        public const int SOI_RECIVE = 0xCC;
        /// <summary>
        /// Each command code is the frame's command byte and class byte read as one 16-bit value
        /// with the command byte low; for example, GET_6B 0x0702 matches the 02 07 that Read6B
        /// sends.
        /// </summary>
        public const int IDEN_6B = 0x0701;//ISO18000-6B 自动识别
        public const int GET_6B = 0x0702;//ISO18000-6B 按地址读
        public const int SET_6B = 0x0703;//ISO18000-6B 按地址写
        public const int IDEN_6C = 0x0801;//ISO18000-6C 自动识别
        public const int IDEN_6C_Mult = 0x0811;//ISO18000-6C 批量识别
        public const int GET_6C = 0x0802;//ISO18000-6C 按地址读
        public const int SET_6C = 0x0803;//ISO18000-6C 按地址写
        public const int SET_PARA = 0x3081;//设置参数
        public const int GET_PARA = 0x3082;//查询参数
        public const int SOI_RCV_INFO = 0x0A;
        public const int ADDR_INFO = 0xBBAA;
        public const int SET_ADDR = 0x708C;
        public const int GET_INFO = 0x2080;
        public const int SET_GPO = 0x2087;
        /// <summary>
        /// 0x2110 matches the 10 21 that SetConverter sends, and GET_CONVERT matches GetConverter's
        /// 10 22.
        /// </summary>
        public const int SET_CONVERT = 0x2110;
        public const int GET_CONVERT = 0x2210;
    }
}
