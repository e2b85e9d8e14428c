/*
 * Defines the reply frame layout, the event argument that carries it, and an abstract reader
 * protocol base. ADRcp subscribes to the ByteReceived event of whichever ADSio is assigned to Sio
 * and hands each byte event to the derived class's DealPacketByte. Derived classes can report a
 * finished ProtocolStruct through ParseMsgRspType, which raises RxRspParsed. Outgoing commands are
 * framed by BuildCmdPacketByte and written with SendBytePkt.
 */
using System;
using System.Runtime.InteropServices;
using SOLRINIX.Device.Reader.Passive;

namespace SOLRINIX.Device.Reader.Passive
{
    /// <summary>
    /// 协议报文: 帧头、地址、命令字、类型、长度、数据区(短报文的异或校验在 Payload[Length])
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct ProtocolStruct
    {
        /// <summary>
        /// With Pack = 1 the fields lie back to back: 6 header bytes, then Payload, 3576 bytes in
        /// all by Marshal.SizeOf.
        /// </summary>
        public byte Preamble;
        /// <summary>
        /// Marshalled in the platform's byte order; on little-endian machines this matches the
        /// frame's low-first address bytes.
        /// </summary>
        public ushort Address;
        public byte Code;
        public byte Type;
        public byte Length;
        /// <summary>
        /// 多标签应答最长 255 × 14 字节
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255 * 14)]
        public byte[] Payload;
    }
}

namespace SOLRINIX.Device.Reader
{
    public class ProtocolEventArg : EventArgs
    {
        public ProtocolStruct Protocol;

        public ProtocolEventArg(ProtocolStruct protocol)
        {
            Protocol = protocol;
        }
    }

    /// <summary>
    /// 读写器协议基类: 经 Sio 收发, 把收到的字节组成报文并以 RxRspParsed 通知
    /// </summary>
    public abstract class ADRcp : IDisposable
    {
        private ADSio m_oSio = null;

        protected ByteBuilder m_oByteRxPkt = new ByteBuilder();
        protected bool m_bRcpReceivedPacket = false;

        /// <summary>
        /// 设备地址, 默认 0xFFFF 广播
        /// </summary>
        public int Address = 0xFFFF;
        public string Mode;
        public string Version;

        /// <summary>
        /// 每收到一个完整报文时触发
        /// </summary>
        public event EventHandler<ProtocolEventArg> RxRspParsed;

        /// <summary>
        /// 通讯链路; 更换时解除旧链路的接收事件, 挂上新链路
        /// </summary>
        public ADSio Sio
        {
            get { return m_oSio; }
            set
            {
                // Unsubscribing first stops an old link from delivering bytes to this object, and
                // assigning the same link twice still leaves a single subscription.
                if (m_oSio != null) m_oSio.ByteReceived -= OnSioByteReceived;
                m_oSio = value;
                if (m_oSio != null) m_oSio.ByteReceived += OnSioByteReceived;
            }
        }

        private void OnSioByteReceived(object sender, ByteEventArg e)
        {
            DealPacketByte(e);
        }

        /// <summary>
        /// 发送报文; 无已连接的链路时返回 false
        /// </summary>
        public bool SendBytePkt(byte[] data)
        {
            // A link that is set but not connected also gives false, and Send is not called.
            if (m_oSio == null || !m_oSio.bConnected) return false;
            return m_oSio.Send(data);
        }

        public abstract byte[] BuildCmdPacketByte(byte nType, byte nCmd, byte[] ArgByte);

        public abstract byte[] BuildCmdPacketByte(int nAddr, byte nType, byte nCmd, byte[] ArgByte);

        /// <summary>
        /// 帧头, 地址低, 地址高, 命令字, 类型, 长度, 数据, 异或校验
        /// </summary>
        public byte[] BuildCmdPacketByte(byte nPreamble, int nAddr, byte nType, byte nCmd, byte[] ArgByte)
        {
            // E.g. address 0x1234 with no arguments gives 7 bytes: preamble, 0x34, 0x12, command,
            // type, 0, then the XOR of those six. The count byte holds ArgByte.Length correctly
            // only up to 255.
            ByteBuilder bytes = new ByteBuilder();
            bytes.Append(nPreamble);
            bytes.Append((byte)nAddr);
            bytes.Append((byte)(nAddr / 256));
            bytes.Append(nCmd);
            bytes.Append(nType);
            bytes.Append((byte)(ArgByte == null ? 0 : ArgByte.Length));
            bytes.Append(ArgByte);
            bytes.Append(ByteBuilder.XOR(bytes.GetByteArray(), 0, bytes.Length));
            return bytes.GetByteArray();
        }

        public abstract void DealPacketByte(ByteEventArg e);

        protected void ParseMsgRspType(ProtocolStruct data)
        {
            if (RxRspParsed != null) RxRspParsed(this, new ProtocolEventArg(data));
        }

        protected void RcpLog(ProtocolStruct data)
        {
            System.Diagnostics.Debug.WriteLine("RCP " + data.Code.ToString("X2") + " " + data.Type.ToString("X2") + " " + data.Length);
        }

        protected void RcpLogAscii(byte[] data)
        {
            System.Diagnostics.Debug.WriteLine("RCP " + ByteBuilder.ByteArrayToHexString(data));
        }

        /// <summary>
        /// 解除链路的接收事件, 链路保持打开(多个协议对象可先后共用一条链路)
        /// </summary>
        public virtual void Dispose()
        {
            // Assigning null runs the Sio setter, which detaches OnSioByteReceived.
            Sio = null;
        }
    }
}
