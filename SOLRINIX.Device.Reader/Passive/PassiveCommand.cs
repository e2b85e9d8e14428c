using System;
using SOLRINIX.Device.Reader.Passive;

namespace SOLRINIX.Device.Reader.Passive
{
	/// <summary>
	/// PassiveCommand 被动式读卡器
	/// </summary>
	public class PassiveCommand
	{
        #region RcpFunction

        /// <summary>
        /// 获取读写器信息
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool GetInformation(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.GetInformation());
        }

        /// <summary>
        /// 读取配置
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool GetConfig(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.GetConfig(adr.Address));
        }

        /// <summary>
        /// 设置配置
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <param name="iData"></param>
        /// <returns>true/false</returns>
        public static bool SetConfig(ADRcp adr, byte[] iData)
        {
            return adr.SendBytePkt(PassiveRcp.SetConfig(adr.Address, iData));
        }

        /// <summary>
        /// 设置地址
        /// </summary>
        /// <param name="adr"></param>
        /// <param name="address"></param>
        /// <returns>true/false</returns>
        public static bool SetAddress(ADRcp adr, Int32 address)
        {
            return adr.SendBytePkt(PassiveRcp.SetAddress(adr.Address, address));
        }
       
        /// <summary>
        /// 加密
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool Secret(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.SetSecret(adr.Address));
        }
        
        /// <summary>
        /// 软复位
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool Reset(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.SetReset(adr.Address));
        }
        
        /// <summary>
        /// 初始化国电模式参数
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <param name="iData"></param>
        /// <returns>true/false</returns>
        public static bool InitSyris(ADRcp adr, byte[] iData)
        {
            return adr.SendBytePkt(PassiveRcp.InitSyris(adr.Address, iData));
        }

        /// <summary>
        /// 识别EPC6C标签
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool Identify6C(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.Identify6C(adr.Address));
        }



        /// <summary>
        /// 识别EPC6C标签
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool Identify6CMult(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.Identify6CMult(adr.Address));
        }

        /// <summary>
        /// 读取ISO6C标签
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <param name="mem"></param>
        /// <param name="state"></param>
        /// <param name="len"></param>
        /// <returns>true/false</returns>
        public static bool Read6C(ADRcp adr, Int32 mem, Int32 state, Int32 len)
        {
            return adr.SendBytePkt(PassiveRcp.Read6C(adr.Address, (byte)mem, (byte)state, (byte)len));
        }

        /// <summary>
        /// 写ISO6C标签
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <param name="mem"></param>
        /// <param name="state"></param>
        /// <param name="len"></param>
        /// <param name="iData"></param>
        /// <returns>true/false</returns>
        public static bool Write6C(ADRcp adr, Int32 mem, Int32 state, Int32 len, byte[] iData)
        {
            return adr.SendBytePkt(PassiveRcp.Write6C(adr.Address, (byte)mem, (byte)state, (byte)len, iData));
        }

        /// <summary>
        /// 识别ISO6B标签
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool Identify6B(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.Identify6B(adr.Address));
        }

        /// <summary>
        /// 读ISO6B标签
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <param name="state"></param>
        /// <param name="len"></param>
        /// <returns>true/false</returns>
        public static bool Read6B(ADRcp adr, Int32 state, Int32 len)
        {
            return adr.SendBytePkt(PassiveRcp.Read6B(adr.Address, (byte)state, (byte)len));
        }

        /// <summary>
        /// 写ISO6B标签
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <param name="state"></param>
        /// <param name="len"></param>
        /// <param name="iData"></param>
        /// <returns>true/false</returns>
        public static bool Write6B(ADRcp adr, Int32 state, Int32 len, byte[] iData)
        {
            return adr.SendBytePkt(PassiveRcp.Write6B(adr.Address, (byte)state, (byte)len, iData));

        }


        /// <summary>
        /// 读取IP协议参数
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool GetTcpip(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.GetTcpip(adr.Address));
        }

        /// <summary>
        /// 设置IP协议参数
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <param name="iData"></param>
        /// <returns>true/false</returns>
        public static bool SetTcpip(ADRcp adr, byte[] iData)
        {
            return adr.SendBytePkt(PassiveRcp.SetTcpip(adr.Address, iData));

        }

        /// <summary>
        /// 退出程序
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool ExitProgarm(ADRcp adr)
        {
            return adr.Sio.Send("ExitProgram");
        }

        /// <summary>
        /// 设置读卡器USB电源开关和参数
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool SetProgarm(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.SetUsbPara(0xFFFF, new byte[] { 0x05, 0x20 }));
        }

        /// <summary>
        /// 设置读卡器USB电源开关和参数
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool SetKeyboard(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.SetUsbPara(0xFFFF, new byte[] { 0x05, 0x05 }));// Keyboard
        }

        #region 20110505
        /// <summary>
        /// 设置读写器模式
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <param name="iData"></param>
        /// <returns>true/false</returns>
        public static bool SetOutCard(ADRcp adr, byte[] iData)
        {
            return adr.SendBytePkt(PassiveRcp.SetOutCard(adr.Address, iData[0], iData[1], iData[2]));
        }

        /// <summary>
        /// 获取读写器模式
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool GetOutCard(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.GetOutCard(adr.Address));

        }
        #endregion

        #region Using for remote control (遥控消息)
        /// <summary>
        /// 外围遥控
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <param name="position"></param>
        /// <param name="state"></param>
        /// <returns>true/false</returns>
        public static bool Remote(ADRcp adr, byte position, byte state)
        {
            return adr.SendBytePkt(PassiveRcp.SetRemote(adr.Address, position, state));
        }

        /// <summary>
        /// 读取本机系统时间
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <returns>true/false</returns>
        public static bool GetTime(ADRcp adr)
        {
            return adr.SendBytePkt(PassiveRcp.GetTime(adr.Address));
        }

        /// <summary>
        /// 同步本机系统时间
        /// </summary>
        /// <param name="adr">ADRcp对象</param>
        /// <param name="iData"></param>
        /// <returns>true/false</returns>
        public static bool SetTime(ADRcp adr, byte[] iData)
        {
            return adr.SendBytePkt(PassiveRcp.SetTime(adr.Address, iData));
        }

        #endregion
        #endregion

    }
}
