/*
 * Stand-in for the WLAN adapter: takes the place of ManagedWifi, the wrapper of the Windows Native
 * WiFi API (wlanapi.dll), which does not exist here. It holds only the members that
 * SOLRINIX.Wifi.WifiManage calls. The networks in range are read from a plain text file, one a
 * line as "SSID,quality,authentication,cipher" (e.g. "Office,80,RSNA_PSK,CCMP", the last two named
 * as in Wlan.Dot11AuthAlgorithm and Wlan.Dot11CipherAlgorithm); the file is named by the
 * WLAN_NETWORKS environment variable, else wlan_networks.txt beside the program. Profiles given to
 * SetProfile are kept for the life of the process, and the adapter is this machine's loopback
 * interface.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text;
using System.Xml.Linq;

namespace ManagedWifi
{
    public static class Wlan
    {
        public enum WlanGetAvailableNetworkFlags { IncludeAllAdhocProfiles = 1, IncludeAllManualHiddenProfiles = 2 }
        public enum WlanProfileFlags { AllUser = 0, GroupPolicy = 1, User = 2 }
        public enum WlanConnectionMode { Profile = 0, TemporaryProfile, DiscoverySecure, DiscoveryUnsecure, Auto }
        public enum Dot11BssType { Infrastructure = 1, Independent = 2, Any = 3 }
        public enum Dot11AuthAlgorithm { IEEE80211_Open = 1, IEEE80211_SharedKey = 2, WPA = 3, WPA_PSK = 4, WPA_None = 5, RSNA = 6, RSNA_PSK = 7 }
        public enum Dot11CipherAlgorithm { None = 0, WEP40 = 1, TKIP = 2, CCMP = 4, WEP104 = 5, WEP = 0x101 }
        public enum WlanNotificationSource { None = 0, ACM = 8, MSM = 0x10 }
        public enum WlanNotificationCodeAcm { ConnectionComplete = 10, ConnectionAttemptFail = 11 }
        public enum WlanReasonCode { Success = 0, ProfileMissing, NetworkNotAvailable, KeyMissing }

        public struct Dot11Ssid
        {
            public uint SSIDLength;
            public byte[] SSID;
        }

        public struct WlanAvailableNetwork
        {
            public Dot11Ssid dot11Ssid;
            public bool networkConnectable;
            public WlanReasonCode wlanNotConnectableReason;
            public uint wlanSignalQuality;
            public Dot11AuthAlgorithm dot11DefaultAuthAlgorithm;
            public Dot11CipherAlgorithm dot11DefaultCipherAlgorithm;
        }

        public struct WlanProfileInfo
        {
            public string profileName;
        }

        public struct WlanNotificationData
        {
            public WlanNotificationSource notificationSource;
            public int notificationCode;
        }

        public struct WlanConnectionNotificationData
        {
            public string profileName;
            public WlanReasonCode wlanReasonCode;
        }
    }

    public class WlanClient
    {
        /// <summary>
        /// Profile name to profile XML, shared by every client as the system's profile store is.
        /// </summary>
        private static readonly Dictionary<string, string> profiles = new Dictionary<string, string>();

        public WlanInterface[] Interfaces { get; } = { new WlanInterface() };

        public class WlanInterface
        {
            public delegate void WlanConnectionNotificationEventHandler(Wlan.WlanNotificationData notifyData, Wlan.WlanConnectionNotificationData connNotifyData);
            public event WlanConnectionNotificationEventHandler WlanConnectionNotification;

            public NetworkInterface NetworkInterface
            {
                get { return NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback); }
            }

            /// <summary>
            /// The lines of the networks file, each split into SSID, quality, authentication, cipher.
            /// </summary>
            private static List<string[]> InRange()
            {
                string file = Environment.GetEnvironmentVariable("WLAN_NETWORKS")
                    ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wlan_networks.txt");
                return File.ReadAllLines(file).Where(l => l.Trim() != "").Select(l => l.Split(',')).ToList();
            }

            public Wlan.WlanAvailableNetwork[] GetAvailableNetworkList(Wlan.WlanGetAvailableNetworkFlags flags)
            {
                return InRange().Select(f =>
                {
                    byte[] ssid = Encoding.UTF8.GetBytes(f[0]);
                    Wlan.WlanAvailableNetwork n = new Wlan.WlanAvailableNetwork();
                    n.dot11Ssid = new Wlan.Dot11Ssid { SSID = ssid, SSIDLength = (uint)ssid.Length };
                    n.wlanSignalQuality = uint.Parse(f[1].Trim());
                    n.dot11DefaultAuthAlgorithm = (Wlan.Dot11AuthAlgorithm)Enum.Parse(typeof(Wlan.Dot11AuthAlgorithm), f[2].Trim());
                    n.dot11DefaultCipherAlgorithm = (Wlan.Dot11CipherAlgorithm)Enum.Parse(typeof(Wlan.Dot11CipherAlgorithm), f[3].Trim());
                    n.networkConnectable = true;
                    return n;
                }).ToArray();
            }

            public Wlan.WlanReasonCode SetProfile(Wlan.WlanProfileFlags flags, string profileXml, bool overwrite)
            {
                XElement root = XDocument.Parse(profileXml).Root;
                lock (profiles) profiles[root.Element(root.Name.Namespace + "name").Value] = profileXml;
                return Wlan.WlanReasonCode.Success;
            }

            public Wlan.WlanProfileInfo[] GetProfiles()
            {
                lock (profiles) return profiles.Keys.Select(k => new Wlan.WlanProfileInfo { profileName = k }).ToArray();
            }

            public string GetProfileXml(string profileName)
            {
                lock (profiles) return profiles[profileName];
            }

            /// <summary>
            /// Connects with a stored profile and raises WlanConnectionNotification before it returns.
            /// </summary>
            public void Connect(Wlan.WlanConnectionMode connectionMode, Wlan.Dot11BssType bssType, string profile)
            {
                string xml;
                Wlan.WlanReasonCode reason = Wlan.WlanReasonCode.Success;
                lock (profiles) if (!profiles.TryGetValue(profile, out xml)) reason = Wlan.WlanReasonCode.ProfileMissing;
                if (xml != null)
                {
                    XElement root = XDocument.Parse(xml).Root;
                    XNamespace ns = root.Name.Namespace;
                    string ssid = root.Descendants(ns + "SSID").Elements(ns + "name").First().Value;
                    string auth = root.Descendants(ns + "authentication").First().Value;
                    string key = root.Descendants(ns + "keyMaterial").Select(k => k.Value).FirstOrDefault();
                    if (!InRange().Any(f => f[0] == ssid)) reason = Wlan.WlanReasonCode.NetworkNotAvailable;
                    else if (!auth.Equals("open", StringComparison.OrdinalIgnoreCase) && string.IsNullOrEmpty(key)) reason = Wlan.WlanReasonCode.KeyMissing;
                }
                Wlan.WlanNotificationData data = new Wlan.WlanNotificationData();
                data.notificationSource = Wlan.WlanNotificationSource.ACM;
                data.notificationCode = (int)(reason == Wlan.WlanReasonCode.Success ? Wlan.WlanNotificationCodeAcm.ConnectionComplete : Wlan.WlanNotificationCodeAcm.ConnectionAttemptFail);
                WlanConnectionNotification?.Invoke(data, new Wlan.WlanConnectionNotificationData { profileName = profile, wlanReasonCode = reason });
            }
        }
    }
}
