/*
 * Checks the reader link: the settings dialog, connecting over network, serial and USB, and frame
 * building and parsing for the passive, active and Phychips protocols. Several tests start a stub
 * reader process through StandIn, and sometimes socat ptys bridged to it, then drive the static
 * ReaderWriteClass through IniSettings. Each test gets its own temporary ini file, and Dispose
 * disconnects and restores the old file name, because ReaderWriteClass and IniSettings are static
 * and outlive a test. UI tests call Pump, not WaitFor, so WinForms timers and handlers run on the
 * test thread while it waits.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SOLRINIX.Bases;
using SOLRINIX.Device;
using SOLRINIX.Device.Reader;
using SOLRINIX.Device.Reader.Active;
using SOLRINIX.Device.Reader.Passive;
using SOLRINIX.Device.Reader.Phychips;
using SOLRINIX.Stubs;
using Xunit;
using CardFormat = SOLRINIX.Bases.IniSettings.CardFormat;

namespace SOLRINIX.Tests
{
    public class ReaderTests : IDisposable
    {
        /// <summary>The stand-in reader (stubs/ReaderStub) on a free port, and socat ptys linked to it.</summary>
        sealed class StandIn : IDisposable
        {
            /// <summary>
            /// FreePort only finds a port that is free at that moment; the stub binds it
            /// afterwards.
            /// </summary>
            public readonly int Port = TestUtil.FreePort();
            readonly List<Process> procs = new List<Process>();
            readonly List<string> links = new List<string>();

            public StandIn(string mode, string version = "V1.00", int address = 1)
            {
                // The stub gets port, mode, version and address as one space-separated argument
                // string; StartStub blocks until the stub prints its first output line.
                procs.Add(TestUtil.StartStub("ReaderStub.exe", Port + " " + mode + " " + version + " " + address));
            }

            /// <summary>
            /// Starts socat with a raw, non-echoing pty at the given path, bridged to the stub's
            /// TCP port, and waits up to 5 s for the link file so a later open does not race it; it
            /// returns the path so callers can assign it directly.
            /// </summary>
            public string Pty(string link)
            {
                procs.Add(TestUtil.Start("socat", "pty,link=" + link + ",raw,echo=0 tcp:127.0.0.1:" + Port));
                links.Add(link);
                Assert.True(TestUtil.WaitFor(() => File.Exists(link)));
                return link;
            }

            public void Dispose()
            {
                // Kill errors are swallowed, e.g. for a process that has already exited; processes
                // are stopped before their links are deleted.
                foreach (Process p in procs) { try { p.Kill(); p.WaitForExit(2000); } catch (Exception) { } }
                foreach (string link in links) File.Delete(link);
            }
        }

        /// <summary>
        /// Captured before the constructor swaps in a temp file, so Dispose can put it back.
        /// </summary>
        readonly string oldIni = IniSettings.FileName;

        public ReaderTests()
        {
            IniSettings.FileName = Path.GetTempFileName();
        }

        public void Dispose()
        {
            // Disconnecting first means no open link carries over into the next test.
            ReaderWriteClass.DisConnect();
            File.Delete(IniSettings.FileName);
            IniSettings.FileName = oldIni;
        }

        /// <summary>
        /// Reads a private instance field by reflection; a wrong name makes GetField return null
        /// and the call throw, and a wrong T makes the cast throw.
        /// </summary>
        static T F<T>(object o, string name)
        {
            return (T)o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        static bool Pump(Func<bool> condition, int ms = 5000)
        {
            // DoEvents runs on every 20 ms poll, so Forms timers, such as the message-box closer,
            // and control updates progress while waiting.
            return TestUtil.WaitFor(() => { Application.DoEvents(); return condition(); }, ms);
        }

        static bool ConnectNet(int port)
        {
            IniSettings.Communication = IniSettings.CommType.Net;
            IniSettings.IP = "127.0.0.1";
            IniSettings.IPPort = port;
            // Init runs before Connect so the link is built from the settings just stored.
            ReaderWriteClass.Init();
            return ReaderWriteClass.Connect();
        }

        /// <summary>A protocol object on its own network link, with the raw bytes and the parsed frames it gets.</summary>
        static ADNet Link(ADRcp rcp, int port, List<byte> raw, List<ProtocolStruct> frames)
        {
            ADNet net = new ADNet();
            // Handlers are attached before Connect so no early bytes or frames are missed; both
            // lists are locked while handlers add to them.
            net.ByteReceived += (s, e) => { lock (raw) raw.AddRange(e.Data); };
            rcp.RxRspParsed += (s, e) => { lock (frames) frames.Add(e.Protocol); };
            rcp.Sio = net;
            net.Connect("127.0.0.1", port);
            return net;
        }

        [Fact]
        public void SettingsDialogShowsStoredLinkAndOkStoresIt()
        {
            IniSettings.Communication = IniSettings.CommType.Serial;
            IniSettings.BaudRate = 115200;
            IniSettings.IPPort = 47000;
            using (var dlg = new ReaderWriteSettings())
            {
                dlg.Show();
                Panel serial = F<Panel>(dlg, "pnlSerialBody"), net = F<Panel>(dlg, "pnlNetBody");
                Assert.True(F<RadioButton>(dlg, "rdbSerial").Checked);
                Assert.Equal("115200", F<ComboBox>(dlg, "cmbBaudRate").Text);
                Assert.True(serial.Enabled && !net.Enabled);
                // Choosing USB disables both the serial and network panels.
                F<RadioButton>(dlg, "rdbUsb").Checked = true;
                Assert.False(serial.Enabled || net.Enabled);
                F<RadioButton>(dlg, "rdbNet").Checked = true;
                Assert.True(net.Enabled && !serial.Enabled);
                F<TextBox>(dlg, "txtIP").Text = "127.0.0.1";
                F<TextBox>(dlg, "txtIPPort").Text = "47001";
                F<Button>(dlg, "btnOK").PerformClick();
                Assert.Equal(DialogResult.OK, dlg.DialogResult);
            }
            // Choosing the network option and pressing OK stores CommType.Socket, and puts the
            // typed port in HostPort rather than IPPort.
            Assert.Equal(IniSettings.CommType.Socket, IniSettings.Communication);
            Assert.Equal(47001, IniSettings.HostPort);
            IniSettings.IPPort = 1;
            // Setting IPPort to 1 writes "IPPort=1" to the ini, and the text edit changes it to
            // 47002. The second dialog can only show 47002 if it reads the stored value from the
            // file.
            File.WriteAllText(IniSettings.FileName, File.ReadAllText(IniSettings.FileName).Replace("IPPort=1", "IPPort=47002"));
            using (var dlg = new ReaderWriteSettings())
            {
                dlg.Show();
                Assert.True(F<RadioButton>(dlg, "rdbNet").Checked);
                Assert.Equal("47002", F<TextBox>(dlg, "txtIPPort").Text);
            }
        }

        [Fact]
        public void ConnectOverNetworkLearnsTheReaderAndItsProtocol()
        {
            // The stub answers as mode P with version V2.07 at address 42. Connect must read all
            // three, and the mode picks the protocol class: P gives PassiveRcp, A gives ActiveRcp,
            // R gives PhychipsRcp.
            using (var p = new StandIn("P", "V2.07", 42))
            {
                Assert.True(ConnectNet(p.Port));
                Assert.Equal("P", ReaderWriteClass.Mode);
                Assert.IsType<PassiveRcp>(ReaderWriteClass.mADRcp);
                Assert.Equal("V2.07", ReaderWriteClass.mADRcp.Version);
                Assert.Equal(42, ReaderWriteClass.mADRcp.Address);
                ReaderWriteClass.DisConnect();
                Assert.False(ReaderWriteClass.mADSio.bConnected);
            }
            using (var a = new StandIn("A"))
            {
                Assert.True(ConnectNet(a.Port));
                Assert.IsType<ActiveRcp>(ReaderWriteClass.mADRcp);
            }
            using (var r = new StandIn("R"))
            {
                Assert.True(ConnectNet(r.Port));
                Assert.IsType<PhychipsRcp>(ReaderWriteClass.mADRcp);
            }
            // Nothing listens on a fresh free port, so Connect must return false.
            Assert.False(ConnectNet(TestUtil.FreePort()));
        }

        [Fact]
        public void ConnectOverSerialAndUsb()
        {
            PtySerial.Allow();
            using (var s = new StandIn("A", "V3.10"))
            {
                IniSettings.Communication = IniSettings.CommType.Serial;
                // The pty name includes the stub's port, so parallel runs do not share a path.
                IniSettings.PortName = s.Pty("/tmp/reader-" + s.Port);
                IniSettings.BaudRate = 115200;
                ReaderWriteClass.Init();
                Assert.True(ReaderWriteClass.Connect());
                Assert.IsType<ActiveRcp>(ReaderWriteClass.mADRcp);
                Assert.Equal("V3.10", ReaderWriteClass.mADRcp.Version);
                ReaderWriteClass.DisConnect();
                Assert.False(ReaderWriteClass.mADSio.bConnected);

                // A second pty to the same stub is placed at /dev/ttyUSB9. Init is not called
                // again, yet Connect with CommType.USB and an empty PortName must reach it through
                // an ADUsb link.
                s.Pty("/dev/ttyUSB9");
                IniSettings.Communication = IniSettings.CommType.USB;
                IniSettings.PortName = "";
                Assert.True(ReaderWriteClass.Connect());
                Assert.IsType<ADUsb>(ReaderWriteClass.mADSio);
                Assert.Equal("V3.10", ReaderWriteClass.mADRcp.Version);
                ReaderWriteClass.DisConnect();
            }
            IniSettings.Communication = IniSettings.CommType.Serial;
            IniSettings.PortName = "/tmp/no-such-reader";
            // A port path that does not exist must make Connect return false.
            Assert.False(ReaderWriteClass.Connect());
        }

        [Fact]
        public void ConnectOverSerialGivesUpWhenTheReaderNeverAnswers()
        {
            PtySerial.Allow();
            // This listener never accepts or writes. socat's TCP connect still completes, so the
            // pty opens but no reply ever comes back.
            var silent = new TcpListener(IPAddress.Loopback, 0);
            silent.Start();
            int port = ((IPEndPoint)silent.LocalEndpoint).Port;
            string link = "/tmp/reader-silent-" + port;
            Process socat = TestUtil.Start("socat", "pty,link=" + link + ",raw,echo=0 tcp:127.0.0.1:" + port);
            // ends a Connect that would otherwise never return
            var stop = new System.Threading.Timer(s => ReaderWriteClass.DisConnect(), null, 8000, Timeout.Infinite);
            try
            {
                Assert.True(TestUtil.WaitFor(() => File.Exists(link)));
                IniSettings.Communication = IniSettings.CommType.Serial;
                IniSettings.PortName = link;
                IniSettings.BaudRate = 115200;
                ReaderWriteClass.Init();
                Stopwatch watch = Stopwatch.StartNew();
                Assert.False(ReaderWriteClass.Connect());
                // Connect must give up by itself within 6 s, well before the 8 s timer would force
                // DisConnect.
                Assert.InRange(watch.ElapsedMilliseconds, 0, 6000);
            }
            finally
            {
                // The timer is disposed first so its DisConnect cannot fire later, during another
                // test.
                stop.Dispose();
                socat.Kill();
                socat.WaitForExit(2000);
                File.Delete(link);
                silent.Stop();
            }
        }

        [Fact]
        public void VehicleNumberControlWritesReadsAndLocks()
        {
            using (var p = new StandIn("P"))
            using (var form = new Form())
            {
                Assert.True(ConnectNet(p.Port));
                var ctl = new PassiveWriteControl();
                form.Controls.Add(ctl);
                form.Show();
                // The cast holds because mode P makes Connect create a PassiveRcp.
                ctl.ADRcp = (PassiveRcp)ReaderWriteClass.mADRcp;
                int replies = 0;
                // The control is fed replies only through this handler, which also counts them so
                // the last case can prove nothing was sent.
                EventHandler<ProtocolEventArg> feed = (s, e) => { replies++; ctl.ParseRsp(e.Protocol); };
                ReaderWriteClass.RxRspEventReceived += feed;
                Label status = F<Label>(ctl, "lblWriteVehicleSymbol");
                TextBox old = F<TextBox>(ctl, "txtOldVehicleNo");
                var texts = new List<string>();
                status.TextChanged += (s, e) => texts.Add(status.Text);
                var boxes = new List<string>();
                // A Forms timer ticks during Pump's DoEvents. It records each open message box's
                // text from its private field and closes the box, so a modal box cannot stall the
                // test.
                var closer = new System.Windows.Forms.Timer { Interval = 50 };
                closer.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
                    {
                        boxes.Add(F<string>(box, "msgbox_text"));
                        box.Close();
                    }
                };
                closer.Start();
                try
                {
                    IniSettings.CardType = CardFormat.ASCII;
                    ctl.SetCardNo("AB-12");
                    ctl.PassOnKeys(ctl, new KeyEventArgs(Keys.F12));
                    // After an ASCII write via F12, the old-number box must show the number that
                    // was written, and the status label must have passed through the expected
                    // success text.
                    Assert.True(Pump(() => old.Text == "AB-12"));
                    Assert.Contains("写号码成功!", texts);

                    IniSettings.CardType = CardFormat.BCD;
                    ctl.SetCardNo("12345678");
                    F<Button>(ctl, "btnWriteVehicleNo").PerformClick();
                    Assert.True(Pump(() => old.Text == "12345678"));
                    // Clearing the box first means that after F9 the number can only have come
                    // from a fresh read.
                    old.Text = "";
                    ctl.PassOnKeys(ctl, new KeyEventArgs(Keys.F9));
                    Assert.True(Pump(() => old.Text == "12345678" && status.Text == "读号码成功!"));

                    ctl.PassOnKeys(ctl, new KeyEventArgs(Keys.F8));
                    Assert.True(Pump(() => boxes.Contains("加密成功!")));

                    // "12A4" holds a letter, which BCD cannot encode. The format error box must
                    // appear, and after a further 300 ms of pumping the reply count must be
                    // unchanged, so no command reached the reader.
                    int before = replies;
                    ctl.SetCardNo("12A4");
                    ctl.PassOnKeys(ctl, new KeyEventArgs(Keys.F12));
                    Assert.True(Pump(() => boxes.Contains("号码格式错误!")));
                    Pump(() => false, 300);
                    Assert.Equal(before, replies);
                }
                finally
                {
                    closer.Stop();
                    // The event is static, so the handler must be removed or it would keep firing
                    // into later tests.
                    ReaderWriteClass.RxRspEventReceived -= feed;
                }
            }
        }

        [Fact]
        public void ProtocolCommandsGoOutAsBuiltAndCardRepliesParse()
        {
            using (var p = new StandIn("P"))
            using (var a = new StandIn("A"))
            {
                var raw = new List<byte>();
                var frames = new List<ProtocolStruct>();
                var passive = new PassiveRcp();
                ADNet pnet = Link(passive, p.Port, raw, frames);
                Assert.True(PassiveCommand.SetConfig(passive, new byte[] { 5, 6, 7 }));
                Assert.True(PassiveCommand.GetConfig(passive));
                Assert.True(PassiveCommand.Identify6CMult(passive));
                // One parsed frame per command, in send order. The second frame, the GetConfig
                // reply, must carry back the three bytes SetConfig sent, and the third must have
                // code 0x11.
                Assert.True(TestUtil.WaitFor(() => frames.Count == 3));
                Assert.Equal(new byte[] { 5, 6, 7 }, frames[1].Payload.Take(frames[1].Length));
                Assert.Equal(0x11, frames[2].Code);
                var cards = new List<CardParameters>();
                // InputManage takes the raw bytes by reference and fills the card list; byte 11 of
                // the three cards from the multi-tag reply must be 1, 2 and 3.
                Assert.True(PDataManage.InputManage(ref raw, ref cards));
                Assert.Equal(new byte[] { 1, 2, 3 }, cards.Select(c => c.DataBytes[11]));
                pnet.DisConnect();

                raw.Clear();
                frames.Clear();
                var active = new ActiveRcp();
                ADNet anet = Link(active, a.Port, raw, frames);
                Assert.True(ActiveCommand.SetSenior(active, new byte[] { 8, 9 }));
                Assert.True(ActiveCommand.GetSenior(active));
                Assert.True(TestUtil.WaitFor(() => frames.Count == 2));
                Assert.Equal(new byte[] { 8, 9 }, frames[1].Payload.Take(frames[1].Length));
                // Raw bytes from the two senior-parameter replies are cleared so only card replies
                // are left to parse.
                raw.Clear();
                Assert.True(ActiveCommand.GetCardSingle(active));
                Assert.True(ActiveCommand.GetCardMult(active, 10));
                // The frame count keeps running from 2, so 4 means both card reads were answered.
                Assert.True(TestUtil.WaitFor(() => frames.Count == 4));
                Assert.True(ADataManage.InputManage(ref raw, ref cards));
                Assert.Equal(new byte[] { 1, 1, 2, 3 }, cards.Select(c => c.DataBytes[3]));
                // The first argument, 0x0203, follows the 0x7C start byte low byte first: 0x03,
                // then 0x02.
                Assert.Equal(new byte[] { 0x7C, 0x03, 0x02 }, active.BuildCmdPacketByte(0x0203, 0x22, 0xB5, null).Take(3));
                anet.DisConnect();
            }
        }

        [Fact]
        public void PhychipsRcpDropsPacketWithWrongXor()
        {
            var rcp = new PhychipsRcp();
            var codes = new List<byte>();
            rcp.RxRspParsed += (s, e) => codes.Add(e.Protocol.Code);
            byte[] good = { 0xCC, 1, 0, 0x82, 0, 1, 0x41, 0 };
            // The XOR covers the first seven bytes: start byte, address, code 0x82, type, length 1
            // and payload 0x41.
            good[7] = ByteBuilder.XOR(good, 0, 7);
            byte[] bad = (byte[])good.Clone();
            // The code is changed after the XOR was computed, so this copy fails the check. Only
            // 0x82 may come out, and the bad packet must not block the good one after it.
            bad[3] = 0x83;
            rcp.DealPacketByte(new ByteEventArg(bad));
            rcp.DealPacketByte(new ByteEventArg(good));
            Assert.Equal(new byte[] { 0x82 }, codes);
        }

        /// <summary>CC, address 1, code, type, length, payload, XOR.</summary>
        static byte[] Reply(byte code, byte type, params byte[] payload)
        {
            var bytes = new List<byte> { 0xCC, 1, 0, code, type, (byte)payload.Length };
            bytes.AddRange(payload);
            // The XOR is taken over every byte built so far and appended last.
            bytes.Add(ByteBuilder.XOR(bytes.ToArray(), 0, bytes.Count));
            return bytes.ToArray();
        }

        [Fact]
        public void DataManagersRemoveEachFrameByItsOwnParse()
        {
            // passive: a multi-tag reply with no tags (a bare header) between two tag replies
            var passiveTags = new List<byte>();
            var passive = new PDataManage();
            passive.CommandReceived += (s, e) => passiveTags.Add(e.Command.DataBytes[2]);
            // The bare header is six bytes with length 0 and no XOR byte. Byte 2 of each tag's
            // data is the last payload byte, so the expected 1 and 2 show the header neither
            // became a tag nor swallowed the second reply.
            var input = Reply(0x10, 0, 1, 0xE2, 1).Concat(new byte[] { 0xCC, 1, 0, 0x11, 0, 0 }).Concat(Reply(0x10, 0, 1, 0xE2, 2)).ToList();
            passive.InputReceived(ref input);
            Assert.Equal(new byte[] { 1, 2 }, passiveTags);

            // active: a card reply, then an information reply whose end arrives with the next card reply
            var activeCards = new List<byte>();
            var active = new ADataManage();
            active.CommandReceived += (s, e) => activeCards.Add(e.Command.DataBytes[4]);
            byte[] info = Reply(0xB0, 0, 1, 2, 3, 4, 5, 6, 7, 8);
            // The information reply is 15 bytes: six header bytes, eight payload bytes and the
            // XOR. Only its first eight bytes go in with the first card.
            input = Reply(0xB2, 0, 4, 0, 0, 1, 1).Concat(info.Take(8)).ToList();
            active.InputReceived(ref input);
            // The second list starts with the information reply's last seven bytes, not a frame
            // start, and then carries the second card.
            input = info.Skip(8).Concat(Reply(0xB2, 0, 4, 0, 0, 1, 2)).ToList();
            active.InputReceived(ref input);
            Assert.Equal(new byte[] { 1, 2 }, activeCards);
        }

        [Fact]
        public void PassiveParametersKeepHighLevelTrigger()
        {
            var got = new PBasicParameters();
            // A trigger of 1 must survive the trip through ToArray and AddRange, and AddRange must
            // report success.
            Assert.True(got.AddRange(new PBasicParameters { Trigger = 1 }.ToArray()));
            Assert.Equal(1, got.Trigger);
        }

        [Fact]
        public void SendDataSendsOnlyWhileConnected()
        {
            using (var p = new StandIn("P"))
            {
                Assert.True(ConnectNet(p.Port));
                int tags = 0;
                EventHandler<ProtocolEventArg> count = (s, e) => { if (e.Protocol.Code == 0x10) tags++; };
                ReaderWriteClass.RxRspEventReceived += count;
                // Identify6C replies with code 0x10, which is what the counter counts.
                ReaderWriteClass.SendData(PassiveRcp.Identify6C(0xFFFF));
                Assert.True(TestUtil.WaitFor(() => tags == 1));
                ReaderWriteClass.DisConnect();
                ReaderWriteClass.SendData(PassiveRcp.Identify6C(0xFFFF));
                // The 300 ms pause gives any reply to the second send time to arrive, so a count
                // of 1 proves it was not sent.
                Thread.Sleep(300);
                ReaderWriteClass.RxRspEventReceived -= count;
                Assert.Equal(1, tags);
            }
        }

        [Fact]
        public void VehicleNumberCodesRejectWhatTheCardTypeCannotHold()
        {
            Assert.Null(ConvertData.SetDataToNo(CardFormat.ASCII, ""));
            Assert.Null(ConvertData.SetDataToNo(CardFormat.ASCII, "123456789"));
            // Empty input, nine characters and non-ASCII characters must each give null for the
            // ASCII format.
            Assert.Null(ConvertData.SetDataToNo(CardFormat.ASCII, "粤A123"));
            Assert.Null(ConvertData.GetNoForData(CardFormat.ASCII, new byte[13], 1, 13));
            Assert.Null(ConvertData.GetNoForData(CardFormat.BCD, new byte[13], 1, 13));
            // BCD packs two digits per byte and pads an odd count with an F nibble: "123" becomes
            // 0x12, then 0x3F, then 0, and reading it back returns "123".
            byte[] odd = ConvertData.SetDataToNo(CardFormat.BCD, "123");
            Assert.Equal(new byte[] { 0x12, 0x3F, 0 }, odd.Take(3));
            Assert.Equal("123", ConvertData.GetNoForData(CardFormat.BCD, odd, 0, odd.Length));
        }
    }
}
