/*
 * Holds one device's TCP/IP settings as byte arrays and integers, and converts them to and from a
 * fixed 28-byte block. ToArray writes the block and AddRange reads it back in the same field
 * order, so a layout change must be made in both. The Set methods parse text into the arrays, with
 * SetMac replacing its array. The constructor allocates the arrays at the sizes the block layout
 * assumes, and Clone copies each array so a copy can be edited without touching the original.
 */
using System;
using System.Collections.Generic;

namespace SOLRINIX.Device
{
    /// <summary>
    /// ToArray and the ToString helpers index the byte arrays directly. The address arrays must
    /// therefore keep at least four elements and Mac at least six, or those calls throw
    /// IndexOutOfRangeException.
    /// </summary>
    public class TcpipParameters : ICloneable //WiFi模式-Tcpip含参数有: 0 IP、1 子网掩码、2 网关、3 端口
    {

        private byte[] ip;

        public byte[] IP
        {
            get { return ip; }
            set { ip = value; }
        }
        private byte[] mask;

        public byte[] Mask
        {
            get { return mask; }
            set { mask = value; }
        }
        private byte[] gw;

        public byte[] GateWay
        {
            get { return gw; }
            set { gw = value; }
        }
        /// <summary>
        /// Port and RemotePort are written as two bytes, so only values from 0 to 65535 round-trip
        /// through ToArray and AddRange.
        /// </summary>
        private int port;

        public int Port
        {
            get { return port; }
            set { port = value; }
        }
        private byte[] mac;

        public byte[] Mac
        {
            get { return mac; }
            set { mac = value; }
        }
        private byte[] rip;

        public byte[] RemoteIP
        {
            get { return rip; }
            set { rip = value; }
        }
        private int rport;

        public int RemotePort
        {
            get { return rport; }
            set { rport = value; }
        }
        /// <summary>
        /// ToArray encodes Server as a flag: 1 when positive, otherwise 0. AddRange resets any read
        /// value above 1 to 0.
        /// </summary>
        private int server;

        public int Server
        {
            get { return server; }
            set { server = value; }
        }
        /// <summary>
        /// AddRange keeps only 0, 1 or 2 and resets anything larger to 0. ToArray writes just the
        /// low byte.
        /// </summary>
        private int protocol;

        public int Protocol
        {
            get { return protocol; }
            set { protocol = value; }
        }

        /// <summary>
        /// 把网络参数转为统一的数据数组
        /// </summary>
        /// <returns></returns>
        public Byte[] ToArray()
        {
            // Layout is IP(4), Mask(4), GateWay(4), Port(2), Mac(6), RemoteIP(4), RemotePort(2),
            // Server(1), Protocol(1), which is 28 bytes in all.
            List<Byte> data = new List<byte>();

            data.Add(IP[0]);
            data.Add(IP[1]);
            data.Add(IP[2]);
            data.Add(IP[3]);

            data.Add(Mask[0]);
            data.Add(Mask[1]);
            data.Add(Mask[2]);
            data.Add(Mask[3]);

            data.Add(GateWay[0]);
            data.Add(GateWay[1]);
            data.Add(GateWay[2]);
            data.Add(GateWay[3]);

            // Ports go low byte first: 49152 is 0xC000, so this writes 0x00 and then 0xC0.
            data.Add((Byte)Port);
            data.Add((Byte)(Port >> 8));

            data.Add(Mac[0]);
            data.Add(Mac[1]);
            data.Add(Mac[2]);
            data.Add(Mac[3]);
            data.Add(Mac[4]);
            data.Add(Mac[5]);

            data.Add(RemoteIP[0]);
            data.Add(RemoteIP[1]);
            data.Add(RemoteIP[2]);
            data.Add(RemoteIP[3]);

            data.Add((Byte)RemotePort);
            data.Add((Byte)(RemotePort >> 8));

            data.Add((Byte)(Server > 0 ? 1 : 0));

            data.Add((Byte)Protocol);

            return data.ToArray();
        }

