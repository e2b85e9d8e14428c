/*
 * The stand-in reader's state and the frames it answers. A request is 7C, address low, address
 * high, code, type, length, payload, XOR of all bytes before it; a reply is the same with CC.
 * Frames for another address (not 0xFFFF) are ignored. Handlers are kept in a table keyed by the
 * command code; another file of this partial class adds more in AddMoreHandlers. A code with no
 * handler is a parameter command: a set (type 31 or 21) stores the block, a get (32 or 22) returns it.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace ReaderStub
{
    /// <summary>One request frame.</summary>
    public class Frame
    {
        public int Address;
        public byte Code;
        public byte Type;
        public byte[] Payload;
    }

    /// <summary>One tag in the field: four memory banks (reserved, EPC, TID, user) and an active-tag ID.</summary>
    public class Tag
    {
        public byte[][] Banks = { new byte[64], new byte[64], new byte[64], new byte[64] };
        public byte[] Id;

        /// <summary>EPC bank words 2 to 7 (12 bytes) hold the EPC.</summary>
        public byte[] Epc()
        {
            byte[] epc = new byte[12];
            Array.Copy(Banks[1], 4, epc, 0, 12);
            return epc;
        }
    }

    public partial class Reader
    {
        public const byte SET = 0x31, GET = 0x32, SENIOR_SET = 0x21, SENIOR_GET = 0x22;

        public readonly string Mode;
        public readonly string Version;
        public int Address;
        public readonly List<Tag> Tags = new List<Tag>();

        /// <summary>Handlers by command code; each returns the reply frames (none for no reply).</summary>
        protected readonly Dictionary<byte, Func<Frame, IEnumerable<byte[]>>> handlers = new Dictionary<byte, Func<Frame, IEnumerable<byte[]>>>();
        /// <summary>Parameter blocks stored by command code.</summary>
        protected readonly Dictionary<int, byte[]> parameters = new Dictionary<int, byte[]>();

        public Reader(string mode, string version, int address)
        {
            Mode = mode.ToUpper().Substring(0, 1);
            Version = version;
            Address = address;
            for (int i = 1; i <= 3; i++)
            {
                Tag tag = new Tag();
                tag.Banks[1][2] = 0x30;
                tag.Banks[1][4] = 0xE2;
                tag.Banks[1][15] = (byte)i;
                tag.Id = new byte[] { 0x00, 0x00, 0x01, (byte)i };
                Tags.Add(tag);
            }
            handlers[0x82] = Information;
            if (Mode == "P")
            {
                handlers[0x10] = Identify6C;
                handlers[0x11] = Identify6CMult;
                handlers[0x12] = ReadWrite6C;
                handlers[0x30] = f => One(Reply(0x30, 0x00, null));
            }
            else if (Mode == "A")
            {
                handlers[0xB1] = f => One(Reply(0xB1, 0x00, ActiveIds(1)));
                handlers[0xB2] = f => One(Reply(0xB2, 0x00, ActiveIds(f.Payload.Length > 0 ? f.Payload[0] : 255)));
            }
            AddMoreHandlers();
        }

        /// <summary>Another file may add handlers here (handlers[code] = ...).</summary>
        partial void AddMoreHandlers();

        /// <summary>Takes the complete frames off the front of buffer and returns the replies.</summary>
        public List<byte[]> Input(List<byte> buffer)
        {
            List<byte[]> replies = new List<byte[]>();
            lock (this)
            {
                while (buffer.Count > 0)
                {
                    if (buffer[0] != 0x7C) { buffer.RemoveAt(0); continue; }
                    if (buffer.Count < 7 || buffer.Count < 7 + buffer[5]) break;
                    int total = 7 + buffer[5];
                    byte xor = 0;
                    for (int i = 0; i < total - 1; i++) xor ^= buffer[i];
                    if (xor != buffer[total - 1]) { buffer.RemoveAt(0); continue; }
                    Frame frame = new Frame();
                    frame.Address = buffer[1] | buffer[2] << 8;
                    frame.Code = buffer[3];
                    frame.Type = buffer[4];
                    frame.Payload = buffer.GetRange(6, buffer[5]).ToArray();
                    buffer.RemoveRange(0, total);
                    if (frame.Address != Address && frame.Address != 0xFFFF) continue;
                    Func<Frame, IEnumerable<byte[]>> handler;
                    IEnumerable<byte[]> answer = handlers.TryGetValue(frame.Code, out handler) ? handler(frame) : Parameter(frame);
                    if (answer != null) replies.AddRange(answer);
                }
            }
            return replies;
        }

        /// <summary>CC, address, code, type, length, payload, XOR.</summary>
        public byte[] Reply(byte code, byte type, byte[] payload)
        {
            List<byte> bytes = new List<byte> { 0xCC, (byte)Address, (byte)(Address >> 8), code, type };
            bytes.Add((byte)(payload == null ? 0 : payload.Length));
            if (payload != null) bytes.AddRange(payload);
            byte xor = 0;
            foreach (byte b in bytes) xor ^= b;
            bytes.Add(xor);
            return bytes.ToArray();
        }

        protected static IEnumerable<byte[]> One(byte[] reply)
        {
            return new byte[][] { reply };
        }

        /// <summary>Set stores the block, get returns what was stored.</summary>
        protected IEnumerable<byte[]> Parameter(Frame f)
        {
            if (f.Type == SET || f.Type == SENIOR_SET)
            {
                parameters[f.Code] = f.Payload;
                return One(Reply(f.Code, 0x00, null));
            }
            if (f.Type == GET || f.Type == SENIOR_GET)
            {
                byte[] block;
                return One(Reply(f.Code, 0x00, parameters.TryGetValue(f.Code, out block) ? block : null));
            }
            return null;
        }

        /// <summary>Get: the information text (model, mode at 18, version at 19, address at 29); set: a new address.</summary>
        IEnumerable<byte[]> Information(Frame f)
        {
            if (f.Type == SET && f.Payload.Length >= 2)
            {
                Address = f.Payload[0] | f.Payload[1] << 8;
                return One(Reply(0x82, 0x00, null));
            }
            string text = string.Format("{0,-18}{1}{2}{3,-5}{4:D5}", "READER STAND-IN", Mode,
                Version.PadRight(5).Substring(0, 5), "", Address);
            return One(Reply(0x82, 0x00, Encoding.ASCII.GetBytes(text)));
        }

        IEnumerable<byte[]> Identify6C(Frame f)
        {
            List<byte> payload = new List<byte> { 0x01 };
            payload.AddRange(Tags[0].Epc());
            return One(Reply(0x10, 0x00, payload.ToArray()));
        }

        /// <summary>CC, address, 11, 00, tag count, record length 14, records (antenna, EPC, XOR of the record); no frame XOR.</summary>
        IEnumerable<byte[]> Identify6CMult(Frame f)
        {
            List<byte> bytes = new List<byte> { 0xCC, (byte)Address, (byte)(Address >> 8), 0x11, 0x00, (byte)Tags.Count, 14 };
            foreach (Tag tag in Tags)
            {
                List<byte> record = new List<byte> { 0x01 };
                record.AddRange(tag.Epc());
                byte xor = 0;
                foreach (byte b in record) xor ^= b;
                record.Add(xor);
                bytes.AddRange(record);
            }
            return One(bytes.ToArray());
        }

        /// <summary>Payload: bank, start word, word count (and the data for a write), on the first tag.</summary>
        IEnumerable<byte[]> ReadWrite6C(Frame f)
        {
            if (f.Payload.Length < 3) return One(Reply(0x12, 0x01, null));
            int bank = f.Payload[0], start = f.Payload[1] * 2, count = f.Payload[2] * 2;
            if (bank > 3 || start + count > 64) return One(Reply(0x12, 0x01, null));
            byte[] memory = Tags[0].Banks[bank];
            if (f.Type == SET)
            {
                if (f.Payload.Length < 3 + count) return One(Reply(0x12, 0x01, null));
                Array.Copy(f.Payload, 3, memory, start, count);
                return One(Reply(0x12, 0x00, null));
            }
            byte[] data = new byte[1 + count];
            Array.Copy(memory, start, data, 1, count);
            return One(Reply(0x12, 0x00, data));
        }

        /// <summary>Length-prefixed IDs of up to max active tags.</summary>
        byte[] ActiveIds(int max)
        {
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < Tags.Count && i < max; i++)
            {
                bytes.Add((byte)Tags[i].Id.Length);
                bytes.AddRange(Tags[i].Id);
            }
            return bytes.ToArray();
        }
    }
}
