/*
 * Runs an asynchronous TCP server. Start binds an IPv4 socket on the given port, listens, and
 * chains BeginAccept callbacks. Each accepted socket is wrapped in a Session, stored in a
 * Hashtable under its Id, and given its own receive buffer, which travels with the socket in the
 * BeginReceive state. Received bytes are copied onto a clone of the stored session and raised
 * through DataReceived and NetEvent. A zero-length read or a socket error goes through closeclient
 * to CloseSession, which raises the disconnect events, removes the session under the table's
 * SyncRoot lock and closes its socket. Start must run before Send, CloseAllClient or Stop, because
 * it creates the table and the socket; Stop sets the table back to null.
 */
namespace SOLRINIX.Network
{
	using System;
	using System.Net;
	using System.Net.Sockets;
	using System.Diagnostics;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Security;

    /// <summary>
	/// TCPSvr描述.
	/// </summary>
	public class TcpSvr
    {
        public const int defaultmaxclient = 100;
		public const int defaultbuffersize = 65536;
		/// <summary>
		/// 65536 * 10 = 655360 bytes.
		/// </summary>
		public const int maxdatagramsize = 65536 * 10; //自定义TCPSVR的最大数据报文大小...64K*10=640K左右的字节包...

        private ushort _port;
		private ushort _maxclient;
		private bool   _isrun;
		private Socket _svrsock;
		private Hashtable _sessiontable;
		/// <summary>
		/// Compared with _maxclient in acceptconn to turn away connections; CloseSession resets it
		/// from the table size rather than decrementing it.
		/// </summary>
		private ushort _clientcount;
        //自定义TCP的相关事件处理器...
        public event NetEventHandler ConnectedReceived;
        public event NetEventHandler DisConnectedReceived;
        public event NetEventHandler FullServerReceived;
        public event NetEventHandler DataReceived;
        public event NetEventHandler NetEvent;

        /// <summary>
        /// Only stores the settings; nothing is bound or opened until Start.
        /// </summary>
        public TcpSvr(ushort port , ushort maxclient)
		{
			_port = port;				//服务器监听的端口号..
			_maxclient = maxclient;			//服务器支持的最大客户数...
		}

		/// <summary>
		/// Uses defaultmaxclient, so the server holds up to 100 sessions.
		/// </summary>
		public TcpSvr(ushort port) : this(port , defaultmaxclient)
		{
		}

        //公共属性区...
        public Socket ServerSocket
		{
			get { return _svrsock; }
		}

		public Hashtable SessionTable
		{
			get { return _sessiontable; }
		}

		public int Capacity
		{
			get { return _maxclient; }
		}

		public int SessionCount
		{
			get { return _clientcount; }
		}

		public bool IsRun		
		{
			get { return _isrun;	 }
		}
        //=============================
        //公共方法区(对外提供的成员函数,供外部方法进行调用)
        
