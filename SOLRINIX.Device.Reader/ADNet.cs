/*
 * A TCP client link to the reader, built on TCPSocket. Connect creates a fresh socket, subscribes
 * to its state and data events, and activates it. The connection result is then reported later,
 * when mSocket_StateReceived maps the socket's states to CommState. mConnected records whether
 * CONNECT has been raised, so DISCONNECT is raised at most once per connection, whether the socket
 * drops or DisConnect is called.
 */
using System.Net;
using SOLRINIX.Network;

namespace SOLRINIX.Device.Reader
{
    /// <summary>
    /// 网络链路: TCP 客户端 (Connect(IP, 端口))
    /// </summary>
    public class ADNet : ADSio
    {
        private TCPSocket mSocket = null;
        /// <summary>
        /// volatile because the state handler writes it while Send and bConnected read it.
        /// </summary>
        private volatile bool mConnected = false;

        public override bool bConnected
        {
            get { return mConnected; }
        }

        public override void Connect(string host, int port)
        {
            DisConnect();
            mSocket = new TCPSocket();
            mSocket.Init(host, port, false, false);
            // The handlers are attached before Active is set, so states raised during activation
            // are not lost.
            mSocket.StateReceived += new StateReceivedEventHandler(mSocket_StateReceived);
            mSocket.DataReceived += new DataReceivedEventHandler(mSocket_DataReceived);
            mSocket.Active = true;
        }

        private void mSocket_StateReceived(IPEndPoint iep, NetState state)
        {
            switch (state)
            {
                case NetState.Connected:
                    mConnected = true;
                    OnStatusConnected(CommState.CONNECT);
                    break;
                case NetState.ErrorConnected:
                    // A failed connect leaves mConnected false, so the disconnect states that
                    // follow do not report DISCONNECT.
                    OnStatusConnected(CommState.CONNECT_FAIL);
                    break;
                case NetState.DisConnected:
                case NetState.ExceptionDis:
                    // DISCONNECT is reported only for a connection that had reported CONNECT, and
                    // it clears the flag so a second drop state is ignored.
                    if (mConnected)
                    {
                        mConnected = false;
                        OnStatusConnected(CommState.DISCONNECT);
                    }
                    break;
            }
        }

        private void mSocket_DataReceived(IPEndPoint iep, byte[] data)
        {
            OnByteReceived(data);
        }

        public override void DisConnect()
        {
            if (mSocket == null) return;
            TCPSocket socket = mSocket;
            // mSocket is cleared and the handlers are removed before deactivation, so the socket's
            // own disconnect state cannot reach mSocket_StateReceived. DISCONNECT is raised below
            // instead. Removing a newly built delegate works because delegate equality compares
            // target and method.
            mSocket = null;
            socket.StateReceived -= new StateReceivedEventHandler(mSocket_StateReceived);
            socket.DataReceived -= new DataReceivedEventHandler(mSocket_DataReceived);
            socket.Active = false;
            if (mConnected)
            {
                mConnected = false;
                OnStatusConnected(CommState.DISCONNECT);
            }
        }

        public override bool Send(byte[] data)
        {
            TCPSocket socket = mSocket;
            if (!mConnected || socket == null) return false;
            // 发送失败时 TCPSocket 报 ExceptionDis, mConnected 随之为 false
            socket.Send((IPEndPoint)null, data);
            return mConnected;
        }
    }
}
