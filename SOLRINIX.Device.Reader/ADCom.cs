/*
 * A serial-port link to the reader. Connect opens the port, starts a background thread that reads
 * chunks of up to 4096 bytes and passes each one to OnByteReceived, and reports the outcome
 * through OnStatusConnected. mPort alone marks the live connection: the read loop continues only
 * while mPort is still the port it was started with, so DisConnect ends the loop just by clearing
 * the field. ADUsb chooses the first port, in sorted order, whose name contains ttyUSB or ttyACM
 * and then connects through the same path.
 */
using System;
using System.IO.Ports;
using System.Threading;

namespace SOLRINIX.Device.Reader
{
    /// <summary>
    /// 串口链路 (Connect(串口名, 波特率)); 接收由读线程完成
    /// </summary>
    public class ADCom : ADSio
    {
        private SerialPort mPort = null;
        private Thread mReadThread = null;

        public override bool bConnected
        {
            // A local copy is read once, so a concurrent DisConnect cannot set the field to null
            // between the null check and IsOpen.
            get { SerialPort port = mPort; return port != null && port.IsOpen; }
        }

        public override void Connect(string portName, int baudRate)
        {
            // Any previous port is closed first. If one was open, that reports DISCONNECT before
            // the new attempt.
            DisConnect();
            SerialPort port = new SerialPort(portName, baudRate);
            // The 100 ms timeout makes Read return regularly, so the loop can notice that mPort
            // has changed even when no data arrives.
            port.ReadTimeout = 100;
            try
            {
                port.Open();
            }
            catch (Exception)
            {
                // mPort is still null after the DisConnect above, so bConnected is false and Send
                // refuses.
                OnStatusConnected(CommState.OPEN_FAIL);
                return;
            }
            // mPort must be set before the thread starts, because the loop condition compares
            // against it and would exit at once otherwise.
            mPort = port;
            mReadThread = new Thread(new ParameterizedThreadStart(ReadLoop));
            mReadThread.IsBackground = true;
            // The port is passed to the thread as an argument, so the thread keeps its own
            // reference after mPort is cleared or replaced.
            mReadThread.Start(port);
            OnStatusConnected(CommState.CONNECT);
        }

        private void ReadLoop(object state)
        {
            SerialPort port = (SerialPort)state;
            byte[] buffer = new byte[4096];
            // This is an identity check: a reconnect installs a new port object, so an old thread
            // stops even though mPort is not null.
            while (mPort == port)
            {
                try
                {
                    int n = port.Read(buffer, 0, buffer.Length);
                    if (n > 0)
                    {
                        // The data is copied into an exact-length array, so the reused buffer can
                        // be overwritten safely. OnByteReceived runs on this read thread.
                        byte[] data = new byte[n];
                        Array.Copy(buffer, data, n);
                        OnByteReceived(data);
                    }
                }
                catch (TimeoutException)
                {
                }
                catch (Exception)
                {
                    // 对端关闭
                    if (mPort == port) DisConnect();
                    // DisConnect is called only when this thread still owns mPort. A read that
                    // fails because DisConnect closed the port therefore does not report
                    // DISCONNECT twice, and the thread then exits.
                    return;
                }
            }
        }

        public override void DisConnect()
        {
            // The field is cleared before Close, so the read thread sees the change. A second call
            // returns early, which gives exactly one DISCONNECT per connection.
            SerialPort port = mPort;
            if (port == null) return;
            mPort = null;
            try
            {
                port.Close();
            }
            catch (Exception)
            {
            }
            // DISCONNECT is reported even if Close threw.
            OnStatusConnected(CommState.DISCONNECT);
        }

        public override bool Send(byte[] data)
        {
            SerialPort port = mPort;
            // Failures come back as false rather than as exceptions, whether nothing is open or
            // the write throws.
            if (port == null || !port.IsOpen) return false;
            try
            {
                port.Write(data, 0, data.Length);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// USB 链路: 读写器的 USB 虚拟串口, 在串口中自行查找 (ttyUSB*, ttyACM*), 以给定波特率打开
    /// </summary>
    public class ADUsb : ADCom
    {
        public override void Connect(string host, int baudRate)
        {
            string[] names = SerialPort.GetPortNames();
            // Sorting makes the choice repeatable: ttyACM names sort before ttyUSB, and ttyUSB0
            // before ttyUSB1.
            Array.Sort(names);
            foreach (string name in names)
            {
                if (name.Contains("ttyUSB") || name.Contains("ttyACM"))
                {
                    base.Connect(name, baudRate);
                    return;
                }
            }
            OnStatusConnected(CommState.OPEN_FAIL);
        }
    }
}
