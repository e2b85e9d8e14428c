/*
 * Exercises the SOLRINIX.Network socket classes over loopback: TCPSocket as server and client,
 * TcpSvr directly, DatagramPack framing, UDPSocket, and the NetworkExample program run in this
 * process. Each test takes a port from TestUtil.FreePort, attaches handlers to StateReceived,
 * DataReceived or NetEvent, and opens sockets by setting Active or calling Start. Callbacks run on
 * other threads, so the tests poll the lists those handlers fill with TestUtil.WaitFor, and a
 * short sleep after a wait gives any extra or duplicate delivery time to appear before exact
 * counts are checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using SOLRINIX.Network;
using Xunit;

namespace SOLRINIX.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void TcpServerReceivesRepliesAndReportsStates()
        {
            int port = TestUtil.FreePort();
            // The final state check expects exactly Listen, Connected and DisConnected in that
            // order, so any further state the server reports here fails the test.
            var states = new List<NetState>();
            var serverData = new List<KeyValuePair<IPEndPoint, byte[]>>();
            var clientData = new List<byte>();
            TCPSocket server = new TCPSocket();
            server.Host = "127.0.0.1"; server.Port = port; server.IsServer = true;
            server.StateReceived += (iep, st) => { lock (states) states.Add(st); };
            // The handler replies inside the data callback, sending "pong" to the endpoint the
            // data came from; that reply is how the client side sees a round trip.
            server.DataReceived += (iep, data) =>
            {
                lock (serverData) serverData.Add(new KeyValuePair<IPEndPoint, byte[]>(iep, data));
                server.Send(iep, Encoding.ASCII.GetBytes("pong"));
            };
            server.Active = true;

            TCPSocket client = new TCPSocket();
            // The arguments are host, port, server role and framing; the packed tests below pass
            // true as the last argument to switch DatagramPack framing on.
            client.Init("127.0.0.1", port, false, false);
            client.DataReceived += (iep, data) => { lock (clientData) clientData.AddRange(data); };
            client.Active = true;
            // IsConnected is checked right after activation, so setting Active on a client must
            // finish the connect before it returns.
            Assert.True(client.IsConnected);
            client.Send("127.0.0.1", port, Encoding.ASCII.GetBytes("ping"));

            // Waits for exactly 4 bytes, the length of "pong"; the reply may arrive in pieces,
            // which is why the handler appends into one list.
            Assert.True(TestUtil.WaitFor(() => clientData.Count == 4));
            Assert.Equal("pong", Encoding.ASCII.GetString(clientData.ToArray()));
            Assert.Equal("ping", Encoding.ASCII.GetString(serverData[0].Value));
            Assert.Equal(IPAddress.Loopback, serverData[0].Key.Address);

            client.Active = false;
            // The server reports the disconnect on its own thread, so the test waits for it
            // instead of asserting at once.
            Assert.True(TestUtil.WaitFor(() => { lock (states) return states.Contains(NetState.DisConnected); }));
            Assert.Equal(new[] { NetState.Listen, NetState.Connected, NetState.DisConnected }, states.ToArray());
            // A client leaving leaves the server active; activating it again replaces it on the same port.
            Assert.True(server.Active);
            Assert.False(server.IsConnected);
            server.Active = true;
            // The fresh listen is reported as a new Listen state appended after DisConnected.
            Assert.Equal(NetState.Listen, states.Last());

            // Two clients send different lines at the same moment: each line arrives once, under its own sender.
            lock (serverData) serverData.Clear();
            // Raw TcpClients are used so the test knows each sender's local port, and the server
            // keys received data by that remote endpoint.
            TcpClient[] senders = { new TcpClient("127.0.0.1", port), new TcpClient("127.0.0.1", port) };
            int[] ports = senders.Select(c => ((IPEndPoint)c.Client.LocalEndPoint).Port).ToArray();
            // Holds, for each sender, everything it has written across all rounds.
            string[] expected = { "", "" };
            for (int round = 0; round < 5; round++)
            {
                // The two lines differ in length and text, so bytes from one sender showing up
                // under the other would change both concatenations.
                string[] lines = { "alpha" + round + "\n", "bravo-bravo" + round + "\n" };
                // Both threads block on this event and are released together, so their writes
                // reach the server at nearly the same moment.
                var go = new ManualResetEvent(false);
                Thread[] threads = senders.Select((c, i) => new Thread(() =>
                {
                    byte[] line = Encoding.ASCII.GetBytes(lines[i]);
                    go.WaitOne();
                    c.GetStream().Write(line, 0, line.Length);
                })).ToArray();
                foreach (Thread t in threads) t.Start();
                go.Set();
                foreach (Thread t in threads) t.Join();
                for (int i = 0; i < 2; i++) expected[i] += lines[i];
                // The server may split or merge chunks, so the wait compares byte totals rather
                // than chunk counts; after round 0 the total is 7 + 13 = 20 bytes.
                int total = expected.Sum(v => v.Length);
                Assert.True(TestUtil.WaitFor(() => { lock (serverData) return serverData.Sum(d => d.Value.Length) >= total; }));
            }
            // The wait above passes at or above the total, so this pause lets duplicated data
            // arrive before the exact comparison below.
            Thread.Sleep(200);
            lock (serverData)
            {
                // The chunks from each port, joined in arrival order, must equal exactly what that
                // sender wrote: nothing lost, repeated, reordered or attributed to the other
                // sender.
                for (int i = 0; i < 2; i++)
                    Assert.Equal(expected[i], string.Concat(serverData.Where(d => d.Key.Port == ports[i]).Select(d => Encoding.ASCII.GetString(d.Value))));
            }
            foreach (TcpClient c in senders) c.Close();
            server.Active = false;
        }

        [Fact]
        public void TcpClientReportsConnectAndSendErrors()
        {
            var states = new List<NetState>();
            TCPSocket client = new TCPSocket();
            // Nothing listens on the just-freed port, so the connect attempt fails.
            client.Init("127.0.0.1", TestUtil.FreePort(), false, false);
            client.StateReceived += (iep, st) => states.Add(st);
            client.Active = true;
            // The failure is reported only as an ErrorConnected state; setting Active does not
            // throw.
            Assert.Equal(new[] { NetState.ErrorConnected }, states.ToArray());
            Assert.False(client.IsConnected);
            Assert.False(client.IsRun);
            // Sending on an unconnected client reports ErrorComm instead of throwing.
            client.Send("127.0.0.1", 1, new byte[] { 1 });
            Assert.Equal(NetState.ErrorComm, states.Last());
        }

        [Fact]
        public void DisposedSocketsCloseTheirConnectionsPortsAndThreads()
        {
            int port = TestUtil.FreePort(), udpPort = TestUtil.FreePort();
            var states = new List<NetState>();
            TCPSocket server = new TCPSocket(), client = new TCPSocket(), second = new TCPSocket();
            server.Init("127.0.0.1", port, true, false);
            server.StateReceived += (iep, st) => { lock (states) states.Add(st); };
            server.Active = true;
            client.Init("127.0.0.1", port, false, false);
            client.Active = true;
            // Disposing a connected client must close its connection, which the server sees as
            // DisConnected.
            client.Dispose();
            Assert.True(TestUtil.WaitFor(() => { lock (states) return states.Contains(NetState.DisConnected); }));
            // A second server on the busy port fails to open and closes without error.
            second.Init("127.0.0.1", port, true, false);
            second.Active = true;
            second.Active = false;
            // After the server is disposed, a plain TcpListener must be able to start on the same
            // port; Start throws if the port is still held.
            server.Dispose();
            TcpListener again = new TcpListener(IPAddress.Loopback, port);
            again.Start();
            again.Stop();

            UDPSocket udp = new UDPSocket();
            udp.Init("127.0.0.1", udpPort, true, false);
            udp.Active = true;
            // Reads the private field mThread by reflection, so renaming that field breaks this
            // test.
            Thread receiver = (Thread)typeof(UDPSocket).GetField("mThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(udp);
            Assert.True(receiver.IsBackground);
            udp.Dispose();
            // Join returns false if the receive thread has not ended within 2 s of Dispose.
            Assert.True(receiver.Join(2000));
            // Binding a new UdpClient to the port confirms that Dispose released it.
            new UdpClient(udpPort).Close();
        }

        /// <summary>A server that records what its send callback throws.</summary>
        private class SendProbeSvr : TcpSvr
        {
            /// <summary>
            /// Both fields are written on the send completion thread and polled by the test thread,
            /// hence volatile.
            /// </summary>
            public volatile Exception SendError;
            public volatile bool SendEnded;
            public SendProbeSvr(ushort port, ushort maxclient) : base(port, maxclient) { }
            /// <summary>
            /// Wraps the base completion so an exception from ending the send is captured for the
            /// test; SendEnded is set whether or not it threw.
            /// </summary>
            protected override void senddataend(IAsyncResult iar)
            {
                try { base.senddataend(iar); }
                catch (Exception e) { SendError = e; }
                SendEnded = true;
            }
        }

        [Fact]
        public void TcpSvrRestartsEmptyAndOutlivesAClientLeavingMidSend()
        {
            int port = TestUtil.FreePort();
            var seen = new List<NetState>();
            Session peer = null;
            // The server allows one client, so the SessionCount of 1 after the restart shows the
            // session from before Stop was not kept.
            SendProbeSvr svr = new SendProbeSvr((ushort)port, 1);
            svr.NetEvent += (s, e) => { lock (seen) seen.Add(e.state); };
            svr.ConnectedReceived += (s, e) => peer = e.client;
            svr.Start();
            // Stopped with its one client connected, then started again: the next client is accepted.
            using (TcpClient first = new TcpClient("127.0.0.1", port))
            {
                Assert.True(TestUtil.WaitFor(() => peer != null));
                svr.Stop();
                // A zero linger makes the close at the end of the using block reset the connection
                // instead of closing it gracefully.
                first.Client.LingerState = new LingerOption(true, 0);
            }
            svr.Start();
            peer = null;
            TcpClient leaving = new TcpClient("127.0.0.1", port);
            Assert.True(TestUtil.WaitFor(() => peer != null));
            // An accepted connection is reported as the combined flags Connected | Accept.
            Assert.Equal(NetState.Connected | NetState.Accept, seen.Last());
            Assert.Equal(1, svr.SessionCount);

            // The client leaves while a large send to it is pending.
            svr.Send(peer, new byte[8 << 20]);
            leaving.Close();
            Assert.True(TestUtil.WaitFor(() => svr.SendEnded));
            // The client closing mid-send must not surface as an exception from ending the send.
            Assert.Null(svr.SendError);
            Assert.True(TestUtil.WaitFor(() => svr.SessionCount == 0));
            svr.Stop();
        }

        [Fact]
        public void PackedMessagesAreDeliveredWholeOnceInOrder()
        {
            int port = TestUtil.FreePort();
            var received = new List<byte[]>();
            TCPSocket server = new TCPSocket();
            server.Init("127.0.0.1", port, true, true);
            server.DataReceived += (iep, data) => { lock (received) received.Add(data); };
            server.Active = true;

            var framed = new List<byte>();
            new DatagramPack().Pack(new List<byte>(Encoding.ASCII.GetBytes("hello world")), ref framed);
            using (TcpClient raw = new TcpClient("127.0.0.1", port))
            {
                NetworkStream s = raw.GetStream();
                // The frame is written as 7 bytes, then the rest after a pause, so the server
                // receives it in two parts and must hold the first until the frame is complete.
                s.Write(framed.ToArray(), 0, 7);
                s.Flush();
                System.Threading.Thread.Sleep(200);
                s.Write(framed.ToArray(), 7, framed.Count - 7);
                Assert.True(TestUtil.WaitFor(() => received.Count > 0));
                Thread.Sleep(200);
                // Exactly one message confirms the partial first part was not delivered on its
                // own.
                Assert.Single(received);
                Assert.Equal("hello world", Encoding.ASCII.GetString(received[0]));

                // Several messages in one reception are each delivered whole, once, in order.
                var three = new List<byte>();
                for (int n = 1; n <= 3; n++)
                {
                    var one = new List<byte>();
                    // Message n is n * 1000 bytes all equal to n: 1000 ones, 2000 twos and 3000
                    // threes, all sent in one write.
                    new DatagramPack().Pack(Enumerable.Repeat((byte)n, n * 1000).ToList(), ref one);
                    three.AddRange(one);
                }
                s.Write(three.ToArray(), 0, three.Count);
                Assert.True(TestUtil.WaitFor(() => received.Count >= 4));
                Thread.Sleep(200);
                Assert.Equal(new[] { 1000, 2000, 3000 }, received.Skip(1).Select(m => m.Length));
                Assert.Equal(new byte[] { 1, 2, 3 }, received.Skip(1).Select(m => m[0]));
                Assert.All(received.Skip(1), m => Assert.All(m, b => Assert.Equal(m[0], b)));
            }

            // A packed client sends a frame that the packed server unpacks.
            TCPSocket client = new TCPSocket();
            client.Init("127.0.0.1", port, false, true);
            client.Active = true;
            client.Send("127.0.0.1", port, Encoding.ASCII.GetBytes("second"));
            // Index 4 follows the one message and the three messages received earlier.
            Assert.True(TestUtil.WaitFor(() => received.Count == 5));
            Assert.Equal("second", Encoding.ASCII.GetString(received[4]));
            client.Active = false;
            server.Active = false;
        }

        [Fact]
        public void DatagramPackKeepsIncompleteFrame()
        {
            var framed = new List<byte>();
            new DatagramPack().Pack(new List<byte> { 1, 2, 3 }, ref framed);
            // Six bytes is less than the whole frame, so UnPack returns false and leaves all six
            // bytes in the buffer.
            var buffer = framed.Take(6).ToList();
            var msg = new List<byte>();
            Assert.False(new DatagramPack().UnPack(ref buffer, ref msg));
            Assert.Equal(6, buffer.Count);
            buffer.AddRange(framed.Skip(6));
            // An extra byte after the complete frame must stay in the buffer, so UnPack removes
            // exactly one frame; a new DatagramPack is used each time, so the pending bytes are
            // carried by the buffer alone.
            buffer.Add(0xA5);
            Assert.True(new DatagramPack().UnPack(ref buffer, ref msg));
            Assert.Equal(new byte[] { 1, 2, 3 }, msg.ToArray());
            Assert.Equal(new byte[] { 0xA5 }, buffer.ToArray());
        }

        [Fact]
        public void UdpSocketsExchangeDatagramsWithSender()
        {
            int portA = TestUtil.FreePort(), portB = TestUtil.FreePort();
            UDPSocket a = new UDPSocket(), b = new UDPSocket();
            a.Init("127.0.0.1", portA, true, false);
            b.Init("127.0.0.1", portB, true, false);
            IPEndPoint from = null; byte[] got = null;
            b.DataReceived += (iep, data) => { from = iep; got = data; };
            a.Active = true; b.Active = true;
            Assert.True(a.Active && b.Active);
            a.Send("127.0.0.1", portB, Encoding.ASCII.GetBytes("udp"));
            Assert.True(TestUtil.WaitFor(() => got != null));
            Assert.Equal("udp", Encoding.ASCII.GetString(got));
            // The datagram comes from a's bound port, and b reports that port as the sender.
            Assert.Equal(portA, from.Port);
            a.Active = false; b.Active = false;
        }

        [Fact]
        public void NetworkExampleExchangesLines()
        {
            // Runs NetworkExample.exe from the test output folder inside this AppDomain with the
            // port as its only argument and expects exit code 0.
            string exe = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "NetworkExample.exe");
            int port = TestUtil.FreePort();
            while (port > 65000) port = TestUtil.FreePort();
            Assert.Equal(0, System.AppDomain.CurrentDomain.ExecuteAssembly(exe, new[] { port.ToString() }));
        }
    }
}
