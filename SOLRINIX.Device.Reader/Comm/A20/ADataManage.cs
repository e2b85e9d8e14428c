/*
 * Turns the reader's response stream into command records and then into per-tag card records,
 * using SOI_RECIVE, CARDCODE and CARDMULT inherited from AConstClass. A frame is the start byte, a
 * little-endian address, CID1, CID2, a data length N, N data bytes and one trailing byte, 7+N
 * bytes in all. An instance keeps partial input in mBuffer between InputReceived calls and raises
 * CommandReceived for each complete card frame. The static overloads parse a caller's list in
 * place, removing consumed bytes, and split frames into length-prefixed entries or, in the
 * low-version form, one whole tag or fixed four-byte entries.
 */
using System;
using System.Collections.Generic;

namespace SOLRINIX.Device.Reader.Comm.A20
{
    public class ADataManage : AConstClass
    {
        #region  event
        public event CommandReceivedEventHandler CommandReceived;
        #endregion
        /// <summary>
        /// 输入过来的流
        /// </summary>
        /// <param name="iData">读取到的数据</param>
        public void InputReceived(ref List<byte> iData)
        {
            if (iData.Count < 0)
                return;
            // The new bytes are appended after any leftover partial frame, and the caller's list
            // is emptied so the same bytes are not added again.
            mBuffer.AddRange(iData);
            iData.Clear();
            InputManage(ref mBuffer);
        }
        /// <summary>
        /// 对字节流进行管理
        /// </summary>
        /// <param name="iData">收到的数据</param>
        /// <returns>处理的结果</returns>
        public bool InputManage(ref List<byte> iData)
        {
            List<CommandParameters> oCmdInfo = new List<CommandParameters>();
            bool returnCode = InputManage(ref iData, ref oCmdInfo);
            // Handlers run only if at least one card frame was parsed. They run synchronously,
            // with a new object as sender.
            if (returnCode && CommandReceived != null)
            {
                foreach (CommandParameters c in oCmdInfo)
                {
                    CommandReceived(new object(), new CommandReceivedEventArgs(c));
                }
            }
            return returnCode;
        }
        ////////////////////////////////////////////////////////////////////////////////////////
        #region base
        /// <summary>
        /// 对字节流进行管理
        /// </summary>
        /// <param name="iData">输入数据</param>
        /// <param name="oCmdInfo">输出命令</param>
        /// <returns>返回值</returns>
        public static bool InputManage(ref List<byte> iData, ref List<CommandParameters> oCmdInfo)
        {
            CommandParameters Command = new CommandParameters();
            bool returnCode = false;
            // The output list is always replaced, so the caller's previous contents are dropped.
            oCmdInfo = new List<CommandParameters>();
            try
            {
                // Seven bytes is the smallest frame: six header bytes plus the trailing byte, with
                // no data.
                while (iData.Count >= 7)//响应命令长度至少为7
                {
                    // Bytes before the start marker are discarded one at a time until a marker is
                    // found or too few bytes remain.
                    while (iData[0] != SOI_RECIVE)
                    {
                        iData.RemoveAt(0);
                        if (iData.Count < 7)//判断长度是否足够，不够break;
                            break;
                    }
                    if (iData.Count < 7)
                        break;
                    bool found = false;
                    Command = new CommandParameters();
                    // The address is little-endian: 0x05, 0x01 gives 5 + 0x100 = 261.
                    Command.Address = Convert.ToInt32(iData[1] + iData[2] * 0x100);
                    Command.CID = Convert.ToInt32(iData[3]) + Convert.ToInt32(iData[4]) * 0x100;
                    Command.CID1 = Convert.ToInt32(iData[3]);
                    Command.CID2 = Convert.ToInt32(iData[4]);
                    // RTN and CID2 both read byte 4. CID holds bytes 3 and 4 as one little-endian
                    // value.
                    Command.RTN = Convert.ToInt32(iData[4]);
                    Command.DataLength = Convert.ToInt32(iData[5]);
                    // Only card-code and multi-card frames that carry data are kept. Any other
                    // frame is skipped.
                    if ((Command.CID1 == CARDMULT || Command.CID1 == CARDCODE) && Command.DataLength > 0)
                    {
                        // When a card frame is not complete, nothing is removed, so its bytes wait
                        // for more input.
                        if (iData.Count < 7 + Command.DataLength)
                            break;
                        // The data starts right after the six header bytes.
                        Command.DataBytes = ByteBuilder.GetData(iData, 6, Command.DataLength);
                        oCmdInfo.Add(Command);
                        found = returnCode = true;
                    }
                    // A kept frame with N = 4 removes 11 bytes. A skipped frame removes only its 6
                    // header bytes, and the search for the next marker resumes in what followed
                    // them.
                    if (found)
                        iData.RemoveRange(0, 7 + Command.DataLength);
                    else
                        iData.RemoveRange(0, 6);
                }
            }
            catch(Exception ex)
            {
                // Parsing errors are passed on to the caller, and bytes already removed from iData
                // stay removed.
                throw ex;
            }
            return returnCode;
        }
        /// <summary>
        /// 对字节流进行管理
        /// </summary>
        /// <param name="iData">输入数据</param>
        /// <param name="oCardInfo">输出数据</param>
        /// <returns>返回值</returns>
        public static bool InputManage(ref List<byte> iData, ref List<CardParameters> oCardInfo)
        {
            List<CommandParameters> listCmdInfo = new List<CommandParameters>();
            oCardInfo = new List<CardParameters>();
            bool returnCode = InputManage(ref iData, ref listCmdInfo);
            // No card frame means false. Non-card frames have still been consumed from iData by
            // this point.
            if (listCmdInfo.Count == 0)
                return false;
            foreach (CommandParameters c in listCmdInfo)
            {
                InputManage(c, ref oCardInfo);
            }
            // Frames were found, but if none yielded a card, the result is still false.
            if (oCardInfo.Count == 0)
                return false;
            return returnCode;
        }
        /// <summary>
        /// 对读卡命令响应进行处理
        /// </summary>
        /// <param name="iData">输入数据</param>
        /// <param name="oCardInfo">输出数据</param>
        /// <returns>返回值</returns>
        public static bool InputManageLowVesion(ref List<byte> iData, ref List<CardParameters> oCardInfo)
        {
            List<CommandParameters> listCmdInfo = new List<CommandParameters>();
            oCardInfo = new List<CardParameters>();
            bool returnCode = InputManage(ref iData, ref listCmdInfo);
            if (listCmdInfo.Count == 0)
                return false;
            foreach (CommandParameters c in listCmdInfo)
            {
                InputManageLowVesion(c, ref oCardInfo);
            }
            if (oCardInfo.Count == 0)
                return false;
            return returnCode;
        }
        /// <summary>
        /// Each entry is a length byte followed by that many bytes, and the first of those bytes
        /// always carries an alarm bit. For example, {0x02,0x81,0x22} gives one card with Length 2,
        /// Alarm 1 and data {0x01,0x22}.
        /// </summary>
        public static bool InputManage(CommandParameters iCmdInfo, ref List<CardParameters> oCardInfo)
        {
            bool returnCode = false;
            CardParameters Card = new CardParameters();
            int pos = 0;
            byte Length_alarm = 0;
            int alarm = 0;
            int count = 0;
            pos = 0;
            switch (iCmdInfo.CID1)
            {
                case CARDCODE:
                case CARDMULT:
                    // Commands with another CID1 fall outside the switch and return false with
                    // nothing added.
                    while (pos < iCmdInfo.DataBytes.Length)
                    {
                        count++;
                        // pos moves past the length byte before the entry is read, so every pass
                        // advances and the loop always ends.
                        int cLength = iCmdInfo.DataBytes[pos++];
                        // An entry that throws is skipped without stopping the loop. Parsing
                        // resumes at the byte after its length byte.
                        try
                        {
                            Length_alarm = iCmdInfo.DataBytes[pos];
                            alarm = (Length_alarm & 0x80) > 0 ? 1 : 0;
                            // The alarm bit is cleared in the command's own array, so a later
                            // parse of the same command reads Alarm 0.
                            iCmdInfo.DataBytes[pos] = Convert.ToByte(Length_alarm & 0x7F);

                            CardParameters c = new CardParameters();
                            c.Name = iCmdInfo.Name;
                            c.Address = iCmdInfo.Address;
                            c.Alarm = alarm;
                            c.Count = count;
                            c.Length = cLength;
                            c.Antenna = 1;
                            c.DataBytes = ByteBuilder.GetData(iCmdInfo.DataBytes, pos, cLength);
                            Card = c;

                            oCardInfo.Add(Card);
                            // The next entry starts right after this entry's data.
                            pos += cLength;
                            returnCode = true;
                        }
                        catch
                        {
                        }
                    }
                    break;
            }
            return returnCode;
        }
        /// <summary>
        /// In this low-version form, a card-code frame is a single tag made of all its data. A
        /// multi-card frame is read as fixed 4-byte entries, with the alarm bit always taken from
        /// each entry's first byte.
        /// </summary>
        public static bool InputManageLowVesion(CommandParameters iCmdInfo, ref List<CardParameters> oCardInfo)
        {
            bool returnCode = false;
            CardParameters Card = new CardParameters();
            byte Length_alarm = 0;
            int alarm = 0;
            int length = 0;
            int count = 0;
            switch (iCmdInfo.CID1)
            {
                case CARDCODE:
                    // The alarm bit is always read here and cleared in place. The record then
                    // shares that same array rather than holding a copy.
                    Length_alarm = iCmdInfo.DataBytes[0];
                    alarm = (Length_alarm & 0x80) > 0 ? 1 : 0;
                    iCmdInfo.DataBytes[0] = Convert.ToByte(Length_alarm & 0x7F);
                    CardParameters c = new CardParameters();
                    c.Name = iCmdInfo.Name;
                    c.Address = iCmdInfo.Address;
                    c.Alarm = alarm;
                    c.Count = 1;
                    c.Length = iCmdInfo.DataBytes.Length;
                    c.Antenna = 1;
                    c.DataBytes = iCmdInfo.DataBytes;
                    Card = c;
                    oCardInfo.Add(Card);
                    returnCode = true;
                    break;
                case CARDMULT:
                    // Integer division drops any partial entry: 9 data bytes give 2 entries, and
                    // the last byte is ignored.
                    count = iCmdInfo.DataBytes.Length / 4;
                    length = 4;
                    for (int i = 0; i < count; i++)
                    {
                        try
                        {
                            Length_alarm = iCmdInfo.DataBytes[i * length];
                            alarm = (Length_alarm & 0x80) > 0 ? 1 : 0;
                            iCmdInfo.DataBytes[i * length] = Convert.ToByte(Length_alarm & 0x7F);
                            CardParameters c1 = new CardParameters();
                            c1.Name = iCmdInfo.Name;
                            c1.Address = iCmdInfo.Address;
                            c1.Alarm = alarm;
                            // Every record from one frame carries the same Count, equal to the
                            // number of entries in that frame.
                            c1.Count = count;
                            c1.Length = length;
                            c1.Antenna = 1;
                            c1.DataBytes = ByteBuilder.GetData(iCmdInfo.DataBytes, i * length, length);
                            Card = c1;
                            oCardInfo.Add(Card);
                            returnCode = true;
                        }
                        catch
                        {
                        }
                    }
                    break;
            }
            return returnCode;
        }
        #endregion
        /// <summary>
        /// 缓冲区
        /// </summary>
        private List<byte> mBuffer = new List<byte>();
    }
}
