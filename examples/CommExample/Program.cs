/*
 * Example: the reader's Comm layer. Connects AComm (A20), P20 PComm and P30 PComm each to a stand-in
 * reader, makes a few calls and waits for the cards it reports unasked. The arguments are the stand-ins'
 * TCP ports on 127.0.0.1: CommExample.exe A20_PORT P20_PORT P30_PORT
 */
using System;
using System.Collections.Generic;
using System.Threading;
using SOLRINIX.Device;
using SOLRINIX.Device.Reader;
using SOLRINIX.Device.Reader.Comm;
using SOLRINIX.Device.Reader.Comm.A20;
using P20 = SOLRINIX.Device.Reader.Comm.P20;
using P30 = SOLRINIX.Device.Reader.Comm.P30;

namespace CommExample
{
    class Program
    {
        static void Connect(CommBase comm, string port)
        {
            // int.Parse throws FormatException on a non-numeric port argument. The line prints
            // whatever Connect returns.
            Console.WriteLine("{0} connect {1}: {2}", comm.GetType().FullName, port, comm.Connect("127.0.0.1", int.Parse(port)));
        }

        static string Hex(byte[] data)
        {
            // A null result prints "-", so a read that left its output unset still gives a line.
            return data == null ? "-" : ByteBuilder.ByteArrayToHexString(data);
        }

        static void Main(string[] args)
        {
            // With fewer than three ports it prints usage and connects to nothing.
            if (args.Length < 3)
            {
                Console.WriteLine("usage: CommExample.exe A20_PORT P20_PORT P30_PORT");
                return;
            }
            AComm a = new AComm();
            Connect(a, args[0]);
            // C# evaluates arguments left to right, so Version and Address are read after
            // GetInfomation has run.
            Console.WriteLine("GetInfomation {0}: {1} address {2}", a.GetInfomation(), a.ReadInformation.Version, a.Address);
            TcpipParameters tcp = new TcpipParameters();
            // tcp is evaluated after GetTcpip(ref tcp), so the printed value is what the call left
            // in it.
            Console.WriteLine("GetTcpip {0}: {1}", a.GetTcpip(ref tcp), tcp);
            List<CardParameters> cards = new List<CardParameters>();
            Console.WriteLine("GetCardMult {0}: {1} cards", a.GetCardMult(ref cards, 8), cards.Count);
            byte[] data = null;
            // This writes first, then reads into data. Hex(data) shows the read's result, or "-"
            // if data stays null.
            Console.WriteLine("SetCardUser {0}, GetCardUser {1}: {2}", a.SetCardUser(0, 2, new byte[] { 0x12, 0x34 }), a.GetCardUser(ref data, 0, 2), Hex(data));
            // The handler is attached only now, so only cards reported during the sleep are
            // printed. e.Cards[0] needs at least one card in the list.
            a.CardsReceived += (s, e) => Console.WriteLine("A20 unasked: {0} cards, first {1}", e.Cards.Count, Hex(e.Cards[0].DataBytes));
            // This gives the reader 1.5 seconds to report cards unasked before disconnecting.
            Thread.Sleep(1500);
            a.DisConnect();

            P20.PComm p = new P20.PComm();
            Connect(p, args[1]);
            Console.WriteLine("GetInfomation {0}: {1} address {2}", p.GetInfomation(), p.ReadInformation.Version, p.Address);
            CardParameters card = null;
            // A card left null prints "-".
            Console.WriteLine("Identify6C {0}: {1}", p.Identify6C(ref card), Hex(card == null ? null : card.DataBytes));
            Console.WriteLine("Write6C {0}, Read6C {1}: {2}", p.Write6C(3, 0, 2, new byte[] { 0x56, 0x78 }), p.Read6C(ref data, 3, 0, 2), Hex(data));
            p.CardReceived += (s, e) => Console.WriteLine("P20 unasked: {0}", Hex(e.Card.DataBytes));
            Thread.Sleep(1500);
            p.DisConnect();

            P30.PComm q = new P30.PComm();
            Connect(q, args[2]);
            Console.WriteLine("GetInfomation {0}: {1} address {2}", q.GetInfomation(), q.ReadInformation.Version, q.Address);
            PBasicParameters config = new PBasicParameters();
            Console.WriteLine("GetConfig {0}: {1}", q.GetConfig(ref config), Hex(config.ToArray()));
            // The same cards list from the A20 part is passed by ref again.
            Console.WriteLine("GetEPCMultCard {0}: {1} cards", q.GetEPCMultCard(ref cards), cards.Count);
            DateTime time = DateTime.MinValue;
            // time keeps DateTime.MinValue unless GetTime assigns it. SetTime runs first, with the
            // local clock.
            Console.WriteLine("SetTime {0}, GetTime {1}: {2}", q.SetTime(DateTime.Now), q.GetTime(ref time), time);
            q.CardsReceived += (s, e) => Console.WriteLine("P30 unasked: {0} cards", e.Cards.Count);
            Thread.Sleep(1500);
            q.DisConnect();
        }
    }
}
