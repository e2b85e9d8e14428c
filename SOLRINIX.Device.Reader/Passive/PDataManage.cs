/*
 * Splits a reader's reply byte stream into command records and card records, using the frame
 * constants of PassiveRcp. InputReceived moves new bytes into mBuffer and runs the instance
 * InputManage. That method parses every complete frame through the static command parser, removes
 * it from the buffer and raises CommandReceived per command, while an incomplete frame stays
 * buffered for the next call. The static card overloads build on the command parser: the buffer
 * overload parses commands, then turns each into zero or more CardParameters.
 */
namespace SOLRINIX.Device.Reader.Passive
{
    #region using

    using System;
    using System.Collections.Generic;

    #endregion

    /// <summary>
    /// 被动读写器数据处理类
    /// </summary>
    public class PDataManage
    { 
        #region event

        /// <summary>
        /// 命令数据接收时发生
        /// </summary>
        public event CommandReceivedEventHandler CommandReceived;

        #endregion

        #region private

        /// <summary>
        /// 缓存
        /// </summary>
        private List<byte> mBuffer = new List<byte>();

        #endregion

        #region public

        /// <summary>
        /// 用来接受设备发送来的数据。
        /// 数据可以是正常应答，也可以是读出的卡、状态信息
        /// </summary>
        /// <param name="iData">输入的缓存（串口）数据</param>
        public void InputReceived(ref List<byte> iData)
        {
            // The caller's list is cleared once its bytes are buffered, so it can be refilled for
            // the next read.
            if (-1 < iData.Count)
            {
                mBuffer.AddRange(iData);
                iData.Clear();
                //调用缓存数据处理方法
                InputManage(ref mBuffer);
            }
        }
        /// <summary>
        /// 用来接受设备发送来的数据。
        /// 数据可以是正常应答，也可以是读出的卡、状态信息
        /// </summary>
        /// <param name="iData">输入的缓存（串口）数据</param>
        /// <returns>如数据不完整接收会失败</returns>
        public bool InputManage(ref List<byte> iData)
        {
            // Events are raised only after the whole buffer is parsed, one per command in frame
            // order, with a new object as sender; with no complete frame nothing fires.
            List<CommandParameters> tCmdBuf = new List<CommandParameters>();
            //调用全局方法，处理缓存。
            bool result = InputManage(ref iData, ref tCmdBuf);
            if (result && CommandReceived != null)
            {
                foreach (var cmd in tCmdBuf)
                {
                    CommandReceived(new object(),
                                        new CommandReceivedEventArgs(cmd));
                }
            }
            return result;
        }
        /// <summary>
        /// 该方法用来处理协议数据包，返回一个26字节协议数据包结构。
        /// 不处理字节数组中前6字节的冗余数据
        /// </summary>
        /// <param name="iData">输入的缓存数据</param>
        /// <param name="oCmdInfo">输出的协议数据包</param>
        /// <returns>如数据不完整接收会失败</returns>
        public static bool InputManage(ref List<byte> iData, ref List<CommandParameters> oCmdInfo)
        {
            // Frame header: byte 0 is the start mark, bytes 1-2 the address low byte first, byte 3
            // CID1, byte 4 CID2 (first also taken as RTN), and byte 5 a count or size. bResult
            // becomes true when any frame in this call gives a command.
            bool bResult = false;
            // The caller's list is replaced, not appended to, so commands from earlier calls are
            // not kept there.
            oCmdInfo = new List<CommandParameters>();
            try
            {
                // Each pass consumes a frame, drops LEN_SIX bytes, or breaks; a break leaves a
                // partial frame at the head of iData, to be parsed again when more bytes arrive.
                while (PassiveRcp.LEN_PROTOCOL_MIN <= iData.Count)
                {
                    while (PassiveRcp.SOI_RECIVE != iData[0])//接收到的首字节没有0xcc
                    {
                        iData.RemoveAt(0);//删除首字节
                        if (PassiveRcp.LEN_PROTOCOL_MIN > iData.Count)//缓存中少于最小数目
                        {
                            break;//退出循环
                        }
                    }
                    if (PassiveRcp.LEN_PROTOCOL_MIN > iData.Count)//缓存中少于最小数目
                    {
                        break;//退出循环
                    }

                    CommandParameters tmpCmdInfo = new CommandParameters();
                    tmpCmdInfo.Address = Convert.ToInt32(iData[1] + iData[2] * 0x100);
                    tmpCmdInfo.CID = Convert.ToInt32(iData[3]) + Convert.ToInt32(iData[4]) * 0x100;
                    tmpCmdInfo.CID1 = Convert.ToInt32(iData[3]);
                    tmpCmdInfo.CID2 = Convert.ToInt32(iData[4]);
                    tmpCmdInfo.RTN = Convert.ToInt32(iData[4]);
                    tmpCmdInfo.Count = Convert.ToInt32(iData[5]);
                    tmpCmdInfo.Length = tmpCmdInfo.Count - 1;
                    tmpCmdInfo.DataLength = 0;
                    //读卡命令返回
                    if (PassiveRcp.RCP_CMD_EPC_MULT == tmpCmdInfo.CID1 ||
                        PassiveRcp.RCP_CMD_EPC_APPOINT == tmpCmdInfo.CID1)
                    {
                        // With a count of 0 no command is added, so the frame falls through to the
                        // short drop below.
                        if (0 < tmpCmdInfo.Count)
                        {
                            tmpCmdInfo.Length = Convert.ToInt32(iData[6]);
                            // Multi-tag reply: byte 5 gives the number of records and byte 6 the
                            // size of each, starting at offset LEN_SEVEN; e.g. 3 records of 14
                            // bytes give DataLength 42, and LEN_SEVEN + 42 bytes are needed and
                            // consumed.
                            tmpCmdInfo.DataLength = tmpCmdInfo.Count * tmpCmdInfo.Length;
                            tmpCmdInfo.RTN = 0;
                            if (iData.Count < PassiveRcp.LEN_SEVEN + tmpCmdInfo.DataLength)
                            {
                                break;
                            }
                            tmpCmdInfo.DataBytes = ByteBuilder.GetData(iData, PassiveRcp.LEN_SEVEN, tmpCmdInfo.DataLength);
                            oCmdInfo.Add(tmpCmdInfo);
                            bResult = true;
                        }
                    }
                    else if ((PassiveRcp.RCP_CMD_ISO6B_IDEN == tmpCmdInfo.CID1 ||
                              PassiveRcp.RCP_CMD_EPC_IDEN == tmpCmdInfo.CID1) && 0 < tmpCmdInfo.Count)
                    {
                        // Single-tag reply: byte 5 is the data size, read from offset LEN_SIX,
                        // while the check and the removal use LEN_SEVEN + DataLength. Length keeps
                        // byte 5 minus 1, the tag size after the antenna byte.
                        tmpCmdInfo.DataLength = tmpCmdInfo.Count;
                        tmpCmdInfo.Count = 1;
                        tmpCmdInfo.RTN = 0;
                        if (iData.Count < PassiveRcp.LEN_SEVEN + tmpCmdInfo.DataLength)
                        {
                            break;
                        }
                        tmpCmdInfo.DataBytes = ByteBuilder.GetData(iData, PassiveRcp.LEN_SIX, tmpCmdInfo.DataLength);
                        oCmdInfo.Add(tmpCmdInfo);
                        bResult = true;
                    }
                    else if (PassiveRcp.RCP_CMD_INFO == tmpCmdInfo.CID1 ||
                             PassiveRcp.RCP_CMD_EPC_RW == tmpCmdInfo.CID1 ||
                             PassiveRcp.RCP_CMD_PARA == tmpCmdInfo.CID1 ||
                             PassiveRcp.RCP_CMD_SECRET == tmpCmdInfo.CID1 ||
                             PassiveRcp.RCP_CMD_OUTCARD == tmpCmdInfo.CID1 ||
                             PassiveRcp.RCP_CMD_USBPARA == tmpCmdInfo.CID1)
                    {
                        // Same layout as the single-tag reply, but RTN keeps byte 4 and a size of
                        // 0 is accepted.
                        tmpCmdInfo.DataLength = tmpCmdInfo.Count;
                        tmpCmdInfo.Count = 1;
                        if (iData.Count < PassiveRcp.LEN_SEVEN + tmpCmdInfo.DataLength)
                        {
                            break;
                        }
                        tmpCmdInfo.DataBytes = ByteBuilder.GetData(iData, PassiveRcp.LEN_SIX, tmpCmdInfo.DataLength);
                        oCmdInfo.Add(tmpCmdInfo);
                        bResult = true;
                    }
                    // A command added by one of the branches above has its whole frame removed;
                    // otherwise only LEN_SIX bytes go, and parsing resumes at the next start mark.
                    if (oCmdInfo.Contains(tmpCmdInfo))
                    {
                        //处理完后去除缓存冗余数据
                        iData.RemoveRange(0, PassiveRcp.LEN_SEVEN + tmpCmdInfo.DataLength);
                    }
                    else
                    {
                        iData.RemoveRange(0, PassiveRcp.LEN_SIX);
                    }
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return bResult;
        }
        /// <summary>
        /// 将命令数据解析为卡数据格式（卡数据+错误标识）
        /// </summary>
        /// <param name="iData"></param>
        /// <param name="oCardInfo"></param>
        /// <returns></returns>
        public static bool InputManage(ref List<byte> iData, ref List<CardParameters> oCardInfo)
        {
            // Returns false when no command was parsed; otherwise it returns true even if no
            // command was a tag reply, so true can come with an empty oCardInfo.
            List<CommandParameters> tCmdBuf = new List<CommandParameters>();
            oCardInfo = new List<CardParameters>();
            bool bResult = InputManage(ref iData, ref tCmdBuf);
            if (tCmdBuf.Count == 0) return false;
            foreach (var cmd in tCmdBuf)
            {
                InputManage(cmd, ref oCardInfo);
            }
            return bResult;
        }

        /// <summary>
        /// 将命令数据流转为卡数据格式
        /// </summary>
        /// <param name="iCmdInfo"></param>
        /// <param name="oCardInfo"></param>
        /// <returns></returns>
        public static bool InputManage(CommandParameters iCmdInfo, ref List<CardParameters> oCardInfo)
        {
            // Only tag-reply CID1 values give cards, and others return false. Cards are appended
            // to oCardInfo, which is not cleared here.
            bool bResult = false;
            switch (iCmdInfo.CID1)
            {
                case PassiveRcp.RCP_CMD_EPC_MULT:
                case PassiveRcp.RCP_CMD_EPC_APPOINT:
                    // Each record of Length bytes is an antenna byte, Length - 2 tag bytes, then
                    // the XOR of the bytes before it; with Length 14, the XOR of bytes 0-12 must
                    // equal byte 13. Failing records are dropped silently and exceptions only
                    // logged, so one bad record does not stop the rest.
                    for (int i = 0; i < iCmdInfo.Count; i++)
                    {
                        try
                        {
                            //生成各单个卡的卡数据信息
                            if (ByteBuilder.XOR(iCmdInfo.DataBytes, i * iCmdInfo.Length, iCmdInfo.Length - 1) ==
                                iCmdInfo.DataBytes[i * iCmdInfo.Length + iCmdInfo.Length - 1])
                            {
                                CardParameters tmp = new CardParameters();
                                tmp.Name = iCmdInfo.ToString();
                                tmp.Address = iCmdInfo.Address;
                                tmp.Count = iCmdInfo.Count;
                                tmp.Length = iCmdInfo.Length - 2;
                                tmp.Antenna = iCmdInfo.DataBytes[i * iCmdInfo.Length];
                                tmp.DataBytes = ByteBuilder.GetData(iCmdInfo.DataBytes, i * iCmdInfo.Length + 1, iCmdInfo.Length - 2);

                                oCardInfo.Add(tmp);
                                bResult = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Console.WriteLine("PComm:DealMultCard " + ex.ToString());
                        }
                    }
                    break;

                case PassiveRcp.RCP_CMD_ISO6B_IDEN:
                case PassiveRcp.RCP_CMD_EPC_IDEN:
                    // No checksum is tested for single-tag replies and no try surrounds them, so a
                    // failure here reaches the caller. The antenna is byte 0, and the Length bytes
                    // after it, the rest of DataBytes, are the tag.
                    CardParameters tmpCard = new CardParameters();
                    tmpCard.Name = iCmdInfo.Name;
                    tmpCard.Address = iCmdInfo.Address;
                    tmpCard.Type = iCmdInfo.CID1;
                    tmpCard.Count = iCmdInfo.Count;
                    tmpCard.Length = iCmdInfo.Length;
                    tmpCard.Antenna = iCmdInfo.DataBytes[0];
                    tmpCard.DataBytes = ByteBuilder.GetData(iCmdInfo.DataBytes, 1, iCmdInfo.Length);

                    oCardInfo.Add(tmpCard);
                    bResult = true;
                    break;
            }
            return bResult;
        }
        #endregion
    }
}
