/*
 * Checks the quick WiFi setup wizard, WifiManage scanning and connecting, and the listing of
 * wireless adapters from the registry. Scanning reads networks from a temporary file named by the
 * WLAN_NETWORKS environment variable; each line holds a name, a signal quality and two more
 * fields. The constructor writes that file and Dispose clears the variable and deletes the file.
 * The Connect helper closes and records any message boxes while a join runs, so assertions can
 * count the boxes each join shows.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Linq;
using Microsoft.Win32;
using SOLRINIX.Device;
using SOLRINIX.Wifi;
using Xunit;

namespace SOLRINIX.Tests
{
    public class WifiTests : IDisposable
    {
        /// <summary>
        /// Each test instance gets its own network list file.
        /// </summary>
        private readonly string networks = Path.GetTempFileName();

        public WifiTests()
        {
            File.WriteAllLines(networks, new[] { "Office,80,RSNA_PSK,CCMP", "Guest,35,IEEE80211_Open,None" });
            Environment.SetEnvironmentVariable("WLAN_NETWORKS", networks);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("WLAN_NETWORKS", null);
            File.Delete(networks);
        }

        private static T Find<T>(Control root, string name) where T : Control
        {
            // Searches all nested controls; a missing name makes the [0] index throw.
            return (T)root.Controls.Find(name, true)[0];
        }

        [Fact]
        public void WizardApPathWritesEditsIntoCallersObjects()
        {
            WifiPubParameters pub = new WifiPubParameters { Mode = 1, Tcpto = 99 };
            WifiSsidParameters sta = new WifiSsidParameters(), ap = new WifiSsidParameters();
            using (frmQuickWifi f = new frmQuickWifi(pub, sta, ap))
            {
                f.Show();
                Assert.IsType<WifiType>(f.Controls[0]);
                // Mode 1 shows as combo index 1, and Mode 1 sends Next to the STA page. Setting
                // index 0 below sends Next to the AP page instead.
                Assert.Equal(1, Find<ComboBox>(f, "cmbPMode").SelectedIndex);
                Assert.Equal("99", Find<TextBox>(f, "txtTcpto").Text);
                Find<Button>(f, "btnNext").PerformClick();
                Assert.IsType<WifiSTA>(f.Controls[0]);
                Find<Button>(f, "btnPrevious").PerformClick();
                Assert.IsType<WifiType>(f.Controls[0]);
                Find<ComboBox>(f, "cmbPMode").SelectedIndex = 0;
                Find<Button>(f, "btnNext").PerformClick();
                Assert.IsType<WifiAP>(f.Controls[0]);
                Find<TextBox>(f, "txtSSID").Text = "Shop";
                Find<TextBox>(f, "txtKey").Text = new string('k', 40);
                Find<ComboBox>(f, "cmbChannel").SelectedIndex = 6;
                // Next on the AP page ends the wizard with OK.
                Find<Button>(f, "btnNext").PerformClick();
                Assert.Equal(DialogResult.OK, f.DialogResult);
                // The wizard edits the caller's objects in place rather than copies, so the values
                // are checked on pub and ap after disposal.
                Assert.Same(pub, f.WPub);
                Assert.Same(ap, f.WAP);
            }
            Assert.Equal(0, pub.Mode);
            Assert.Equal("Shop", ap.SSID);
            Assert.Equal(6, ap.Channel);
            // The serialized sizes are 56 bytes for the public block and 106 for an SSID block;
            // the SSID text starts at byte 36 of the SSID block.
            Assert.Equal(56, pub.ToArray().Length);
            Assert.Equal(106, ap.ToArray().Length);
            Assert.Equal((byte)'S', ap.ToArray()[36]);
        }

        [Fact]
        public void StaPageTrimsDevicePaddingAndEditsAddressesOnlyWithDhcpOff()
        {
            WifiSsidParameters sta = new WifiSsidParameters { Mode = 5, SSID = "Office" };
            // The ToArray and AddRange round trip gives the SSID the padding a device reply would
            // carry, which the STA page must trim back to "Office".
            sta.AddRange(sta.ToArray());
            using (frmQuickWifi f = new frmQuickWifi(new WifiPubParameters { Mode = 1 }, sta, new WifiSsidParameters()))
            {
                f.Show();
                Find<Button>(f, "btnNext").PerformClick();
                Assert.Equal("Office", Find<TextBox>(f, "txtSSID").Text);
                TextBox ip = Find<TextBox>(f, "txtIp");
                // The IP box starts disabled while DHCP is on; index 0 turns DHCP off, stored as
                // 0, and enables it.
                Assert.False(ip.Enabled);
                Find<ComboBox>(f, "cmbDHCP").SelectedIndex = 0;
                Assert.True(ip.Enabled);
                ip.Text = "10.1.2.3";
                Find<Button>(f, "btnNext").PerformClick();
                Assert.Equal(DialogResult.OK, f.DialogResult);
            }
            Assert.Equal(new object[] { 5, "Office", 0, "10.1.2.3" }, new object[] { sta.Mode, sta.SSID, sta.DHCP, sta.Ip });
            Assert.Equal(106, sta.ToArray().Length);
        }

        [Fact]
        public void ScanListsEachNetworkInRange()
        {
            WifiManage wm = new WifiManage();
            wm.ScanSSID();
            Assert.Equal(new[] { "Office:80", "Guest:35" }, wm.ssids.Select(s => s.SSID + ":" + s.wlanSignalQuality));
            // A second scan must replace the list rather than append to it, so each name appears
            // once.
            wm.ScanSSID();
            Assert.Equal(new[] { "Office", "Guest" }, wm.ssids.Select(s => s.SSID));
        }

        /// <summary>
        /// Connects through the scan's first network and returns the texts of the message boxes shown meanwhile.
        /// </summary>
        private static List<string> Connect(WifiManage wm, string name, string auth, string encry, string key)
        {
            List<string> shown = new List<string>();
            // This is a Forms timer, so it ticks only while the thread pumps messages, for example
            // inside a modal box's own loop. Each box ConnectToSSID shows is recorded and closed
            // so the call can return.
            using (Timer t = new Timer { Interval = 50 })
            {
                t.Tick += (s, e) =>
                {
                    foreach (Form box in Application.OpenForms.Cast<Form>().Where(x => x.GetType().Name == "MessageBoxForm").ToList())
                    {
                        shown.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.Close();
                    }
                };
                t.Start();
                wm.ConnectToSSID(wm.ssids[0], name, auth, encry, key);
            }
            return shown;
        }

        [Fact]
        public void ConnectSendsProfileAndShowsAdapterOnlyOnCompletion()
        {
            string lo = NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback).Description;
            WifiManage wm = new WifiManage();
            wm.ScanSSID();
            // The box text must start with the loopback adapter's description, then a new line and
            // "Loopback".
            Assert.StartsWith(lo + Environment.NewLine + "Loopback", Connect(wm, "Office", "WPA2PSK", "AES", "office-key").Single());
            // A name that is not among the scanned networks must not complete a join, so no box
            // appears.
            Assert.Empty(Connect(wm, "Faraway", "OPEN", "NONE", ""));
            // Each completed join shows one box, however many joins came before.
            Assert.Single(Connect(wm, "Guest", "OPEN", "NONE", ""));
            Assert.Single(Connect(wm, "Office", "WPA2PSK", "AES", "office-key"));
            ManagedWifi.WlanClient.WlanInterface wlan = new ManagedWifi.WlanClient().Interfaces[0];
            Assert.Contains("<keyMaterial>office-key</keyMaterial>", wlan.GetProfileXml("Office"));
            Assert.Contains("<authentication>open</authentication>", wlan.GetProfileXml("Guest"));

            // A name and a key with XML's special characters reach the adapter as they are.
            File.AppendAllLines(networks, new[] { "R&D <lab>,60,RSNA_PSK,CCMP" });
            wm.ScanSSID();
            Assert.Single(Connect(wm, "R&D <lab>", "WPA2PSK", "AES", "a&b<c>"));
            XElement profile = XDocument.Parse(wlan.GetProfileXml("R&D <lab>")).Root;
            Assert.Equal("a&b<c>", profile.Descendants(profile.Name.Namespace + "keyMaterial").Single().Value);
        }

        [Fact]
        public void ProfileHexNameIsTheScannedSsidWhateverTheSystemCodePage()
        {
            File.WriteAllLines(networks, new[] { "Café,50,IEEE80211_Open,None" });
            WifiManage wm = new WifiManage();
            wm.ScanSSID();
            // The system code page of a Western Windows.
            FieldInfo current = typeof(Encoding).GetField("defaultEncoding", BindingFlags.NonPublic | BindingFlags.Static);
            Encoding system = Encoding.Default;
            current.SetValue(null, Encoding.GetEncoding(1252));
            try
            {
                Assert.Single(Connect(wm, wm.ssids[0].SSID, "OPEN", "NONE", ""));
            }
            finally
            {
                current.SetValue(null, system);
            }
            // The hex must be the UTF-8 bytes of "Café", with é as C3 A9, even though the default
            // encoding was 1252 during the join.
            Assert.Contains("<hex>436166C3A9</hex>", new ManagedWifi.WlanClient().Interfaces[0].GetProfileXml("Café"));
        }

        [Fact]
        public void WirelessListsPhysicalAdaptersFromRegistry()
        {
            const string net = @"SYSTEM\CurrentControlSet\Control\Network\{4D36E972-E325-11CE-BFC1-08002BE10318}";
            // If HKLM has no SYSTEM key, the whole SYSTEM tree is created and later removed;
            // otherwise only the network class subtree is removed.
            string created = Registry.LocalMachine.OpenSubKey("SYSTEM") == null ? "SYSTEM" : net;
            NetworkInterface[] nis = NetworkInterface.GetAllNetworkInterfaces();
            WifiManage wm = new WifiManage();
            // Before any Connection keys exist, no adapter is listed.
            Assert.Empty((string[])wm.NetworkInterface_wireless());
            try
            {
                // Every third adapter is virtual; the others are PCI cards or have MediaSubType 2.
                for (int i = 0; i < nis.Length; i++)
                {
                    using (RegistryKey k = Registry.LocalMachine.CreateSubKey(net + "\\" + nis[i].Id + "\\Connection"))
                    {
                        k.SetValue("PnpInstanceID", i % 3 == 0 ? @"PCI\VEN_8086" : @"ROOT\NET\0000");
                        k.SetValue("MediaSubType", i % 3 == 1 ? 2 : 1);
                    }
                }
                // Entries are "Name|MAC" in interface order. With five adapters, indices 0, 1, 3
                // and 4 are listed and index 2, with a ROOT ID and MediaSubType 1, is left out.
                Assert.Equal(nis.Where((n, i) => i % 3 != 2).Select(n => n.Name + "|" + n.GetPhysicalAddress()), (string[])wm.NetworkInterface_wireless());
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(created);
            }
        }
    }
}
