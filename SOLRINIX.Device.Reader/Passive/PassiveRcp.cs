using System.Collections.Generic;

namespace SOLRINIX.Device.Reader.Passive
{
    public class PassiveRcp : ADRcp
    {
        public const byte PREAMBLE = 0x7C;				// 帧头定义
        public const byte PREAMBLE_UP = 0xCC;			// 上位定义


        #region Field

        /// <summary>
        /// 帧头 0x7C
        /// </summary>
        public const byte INDEX_PREAMBLE = 0x00;

        /// <summary>
        /// 设备唯一地址
        /// </summary>
        public const byte INDEX_ADDRESS = 0x01;

        /// <summary>
        /// 该命令命令字段的位置
        /// </summary>
        public const byte INDEX_CODE = 0x03;

        /// <summary>
        /// 该命令类型字段的位置
        /// </summary>
        public const byte INDEX_TYPE = 0x04;

        /// <summary>
        /// 数据区长度字段的位置
        /// </summary>
        public const byte INDEX_LENGTH = 0x05;

        /// <summary>
        /// 数据区开始值
        /// </summary>
        public const byte INDEX_PAYLOAD = 0x06;

        /// <summary>
        /// 结束0x00
        /// </summary>
        public const byte LEN_ENDMARK = 0x00;

        /// <summary>
        /// 校验长度
        /// </summary>
        public const byte LEN_CHECKSUM = 0x01;

        /// <summary>
        /// 协议最少的长度位7字节，在没有校验数据时结束的0为连续2个字节
        /// </summary>
        public const byte LEN_PROTOCOL_MIN = 0x07;

        /// <summary>
        /// 地址公用
        /// </summary>
        public const byte ADDR_PUB = 0xFF;

        /// <summary>
        /// 协议-Len=6
        /// </summary>
        public const int LEN_SIX = 0x06;

        /// <summary>
        /// 协议-Len=7
        /// </summary>
        public const int LEN_SEVEN = 0x07;

        #endregion

        /// <summary>
        /// 发送头标志
        /// </summary>
        public const int SOI_SEND = 0x7C;                // 读写器发送

        /// <summary>
        /// 接收报文头标志
        /// </summary>
        public const int SOI_RECIVE = 0xCC;

        // 注意所有设置值必须在反馈范围
        /// <summary>
        /// ISO6B识别标签
        /// </summary>
        public const byte RCP_CMD_ISO6B_IDEN = 0x01;

        /// <summary>
        /// ISO6B读写数据
        /// </summary>
        public const int RCP_CMD_ISO6B_RW = 0x02;

        /// <summary>
        /// ISO6B锁定标签
        /// </summary>
        public const int RCP_CMD_ISO6B_LOCK = 0x04;

        /// <summary>
        /// ISO6B解锁标签
        /// </summary>
        public const int RCP_CMD_ISO6B_UNLOCK = 0x05;

        /// <summary>
        /// ISO6B销毁标签
        /// </summary>
        public const int RCP_CMD_ISO6B_KILL = 0x06;


        /// <summary>
        /// ISO6C识别标签
        /// </summary>
        public const byte RCP_CMD_EPC_IDEN = 0x10;

        /// <summary>
        /// ISO6C多标签识别
        /// </summary>
        public const byte RCP_CMD_EPC_MULT = 0x11;

        /// <summary>
        /// ISO6C读写数据
        /// </summary>
        public const int RCP_CMD_EPC_RW = 0x12;

        /// <summary>
        /// ISO6C锁定标签
        /// </summary>
        public const int RCP_CMD_EPC_LOCK = 0x14;

        /// <summary>
        /// ISO6C解锁标签
        /// </summary>
        public const int RCP_CMD_EPC_UNLOCK = 0x15;

        /// <summary>
        /// ISO6C销毁标签
        /// </summary>
        public const int RCP_CMD_EPC_KILL = 0x16;

        /// <summary>
        /// ISO6C指定识别
        /// </summary>
        public const int RCP_CMD_EPC_APPOINT = 0x22;


        /// <summary>
        /// 配置模式
        /// </summary>
        public const byte RCP_CMD_PARA = 0x81;

        /// <summary>
        /// 同步CAN BUS参数
        /// </summary>
        public const byte RCP_CMD_CANBUS = 0xB8;
        //20081101

        /// <summary>
        /// 同步IP参数命令词
        /// </summary>
        public const byte RCP_CMD_TCPIP = 0xB9;

