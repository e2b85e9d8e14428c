/*
 * Holds one network found by a scan as public fields: the adapter it was seen on, its signal
 * quality and SSID, its default authentication and cipher, and whether and why it cannot be
 * joined.
 */
using ManagedWifi;

namespace SOLRINIX.Wifi
{
    /// <summary>
    /// 扫描到的一个wifi信号，由 WifiManage.ScanSSID 填写
    /// </summary>
    public class WIFISSID
    {
        public WlanClient.WlanInterface wlanInterface;//信号状态实例
        public int wlanSignalQuality;//信号强度
        public string SSID;
        public Wlan.Dot11AuthAlgorithm dot11DefaultAuthAlgorithm;//认证方式
        public Wlan.Dot11CipherAlgorithm dot11DefaultCipherAlgorithm;//加密方式
        public Wlan.WlanReasonCode wlanNotConnectableReason;//不可用原因
        public bool networkConnectable;
    }
}
