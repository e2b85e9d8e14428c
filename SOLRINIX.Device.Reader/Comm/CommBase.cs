/*
 * Wraps a byte link to a reader in a synchronous send-and-wait call. Connect uses ADNet when the
 * host parses as an IP address and ADCom otherwise, subscribes to the link's status and byte
 * events, and polls until it connects or the wait ends. Communication holds mCallLock so only one
 * command waits at a time. While it runs, it sets mCallBuffer so incoming bytes are captured as
 * the reply; at other times received bytes go to the DataReceived event. mBufLock guards
 * mCallBuffer between the receive callback and the waiting caller.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace SOLRINIX.Device.Reader.Comm
{
    /// <summary>
    /// 通讯结果(A20)：0 为成功
    /// </summary>
    public enum ResultCode
    {
        /// <summary>超时或无返回</summary>
        ResultNothing = 1,
        /// <summary>返回不正确</summary>
        ResultIncorrect = 2
    }

    /// <summary>
    /// 通讯错误码(P30)：0 为成功
    /// </summary>
    public enum CommErrorCode
    {
        ERR_RECV_TIMEOUT = 1,
        ERR_SET_PARAMETER = 2
    }

    /// <summary>
    /// 收到数据的一方
    /// </summary>
    public class CommClient
    {
        /// <summary>
        /// 新收到的数据
        /// </summary>
        public byte[] RecvDataBuffer { get; private set; }

        /// <summary>
        /// Keeps the given array reference as it is; no copy is made.
        /// </summary>
        public CommClient(byte[] data)
        {
            RecvDataBuffer = data;
        }
    }

    /// <summary>
    /// 通讯数据事件参数
    /// </summary>
    public class CommEventArgs : EventArgs
    {
        public CommClient Client { get; private set; }

        public CommEventArgs(byte[] data)
        {
            Client = new CommClient(data);
        }
    }

    public delegate void CommEventHandler(object sender, CommEventArgs e);

    /// <summary>
    /// 同步通讯基类：经读写器链路(ADNet 网络、ADCom 串口)一问一答
    /// </summary>
    public class CommBase
    {
        /// <summary>
        /// 应答超时(ms)
        /// </summary>
        public int DelayMax = 2000;
        /// <summary>
        /// 应答结束的静默时间(ms)
        /// </summary>
        const int SilenceMs = 50;

        /// <summary>
        /// 命令之外收到的数据
        /// </summary>
        public event CommEventHandler DataReceived;

        ADSio mSio;
        readonly object mCallLock = new object();
        readonly object mBufLock = new object();
        List<byte> mCallBuffer;
        /// <summary>
        /// Written by the link's status callback and read by Connect's poll loop on another thread;
        /// volatile makes each loop pass see the latest value.
        /// </summary>
        volatile CommState mState = CommState.DISCONNECT;

        /// <summary>
        /// 连接：host 为 IP 时用网络(port 为端口)，否则为串口名(port 为波特率)
        /// </summary>
        public bool Connect(string host, int port)
        {
            // Any earlier link is torn down first, so calling Connect again replaces the old
            // connection.
            DisConnect();
            IPAddress ip;
            ADSio sio = IPAddress.TryParse(host, out ip) ? (ADSio)new ADNet() : new ADCom();
            // Reset before subscribing, so a state left over from an earlier link cannot end the
            // wait below.
            mState = CommState.DISCONNECT;
            sio.StatusConnected += Sio_StatusConnected;
            sio.ByteReceived += Sio_ByteReceived;
            mSio = sio;
            sio.Connect(host, port);
            // The wait is at least 3000 ms even when DelayMax is lower: DelayMax 2000 gives 3000
            // ms, and DelayMax 5000 gives 5000 ms.
            DateTime end = DateTime.Now.AddMilliseconds(Math.Max(DelayMax, 3000));
            // Also ends early when a status event moves mState away from DISCONNECT. If bConnected
            // is still false at that point, the link is torn down and false is returned.
            while (!sio.bConnected && mState == CommState.DISCONNECT && DateTime.Now < end)
                Thread.Sleep(10);
            if (sio.bConnected) return true;
            DisConnect();
            return false;
        }

        /// <summary>
        /// 断开(已断开时无动作)
        /// </summary>
        public virtual void DisConnect()
        {
            // Clears the field before detaching, so a second call finds null and returns at once.
            ADSio sio = mSio;
            mSio = null;
            if (sio == null) return;
            sio.StatusConnected -= Sio_StatusConnected;
            sio.ByteReceived -= Sio_ByteReceived;
            sio.Dispose();
        }

        void Sio_StatusConnected(object sender, ConnectEventArg e)
        {
            mState = e.Status;
        }

        void Sio_ByteReceived(object sender, ByteEventArg e)
        {
            // While a Communication call is in progress, bytes join its reply buffer and no event
            // is raised for them.
            lock (mBufLock)
            {
                if (mCallBuffer != null)
                {
                    mCallBuffer.AddRange(e.Data);
                    return;
                }
            }
            // Raised after mBufLock is released, so a slow handler does not hold up the lock that
            // Communication polls.
            if (DataReceived != null) DataReceived(this, new CommEventArgs(e.Data));
        }

        /// <summary>
        /// 发送命令并等待应答
        /// </summary>
        /// <returns>0 成功，rcv 为收到的数据；其他为超时或失败，rcv 不变</returns>
        public int Communication(byte[] cmd, ref byte[] rcv)
        {
            // Serialises commands, so replies from two commands can never land in the same buffer.
            lock (mCallLock)
            {
                ADSio sio = mSio;
                if (sio == null || !sio.bConnected) return (int)ResultCode.ResultNothing;
                // The buffer is created before sending, so reply bytes that arrive straight after
                // Send are captured and not passed to DataReceived.
                lock (mBufLock) mCallBuffer = new List<byte>();
                byte[] data;
                try
                {
                    if (!sio.Send(cmd)) return (int)ResultCode.ResultNothing;
                    DateTime end = DateTime.Now.AddMilliseconds(DelayMax);
                    DateTime last = DateTime.Now;
                    int count = 0;
                    // The reply counts as complete once at least one byte has come and no new byte
                    // arrives for SilenceMs. For example, bytes arriving at 10 ms and 30 ms end
                    // the wait at about 80 ms. If nothing arrives, the loop runs the full
                    // DelayMax.
                    while (DateTime.Now < end)
                    {
                        Thread.Sleep(5);
                        int n;
                        lock (mBufLock) n = mCallBuffer.Count;
                        if (n != count)
                        {
                            count = n;
                            last = DateTime.Now;
                        }
                        else if (n > 0 && (DateTime.Now - last).TotalMilliseconds >= SilenceMs)
                            break;
                    }
                }
                finally
                {
                    // Runs even after a failed send or an exception, so later bytes go back to
                    // DataReceived.
                    lock (mBufLock)
                    {
                        data = mCallBuffer.ToArray();
                        mCallBuffer = null;
                    }
                }
                // With an empty reply, rcv keeps whatever the caller passed in.
                if (data.Length == 0) return (int)ResultCode.ResultNothing;
                rcv = data;
                return 0;
            }
        }
    }
}
