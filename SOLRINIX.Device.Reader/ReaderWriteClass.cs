/*
 * Keeps one reader connection for the whole program in static state. Init creates a passive
 * protocol object and subscribes to its parsed replies. Connect then builds a serial, USB or
 * network transport from the settings, attaches it and opens it. When the transport reports a
 * connection, a background thread keeps asking the reader for its information until a reply
 * arrives, sends keep failing or 25 requests (about 3 s) go unanswered. That reply sets the
 * mode, version and address and swaps in a protocol object that matches the mode, and every parsed
 * reply is also raised to outside listeners. Init must run before Connect, because Connect writes
 * to the protocol object that Init creates.
 */
using System;
using System.Threading;
using System.IO.Ports;
using System.Windows.Forms;
using SOLRINIX.Device.Reader.Passive;
using SOLRINIX.Bases;

namespace SOLRINIX.Device.Reader
{
    /// <summary>
    /// UHF电子标签读写器操作类
    /// </summary>
    public class ReaderWriteClass
    {
        /// <summary>
        /// Transport object; it is created again on each Connect, and it is null before the first
        /// Connect and after UnInitCommunication.
        /// </summary>
        public static ADSio mADSio = null;
        /// <summary>
        /// Protocol object; it is replaced after the information reply, so code holding an earlier
        /// reference keeps the old object.
        /// </summary>
        public static ADRcp mADRcp = null;
        private static bool m_isInit = false;
        private static bool m_IsConnected = false;

        public static bool IsConnected { get { return m_IsConnected; } }
        /// <summary>
        /// Set from the first character of the mode read from the reader; until that reply arrives
        /// it keeps its default.
        /// </summary>
        public static string Mode = "P";    //主动模式"A" Phychips模式"R" 被动模式"P"
        /// <summary>
        /// True while a transport made by InitCommunication is still attached and subscribed, so
        /// UnInitCommunication knows there is something to release.
        /// </summary>
        private static bool mSioAttached = false;
        /// <summary>
        /// Set by DisConnect and checked by the information thread on its failure path.
        /// </summary>
        private static bool m_bStopComm = false;	//退出通信线程
        /// <summary>
        /// Becomes true only when an information reply with Type 0 is parsed; the information
        /// thread loops while it is false.
        /// </summary>
        private static bool m_bAlive = false;		//线程 检测连接

        /// <summary>
        /// 收到设备应答时触发
        /// </summary>
        public static event EventHandler<ProtocolEventArg> RxRspEventReceived;

        /// <summary>
        /// 初始化读写器
        /// </summary>
        public static void Init()
        {
            // Runs only once, and later calls do nothing, so the reply handler is never subscribed
            // twice. LoadCommunication reads the settings that InitCommunication and Connect use.
            if (!m_isInit)
            {
                m_isInit = true;
                //ADSio 由ADRcp管理
                mADRcp = new PassiveRcp();
                mADRcp.RxRspParsed += new EventHandler<ProtocolEventArg>(mRxRspEventReceived); 
                Bases.IniSettings.LoadCommunication();
            }
        }

        /// <summary>
        /// 连接状态变化
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private static void mStatusConnected(object sender, ConnectEventArg e)
        {
            // Only CONNECT and DISCONNECT do anything; the failure states leave the wait form and
            // the flags unchanged. On CONNECT the information thread starts before the wait form
            // is closed.
            switch (e.Status)
            {
                case CommState.CONNECT:			//连接成功
                    StartReadInfo();
                    HidWaitForm();
                    break;
                case CommState.DISCONNECT:		//主动断开
                    HidWaitForm();
                    m_bAlive = false;
                    break;
                case CommState.CONNECT_FAIL:	//连接失败
                    break;
                case CommState.OPEN_TIMEOUT:	//打开端口超时
                    break;
                case CommState.OPEN_FAIL:		//打开端口失败
                    break;
            }
        }

        /// <summary>
        /// Outside listeners see each reply before this class parses it, so a listener handling the
        /// information reply still finds the object that parsed it in mADRcp.
        /// </summary>
        private static void mRxRspEventReceived(object sender, ProtocolEventArg e)
        {
            //上层应答数据
            if (RxRspEventReceived != null)
                RxRspEventReceived(sender, e);
            //解析
            ParseRsp(e.Protocol);
        }

