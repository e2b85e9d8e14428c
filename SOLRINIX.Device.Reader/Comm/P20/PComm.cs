/*
 * Implements the reader's command set on top of CommBase. Each command method builds a frame with
 * PCommand, using Address, sends it through Communication, and checks the reply. A reply is
 * accepted when it is at least six bytes long, byte 3 holds the expected reply code and byte 5
 * holds the count or status; the payload is then cut out with ByteBuilder.GetData. Bytes that
 * arrive outside a command call build up in _recvBuffer and go to PDataManage, whose
 * CommandReceived event is turned into CardReceived for identify and GET_6C frames. Address comes
 * from ReadInformation, which only GetInfomation fills with the reader's values.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace SOLRINIX.Device.Reader.Comm.P20
{
    public class PComm : CommBase
    {
        /// <summary>
        /// Set by GetInfomation according to whether the reply was accepted, and cleared by
        /// DisConnect.
        /// </summary>
        private bool _isConnectedReader = false;
        public bool IsConnectedReader
        {
            get { return _isConnectedReader; }
            set { _isConnectedReader = value; }
        }
        /// <summary>
        /// Every command frame carries this value. It changes only through GetInfomation, which on
        /// failure replaces ReadInformation with a new DeviceParameters object.
        /// </summary>
        public int Address
        {
            get { return this.ReadInformation.Address; }
        }
        public override void DisConnect()
        {
            _isConnectedReader = false;
            base.DisConnect();
        }
        public DeviceParameters ReadInformation = new DeviceParameters();
        private PCommand pcCommand = new PCommand();
        private List<byte> _recvBuffer = new List<byte>();
        private PDataManage _inputManage = new PDataManage();

        public PComm()
        {
            this.DelayMax = 2000;
            // Routes bytes received outside a Communication call into the frame parser below.
            this.DataReceived += new CommEventHandler(this.PComm_CommDataReceived);
            _inputManage.CommandReceived += new CommandReceivedEventHandler(_inputManage_CommandReceived);
        }

        private void PComm_CommDataReceived(object sender, CommEventArgs e)
        {
            // InputReceived moves these bytes into its own buffer and replaces _recvBuffer with an
            // empty list, so each byte is parsed only once.
            _recvBuffer.AddRange(e.Client.RecvDataBuffer);
            this._inputManage.InputReceived(ref _recvBuffer);
        }

        private void _inputManage_CommandReceived(object sender, CommandReceivedEventArgs e)
        {
            // Frames with any other CID are parsed but raise no card event here.
            switch (e.Command.CID)
            {
                case PConstClass.IDEN_6B:
                case PConstClass.IDEN_6C:
                case PConstClass.GET_6C:
                    this.DealSingleCard(e.Command);
                    break;
            }
        }

        public void DealSingleCard(CommandParameters info)
        {
            try
            {
                if (this.CardReceived != null)
                {
                    // The first data byte is the antenna and the rest is card data. For example,
                    // DataLength 13 gives antenna DataBytes[0] and 12 card bytes. Any exception
                    // while building the event is swallowed, so no event is raised for that frame.
                    CardParameters cardInfo = new CardParameters
                    {
                        Name = this.ToString(),
                        Address = info.Address,
                        Type = info.CID1,
                        Count = info.Count,
                        Length = info.DataLength - 1,
                        Antenna = info.DataBytes[0],
                        DataBytes = ByteBuilder.GetData(info.DataBytes, 1, info.DataLength - 1)
                    };
                    this.CardReceived(this, new CardReceivedEventArgs(cardInfo));
                }
            }
            catch
            { }
        }
        public event CardReceivedEventHandler CardReceived;//卡片检测事件
        /// <summary>
        /// 获取读写器信息
        /// </summary>
        /// <returns>0 成功，1 失败</returns>
        public int GetInfomation()
        {
            // The reply is judged only by its total length, 104 or 112 bytes. If Communication
            // fails, rcvData stays one byte long and the failure branch runs.
            byte[] sendData = pcCommand.GetInformation();
            byte[] rcvData = new byte[1];
            int ret = Communication(sendData, ref rcvData);
            if (rcvData.Length == 104 || rcvData.Length == 112)
            {
                string strRet = Encoding.ASCII.GetString(rcvData, 0, rcvData.Length);
                // The version is the six characters that start at "Ver". Dropping "Ver" and the
                // dots leaves digits parsed as Ver; for example, "Ver1.5" gives "15", which
                // becomes 15.
                int idx = strRet.IndexOf("Ver");
                ReadInformation.Version = strRet.Substring(idx, 6);
                string strVer = ReadInformation.Version.Replace("Ver", "");
                strVer = strVer.Replace(".", "");
                ReadInformation.Ver = Convert.ToInt32(strVer);
                // The character right after the six-character version is parsed as Update when it
                // is not a space; a space gives Update 2.
                if (strRet.Substring(idx + 6, 1) != " ")
                    ReadInformation.Update = Convert.ToInt32(strRet.Substring(idx + 6, 1));
                else
                    ReadInformation.Update = 2;
                idx = strRet.IndexOf("SerialNo");
                // Takes five characters starting ten characters after the start of "SerialNo",
                // that is, two characters past the word, and parses them as the address.
                ReadInformation.Address = Convert.ToInt32(strRet.Substring(idx + 10, 5));
                this.IsConnectedReader = true;
                return 0;
            }
            else
            {
                // Failure discards earlier information, so Address falls back to the value held by
                // a new DeviceParameters object.
                ReadInformation = new DeviceParameters();
                this.IsConnectedReader = false;
                return 1;
            }
        }
        /// <summary>
        /// 查询读写器参数
        /// 返回Rtn = 0 为正确 其他为超时或者失败；
        /// </summary>
        public int GetConfig(ref byte[] rcvData)
        {
            byte[] sendData = pcCommand.GetConfig(this.Address);
            byte[] rData = new byte[1];
            int ret = Communication(sendData, ref rData);
            if (ret != 0)
                return ret;
            else if (rData.Length >= 6 && rData[5] > 0 && rData[3] == 0x82)
            {
                // A valid reply has code 0x82 in byte 3. The payload starts at byte 6 and is
                // rData[5] − 1 bytes long; for example, rData[5] = 9 gives bytes 6 to 13.
                rcvData = ByteBuilder.GetData(rData, 6, rData[5] - 1);
                return 0;
            }
            else
                return 1;
        }
        /// <summary>
        /// 设置读写器参数
        /// 返回Rtn = 0 为正确 其他为超时或者失败；
        /// </summary>
        public int SetConfig(byte[] iData)
        {
            // Success needs reply code 0x81 and status byte 1.
            byte[] sendData = pcCommand.SetConfig(this.Address, iData);
            byte[] rData = new byte[0];
            int Rtn = Communication(sendData, ref rData);
            if (Rtn != 0)
                return Rtn;
            else if (rData.Length >= 6 && rData[5] == 0x01 && rData[3] == 0x81)
                return 0;
            else
                return 1;
        }
        /// <summary>
        /// 将数据帧解析成批量卡片信息
        /// </summary>
        public List<CardParameters> ByteToMultCardInfo(byte[] data)
        {
            List<CardParameters> cardList = new List<CardParameters>();
            int count = 0;
            // The frame must hold at least 21 bytes. data[5] is the record count and data[6] the
            // record length len. Record i starts at 7 + i·len: an antenna byte, then len − 2 card
            // bytes, then an XOR check byte over the len − 1 bytes before it. For example, with
            // len 14 and i 1, the antenna is data[21], the card bytes are data[22..33] and the
            // check byte is data[34].
            if (data.Length >= 16 + 4 + 1)
            {
                count = data[5];
                int len = data[5 + 1];
                for (int i = 0; i < count; i++)
                {
                    try
                    {
                        // A record whose check byte does not match is dropped. An exception while
                        // reading a record drops only that record, and the loop moves on to the
                        // next one.
                        if (ByteBuilder.XOR(data, 6 + (i * len) + 1, len - 1) == data[6 + (i * len) + 1 + len - 1])
                        {
                            CardParameters cardInfo = new CardParameters
                            {
                                Name = this.ToString(),
                                Address = this.Address,
                                Count = count,
                                Length = len - 2,
                                Antenna = data[6 + 1 + i * len],
                                DataBytes = ByteBuilder.GetData(data, 6 + 1 + (i * len) + 1, len - 2)
                            };
                            cardList.Add(cardInfo);
                        }
                    }
                    catch { }
                }
            }
            return cardList;
        }
        /// <summary>
        /// 将数据帧解析成卡片信息
        /// </summary>
        private CardParameters ByteToCardInfo(byte[] data)
        {
            // The whole payload is treated as card data, with the antenna fixed at 1 and the count
            // at 1.
            CardParameters cardInfo = new CardParameters
            {
                Name = this.ToString(),
                Address = this.Address,
                Count = 1,
                Length = data.Length,
                Antenna = 1,
                DataBytes = ByteBuilder.GetData(data, 0, data.Length)
            };
            return cardInfo;
        }
        /// <summary>
        /// ISO18000_6C自动识别
        /// 返回Rtn = 0 为正确 1 超时或者失败 2 扇区出错；
        /// </summary>
        public int Identify6C(ref byte[] oData)
        {
            byte[] sendData = pcCommand.Identify6C(this.Address);
            byte[] rData = new byte[0];
            int Rtn = Communication(sendData, ref rData);
            if (Rtn != 0)
                return Rtn;
            else if (rData.Length >= 6 && rData[5] > 0 && rData[3] == 0x01)
            {
                // Reply code 0x01. Byte 6 is skipped and the payload is rData[5] − 2 bytes from
                // byte 7; for example, rData[5] = 14 gives bytes 7 to 18.
                oData = ByteBuilder.GetData(rData, 7, rData[5] - 2);
                return 0;
            }
            else
                return 1;
        }
        /// <summary>
        /// 自动识别ISO18000_6C自动识别过程
        /// 返回Rtn = 0 为正确 1 超时或者失败 2 扇区出错；
        /// </summary>
        public int Identify6C(ref CardParameters cardInfo)
        {
            byte[] oData = new byte[1];
            // cardInfo is assigned only on success, so on failure the caller's object is left as
            // it was.
            int ret = this.Identify6C(ref oData);
            if (ret == 0)
                cardInfo = this.ByteToCardInfo(oData);
            return ret;
        }
        /// <summary>
        /// ISO18000_6C批量识别
        /// </summary>
        public int Identify6CMult(ref byte[] oData)
        {
            byte[] sendData = pcCommand.Identify6CMult(this.Address);
            byte[] rcvData = new byte[0];
            int ret = Communication(sendData, ref rcvData);
            if (ret != 0)
                return ret;
            else if (rcvData.Length >= 6 && rcvData[5] > 0 && rcvData[3] == 0x11)
            {
                // Hands over the whole reply, header included, because ByteToMultCardInfo indexes
                // from the start of the frame.
                oData = rcvData;
                return 0;
            }
            else
                return 1;
        }
        /// <summary>
        /// ISO18000_6C批量识别
        /// </summary>
        public int Identify6CMult(ref List<CardParameters> cardInfo)
        {
            byte[] oData = new byte[1];
            int ret = this.Identify6CMult(ref oData);
            if (ret == 0)
                cardInfo = this.ByteToMultCardInfo(oData);
            return ret;
        }
        /// <summary>
        /// ISO18000_6C按地址读
        /// 返回Rtn = 0 为正确 1 超时或者失败 2 扇区出错；
        /// </summary>
        public int Read6C(ref byte[] oData, byte mem, byte state, byte len)
        {
            byte[] sendData = pcCommand.Read6C(this.Address, mem, state, len);
            byte[] rcvData = new byte[0];
            int ret = Communication(sendData, ref rcvData);
            if (ret != 0)
                return ret;
            else if (rcvData.Length >= 6 && rcvData[5] > 0 && rcvData[3] == 0x02)
            {
                // Uses reply code 0x02 with the same payload layout as identify: rData[5] − 2
                // bytes from byte 7.
                oData = ByteBuilder.GetData(rcvData, 7, rcvData[5] - 2);
                return 0;
            }
            else
                return 1;
        }
        /// <summary>
        /// ISO18000_6C按地址写
        /// </summary>
        public int Write6C(byte mem, byte state, byte len, byte[] iData)
        {
            // Success needs reply code 0x03 and status byte 1.
            byte[] sendData = pcCommand.Write6C(this.Address, mem, state, len, iData);
            byte[] rcvData = new byte[0];
            int ret = Communication(sendData, ref rcvData);
            if (ret != 0)
                return ret;
            else if (rcvData.Length >= 6 && rcvData[5] == 0x01 && rcvData[3] == 0x03)
                return 0;
            else
                return 1;
        }
        /// <summary>
        /// ISO18000_6B自动识别
        /// 返回Rtn = 0 为正确 1 超时或者失败 2 扇区出错；
        /// </summary>
        public int Identify6B(ref byte[] oData)
        {
            // The 6B identify reply uses the same code, 0x01, and the same layout as the 6C one.
            byte[] sendData = pcCommand.Identify6B(this.Address);
            byte[] rcvData = new byte[0];
            int ret = Communication(sendData, ref rcvData);
            if (ret != 0)
                return ret;
            else if (rcvData.Length >= 6 && rcvData[5] > 0 && rcvData[3] == 0x01)
            {
                oData = ByteBuilder.GetData(rcvData, 7, rcvData[5] - 2);
                return 0;
            }
            else
                return 1;
        }
        /// <summary>
        /// 自动识别ISO18000_6B自动识别过程
        /// </summary>
        public int Identify6B(ref CardParameters cardInfo)
        {
            byte[] oData = new byte[1];
            int ret = this.Identify6B(ref oData);
            if (ret == 0)
                cardInfo = this.ByteToCardInfo(oData);
            return ret;
        }
        /// <summary>
        /// ISO18000_6B按地址读
        /// </summary>
        public int Read6B(ref byte[] oData, byte state, byte len)
        {
            // Unlike Read6C, no memory bank argument is sent.
            byte[] sendData = pcCommand.Read6B(this.Address, state, len);
            byte[] rcvData = new byte[0];
            int ret = Communication(sendData, ref rcvData);
            if (ret != 0)
                return ret;
            else if (rcvData.Length >= 6 && rcvData[5] > 0 && rcvData[3] == 0x02)
            {
                oData = ByteBuilder.GetData(rcvData, 7, rcvData[5] - 2);
                return 0;
            }
            else
                return 1;
        }
        /// <summary>
        /// ISO18000_6B按地址写
        /// 返回Rtn = 0 为正确 1 超时或者失败 2 扇区出错；
        /// </summary>
        public int Write6B(byte state, byte len, byte[] iData)
        {
            byte[] sendData = pcCommand.Write6B(this.Address, state, len, iData);
            byte[] rcvData = new byte[0];
            int ret = Communication(sendData, ref rcvData);
            if (ret != 0)
                return ret;
            else if (rcvData.Length >= 6 && rcvData[5] == 0x01 && rcvData[3] == 0x03)
                return 0;
            else
                return 1;
        }
        /// <summary>
        /// 设置读写器地址
        /// </summary>
        public int SetAddress(int para)
        {
            // The frame is addressed to the current Address and carries the new value para.
            // Success does not change ReadInformation, so Address keeps the old value until
            // GetInfomation runs again.
            byte[] sendData = pcCommand.SetAddress(this.Address, para);
            byte[] rcvData = new byte[0];
            int ret = Communication(sendData, ref rcvData);
            if (ret != 0)
                return ret;
            else if (rcvData.Length >= 6 && rcvData[5] == 0x01 && rcvData[3] == 0x8C)
                return 0;
            else
                return 1;
        }
        /// <summary>
        /// 设置继电器对于卡片检测事件的响应
        /// </summary>
        public int SetRemote(byte position, byte state)
        {
            // Success needs reply code 0x87 and status byte 1.
            byte[] sendData = pcCommand.SetRemote(this.Address, position, state);
            byte[] rcvData = new byte[0];
            int ret = Communication(sendData, ref rcvData);
            if (ret != 0)
                return ret;
            else if (rcvData.Length >= 6 && rcvData[5] == 0x01 && rcvData[3] == 0x87)
                return 0;
            else
                return 1;
        }
    }
}
