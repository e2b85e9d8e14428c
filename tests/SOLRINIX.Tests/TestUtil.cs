using System;
using System.Diagnostics;
using System.IO;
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

        /// <summary>Starts a program with its output read by the test.</summary>
        public static Process Start(string file, string args)
        {
            return Process.Start(new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true });
        }

        /// <summary>Starts a stand-in from the tests' folder under mono and waits for the line it prints once listening.</summary>
        public static Process StartStub(string exe, string args)
        {
            Process p = Start("mono", "\"" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, exe) + "\" " + args);
            p.StandardOutput.ReadLine();
            return p;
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