        /// <summary>
        /// 从数据数组中读取网络参数
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool AddRange(byte[] data)
        {
            // k is the read cursor. Each loop consumes as many bytes as the target array currently
            // holds, so the layout matches ToArray only while the arrays keep their constructor
            // sizes.
            int k = 0;
            // If data ends before the first 20 bytes, this block throws and the method returns
            // false. Fields assigned before the failure keep their new values.
            try
            {
                for (int i = 0; i < IP.Length; i++) IP[i] = data[k++];
                for (int i = 0; i < Mask.Length; i++) Mask[i] = data[k++];
                for (int i = 0; i < GateWay.Length; i++) GateWay[i] = data[k++];

                Port = data[k++];
                // Rebuilds the little-endian port: bytes 0x00 and 0xC0 give 0 + 192 * 256 = 49152.
                Port += data[k++] * 256;

                for (int i = 0; i < Mac.Length; i++) { Mac[i] = data[k++]; }

                // The last 8 bytes are optional. If data ends between byte 20 and byte 28, the
                // inner catch zeroes Server and Protocol and the call still returns true. RemoteIP
                // and RemotePort may then be only partly updated.
                try
                {
                    for (int i = 0; i < RemoteIP.Length; i++) RemoteIP[i] = data[k++];

                    RemotePort = data[k++];
                    RemotePort += data[k++] * 256;

                    Server = data[k++];

                    Protocol = data[k++];
                    // These range checks run after both bytes are read, so an out-of-range value
                    // falls back to 0 rather than failing the parse.
                    if (Server > 1) Server = 0;
                    if (Protocol > 2) Protocol = 0;
                }
                catch
                {
                    Server = 0;
                    Protocol = 0;
                }


                return true;
            }
            catch (Exception e)
            {
                // A failed read is reported only on the console and through the false return.
                Console.WriteLine(e.ToString());
            }

            return false;

        }

