/*
 * Holds the shared Wi-Fi settings and converts them to and from a fixed 56-byte block made of
 * seven single-byte values followed by three zero-padded ASCII text fields. ToArray and AddRange
 * walk the same layout in the same order, so a change to any field width must be made in both.
 * Clone gives an independent copy because every field is an int or an immutable string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SOLRINIX.Device
{
    public class WifiPubParameters : ICloneable //可能需要单独参数 Wifi Public 公有参数
    {
        private int type;

        public int Type
        {
            get { return type; }
            set { type = value; }
        }
        private int mode;

        public int Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        private int hide;

        public int Hide
        {
            get { return hide; }
            set { hide = value; }
        }
        private int tcpto;

        public int Tcpto
        {
            get { return tcpto; }
            set { tcpto = value; }
        }
        private int maxsk;

        public int Maxsk
        {
            get { return maxsk; }
            set { maxsk = value; }
        }
        private int server;

        public int Server
        {
            get { return server; }
            set { server = value; }
        }
        private int protocol;

        public int Protocol
        {
            get { return protocol; }
            set { protocol = value; }
        }
        private int remoteport;

        public int RemotePort
        {
            get { return remoteport; }
            set { remoteport = value; }
        }
        private string remoteip;

        public string RemoteIP
        {
            get { return remoteip; }
            set { remoteip = value; }
        }
        private string mac;

        public string Mac
        {
            get { return mac; }
            set { mac = value; }
        }

        /// <summary>
        /// / 把Public参数转为统一的数据数组
        /// </summary>
        /// <returns></returns>
        public Byte[] ToArray()
        {
            // Layout is Type, Mode, Hide, Tcpto, Maxsk, Server and Protocol, one byte each keeping
            // only the low 8 bits. Then come RemotePort as 5 ASCII digits, RemoteIP in 32 bytes
            // and Mac in 12, for 56 bytes in total.
            int i = 0;
            List<Byte> data = new List<byte>();
            data.Add((byte)Type);
            data.Add((byte)Mode);
            data.Add((byte)Hide);
            data.Add((byte)Tcpto);
            data.Add((byte)Maxsk);
            data.Add((byte)Server);
            data.Add((byte)Protocol);

            // The port is sent as decimal text, not binary. 49152 fills all five bytes as "49152",
            // while 80 becomes "80" plus three zero bytes; any digits past the fifth are dropped.
            byte[] buff = Encoding.ASCII.GetBytes(RemotePort.ToString().Replace("\n", "").Replace("\r", ""));
            for (i = 0; i < buff.Length && i < 5; i++)
            {
                data.Add(buff[i]);
            }
            for (; i < 5; i++)
            {
                data.Add((byte)0);
            }

            // Line breaks are stripped first, and ASCII encodes one byte per character with
            // non-ASCII characters becoming '?', so the 32-byte cap is a character cap. A null
            // RemoteIP or Mac throws here, since this method has no try.
            buff = Encoding.ASCII.GetBytes(RemoteIP.Replace("\n", "").Replace("\r", ""));
            for (i = 0; i < buff.Length && i < 32; i++)
            {
                data.Add(buff[i]);
            }
            for (; i < 32; i++)
            {
                data.Add((byte)0);
            }

            buff = Encoding.ASCII.GetBytes(Mac.Replace("\n", "").Replace("\r", ""));
            for (i = 0; i < buff.Length && i < 12; i++)
            {
                data.Add(buff[i]);
            }
            for (; i < 12; i++)
            {
                data.Add((byte)0);
            }
            return data.ToArray();
        }

        /// <summary>
        /// 从数据数组中读取Public参数
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool AddRange(byte[] data)
        {
            int k = 0;
            try
            {
                Type = data[k++];
                Mode = data[k++];
                Hide = data[k++];
                Tcpto = data[k++];
                Maxsk = data[k++];
                Server = data[k++];
                Protocol = data[k++];
                // Needs at least 56 bytes. A short array, or port text that Convert.ToInt32
                // rejects, throws; the catch then returns false after the earlier fields have
                // already been assigned.
                RemotePort = Convert.ToInt32(Encoding.ASCII.GetString(data, k, 5));
                k += 5;
                // GetString keeps the zero padding as '\0' characters, so a value shorter than its
                // field reads back longer than it was written.
                RemoteIP = Encoding.ASCII.GetString(data, k, 32);
                k += 32;
                Mac = Encoding.ASCII.GetString(data, k, 12);
                k += 12;


                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine(e.ToString());
            }

            return false;

        }

        public override string ToString()
        {
            return RemoteIP + ":" + RemotePort;
        }

        public WifiPubParameters()
        {
            Type = 0;
            Mode = 0;
            Hide = 0;
            Tcpto = 150;
            Maxsk = 32;
            Server = 0;
            Protocol = 0;
            RemotePort = 49152;
            RemoteIP = "192.168.2.100";
            // The defaults fit the field widths; the Mac text is exactly the 12 bytes ToArray
            // reserves.
            Mac = "000000000000";
        }

        public object Clone()
        {
            // A shallow copy is enough here because no field refers to a mutable object.
            return MemberwiseClone();
        }
    }
}
