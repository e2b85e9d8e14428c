/*
 * TCP client: Connect is synchronous and throws SocketException on failure; then data is received
 * asynchronously and raised as DataReceived with a Session that holds just the new bytes.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace SOLRINIX.Network
{
    /// <summary>
    /// It holds one session at a time, and only one receive is outstanding at a time. Each callback
    /// issues the next BeginReceive only after its handlers have returned.
    /// </summary>
    public class TcpCli
    {
        private Session _session;
        /// <summary>
        /// One buffer serves every receive. The bytes are copied into a new Session before the next
        /// BeginReceive can overwrite them.
        /// </summary>
        private byte[] _recvdatabuffer = new byte[TcpSvr.defaultbuffersize];
        private bool _isconnected = false;

        public event NetEventHandler ConnectedReceived;
        public event NetEventHandler DisConnectedReceived;
        public event NetEventHandler DataReceived;
        public event NetEventHandler NetEvent;

        public bool IsConnected
        {
            get { return _isconnected; }
        }

        /// <summary>
        /// It is IPv4 only. On failure the socket is closed and the exception rethrown, with no
        /// events raised. On success ConnectedReceived and NetEvent fire before the first receive
        /// is started.
        /// </summary>
        public void Connect(string host, int port)
        {
            Socket sock = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            try
            {
                sock.Connect(new IPEndPoint(IPTrans.GetIPAddress(host), port));
            }
            catch (SocketException)
            {
                sock.Close();
                throw;
            }
            _session = new Session(sock);
            _isconnected = true;
            if (ConnectedReceived != null)
                ConnectedReceived(this, new NetEventArgs(_session));
            if (NetEvent != null)
                NetEvent(this, new NetEventArgs(_session, NetState.Connected));
            sock.BeginReceive(_recvdatabuffer, 0, _recvdatabuffer.Length, SocketFlags.None,
                new AsyncCallback(receivedata), _session);
        }

        /// <summary>
        /// Connect must have succeeded first, since _session is null until then.
        /// </summary>
        public void Send(byte[] datagram)
        {
            _session.ClientSocket.Send(datagram);
        }

        /// <summary>
        /// Clearing _isconnected before closing makes the pending receive's disconnected call
        /// return early. A local Close therefore raises no disconnect events, and its EndReceive on
        /// the closed socket ends at the ObjectDisposedException catch.
        /// </summary>
        public void Close()
        {
            if (!_isconnected) return;
            _isconnected = false;
            _session.Close();
        }

        private void receivedata(IAsyncResult iar)
        {
            Session session = (Session)iar.AsyncState;
            int len;
            try
            {
                len = session.ClientSocket.EndReceive(iar);
            }
            catch (SocketException)
            {
                disconnected(session, Session.exittype.exceptionexit);
                return;
            }
            catch (ObjectDisposedException)
            {
                return;
            }
            // Zero bytes means the peer closed its side in an orderly way.
            if (len == 0)
            {
                disconnected(session, Session.exittype.normalexit);
                return;
            }
            // Handlers get a clone whose Datagram holds just this reception. For example, len 5
            // copies buffer bytes 0 to 4 into a 5-item list, and the original session's list is
            // untouched.
            Session next = (Session)session.Clone();
            next.Datagram = new List<byte>(len);
            for (int i = 0; i < len; i++) next.Datagram.Add(_recvdatabuffer[i]);
            if (DataReceived != null)
                DataReceived(this, new NetEventArgs(next));
            if (NetEvent != null)
                NetEvent(this, new NetEventArgs(next, NetState.Received));
            // Re-arming happens after the handlers return, so slow handlers delay the next
            // reception.
            try
            {
                session.ClientSocket.BeginReceive(_recvdatabuffer, 0, _recvdatabuffer.Length, SocketFlags.None,
                    new AsyncCallback(receivedata), session);
            }
            catch (ObjectDisposedException) { }
            catch (SocketException)
            {
                disconnected(session, Session.exittype.exceptionexit);
            }
        }

        private void disconnected(Session session, Session.exittype exittype)
        {
            // The flag makes the disconnect events fire at most once until Connect sets it again.
            if (!_isconnected) return;
            _isconnected = false;
            session.TypeOfExit = exittype;
            session.Close();
            if (DisConnectedReceived != null)
                DisConnectedReceived(this, new NetEventArgs(session));
            if (NetEvent != null)
                NetEvent(this, new NetEventArgs(session, NetState.DisConnected));
        }
    }
}