        //启动自定义的TCPSVR...
		public virtual void Start()
		{
			if(_isrun) throw new ApplicationException("tcpsvr已在运行.");

			// Recreated on every Start, because Stop sets the table to null; the initial capacity
			// is the client limit.
			_sessiontable = new Hashtable(_maxclient);
			_svrsock = new Socket(AddressFamily.InterNetwork,SocketType.Stream,ProtocolType.Tcp);
			IPEndPoint iep = new IPEndPoint(IPAddress.Any , _port);
			_svrsock.Bind(iep);         //把服务器的端口号和本地IP绑定,用来服务监听客户端连接服务器端口..
			// The backlog caps pending, not-yet-accepted connections; the number of live sessions
			// is capped separately by the _clientcount check in acceptconn.
			_svrsock.Listen(_maxclient);	//服务器允许保持的最大客户端的个数..
            _isrun = true;					//服务器已处于运行状态中(先于BeginAccept,刚启动就连入的客户端也被接受)...
            _svrsock.BeginAccept(new AsyncCallback(acceptconn),_svrsock);
		}
		//停止...
		public virtual void Stop()
		{
			if(!_isrun)         //如果是true，则为运行状态..
                throw new ApplicationException("tcpsvr已停止");

			// Cleared first, so a pending accept callback returns at its _isrun check without
			// posting another BeginAccept.
			_isrun = false;
            if (_svrsock.Connected)
            {
                _svrsock.Shutdown(SocketShutdown.Both);
            }
			CloseAllClient();   //关闭所有连接到本Socket端口的客户端上的连接..
			_svrsock.Close();   //关闭服务器端的侦听作用..
			_sessiontable = null;//清除HashTable句柄..
		}
		//关闭所有与本心跳SVR连接的客户端的Session会话通道..
		public virtual void CloseAllClient()
		{
			// An exception from any session's Close ends the loop early and is swallowed, and then
			// Clear and the count reset do not run.
			try
			{
				foreach(Session comer in _sessiontable.Values)
				{
					comer.Close();
				}
				_sessiontable.Clear();
				_clientcount = 0;   //会话表已清空,连接数随之归0..
			}
			catch
			{
			}

		}
		//根据某个会话ID号[通道]终止某个客户端的会话连接通道..
		public virtual void CloseSession(Session closeclient)
		{
			Debug.Assert(closeclient != null);
			if(closeclient != null)
			{
				// Cleared before the events fire, so disconnect subscribers see the session
				// without the last received data.
				closeclient.Datagram = null;		//断开通讯了，清空数据报文...
                //如果有自定义的事件发送函数的话..
                if (DisConnectedReceived != null || NetEvent != null)
                {
                    //产生一个客户端已成功断开的信号量，并通知给订阅者...
                    if (DisConnectedReceived != null)
                     DisConnectedReceived(this, new NetEventArgs(closeclient));
                    if (NetEvent != null)
                     NetEvent(this, new NetEventArgs(closeclient, NetState.DisConnected));
                }
                lock (_sessiontable.SyncRoot)   //与接入新客户端互斥..
                {
                    _sessiontable.Remove(closeclient.Id);	//从会话Table中删除..
                    _clientcount = (ushort)_sessiontable.Count;	//连接会话数即表中的会话数(重复关闭同一会话也不会多减)...
                    if(_clientcount < 0) _clientcount = 0;  //安全但为0..
                }
				// The socket is closed last, so disconnect handlers run while it is still open.
				closeclient.Close();				    //关闭相关的通讯Socket通道..
			}
		}
		//向某个客户端发送数据报文通道，由某个客户端提供[异步方式]...
		public virtual void Send(Session recvdataclient , byte[] datagram)
		{
            try
            {
                // The socket is passed as the async state so that senddataend can call EndSend on
                // it.
                recvdataclient.ClientSocket.BeginSend(datagram, 0, datagram.Length,
                                                         SocketFlags.None, new AsyncCallback(senddataend), recvdataclient.ClientSocket);
            }
            catch (System.Exception exp)
            {
                Console.WriteLine(exp.ToString());
                // If the socket's session is no longer in the table, closeclient throws
                // ApplicationException out of this catch block.
                closeclient(recvdataclient.ClientSocket, Session.exittype.exceptionexit);
            }
		}
        //向某个客户端发送数据报文通道，由某个客户端提供[异步方式]...
        public virtual void Send(IPEndPoint iep, byte[] datagram)
        {
            try
            {
                foreach( Session recvdataclient in SessionTable.Values)
                {
                    // IPEndPoint equality compares address and port, so every session whose remote
                    // endpoint matches gets the datagram.
                    if (object.Equals(iep, recvdataclient.ClientSocket.RemoteEndPoint))
                    {
                        Send(recvdataclient, datagram);
                    }
                }
            }
            catch (System.Exception exp)
            {
                Console.WriteLine(exp.ToString());
            }
        }
		//***************************************************
		//*************************************公共事件处理器区
		//***************************************************
		//连接字符串 　以及记数信号已交好到NetArgs事件数据参数区里面去了...
		//传送过来到NetArgs事件参数里面...客户端连接到Svr服务端的判断..
		//有新的基于TCP的客户端的Socket通道的动态连接到本心跳的服务器上了..

