/*
 * Builds request frames for a card reader as byte arrays, one static method per command. Each
 * method sends nothing, keeps no state, and starts a fresh list for its frame. Every frame has the
 * same layout: the start byte 0x7C, a two-byte target address (low byte first), two command bytes,
 * one payload-length byte, the payload, and finally one checksum byte. The checksum is made by
 * XorCheckSum over every earlier byte of the frame, start byte included. The builders can
 * therefore be called in any order, and each result is a complete frame for the caller to
 * transmit.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SOLRINIX.Device.Reader.Comm.P30
{
    /// <summary>
    /// The class declares no fields. Across its builders, reads and queries use 0x32 or 0x22 as the
    /// second command byte, and writes and sets use 0x31 or 0x21, paired with the same first byte.
    /// </summary>
    public class PCommand : PConstClass
    {
        /// <summary>
        /// 和校验 返回异或值
        /// </summary>
        static byte XorCheckSum(Byte[] buff, int start, int len)
        {
            // The result of ByteBuilder.XOR is cast to byte, so only its low eight bits form the
            // checksum. start and len choose the span; every builder here passes the whole frame
            // from index 0.
            return (byte)ByteBuilder.XOR(buff, start, len);
        }

        /// <summary>
        /// 和校验 返回异或值
        /// </summary>        
        static byte XorCheckSum(List<byte> buff, int start, int len)
        {
            // This List overload is the one the frame builders call. They grow the frame in a
            // List<byte> and checksum it before turning it into an array.
            return (byte)ByteBuilder.XOR(buff, start, len);
        }

        /// <summary>
        /// 查询机器信息 
        /// </summary>
        /// <returns></returns>
        public static byte[] GetInformation()
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 82 32 00
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add(0xFF);
            // Unlike the other builders, this one fixes the address at 0xFF 0xFF instead of taking
            // a parameter, so it returns the same frame on every call.
            tList.Add(0xFF);
            //Cmd
            tList.Add(0x82);
            // The first command byte 0x82 also appears in SetAddress, which pairs it with 0x31
            // rather than 0x32.
            tList.Add(0x32);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            // With an empty payload the frame is seven bytes: six header bytes plus the checksum.
            return tList.ToArray();
        }

        /// <summary>
        /// 查询指定读卡器的配置信息
        /// </summary>        
        public static byte[] GetConfig(int address)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 81 32 00
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            // This is the high byte of the address. Together with the low byte from address % 256,
            // the address is split low byte first: for example, 300 gives 0x2C then 0x01. Only 0
            // to 65535 fits, because the byte cast keeps just the low eight bits of the quotient.
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x81);
            // The query pair is 0x81 0x32; SetConfig uses 0x81 0x31 for the matching write.
            tList.Add(0x32);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            // The frame is seven bytes, the same as GetInformation, but addressed to the given
            // reader.
            return tList.ToArray();
        }

        /// <summary>
        /// 设置指定读卡器的配置信息
        /// </summary>        
        public static byte[] SetConfig(int address, Byte[] para)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 81 31 00
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            // The address is split low byte first here too, as in every builder that takes an
            // address.
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x81);
            // para is copied in as given. Its length byte is para.Length cast to byte, so para
            // must not exceed 255 bytes, and a null para throws when its length is read.
            tList.Add(0x31);
            //Len
            tList.Add((byte)para.Length);
            //Data
            tList.AddRange(para);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            // The frame length is 7 plus para.Length: a 4-byte para gives 11 bytes.
            return tList.ToArray();
        }

        /// <summary>
        /// 读tcpip配置帧： 
        /// </summary>        
        public static byte[] GetTcpip(int address)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF B9 22 00

            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0xB9);
            // This read pair is 0xB9 0x22; SetTcpip sends 0xB9 0x21 with a payload.
            tList.Add(0x22);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 写tcpip配置帧：  
        /// </summary>        
        public static byte[] SetTcpip(int address,Byte[] para)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF B9 21 00

            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0xB9);
            // This is the write half of 0xB9. The payload length and size limit work as in
            // SetConfig.
            tList.Add(0x21);
            //Len
            tList.Add((byte)para.Length);
            //Data
            tList.AddRange(para);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            // The result is 7 plus para.Length bytes, with the checksum covering the payload too.
            return tList.ToArray();
        }

        /// <summary>
        /// 读can_bus配置帧：  
        /// </summary>        
        public static byte[] GetCanbus(int address)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF B8 22 00

            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0xB8);
            // This read pair is 0xB8 0x22, with no payload; SetCanbus uses 0xB8 0x21.
            tList.Add(0x22);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 写can_bus配置帧：  
        /// </summary>        
        public static byte[] SetCanbus(int address,Byte[] para)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF B8 21 00

            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0xB8);
            // This is the write half of 0xB8. para is sent as given, with its length limited to
            // 255 bytes.
            tList.Add(0x21);
            //Len
            tList.Add((byte)para.Length);
            //Data
            tList.AddRange(para);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }    
        
        /// <summary>
        /// 读syris配置帧：  
        /// </summary>        
        public static byte[] GetSyris(int address)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF BA 22 00

            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0xBA);
            // This read pair is 0xBA 0x22, with no payload; SetSyris uses 0xBA 0x21.
            tList.Add(0x22);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 写syris配置帧：  
        /// </summary>        
        public static byte[] SetSyris(int address,Byte[] para)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF BA 21 00

            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0xBA);
            // This is the write half of 0xBA, with the same para rules as SetCanbus.
            tList.Add(0x21);
            //Len
            tList.Add((byte)para.Length);
            //Data
            tList.AddRange(para);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 盘存单个iso6c标签
        /// </summary>        
        public static byte[] Identify6C(int address)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 10 32 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x10);
            // Single inventory uses 0x10; Identify6CMult differs only in sending 0x11.
            tList.Add(0x32);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 读取指定标签数据
        /// </summary>        
        public static byte[] Read6C(int address, byte mem,byte state, byte length)
        {
            // Converts the byte count into a count of two-byte words, rounding up: length 5 gives
            // 5/2+1 = 3, and length 4 gives 2. Only this word count goes into the frame, not
            // length itself.
            int tLen=length%2>0?length/2+1:length/2;
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 12 32 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x12);
            tList.Add(0x32);
            //数据类型、天线号、数据字节长度            
            //Len
            tList.Add(0x03);
            //Data
            tList.Add(mem);
            tList.Add(state);            
            // The payload is exactly mem, state and the word count, which matches the fixed length
            // byte 3. The word count always fits a byte, because a byte length of at most 255
            // gives at most 128 words.
            tList.Add((byte)tLen);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            // The frame is always ten bytes: six header bytes, three payload bytes and the
            // checksum.
            return tList.ToArray();
        }

        /// <summary>
        /// 写指定标签数据
        /// </summary>        
        public static byte[] Write6C(int address, byte mem, byte state, byte length, Byte[] data)
        {
            // Uses the same round-up to whole words as Read6C, so that the length byte and the
            // padding agree.
            int tLen=length%2>0?length/2+1:length/2;
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 12 31 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x12);
            tList.Add(0x31);            
            //Len
            tList.Add((byte)(3+tLen*2));
            //Data
            tList.Add(mem);
            // The length byte is 3 + tLen*2: mem, state and the word count, then tLen words of
            // data. For length 5, tLen is 3 and the length byte is 9.
            tList.Add(state);
            tList.Add((byte)tLen);
            // data must hold exactly length bytes. Only then do data plus the optional pad byte
            // come to tLen*2 bytes and agree with the length byte.
            tList.AddRange(data);            
            // An odd length is padded with one zero byte to complete the last word: 5 data bytes
            // plus the pad make the 6 bytes of 3 words.
            if (length % 2 > 0) tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            // The total size is 10 + 2*tLen bytes, so length 5 gives 16.
            return tList.ToArray();
        }

        /// <summary>
        /// 盘存多个iso6c标签
        /// </summary>        
        public static byte[] Identify6CMult(int address)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 11 32 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x11);
            // This is the multi-tag inventory pair 0x11 0x32. The frame is otherwise identical to
            // Identify6C's.
            tList.Add(0x32);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 读取指定的指定标签数据
        /// </summary>        
        public static byte[] Read6CAppoint(int address, byte mem, byte state, byte length, byte appointLen, Byte[] appointData)
        {
            // The read length is rounded up to words, as in Read6C; appointLen is not rounded.
            int dataLength = length % 2 > 0 ? length / 2 + 1 : length / 2;

            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 22 32 04=4+LENaddr+LENepc
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x22);
            tList.Add(0x32);
            //数据类型、天线号、数据字节长度            
            //Len
            tList.Add((byte)(4+appointLen));
            //Data
            tList.Add(appointLen);
            // The length byte is 4 + appointLen: the appointLen byte itself, appointLen match
            // bytes, then mem, state and the word count. For example, appointLen 12 gives 16.
            byte tValue = 0;
            for (int i = 0; i < appointLen; i++)
            {
                tValue = 0;
                try
                {
                    // Reading past the end of appointData, or from a null appointData, throws and
                    // is swallowed, leaving tValue at 0. The frame therefore always carries
                    // exactly appointLen match bytes, zero-filled when appointData is short, and
                    // entries beyond appointLen are left out.
                    tValue = appointData[i];
                }
                catch { }
                tList.Add(tValue);
            }
            // mem, state and the word count follow the match data, in the same order as Read6C's
            // payload.
            tList.Add(mem);
            tList.Add(state);
            tList.Add((byte)dataLength);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            // The frame is 11 + appointLen bytes, so appointLen 12 gives 23.
            return tList.ToArray();
        }

        /// <summary>
        /// 写指定的指定标签数据
        /// </summary>
        public static byte[] Write6CAppoint(int address, byte mem, byte state, byte length, Byte[] data, byte appointLen, Byte[] appointData)
        {
            // Rounds up to words as Write6C does, so an odd length later gets one pad byte.
            int tLen = length % 2 > 0 ? length / 2 + 1 : length / 2;

            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 22 31 04=4+LENaddr+LENepc
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x22);
            tList.Add(0x31);
            //Len
            tList.Add((byte)(4+tLen*2+appointLen));
            //Data
            tList.Add(appointLen);
            // The length byte is 4 + tLen*2 + appointLen. With appointLen 12 and length 5, that is
            // 4 + 6 + 12 = 22. The byte cast wraps if the sum exceeds 255.
            byte tValue = 0;
            for (int i = 0; i < appointLen; i++)
            {
                tValue = 0;
                try
                {
                    // A short or null appointData is filled with zeros up to appointLen, as in
                    // Read6CAppoint.
                    tValue = appointData[i];
                }
                catch { }
                tList.Add(tValue);
            }
            tList.Add(mem);
            tList.Add(state);
            tList.Add((byte)tLen);
            // Unlike appointData, data is neither trimmed nor filled, so it must hold exactly
            // length bytes for the length byte to match.
            tList.AddRange(data);
            // The odd-length pad byte keeps the data a whole number of words.
            if (length % 2 > 0) tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 盘存单个6B标签
        /// </summary>        
        public static byte[] Identify6B(int address)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 01 32 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x01);
            // The inventory pair 0x01 0x32 carries no payload.
            tList.Add(0x32);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 读取指定6B标签数据
        /// </summary>        
        public static byte[] Read6B(int address, byte state,byte length)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 02 32 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x02);
            tList.Add(0x32);
            //数据类型、天线号、数据字节长度            
            //Len
            tList.Add(0x02);
            //Data
            tList.Add(state);
            // Unlike Read6C, length is sent as a raw byte count with no rounding to words, and
            // there is no mem byte. The payload is state then length, matching the fixed length
            // byte 2.
            tList.Add(length);      
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 写指定6B标签数据
        /// </summary>        
        public static byte[] Write6B(int address, byte state, byte length,Byte[] data)
        {            
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 02 31 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x02);
            tList.Add(0x31);
            //Len
            tList.Add((byte)(2+length));
            //Data
            tList.Add(state);
            tList.Add(length);  
            // The length byte is 2 + length, so data must be exactly length bytes, and length at
            // most 253 keeps the sum in one byte. For example, length 8 gives length byte 10
            // followed by 8 data bytes, with no padding.
            tList.AddRange(data);           
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 为卡片设定安全删除密码
        /// </summary>        
        public static byte[] SetSecret(int address)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 30 31 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x30);
            // This pair 0x30 0x31 carries no payload; the address is the only input.
            tList.Add(0x31);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 初始化SYRIS标签数据
        /// </summary>      
        public static byte[] InitSyris(int address,byte[] para)
        {            
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 8D 31 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x8D);
            // The pair 0x8D 0x31 carries para as given, with the same 255-byte limit on its length
            // byte as the other para builders.
            tList.Add(0x31);
            //Len
            tList.Add((byte)para.Length);
            //Data
            tList.AddRange(para);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 复位机器
        /// </summary>        
        public static byte[] SetReset(int address)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 8F 31 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x8F);
            // This pair 0x8F 0x31 has an empty payload, so the frame is seven bytes.
            tList.Add(0x31);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }      

        /// <summary>
        /// 设置机器地址
        /// </summary>        
        public static byte[] SetAddress(int address,int paraAddr)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 82 31 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x82);
            tList.Add(0x31);
            //Len
            tList.Add(0x02);
            //Data
            tList.Add((byte)(paraAddr%256));
            // The new address is split low byte first, the same way as the target address:
            // paraAddr 258 gives 0x02 then 0x01.
            tList.Add((byte)(paraAddr/256));
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 设置远程密钥
        /// </summary>        
        public static byte[] SetRemote(int address,byte position,byte state)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF BB 21 02           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0xBB);
            tList.Add(0x21);
            //Len
            tList.Add(0x02);
            //Data
            tList.Add(position);
            // The payload is two bytes, position then state, matching the fixed length byte 2.
            tList.Add(state);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }      

        /// <summary>
        /// 查询时间配置帧：
        /// </summary>        
        public static byte[] GetTime(int address)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 83 32 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x83);
            // The query pair 0x83 0x32 has no payload; SetTime uses 0x83 0x31.
            tList.Add(0x32);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 配置时间配置帧：BCD
        /// </summary> 
        /// <remarks>BCD:秒 分 时 日 月 年00~99</remarks>         
        public static byte[] SetTime(int address,byte[] para)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 83 31 07           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x83);
            // The remarks describe para as BCD seconds, minutes, hours, day, month and year. The
            // length byte is taken from para.Length, and nothing here checks para's size or its
            // BCD content.
            tList.Add(0x31);
            //Len
            tList.Add((byte)para.Length);
            //Data
            tList.AddRange(para);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 配置USB功能打开/关闭帧
        /// </summary>
        public static byte[] SetUsbPower( int address,byte state)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF BC 31 01           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0xBC);
            // The payload is the single state byte, matching the fixed length byte 1.
            tList.Add(0x31);
            //Len
            tList.Add(0x01);
            //Data
            tList.Add(state);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 配置USB功能参数
        /// </summary>        
        public static byte[] SetUsbPara(int address, byte[] state)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF BD 31 02           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0xBD);
            // The state array is sent whole, and its length byte comes from state.Length.
            tList.Add(0x31);
            //Len
            tList.Add((byte)state.Length);
            //Data
            tList.AddRange(state);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 查询USB功能参数
        /// </summary>        
        public static byte[] GetUsbPara(int address,byte index)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF BD 32 01           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0xBD);
            // The query pair 0xBD 0x32 pairs with SetUsbPara's 0xBD 0x31, and carries only the one
            // index byte.
            tList.Add(0x32);
            //Len
            tList.Add(0x01);
            //Data
            tList.Add(index);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 配置韦根输出卡号格式
        /// </summary>        
        public static byte[] SetOutCard(int address, byte mode,byte size,byte rtn)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 31 31 03           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x31);
            tList.Add(0x31);
            //Len
            tList.Add(0x03);
            //Data
            tList.Add(mode);
            tList.Add(size);
            // The payload is three bytes in fixed order: mode, size, rtn.
            tList.Add(rtn);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            return tList.ToArray();
        }

        /// <summary>
        /// 查询韦根输出卡号格式
        /// </summary>        
        public static byte[] GetOutCard(int address)
        {
            //从机地址低字节+从机地址高字节+CID2+CID1+长度：
            //7C FF FF 31 32 00           
            List<byte> tList = new List<byte>();
            //Stx
            tList.Add(0x7C);
            //Addrcss
            tList.Add((byte)(address % 256));
            tList.Add((byte)(address / 256));
            //Cmd
            tList.Add(0x31);
            // The query counterpart of SetOutCard sends no payload.
            tList.Add(0x32);
            //Len
            tList.Add(0x00);
            //xor            
            tList.Add(XorCheckSum(tList, 0, tList.Count));

            // The frame is seven bytes, ending with the checksum over the six header bytes.
            return tList.ToArray();
        }
    }
}