        public string IPToString()
        {
            return IP[0] + "." + IP[1] + "." + IP[2] + "." + IP[3];
        }
        public bool SetIP(string ip)
        {
            try
            {
                // Parts past the fourth are ignored. Fewer than four parts, a non-numeric or empty
                // part, or a value outside 0–255 throws, and the method returns false. Octets set
                // before the bad part keep their new values; for example, a fourth part of 256
                // fails after three octets are written.
                string[] s = ip.Split('.');
                IP[0] = Convert.ToByte(Convert.ToInt32(s[0]));
                IP[1] = Convert.ToByte(Convert.ToInt32(s[1]));
                IP[2] = Convert.ToByte(Convert.ToInt32(s[2]));
                IP[3] = Convert.ToByte(Convert.ToInt32(s[3]));
                return true;
            }
            catch { }
            return false;
        }
        public string MaskToString()
        {
            return Mask[0] + "." + Mask[1] + "." + Mask[2] + "." + Mask[3];
        }
        public bool SetMask(string mask)
        {
            try
            {
                // Parses the same way as SetIP, with the same partial write on failure.
                string[] s = mask.Split('.');
                Mask[0] = Convert.ToByte(Convert.ToInt32(s[0]));
                Mask[1] = Convert.ToByte(Convert.ToInt32(s[1]));
                Mask[2] = Convert.ToByte(Convert.ToInt32(s[2]));
                Mask[3] = Convert.ToByte(Convert.ToInt32(s[3]));
                return true;
            }
            catch { }
            return false;
        }
        public string GateWayToString()
        {
            return GateWay[0] + "." + GateWay[1] + "." + GateWay[2] + "." + GateWay[3];
        }
        public bool SetGateWay(string gateWay)
        {
            try
            {
                // Parses the same way as SetIP, with the same partial write on failure.
                string[] s = gateWay.Split('.');
                GateWay[0] = Convert.ToByte(Convert.ToInt32(s[0]));
                GateWay[1] = Convert.ToByte(Convert.ToInt32(s[1]));
                GateWay[2] = Convert.ToByte(Convert.ToInt32(s[2]));
                GateWay[3] = Convert.ToByte(Convert.ToInt32(s[3]));
                return true;
            }
            catch { }
            return false;
        }
        public string MacToString()
        {
            // Each byte becomes two uppercase hex digits, joined by dashes. PadLeft restores the
            // leading zero, so 0x0A prints as 0A rather than a.
            return Convert.ToString(Mac[0], 16).PadLeft(2, '0').ToUpper()
                + "-" + Convert.ToString(Mac[1], 16).PadLeft(2, '0').ToUpper()
                + "-" + Convert.ToString(Mac[2], 16).PadLeft(2, '0').ToUpper()
                + "-" + Convert.ToString(Mac[3], 16).PadLeft(2, '0').ToUpper()
                + "-" + Convert.ToString(Mac[4], 16).PadLeft(2, '0').ToUpper()
                + "-" + Convert.ToString(Mac[5], 16).PadLeft(2, '0').ToUpper();
        }
        public bool SetMac(string mac)
        {
            try
            {
                // Dashes are removed before hex decoding. The result replaces the Mac array rather
                // than filling it, so Mac's length becomes whatever
                // ByteBuilder.HexStringToByteArray returns, and ToArray and AddRange then depend
                // on that length.
                string s = mac.Replace("-", "");
                Mac = ByteBuilder.HexStringToByteArray(s);
                return true;
            }
            catch { }
            return false;
        }
        public string RemoteIPToString()
        {
            return RemoteIP[0] + "." + RemoteIP[1] + "." + RemoteIP[2] + "." + RemoteIP[3];
        }
        public bool SetRemoteIP(string ip)
        {
            try
            {
                // Parses the same way as SetIP, with the same partial write on failure.
                string[] s = ip.Split('.');
                RemoteIP[0] = Convert.ToByte(Convert.ToInt32(s[0]));
                RemoteIP[1] = Convert.ToByte(Convert.ToInt32(s[1]));
                RemoteIP[2] = Convert.ToByte(Convert.ToInt32(s[2]));
                RemoteIP[3] = Convert.ToByte(Convert.ToInt32(s[3]));
                return true;
            }
            catch { }
            return false;
        }

        public override string ToString()
        {
            // Only the local IP and Port appear; the remote settings are left out.
            return this.IPToString() + ":" + Port;
        }
        public TcpipParameters()
        {
            // These array sizes fix the 28-byte layout that ToArray and AddRange use.
            IP = new byte[4];
            Mask = new byte[4];
            GateWay = new byte[4];
            Mac = new byte[6];
            RemoteIP = new byte[4];

            Server = 0;
            Protocol = 0;

            IP[0] = 192;
            IP[1] = 168;
            IP[2] = 1;
            IP[3] = 115;

            Mask[0] = 255;
            Mask[1] = 255;
            Mask[2] = 255;
            Mask[3] = 0;

            GateWay[0] = 192;
            GateWay[1] = 168;
            GateWay[2] = 1;
            GateWay[3] = 1;

            Port = 49152;

            RemoteIP[0] = 192;
            RemoteIP[1] = 168;
            RemoteIP[2] = 1;
            RemoteIP[3] = 100;

            RemotePort = 49153;

            Mac[0] = 0x5E;
            Mac[1] = 0x45;
            Mac[2] = 0xA2;
            Mac[3] = 0x6C;
            Mac[4] = 0x30;
            Mac[5] = 0x1E;
        }

        public object Clone()
        {
            // MemberwiseClone copies the integers but shares the arrays. Each array is therefore
            // cloned separately, so writes through the Set methods or AddRange on the copy do not
            // reach the original.
            TcpipParameters copy = (TcpipParameters)MemberwiseClone();
            copy.IP = (byte[])IP.Clone();
            copy.Mask = (byte[])Mask.Clone();
            copy.GateWay = (byte[])GateWay.Clone();
            copy.Mac = (byte[])Mac.Clone();
            copy.RemoteIP = (byte[])RemoteIP.Clone();
            return copy;
        }

    }
}
