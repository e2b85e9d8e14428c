using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using NetConfig;
using SOLRINIX.Bases;
using SOLRINIX.Network;
using Xunit;

namespace SOLRINIX.Tests
{
    /// <summary>frmMain as NetConfig builds it, against the stand-in module (stubs/NetModule) playing two modules.</summary>
    public class NetConfigTests : IDisposable
    {
        Process stub;
        frmMain form;
        string iniFile = IniSettings.FileName;

        public NetConfigTests()
        {
            IniSettings.FileName = Path.GetTempFileName();
            form = new frmMain();
            NetBroadcast.Address = "127.255.255.255";
            NetBroadcast.Port = TestUtil.FreePort();
            stub = TestUtil.StartStub("NetModule.exe", NetBroadcast.Port + " 127.0.0.11,5E45A26C3001,AD-WIFI 127.0.0.12,5E45A26C3002,AD-NET-DEV");
        }

        public void Dispose()
        {
            form.Close();
            form.Dispose();
            stub.Kill();
            stub.WaitForExit();
            File.Delete(IniSettings.FileName);
            IniSettings.FileName = iniFile;
            IniSettings.LoadLanguage();
        }

        T Get<T>(string name)
        {
            return (T)typeof(frmMain).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        string Text(string name)
        {
            return Get<Control>(name).Text;
        }

        ListView List
        {
            get { return Get<ListView>("listView_Dev"); }
        }

        static bool Until(Func<bool> condition, int ms = 5000)
        {
            DateTime end = DateTime.Now.AddMilliseconds(ms);
            while (!condition())
            {
                if (DateTime.Now > end) return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }

        void Key(Keys key)
        {
            form.PassOnKeys(form, new KeyEventArgs(key));
        }

        void Search()
        {
            Key(Keys.F1);
            Assert.True(Until(() => List.Items.Count == 2));
        }

        void SearchAndGet()
        {
            form.Show();
            Search();
            Key(Keys.F2);
            Assert.True(Until(() => Text("txtRes").StartsWith("Get OK!")));
        }

        [Fact]
        public void StartShowsLabelsFromTheChinesePack()
        {
            File.WriteAllText(IniSettings.FileName, "[Language]\nLanguage=Chinese\n");
            form.Show();
            Application.DoEvents();
            Assert.Equal("网络模块配置软件", form.Text);
            Assert.Equal("搜索(F1)", Text("btnBroadcast"));
            Assert.Equal("设备名称", Text("lblDevName"));
        }

        [Fact]
        public void SearchListsEachModuleOnceAndSelectsTheFirst()
        {
            form.Show();
            Search();
            Get<Button>("btnBroadcast").PerformClick();
            Assert.True(Until(() => List.Items.Count == 2));
            Until(() => false, 300);
            Assert.Equal(new[] { "Y", "127.0.0.11", "AD-WIFI", "5E45A26C3001" }, List.Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Assert.Equal(new[] { "N", "127.0.0.12", "AD-NET-DEV", "5E45A26C3002" }, List.Items[1].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text));
            Assert.True(List.Items[0].Selected);
        }

        [Fact]
        public void GetShowsTheModuleSettings()
        {
            SearchAndGet();
            Assert.Contains("IpAddr: 127.0.0.11 IpPort: 49152", Text("txtRes"));
            Assert.Contains("MacAddr: 5E 45 A2 6C 30 01", Text("txtRes"));
            Assert.Contains("DevName: AD-WIFI", Text("txtRes"));
            Assert.Equal("127.0.0.11", Text("txtIP"));
            Assert.Equal("255.255.255.0", Text("txtNetMask"));
            Assert.Equal("5E45A26C3001", Text("txtMac"));
            Assert.Equal("AD-WIFI", Text("txtDevName"));
            Assert.Equal("240", Text("txtTcpto"));
            Assert.True(Get<Panel>("pnlRight").Enabled);
        }

        [Fact]
        public void DefaultSettingsFillTheFieldsAndSendNothing()
        {
            form.Show();
            Search();
            Key(Keys.F3);
            Until(() => false, 300);
            Assert.Equal("192.168.2.115", Text("txtIP"));
            Assert.Equal("49152", Text("txtPort"));
            Assert.Equal("5E45A26C301E", Text("txtMac"));
            Assert.Equal("AD-NET-DEV", Text("txtDevName"));
            Assert.Equal("", Text("txtRes"));
        }

        [Fact]
        public void SetSettingsStoresTheEditedFieldsCutToTheirLength()
        {
            SearchAndGet();
            Get<TextBox>("txtIP").Text = "127.0.0.21";
            Get<TextBox>("txtPort").Text = "50000";
            Get<TextBox>("txtDevName").Text = "读写器网络模块设备名";
            Get<TextBox>("txtHosts").Text = new string('h', 60);
            Key(Keys.F4);
            Assert.True(Until(() => Text("txtRes") == "Set OK!"));
            SearchAndGet();
            Assert.Equal("127.0.0.21", List.Items[0].SubItems[1].Text);
            Assert.Equal("127.0.0.21", Text("txtIP"));
            Assert.Equal("50000", Text("txtPort"));
            Assert.StartsWith("读写器网络", Text("txtDevName"));
            Assert.Equal(new string('h', 50), Text("txtHosts"));
        }

        [Fact]
        public void QuickSetGivesTheModuleANewRandomMac()
        {
            form.Show();
            Search();
            Key(Keys.F5);
            Assert.True(Until(() => Text("txtRes") == "Set OK!"));
            string mac = Text("txtMac");
            Assert.Matches("^[0-9A-F]{12}$", mac);
            Assert.Contains(mac, File.ReadAllLines(Path.Combine(Application.StartupPath, "maclist.ads")));
            typeof(frmMain).GetMethod("GetMacMark", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { mac });
            Assert.True(Until(() => Text("txtRes") == "Get mac OK!" + Environment.NewLine + "1"));
            Search();
            Assert.Equal(mac, List.Items[0].SubItems[3].Text);
            Assert.Equal("AD-NET-DEV", List.Items[0].SubItems[2].Text);
        }

        [Fact]
        public void CombosEnableAndDisableTheirFields()
        {
            SearchAndGet();
            ComboBox serv = Get<ComboBox>("cmbServType"), dns = Get<ComboBox>("cmbDnsMode"), dhcp = Get<ComboBox>("cmbDhcpMode");
            serv.SelectedIndex = 1;
            Assert.True(dns.Enabled && Get<TextBox>("txtRemotePort").Enabled && Get<TextBox>("txtRemoteIP").Enabled);
            Assert.False(Get<TextBox>("txtHosts").Enabled);
            dns.SelectedIndex = 1;
            Assert.True(Get<TextBox>("txtHosts").Enabled);
            Assert.False(Get<TextBox>("txtRemoteIP").Enabled);
            serv.SelectedIndex = 0;
            Assert.Equal(0, dns.SelectedIndex);
            Assert.False(dns.Enabled || Get<TextBox>("txtRemotePort").Enabled || Get<TextBox>("txtHosts").Enabled || Get<TextBox>("txtRemoteIP").Enabled);
            dhcp.SelectedIndex = 1;
            Assert.False(Get<TextBox>("txtIP").Enabled || Get<TextBox>("txtGateWay").Enabled || Get<TextBox>("txtNetMask").Enabled);
            dhcp.SelectedIndex = 0;
            Assert.True(Get<TextBox>("txtIP").Enabled && Get<TextBox>("txtGateWay").Enabled && Get<TextBox>("txtNetMask").Enabled);
        }

        [Fact]
        public void ListMenuCopiesAndClears()
        {
            form.Show();
            Search();
            List.Items[1].Selected = true;
            Get<ToolStripMenuItem>("tsMenuItemCopy").PerformClick();
            Assert.Equal("N\t127.0.0.12\tAD-NET-DEV\t5E45A26C3002\t", Clipboard.GetText());
            Get<ToolStripMenuItem>("tsMenuItemCopyAll").PerformClick();
            Assert.Equal("Y\t127.0.0.11\tAD-WIFI\t5E45A26C3001\t" + Environment.NewLine + "N\t127.0.0.12\tAD-NET-DEV\t5E45A26C3002\t" + Environment.NewLine, Clipboard.GetText());
            Get<ToolStripMenuItem>("tsMenuItemClear").PerformClick();
            Assert.Empty(List.Items);
        }

        [Fact]
        public void UdpTestLogsReceivedDataAndSends()
        {
            int port = TestUtil.FreePort();
            UdpClient peer = new UdpClient(new IPEndPoint(IPAddress.Loopback, 0));
            int peerPort = ((IPEndPoint)peer.Client.LocalEndPoint).Port;
            string log = null;
            byte[] received = null;
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Interval = 100;
            timer.Tick += delegate
            {
                timer.Stop();
                Form udp = Application.OpenForms.OfType<frmUdpServer>().First();
                Func<string, Control> c = name => (Control)typeof(frmUdpServer).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(udp);
                c("txtLocalPort").Text = port.ToString();
                ((Button)c("btnOpen")).PerformClick();
                peer.Send(Encoding.ASCII.GetBytes("hello"), 5, new IPEndPoint(IPAddress.Loopback, port));
                Until(() => c("txtLog").Text.Contains("hello"));
                log = c("txtLog").Text;
                c("txtRemotePort").Text = peerPort.ToString();
                c("txtSend").Text = "world";
                ((Button)c("btnSend")).PerformClick();
                IPEndPoint from = null;
                peer.Client.ReceiveTimeout = 2000;
                received = peer.Receive(ref from);
                udp.Close();
            };
            form.Show();
            timer.Start();
            Get<Button>("btnUdp").PerformClick();
            peer.Close();
            Assert.Equal("127.0.0.1:" + peerPort + ": hello" + Environment.NewLine, log);
            Assert.Equal("world", Encoding.ASCII.GetString(received));
        }

        [Fact]
        public void GetWithNoRowSelectedSendsNothing()
        {
            form.Show();
            Search();
            List.Items[0].Selected = false;
            Key(Keys.F2);
            Until(() => false, 300);
            Assert.Equal("", Text("txtRes"));
            Assert.False(Get<Panel>("pnlRight").Enabled);
        }
    }
}
