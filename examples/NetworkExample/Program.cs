// Example: a TCPSocket server and client exchange a line over loopback, then two UDPSockets do.
using System;
using System.Net;
using System.Text;
using System.Threading;
using SOLRINIX.Network;

namespace NetworkExample
{
    class Program
    {
        static int Main(string[] args)
        {
            // The run uses three consecutive ports: for example 47001 for TCP, then 47002 and
            // 47003 for the two UDP sockets.
            int port = args.Length > 0 ? int.Parse(args[0]) : 47001;
            ManualResetEvent done = new ManualResetEvent(false);

            TCPSocket server = new TCPSocket();
            server.Init("127.0.0.1", port, true, false);
            server.StateReceived += (iep, st) => Console.WriteLine("server: " + st + " " + iep);
            // The server replies to the endpoint the data came from.
            server.DataReceived += (iep, data) =>
            {
                Console.WriteLine("server got from " + iep + ": " + Encoding.UTF8.GetString(data));
                server.Send(iep, Encoding.UTF8.GetBytes("hello client"));
            };
            // Handlers are attached before activation, so no early event is missed.
            server.Active = true;

            TCPSocket client = new TCPSocket();
            client.Init("127.0.0.1", port, false, false);
            client.StateReceived += (iep, st) => Console.WriteLine("client: " + st);
            client.DataReceived += (iep, data) =>
            {
                Console.WriteLine("client got: " + Encoding.UTF8.GetString(data));
                done.Set();
            };
            client.Active = true;
            client.Send("127.0.0.1", port, Encoding.UTF8.GetBytes("hello server"));
            // The wait returns false after 5000 ms without a reply, and the run goes on to the UDP
            // part either way.
            bool tcpOk = done.WaitOne(5000);
            client.Active = false;
            Thread.Sleep(200);
            server.Active = false;

            // The reset stops the UDP wait from returning at once on the Set left over from TCP.
            done.Reset();
            UDPSocket a = new UDPSocket(), b = new UDPSocket();
            a.Init("127.0.0.1", port + 1, true, false);
            b.Init("127.0.0.1", port + 2, true, false);
            // Only b listens; a only sends to b's port.
            b.DataReceived += (iep, data) =>
            {
                Console.WriteLine("udp got from " + iep + ": " + Encoding.UTF8.GetString(data));
                done.Set();
            };
            a.Active = true;
            b.Active = true;
            a.Send("127.0.0.1", port + 2, Encoding.UTF8.GetBytes("hello udp"));
            bool udpOk = done.WaitOne(5000);
            a.Active = false;
            b.Active = false;
            // Exit code 0 requires both waits to have succeeded, otherwise 1.
            return tcpOk && udpOk ? 0 : 1;
        }
    }
}
