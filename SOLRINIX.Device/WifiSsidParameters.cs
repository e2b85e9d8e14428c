/*
 * Holds Wi-Fi connection settings and converts them to and from a fixed 106-byte block. ToArray
 * writes four single-byte values, then Key and SSID as zero-padded ASCII, a DHCP byte, and three
 * 15-byte address texts. AddRange reads the same layout back in the same order, so field widths
 * must match in both. Clone gives an independent copy because every field is an int or an
 * immutable string.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SOLRINIX.Device
{
    public class WifiSsidParameters : ICloneable //Wifi模式-SSID
    {
        private int mode;

        public int Mode
        {
            get { return mode; }
            set { mode = value; }
        }
        private int channel;

        public int Channel
        {
            get { return channel; }
            set { channel = value; }
        }
        private int auth;

        public int Auth
        {
            get { return auth; }
            set { auth = value; }
        }
        private int encry;

        public int Encry
        {
            get { return encry; }
            set { encry = value; }
        }
        private string key;

        public string Key
        {
            get { return key; }
            set { key = value; }
        }
        private string ssid;

        public string SSID
        {
            get { return ssid; }
            set { ssid = value; }
        }
        private int dhcp;

        public int DHCP
        {
            get { return dhcp; }
            set { dhcp = value; }
        }
        private string ip;

        public string Ip
        {
            get { return ip; }
            set { ip = value; }
        }
        private string mask;

        public string Mask
        {
            get { return mask; }
            set { mask = value; }
        }
        private string gateway;

        public string Gateway
        {
            get { return gateway; }
            set { gateway = value; }
        }


        /// <summary>
        ///  把ssid转为统一的数据数组
        /// </summary>
        /// <returns></returns>
        public Byte[] ToArray()
        {
            // Layout is Mode, Channel, Auth and Encry (low byte each), then Key in 32 bytes, SSID
            // 24, DHCP 1, Ip 15, Mask 15 and Gateway 15, giving 4 + 32 + 24 + 1 + 45 = 106 bytes.
            int i = 0;
            List<Byte> data = new List<byte>();
            data.Add((byte)Mode);
            data.Add((byte)Channel);
            data.Add((byte)Auth);
            data.Add((byte)Encry);

            // Each text field has its line breaks stripped, is cut to its width and is padded with
            // zero bytes, so an empty Key becomes 32 zeros. A null string throws from Replace,
            // since this method has no try.
            byte[] buff = Encoding.ASCII.GetBytes(Key.Replace("\n", "").Replace("\r", ""));
            for (i = 0; i < buff.Length && i < 32; i++)
            {
                data.Add(buff[i]);
            }
            for (; i < 32; i++)
            {
                data.Add((byte)0);
            }

            buff = Encoding.ASCII.GetBytes(SSID.Replace("\n", "").Replace("\r", ""));
            for (i = 0; i < buff.Length && i < 24; i++)
            {
                data.Add(buff[i]);
            }
            for (; i < 24; i++)
            {
                data.Add((byte)0);
            }

            data.Add((byte)DHCP);

            // Fifteen bytes holds the longest dotted quad: four three-digit octets plus three
            // dots.
            buff = Encoding.ASCII.GetBytes(Ip.Replace("\n", "").Replace("\r", ""));
            for (i = 0; i < buff.Length && i < 15; i++)
            {
                data.Add(buff[i]);
            }
            for (; i < 15; i++)
            {
                data.Add((byte)0);
            }

            buff = Encoding.ASCII.GetBytes(Mask.Replace("\n", "").Replace("\r", ""));
            for (i = 0; i < buff.Length && i < 15; i++)
            {
                data.Add(buff[i]);
            }
            for (; i < 15; i++)
            {
                data.Add((byte)0);
            }

            buff = Encoding.ASCII.GetBytes(Gateway.Replace("\n", "").Replace("\r", ""));
            for (i = 0; i < buff.Length && i < 15; i++)
            {
                data.Add(buff[i]);
            }
            for (; i < 15; i++)
            {
                data.Add((byte)0);
            }


            return data.ToArray();
        }

        /// <summary>
        /// 从数据数组中读取SSID
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public bool AddRange(byte[] data)
        {
            int k = 0;
            // Needs at least 106 bytes. A shorter array throws partway through, and the catch
            // returns false after the earlier fields have already been overwritten.
            try
            {
                Mode = data[k++];
                Channel = data[k++];
                Auth = data[k++];
                Encry = data[k++];
                // The decoded text keeps its zero padding as '\0' characters, so an empty Key
                // written by ToArray reads back as 32 of them rather than as "".
                Key = Encoding.ASCII.GetString(data, k, 32);
                k += 32;
                SSID = Encoding.ASCII.GetString(data, k, 24);
                k += 24;
                DHCP = data[k++];
                Ip = Encoding.ASCII.GetString(data, k, 15);
                k += 15;
                Mask = Encoding.ASCII.GetString(data, k, 15);
                k += 15;
                Gateway = Encoding.ASCII.GetString(data, k, 15);
                k += 15;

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
            return SSID;
        }
        public WifiSsidParameters()
        {
            // The defaults stay within the field widths: the SSID uses 7 of its 24 bytes, and each
            // address text fits in 15.
            Mode = 3;
            Channel = 0;
            Auth = 0;
            Encry = 0;
            Key = "";
            SSID = "AD-TEST";
            DHCP = 1;
            Ip = "192.168.10.115";
            Mask = "255.255.255.0";
            Gateway = "192.168.10.1";
        }

        public object Clone()
        {
            // A shallow copy is enough because ints and strings cannot be changed through the
            // copy.
            return MemberwiseClone();
        }
    }
}
