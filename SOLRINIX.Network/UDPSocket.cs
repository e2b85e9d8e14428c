/*
 * Wraps a UdpClient as a designer-usable component. Setting Active to true binds the local port
 * and starts a background thread that raises DataReceived for each datagram. StateReceived reports
 * whether the open succeeded or a send failed. Active drives the whole lifecycle: true runs
 * OpenSocket, Listener and CreateServer, then GetUDPData, while false closes the client and stops
 * the thread. Send uses the same client, so outgoing data leaves from the listening port, and with
 * IsPack set it first goes through DatagramPack.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Net;
using System.Net.Sockets;
using System.Threading;
namespace SOLRINIX.Network {
    public class UDPSocket : System.ComponentModel.Component {
        /// <summary>
        /// Bound to IPAddress.Any on the port; Receive overwrites it with each sender's address,
        /// and that address is what DataReceived passes on.
        /// </summary>
        private IPEndPoint mEndPoint = null;
        private UdpClient mServer = new UdpClient();
        private Thread mThread;

        private string _host = "127.0.0.1";
        private int _port = 11000;
        private bool _active = false;
        private bool _ispack = false;
        private bool _isserver = true;

        private System.ComponentModel.IContainer components = null;

        public event DataReceivedEventHandler DataReceived;
        public event StateReceivedEventHandler StateReceived;
        #region 属性
        /// <summary>
        /// 本地IP地址
        /// </summary>
        [Description("本地IP地址")]
        [Browsable(true)]
        [Category("localHost")]
        [DefaultValue("127.0.0.1")]
        public string Host {
            get {
                return _host;
            }
            set {
                _host = value;
            }
        }
        /// <summary>
        /// 本地端口号
        /// </summary>
        [Description("本地端口号")]
        [Browsable(true)]
        [Category("localPort")]
        [DefaultValue(11000)]
        public int Port {
            get {
                return _port;
            }
            set {
                _port = value;
            }
        }
        /// <summary>
        /// 激活连接或监听
        /// </summary>
        [Description("激活监听")]
        [Browsable(true)]
        [Category("Active")]
        [DefaultValue(false)]
        public bool Active {
            get {
                return _active;
            }
            // _active is stored before opening or closing, so the receive loop already sees false
            // when the socket closes and exits instead of looping again.
            set {
                _active = value;
                if (_active) {
                    OpenSocket();
                }
                else {
                    CloseSocket();
                }
            }
        }
        /// <summary>
        /// 数据是否打包
        /// </summary>
        [Description("数据是否打包")]
        [Category("IsPack")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool IsPack {
            get {
                return _ispack;
            }
            set {
                _ispack = value;
            }
        }
        /// <summary>
        /// 是否为服务器端
        /// </summary>
        [Description("是否为服务器端,True 为服务器端,False 为客户端")]
        [Category("IsServer")]
        [DefaultValue(false)]
        [Browsable(true)]
        public bool IsServer {
            get {
                return _isserver;
            }
            set {
                _isserver = value;
            }
        }
        #endregion
        /// <summary>
        /// Built from Host and Port and used only as the endpoint reported through StateReceived;
        /// the Host and Port setters do not rebuild it, but Init and CreateServer do.
        /// </summary>
        private IPEndPoint _ipendpoint;

        public UDPSocket() {
            InitializeComponent();
            _ipendpoint = new IPEndPoint(IPTrans.GetIPAddress(_host), _port);
        }

        public UDPSocket(System.ComponentModel.IContainer container) {
            // Joining the container lets its owner dispose this component together with its other
            // components.
            container.Add(this);

            InitializeComponent();
            _ipendpoint = new IPEndPoint(IPTrans.GetIPAddress(_host), _port);
        }

        /// <summary>
        /// Sets every option at once and rebuilds the reported endpoint; it does not reopen a
        /// socket that is already active.
        /// </summary>
        public void Init(string host, int port, bool server, bool pack) {
            _port = port;
            _host = host;
            _isserver = server;
            _ispack = pack;
            _ipendpoint = new IPEndPoint(IPTrans.GetIPAddress(_host), _port);
        }

        /// <summary>
        /// 启动Socket
        /// </summary>
        private SocketException CreateServer() {
            try {
                _ipendpoint = new IPEndPoint(IPTrans.GetIPAddress(_host), _port);
                mEndPoint = new IPEndPoint(IPAddress.Any, _port); //用于标示服务端监听的IP段
                // Closes any previous client, including the unbound one from the field
                // initializer, so reopening does not leave another socket holding the port.
                if (mServer != null)
                    mServer.Close();
                // Binds every local interface on _port; if the port is already in use, the
                // SocketException is returned to Listener rather than thrown.
                mServer = new UdpClient(_port);   //创建服务端监听的端口
                //关掉udp接收不到发送端关闭后的ICMP错误提示
                uint IOC_IN = 0x80000000;
                uint IOC_VENDOR = 0x18000000;
                uint SIO_UDP_CONNRESET = IOC_IN | IOC_VENDOR | 12;
                // The control code's top bit does not fit in a positive int, so it is cast
                // unchecked; the option value is the single byte converted from false.
                if (Type.GetType("Mono.Runtime") == null) mServer.Client.IOControl(unchecked((int)SIO_UDP_CONNRESET), new byte[] { Convert.ToByte(false) }, null);
            }
            catch (SocketException ex) {
                return ex;
            }
            return null;
        }

        /// <summary>
        /// udp 监听
        /// </summary>
        protected void Listener() {

            if (CreateServer() == null) {
                if (null != StateReceived)
                    StateReceived(_ipendpoint, NetState.Connected);
            }
            else {
                // On failure the flag is cleared, so Active reads false and no receive thread is
                // started.
                _active = false;
                if (null != StateReceived)
                    StateReceived(_ipendpoint, NetState.ExceptionDis);
                return;
            }
            try {
                // A receive thread left from an earlier open is ended, so only one reads the socket.
                if (null != mThread) mThread.Abort();
                mThread = new Thread(new ThreadStart(GetUDPData));
                mThread.IsBackground = true;   // a blocked Receive does not keep the process alive
                mThread.Start();
            }
            catch (Exception e1) { System.Windows.Forms.MessageBox.Show(e1.ToString()); }

        }
        /// <summary>
        /// 监听收到的数据
        /// </summary>
        private void GetUDPData() {

            byte[] receiveBytes; //接收的缓冲区

            // Each Receive blocks until a datagram arrives; errors are only logged and the loop
            // keeps going while _active is true, so clearing the flag and then closing the socket
            // ends it.
            while (_active) {
                try {

                    receiveBytes = mServer.Receive(ref mEndPoint); //Receive函数将缓冲区的数据返回以byte数据
                    // Handlers run on this background thread, not the UI thread, so any Windows
                    // Forms controls they touch need Invoke.
                    if (null != DataReceived)
                        DataReceived(mEndPoint, receiveBytes);  //事件代理函数，用来将接收数据送回

                    Thread.Sleep(0);
                }
                catch (Exception ex) {
                    Console.WriteLine(ex.ToString());
                }
            }
        }

        private void CallBackMethod(IAsyncResult ar) {
            DataReceivedEventHandler dc = (DataReceivedEventHandler)ar.AsyncState;
            dc.EndInvoke(ar);
        }

        /// <summary>
        /// udp 发数据
        /// </summary>
        public void Send(IPEndPoint iep, byte[] msg) {

            try {
                List<byte> rawData = new List<byte>();

                List<byte> pack = new List<byte>();

                // With packing on, msg is copied into a list and the bytes sent are whatever
                // DatagramPack leaves in pack; otherwise msg is sent unchanged.
                if (_ispack) {
                    rawData.AddRange(msg);
                    DatagramPack dataPck = new DatagramPack();
                    dataPck.Pack(rawData, ref pack);
                }
                else {
                    pack.AddRange(msg);
                }
                mServer.Send(pack.ToArray(), pack.Count, iep);
            }
            catch (Exception e) {
                Console.WriteLine(e.Message);
                // Any send failure, including a closed client, is reported as ExceptionDis against
                // the local endpoint rather than iep.
                if (null != StateReceived)
                    StateReceived(_ipendpoint, NetState.ExceptionDis);
            }
        }

        public void Send(string Host, int Port, byte[] msg) {
            IPEndPoint ipe = new IPEndPoint(IPTrans.GetIPAddress(Host), Port);
            Send(ipe, msg);
        }

        /// <summary>
        /// 开始Socket
        /// </summary>
        private void OpenSocket() {
            Listener();
        }

        /// <summary>
        /// 关闭Socket
        /// </summary>
        private void CloseSocket() {
            // Closing first makes a blocked Receive return with an error; the short sleep gives
            // the loop time to see _active as false before the thread is aborted.
            if (null != mServer)
                mServer.Close();
            if (null != mThread) {
                Thread.Sleep(30);
                this.mThread.Abort();
            }
        }

        protected override void Dispose(bool disposing) {
            // Disposing while active closes the client and ends the receive thread, as setting
            // Active to false does.
            if (disposing && _active) Active = false;
            if (disposing && components != null) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
        }
    }
}