        /// <summary>
        /// 同步国电模式参数
        /// </summary>
        public const byte RCP_CMD_SYRIS = 0xBA;

        /// <summary>
        /// 遥控
        /// </summary>
        public const byte RCP_CMD_REMOTE = 0xBB;

        /// <summary>
        /// 读写器信息
        /// </summary>
        public const byte RCP_CMD_INFO = 0x82;

        /// <summary>
        /// 设置读写器时间
        /// </summary>
        public const byte RCP_CMD_TIME = 0x83;


        /// <summary>
        /// 加密
        /// </summary>
        public const byte RCP_CMD_SECRET = 0x30;

        /// <summary>
        /// 外设运行
        /// </summary>
        public const byte RCP_CMD_OUTCARD = 0x31;


        /// <summary>
        /// 同步国电模式参数
        /// </summary>
        public const byte RCP_CMD_INITSYRIS = 0x8D;

        /// <summary>
        /// 软复位
        /// </summary>
        public const byte RCP_CMD_SOFTRESET = 0x8F;


        #region 20110505
        /// <summary>
        /// 设置读写器USB电源
        /// </summary>
        public const byte RCP_CMD_USBPOWER = 0xBC;

        /// <summary>
        /// 设置读写器USB参数
        /// </summary>
        public const byte RCP_CMD_USBPARA = 0xBD;
        #endregion


        #region
        /// <summary>
        /// 读写器WIFI
        /// </summary>
        public const byte RCP_CMD_WIFI_DOWNLOAD = 0xE7;

        /// <summary>
        /// 读写器WIFI
        /// </summary>
        public const byte RCP_CMD_WIFI_PUB = 0xE8;

        /// <summary>
        /// 读写器WIFI
        /// </summary>
        public const byte RCP_CMD_WIFI_STA = 0xE9;

        /// <summary>
        /// 读写器WIFI
        /// </summary>
        public const byte RCP_CMD_WIFI_AP = 0xEA;
        #endregion


        /// <summary>
        /// 读命令类型
        /// </summary>
        public const byte RCP_MSG_GET = 0x32;

        /// <summary>
        /// 写命令类型
        /// </summary>
        public const byte RCP_MSG_SET = 0x31;

        /// <summary>
        /// 高级读命令类型
        /// </summary>
        public const byte RCP_MSG_SENIOR_GET = 0x22;

        /// <summary>
        /// 高级写命令类型
        /// </summary>
        public const byte RCP_MSG_SENIOR_SET = 0x21;


        /// <summary>
        /// 异或校验
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="start"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static byte XorCheckSum(byte[] buff, int start, int len)
        {
            return ByteBuilder.XOR(buff, start, len);
        }

        /// <summary>
        /// 异或校验
        /// </summary>
        /// <param name="buff"></param>
        /// <param name="start"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public static byte XorCheckSum(List<byte> buff, int start, int len)
        {
            return ByteBuilder.XOR(buff, start, len);
        }


        #region Prama

        /// <summary>
        /// 读取读写器信息
        /// </summary>
        /// <returns></returns>
        public static byte[] GetInformation()
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);                   // 帧头
            bytes.Append((ushort)0xFFFF);                           // 地址
            bytes.Append(RCP_CMD_INFO);                  // 命令字
            bytes.Append(RCP_MSG_GET);                  // 类型

