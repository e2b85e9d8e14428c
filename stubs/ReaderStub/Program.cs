/*
 * Stand-in for the UHF RFID reader (passive "P", active "A" or Phychips "R" mode) that the reader
 * part talks to. It serves the reader's frames on 127.0.0.1 at the port given; the serial and USB
 * links reach it through a pty that socat links to that port. Reader.cs holds the frames it answers,
 * Reader.Comm.cs those of the Comm classes (mode P20, and --report MS for unasked card reports).
 *
 *   mono ReaderStub.exe PORT [MODE [VERSION [ADDRESS]]] [--report MS]      e.g. ReaderStub.exe 47100 P V1.00 1
 *   socat pty,link=/tmp/reader0,raw,echo=0 tcp:127.0.0.1:47100
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ReaderStub
{
    class Program
    {
        static void Main(string[] args)
        {
            args = Reader.Options(args);
            if (args.Length < 1)
            {
                Console.WriteLine("usage: ReaderStub.exe PORT [MODE P|A|R [VERSION [ADDRESS]]]");
                return;
            }
            int port = int.Parse(args[0]);
            Reader reader = new Reader(args.Length > 1 ? args[1] : "P", args.Length > 2 ? args[2] : "V1.00",
                args.Length > 3 ? int.Parse(args[3]) : 1);
            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Console.WriteLine("ReaderStub mode {0} version {1} address {2} on 127.0.0.1:{3}", reader.Mode, reader.Version, reader.Address, port);
            while (true)
            {
                TcpClient client = listener.AcceptTcpClient();
                Thread thread = new Thread(() => Serve(reader, client));
                thread.IsBackground = true;
                thread.Start();
            }
        }

        /// <summary>
        /// One connection: bytes in, complete frames to the reader, its replies back.
        /// </summary>
        static void Serve(Reader reader, TcpClient client)
        {
            List<byte> buffer = new List<byte>();
            byte[] data = new byte[4096];
            try
            {
                NetworkStream stream = client.GetStream();
                reader.StartReports(stream);
                int n;
                while ((n = stream.Read(data, 0, data.Length)) > 0)
                {
                    for (int i = 0; i < n; i++) buffer.Add(data[i]);
                    foreach (byte[] reply in reader.CommInput(buffer))
                    {
                        lock (stream) stream.Write(reply, 0, reply.Length);
                    }
                }
            }
            catch (Exception)
            {
            }
            client.Close();
        }
    }
}
