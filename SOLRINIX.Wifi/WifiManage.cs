/*
 * Scans nearby Wi-Fi networks through the ManagedWifi WlanClient, connects to one of them and
 * lists the computer's physical network adapters. ScanSSID fills the public ssids list with one
 * WIFISSID per available network, and each entry keeps the adapter it was seen on. ConnectToSSID
 * needs one of those entries, because it builds a WLAN profile XML, stores it on that entry's
 * adapter and connects through it. ssidTemp is the state shared between ConnectToSSID and the
 * connection handler: the handler reads the adapter from whichever network was last passed to
 * ConnectToSSID. NetworkInterface_wireless is independent and reads adapter details from the
 * registry.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net.NetworkInformation;
using ManagedWifi;

namespace SOLRINIX.Wifi
{ 
   /// <summary>
   /// Instances are stateful: ssids is replaced on every scan, and ssidTemp remembers the last
   /// network a connection was requested for.
   /// </summary>
   public class WifiManage
   {
       /// <summary>
       /// 查找到的wifi信号
       /// </summary>
       public List<WIFISSID> ssids =new List<WIFISSID>();

       /// <summary>
       /// 临时 wifi信息
       /// </summary>
       WIFISSID ssidTemp = new WIFISSID();

       /// <summary>
       /// 无参构造函数
       /// </summary>
       public WifiManage()
       {
           //清空信号集合
           ssids.Clear();
       }
        #region 方法

           /// <summary>
           /// 获取Ssid信息转换成String
           /// </summary>
           /// <param name="ssid"></param>
           /// <returns></returns>
           public string GetStringForSSID(Wlan.Dot11Ssid ssid)
          {
              // Only the first SSIDLength bytes of the SSID buffer hold the name, so decoding
              // stops there; a 2-byte SSID "ab" yields "ab".
              return Encoding.UTF8.GetString(ssid.SSID, 0, (int)ssid.SSIDLength);
          }
           /// <summary>
           /// 将Ascii码转换成16进制
           /// </summary>
           /// <param name="str"></param>
           /// <returns></returns>
           public static string StringToHex(string str)
           {
               // Builds the hex form used in the profile's <hex> element by appending each byte in
               // base 16 and upper-casing the result.
               StringBuilder sb = new StringBuilder();
               byte[] bytes = Encoding.UTF8.GetBytes(str);
               for (int i = 0; i < bytes.Length; i++)
               {
                   // Example: "Ab" becomes bytes 65 and 98, which append "41" and "62", giving
                   // "4162".
                   sb.Append(System.Convert.ToString(bytes[i], 16));
               }
               //与GetStringForSSID解码SSID所用的UTF-8一致,十六进制名称才是信号本身的SSID字节
               return sb.ToString().ToUpper();
           }
       
           /// <summary>
           /// 扫描附近的wifi信号
           /// </summary>
           /// <returns></returns>
           public void ScanSSID()
           {
              
               // initializes WlanClient
               WlanClient client = new WlanClient();
               ssids.Clear();//只保留本次扫描到的信号

               // Networks from every wireless adapter go into the same list, so a network visible
               // on two adapters is listed twice, each entry with its own adapter.
               foreach (WlanClient.WlanInterface wlanInterface in client.Interfaces)
               {
                   Wlan.WlanAvailableNetwork[] networks = wlanInterface.GetAvailableNetworkList(0);//获取WIFI列表
                   
                   foreach (Wlan.WlanAvailableNetwork network in networks)
                   {
                       WIFISSID wifiSsid = new WIFISSID();
                       // The adapter reference is what ConnectToSSID later uses for SetProfile and
                       // Connect, so an entry must come from a scan before it can be connected.
                       wifiSsid.wlanInterface = wlanInterface;//信号状态实例
                       wifiSsid.wlanSignalQuality = (int)network.wlanSignalQuality;//信号强度
                       wifiSsid.SSID = GetStringForSSID(network.dot11Ssid);//获得SSID并转换成string类型
                       wifiSsid.dot11DefaultAuthAlgorithm = network.dot11DefaultAuthAlgorithm;//获取信号认证方式
                       wifiSsid.dot11DefaultCipherAlgorithm = network.dot11DefaultCipherAlgorithm;//获取信号加密方式
                       wifiSsid.wlanNotConnectableReason = network.wlanNotConnectableReason;//获取信号不可用原因
                       wifiSsid.networkConnectable = network.networkConnectable;
                       ssids.Add(wifiSsid);//添加到集合中
                   }

                   // The saved profiles are only read and written to the console; they do not
                   // change ssids.
                   Wlan.WlanProfileInfo[] pinfoList = wlanInterface.GetProfiles();

                   foreach (Wlan.WlanProfileInfo pinfo in pinfoList)
                   {
                       string profileXml = wlanInterface.GetProfileXml(pinfo.profileName);
                       System.Console.WriteLine(profileXml.ToString());

                   }
               }
           }
           /// <summary>
           /// 连接信号
           /// </summary>
           /// <param name="ssid">wifi实例</param>
           /// <param name="ssidname">wifi名称</param>
           /// <param name="auth">wifi认证方式</param>
           /// <param name="encry">wrfi加密方式</param>
           /// <param name="key">wifi密码</param>
           public void ConnectToSSID(WIFISSID ssid, string ssidname, string auth, string encry, string key)
           {
               
              // The hex form goes into the profile's SSID element alongside the plain name.
              string hex_name = StringToHex(ssidname);//wifi名称转换成16进制

              string NetworkKey = System.Security.SecurityElement.Escape(key);//wifi密码(转义XML特殊字符后写入配置)

              // Only {0} (the escaped name) and {1} are used here. The later Format calls pass the
              // raw ssidname, but none of their templates uses {0}, so only the escaped name
              // reaches the XML.
              string profileXml = string.Format("<?xml version=\"1.0\"?>" +
              "<WLANProfile xmlns=\"http://www.microsoft.com/networking/WLAN/profile/v1\">" +
              Environment.NewLine +
              "   <name>{0}</name>" +
              Environment.NewLine +
              "   <SSIDConfig>" +
              Environment.NewLine +
              "       <SSID>" +
              Environment.NewLine +
              "           <hex>{1}</hex>" +
              Environment.NewLine +
              "           <name>{0}</name>" +
              Environment.NewLine +
              "       </SSID>" +
              Environment.NewLine +
              "   </SSIDConfig>" +
              Environment.NewLine +
              "   <connectionType>ESS</connectionType>",
              System.Security.SecurityElement.Escape(ssidname), hex_name, auth, encry, NetworkKey);//名称转义后写入XML

              // Open networks get a manual connection mode; every other auth value gets auto.
              if (auth == "OPEN")
              {
                  profileXml = profileXml + string.Format(
              "   <connectionMode>manual</connectionMode>" +
              Environment.NewLine +
              "   <autoSwitch>true</autoSwitch>" +
              Environment.NewLine +
              "   <MSM>" +
              Environment.NewLine +
              "       <security>" +
              Environment.NewLine +
              "           <authEncryption>",
              ssidname, hex_name, auth, encry, NetworkKey);
              }
              else
              {
                  profileXml = profileXml + string.Format(
              "   <connectionMode>auto</connectionMode>" +
              Environment.NewLine +
              "   <autoSwitch>true</autoSwitch>" +
              Environment.NewLine +
              "   <MSM>" +
              Environment.NewLine +
              "       <security>" +
              Environment.NewLine +
              "           <authEncryption>",
              ssidname, hex_name, auth, encry, NetworkKey);
              }

              // For OPEN the auth and encryption values are lower-cased, so "OPEN" and "NONE"
              // become "open" and "none". Other values, such as "WPA2PSK" and "AES", are written
              // exactly as given.
              if (auth == "OPEN")
              {
                  profileXml = profileXml + string.Format(
              "               <authentication>{2}</authentication>" +
              Environment.NewLine +
              "               <encryption>{3}</encryption>",
              ssidname, hex_name, auth.ToLower(), encry.ToLower(), NetworkKey);
              }
              else
              {
                  profileXml = profileXml + string.Format(
              "               <authentication>{2}</authentication>" +
              Environment.NewLine +
              "               <encryption>{3}</encryption>",
              ssidname, hex_name, auth, encry, NetworkKey);
              }

              profileXml = profileXml + string.Format(
              "               <useOneX>false</useOneX>" +
              Environment.NewLine +
              "           </authEncryption>",
              ssidname, hex_name, auth, encry, NetworkKey);

              // A sharedKey block is added only for these two exact auth strings. For any other
              // value, OPEN included, the key argument is never written into the profile.
              if (auth == "WPA2PSK" || auth == "WPAPSK")
              {
                  profileXml = profileXml + string.Format(
                      "           <sharedKey>" +
                      Environment.NewLine +
                      "               <keyType>passPhrase</keyType>" +
                      Environment.NewLine +
                      "               <protected>false</protected>" +
                      Environment.NewLine +
                      "               <keyMaterial>{4}</keyMaterial>" +
                      Environment.NewLine +
                      "           </sharedKey>",
                      ssidname, hex_name, auth, encry, NetworkKey);
              }

              // Closes the security, MSM and WLANProfile elements opened above, so every branch
              // ends with a complete document.
              profileXml = profileXml + string.Format(
              "       </security>" +
              Environment.NewLine +
              "   </MSM>" +
              Environment.NewLine +
              "</WLANProfile>",
              ssidname, hex_name, auth, encry, NetworkKey);

              if (ssidTemp.wlanInterface != null)//先取下上次挂上的连接提示,一次连接只提示一次
                  ssidTemp.wlanInterface.WlanConnectionNotification -= new WlanClient.WlanInterface.WlanConnectionNotificationEventHandler(wlanInterface_WlanConnectionNotification);
              // The handler has no parameter for the network, so it reads the adapter from
              // ssidTemp.
              ssidTemp = ssid;
              // The handler is attached before SetProfile and Connect, so the notification raised
              // by this connection attempt reaches it.
              ssid.wlanInterface.WlanConnectionNotification += new WlanClient.WlanInterface.WlanConnectionNotificationEventHandler(wlanInterface_WlanConnectionNotification);
              // The final true lets an existing profile of the same name be overwritten, so
              // calling again for the same network with a new key replaces the old profile.
              ssid.wlanInterface.SetProfile(Wlan.WlanProfileFlags.AllUser, profileXml, true);
              // Connects by profile name; after XML unescaping, the profile's <name> equals the
              // raw ssidname passed here.
              ssid.wlanInterface.Connect(Wlan.WlanConnectionMode.Profile, Wlan.Dot11BssType.Any, ssidname);
           }

           /// <summary>
           /// WIFI 连接状态提示
           /// </summary>
           /// <param name="notifyData"></param>
           /// <param name="connNotifyData"></param>
           private void wlanInterface_WlanConnectionNotification(Wlan.WlanNotificationData notifyData, Wlan.WlanConnectionNotificationData connNotifyData)
           {
               // Every other notification source or code is ignored, so a failed connection shows
               // nothing.
               if (notifyData.notificationSource == Wlan.WlanNotificationSource.ACM &&
                   notifyData.notificationCode == (int)Wlan.WlanNotificationCodeAcm.ConnectionComplete)//连接完成
               {
                   // Gathers the adapter's description, type, IPv4 statistics and IP properties
                   // into one text, one item per line.
                   string info = ssidTemp.wlanInterface.NetworkInterface.Description + Environment.NewLine + 
                       ssidTemp.wlanInterface.NetworkInterface.NetworkInterfaceType + Environment.NewLine + 
                       ssidTemp.wlanInterface.NetworkInterface.GetIPv4Statistics().ToString() + Environment.NewLine + 
                       ssidTemp.wlanInterface.NetworkInterface.GetIPProperties().ToString();

                   System.Windows.Forms.MessageBox.Show(info);
               }
           }

           /// <summary>
           /// 获得无线网卡
           /// </summary>
           /// <returns></returns>
           public Object NetworkInterface_wireless()
           {
               // Collects "name|MAC" strings for adapters that pass either registry test below.
               List<string> networks = new List<string>();
               NetworkInterface[] Interfaces = NetworkInterface.GetAllNetworkInterfaces();
               foreach (NetworkInterface ni in Interfaces)
               {
                   // Each adapter has a Connection subkey named after its Id; adapters without
                   // that key are skipped.
                   string keyStr = "SYSTEM\\CurrentControlSet\\Control\\Network\\{4D36E972-E325-11CE-BFC1-08002BE10318}\\" + ni.Id + "\\Connection";
                   Microsoft.Win32.RegistryKey rk = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(keyStr);
                   if (rk != null)
                   {
                       String PnpInstanceID = rk.GetValue("PnpInstanceID", "").ToString();
                       int MediaSubType = Convert.ToInt32(rk.GetValue("MediaSubType", 0));        
                       // The Length > 3 guard also means a value of exactly "PCI" does not match
                       // this branch.
                       if (PnpInstanceID.Length > 3 && PnpInstanceID.Substring(0, 3) == "PCI") // 物理网卡
                       {
                           string network = ni.Name;
                           // PhysicalAddress.ToString gives hex digits with no separators, so an
                           // entry looks like "Ethernet|001122334455".
                           network = network + "|" + ni.GetPhysicalAddress().ToString();
                           networks.Add(network);
                       }
                        else if(MediaSubType == 2)
                        {
                            // Adapters that fail the PCI test but have MediaSubType 2 are added in
                            // the same "name|MAC" format.
                            string network = ni.Name;
                           network = network + "|" + ni.GetPhysicalAddress().ToString();
                           networks.Add(network);
                        }
                       // The key is closed only inside the null check, since no key was opened for
                       // skipped adapters.
                       rk.Close();
                   }
               }

               // The result is a string[] returned as Object, so callers must cast it back before
               // reading the entries.
               return networks.ToArray();
           }


           #endregion  
    }
}
