using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace SOLRINIX.Tests
{
    static class TestUtil
    {
        /// <summary>A loopback TCP/UDP port that is free now.</summary>
        public static int FreePort()
        {
            TcpListener l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>Waits up to 5 s for a condition.</summary>
        public static bool WaitFor(Func<bool> condition, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
