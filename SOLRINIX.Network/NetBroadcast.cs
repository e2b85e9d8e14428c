/*
 * Finds network modules and exchanges their command frames by UDP broadcast: one socket with
 * broadcast enabled sends to the broadcast Address and module Port (program settings
 * BroadcastAddress and BroadcastPort in the .config file) and receives the modules' replies on a
 * background thread. A reply starting with 0xCC goes to ParamReceived, any other (search text
 * "IP,MAC,DevName") to BroadcastReceived.
 */
using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SOLRINIX.Network
{
    public class NetBroadcast
    {
        public delegate void DataReceivedEventHandler(IPEndPoint iep, byte[] data);

        /// <summary>搜索应答 "IP,MAC,DevName", 在接收线程上触发</summary>
        public event DataReceivedEventHandler BroadcastReceived;
        /// <summary>参数应答(0xCC 开头), 在接收线程上触发</summary>
        public event DataReceivedEventHandler ParamReceived;

        /// <summary>广播地址, 真实网络为 255.255.255.255, 本机测试为 127.255.255.255</summary>
        public static string Address = ConfigurationManager.AppSettings["BroadcastAddress"] ?? "255.255.255.255";
        /// <summary>模块监听的端口</summary>
        public static int Port = Convert.ToInt32(ConfigurationManager.AppSettings["BroadcastPort"] ?? "48899");
        /// <summary>搜索请求</summary>
        public static readonly byte[] SearchRequest = Encoding.ASCII.GetBytes("SEARCH");

        private UdpClient mClient;
        private volatile bool mActive;

        public void Start()
        {
            // 本机回环广播时只绑定回环地址
            IPAddress local = IPAddress.Parse(Address).GetAddressBytes()[0] == 127 ? IPAddress.Loopback : IPAddress.Any;
            UdpClient client = new UdpClient(new IPEndPoint(local, 0));
            client.EnableBroadcast = true;
            mClient = client;
            mActive = true;
            Thread thread = new Thread(delegate() { Receive(client); });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            mActive = false;
            if (mClient != null) mClient.Close();
        }

        public void Broadcast()
        {
            TransData(SearchRequest);
        }

        public void TransData(byte[] data)
        {
            mClient.Send(data, data.Length, new IPEndPoint(IPAddress.Parse(Address), Port));
        }

        private void Receive(UdpClient client)
        {
            IPEndPoint iep = new IPEndPoint(IPAddress.Any, 0);
            while (mActive)
            {
                try
                {
                    byte[] data = client.Receive(ref iep);
                    DataReceivedEventHandler handler = data.Length > 0 && data[0] == 0xCC ? ParamReceived : BroadcastReceived;
                    if (mActive && handler != null) handler(iep, data);
                }
                catch (Exception ex)
                {
                    if (mActive) Console.WriteLine(ex.Message);
                }
            }
        }
    }
}