            bytes.Append((sbyte)0x00);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));
            return bytes.GetByteArray();
        }

        /// <summary>
        /// 读取配置信息
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] GetConfig(int address)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_PARA);					// 命令字
            bytes.Append(RCP_MSG_GET);					// 类型
            bytes.Append((sbyte)0x00);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();
        }


        /// <summary>
        /// 设置配置信息
        /// </summary>
        /// <param name="address"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        public static byte[] SetConfig(int address, byte[] para)
        {

            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_PARA);					// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((byte)para.Length);
            bytes.Append(para);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();

        }

        //20081101
        /// <summary>
        /// 读取IP协议参数
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] GetTcpip(int address)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_TCPIP);					// 命令字
            bytes.Append(RCP_MSG_SENIOR_GET);					// 类型
            bytes.Append((sbyte)0x00);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();
        }

        /// <summary>
        /// 设置IP协议参数
        /// </summary>
        /// <param name="address"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        public static byte[] SetTcpip(int address, byte[] para)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_TCPIP);					// 命令字
            bytes.Append(RCP_MSG_SENIOR_SET);					// 类型

            bytes.Append((byte)para.Length);
            bytes.Append(para);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();

        }

        /// <summary>
        /// 读取CAN RBUS参数
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] GetCanbus(int address)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_CANBUS);					// 命令字
            bytes.Append(RCP_MSG_SENIOR_GET);					// 类型
            bytes.Append((sbyte)0x00);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();
        }

        /// <summary>
        /// 设置CAN BUS参数
        /// </summary>
        /// <param name="address"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        public static byte[] SetCanbus(int address, byte[] para)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_CANBUS);					// 命令字
            bytes.Append(RCP_MSG_SENIOR_SET);					// 类型

            bytes.Append((byte)para.Length);
            bytes.Append(para);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();

        }

        /// <summary>
        /// 读取国电参数
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] GetSyris(int address)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_SYRIS);					// 命令字
            bytes.Append(RCP_MSG_SENIOR_GET);					// 类型
            bytes.Append((sbyte)0x00);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();
        }

        /// <summary>
        /// 设置国电参数
        /// </summary>
        /// <param name="address"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        public static byte[] SetSyris(int address, byte[] para)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_SYRIS);					// 命令字
            bytes.Append(RCP_MSG_SENIOR_SET);					// 类型

            bytes.Append((byte)para.Length);
            bytes.Append(para);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();

        }

        /// <summary>
        /// EPC6C识别标签
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] Identify6C(int address)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_EPC_IDEN);					// 命令字
            bytes.Append(RCP_MSG_GET);						// 类型

            bytes.Append((sbyte)0x00);


            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));


            return bytes.GetByteArray();

        }

        /// <summary>
        /// 读取标签数据
        /// </summary>
        /// <param name="address"></param>
        /// <param name="mem"></param>
        /// <param name="state"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] Read6C(int address, byte mem, byte state, byte length)
        {

            int len = length % 2 > 0 ? length / 2 + 1 : length / 2;

            ByteBuilder bytes = new ByteBuilder();
            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append((sbyte)RCP_CMD_EPC_RW);					// 命令字
            bytes.Append(RCP_MSG_GET);					// 类型

            bytes.Append((byte)0x03);						// 长度
            bytes.Append(mem);								// 存储区
            bytes.Append(state);							// 起始地址
            bytes.Append((byte)len);							// 长度

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));


            return bytes.GetByteArray();

        }

        /// <summary>
        /// 写写标签数据
        /// </summary>
        /// <param name="address"></param>
        /// <param name="mem"></param>
        /// <param name="state"></param>
        /// <param name="length"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Write6C(int address, byte mem, byte state, byte length, byte[] data)
        {

            int len = length % 2 > 0 ? length / 2 + 1 : length / 2;

            ByteBuilder bytes = new ByteBuilder();
            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append((sbyte)RCP_CMD_EPC_RW);					// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((byte)(0x03 + len * 2));						// 数据长度
            bytes.Append(mem);								// 存储区
            bytes.Append(state);							// 起始地址
            bytes.Append((byte)len);										// 长度
            bytes.Append(data);								// 数据
            if (length % 2 > 0)
            {
                bytes.Append((sbyte)0);
            }

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));


            return bytes.GetByteArray();

        }

        /// <summary>
        /// EPC6C多标签识别
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] Identify6CMult(int address)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_EPC_MULT);					// 命令字
            bytes.Append(RCP_MSG_GET);						// 类型

            bytes.Append((sbyte)0x00);
            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();
        }

        /// <summary>
        /// EPC6C指定识别标签数据
        /// </summary>
        /// <param name="address"></param>
        /// <param name="mem"></param>
        /// <param name="state"></param>
        /// <param name="length"></param>
        /// <param name="appointLen"></param>
        /// <param name="appointData"></param>
        /// <returns></returns>
        public static byte[] Read6CAppoint(int address, byte mem, byte state, byte length, byte appointLen, byte[] appointData)
        {


           int len = length % 2 > 0 ? length / 2 + 1 : length / 2;

            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append((sbyte)RCP_CMD_EPC_APPOINT);					// 命令字
            bytes.Append(RCP_MSG_GET);					// 类型


            bytes.Append((byte)(0x04 + appointLen));						// 数据长度
            bytes.Append(appointLen);								// 指定字节长度

            byte tempb = 0;
            for (int i = 0; i < appointLen; i++)
            {
                tempb = 0;
                try
                {
                    tempb = appointData[i];
                }
                catch
                {
                }

                bytes.Append(tempb);
            }

            bytes.Append(mem);							// 存储区
            bytes.Append(state);							// 起始地址
            bytes.Append((byte)len);								// 长度

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();

        }

        /// <summary>
        /// 写指定ISO6C标签数据消息
        /// </summary>
        /// <param name="address">设备地址</param>
        /// <param name="length">写数据长度</param>
        /// <param name="state">写Epc起始地址</param>
        /// <param name="data">写入的数据</param>
        /// <param name="appointLen">指定的数据长度</param>
        /// <param name="appointData">指定的数据</param>
        /// <returns></returns>
        public static byte[] Write6CAppoint(int address, byte mem, byte state, byte length, byte[] data, byte appointLen, byte[] appointData)
        {
            int len = length % 2 > 0 ? length / 2 + 1 : length / 2;

            ByteBuilder bytes = new ByteBuilder();
            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append((sbyte)RCP_CMD_EPC_APPOINT);					// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((byte)(0x04 + len * 2 + appointLen));						// 数据长度
            bytes.Append(appointLen);								// 指定字节长度

            byte tempb = 0;
            for (int i = 0; i < appointLen; i++)
            {
                tempb = 0;
                try
                {
                    tempb = appointData[i];
                }
                catch
                {
                }

                bytes.Append(tempb);
            }

            bytes.Append(mem);							// 存储区
            bytes.Append(state);							// 起始地址
            bytes.Append((byte)len);								// 长度
            bytes.Append(data);								// 数据

            if (length % 2 > 0)
            {
                bytes.Append((sbyte)0);
            }

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();
        }

        /// <summary>
        /// 读取ISO6B
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] Identify6B(int address)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_ISO6B_IDEN);				// 命令字
            bytes.Append(RCP_MSG_GET);						// 类型

            bytes.Append((sbyte)0x00);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));


            return bytes.GetByteArray();

        }

        /// <summary>
        /// ISO6B读取标签
        /// </summary>
        /// <param name="address"></param>
        /// <param name="state"></param>
        /// <param name="length"></param>
        /// <returns></returns>
        public static byte[] Read6B(int address, byte state, byte length)
        {
            ByteBuilder bytes = new ByteBuilder();
            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append((sbyte)RCP_CMD_ISO6B_RW);				// 命令字
            bytes.Append(RCP_MSG_GET);					// 类型

            bytes.Append((byte)0x02);						// 长度
            bytes.Append(state);							// 起始地址
            bytes.Append(length);							// 长度

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));


            return bytes.GetByteArray();
        }

        /// <summary>
        /// ISO6B写入标签
        /// </summary>
        /// <param name="address"></param>
        /// <param name="state"></param>
        /// <param name="length"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public static byte[] Write6B(int address, byte state, byte length, byte[] data)
        {
            ByteBuilder bytes = new ByteBuilder();
            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append((sbyte)RCP_CMD_ISO6B_RW);				// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((byte)(0x02 + length));						// 数据长度
            bytes.Append(state);							// 起始地址
            bytes.Append(length);							// 长度
            bytes.Append(data);								// 数据

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));


            return bytes.GetByteArray();

        }

        /// <summary>
        /// 加密消息
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] SetSecret(int address)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_SECRET);					// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((sbyte)0x00);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();
        }

        /// <summary>
        /// 国电HART初始化
        /// </summary>
        /// <param name="address"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        public static byte[] InitSyris(int address, byte[] para)
        {
            ByteBuilder bytes = new ByteBuilder();
            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_INITSYRIS);					// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((byte)para.Length);						// 参数长度
            bytes.Append(para);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();
        }

        /// <summary>
        /// 软复位消息
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] SetReset(int address)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_SOFTRESET);				// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((sbyte)0x00);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();
        }


        /// <summary>
        /// 设置地址
        /// </summary>
        /// <param name="address"></param>
        /// <param name="paraAddr"></param>
        /// <returns></returns>
        public static byte[] SetAddress(int address, int paraAddr)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)(address));								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_INFO);					// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((byte)0x02);						// 长度
            bytes.Append((byte)(paraAddr));							// 地址
            bytes.Append((byte)(paraAddr / 256));							// 地址

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));


            return bytes.GetByteArray();
        }

        /// <summary>
        /// 遥控消息
        /// </summary>
        /// <param name="address"></param>
        /// <param name="position"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static byte[] SetRemote(int address, byte position, byte state)
        {
            ByteBuilder bytes = new ByteBuilder();
            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_REMOTE);					// 命令字
            bytes.Append(RCP_MSG_SENIOR_SET);					// 类型

            bytes.Append((byte)0x02);						// Num
            bytes.Append(position);							// Data
            bytes.Append(state);							// Data

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();
        }


        /// <summary>
        /// 获取本机时间
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] GetTime(int address)
        {
            ByteBuilder bytes = new ByteBuilder();
            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_TIME);					// 命令字
            bytes.Append(RCP_MSG_GET);					// 类型

            bytes.Append((sbyte)0x00);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();

        }

        /// <summary>
        /// 设置本机时间
        /// </summary>
        /// <param name="address"></param>
        /// <param name="para"></param>
        /// <returns></returns>
        public static byte[] SetTime(int address, byte[] para)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_TIME);					// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((byte)para.Length);						// 长度
            bytes.Append(para);

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();
        }


        /// <summary>
        /// 设置USB电源开关
        /// </summary>
        /// <param name="address"></param>
        /// <param name="state"></param>
        /// <returns></returns>
        public static byte[] SetUsbPower(int address, byte state)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_USBPOWER);					// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((byte)1);						// Length
            bytes.Append(state);		//Data

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));
            return bytes.GetByteArray();

        }

        /// <summary>
        /// 设置USB参数
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public static byte[] SetUsbPara(int address, byte[] state)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_USBPARA);					// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((byte)state.Length);						// Length
            bytes.Append(state);		//Data

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));
            return bytes.GetByteArray();
        }

        /// <summary>
        /// 获取USB参数
        /// </summary>
        /// <param name="address"></param>
        /// <param name="index"></param>
        /// <returns></returns>
        public static byte[] GetUsbPara(int address, byte index)
        {
            ByteBuilder bytes = new ByteBuilder();
            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_USBPARA);					// 命令字
            bytes.Append(RCP_MSG_GET);					// 类型

            bytes.Append((byte)1);						// Length
            bytes.Append(index);		//Data

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));
            return bytes.GetByteArray();
        }

        /// <summary>
        /// 设置读写器模式
        /// </summary>
        /// <param name="address"></param>
        /// <param name="mode"></param>
        /// <param name="size"></param>
        /// <param name="rtn"></param>
        /// <returns></returns>
        public static byte[] SetOutCard(int address, byte mode, byte size, byte rtn)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));						// 地址
            bytes.Append(RCP_CMD_OUTCARD);					// 命令字
            bytes.Append(RCP_MSG_SET);					// 类型

            bytes.Append((byte)0x03);						// 数据长度
            bytes.Append(mode);								// 模式
            bytes.Append(size);								// 卡大小
            bytes.Append(rtn);								// 回传

            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));
            return bytes.GetByteArray();

        }

        /// <summary>
        /// 获取读写器模式
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static byte[] GetOutCard(int address)
        {
            ByteBuilder bytes = new ByteBuilder();

            bytes.Append((byte)SOI_SEND);						// 帧头
            bytes.Append((byte)address);								// 地址
            bytes.Append((byte)(address / 256));								// 地址
            bytes.Append(RCP_CMD_OUTCARD);					// 命令字
            bytes.Append(RCP_MSG_GET);					// 类型

            bytes.Append((sbyte)0x00);
            bytes.Append(XorCheckSum(bytes.GetByteArray(), 0, bytes.Length));

            return bytes.GetByteArray();

        }







        #endregion

        #region Constructors and Destructors
        public PassiveRcp()
        {

        }
        ///<summary>Constructor
        ///<para>create a instance object </para>
        /// 构造方法，传入有效的物理端口(ADSio)库对象
        ///</summary>
        ///<example>
        ///This example shows how to call the <see cref="PassiveRcp(ADSio)"/> constructor.
        ///<code lang="CS">
        ///new PassiveRcp(adsio);
        ///</code>
        ///</example>
        public PassiveRcp(ADSio sio)
        {
            this.Sio = sio;
        }

        /// <summary>
        /// </summary>
        ~PassiveRcp()
        {
            Dispose();
        }

        #endregion

        /// <summary>
        /// 根据类型、命令词、数据值，组成一个ADRcp协议命令
        /// <para>返回一个完整的ADRcp协议命令</para>
        /// </summary>
        /// <param name="nType">协议类型.</param>
        /// <param name="nCmd">协议命令词.</param>
        /// <param name="ArgByte">ADRcp链路的一个字节数组，若无传递null.</param>
        /// <returns>返回一个完整的ADRcp协议命令</returns>
        public override byte[] BuildCmdPacketByte(byte nType, byte nCmd, byte[] ArgByte)
        {
            return BuildCmdPacketByte(Address, nType, nCmd, ArgByte);
        }

        /// <summary>
        /// 根据地址、类型、命令词、数据值，组成一个ADRcp协议命令
        /// <para>返回一个完整的ADRcp协议命令</para>
        /// </summary>
        /// <param name="nAddr">设备地址.</param>
        /// <param name="nType">协议类型.</param>
        /// <param name="nCmd">协议命令词.</param>
        /// <param name="ArgByte">ADRcp链路的一个字节数组，若无传递null.</param>
        /// <returns>返回一个完整的ADRcp协议命令</returns>
        public override byte[] BuildCmdPacketByte(int nAddr, byte nType, byte nCmd, byte[] ArgByte)
        {
            return base.BuildCmdPacketByte((byte)SOI_SEND, nAddr, nType, nCmd, ArgByte);
        }

        /// <summary>
        /// 处理Sio接收到的每一字节，处理成完整的ADRcp协议返回报文
        /// <para>处理端口传入的每个字节的过程</para>
        /// </summary>
        /// <param name="e">ByteEventArg事件参数.</param>
        /// <example>
        /// This example shows how to call the <see cref="DealPacketByte(ByteEventArg)"/> method.
        /// <code lang="CS">
        /// DealPacketByte(ByteEventArg e);
        /// </code>
        /// <code lang="VB">
        /// DealPacketByte(ByteEventArg e)
        /// </code>
        /// <code lang="CPP">
        /// DealPacketByte(ByteEventArg e);
        /// </code>
        /// </example>
        public override void DealPacketByte(ByteEventArg e)
        {
            int Length = e.Data.Length;
            if (Length == 0) return;

            m_oByteRxPkt.Append(e.Data);

            int i = 0;
            for (i = 0; i < m_oByteRxPkt.Length; i++)
            {
                if (m_oByteRxPkt.GetAt(i) == SOI_RECIVE)
                {
                    break;
                }
            }

            ByteBuilder byteTemp = null;
            if (!(0 == i))
            {
                byteTemp = new ByteBuilder();
                byteTemp.Append(m_oByteRxPkt.GetByteArray(i, m_oByteRxPkt.Length - i));
                m_oByteRxPkt.Clear();
                m_oByteRxPkt.Append(byteTemp.GetByteArray());
            }

            while (m_oByteRxPkt.Length >= LEN_SEVEN)
            {
                int nProLen = m_oByteRxPkt.GetAt(INDEX_LENGTH);
                if (m_oByteRxPkt.GetAt(INDEX_CODE) == RCP_CMD_EPC_MULT
                    && (m_oByteRxPkt.GetAt(INDEX_TYPE) == 0 || m_oByteRxPkt.GetAt(INDEX_TYPE) == RCP_MSG_GET || m_oByteRxPkt.GetAt(INDEX_TYPE) == RCP_MSG_SENIOR_SET))
                {
                    nProLen = m_oByteRxPkt.GetAt(INDEX_LENGTH) * 14;// 标签数量 
                }
                if (m_oByteRxPkt.Length >= nProLen + LEN_SEVEN)
                {
                    byteTemp = new ByteBuilder(m_oByteRxPkt.GetByteArray(0, nProLen + LEN_SEVEN));

                    #region ADRcpRspFormatSIO
                    m_bRcpReceivedPacket = true;

                    RcpLog(ByteBuilder.BytesToStruct<ProtocolStruct>(byteTemp.GetByteArray()));

                    ParseMsgRspType(ByteBuilder.BytesToStruct<ProtocolStruct>(byteTemp.GetByteArray()));

                    #endregion


                    byteTemp.Clear();

                    if (m_oByteRxPkt.Length - (nProLen + LEN_SEVEN) > 0)
                    {
                        byteTemp.Append(m_oByteRxPkt.GetByteArray(nProLen + LEN_SEVEN, m_oByteRxPkt.Length - (nProLen + LEN_SEVEN)));
                    }

                    m_oByteRxPkt.Clear();

                    m_oByteRxPkt.Append(byteTemp.GetByteArray());
                }
                else
                {
                    break;
                }
            }
        }


        #region IDisposable成员

        ///<summary>
        ///</summary>
        public override void Dispose()
        {
            base.Dispose();
        }

        #endregion
    }
}
