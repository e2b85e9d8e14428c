/*
 * Produces random MAC address strings for network modules.
 */
using System;

namespace SOLRINIX.Device
{
    /// <summary>
    /// 网络模块命令辅助
    /// </summary>
    public static class NetDevCommand
    {
        private static Random random = new Random();

        /// <summary>
        /// 随机单播MAC地址, 12位大写十六进制, 无分隔符
        /// </summary>
        public static string GetRandomMac()
        {
            byte[] mac = new byte[6];
            // Random is not thread-safe, hence the lock.
            lock (random) random.NextBytes(mac);
            // Clearing the lowest bit of the first byte marks the address as unicast.
            mac[0] &= 0xFE;
            return ByteBuilder.ByteArrayToHexString(mac).Replace(" ", "");
        }
    }
}
