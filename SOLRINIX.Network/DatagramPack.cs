/*
 * Message framing: a header byte, the message length in 4 bytes (low first), then the message.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;

namespace SOLRINIX.Network
{
    public class DatagramPack
    {
        public const byte Header = 0xA5;
        public const int HeaderLength = 5;

        /// <summary>
        /// Appends to dst without clearing it; the length bytes follow BitConverter's machine byte
        /// order.
        /// </summary>
        public void Pack(List<byte> src, ref List<byte> dst)
        {
            dst.Add(Header);
            dst.AddRange(BitConverter.GetBytes(src.Count));
            dst.AddRange(src);
        }

        /// <summary>
        /// Returns true with one message appended to msg and its frame removed; false leaves a
        /// partial frame buffered. An out-of-range length drops only that header byte, so the next
        /// call looks for the next 0xA5. E.g. 00 A5 03 00 00 00 41 42 43 yields 41 42 43 and an
        /// empty buffer.
        /// </summary>
        public bool UnPack(ref List<byte> buffer, ref List<byte> msg)
        {
            int start = buffer.IndexOf(Header);
            if (start < 0)
            {
                buffer.Clear();
                return false;
            }
            buffer.RemoveRange(0, start);
            if (buffer.Count < HeaderLength) return false;
            int len = BitConverter.ToInt32(buffer.ToArray(), 1);
            if (len < 0 || len > TcpSvr.maxdatagramsize)
            {
                buffer.RemoveAt(0);
                return false;
            }
            if (buffer.Count < HeaderLength + len) return false;
            msg.AddRange(buffer.GetRange(HeaderLength, len));
            buffer.RemoveRange(0, HeaderLength + len);
            return true;
        }
    }

    public static class IPTrans
    {
        /// <summary>
        /// A literal address is returned as parsed; otherwise the first IPv4 DNS result is
        /// returned, or SocketException HostNotFound is thrown when there is none.
        /// </summary>
        public static IPAddress GetIPAddress(string host)
        {
            IPAddress address;
            if (IPAddress.TryParse(host, out address)) return address;
            foreach (IPAddress a in Dns.GetHostAddresses(host))
            {
                if (a.AddressFamily == AddressFamily.InterNetwork) return a;
            }
            throw new SocketException((int)SocketError.HostNotFound);
        }
    }
}
