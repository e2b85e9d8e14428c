/*
 * Stand-in for the network modules that NetConfig finds and configures by UDP broadcast. One
 * process plays one or more modules on this machine's loopback: it receives the broadcasts sent to
 * 127.255.255.255 on the given port and answers each to its sender from 127.0.0.1.
 *   NetModule.exe <port> <IP,MAC,Name> [<IP,MAC,Name> ...]   (the name "AD-WIFI" marks a WiFi module)
 * Each module keeps its parameter bytes (the 106-byte NetDevParam layout) and its MAC mark:
 *   search request "SEARCH"               -> "IP,MAC,DevName", one per module, read from its parameters
 *   7E FF FF 01 32 len MAC XOR (get)      -> CC FF FF 01 32 len parameters XOR
 *   7E FF FF 01 31 len MAC parameters XOR -> stores them; CC FF FF 01 31 00 XOR
 *   7E FF FF 02 31 len MAC mark XOR       -> stores the mark; CC FF FF 02 31 00 XOR
 *   7E FF FF 02 32 len MAC .. XOR         -> CC FF FF 02 32 01 mark XOR
 * A frame for a MAC that no module holds gets no answer.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace NetModule
{
    class Module
    {
        public const int IpAddr = 4, IpPort = 8, NetMask = 14, MacAddr = 26, RemPort = 36, DevName = 88, Tcpto = 104, Length = 106;
        public byte[] Param = new byte[Length];
        public byte Mark;

        public Module(string ip, string mac, string name)
        {
            Param[0] = 1; //服务端
            Param[1] = 1; //TCP
            IPAddress.Parse(ip).GetAddressBytes().CopyTo(Param, IpAddr);
            BitConverter.GetBytes((ushort)49152).CopyTo(Param, IpPort);
            new byte[] { 255, 255, 255, 0 }.CopyTo(Param, NetMask);
            for (int i = 0; i < 6; i++) Param[MacAddr + i] = Convert.ToByte(mac.Substring(i * 2, 2), 16);
            BitConverter.GetBytes((ushort)49153).CopyTo(Param, RemPort);
            Encoding.ASCII.GetBytes(name).CopyTo(Param, DevName);
            Param[Tcpto] = 240;
            Param[Tcpto + 1] = 1;
        }

        public string Mac
        {
            get { return BitConverter.ToString(Param, MacAddr, 6).Replace("-", ""); }
        }

        public string SearchReply()
        {
            string ip = string.Join(".", Param[IpAddr], Param[IpAddr + 1], Param[IpAddr + 2], Param[IpAddr + 3]);
            return ip + "," + Mac + "," + Encoding.ASCII.GetString(Param, DevName, 16).TrimEnd('\0');
        }
    }

    static class Program
    {
        static UdpClient reply = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));

        static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            List<Module> modules = new List<Module>();
            for (int i = 1; i < args.Length; i++)
            {
                string[] m = args[i].Split(',');
                modules.Add(new Module(m[0], m[1], m[2]));
            }
            UdpClient listen = new UdpClient(new IPEndPoint(IPAddress.Parse("127.255.255.255"), port));
            listen.EnableBroadcast = true;
            Console.WriteLine("{0} module(s) on 127.255.255.255:{1}", modules.Count, port);
            while (true)
            {
                IPEndPoint from = new IPEndPoint(IPAddress.Any, 0);
                byte[] req = listen.Receive(ref from);
                if (Encoding.ASCII.GetString(req) == "SEARCH")
                {
                    foreach (Module module in modules)
                    {
                        byte[] text = Encoding.ASCII.GetBytes(module.SearchReply());
                        reply.Send(text, text.Length, from);
                    }
                    continue;
                }
                if (req.Length < 13 || req[0] != 0x7E || req[5] != req.Length - 7 || Xor(req, req.Length - 1) != req[req.Length - 1]) continue;
                string mac = BitConverter.ToString(req, 6, 6).Replace("-", "");
                Module dev = modules.Find(delegate(Module x) { return x.Mac == mac; });
                if (dev == null) continue;
                byte cmd = req[3], msg = req[4];
                if (cmd == 1 && msg == 0x32) Reply(from, cmd, msg, dev.Param);
                else if (cmd == 1 && msg == 0x31 && req.Length - 13 >= Module.Length)
                {
                    Array.Copy(req, 12, dev.Param, 0, Module.Length);
                    Reply(from, cmd, msg, new byte[0]);
                }
                else if (cmd == 2 && msg == 0x31)
                {
                    dev.Mark = req[12];
                    Reply(from, cmd, msg, new byte[0]);
                }
                else if (cmd == 2 && msg == 0x32) Reply(from, cmd, msg, new byte[] { dev.Mark });
            }
        }

        static byte Xor(byte[] data, int count)
        {
            byte x = 0;
            for (int i = 0; i < count; i++) x ^= data[i];
            return x;
        }

        static void Reply(IPEndPoint to, byte cmd, byte msg, byte[] payload)
        {
            byte[] frame = new byte[7 + payload.Length];
            frame[0] = 0xCC;
            frame[1] = frame[2] = 0xFF;
            frame[3] = cmd;
            frame[4] = msg;
            frame[5] = (byte)payload.Length;
            payload.CopyTo(frame, 6);
            frame[frame.Length - 1] = Xor(frame, frame.Length - 1);
            reply.Send(frame, frame.Length, to);
        }
    }
}
