/*
 * Describes the network module's parameter block as a packed 106-byte structure.
 * ByteBuilder.BytesToStruct and StructToBytes can map it to and from the bytes exchanged with the
 * module.
 */
using System.Runtime.InteropServices;

namespace SOLRINIX.Device
{
    /// <summary>
    /// 网络模块参数, 按字节顺序与模块收发
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct NetDevParam
    {
        public byte Server;   //1 服务端, 2 客户端
        public byte Protocol; //1 TCP, 2 UDP
        public byte DHCP;
        public byte DNS;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] IpAddr;
        /// <summary>
        /// E.g. port 8080 (0x1F90) is stored as 0x90, 0x1F.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] IpPort;  //低字节在前
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] DefGW;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] NetMask;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] PriDNS;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] SecDNS;
        /// <summary>
        /// Six bytes, matching the 12 hex digits that NetDevCommand.GetRandomMac returns.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 6)]
        public byte[] MacAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public byte[] RemAddr;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 2)]
        public byte[] RemPort; //低字节在前
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public byte[] Hosts;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public byte[] DevName;
        public byte Tcpto;
        public byte Maxsk;
    }
}
