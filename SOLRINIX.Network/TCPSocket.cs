/*
 * Wraps either a TCP server (TcpSvr) or a TCP client (TcpCli) in one designer component, chosen by
 * IsServer when Active is set to true. Setting Active to true runs OpenSocket, then Listener, then
 * CreateServer or CreateClient. That builds a fresh transport and hooks its connect, disconnect,
 * data and net notices to private handlers, which re-raise them as StateReceived, DataReceived and
 * NetEvent. Incoming bytes pass through AddNewDataReceived, which unframes them with DatagramPack
 * when IsPack is true, and Send frames outgoing bytes the same way. Set Host, Port, IsServer and
 * IsPack, or call Init, before Active, because the transport reads them only when it is created.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.ComponentModel;


namespace SOLRINIX.Network
{
    /// <summary>
    /// mServer and mClient stay assigned after closing and are replaced only when their own mode is
    /// opened again, so both can exist after a mode switch.
    /// </summary>
    public class TCPSocket : Component
    {
        private TcpSvr mServer = null;
        private TcpCli mClient = null;
        /// <summary>
        /// Built from _host and _port only in the constructors and Init, and used only as the
        /// address in StateReceived notices from Listener and Send; CreateServer and CreateClient
        /// read _host and _port directly.
        /// </summary>
        private IPEndPoint _ipendpoint = null;

        /// <summary>
        /// 服务器获取客户端数据事件
        /// </summary>
        public event DataReceivedEventHandler DataReceived;

        /// <summary>
        /// 状态通知事件,包括网络状态的通知
        /// </summary>
        public event StateReceivedEventHandler StateReceived;

        /// <summary>
        /// 网络事件通知
        /// </summary>
        public event NetEventHandler NetEvent;

        #region Attributes
        /// <summary>
        /// 属性：本地IP地址
        /// </summary>
        private string _host = "127.0.0.1";
        /// <summary>
        /// 属性：本地端口号
        /// </summary>
        private int _port = 11000;
        /// <summary>
        /// 属性：激活监听
        /// </summary>
        private bool _active = false;
        /// <summary>
        /// 属性：数据是否打包,True打包,False不打包
        /// </summary>
        private bool _ispack = false;
        /// <summary>
        /// 属性：是否为服务器端,True为服务器端,False为客户端
        /// </summary>
        private bool _isserver = false;

        [Category("localHost")]
        [Description("本地IP地址")]
        [Browsable(true)]
        [DefaultValue("127.0.0.1")]
        public string Host
        {
            get { return _host; }
            set { _host = value; }
        }
        [Category("localPort")]
        [Description("本地端口号")]
        [Browsable(true)]
        [DefaultValue(11000)]
        public int Port
        {
            get { return _port; }
            set { _port = value; }
        }
        [Category("Active")]
        [Description("激活监听")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool Active
        {
            get { return _active; }
            // Setting the value does the work: true opens a server or client according to
            // _isserver, false closes whatever transports exist. Setting true again builds a new
            // transport after closing the old client, or stopping the old server.
            set 
            {
                _active = value;
                if (_active)
                { 
                    OpenSocket (); 
                }
                else
                {
                    CloseSocket();
                }

            }
        }

        [Category("IsPack")]
        [Description("数据是否打包")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool IsPack
        {
            get { return _ispack; }
            set { _ispack = value; }
        }


        [Category("IsServer")]
        [Description("是否为服务器端,True 为服务器端,False 为客户端")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool IsServer
        {
            get { return _isserver; }
            set { _isserver = value; }
        }

        [Category("IsConnected")]
        [Description("客户端连接状态")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool IsConnected
        {
            // False until client mode has been opened through Active, which creates mClient.
            get { return mClient != null && mClient.IsConnected; }
        }

        [Category("IsRun")]
        [Description("服务器端状态")]
        [Browsable(true)]
        [DefaultValue(false)]
        public bool IsRun
        { 
            // False until server mode has been opened through Active, which creates mServer.
            get {  return mServer != null && mServer.IsRun;}
        }

        /// <summary>
        /// Receive buffers used only when IsPack is true; each entry is a clone of the first
        /// Session seen with a given Id.Id, and its Datagram holds bytes carried over to the next
        /// reception.
        /// </summary>
        private List<Session> lstSession = new List<Session>();

        private System.ComponentModel.IContainer components = null;
        #endregion



 
        /// <summary>
        /// 初始化一个主题对象
        /// </summary>
        /// <returns>构造对象</returns>
        public TCPSocket()
        {
            InitializeComponent();

            _ipendpoint = new IPEndPoint ( IPTrans.GetIPAddress(_host), _port);
        }
        /// <summary>
        /// 初始化一个处理对象，根据参数创建一个通讯Socket对象
        /// </summary>
        /// <param name="container"></param>
        public TCPSocket(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();

            _ipendpoint = new IPEndPoint(IPTrans.GetIPAddress(_host), _port);
        }
        /// <summary>
        /// 初始化参数信息，并不打开设备
        /// </summary>
        /// <param name="host">主机名</param>
        /// <param name="port">端口号</param>
        /// <param name="server">是否作为服务器端</param>
        /// <param name="pack">是否数据打包</param>
        public void Init(string host, int port, bool server, bool pack)
        {
            _port = port;
            _host = host;
            _isserver = server;
            _ispack = pack;
            // After construction only Init rebuilds _ipendpoint; setting Host or Port through the
            // properties leaves it unchanged.
            _ipendpoint = new IPEndPoint(IPTrans.GetIPAddress(_host), _port);
        }


        #region 服务器端
        /// <summary>
        /// 创建TCP服务器端
        /// </summary>
        private System.Net.Sockets.SocketException CreateServer()
        {
            // Only SocketException becomes a return value; null means the server started, and any
            // other exception propagates to the code that set Active.
            try
            {
                if (mServer != null)
                {
                    mServer.CloseAllClient();
                    // A server still running is stopped, so its listener frees the port.
                    if (mServer.IsRun) mServer.Stop();
                }
                // The port is cast to ushort, so Port must lie within 0 to 65535 for the server to
                // listen on the intended port.
                mServer = new TcpSvr((ushort)_port);
                // Handlers are attached to the new instance only; the replaced server keeps its
                // own subscriptions.
                mServer.ConnectedReceived += new NetEventHandler(mConnectedReceived);
                mServer.DisConnectedReceived += new NetEventHandler(mDisConnectedReceived);
                mServer.DataReceived += new NetEventHandler(mDataReceived);
                mServer.NetEvent += new NetEventHandler(mNetEvent);
                mServer.Start();
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                return ex;
            }
            return null;
        }

        private void mNetEvent(object sender, NetEventArgs e)
        {
            if (NetEvent != null)
            {
                NetEvent(sender, e);
            }
        }

        #endregion
        #region 客户端

        /// <summary>
        /// 创建TCP客户端
        /// </summary>
        private System.Net.Sockets.SocketException CreateClient()
        {
            try
            {
                // Any earlier client is closed before a new one is built, so this component holds
                // at most one client connection.
                if (mClient != null)
                {
                    mClient.Close();
                }
                mClient = new TcpCli();
                mClient.ConnectedReceived += new NetEventHandler(mConnectedReceived);
                mClient.DisConnectedReceived += new NetEventHandler(mDisConnectedReceived);
                mClient.DataReceived += new NetEventHandler(mDataReceived);
                mClient.NetEvent += new NetEventHandler(mNetEvent);
                // Listener raises no notice when a client connects; the Connected state comes only
                // through mConnectedReceived.
                mClient.Connect(_host, _port);
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                return ex;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// 接收TCP连接端口的数据
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">网络事件对象</param>
        private void mDataReceived(object sender, NetEventArgs e)
        { 
            // Data from both the server and the client arrives here, and e.client is the Session
            // carrying the received bytes.
            AddNewDataReceived (e.client); 
        }

        /// <summary>
        /// 添加处理数据接收到的数据信息
        /// </summary>
        /// <param name="session">用于接受的数据Session对象</param>
        private void AddNewDataReceived(Session session)
        {
            #region 数据打包
            //数据拆包
            if (_ispack)
            {
                // tempData gets the session's carried-over bytes followed by the new bytes;
                // packData receives one unframed message if UnPack finds one.
                List<byte> tempData = new List<byte>();
                List<byte> packData = new List<byte>();
                //从当前Client列表中找出该Client存储当前接收到的客户端数据流的列表索引
                int index = -1;//查找会话对象
                //遍历Client列表，找到现在的Client的索引
                for (int i = 0; i < lstSession.Count; i++)
                {
                    // Sessions are matched by Id.Id, so bytes from the same connection keep
                    // accumulating in the same buffer across calls.
                    if (lstSession[i].Id.Id == session.Id.Id)
                    {
                        index = i;
                        tempData.AddRange(lstSession[index].Datagram);
                        tempData.AddRange(session.Datagram);
                        break;
                    }
                }

                //如果Client列表中不存在当前Client，则将当前Client增加到列表中
                if (index < 0)
                {
                    // On a first reception the buffer is only the new bytes; the stored clone's
                    // Datagram is replaced by tempData after unpacking.
                    tempData.AddRange(session.Datagram);
                    //为该Client在列表中创建一个数据流空间，
                    index = lstSession.Count;
                    Session mSession = (Session)session.Clone();
                    lstSession.Add(mSession);
                }


                // UnPack runs until no complete message is left, raising one DataReceived event per
                // message, in order. Example: 3 carried-over bytes plus 5 new bytes give an 8-byte
                // tempData to unpack.
                while (new DatagramPack().UnPack(ref tempData, ref packData))
                {
                    if (DataReceived != null)
                    {
                        DataReceived(session.ClientSocket.RemoteEndPoint as IPEndPoint, packData.ToArray());
                    }
                    packData = new List<byte>();
                }
                // Whatever UnPack leaves in tempData becomes the stored buffer, so the next call
                // for this session starts from those bytes.
                lstSession[index].Datagram.Clear();
                lstSession[index].Datagram.AddRange(tempData);
            }
            else
            {
                // Without framing each reception is forwarded as it arrived, so one send on the
                // far side may be split or merged across several events.
                if (DataReceived != null)
                {
                    DataReceived(session.ClientSocket.RemoteEndPoint as IPEndPoint, session.Datagram.ToArray());
                }
            }

             

            #endregion
        }

        /// <summary>
        /// 接收TCP连接正常／异常断开的通知
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">网络事件对象</param>
        private void mDisConnectedReceived(object sender, NetEventArgs e)
        {
            // Only the client's own connection ending clears _active (the client is closed by
            // then); in server mode a client leaving leaves the server listening and Active true.
            if (sender is TcpCli) _active = false;
            // The closed connection's carried-over bytes are dropped, so a later connection given
            // the same Id starts with an empty buffer.
            for (int i = 0; i < lstSession.Count; i++)
                if (lstSession[i].Id.Id == e.client.Id.Id) lstSession[i].Datagram.Clear();
            // A normal exit is reported as DisConnected; every other exit type is reported as
            // ExceptionDis.
            if (e.client.TypeOfExit == Session.exittype.normalexit)
            {

                if (StateReceived != null)
                {
                    StateReceived(e.client.RemoteEndPoint, NetState.DisConnected);
                }
            }
            else
            {
                if (StateReceived != null)
                {
                    StateReceived(e.client.RemoteEndPoint, NetState.ExceptionDis);
                }
            }
        }

        /// <summary>
        /// 接收TCP连接开启通知
        /// </summary>
        /// <param name="sender">发送者</param>
        /// <param name="e">网络事件对象</param>
        private void mConnectedReceived(object sender, NetEventArgs e)
        {
            // A connection notice from either transport sets _active without running OpenSocket
            // again.
            _active = true;
            if (StateReceived != null)
            {
                StateReceived(e.client.RemoteEndPoint, NetState.Connected);
            }
        }

        /// <summary>
        /// 创建本地监听套接字
        /// </summary>
        protected void Listener()
        {
            // ex is the result of CreateServer or CreateClient, where null means success.
            System.Net.Sockets.SocketException ex;

            if (_isserver)
                ex = CreateServer();
            else
                ex = CreateClient();

            if (ex == null)
            {
                // Only a started server is reported here, as Listen; a client's success is
                // reported by mConnectedReceived.
                if (_isserver)
                {
                    if (StateReceived != null)
                    {
                        StateReceived(_ipendpoint, NetState.Listen);
                    }
                }
            }
            else
            {
                // A failure in either mode is reported as ErrorConnected against _ipendpoint.
                if (StateReceived != null)
                {
                    {
                        StateReceived(_ipendpoint, NetState.ErrorConnected);
                    }
                }
            }
        }

        /// <summary>
        /// 委托回调函数
        /// </summary>
        /// <param name="ar">COM</param>
        private void CallBackMethod(IAsyncResult ar)
        {
            // AsyncState must be the DataReceivedEventHandler whose BeginInvoke produced ar;
            // EndInvoke completes that call and rethrows any exception from the handler.
            DataReceivedEventHandler handle = (DataReceivedEventHandler)ar.AsyncState;
            handle.EndInvoke(ar);
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="iep">目标IP地址 System.Net.IPEndPoint 类型</param>
        /// <param name="msg">发送的数据</param>
        public void Send(IPEndPoint iep, byte[] msg)
        {
            List<byte> tempData = new List<byte>();
            List<byte> packData = new List<byte>();
            //数据打包
            try
            {
                // With framing, DatagramPack.Pack wraps the message into packData; otherwise
                // packData is a plain copy of msg.
                if (_ispack)
                {
                    tempData.AddRange(msg);
                    new DatagramPack().Pack(tempData, ref packData);
                }
                else
                {
                    packData.AddRange(msg);
                }
                //发送数据
                if (_isserver)
                    mServer.Send(iep, packData.ToArray());
                else
                {
                    // In client mode iep is ignored and data goes to the connected server; when
                    // not connected and _ipendpoint is set, an ErrorComm notice is raised and
                    // nothing is sent.
                    if (!mClient.IsConnected && _ipendpoint != null)
                    {
                        if (StateReceived != null)
                        {
                            StateReceived(_ipendpoint, NetState.ErrorComm);
                        }
                    }
                    else
                        mClient.Send(packData.ToArray());
                }
            }
            catch (Exception e)
            {
                // Any exception is written to the console and reported as ExceptionDis for
                // _ipendpoint, not iep.
                Console.WriteLine(e.Message);
                if (StateReceived != null)
                {
                    StateReceived(_ipendpoint, NetState.ExceptionDis);
                }
            }

        }


        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="Host">目标主机名</param>
        /// <param name="Port">目标端口号</param>
        /// <param name="msg">发送的数据</param>
        public void Send(string Host, int Port, byte[] msg)
        {
            // The host string is resolved through IPTrans.GetIPAddress, and the endpoint overload
            // then does the framing and sending.
            IPEndPoint iep = new IPEndPoint(IPTrans.GetIPAddress(Host), Port);
            Send(iep, msg);
        }

        /// <summary>
        /// 打开监听连接
        /// </summary>
        private void OpenSocket()
        {
            Listener();
        }

        /// <summary>
        /// 关闭监听
        /// </summary>
        private void CloseSocket()
        {
            // Both transports are checked because a mode switch can leave the other one assigned;
            // the objects stay assigned afterwards, and a server already stopped is left as it is.
            if (mServer != null && mServer.IsRun)
            {
                mServer.Stop();
                mServer.CloseAllClient();
            }
            if (mClient != null)
            {
                mClient.Close();
            }
        }
 

        /// <summary> 
        /// 资源清理
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposing while active closes the transports as setting Active to false does, then
            // the designer container is disposed.
            if (disposing && _active) Active = false;
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
 

        #region 组件设计器生成的代码
        /// <summary> 
        /// 设计器支持所需的方法 - 不要使用代码编辑器修改
        /// 此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
        }

        #endregion

    }
}