        /// <summary>
        /// 解析设备应答
        /// </summary>
        /// <param name="Data"></param>
        private static void ParseRsp(ProtocolStruct Data)
        {
            string deviceInfo;
            // Only reply code 0x82 is handled here; all other replies are left to the event
            // listeners.
            switch (Data.Code)
            {
                case PassiveRcp.RCP_CMD_INFO:      // 系统设置の读取(出厂参数)
                    if (Data.Length > 0 && Data.Type == 0x00)
                    {
                        m_bAlive = true;
                        // The payload is read as ASCII text at fixed positions: one character at
                        // index 18 for the mode, five at 19 for the version and five at 29 for the
                        // address. A reply shorter than 34 characters makes Substring throw, and
                        // an address that is not a number makes Convert.ToInt32 throw.
                        deviceInfo = System.Text.Encoding.ASCII.GetString(Data.Payload, 0, Data.Length);
                        Mode = deviceInfo.Substring(18, 1);
                        //串口处理读取到数据才会触发，先关闭再启用
                        mADRcp.RxRspParsed -= new EventHandler<ProtocolEventArg>(mRxRspEventReceived); 
                        switch (Mode)
                        {
                            case "R":
                                mADRcp = new Phychips.PhychipsRcp(mADSio);
                                break;
                            case "A":
                                mADRcp = new Active.ActiveRcp(mADSio);
                                break;
                            default:
                                mADRcp = new Passive.PassiveRcp(mADSio);
                                break;
                        }
                        mADRcp.Mode = deviceInfo.Substring(18, 1); 
                        mADRcp.Version = deviceInfo.Substring(19, 5);
                        mADRcp.Address = Convert.ToInt32(deviceInfo.Substring(29, 5));
                        mADRcp.RxRspParsed += new EventHandler<ProtocolEventArg>(mRxRspEventReceived); 
                    }
                    break;
            }
        }

        /// <summary>
        /// 初始化与设备连接
        /// </summary>
        private static void InitCommunication()
        {
            // Any earlier transport is released first, so its StatusConnected handler cannot fire
            // into the new state. If Communication matches none of the three cases, mADSio stays
            // null and the subscription below throws NullReferenceException.
            UnInitCommunication();
            switch (Bases.IniSettings.Communication)
            {
                case Bases.IniSettings.CommType.Socket:
                    mADSio = new ADNet();
                    break;
                case Bases.IniSettings.CommType.Usb:
                    mADSio = new ADUsb();
                    break;
                case Bases.IniSettings.CommType.SerialPort:
                    mADSio = new ADCom();
                    break;
            }
            mADSio.StatusConnected += new EventHandler<ConnectEventArg>(mStatusConnected); //串口处理自动连接 - 放在UnInit后，解决第一次就读卡失败
            // The protocol object sends and receives through this transport, so mADRcp must
            // already exist from Init.
            mADRcp.Sio = mADSio;
            mSioAttached = true;
        }

        /// <summary>
        /// 释放连接
        /// </summary>
        private static void UnInitCommunication()
        {
            // Does nothing until InitCommunication has run once; after that it removes the
            // handler, then disposes the transport, waits for the information thread to end and
            // drops the transport.
            if (!mSioAttached) return;
            mADSio.StatusConnected -= new EventHandler<ConnectEventArg>(mStatusConnected);
            mADSio.Dispose();
            if (monThread != null) monThread.Join();	//断开后线程自行退出，再置空
            mADSio = null;
            mSioAttached = false;
        }

        /// <summary>
        /// 启动线程读取设备信息
        /// </summary>
        private static void StartReadInfo()
        {
            // Resetting m_bAlive makes the thread poll again, even if an earlier connection had
            // already received the information reply. A new thread starts only when none is
            // running, so a second CONNECT during polling leaves the running loop in charge.
            ClearReaderInfo();	//清除显示内容
            
            if (monThread == null || !monThread.IsAlive)
            {
                monThread = new Thread(new ThreadStart(ThreadReadInfo));
                monThread.Start();
            }
        }
        private static Thread monThread = null;

        /// <summary>
        /// 清除读写器信息，比如时间非法
        /// </summary>
        private static void ClearReaderInfo()
        {
            m_bAlive = false;
            mReadInfoCount = 0;
        }

        private static int mReadInfoCount = 0;
        private static int mReadInfoDelay = 0;
        /// <summary>
        /// 创建线程 读取设备信息
        /// </summary>
        private static void ThreadReadInfo()
        {
            // Polls every 20 ms while no information reply has been parsed and the transport stays
            // connected, at most 25 times (about 3 s). Only every other failed send is examined, and
            // a successful send resets only the failure count. Starting from zero counters, the
            // first failure raises mReadInfoDelay to 1 and the second is skipped. The third failure finds
            // mReadInfoDelay above 0 and ends the loop with m_IsConnected false.
            int tries = 0;
            while (!m_bAlive && mADSio.bConnected && tries++ < 25)
            {
                Thread.Sleep(20);
                //读取参数
                if (!mADRcp.SendBytePkt(PassiveRcp.GetInformation()))
                {
                    if (mReadInfoCount++ % 2 == 0)
                    {
                        // A stop request from DisConnect is acted on only when a failure is
                        // examined, not on every pass.
                        if (m_bStopComm) 
                        {
                            //主退出置标志
                            break;
                        }
                        if (mReadInfoDelay++ > 0)
                        {
                            mReadInfoDelay = 5;
                            mReadInfoCount = 0;
        
                            m_IsConnected = false;
    
                            break;
                        }
                    }
                }
                else
                {
                    mReadInfoCount = 0;
                    Thread.Sleep(100);	//主动模式切换过程中出现信息量
                }
            }
            HidWaitForm();
            // Connect waits until mReadInfoDelay reaches 5, and only this thread sets that value,
            // so every exit from the thread ends that wait. m_IsConnected is then true only if the
            // reader answered and the transport is still connected.
            mReadInfoDelay = 5;	//关窗口后5次延时，否则一次就退出不对
            //彻底确认读取设备信息成功
            m_IsConnected = m_bAlive & mADSio.bConnected;

                Console.WriteLine(" End ThreadReadInfo()");
		}

