/*
 * Drives a card reader through the base class's channel, both by request and reply and by
 * unsolicited data. Each Get or Set method builds a frame with ACommand, exchanges it through
 * Communication and passes the reply to CheckRecvData. That method realigns the reply on a header
 * with 0xCC at byte 0 and the command ID at byte 3, and maps status byte 4 to a result. Pushed
 * bytes gather in a buffer that ADataManage parses, and card commands then become CardReceived or
 * CardsReceived events. GetInfomation should succeed first, because it sets the address most
 * requests carry and the firmware number that picks a card parser.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO.Ports;

namespace SOLRINIX.Device.Reader.Comm.A20
{
    /// <summary>
    /// Each command method returns 0 on success. A nonzero value from Communication comes back
    /// unchanged; otherwise the value is a ResultCode chosen by CheckRecvData.
    /// </summary>
    public class AComm : CommBase
    {
        /// <summary>
        /// 数据读取，M1卡号
        /// </summary>
        public event CardReceivedEventHandler CardReceived;
        /// <summary>
        /// 数据读取，列表
        /// </summary>
        public event CardsReceivedEventHandler CardsReceived;
        /// <summary>
        /// Set true only by a successful GetInfomation, and cleared by a failed one or by
        /// DisConnect; the public setter can also change it directly.
        /// </summary>
        private bool _isConnectedReader = false;
        /// <summary>
        /// 是否已经连接一体机
        /// </summary>
        public bool IsConnectedReader { get { return _isConnectedReader; } set { _isConnectedReader = value; } }
        /// <summary>
        /// Starts at 0xFFFF and is replaced by the address the device reports in GetInfomation.
        /// Most command builders take it, except those for GetInformation, GetAddress and the two
        /// converter commands.
        /// </summary>
        int mAddress = 0xffff;
        /// <summary>
        /// 设备地址
        /// </summary>
        public int Address { get { return mAddress; } set { mAddress = value; } }

        /// <summary>
        /// 记录读写器的基本信息
        /// </summary>
        public DeviceParameters ReadInformation = new DeviceParameters();
        /// <summary>
        /// Keeps received bytes across DataReceived events, so a frame split over several events
        /// can still be parsed; it is passed by ref, so ADataManage may change or replace it.
        /// </summary>
        List<byte> _recvBuffer = new List<byte>();
        /// <summary>
        /// Its CommandReceived event is the only route from buffered bytes to the card events
        /// raised below.
        /// </summary>
        ADataManage mDataManage = new ADataManage();

        public AComm()
        {
            // DelayMax belongs to the base class; 2000 is set here before any exchange is made.
            DelayMax = 2000;
            // Both handlers are wired in the constructor, so pushed data is parsed from the moment
            // the object exists.
            base.DataReceived += new CommEventHandler(AComm_CommDataReceived);
            mDataManage.CommandReceived += new CommandReceivedEventHandler(mDataManage_CommandReceived);
        }
        /// <summary>
        /// 断开
        /// </summary>
        public override void DisConnect()
        {
            // Cleared before the base disconnect, so IsConnectedReader already reads false while
            // the link closes.
            _isConnectedReader = false;
            base.DisConnect();
        }

        #region 数据接收

        void AComm_CommDataReceived(object sender, CommEventArgs e)
        {
            // Appends first and then parses the whole buffer, so bytes left from an earlier event
            // are joined with the new ones.
            _recvBuffer.AddRange(e.Client.RecvDataBuffer);
            mDataManage.InputReceived(ref _recvBuffer);
        }
        /// <summary>
        /// 接受指令分析
        /// </summary>
        void mDataManage_CommandReceived(object sender, CommandReceivedEventArgs e)
        {
            //此处只读取卡片信号
            switch (e.Command.CID1)
            {
                // Only the single-card and multi-card command IDs are handled, and both share the
                // same parsing and dispatch; every other ID falls to default and is ignored.
                case AConstClass.CARDCODE:
                case AConstClass.CARDMULT:
                    List<CardParameters> cp = new List<CardParameters>();
                    // Ver comes from the last successful GetInfomation, and numbers below 23 use
                    // the LowVesion parser. If GetInfomation has not succeeded, the starting value
                    // of DeviceParameters decides.
                    if (ReadInformation.Ver < 23)
                    {
                        ADataManage.InputManageLowVesion(e.Command, ref cp);
                    }
                    else
                    {
                        ADataManage.InputManage(e.Command, ref cp);
                    }
                    // An empty result raises no event at all.
                    if (cp.Count == 0) return;
                    // When a list subscriber exists, it receives the whole batch once and
                    // CardReceived subscribers get nothing. Only without one is each card raised
                    // separately through CardReceived.
                    if (CardsReceived != null)
                    {
                        CardsReceived(this, new CardReceivedEventArgs(cp));
                    }
                    else
                    {
                        foreach (CardParameters mcp in cp)
                        {
                            if (CardReceived != null) CardReceived(this, new CardReceivedEventArgs(mcp));
                        }
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 解析数据
        /// </summary>
        /// <param name="cid">屏蔽CID</param>
        /// <param name="isSet">回复SET是34 还是33</param>
        private int CheckRecvData(int fCount, ref byte[] oData, int cid, int isSet)
        {
            // A nonzero count means the exchange itself failed, so it is returned unchanged and
            // the reply is not examined.
            if (fCount != 0) return fCount;
            List<byte> data = new List<byte>();
            data.AddRange(oData);
            // A reply of fewer than seven bytes is treated as no reply.
            if (data.Count < 7) return (int)ResultCode.ResultNothing;

            // Drops leading bytes one at a time until byte 0 is 0xCC and byte 3 is the expected
            // command ID. For example, a 9-byte reply with the header at index 2 loses two bytes
            // and leaves 7. If the header were at index 3, only 6 would remain and ResultNothing
            // is returned. Index 3 can be read because the count is at least 7 at each test.
            while ((!data[0].Equals((byte)AConstClass.SOI_RECIVE) || !data[3].Equals(Convert.ToByte(cid))))
            {
                data.RemoveAt(0);
                if (data.Count < 7) return (int)ResultCode.ResultNothing;
            }
            // The realigned frame is written back through the ref argument, so callers read
            // payload offsets from the header rather than from the raw reply.
            oData = data.ToArray();
            if (fCount != 0) return fCount;

            // Byte 4 is the device's status, and 0 means success.
            if (oData.Length >= 6 && oData[4] == 0x00 && oData[3] == cid)
            {
                return 0;
            }
            else if (isSet == AConstClass.COMM_SET)
            {
                return (int)ResultCode.ResultIncorrect;
            }
            else
            {
                return (int)ResultCode.ResultNothing;
            }
        }
        #endregion

        #region 设备参数
        /// <summary>
        /// 读取读写器基本信息
        /// </summary>
        public int GetInfomation()
        {
            // Built without the device address, so it can be sent before Address is known.
            byte[] cmd = ACommand.GetInformation();
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.BASEINFO, AConstClass.COMM_GET);

            if (Fcount == 0)
            {//为0让显示出来
                // Keeps only the payload, which is the bytes from index 6 with byte 5 giving how
                // many.
                rcv = ByteBuilder.GetData(rcv, 6, rcv[5]);
                string s = System.Text.Encoding.ASCII.GetString(rcv, 0, rcv.Length);
                // The payload is read as ASCII text at fixed character positions: one character at
                // 18 for the type, five at 19 for the version and five at 29 for the address.
                // Substring throws if the text is shorter than 34 characters.
                ReadInformation.Type = s.Substring(18, 1); //ReadInformation
                ReadInformation.Version = s.Substring(19, 5);
                // The version text has 'V' and '.' removed and the rest is parsed as a number. For
                // example, "V02.3" becomes "023" and then 23, which selects the newer card parser.
                // Convert.ToInt32 throws if any other character is left.
                string vt = ReadInformation.Version.Replace("V", "");
                vt = vt.Replace(".", "");
                ReadInformation.Ver = Convert.ToInt32(vt);
                // The address field is parsed as decimal digits and then becomes the address used
                // by later commands.
                ReadInformation.Address = Convert.ToInt32(s.Substring(29, 5));
                _isConnectedReader = true;
                mAddress = ReadInformation.Address;
            }
            else
            {//为1让显示为空
                // On failure the stored information is replaced by a fresh DeviceParameters, so
                // Ver falls back to its starting value and the card parsers choose accordingly.
                ReadInformation = new DeviceParameters();
                _isConnectedReader = false;
            }
            return Fcount;
        }
        /// <summary>
        /// 获取设备配置信息
        /// </summary>
        public int GetConfig(ref byte[] oData)
        {
            byte[] cmd = ACommand.GetConfig(Address);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.PARA, AConstClass.COMM_GET);

            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }
        /// <summary>
        /// Wraps the byte overload and appends the payload to the caller's object only when the
        /// result is 0.
        /// </summary>
        public int GetConfig(ref ABasicParameters paraInfo)
        {
            byte[] data = new byte[1];
            int fc = GetConfig(ref data);
            if (fc == 0)
                paraInfo.AddRange(data);
            return fc;
        }
        /// <summary>
        /// 设置设备配置信息
        /// </summary>
        public int SetConfig(byte[] iData)
        {
            byte[] cmd = ACommand.SetConfig(Address, iData);
            // The starting array only fills the ref slot; the reply examined afterwards is
            // whatever Communication leaves there.
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            // For set commands only the status byte matters, so no payload is read.
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.PARA, AConstClass.COMM_SET);
            return Fcount;
        }
        public int SetConfig(ABasicParameters iBasicParameters)
        {
            return SetConfig(iBasicParameters.ToArray());
        }


        /// <summary>
        /// 获取设备参数信息
        /// </summary>
        public int GetSenior(ref byte[] oData)
        {
            byte[] cmd = ACommand.GetSenior(mAddress);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.SENIOR, AConstClass.COMM_GET);

            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }
        /// <summary>
        /// 获取设备参数信息
        /// </summary>
        public int GetSenior(ref byte[] oData, byte iKey)
        {
            // Same exchange as the overload above, with an extra key byte passed to the command
            // builder.
            byte[] cmd = ACommand.GetSenior(mAddress, iKey);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.SENIOR, AConstClass.COMM_GET);

            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }
        /// <summary>
        /// 设置设备参数信息
        /// </summary>
        public int SetSenior(byte[] iData)
        {
            byte[] cmd = ACommand.SetSenior(mAddress, iData);
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.SENIOR, AConstClass.COMM_SET);
            return Fcount;
        }
        /// <summary>
        /// 获取设备地址
        /// </summary>
        public int GetAddress(ref int oData)
        {
            byte[] cmd = ACommand.GetAddress();
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            // The reply is checked with set rules, so a nonzero status gives ResultIncorrect here.
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.ADDRESS, AConstClass.COMM_SET);

            // The address is two bytes with the low byte first at index 6. For example, bytes 0x34
            // and 0x12 give 0x34 + 0x12 * 256 = 0x1234.
            if (Fcount == 0) oData = rcv[6] + rcv[7] * 256;
            return Fcount;
        }
        /// <summary>
        /// 设置设备地址
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public int SetAddress(int address)
        {
            // Sent to the current mAddress with the new address as a second argument. mAddress is
            // not updated here, so later commands still carry the old value until Address is set
            // or GetInfomation runs again.
            byte[] cmd = ACommand.SetAddress(mAddress, address);
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.ADDRESS, AConstClass.COMM_SET);
            return Fcount;
        }
        /// <summary>
        /// 读取TCP/IP
        /// </summary>
        public int GetTcpip(ref byte[] oData)
        {
            byte[] cmd = ACommand.GetTcpip(mAddress);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.TCPIP, AConstClass.COMM_GET);

            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }

        /// <summary>
        /// Appends the TCP/IP payload to the caller's object only when the result is 0.
        /// </summary>
        public int GetTcpip(ref TcpipParameters oTcpipParameters)
        {
            byte[] data = new byte[1];
            int fc = GetTcpip(ref data);
            if (fc == 0)
                oTcpipParameters.AddRange(data);
            return fc;
        }

        /// <summary>
        /// 设置TCP/IP
        /// </summary>
        public int SetTcpip(byte[] iData)
        {
            byte[] cmd = ACommand.SetTcpip(mAddress, iData);
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.TCPIP, AConstClass.COMM_SET);
            return Fcount;
        }

        public int SetTcpip(TcpipParameters iTcpipParameters)
        {
            return SetTcpip(iTcpipParameters.ToArray());
        }
        /// <summary>
        /// 读取CANBUS
        /// </summary>
        public int GetCanbus(ref byte[] oData)
        {
            byte[] cmd = ACommand.GetCanbus(mAddress);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CANBUS, AConstClass.COMM_GET);

            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }

        public int GetCanbus(ref CanbusParameters oCanbusParameters)
        {
            byte[] data = new byte[1];
            int fc = GetCanbus(ref data);
            if (fc == 0)
                oCanbusParameters.AddRange(data);
            return fc;
        }

        /// <summary>
        /// 设置CANBUS
        /// </summary>
        public int SetCanbus(byte[] iData)
        {
            byte[] cmd = ACommand.SetCanbus(mAddress, iData);
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CANBUS, AConstClass.COMM_SET);
            return Fcount;
        }

        public int SetCanbus(CanbusParameters iCanbusParameters)
        {
            return SetCanbus(iCanbusParameters.ToArray());
        }
        /// <summary>
        /// 读取SYRIS系统
        /// </summary>
        public int GetSyris(ref byte[] oData)
        {
            byte[] cmd = ACommand.GetSyris(mAddress);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.SYRIS, AConstClass.COMM_GET);

            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }
        /// <summary>
        /// 设置SYRIS系统
        /// </summary>
        public int SetSyris(byte[] iData)
        {
            byte[] cmd = ACommand.SetSyris(mAddress, iData);
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.SYRIS, AConstClass.COMM_SET);
            return Fcount;
        }
        /// <summary>
        /// 读取数据转换模块
        /// </summary>
        public int GetConverter(ref byte[] oData)
        {
            // Built without the device address, like the command in GetInfomation.
            byte[] cmd = ACommand.GetConverter();
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CONVENT, AConstClass.COMM_GET);

            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }
        /// <summary>
        /// 设置数据转换模块
        /// </summary>
        public int SetConverter(byte[] iData)
        {
            byte[] cmd = ACommand.SetConverter(iData);
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CONVENT, AConstClass.COMM_SET);
            return Fcount;
        }
        /// <summary>
        /// 设置炫彩灯模式
        /// </summary>
        public int SetRemote(byte state)
        {
            // The state byte is passed straight to the command builder, and only the reply status
            // is checked.
            byte[] cmd = ACommand.SetRemote(mAddress, state);
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.REMOTE, AConstClass.COMM_SET);
            return Fcount;
        }
        /// <summary>
        /// 软复位
        /// </summary>
        public int SetReset()
        {
            // Only the status of the reply is checked.
            byte[] cmd = ACommand.SetReset(mAddress);
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.SOFTRESET, AConstClass.COMM_SET);
            return Fcount;
        }
        #endregion

        #region Card
        /// <summary>
        /// 获取单张卡片
        /// </summary>
        public int GetCardSingle(ref byte[] oData)
        {
            byte[] cmd = ACommand.GetCardSingle(mAddress);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CARDCODE, AConstClass.COMM_GET);

            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }

        /// <summary>
        /// Unlike the byte overload, this passes the whole realigned frame, header included, to the
        /// parser. The parser is chosen by ReadInformation.Ver, as on the event path.
        /// oCardParameters is set to the first card only when the parser returns true; otherwise it
        /// stays unchanged while the method can still return 0.
        /// </summary>
        public int GetCardSingle(ref CardParameters oCardParameters)
        {
            byte[] rcv = new byte[1];
            int fc = Communication(ACommand.GetCardSingle(mAddress), ref rcv);
            fc = CheckRecvData(fc, ref rcv, AConstClass.CARDCODE, AConstClass.COMM_GET);
            if (fc == 0)
            {
                List<byte> fdata = new List<byte>(rcv);
                List<CardParameters> cps = new List<CardParameters>();
                if (ReadInformation.Ver < 23)
                {
                    if (ADataManage.InputManageLowVesion(ref fdata, ref cps))
                        oCardParameters = cps[0];
                }
                else
                {
                    if (ADataManage.InputManage(ref fdata, ref cps))
                        oCardParameters = cps[0];
                }
            }

            return fc;
        }
        /// <summary>
        /// 获取多卡，连续卡
        /// </summary>
        public int GetCardMult(ref byte[] oData, int count)
        {
            // count is passed to the command builder, and the payload comes back as raw bytes.
            byte[] cmd = ACommand.GetCardMult(mAddress, count);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CARDMULT, AConstClass.COMM_GET);

            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }

        /// <summary>
        /// Cards are parsed into the caller's list, and this method does not clear it first. The
        /// parser's return value is ignored, so a result of 0 does not mean a card was added.
        /// </summary>
        public int GetCardMult(ref List<CardParameters> oCardParametersList, int count)
        {
            byte[] cmd = ACommand.GetCardMult(mAddress, count);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CARDMULT, AConstClass.COMM_GET);
            if (Fcount == 0)
            {
                List<byte> data = new List<byte>(rcv);
                if (ReadInformation.Ver < 23)
                {
                    ADataManage.InputManageLowVesion(ref data, ref oCardParametersList);
                }
                else
                {
                    ADataManage.InputManage(ref data, ref oCardParametersList);
                }
            }
            return Fcount;
        }
        /// <summary>
        /// 寻卡读卡
        /// </summary>
        public int GetCardPara(ref byte[] oData)
        {
            byte[] cmd = ACommand.GetCardPara(mAddress);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CARDPARA, AConstClass.COMM_GET);

            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }
        /// <summary>
        /// 寻卡读卡
        /// </summary>
        public int GetCardPara(ref byte[] oData, byte key)
        {
            // Same as the overload above, with an extra key byte passed to the command builder.
            byte[] cmd = ACommand.GetCardPara(mAddress, key);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CARDPARA, AConstClass.COMM_GET);

            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }
        /// <summary>
        /// 寻卡读卡
        /// </summary>
        public int SetCardPara(byte[] iCard, byte[] iData)
        {
            byte[] cmd = ACommand.SetCardPara(mAddress, iCard, iData);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            // The reply is checked against the single-card command ID with set rules.
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CARDCODE, AConstClass.COMM_SET);
            return Fcount;
        }
        /// <summary>
        /// 寻卡驱动
        /// </summary>
        public int SearchCard(byte[] iData)
        {
            // iData goes to the command builder unchanged, and only the reply status is checked.
            byte[] cmd = ACommand.SearchCard(mAddress, iData);
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.SEARCH, AConstClass.COMM_SET);
            return Fcount;
        }
        /// <summary>
        /// 数据转发
        /// </summary>
        public int ForwardData(byte[] iCard, byte[] iData)
        {


            // The card identifier and data go to the command builder together, and only the reply
            // status is checked.
            byte[] cmd = ACommand.ForwardData(mAddress, iCard, iData);
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.FORWARD, AConstClass.COMM_SET);
            return Fcount;
        }
        /// <summary>
        /// 设置数据
        /// </summary>
        public int SetCardUser(byte start, byte length, byte[] iData)
        {
            // Supplies a four-byte card identifier of 0xFF bytes and delegates to the overload
            // that takes one.
            byte[] iCard = new byte[] { 0xff, 0xff, 0xff, 0xff };
            return SetCardUser(iCard, start, length, iData);
        }
        /// <summary>
        /// 设置数据
        /// </summary>
        public int SetCardUser(byte[] iCard, byte start, byte length, byte[] iData)
        {

            // start and length are passed to the builder along with the data; the reply is checked
            // with set rules only.
            byte[] cmd = ACommand.SetCardData(mAddress, iCard, start, length, iData);
            byte[] rcv = new byte[0];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CARDDATA, AConstClass.COMM_SET);
            return Fcount;
        }
        /// <summary>
        /// 读取数据
        /// </summary>
        public int GetCardUser(ref byte[] oData, byte start, byte length)
        {
            // Uses the same fixed 0xFF identifier as the short SetCardUser overload.
            byte[] iCard = new byte[] { 0xff, 0xff, 0xff, 0xff };
            return GetCardUser(ref oData, iCard, start, length);
        }
        /// <summary>
        /// 读取数据
        /// </summary>
        public int GetCardUser(ref byte[] oData, byte[] iCard, byte start, byte length)
        {

            byte[] cmd = ACommand.GetCardData(mAddress, iCard, start, length);
            byte[] rcv = new byte[1];
            int Fcount = Communication(cmd, ref rcv);
            Fcount = CheckRecvData(Fcount, ref rcv, AConstClass.CARDDATA, AConstClass.COMM_GET);

            // Returns only the payload; a caller that needs exactly length bytes must compare its
            // size itself.
            if (Fcount == 0)
                oData = ByteBuilder.GetData(rcv, 6, rcv[5]);
            return Fcount;
        }
        #endregion

    }
}
