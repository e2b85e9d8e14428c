/*
 * Splits a received byte stream into reader reply frames. A frame is the start byte SOI_RECIVE, a
 * little-endian address in bytes 1–2, a command id in bytes 3–4 (low byte first), and a count or
 * status byte 5. For identify, get and set ids with byte 5 above zero, byte 5 − 1 data bytes
 * follow. The instance path keeps unparsed bytes in _manageBuffer across calls and raises
 * CommandReceived for each complete data frame. The static overload parses the caller's list into
 * a new result list and raises no events.
 */
using System;
using System.Collections.Generic;

namespace SOLRINIX.Device.Reader.Comm.P20
{
    public class PDataManage : PConstClass
    {
        /// <summary>
        /// Replaced with a new object for each frame, so every event gets its own
        /// CommandParameters.
        /// </summary>
        CommandParameters _cmdInfo = new CommandParameters();

        public event CommandReceivedEventHandler CommandReceived;
        private List<byte> _manageBuffer = new List<byte>();
        public void InputReceived(ref List<byte> inputBuffer)
        {
            if (inputBuffer.Count < 0)
            { return; }
            // After copying, the caller's list is replaced with an empty one, so the same bytes
            // are never appended twice.
            _manageBuffer.AddRange(inputBuffer);
            inputBuffer = new List<byte>();
            this.InputManage(ref _manageBuffer);
        }

        public bool InputManage(ref List<byte> inputBuffer)
        {
            bool retVal = false;
            try
            {
                while (inputBuffer.Count >= 6)
                {
                    // Drops bytes until the start byte. If fewer than six remain, parsing stops
                    // and the rest waits for more input.
                    while (inputBuffer[0] != SOI_RECIVE)
                    {
                        inputBuffer.RemoveAt(0);
                        if (inputBuffer.Count < 6)
                            break;
                    }
                    if (inputBuffer.Count < 6)
                        break;
                    bool found = false;
                    _cmdInfo = new CommandParameters();
                    // Little-endian: bytes 0x05, 0x01 give 5 + 1·256 = 261. CID is combined from
                    // bytes 3 and 4 in the same way.
                    _cmdInfo.Address = Convert.ToInt32((inputBuffer[1] + (inputBuffer[2] * 256)));
                    _cmdInfo.CID = Convert.ToInt32(inputBuffer[3] + (inputBuffer[4] * 256));
                    _cmdInfo.CID1 = Convert.ToInt32(inputBuffer[3]);
                    _cmdInfo.CID2 = Convert.ToInt32(inputBuffer[4]);
                    _cmdInfo.RTN = Convert.ToInt32(inputBuffer[5]);
                    _cmdInfo.Count = Convert.ToInt32(inputBuffer[5]);

                    _cmdInfo.DataLength = 0;
                    // Byte 5 gives the data length. For example, byte 5 = 13 means 12 data bytes
                    // and an 18-byte frame. If the frame is not yet complete, the loop breaks and
                    // the frame stays whole in the buffer for the next call.
                    if (((_cmdInfo.CID == IDEN_6B) | (_cmdInfo.CID == IDEN_6C)) && (_cmdInfo.RTN > 0))//只有识别才会返回数据
                    {
                        _cmdInfo.DataLength = _cmdInfo.Count - 1;
                        _cmdInfo.Count = 1;//数据个数重置为1
                        if (inputBuffer.Count < (6 + (_cmdInfo.DataLength)))
                            break;
                        _cmdInfo.DataBytes = ByteBuilder.GetData(inputBuffer, 6, _cmdInfo.DataLength);

                        found = retVal = true;
                    }
                    else if ((_cmdInfo.CID == GET_6B) | (_cmdInfo.CID == SET_6B) | (_cmdInfo.CID == GET_6C) | (_cmdInfo.CID == SET_6C) && (_cmdInfo.RTN > 0))//只有识别才会返回数据
                    {
                        _cmdInfo.DataLength = _cmdInfo.Count - 1;
                        _cmdInfo.Count = 1;//数据个数重置为1
                        if (inputBuffer.Count < (6 + (_cmdInfo.DataLength)))
                            break;
                        _cmdInfo.DataBytes = ByteBuilder.GetData(inputBuffer, 6, _cmdInfo.DataLength);

                        found = retVal = true;
                    }
                    // The event fires before the frame is removed from the buffer.
                    if (found && this.CommandReceived != null)
                        this.CommandReceived(this, new CommandReceivedEventArgs(_cmdInfo));
                    // A frame with no data, either another CID or status 0, is removed as a
                    // six-byte header.
                    inputBuffer.RemoveRange(0, 6 + _cmdInfo.DataLength);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return retVal;
        }

        public static bool InputManage(List<byte> inputBuffer, ref List<CommandParameters> infoList)
        {
            bool retVal = false;
            // The caller's list is always replaced, even when nothing is parsed.
            infoList = new List<CommandParameters>();
            CommandParameters cmdInfo = new CommandParameters();
            try
            {
                while (inputBuffer.Count >= 6)
                {
                    while (inputBuffer[0] != SOI_RECIVE)
                    {
                        inputBuffer.RemoveAt(0);
                        if (inputBuffer.Count < 6)
                            break;
                    }
                    if (inputBuffer.Count < 6)
                        break;
                    cmdInfo = new CommandParameters();
                    cmdInfo.Address = Convert.ToInt32((inputBuffer[1] + (inputBuffer[2] * 256)));
                    cmdInfo.CID = Convert.ToInt32(inputBuffer[3] + (inputBuffer[4] * 256));
                    cmdInfo.CID1 = Convert.ToInt32(inputBuffer[3]);
                    cmdInfo.CID2 = Convert.ToInt32(inputBuffer[4]);
                    cmdInfo.RTN = Convert.ToInt32(inputBuffer[5]);
                    cmdInfo.Count = Convert.ToInt32(inputBuffer[5]);

                    cmdInfo.DataLength = 0;
                    if (((cmdInfo.CID == IDEN_6B) | (cmdInfo.CID == IDEN_6C)) && (cmdInfo.RTN > 0))//只有识别才会返回数据
                    {
                        // Unlike the instance parser, Count here keeps the raw byte 5 value and is
                        // not reset to 1.
                        cmdInfo.DataLength = cmdInfo.Count - 1;
                        if (inputBuffer.Count < (6 + (cmdInfo.DataLength)))
                            break;
                        cmdInfo.DataBytes = ByteBuilder.GetData(inputBuffer, 6, cmdInfo.DataLength);
                        infoList.Add(cmdInfo);
                        retVal = true;
                    }
                    else if ((cmdInfo.CID == GET_6B) | (cmdInfo.CID == SET_6B) | (cmdInfo.CID == GET_6C) | (cmdInfo.CID == SET_6C) && (cmdInfo.RTN > 0))//只有识别才会返回数据
                    {
                        cmdInfo.DataLength = cmdInfo.Count - 1;
                        if (inputBuffer.Count < (6 + (cmdInfo.DataLength)))
                            break;
                        cmdInfo.DataBytes = ByteBuilder.GetData(inputBuffer, 6, cmdInfo.DataLength);
                        infoList.Add(cmdInfo);
                        retVal = true;
                    }
                    // Removes consumed frames from the caller's own list, so any partial frame
                    // left over stays there for the caller's next call.
                    inputBuffer.RemoveRange(0, 6 + cmdInfo.DataLength);
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
            return retVal;
        }
    }
}
