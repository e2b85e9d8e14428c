// Example: opens the WiFi wizard and prints the parameter blocks it edited, then scans for networks
// and joins one through the WLAN adapter stand-in (stubs/ManagedWifi; the networks in range come
// from wlan_networks.txt beside the program). On success WifiManage shows the adapter information.
using System;
using System.Linq;
using System.Windows.Forms;
using ManagedWifi;
using SOLRINIX.Device;
using SOLRINIX.Wifi;

namespace WifiExample
{
    class Program
    {
        [STAThread]
        static int Main(string[] args)
        {
            string name = args.Length > 0 ? args[0] : "Office";
            string key = args.Length > 1 ? args[1] : "12345678";
            WifiPubParameters pub = new WifiPubParameters();
            WifiSsidParameters sta = new WifiSsidParameters(), ap = new WifiSsidParameters();
            if (new frmQuickWifi(pub, sta, ap).ShowDialog() == DialogResult.OK)
            {
                Console.WriteLine("public: " + ByteBuilder.ByteArrayToHexString(pub.ToArray()));
                Console.WriteLine((pub.Mode == 0 ? "AP: " : "STA: ") + ByteBuilder.ByteArrayToHexString((pub.Mode == 0 ? ap : sta).ToArray()));
            }

            WifiManage wifi = new WifiManage();
            wifi.ScanSSID();
            foreach (WIFISSID s in wifi.ssids)
                Console.WriteLine(s.SSID + " " + s.wlanSignalQuality + "% " + s.dot11DefaultAuthAlgorithm + " " + s.dot11DefaultCipherAlgorithm);
            WIFISSID target = wifi.ssids.FirstOrDefault(s => s.SSID == name);
            if (target == null)
            {
                Console.WriteLine(name + " is not in range");
                return 1;
            }
            bool open = target.dot11DefaultAuthAlgorithm == Wlan.Dot11AuthAlgorithm.IEEE80211_Open;
            Console.WriteLine("joining " + name);
            wifi.ConnectToSSID(target, name, open ? "OPEN" : "WPA2PSK", open ? "NONE" : "AES", open ? "" : key);
            return 0;
        }
    }
}