        /// <summary>
        /// 只有串口模式下，可切换波特率
        /// </summary>
        private static void SwitchPortAndBaud()
        {
            // Only a serial connection is changed: it is closed, then reopened with the same host
            // settings. The baud rate setting switches from 9600 to 115200, and any other rate
            // becomes 9600.
            if (Bases.IniSettings.Communication == Bases.IniSettings.CommType.SerialPort)
            {
                mADSio.DisConnect();
                if (Bases.IniSettings.BaudRate == 9600)
                {
                    Bases.IniSettings.BaudRate = 115200;
                }
                else
                {
                    Bases.IniSettings.BaudRate = 9600;
                }
                mADSio.Connect(Bases.IniSettings.HostName,Bases.IniSettings.HostPort);
            }
        }

        /// <summary>
        /// One wait form is shared by all calls; its IsAlive flag records whether it is showing,
        /// and HidWaitForm clears that flag after a 500 ms pause.
        /// </summary>
        private static Bases.Controls.WaitForm rwf = new Bases.Controls.WaitForm();
        /// <summary>
        /// 显示等待窗口
        /// </summary>
        private static void ShowWaitForm()
        {
            Application.DoEvents();
            // The wait form appears only for a network connection that is not yet up, and only if
            // it is not already showing; ShowDialog blocks this call until the form closes.
            if (!mADSio.bConnected && Bases.IniSettings.Communication == Bases.IniSettings.CommType.Socket)
            {
                if (!rwf.IsAlive)	//未启动则启动 否则不用弹出窗口了
                rwf.ShowDialog();
            }
            Application.DoEvents();
        }

        /// <summary>
        /// 关闭等待窗口
        /// </summary>
        private static void HidWaitForm()
        {
            if (rwf.IsAlive)
            {
                //为了看加载信息
                Thread.Sleep(500);
                rwf.IsAlive = false;

            }
        }
        /// <summary>
        /// 连接线路
        /// </summary>
        /// <returns></returns>
        public static bool Connect()
        {
            // Any live connection is closed first, then a new transport is built and opened with
            // the host settings.
            if (m_IsConnected) DisConnect();
            InitCommunication();

            m_bStopComm = false;	   //重置，等待断开时置true
            mADSio.Connect(Bases.IniSettings.HostName,Bases.IniSettings.HostPort); 
            // A failed serial or USB open returns false at once. A network connection that is
            // still pending shows the wait form. An open connection pumps messages until the
            // information thread sets mReadInfoDelay to 5. The method then returns whatever
            // m_IsConnected holds at that point.
            if (!mADSio.bConnected && Bases.IniSettings.Communication != Bases.IniSettings.CommType.Socket)
            {
                return false;
            }
            else if (!mADSio.bConnected && Bases.IniSettings.Communication == Bases.IniSettings.CommType.Socket)
            {
                ShowWaitForm();
            }
            else
            {
                mReadInfoDelay = 0;
                //直到单次连接超时退出 这样可以控制单次连接时间
                while (mReadInfoDelay < 5)
				{
					Application.DoEvents();
					Thread.Sleep(20);
				}
                //都没拿到设备信息则退出,否则手工可能复位拿到，就会不提示窗口
				if (!mADSio.bConnected) DisConnect();
			}

            //设置状态返回到按钮
            return m_IsConnected;
        }

        /// <summary>
        /// 断开连接
        /// </summary>
        public static void DisConnect()
        {
			//断开通讯，取消。否通讯为异步执行，这里还是True就会5次延时

			m_IsConnected = false;
            //关掉串口
			if (mADSio != null)
				mADSio.DisConnect();
            //退出通信线程
            m_bStopComm = true;
		}

        /// <summary>
        /// 发送数组 - 非数据包
        /// </summary>
        public static void SendData(byte[] iData)
        {
			// The raw bytes go straight to the transport without protocol framing, and they are
			// dropped when no confirmed connection exists.
			if(m_IsConnected)
				mADSio.Send(iData);
        }
    }
}
