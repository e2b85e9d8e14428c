/*
 * Drives a reader over a CommBase link in two ways. In synchronous calls, each method builds a
 * request frame with PCommand and the current _address, exchanges it through Communication, and
 * realigns and checks the reply in CheckRecvData. It then copies out the payload that starts at
 * offset 6, whose length is held in byte 5. In the asynchronous path, bytes delivered by the
 * DataReceived event collect in _recvBuffer and are handed to PDataManage. Its CommandReceived
 * event is dispatched by command ID into DealSingleCard or DealMultCard, which raise CardReceived
 * or CardsReceived. GetInfomation should run first: apart from the public setters, it is the only
 * method that sets the connected flag and replaces the 0xFFFF default address with the one the
 * reader reports.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SOLRINIX.Device.Reader;
using SOLRINIX.Device.Reader.Comm;
using SOLRINIX.Device.Reader.Comm.P30;

namespace SOLRINIX.Device.Reader.Comm.P30
{
    /// <summary>
    /// Every synchronous method returns 0 on success, or else the non-zero code from Communication
    /// or CheckRecvData. Their ref output parameters are written only when that result is 0, so on
    /// failure the caller's value is left as it was.
    /// </summary>
    public class PComm : CommBase
    {
        /// <summary>
        /// Cleared at the start of GetInfomation, when GetInfomation fails, and in DisConnect. Only
        /// a GetInfomation that has parsed a reply, or the setter, makes it true.
        /// </summary>
        bool _isConnectedReader = false;
        public bool IsConnectedReader
        {
            set { _isConnectedReader = value; }
            get { return _isConnectedReader; }
        }

        /// <summary>
        /// 0xFFFF is the value in use until GetInfomation succeeds. Every addressed PCommand
        /// request embeds the current value, and GetInfomation overwrites it with the address
        /// parsed from the reader.
        /// </summary>
        int _address = 0xFFFF;
        public int Address
        {
            set { _address = value; }
            get { return _address; }
        }

        /// <summary>
        /// 读头信息
        /// </summary>
        public DeviceParameters ReadInformation = new DeviceParameters();

        /// <summary>
        /// 接收数据包
        /// </summary>
        List<byte> _recvBuffer = new List<byte>();

        //协议数据分析类
        PDataManage mDataManage = new PDataManage();
        /// <summary>
        /// Receives one card per event. When no CardsReceived handler is attached, DealMultCard
        /// falls back to raising this event once per valid card.
        /// </summary>
        public event CardReceivedEventHandler CardReceived;
        /// <summary>
        /// When subscribed, this event takes priority over CardReceived for multi-card replies and
        /// gets the whole list in a single event.
        /// </summary>
        public event CardsReceivedEventHandler CardsReceived;

        /// <summary>
        /// Both subscriptions are made once here, so received bytes reach the card events with no
        /// further setup by the caller.
        /// </summary>
        public PComm()
        {
            //异步收到数据时的事件响应
            DataReceived += new CommEventHandler(PComm_CommDataReceived);
            //协议分析后的事件响应
            mDataManage.CommandReceived += new CommandReceivedEventHandler(mDataManage_CommandReceived);
        }

        /// <summary>
        /// 读取异步收到数据
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void PComm_CommDataReceived(object sender, CommEventArgs e)
        {
            // Appending rather than replacing lets bytes from several receive events build up in
            // one buffer before PDataManage parses them.
            _recvBuffer.AddRange(e.Client.RecvDataBuffer);

            // The buffer is passed by ref, so PDataManage can consume or replace it; whatever it
            // leaves behind stays in _recvBuffer for the next receive event.
            mDataManage.InputReceived(ref _recvBuffer);
        }
        /// <summary>
        /// 异步读取数据时 协议解析分类
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void mDataManage_CommandReceived(object sender, CommandReceivedEventArgs e)
        {
            // CID1 selects the handler. Single-tag identify replies for EPC and ISO6B go to
            // DealSingleCard, and multi-tag and appointed EPC replies go to DealMultCard. Any
            // other command ID is dropped without raising an event.
            switch (e.Command.CID1)
            {
                case PConstClass.EPC_IDEN:
                case PConstClass.ISO6B_IDEN:
                    DealSingleCard(e.Command);
                    break;
                case PConstClass.EPC_MULT:
                case PConstClass.EPC_APPOINT:
                    DealMultCard(e.Command);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// 处理接收到的单个标签信息
        /// </summary>
        /// <param name="info"></param>
        public void DealSingleCard(CommandParameters info)
        {
            try
            {
                // Nothing is parsed unless a CardReceived handler is attached.
                if (CardReceived != null)
                {
                    // The first data byte is the antenna number, and info.Length is passed as the
                    // copy length for the card bytes that start at offset 1. An exception here,
                    // such as an empty DataBytes, is caught and written to the console instead of
                    // reaching the receive path.
                    CardParameters cardInfo = new CardParameters()
                    {
                        Name = this.ToString(),
                        Address = info.Address,
                        Type = info.CID1,
                        Count = info.Count,
                        Length = info.Length,
                        Antenna = info.DataBytes[0],
                        DataBytes = ByteBuilder.GetData(info.DataBytes, 1, info.Length),
                    };

                    // Handlers run synchronously inside this try block, so an exception thrown by
                    // a handler is also caught and logged below.
                    CardReceived(this, new CardReceivedEventArgs(cardInfo));
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("PComm:DealSingleCard " + e.ToString());
            }
        }

        /// <summary>
        /// 处理接收到的多个标签信息
        /// </summary>
        /// <param name="info"></param>
        public void DealMultCard(CommandParameters info)
        {
            // DataBytes is read as info.Count fixed-size records of info.Length bytes each: an
            // antenna byte, then the card bytes, then one check byte.
            List<CardParameters> cardInfoList = new List<CardParameters>();
            for (int i = 0; i < info.Count; i++)
            {
                try
                {
                    // Record i starts at i * Length, and its last byte must equal the XOR of the
                    // Length - 1 bytes before it. A mismatching record is skipped silently.
                    // Example with Length 14: record 1 covers offsets 14 to 27, and the XOR over
                    // offsets 14 to 26 is compared with offset 27.
                    if (ByteBuilder.XOR(info.DataBytes, i * info.Length, info.Length - 1) != info.DataBytes[i * info.Length + info.Length - 1])
                    {
                        continue;
                    }
                    // Length - 2 strips the antenna and check bytes, so a 14-byte record yields 12
                    // card bytes copied from the record start + 1. Type is not filled in here,
                    // unlike in DealSingleCard.
                    CardParameters cardInfo = new CardParameters()
                    {
                        Name = this.ToString(),
                        Address = info.Address,
                        Count = info.Count,
                        Length = info.Length - 2,
                        Antenna = info.DataBytes[i * info.Length],
                        DataBytes = ByteBuilder.GetData(info.DataBytes, i * info.Length + 1, info.Length - 2),
                    };

                    cardInfoList.Add(cardInfo);
                }
                catch (Exception e)
                {
                    // A fault in one record, such as Count * Length running past the end of
                    // DataBytes, is logged, and the loop moves on to the next record.
                    Console.WriteLine("PComm:DealMultCard " + e.ToString());
                }
            }

            // No event is raised when Count is 0 or every record failed its check.
            if (cardInfoList.Count == 0)
                return;

            // Only one of the two branches runs per reply, so a subscriber to both events does not
            // receive the same cards twice.
            if (CardsReceived != null)
                CardsReceived(this, new CardReceivedEventArgs(cardInfoList));
            else
            {
                foreach (CardParameters cardInfo in cardInfoList)
                {
                    if (CardReceived != null)
                        CardReceived(this, new CardReceivedEventArgs(cardInfo));
                }
            }
        }

        /// <summary>
        /// 检查返回值
        /// </summary>
        /// <param name="fCount"></param>
        /// <param name="oData"></param>
        /// <param name="cid"></param>
        /// <param name="isSet"></param>
        /// <returns></returns>
        int CheckRecvData(int fCount, ref byte[] oData, int cid, int isSet)
        {
            // A non-zero code from Communication is passed through unchanged, without inspecting
            // the reply.
            if (fCount != 0)
                return fCount;
            // Works on a list copy so that leading bytes can be dropped. oData itself is replaced
            // only once a matching frame start has been found.
            List<byte> temp = new List<byte>();
            temp.AddRange(oData);
            // LEN_SEVEN is the minimum reply size accepted. Anything shorter, including an empty
            // array, is reported as a receive timeout.
            if (temp.Count < PConstClass.LEN_SEVEN)
                return (int)CommErrorCode.ERR_RECV_TIMEOUT;
            // Realigns the reply by discarding leading bytes one at a time until byte 0 is
            // SOI_RECIVE and byte 3 equals the expected command ID. This skips any unrelated bytes
            // in front of the wanted frame. If fewer than LEN_SEVEN bytes remain during the
            // search, a timeout is returned.
            while ((!temp[0].Equals((byte)PConstClass.SOI_RECIVE) || !temp[3].Equals(Convert.ToByte(cid))))
            {
                temp.RemoveAt(0);
                if (temp.Count < PConstClass.LEN_SEVEN)
                    return (int)CommErrorCode.ERR_RECV_TIMEOUT;
            }
            // From here on, oData begins at the matched start byte, which is what the callers'
            // fixed offsets 5 and 6 depend on.
            oData = temp.ToArray();
            if (fCount != 0)
                return fCount;
            // Success needs byte 4 to be 0 with the command ID still in byte 3. For set commands
            // any other status maps to ERR_SET_PARAMETER, while for get commands it is reported as
            // ERR_RECV_TIMEOUT.
            if (oData.Length >= 6 && oData[4] == 0 && oData[3] == cid)
            {
                return 0;
            }
            else if (isSet == PConstClass.COMM_SET)
                return (int)CommErrorCode.ERR_SET_PARAMETER;
            return (int)CommErrorCode.ERR_RECV_TIMEOUT;
        }

        #region 通用指令

        /// <summary>
        /// 获取读头信息
        /// </summary>
        /// <returns></returns>
        public int GetInfomation()
        {
            // The flag is cleared before the exchange, so it stays false if Communication fails or
            // the parsing below throws.
            _isConnectedReader = false;
            // The information request carries no address, so it can be sent while _address still
            // holds its default.
            byte[] sendPackage = PCommand.GetInformation();
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.INFO, PConstClass.COMM_GET);
            
            if (ret == 0)
            {
                // Keeps only the payload: recvPackage[5] bytes starting at offset 6.
                recvPackage = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);
                // The payload is read as ASCII text with fields at fixed character positions: one
                // type character at 18, a five-character version at 19 and a five-character
                // address at 29. A payload shorter than 34 characters therefore makes Substring
                // throw, and that exception leaves this method.
                string tstring = System.Text.Encoding.ASCII.GetString(recvPackage, 0, recvPackage.Length);
                ReadInformation.Type = tstring.Substring(18, 1);
                ReadInformation.Version = tstring.Substring(19, 5);
                // Ver is the version string with every V and dot removed, parsed as an integer;
                // for example V1.20 becomes 120. Any other non-digit character makes
                // Convert.ToInt32 throw.
                string temp = ReadInformation.Version.Replace("V", "");
                temp = temp.Replace(".", "");
                ReadInformation.Ver = Convert.ToInt32(temp);
                // The address field must parse as an integer. Its value becomes _address for every
                // later addressed request.
                ReadInformation.Address = Convert.ToInt32(tstring.Substring(29, 5));
                _isConnectedReader = true;
                _address = ReadInformation.Address;
            }
            else
            {
                // A new, empty DeviceParameters replaces the field, so any caller still holding
                // the old object keeps its earlier values.
                ReadInformation = new DeviceParameters();
                _isConnectedReader = false;
            }
            return ret;
        }

        /// <summary>
        /// 获取读头基本配置
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        public int GetConfig(ref byte[] oData)
        {
            // Uses the address learned by GetInfomation, or 0xFFFF if that has not run.
            byte[] sendPackage = PCommand.GetConfig(_address);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.PARA, PConstClass.COMM_GET);
            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);
            return ret;
        }

        /// <summary>
        /// 获取读头基本配置
        /// </summary>
        /// <param name="paraInfo"></param>
        /// <returns></returns>
        public int GetConfig(ref PBasicParameters paraInfo)
        {
            byte[] recv = new byte[1];
            // Delegates the exchange to the byte overload, then hands the payload to
            // paraInfo.AddRange only when the result is 0.
            int ret = GetConfig(ref recv);
            if (ret == 0)
                paraInfo.AddRange(recv);
            return ret;
        }

        /// <summary>
        /// 设置读头基本配置
        /// </summary>
        /// <param name="iData"></param>
        /// <returns></returns>
        public int SetConfig(byte[] iData)
        {
            // Set commands check only the reply's command ID and status byte; no payload is
            // returned to the caller.
            byte[] sendPackage = PCommand.SetConfig(_address, iData);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.PARA, PConstClass.COMM_SET);
            return ret;
        }

        /// <summary>
        /// 设置读头基本配置
        /// </summary>
        /// <param name="iBasicParameters"></param>
        /// <returns></returns>
        public int SetConfig(PBasicParameters iBasicParameters)
        {
            // Serialises the parameters with ToArray and sends them through the byte overload.
            return SetConfig(iBasicParameters.ToArray());
        }

        /// <summary>
        /// 获取TCPIP配置
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        public int GetTcpip(ref byte[] oData)
        {
            // Follows the same request, check and payload-slice sequence as GetConfig, matched
            // against the TCPIP command ID.
            byte[] sendPackage = PCommand.GetTcpip(_address);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.TCPIP, PConstClass.COMM_GET); 

            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);
            return ret;
        }

        /// <summary>
        /// oTcpipParameters receives the payload only on success.
        /// </summary>
        public int GetTcpip(ref TcpipParameters oTcpipParameters)
        {
            byte[] recv = new byte[1];
            int ret = GetTcpip(ref recv);
            if (ret == 0)
                oTcpipParameters.AddRange(recv);
            return ret; 
        }

        /// <summary>
        /// 设置TCPIP配置
        /// </summary>
        /// <param name="iData"></param>
        /// <returns></returns>
        public int SetTcpip(byte[] iData)
        {
            // The reply must carry the TCPIP command ID and a zero status, otherwise
            // ERR_SET_PARAMETER is returned.
            byte[] sendPackage = PCommand.SetTcpip(_address, iData);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.TCPIP, PConstClass.COMM_SET); 

            return ret;
        }

        /// <summary>
        /// 设置TCPIP配置
        /// </summary>
        /// <param name="iTcpipParameters"></param>
        /// <returns></returns>
        public int SetTcpip(TcpipParameters iTcpipParameters)
        {
            return SetTcpip(iTcpipParameters.ToArray());
        }

        /// <summary>
        /// 获取CANBUS配置
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        public int GetCanbus(ref byte[] oData)
        {
            // Same pattern as GetConfig, matched against the CANBUS command ID.
            byte[] sendPackage = PCommand.GetCanbus(_address);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.CANBUS, PConstClass.COMM_GET);


            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);
            return ret;
        }

        /// <summary>
        /// oCanbusParameters receives the payload only on success.
        /// </summary>
        public int GetCanbus(ref CanbusParameters oCanbusParameters)
        {
            byte[] recv = new byte[1];
            int ret = GetCanbus(ref recv);
            if (ret == 0)
                oCanbusParameters.AddRange(recv);
            return ret;
        }

        /// <summary>
        /// 设置CANBUS配置
        /// </summary>
        /// <param name="iData"></param>
        /// <returns></returns>
        public int SetCanbus(byte[] iData)
        {
            byte[] sendPackage = PCommand.SetCanbus(_address, iData);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.CANBUS, PConstClass.COMM_SET);

            return ret;
        }

        public int SetCanbus(CanbusParameters iCanbusParameters)
        {
            return SetCanbus(iCanbusParameters.ToArray());
        }

        /// <summary>
        /// 获取同步串口配置
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        public int GetSyris(ref byte[] oData)
        {
            // Same pattern as GetConfig, matched against the SYRIS command ID.
            byte[] sendPackage = PCommand.GetSyris(_address);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.SYRIS, PConstClass.COMM_GET);

            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);
            return ret;
        }

        /// <summary>
        /// 设置同步串口配置
        /// </summary>
        /// <param name="iData"></param>
        /// <returns></returns>
        public int SetSyris(byte[] iData)
        {
            byte[] sendPackage = PCommand.SetSyris(_address, iData);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.SYRIS, PConstClass.COMM_SET);

            return ret;
        }

        /// <summary>
        /// 将接收到的数据转换为多个标签信息
        /// </summary>
        /// <param name="iData">需要转换的数据</param>
        /// <returns></returns>
        public List<CardParameters> ByteToMultCardInfo(byte[] iData)
        {
            // Parses the payload produced by GetEPCMultCard. Byte 0 is the card count, byte 1 is
            // the record length, and the records start at offset 2.
            List<CardParameters> cardInfoList = new List<CardParameters>();
            int count = 0;
            // Input shorter than 16 bytes returns an empty list instead of throwing.
            if (iData.Length < 16)
                return cardInfoList;

            count = iData[0];
            int len = iData[1];

            for (int i = 0; i < count; i++)
            {
                // Any exception, for example when count * len runs past the array, is swallowed,
                // so truncated input simply yields fewer cards.
                try
                {
                    // Record i starts at 2 + i * len, and its last byte must equal the XOR of the
                    // len - 1 bytes before it. Example with count 2 and len 14: record 1 spans
                    // offsets 16 to 29, and offset 29 is its check byte.
                    if (ByteBuilder.XOR(iData, i * len + 2, len - 1) != iData[i * len + 2 + len - 1])
                    {
                        continue;
                    }
                    // Address comes from _address rather than from the frame, and len - 2 removes
                    // the antenna and check bytes from the card data length.
                    CardParameters cardInfo = new CardParameters()
                    {
                        Name = this.ToString(),
                        Address = _address,
                        Count = count,
                        Length = len - 2,
                        Antenna = iData[i * len + 2],
                        DataBytes = ByteBuilder.GetData(iData, i * len + 2 + 1, len - 2)//从选中读头天线到CRC以前
                    };

                    cardInfoList.Add(cardInfo);
                }
                catch
                {
                }
            }

            // Records that failed the XOR check are left out, so the list can hold fewer entries
            // than count.
            return cardInfoList;
        }

        /// <summary>
        /// 将接收到的数据转换为单个标签信息
        /// </summary>
        /// <param name="iData"></param>
        /// <returns></returns>
        public CardParameters ByteToCardInfo(byte[] iData)
        {
            // Single-card payload: byte 0 is the antenna and every following byte is card data,
            // with no check byte. An empty array makes iData[0] throw.
            CardParameters cardInfo = new CardParameters()
            {
                Name = this.ToString(),
                Address = _address,
                Count = 1,
                Length = iData.Length - 1,
                Antenna = iData[0],
                DataBytes = ByteBuilder.GetData(iData, 1, iData.Length - 1)
            };

            return cardInfo;
        }

        #endregion

        #region EPC指令

        /// <summary>
        /// 识别单张EPC卡
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        public int GetEPCSingleCard(ref byte[] oData)
        {
            // The typed overload below turns this payload into CardParameters through
            // ByteToCardInfo.
            byte[] sendPackage = PCommand.Identify6C(_address);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.EPC_IDEN, PConstClass.COMM_GET);
            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);

            return ret;
        }
        /// <summary>
        /// 识别单张EPC卡
        /// </summary>
        /// <param name="oCardParameters"></param>
        /// <returns></returns>
        public int GetEPCSingleCard(ref CardParameters oCardParameters)
        {
            // On failure, oCardParameters is left as passed in.
            byte[] recv = new byte[1];
            int ret = GetEPCSingleCard(ref recv);
            if (ret == 0)
                oCardParameters = ByteToCardInfo(recv);
            return ret;
        }

        /// <summary>
        /// 读EPC卡
        /// </summary>
        /// <param name="oData"></param>
        /// <param name="mem"></param>
        /// <param name="state"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public int GetEPCCard(ref byte[] oData, byte mem, byte state, byte len)
        {
            // mem, state and len are passed to Read6C unchanged, and the reply payload is returned
            // raw.
            byte[] sendPackage = PCommand.Read6C(_address, mem, state, len);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.EPC_RW, PConstClass.COMM_GET);
            
            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);

            return ret;
        }

        /// <summary>
        /// 设置EPC卡
        /// </summary>
        /// <param name="mem"></param>
        /// <param name="state"></param>
        /// <param name="len"></param>
        /// <param name="iData"></param>
        /// <returns></returns>
        public int SetEPCCard(byte mem, byte state, byte len, byte[] iData)
        {
            // Write6C receives the same three fields plus the data. Success means only that the
            // reply carries EPC_RW with a zero status.
            byte[] sendPackage = PCommand.Write6C(_address, mem, state, len, iData);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.EPC_RW, PConstClass.COMM_SET);

            return ret;
        }

        /// <summary>
        /// 识别多张EPC卡
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        public int GetEPCMultCard(ref byte[] oData)
        {
            byte[] sendPackage = PCommand.Identify6CMult(_address);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.EPC_MULT, PConstClass.COMM_GET);

            // Unlike the other reads, this slice starts at offset 5, so the count byte (5) and
            // record length byte (6) are kept, and its length is count * length + 2. Example: 3
            // records of 14 bytes give 3 * 14 + 2 = 44 bytes, which ByteToMultCardInfo reads with
            // its header at offsets 0 and 1.
            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 5, recvPackage[5] * recvPackage[6] + 2);

            return ret;
        }
        /// <summary>
        /// 识别多张EPC卡
        /// </summary>
        /// <param name="oCardParametersList"></param>
        /// <returns></returns>
        public int GetEPCMultCard(ref List<CardParameters> oCardParametersList)
        {
            byte[] recv = new byte[1];
            int ret = GetEPCMultCard(ref recv);
            // Replaces the caller's list with a new one that holds only records passing the XOR
            // check.
            if (ret == 0)
                oCardParametersList = ByteToMultCardInfo(recv);
            return ret;
        }

        /// <summary>
        /// 读特定EPC卡
        /// </summary>
        /// <param name="oData"></param>
        /// <param name="mem"></param>
        /// <param name="state"></param>
        /// <param name="len"></param>
        /// <param name="appointLen"></param>
        /// <param name="iAppointData"></param>
        /// <returns></returns>
        public int GetEPCAppointCard(ref byte[] oData, byte mem, byte state, byte len, byte appointLen, byte[] iAppointData)
        {
            // appointLen and iAppointData are passed to Read6CAppoint alongside the read fields.
            byte[] sendPackage = PCommand.Read6CAppoint(_address, mem, state, len, appointLen, iAppointData);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            // EPC_APPOINT is also the ID the asynchronous path routes to DealMultCard. Here,
            // though, the reply is sliced like a single payload at offset 6.
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.EPC_APPOINT, PConstClass.COMM_GET);
            
            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);

            return ret;
        }

        /// <summary>
        /// 写特定EPC卡
        /// </summary>
        /// <param name="mem"></param>
        /// <param name="state"></param>
        /// <param name="len"></param>
        /// <param name="iData"></param>
        /// <param name="appointLen"></param>
        /// <param name="iAppointData"></param>
        /// <returns></returns>
        public int SetEPCAppointCard(byte mem, byte state, byte len, byte[] iData, byte appointLen, byte[] iAppointData)
        {
            byte[] sendPackage = PCommand.Write6CAppoint(_address, mem, state, len, iData, appointLen, iAppointData);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.EPC_APPOINT, PConstClass.COMM_SET);

            return ret;
        }

        #endregion

        #region ISO6B指令

        /// <summary>
        /// 识别ISO6B卡
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        public int GetISO6BSingleCard(ref byte[] oData)
        {
            // Mirrors GetEPCSingleCard, using the ISO6B request and the ISO6B_IDEN command ID.
            byte[] sendPackage = PCommand.Identify6B(_address);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.ISO6B_IDEN, PConstClass.COMM_GET);

            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);

            return ret;
        }

        /// <summary>
        /// 识别ISO6B卡
        /// </summary>
        /// <param name="oCardParameters"></param>
        /// <returns></returns>
        public int GetISO6BSingleCard(ref CardParameters oCardParameters)
        {
            // The payload has the same antenna-then-data layout, so ByteToCardInfo decodes it as
            // well.
            byte[] recv = new byte[1];
            int ret = GetISO6BSingleCard(ref recv);
            if (ret == 0)
                oCardParameters = ByteToCardInfo(recv);
            return ret;
        }

        /// <summary>
        /// 读ISO6B卡
        /// </summary>
        /// <param name="oData"></param>
        /// <param name="state"></param>
        /// <param name="len"></param>
        /// <returns></returns>
        public int GetISO6BCard(ref byte[] oData, byte state, byte len)
        {
            // ISO6B reads take no mem argument, only state and len.
            byte[] sendPackage = PCommand.Read6B(_address, state, len);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.ISO6B_RW, PConstClass.COMM_GET); 
            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);

            return ret;
        }

        /// <summary>
        /// 写ISO6B卡
        /// </summary>
        /// <param name="state"></param>
        /// <param name="len"></param>
        /// <param name="iData"></param>
        /// <returns></returns>
        public int SetISO6BCard(byte state, byte len, byte[] iData)
        {
            // Success means only that the reply carries ISO6B_RW with a zero status byte.
            byte[] sendPackage = PCommand.Write6B(_address, state, len, iData);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.ISO6B_RW, PConstClass.COMM_SET);

            return ret;
        }

        #endregion

        #region 高级指令

        /// <summary>
        /// 获取返空卡设置
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        public int GetOutCard(ref byte[] oData)
        {
            // Returns the raw setting bytes; no typed decoding is done here.
            byte[] sendPackage = PCommand.GetOutCard(_address);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.OUTCARD, PConstClass.COMM_GET); 

            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);
            return ret;
        }

        /// <summary>
        /// 设置返空卡
        /// </summary>
        /// <param name="mode">触发模式</param>
        /// <param name="size">采样间隔</param>
        /// <param name="rtn">滞回电压</param>
        /// <returns></returns>
        public int SetOutCard(byte mode, byte size, byte rtn)
        {
            // The three values are passed to PCommand.SetOutCard unchanged, with no range checks
            // at this level.
            byte[] sendPackage = PCommand.SetOutCard(_address, mode, size, rtn);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.OUTCARD, PConstClass.COMM_SET);

            return ret;
        }

        /// <summary>
        /// 设置加密
        /// </summary>
        /// <returns></returns>
        public int SetSecret()
        {
            // Carries no data of its own; only the address goes into the frame.
            byte[] sendPackage = PCommand.SetSecret(_address);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.SECRET, PConstClass.COMM_SET);
            return ret;
        }

        /// <summary>
        /// 软件复位
        /// </summary>
        /// <returns></returns>
        public int SetReset()
        {
            // The reply is still checked against the SOFTRESET command ID, so success needs the
            // reader to answer before it resets.
            byte[] sendPackage = PCommand.SetReset(_address);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.SOFTRESET, PConstClass.COMM_SET);
            return ret;
        }

        /// <summary>
        /// 串口清零
        /// </summary>
        /// <param name="iData"></param>
        /// <returns></returns>
        public int InitSyris(byte[] iData)
        {
            // iData goes to PCommand.InitSyris unchanged.
            byte[] sendPackage = PCommand.InitSyris(_address, iData);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.INITSYRIS, PConstClass.COMM_SET);
            return ret;
        }

        /// <summary>
        /// 设置虚拟地址
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public int SetAddress(int address)
        {
            // The frame is built with both the current _address and the new address, and the reply
            // is matched against the INFO command ID. _address is not updated here; a following
            // GetInfomation reads the address back from the reader.
            byte[] sendPackage = PCommand.SetAddress(_address, address);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.INFO, PConstClass.COMM_SET); 
            return ret;
        }

        /// <summary>
        /// 写入远端地址
        /// </summary>
        /// <param name="position">远端地址某各字节的位置</param>
        /// <param name="state">对应位置对应的值</param>
        /// <returns></returns>
        public int SetRemote(byte position, byte state)
        {
            // position and state go to PCommand.SetRemote unchanged.
            byte[] sendPackage = PCommand.SetRemote(_address, position, state);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.REMOTE, PConstClass.COMM_SET);
            return ret;
        }

        /// <summary>
        /// 写入USB供电功能
        /// </summary>
        /// <param name="state"></param>
        /// <returns></returns>
        public int SetUsbPower(byte state)
        {
            // state goes to PCommand.SetUsbPower unchanged.
            byte[] sendPackage = PCommand.SetUsbPower(_address, state);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.USBPOWER, PConstClass.COMM_SET);
            return ret;
        }

        /// <summary>
        /// 设置RTC时间
        /// </summary>
        /// <param name="iData"></param>
        /// <returns></returns>
        public int SetTime(byte[] iData)
        {
            // iData is sent as given. The DateTime overload builds the seven-byte layout with
            // ToDateTimeBytes.
            byte[] sendPackage = PCommand.SetTime(_address, iData);
            byte[] recvPackage = new byte[0];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.TIME, PConstClass.COMM_SET);

            return ret;
        }

        /// <summary>
        /// 设置RTC时间
        /// </summary>
        /// <param name="iDateTime"></param>
        /// <returns></returns>
        public int SetTime(DateTime iDateTime)
        {
            return SetTime(ToDateTimeBytes(iDateTime));
        }

        /// <summary>
        /// 获取RTC时间
        /// </summary>
        /// <param name="oData"></param>
        /// <returns></returns>
        public int GetTime(ref byte[] oData)
        {
            // The raw payload is the seven-byte layout that ToDateTime decodes.
            byte[] sendPackage = PCommand.GetTime(_address);
            byte[] recvPackage = new byte[1];

            int ret = Communication(sendPackage, ref recvPackage);
            ret = CheckRecvData(ret, ref recvPackage, PConstClass.TIME, PConstClass.COMM_GET);

            if (ret == 0)
                oData = ByteBuilder.GetData(recvPackage, 6, recvPackage[5]);

            return ret;
        }

        /// <summary>
        /// 获取RTC时间
        /// </summary>
        /// <param name="datetime"></param>
        /// <returns></returns>
        public int GetTime(ref DateTime datetime)
        {
            byte[] sendPackage = PCommand.GetTime(_address);
            byte[] recvPackage = new byte[1];

            // Reuses the byte overload for the exchange. The payload replaces recvPackage and is
            // decoded only on success.
            int ret = GetTime(ref recvPackage);
            if (ret == 0)
                datetime = ToDateTime(recvPackage);
            return ret;
        }

        /// <summary>
        /// Needs at least seven bytes in this order: two-digit year, month, day, a day-of-week byte
        /// at index 3 that is skipped, then hour, minute and second.
        /// </summary>
        private DateTime ToDateTime(byte[] datetime)
        {
            // Each byte is formatted as a decimal number padded to at least two digits; for
            // example 5 becomes 05.
            string year = datetime[0].ToString("00");
            string month = datetime[1].ToString("00");
            string day = datetime[2].ToString("00");
            string hour = datetime[4].ToString("00");
            string minute = datetime[5].ToString("00");
            string second = datetime[6].ToString("00");
            // The year is prefixed with 20, so the first byte carries only the last two digits.
            // Out-of-range fields, such as a month byte of 13, make DateTime.Parse throw.
            string t = "20{0}-{1}-{2} {3}:{4}:{5}";
            string time = string.Format(t, year, month, day, hour, minute, second);
            return DateTime.Parse(time);
        }

        /// <summary>
        /// Produces the layout ToDateTime reads back, with the day of week at index 3 as the
        /// DayOfWeek value (Sunday 0 through Saturday 6).
        /// </summary>
        private byte[] ToDateTimeBytes(DateTime datetime)
        {
            byte[] datetimes = new byte[7];
            // For years 2000 through 2099, Year % 200 equals the last two digits, which is the
            // form ToDateTime expects before it prefixes 20.
            datetimes[0] = (byte)(datetime.Year % 200);
            datetimes[1] = (byte)(datetime.Month);
            datetimes[2] = ((byte)datetime.Day);
            datetimes[3] = ((byte)datetime.DayOfWeek);
            datetimes[4] = ((byte)datetime.Hour);
            datetimes[5] = ((byte)datetime.Minute);
            datetimes[6] = ((byte)datetime.Second);
            return datetimes;
        }

        #endregion

        /// <summary>
        /// 停止当前工作
        /// </summary>
        public override void DisConnect()
        {
            // The flag is cleared before the base class closes the link, so IsConnectedReader
            // stays false until GetInfomation succeeds or the setter is used.
            _isConnectedReader = false;
            base.DisConnect();
        }

    }
}
