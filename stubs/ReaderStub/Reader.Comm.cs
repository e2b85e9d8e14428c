/*
 * The stand-in reader's answers to the Comm classes of the reader part (SOLRINIX.Device.Reader/Comm):
 * mode A speaks A20 (AComm), mode P speaks P30 (P30 PComm), and mode P20 the P20 frames (P20 PComm), which
 * carry no length byte. With --report MS it also reports its cards unasked, every MS ms that pass without
 * a request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ReaderStub
{
    public partial class Reader
    {
        static bool sP20;
        static int sReportMs;
        DateTime mLastRequest = DateTime.Now;
        readonly byte[] mUser = new byte[256];                 // A20 卡片用户数据
        readonly byte[] mUid6B = { 0xE0, 0x04, 0x01, 0x02, 0x03, 0x04, 0x05, 0x06 };
        readonly byte[] mMem6B = new byte[256];                // ISO6B 标签存储

        /// <summary>Takes "--report MS" off the command line and notes mode P20.</summary>
        public static string[] Options(string[] args)
        {
            List<string> rest = new List<string>(args);
            int i = rest.IndexOf("--report");
            if (i >= 0)
            {
                sReportMs = int.Parse(rest[i + 1]);
                rest.RemoveRange(i, 2);
            }
            sP20 = rest.Count > 1 && rest[1].ToUpper() == "P20";
            return rest.ToArray();
        }

        partial void AddMoreHandlers()
        {
            // 初始参数块：基本参数(A20 0x80，P30 0x81)、CAN bus、TCP/IP
            parameters[0x80] = new byte[] { 30, 1, 20, 0, 0, 0, 30, 10, 15, 4, 0, 0, 0, 0, 0, 1, 0, 0 };
            parameters[0x81] = new byte[] { 30, 1, 110, 84, 93, 102, 110, 119, 130, 2, 10, 0, 6, 0, 30, 10, 15, 1, 16, 1, 1, 2, 0, 2, 0, 0, 0, 32 };
            parameters[0xB8] = new byte[] { 1, 0, 0, 0, 0x7D, 0, 0, 0 };
            parameters[0xB9] = new byte[] { 127, 0, 0, 1, 255, 0, 0, 0, 127, 0, 0, 1, 0, 0xC0, 0x5E, 0x45, 0xA2, 0x6C, 0x30, 0x1E, 127, 0, 0, 1, 1, 0xC0, 0, 0 };
            if (Mode == "A")
            {
                handlers[0xB0] = f =>
                {
                    byte[] info = Information(f).First();
                    return One(Reply(0xB0, 0x00, info.Skip(6).Take(info[5]).ToArray()));
                };
                handlers[0xB3] = f =>
                {
                    if (f.Type == SENIOR_SET) Address = f.Payload[0] | f.Payload[1] << 8;
                    return One(Reply(0xB3, 0x00, f.Type == SENIOR_SET ? null : new byte[] { (byte)Address, (byte)(Address >> 8) }));
                };
                handlers[0xA4] = f =>  // 卡号(4) 起始 长度 [数据]
                {
                    if (f.Type == SENIOR_GET) return One(Reply(0xA4, 0x00, mUser.Skip(f.Payload[4]).Take(f.Payload[5]).ToArray()));
                    Array.Copy(f.Payload, 6, mUser, f.Payload[4], f.Payload.Length - 6);
                    return One(Reply(0xA4, 0x00, null));
                };
            }
            else if (Mode == "P")
            {
                handlers[0x01] = f => One(Reply(0x01, 0x00, new byte[] { 0x01 }.Concat(mUid6B).ToArray()));
                handlers[0x02] = f =>  // 状态 长度 [数据]；读的应答为状态字节加数据
                {
                    if (f.Type == GET) return One(Reply(0x02, 0x00, new byte[] { 0x00 }.Concat(mMem6B.Take(f.Payload[1])).ToArray()));
                    Array.Copy(f.Payload, 2, mMem6B, 0, f.Payload[1]);
                    return One(Reply(0x02, 0x00, null));
                };
                handlers[0x22] = Appoint6C;
            }
        }

        /// <summary>Payload: EPC length, EPC, bank, start word, word count (and the data for a write); a read answers a status byte, then the data.</summary>
        IEnumerable<byte[]> Appoint6C(Frame f)
        {
            int n = f.Payload[0];
            Tag tag = Tags.FirstOrDefault(t => t.Epc().Take(n).SequenceEqual(f.Payload.Skip(1).Take(n)));
            if (tag == null) return One(Reply(0x22, 0x01, null));
            byte[] memory = tag.Banks[f.Payload[n + 1] & 3];
            int start = f.Payload[n + 2] * 2, count = f.Payload[n + 3] * 2;
            if (f.Type == GET) return One(Reply(0x22, 0x00, new byte[] { 0x00 }.Concat(memory.Skip(start).Take(count)).ToArray()));
            Array.Copy(f.Payload, n + 4, memory, start, count);
            return One(Reply(0x22, 0x00, null));
        }

        /// <summary>Input for the connection: P20 frames in mode P20, else the frames of Reader.Input.</summary>
        public List<byte[]> CommInput(List<byte> buffer)
        {
            mLastRequest = DateTime.Now;
            if (!sP20) return Input(buffer);
            List<byte[]> replies = new List<byte[]>();
            lock (this)
            {
                while (buffer.Count > 0)
                {
                    if (buffer[0] != 0x7C) { buffer.RemoveAt(0); continue; }
                    int total = P20Length(buffer);
                    if (total == 0 || buffer.Count < total) break;
                    byte xor = 0;
                    for (int i = 0; i < total - 1; i++) xor ^= buffer[i];
                    if (xor != buffer[total - 1]) { buffer.RemoveAt(0); continue; }
                    int address = buffer[1] | buffer[2] << 8;
                    byte[] frame = buffer.GetRange(0, total).ToArray();
                    buffer.RemoveRange(0, total);
                    if (address != Address && address != 0xFFFF && address != 0xBBAA) continue;
                    byte[] reply = P20Answer(frame[3] << 8 | frame[4], frame.Skip(5).Take(total - 6).ToArray());
                    if (reply != null) replies.Add(reply);
                }
            }
            return replies;
        }

        /// <summary>P20 frame length with its XOR (0 while unknown); a set-parameter frame runs to the end of what came.</summary>
        static int P20Length(List<byte> b)
        {
            if (b.Count < 6) return 0;
            switch (b[3] << 8 | b[4])
            {
                case 0x0207: case 0x8C70: case 0x8720: return 8;
                case 0x0208: return 9;
                case 0x0307: return b.Count < 7 ? 0 : 8 + b[6];
                case 0x0308: return b.Count < 8 ? 0 : 9 + b[7] * 2;
                case 0x8130: return b[b.Count - 1] == 0 ? b.Count - 1 : b.Count;   // 命令数组末尾补 0
                default: return 6;
            }
        }

        /// <summary>P20 reply: CC, address, code, type, count (data bytes + 1), data, XOR.</summary>
        byte[] P20Reply(int cid, byte[] data)
        {
            byte[] r = Reply((byte)(cid >> 8), (byte)cid, data);
            r[5]++;
            r[r.Length - 1] ^= (byte)(r[5] ^ (r[5] - 1));
            return r;
        }

        byte[] P20Answer(int cid, byte[] d)
        {
            byte[] antenna = { 0x01 };
            byte[] none = new byte[0];
            switch (cid)
            {
                case 0x8020:    // 104 字节信息文本
                    string text = "READER STAND-IN Ver" + Version.TrimStart('V').PadRight(3).Substring(0, 3) + "  SerialNo: " + Address.ToString("D5");
                    return Encoding.ASCII.GetBytes(text.PadRight(104));
                case 0x8230:
                    return P20Reply(cid, parameters[0x81]);
                case 0x8130:
                    parameters[0x81] = d;
                    return P20Reply(cid, none);
                case 0x0108:
                    return P20Reply(cid, antenna.Concat(Tags[0].Epc()).ToArray());
                case 0x1108:
                    byte[] mult = Identify6CMult(null).First();
                    mult[4] = 0x08;
                    return mult;
                case 0x0208:    // 存储区 状态 字数 [数据]
                    return P20Reply(cid, antenna.Concat(Tags[0].Banks[d[0] & 3].Take(d[2] * 2)).ToArray());
                case 0x0308:
                    Array.Copy(d, 3, Tags[0].Banks[d[0] & 3], 0, d[2] * 2);
                    return P20Reply(cid, none);
                case 0x0107:
                    return P20Reply(cid, antenna.Concat(mUid6B).ToArray());
                case 0x0207:    // 状态 长度 [数据]
                    return P20Reply(cid, antenna.Concat(mMem6B.Take(d[1])).ToArray());
                case 0x0307:
                    Array.Copy(d, 2, mMem6B, 0, d[1]);
                    return P20Reply(cid, none);
                case 0x8C70:
                    Address = d[0] | d[1] << 8;
                    return P20Reply(cid, none);
                case 0x8720:
                    return P20Reply(cid, none);
            }
            return null;
        }

        /// <summary>With --report: the cards, unasked, whenever MS ms passed without a request; ends with the connection.</summary>
        public void StartReports(NetworkStream stream)
        {
            if (sReportMs <= 0) return;
            Thread thread = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        Thread.Sleep(sReportMs);
                        if ((DateTime.Now - mLastRequest).TotalMilliseconds < sReportMs) continue;
                        byte[] report;
                        lock (this)
                        {
                            report = sP20 ? P20Reply(0x0108, new byte[] { 0x01 }.Concat(Tags[0].Epc()).ToArray())
                                : Mode == "A" ? Reply(0xB2, 0x33, ActiveIds(255)) : Identify6CMult(null).First();
                        }
                        lock (stream) stream.Write(report, 0, report.Length);
                    }
                }
                catch (Exception)
                {
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }
    }
}
