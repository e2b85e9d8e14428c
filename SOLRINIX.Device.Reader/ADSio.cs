/*
 * Defines the abstract byte link a reader talks through. Subclasses supply connecting,
 * disconnecting and sending raw bytes, and report link changes and incoming bytes through the two
 * events by way of the protected raisers. The string Send overload and Dispose are built on the
 * abstract members, so a subclass only has to supply the transport itself.
 */
using System;
using System.Text;

namespace SOLRINIX.Device.Reader
{
    /// <summary>
    /// 连接状态
    /// </summary>
    public enum CommState
    {
        CONNECT,
        DISCONNECT,
        CONNECT_FAIL,
        OPEN_TIMEOUT,
        OPEN_FAIL
    }

    public class ConnectEventArg : EventArgs
    {
        public CommState Status;

        public ConnectEventArg(CommState status)
        {
            Status = status;
        }
    }

    public class ByteEventArg : EventArgs
    {
        public byte[] Data;

        public ByteEventArg(byte[] data)
        {
            Data = data;
        }
    }

    /// <summary>
    /// 读写器通讯链路(网络、串口、USB)
    /// </summary>
    public abstract class ADSio : IDisposable
    {
        public event EventHandler<ConnectEventArg> StatusConnected;
        public event EventHandler<ByteEventArg> ByteReceived;

        public abstract bool bConnected { get; }

        public abstract void Connect(string host, int port);

        public abstract void DisConnect();

        public abstract bool Send(byte[] data);

        public bool Send(string data)
        {
            // ASCII encoding turns each character outside 0–127 into a '?' byte, so only plain
            // ASCII text goes out unchanged.
            return Send(Encoding.ASCII.GetBytes(data));
        }

        protected void OnStatusConnected(CommState state)
        {
            if (StatusConnected != null) StatusConnected(this, new ConnectEventArg(state));
        }

        protected void OnByteReceived(byte[] data)
        {
            if (ByteReceived != null) ByteReceived(this, new ByteEventArg(data));
        }

        public virtual void Dispose()
        {
            // Disposing closes the link.
            DisConnect();
        }
    }
}
