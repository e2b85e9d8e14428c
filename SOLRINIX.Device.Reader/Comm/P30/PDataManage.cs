/*
 * Reassembles reply frames from a reader's byte stream into command records and then card records.
 * InputReceived appends new bytes to mBuffer and parses it through the instance InputManage. That
 * method calls the static frame parser and raises CommandReceived once per command, and an
 * incomplete frame stays in mBuffer for the next call. The static overloads work without an
 * instance: one splits a buffer into CommandParameters, and the others turn those into
 * CardParameters, either per command or for a whole buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRINIX.Device.Reader.Comm.P30
{
    /// <summary>
    /// 接收数据管理类
    /// </summary>    
    public class PDataManage:PConstClass
    {
        /// <summary>
        /// 设备命令返回事件
        /// </summary>
        public event CommandReceivedEventHandler CommandReceived;

        /// <summary>
        /// 设备命令管理
        /// </summary>
        public void InputReceived(ref List<Byte> iData)
        {
            // Incoming bytes are moved into mBuffer and the caller's list is cleared, so parsing
            // always runs on the accumulated buffer and never on iData alone.
            if (iData.Count < 0) return;

            //数据存储
            mBuffer.AddRange(iData);
            //清空输入数据
            iData.Clear();
            //数据管理
            this.InputManage(ref mBuffer);
        }

        /// <summary>
        /// 设备命令管理
        /// </summary>
        public bool InputManage(ref List<Byte> iData)
        {
            // Events fire only after the whole buffer has been parsed, in frame order, with a new
            // object as sender; consumed bytes are gone even when no handler is attached.
            List<CommandParameters> tList = new List<CommandParameters>();
            CommandParameters tCmd = new CommandParameters();

            //数据管理
            bool tRes = InputManage(ref iData, ref tList);

            if (tRes && CommandReceived != null)
            {
                foreach (CommandParameters var in tList)
                {
                    //事件
                    CommandReceived(new object(), new CommandReceivedEventArgs(var));
                }
            }

            return tRes;
        }       

        /// <summary>
        /// 设备命令管理
        /// </summary>
        public static bool InputManage(ref List<Byte> iData,ref List<CommandParameters> oCmdInfo)
        {            
            // Frame header: byte 0 is the start mark, bytes 1-2 the address low byte first, byte 3
            // CID1, byte 4 CID2 (also first taken as RTN), and byte 5 a count or size. The result
            // is true when any frame in this call gave a command, and oCmdInfo is replaced rather
            // than appended to.
            bool tRes = false;
            oCmdInfo = new List<CommandParameters>();                        

            try
            {                
                // Each pass consumes one frame, drops 6 bytes, or breaks; a break leaves a partial
                // frame at the head of iData, to be parsed again when more bytes arrive.
                while (iData.Count >= 7)                
                {
                    //数据管理
                    while (iData[0] != SOI_RECIVE)
                    {
                        iData.RemoveAt(0);
                        //没有足够数据包含命令协议 <= 7 Byte
                        if (iData.Count < 7) break;
                    }
                    //没有足够数据包含命令协议 <= 7 Byte
                    if (iData.Count < 7) break;
                    //命令结构 
                    CommandParameters tCmd = new CommandParameters();
                    bool tFound = false;
                    //读取从机地址
                    tCmd.Address = Convert.ToInt32(iData[1] + iData[2] * 256);
                    //读取CID
                    tCmd.CID = Convert.ToInt32(iData[3]) + Convert.ToInt32(iData[4]) * 256;
                    //读取CID1
                    tCmd.CID1 = Convert.ToInt32(iData[3]);
                    //读取CID2
                    tCmd.CID2 = Convert.ToInt32(iData[4]);
                    //读取返回码
                    tCmd.RTN = Convert.ToInt32(iData[4]);
                    //读取数据长度
                    tCmd.Count = Convert.ToInt32(iData[5]);
                    //继续读取数据
                    tCmd.Length = tCmd.Count - 1;
                    tCmd.DataLength = 0;
                    //ISO18000-6C
                    if ((tCmd.CID1 == EPC_MULT || tCmd.CID1 == EPC_APPOINT) && tCmd.Count > 0)
                    {
                        //读取数据长度
                        tCmd.Length = Convert.ToInt32(iData[6]);
                        // Multi-tag reply: byte 5 gives the number of records and byte 6 the size
                        // of each, starting at offset 7; e.g. 2 records of 14 bytes give
                        // DataLength 28, so 35 bytes must be buffered and 35 are consumed.
                        tCmd.DataLength = tCmd.Count * tCmd.Length;
                        //干掉RTN命令
                        tCmd.RTN = 0;
                        if (iData.Count < 7 + tCmd.DataLength)break;
                        tCmd.DataBytes = ByteBuilder.GetData(iData, 7, tCmd.DataLength);
                        oCmdInfo.Add(tCmd);
                        tFound = tRes = true;
                    }
                    else if ((tCmd.CID1 == ISO6B_IDEN || tCmd.CID1 == EPC_IDEN) && tCmd.Count > 0)
                    {
                        //读取数据长度
                        tCmd.DataLength = tCmd.Count;
                        // Single-tag reply: byte 5 is the data size, read from offset 6, and the
                        // frame spans 7 + DataLength bytes; Length keeps byte 5 minus 1, the tag
                        // size after the antenna byte. E.g. byte 5 = 13 gives 13 data bytes,
                        // Length 12 and 20 bytes consumed.
                        tCmd.Count = 1;
                        //干掉RTN命令
                        tCmd.RTN = 0;
                        if (iData.Count < 7 + tCmd.DataLength)break;
                        tCmd.DataBytes = ByteBuilder.GetData(iData, 6, tCmd.DataLength);
                        oCmdInfo.Add(tCmd);
                        tFound = tRes = true;
                    }
                    else if (tCmd.CID1 == INFO || tCmd.CID1 == EPC_RW || tCmd.CID1 == PARA || tCmd.CID1 == SECRET || tCmd.CID1 == OUTCARD || tCmd.CID1 == USBPARA)
                    {
                        //读取数据长度
                        tCmd.DataLength = tCmd.Count;
                        // Same layout as the single-tag reply, but RTN stays byte 4 and a size of
                        // 0 still makes a 7-byte frame.
                        tCmd.Count = 1;
                        if (iData.Count < 7 + tCmd.DataLength)break;
                        tCmd.DataBytes = ByteBuilder.GetData(iData, 6, tCmd.DataLength);
                        oCmdInfo.Add(tCmd);
                        tFound = tRes = true;
                    }

                    // An unknown CID1, or a tag reply with count 0, removes only the 6 header
                    // bytes, and the loop then resynchronises on the next start mark.
                    if (tFound) iData.RemoveRange(0, 7 + tCmd.DataLength);
                    else iData.RemoveRange(0, 6);
                }
            }
            catch (Exception ex)
            {
                throw (ex);
            }

            return tRes;
        }

        /// <summary>
        /// 卡片数据管理
        /// </summary>
        public static bool InputManage(ref List<Byte> iData, ref List<CardParameters> oCardInfo)
        {
            //命令集合
            List<CommandParameters> tComList = new List<CommandParameters>();
            //卡片集合 
            CardParameters tCard = new CardParameters();
            // Returns false when no command was parsed, otherwise true even if none was a tag
            // reply, so true can come with an empty oCardInfo.
            oCardInfo=new List<CardParameters>();

            //把设备数据放入到命令中
            bool tRes = InputManage(ref iData, ref tComList);

            //没数据
            if (tComList.Count == 0) return false;
            //有数据 继续解析
            foreach (CommandParameters var in tComList)
            {
                //数据管理
                InputManage(var, ref oCardInfo);
            }

            return tRes;
        }

        /// <summary>
        /// 卡片数据管理       
        /// </summary>
        public static bool InputManage(CommandParameters iCmdInfo, ref List<CardParameters> oCardInfo)
        {
            // Only tag-reply CID1 values give cards, and other commands return false. Cards are
            // appended to oCardInfo rather than replacing it, so the buffer overload collects them
            // across commands.
            bool tRes = false;
            CardParameters tCard = new CardParameters();

            //根据不同类型的命令做处理
            switch (iCmdInfo.CID1)
            {
                case EPC_MULT:
                case EPC_APPOINT:
                    // Each record is an antenna byte, Length - 2 tag bytes, then an XOR of the
                    // bytes before it; with Length 14, the XOR of bytes 0-12 must equal byte 13. A
                    // failing record is skipped silently, and an exception in one record is only
                    // logged.
                    for (int i = 0; i < iCmdInfo.Count; i++)
                    {
                        try
                        {
                            //校验并去掉RIS报文
                            if (ByteBuilder.XOR(iCmdInfo.DataBytes, i * iCmdInfo.Length, iCmdInfo.Length - 1) == iCmdInfo.DataBytes[i * iCmdInfo.Length + iCmdInfo.Length - 1])
                            {
                                //解析到长度一个卡片信息 将其放入到集合中
                                CardParameters tCardOne = new CardParameters();
                                tCardOne.Name = iCmdInfo.ToString();
                                tCardOne.Address = iCmdInfo.Address;
                                tCardOne.Count = iCmdInfo.Count;
                                tCardOne.Length = iCmdInfo.Length - 2;
                                //读取EPC天线
                                tCardOne.Antenna = iCmdInfo.DataBytes[i * iCmdInfo.Length];
                                //复制数据
                                tCardOne.DataBytes = ByteBuilder.GetData(iCmdInfo.DataBytes, i * iCmdInfo.Length + 1, iCmdInfo.Length - 2);
                                tCard = tCardOne;
                                oCardInfo.Add(tCard);
                                tRes = true;
                            }
                        }
                        catch (System.Exception ex)
                        {
                            Console.WriteLine("PComm:DealMultCard " + ex.ToString());
                        }
                    }
                    break;
                // There is no checksum test and no try here, so an exception reaches the caller;
                // byte 0 is the antenna, and the Length bytes after it fill the rest of DataBytes.
                case ISO6B_IDEN:
                case EPC_IDEN:
                    //解析到长度一个卡片信息 将其放入到集合中
                    CardParameters tCardOne1 = new CardParameters();
                    tCardOne1.Name = iCmdInfo.Name;
                    tCardOne1.Address = iCmdInfo.Address;
                    tCardOne1.Type = iCmdInfo.CID1;
                    tCardOne1.Count = iCmdInfo.Count;
                    tCardOne1.Length = iCmdInfo.Length;
                    //读取EPC天线
                    tCardOne1.Antenna = iCmdInfo.DataBytes[0];
                    tCardOne1.DataBytes = ByteBuilder.GetData(iCmdInfo.DataBytes, 1, iCmdInfo.Length);
                    tCard = tCardOne1;
                    oCardInfo.Add(tCard);
                    tRes = true;
                    break;
            }

            return tRes;
        }

        /// <summary>
        /// Holds bytes not yet consumed, kept between InputReceived calls.
        /// </summary>
        private List<Byte> mBuffer = new List<byte>();        
    }
}
