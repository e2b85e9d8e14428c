/*
 * One connection: its socket, an Id taken from the socket handle, the far end's endpoint and the
 * bytes of the current reception (Datagram).
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace SOLRINIX.Network
{
    /// <summary>
    /// Clone gives a copy that shares the socket, Id and RemoteEndPoint but owns its own Datagram
    /// list. TcpCli uses this to hand each reception to handlers without touching the live session.
    /// </summary>
    public class Session : ICloneable
    {
        /// <summary>
        /// TcpCli.disconnected sets normalexit when the peer closes and a receive returns zero
        /// bytes, and exceptionexit when a SocketException ends receiving.
        /// </summary>
        public enum exittype
        {
            normalexit,
            exceptionexit
        }

        private Socket _clientsock;
        private SessionID _id;
        private List<byte> _datagram = new List<byte>();
        private exittype _exittype = exittype.normalexit;
        public IPEndPoint RemoteEndPoint;

        public Session(Socket socket)
        {
            _clientsock = socket;
            // The Id is the socket handle's value, so sessions built on the same socket, or cloned
            // from one another, compare equal through SessionID.Equals.
            _id = new SessionID((int)socket.Handle);
            // RemoteEndPoint stays null when the socket throws SocketException here, or when its
            // endpoint is not an IPEndPoint, because `as` yields null.
            try { RemoteEndPoint = socket.RemoteEndPoint as IPEndPoint; }
            catch (SocketException) { }
        }

        public Socket ClientSocket
        {
            get { return _clientsock; }
        }

        public SessionID Id
        {
            get { return _id; }
        }

        public List<byte> Datagram
        {
            get { return _datagram; }
            set { _datagram = value; }
        }

        public exittype TypeOfExit
        {
            get { return _exittype; }
            set { _exittype = value; }
        }

        /// <summary>
        /// Shutdown is tried only while the socket reports Connected, and any exception from it is
        /// swallowed so that Close still runs.
        /// </summary>
        public void Close()
        {
            try
            {
                if (_clientsock.Connected) _clientsock.Shutdown(SocketShutdown.Both);
            }
            catch (Exception) { }
            _clientsock.Close();
        }

        public object Clone()
        {
            // MemberwiseClone copies references, so only the byte list needs an explicit copy. A
            // null list becomes an empty one.
            Session copy = (Session)MemberwiseClone();
            copy._datagram = _datagram == null ? new List<byte>() : new List<byte>(_datagram);
            return copy;
        }
    }

    public class SessionID
    {
        private int _id;

        public SessionID(int id)
        {
            _id = id;
        }

        public int Id
        {
            get { return _id; }
        }

        public override bool Equals(object obj)
        {
            SessionID other = obj as SessionID;
            // A null or a non-SessionID object gives false. GetHashCode returns the same _id, so
            // equal Ids hash alike and can key a dictionary.
            return other != null && other._id == _id;
        }

        public override int GetHashCode()
        {
            return _id;
        }
    }

    public class NetEventArgs : EventArgs
    {
        public Session client;
        public NetState state;

        /// <summary>
        /// state keeps the default NetState value when this constructor is used.
        /// </summary>
        public NetEventArgs(Session client)
        {
            this.client = client;
        }

        public NetEventArgs(Session client, NetState state)
        {
            this.client = client;
            this.state = state;
        }
    }
}
