/*
 * Reader communication settings: link type, serial port and baud rate, IP and port, and the tag
 * number format. Each setter updates its field and writes the value at once to the Communication
 * section. LoadCommunication reads every value back, using the same defaults as the field
 * initializers when a key is missing or cannot be parsed. HostName and HostPort return whichever
 * pair the current link type uses, as the (string, int) arguments that the Connect methods of
 * ADCom, ADUsb and ADNet take.
 */
using System;

namespace SOLRINIX.Bases
{
    /// <summary>
    /// 程序设置: 读写器通讯部分
    /// </summary>
    public static partial class IniSettings
    {
        /// <summary>
        /// 通讯方式; 每对名称是同一个值
        /// </summary>
        public enum CommType
        {
            /// <summary>
            /// Two names share one value, so ToString on such a value may give either name. Both
            /// names parse back to the same value, so the saved setting still round-trips.
            /// </summary>
            Serial = 0,
            SerialPort = Serial,
            Net = 1,
            Socket = Net,
            USB = 2,
            Usb = USB
        }

        /// <summary>
        /// 车号在标签中的编码
        /// </summary>
        public enum CardFormat
        {
            ASCII = 0,
            BCD
        }

        private const string SECTION = "Communication";

        /// <summary>
        /// These defaults must match the fallbacks in LoadCommunication, or a fresh start and a
        /// load with no settings file would disagree.
        /// </summary>
        private static CommType communication = CommType.Net;
        private static string portName = "";
        private static int baudRate = 9600;
        private static string ip = "127.0.0.1";
        private static int ipPort = 49152;
        private static CardFormat cardType = CardFormat.ASCII;

        public static CommType Communication
        {
            get { return communication; }
            set { communication = value; WriteValue(SECTION, "Communication", value.ToString()); }
        }

        public static string PortName
        {
            get { return portName; }
            set { portName = value; WriteValue(SECTION, "PortName", value); }
        }

        public static int BaudRate
        {
            get { return baudRate; }
            set { baudRate = value; WriteValue(SECTION, "BaudRate", value.ToString()); }
        }

        public static string IP
        {
            get { return ip; }
            set { ip = value; WriteValue(SECTION, "IP", value); }
        }

        public static int IPPort
        {
            get { return ipPort; }
            set { ipPort = value; WriteValue(SECTION, "IPPort", value.ToString()); }
        }

        public static CardFormat CardType
        {
            get { return cardType; }
            set { cardType = value; WriteValue(SECTION, "CardType", value.ToString()); }
        }

        /// <summary>
        /// 网络: IP; 串口和USB: 串口名
        /// </summary>
        public static string HostName
        {
            // Every type other than Net, including USB, returns the port name. ADUsb.Connect
            // ignores this host argument and picks its own port.
            get { return communication == CommType.Net ? ip : portName; }
        }

        /// <summary>
        /// 网络: 端口; 串口和USB: 波特率
        /// </summary>
        public static int HostPort
        {
            // For example, Serial with BaudRate 9600 returns 9600, and Net returns IPPort (49152
            // by default).
            get { return communication == CommType.Net ? ipPort : baudRate; }
        }

        /// <summary>
        /// 读取通讯设置
        /// </summary>
        public static void LoadCommunication()
        {
            int n;
            // On failure, TryParse leaves the out field at 0, which is Serial, so the explicit
            // reset to Net is required. For cardType the reset to ASCII gives the same 0.
            if (!Enum.TryParse(ReadValue(SECTION, "Communication", ""), true, out communication)) communication = CommType.Net;
            if (!Enum.TryParse(ReadValue(SECTION, "CardType", ""), true, out cardType)) cardType = CardFormat.ASCII;
            portName = ReadValue(SECTION, "PortName", "");
            // An unparseable or missing value falls back to 9600. The same n is reused for IPPort
            // below.
            baudRate = int.TryParse(ReadValue(SECTION, "BaudRate", ""), out n) ? n : 9600;
            // The default applies only when the key is absent. A line "IP=" yields an empty
            // string.
            ip = ReadValue(SECTION, "IP", "127.0.0.1");
            ipPort = int.TryParse(ReadValue(SECTION, "IPPort", ""), out n) ? n : 49152;
        }
    }
}