		#region Nested classes to support the socket.accept instance method.
		protected virtual void acceptconn(IAsyncResult iar)
		{
            //客户端Socket通道和客户端的处于监听状态中的服务器端Socket通道...
            Socket client , clientsvrlistensocket;
			//把客户端的连接会话Session对象用某个客户端的连接会话通道进行赋值...
            Session newone;		
			// After Stop, the callback returns here and does not re-arm the accept loop.
			if(!_isrun)
			{ 
				return; 
			}
            //获得处于监听状态中的服务器端Socket对象的引用....
            clientsvrlistensocket = (Socket)iar.AsyncState;
			client = null;
			//与某个连接到服务器的客户端建立某种关系并彼此知道对方..
			try
			{
				// If EndAccept fails, client stays null and the method falls through to the
				// BeginAccept re-arm at the end.
				client = clientsvrlistensocket.EndAccept(iar); 
			}
			catch(Exception exp)
			{
				Console.WriteLine(exp.ToString());
			}
            //成功获得客户端会话Client ===> SoCKet通道引用....
            if (client != null)
            {
                //如果客户端通道已经超出预设的服务器提供的客户端连接量,那么回收资源...
                if (_clientcount == _maxclient)
                {
                    //如果有自定义的事件发送函数的话..
                    if (FullServerReceived != null || NetEvent != null)
                    {
                        //产生一个服务器已满的信号量，并通知给订阅者...
                        if (FullServerReceived != null)
                            FullServerReceived(this, new NetEventArgs(new Session(client)));
                        if (NetEvent != null)
                            NetEvent(this, new NetEventArgs(new Session(client), NetState.FullServer));
                    }
                    client.Close();								//关闭连接的数据收发功能...
                }
                else
                {
                    //生成连接客户端的会话信号Session对象....
                    newone = new Session(client);
                    // The remote endpoint is cached on the session while the socket is still open.
                    newone.RemoteEndPoint = (IPEndPoint)client.RemoteEndPoint;
                    //加入到HashTable里面去记录到当前需要监测和维护的心跳ID通道编号和引用集合中去...
                    lock (_sessiontable.SyncRoot)   //与关闭会话互斥..
                    {
                        _sessiontable.Add(newone.Id, newone);
                        //计算出总的连接到本SVR里面去的客户端的连接数的个数
                        _clientcount++;
                    }
                    //BeginRecive...进行异步处理过程....
                    //每个客户端使用自己的接收缓冲区,随异步接收一起传递...
                    byte[] recvbuffer = new byte[defaultbuffersize];
                    // The receive is posted before the connected events fire, so data callbacks
                    // can run while connected handlers are still executing.
                    client.BeginReceive(recvbuffer, 0, recvbuffer.Length, SocketFlags.None,
                                          new AsyncCallback(receivedata), new object[] { client, recvbuffer });//传递当前指向的客户端Socket通讯通道...receivedata...当数据报文到达时...
                    //如果有自定义的事件发送函数的话..也发射连接成功的事件...
                    if (ConnectedReceived != null || NetEvent != null)
                    {
                        //产生一个客户端已成功连接的信号量，并通知给订阅者...
                        if (ConnectedReceived != null)
                            ConnectedReceived(this, new NetEventArgs(newone));
                        if (NetEvent != null)
                            NetEvent(this, new NetEventArgs(newone, NetState.Connected | NetState.Accept));
                    }
                }
            }
            // Re-armed after every outcome: a rejected full-server connection, an accepted client,
            // or a failed EndAccept.
            _svrsock.BeginAccept(new AsyncCallback(acceptconn), _svrsock);
		}
		//根据某个Socket对象的句柄从Hashtable结构里面自动匹配到一个句柄
		//刚好等于某个socket对象句柄的反向映射结果...
		private Session findsession(Socket client)
		{
			// The key is built from the socket's OS handle; the indexer returns null when no entry
			// matches.
			SessionID index = new SessionID((int)client.Handle);
 			return (Session)_sessiontable[index];
		}
		//当客户端数据报文到达服务器时被触发调用时,用中断方法来实现异步回调相关的事件执行器..
		protected virtual void receivedata(IAsyncResult iar)
		{
			// The layout [socket, buffer] is set in acceptconn and passed unchanged to each
			// BeginReceive.
			object[] state = (object[])iar.AsyncState;
			Socket client = (Socket)state[0];
			byte[] recvbuffer = (byte[])state[1];
			Session recvdataclient;
            int datagramlen;
            List<byte> databytes;
            int readindex;
            try
            {
                // A result of 0 means the peer shut down its side of the connection.
                datagramlen = client.EndReceive(iar);
                //如果接收到的数据报文长度为0的话...
                if (datagramlen == 0)
                {
                    //把客户端连接丢弃掉..
                    closeclient(client, Session.exittype.normalexit);
                    return;
                }
                // Exactly datagramlen bytes are copied; for example, if 10 bytes arrive, databytes
                // holds recvbuffer[0] to recvbuffer[9]. The copy is needed because the same buffer
                // is refilled by the next receive.
                databytes = new List<byte>();	//清空原来引用的对象，并创建新的数据缓冲区空间...
				readindex = 0;
				while(readindex < datagramlen)
				{
                    databytes.Add(recvbuffer[readindex++]);
				}
                //如果有自定义的事件发送函数的话..接受基于TCP的字节化的数据传输通道数据..
                if (DataReceived != null || NetEvent != null)
                {
                    //根据当前的IP的数据报文来源的地址来查找对应的记录在SessionTable里面记录对象引用..
                    recvdataclient = findsession(client);
                    //必须要能够找到匹配的用以映射的到SessionTable的匹配上的Key值作为索引维度...
                    Debug.Assert(recvdataclient != null);
                    //为了发送数据报向某个客户端，这个操作可以调用心跳服务器自定义的句柄实现向某个列表当中的客户端发送数据报文...
                    Session nextclient = (Session)recvdataclient.Clone();
                    nextclient.Datagram = databytes;

                    //产生一个数据已接收的信号量，并通知给订阅者...
                    if (DataReceived != null)
                        DataReceived(this, new NetEventArgs(nextclient));
                    if (NetEvent != null)
                        NetEvent(this, new NetEventArgs(nextclient, NetState.Received));
                }
                // Each client keeps one receive outstanding at a time. If the socket has already
                // been closed by CloseSession or Stop, the ObjectDisposedException ends this chain
                // silently.
                client.BeginReceive(recvbuffer, 0, recvbuffer.Length,
                                      SocketFlags.None, new AsyncCallback(receivedata), state);
            }
            catch(SocketException)
            {
				//任何接收错误(不只是10054连接被重置)都结束该会话..
				closeclient(client , Session.exittype.exceptionexit);
			}
			catch(ObjectDisposedException)
			{
			}
		}

		protected virtual void closeclient(Socket client , Session.exittype exittype)
		{
			Debug.Assert(client != null);
			// The socket is looked up by its handle; if no session matches, the else branch
			// throws.
			Session closeclient = findsession(client);
			if(closeclient != null)
			{
				// The exit type is set before CloseSession, so disconnect handlers can read why
				// the session ended.
				closeclient.TypeOfExit = exittype;
				CloseSession(closeclient);
			}
			else
			{
				throw new ApplicationException("需要关闭的Socket对象不存在");
			}
		}

		protected virtual void senddataend(IAsyncResult iar)
		{
            // This is the client socket passed as state by Send.
            Socket resetclient = (Socket)iar.AsyncState;
			//发送中客户端断开:错误在此截住,会话由接收回调关闭..
			try
			{
				resetclient.EndSend(iar);
			}
			catch(SocketException exp)
			{
				Console.WriteLine(exp.ToString());
			}
			catch(ObjectDisposedException)
			{
			}
		}

        #endregion
    }
}
