/*
 * Parses reader responses from a byte stream into command records, then splits card frames into
 * per-tag records. The instance path keeps unparsed bytes in mBuffer across InputReceived calls,
 * extracts every complete card-code or multi-card frame, and raises CommandReceived once for each.
 * The static overloads parse a caller's list in place, removing the consumed bytes, and can turn
 * the commands into CardParameters. Either they read length-prefixed entries, or, in the
 * low-version form, they take one whole-tag frame or fixed four-byte entries. The static IsAlarm
 * is shared by every caller and decides whether the top bit of a tag's first byte is read as an
 * alarm and cleared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace SOLRINIX.Device.Reader.Active
{
    public class ADataManage
    {
        #region CommandReceived事件
        public event CommandReceivedEventHandler CommandReceived;
        #endregion

        /// <summary>
        /// The caller's bytes are moved into mBuffer and the caller's list is emptied. Bytes of a
        /// frame that is not yet complete stay in mBuffer until later calls complete it.
        /// </summary>
        public void InputReceived(ref List<byte> iData)
        {
            //把上次剩余的数据 添加到这次的数据中去， 然后删除，防止不停的添加重复数据。
            if (iData.Count >= 0)
            {
                mBuffer.AddRange(iData);
                iData.Clear();
                InputManage(ref mBuffer);
            }
        }

        private bool InputManage(ref List<byte> iData)
        {
            List<CommandParameters> CmdInfo = new List<CommandParameters>();
            bool result = InputManage(ref iData, ref CmdInfo);
            // Events fire only when at least one card frame was parsed. They are raised
            // synchronously on the calling thread, and the sender is a new object rather than this
            // instance.
            if (result && CommandReceived != null)
            {
                foreach (CommandParameters c in CmdInfo)
                {
                    CommandReceived(new object(), new CommandReceivedEventArgs(c));
                }
            }
            return result;
        }

        /// <summary>
        /// mBuffer holds the bytes not yet consumed between InputReceived calls. InputManage
        /// removes parsed frames from it in place.
        /// </summary>
        private List<byte> mBuffer = new List<byte>();

        public ADataManage()
        {
        }

        /// <summary>
        /// 处理接收到的数据
        /// </summary>
        /// <param name="iData">输入数据</param>
        /// <param name="oCmdInfo">输出数据</param>
        /// <returns></returns>
        public static bool InputManage(ref List<byte> iData, ref List<CommandParameters> oCmdInfo)
        {
            CommandParameters cmdInfo = new CommandParameters();
            bool ret = false;
            // The output list is replaced, so anything the caller passed in is discarded.
            oCmdInfo = new List<CommandParameters>();
            try
            {
                while (iData.Count >= ActiveRcp.LEN_PROTOCOL_MIN)
                {
                    // Bytes before the start marker SOI_RECIVE are dropped. This inner loop stops
                    // early once fewer than LEN_PROTOCOL_MIN bytes remain.
                    while (iData[0] != ActiveRcp.SOI_RECIVE)
                    {
                        iData.RemoveAt(0);
                        if (iData.Count < ActiveRcp.LEN_PROTOCOL_MIN)
                        {
                            break;
                        }
                    }
                    if (iData.Count < ActiveRcp.LEN_PROTOCOL_MIN)
                    {
                        break;
                    }
                    cmdInfo = new CommandParameters();
                    // The address is little-endian: bytes 0x05 then 0x01 give 5 + 256 = 261.
                    cmdInfo.Address = Convert.ToInt32(iData[1] + (iData[2] * 256));
                    // CID combines bytes 3 and 4 little-endian. CID2 and RTN are both byte 4.
                    cmdInfo.CID = Convert.ToInt32(iData[3]) + Convert.ToInt32(iData[4]) * 256;
                    cmdInfo.CID1 = Convert.ToInt32(iData[3]);
                    cmdInfo.CID2 = Convert.ToInt32(iData[4]);
                    cmdInfo.RTN = Convert.ToInt32(iData[4]);
                    cmdInfo.DataLength = Convert.ToInt32(iData[5]);
                    // Only card-code and multi-card frames with a nonzero data length are kept.
                    // All other frames are skipped.
                    if ((cmdInfo.CID1 == ActiveRcp.RCP_CMD_CARDMULT || cmdInfo.CID1 == ActiveRcp.RCP_CMD_CARDCODE) && cmdInfo.DataLength > 0)
                    {
                        // For an incomplete frame, the loop breaks and leaves the whole frame in
                        // iData, to be completed by later input.
                        if (iData.Count < (ActiveRcp.LEN_SEVEN + cmdInfo.DataLength))
                        {
                            break;
                        }
                        cmdInfo.DataBytes = ByteBuilder.GetData(iData, ActiveRcp.LEN_SIX, cmdInfo.DataLength);
                        oCmdInfo.Add(cmdInfo);
                        ret = true;
                    }
                    // A kept frame consumes LEN_SEVEN + DataLength bytes. Any other frame drops
                    // only LEN_SIX header bytes, and scanning for the next start marker resumes at
                    // what was its data.
                    if (oCmdInfo.Contains(cmdInfo))
                        iData.RemoveRange(0, ActiveRcp.LEN_SEVEN + cmdInfo.DataLength);
                    else
                        iData.RemoveRange(0, ActiveRcp.LEN_SIX);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return ret;
        }

        /// <summary>
        /// Returns false if no card frame was found or if no card could be read from the frames.
        /// Otherwise it returns the frame parser's true.
        /// </summary>
        public static bool InputManage(ref List<byte> iData, ref List<CardParameters> oCardInfo)
        {
            List<CommandParameters> CmdInfo = new List<CommandParameters>();
            oCardInfo = new List<CardParameters>();


            bool result = InputManage(ref iData, ref CmdInfo);
            if (CmdInfo.Count == 0) return false;
            foreach (CommandParameters c in CmdInfo)
            {
                InputManage(c, ref oCardInfo);
            }
            if (oCardInfo.Count == 0) return false;
            return result;
        }

        public static bool InputManageLowVesion(ref List<byte> iData, ref List<CardParameters> oCardInfo)
        {
            List<CommandParameters> CmdInfo = new List<CommandParameters>();
            oCardInfo = new List<CardParameters>();


            bool result = InputManage(ref iData, ref CmdInfo);
            if (CmdInfo.Count == 0) return false;
            foreach (CommandParameters c in CmdInfo)
            {
                InputManageLowVesion(c, ref oCardInfo);
            }
            if (oCardInfo.Count == 0) return false;
            return result;
        }

        /// <summary>
        /// Each entry is a length byte followed by that many bytes. For example, DataBytes
        /// {3,A,B,C,2,D,E} give two cards: Count 1 with ABC, and Count 2 with DE. Count numbers the
        /// entries within this one command.
        /// </summary>
        public static bool InputManage(CommandParameters iCmdInfo, ref List<CardParameters> oCardInfo)
        {
            bool result = false;
            int i = 0;
            byte alarmdata = 0;
            int alarm = 0;
            int count = 0;
            switch (iCmdInfo.CID1)
            {
                case ActiveRcp.RCP_CMD_CARDCODE:
                case ActiveRcp.RCP_CMD_CARDMULT:
                    // Other CID1 values fall outside the switch and return false with nothing
                    // added.
                    while (i < iCmdInfo.DataBytes.Length)
                    {
                        count++;
                        int datalen = iCmdInfo.DataBytes[i++];
                        try
                        {
                            {
                                // The top bit of the entry's first byte becomes Alarm and is
                                // cleared in the command's own DataBytes. For example, 0x81 gives
                                // Alarm 1 and the stored byte becomes 0x01. With IsAlarm false,
                                // Alarm stays 0.
                                if (IsAlarm)
                                {
                                    alarmdata = iCmdInfo.DataBytes[i];
                                    alarm = (alarmdata & 0x80) > 0 ? 1 : 0;
                                    iCmdInfo.DataBytes[i] = Convert.ToByte(alarmdata & 0x7F);
                                }
                                CardParameters tmp = new CardParameters()
                                {
                                    Name = iCmdInfo.Name,
                                    Address = iCmdInfo.Address,
                                    Alarm = alarm,
                                    Count = count,
                                    Length = datalen,
                                    Antenna = 1,
                                    DataBytes = ByteBuilder.GetData(iCmdInfo.DataBytes, i, datalen),
                                };
                                oCardInfo.Add(tmp);
                                // The next entry's length byte comes right after this entry's
                                // data.
                                i += datalen;
                                result = true;
                            }
                        }
                        catch
                        {
                            // The first entry that throws, such as a length byte with no data
                            // after it, stops the parse. Entries already added are kept.
                            break;
                        }
                    }



                    break;
            }
            return result;
        }

        /// <summary>
        /// In this low-version form, a card-code frame is one tag made of all its data. A
        /// multi-card frame holds fixed 4-byte entries, so 10 data bytes give 2 entries and the
        /// last 2 bytes are ignored. Here each record's Count is the total number of entries, not a
        /// running index.
        /// </summary>
        public static bool InputManageLowVesion(CommandParameters iCmdInfo, ref List<CardParameters> oCardInfo)
        {
            bool result = false;
            byte alarmdata = 0;
            int alarm = 0;
            int count = 0;
            switch (iCmdInfo.CID1)
            {
                case ActiveRcp.RCP_CMD_CARDCODE:
                    // Only the card-code case checks IsAlarm. The multi-card case below always
                    // reads and clears the alarm bit.
                    if (IsAlarm)
                    {
                        alarmdata = iCmdInfo.DataBytes[0];
                        alarm = (alarmdata & 0x80) > 0 ? 1 : 0;
                        iCmdInfo.DataBytes[0] = Convert.ToByte(alarmdata & 0x7F);
                    }
                    CardParameters tmp = new CardParameters()
                    {
                        Name = iCmdInfo.Name,
                        Address = iCmdInfo.Address,
                        Alarm = alarm, //高位代表报警
                        Count = 1,
                        Length = iCmdInfo.DataBytes.Length,
                        Antenna = 1,
                        DataBytes = iCmdInfo.DataBytes,
                    };
                    oCardInfo.Add(tmp);
                    result = true;
                    break;
                case ActiveRcp.RCP_CMD_CARDMULT:
                    count = iCmdInfo.DataBytes.Length / 4;
                    int len = 4;
                    for (int i = 0; i < count; i++)
                    {
                        try
                        {
                            alarmdata = iCmdInfo.DataBytes[i * len];
                            alarm = (alarmdata & 0x80) > 0 ? 1 : 0;
                            iCmdInfo.DataBytes[i * len] = Convert.ToByte(alarmdata & 0x7F);
                            CardParameters tmp2 = new CardParameters()
                            {
                                Name = iCmdInfo.Name,
                                Address = iCmdInfo.Address,
                                Alarm = alarm,
                                Count = count,
                                Length = len,
                                Antenna = 1,
                                DataBytes = ByteBuilder.GetData(iCmdInfo.DataBytes, i * len, len),
                            };
                            oCardInfo.Add(tmp2);
                            result = true;
                        }
                        catch (Exception e)
                        {
                        }
                    }
                    break;
            }
            return result;
        }


        /// <summary>
        /// This static switch is shared by all callers and is on by default. Changing it affects
        /// every parse that follows.
        /// </summary>
        public static bool IsAlarm = true; //是否解析报警位数据
    }


}
