/*
 * Main window of a tool that finds network modules by broadcast, lists them, and reads or writes
 * their settings through one shared NetBroadcast instance. Replies arrive as events, are
 * marshalled onto the UI thread, and go either to DataReceivedBroadcast, which fills the device
 * list, or to DataReceivedPara, which decodes a NetDevParam structure into the right-hand panel.
 * Every outgoing command is framed by BuildCmdPacketByte and carries the MAC text of the selected
 * list row, so Get, Set and the mark commands need a selection first. A quick-set path keeps a
 * file-backed history of generated MACs so that none is handed out twice.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Net;
using System.Text;
using SOLRINIX.Network;
using SOLRINIX.Bases;
using SOLRINIX.Device;
using System.IO;
using System.Runtime.InteropServices;
using SOLRINIX.Bases.Controls;

namespace NetConfig
{
    public partial class frmMain : BaseForm
    {
        public frmMain()
        {
            InitializeComponent();
            // The MAC history file is read here during construction, so an I/O failure while
            // opening or reading it propagates out of the constructor.
            InitMac();
        }

        public override void ChangeLanguage()
        {
            try
            {
                // The three language arrays must stay parallel: the assignments below consume
                // entries strictly in this order, 23 per pack, so inserting a string in one array
                // means inserting it at the same position in the other two.
                string[] EN_US =
			    {
				    "Net Config", //0
				    "Broadcast", //1
				    "Get Settings", //2
				    "Set Settings", //3
                    "Default Settings", //4
                    "UDP Test", //5
                    "Server Type", //6
                    "Protocol Type", //7
                    "DHCP Mode", //8
                    "Mac Address", //9
                    "Local IP", //10
                    "Local Port", //11
                    "Gateway", //12
                    "Net Mask", //13
                    "Pri DNS", //14
                    "Sec DNS", //15
                    "Server IP", //16
                    "Server Port", //17
                    "Maxsk", //18
                    "Tcpto", //19
                    "DNS Mode", //20
                    "Server Hosts", //21
                    "Dev Name"//22
			    };
                string[] ZH_CN =
			    {
				    "网络模块配置软件", 
				    "搜索", 
				    "获取参数", 
				    "设置参数", 
				    "默认参数", 
				    "UDP测试", 
				    "服务类型", 
				    "协议类型", 
				    "DHCP模式", 
				    "Mac地址", 
				    "本地IP地址", 
				    "本地IP端口", 
				    "默认网关", 
				    "子网掩码", 
				    "首选DNS", 
				    "备用DNS", 
				    "远程IP地址", 
				    "远程IP端口", 
				    "最大连接数",
                    "延时(Max250)",
                    "DNS使能", 
                    "服务器主机",
                    "设备名称"
			    };
                string[] ZH_TW =
			    {
				    "網絡模塊配置軟件", 
				    "搜索", 
				    "獲取參數", 
				    "配置參數", 
				    "默認參數", 
				    "UDP測試", 
				    "服務類型", 
				    "協議類型", 
				    "DHCP模式", 
				    "Mac地址", 
				    "本地IP地址", 
				    "本地IP端口", 
				    "默認網關", 
				    "子網掩碼", 
				    "首選DNS", 
				    "備用DNS", 
				    "遠程IP地址", 
				    "遠程IP端口", 
				    "最大連接數",
                    "延時(Max250)",
                    "使用DNS", 
                    "服務器主機",
                    "設備名稱"
			    };
                // If the returned pack is shorter than expected, the index below runs past its end
                // and the empty catch swallows the exception, leaving the controls after that
                // point with their designer text.
                string[] curLanguagePack = IniSettings.LoadLanguage("net/netconfig", EN_US, ZH_CN, ZH_TW);

                int index = 0;
                this.Text = curLanguagePack[index++];
                btnBroadcast.Text = curLanguagePack[index++]+"(F1)";
                btnGetInfo.Text = curLanguagePack[index++]+"(F2)";
                btnSetInfo.Text = curLanguagePack[index++]+"(F4)";
                // The Default button is placed after Set in the pack but bound to F3, while Set
                // uses F4; the labels match the key mapping in PassOnKeys.
                btnDefInfo.Text = curLanguagePack[index++]+"(F3)";
                btnUdp.Text = curLanguagePack[index++];
                lblServType.Text = curLanguagePack[index++];
                lblProtType.Text = curLanguagePack[index++];
                lblDhcpMode.Text = curLanguagePack[index++];
                lblMac.Text = curLanguagePack[index++];
                lblIP.Text = curLanguagePack[index++];
                lblPort.Text = curLanguagePack[index++];
                lblGateWay.Text = curLanguagePack[index++];
                lblNetMask.Text = curLanguagePack[index++];
                lblPriDNS.Text = curLanguagePack[index++];
                lblSecDNS.Text = curLanguagePack[index++];
                lblRemoteIP.Text = curLanguagePack[index++];
                lblRemotePort.Text = curLanguagePack[index++];
                lblMaxsk.Text = curLanguagePack[index++];
                lblTcpto.Text = curLanguagePack[index++];
                lblDnsMode.Text = curLanguagePack[index++];
                lblHosts.Text = curLanguagePack[index++];
                lblDevName.Text = curLanguagePack[index++];
            }
            catch { }
        }

        /// <summary>
        /// Escape returns without reaching the base handler; F1 to F5 call the click handlers
        /// directly and then still fall through to the base. F5 runs the quick set even though its
        /// button is hidden in the designer.
        /// </summary>
        public override void PassOnKeys(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) return;
            else if (e.KeyCode == Keys.F1)
            {
                this.btnBroadcast_Click(this.btnBroadcast, e);
            }
            else if (e.KeyCode == Keys.F2)
            {
                this.btnGetInfo_Click(this.btnGetInfo, e);
            }
            else if (e.KeyCode == Keys.F3)
            {
                this.btnDefInfo_Click(this.btnDefInfo, e);
            }
            else if (e.KeyCode == Keys.F4)
            {
                this.btnSetInfo_Click(this.btnSetInfo, e);
            }
            else if (e.KeyCode == Keys.F5)
            {
                this.btnQuickSet_Click(this.btnQuickSet, e);
            }
            base.PassOnKeys(sender, e);
        }

        /// <summary>
        /// One instance lives for the whole form: events are attached and Start is called in
        /// frmMain_Load, and Stop is called in frmMain_FormClosed.
        /// </summary>
        NetBroadcast mNetBroadcast = new NetBroadcast();

        private void frmMain_Load(object sender, EventArgs e)
        {
            IniSettings.LoadLanguage();
            ChangeLanguage();

            mNetBroadcast.BroadcastReceived += new NetBroadcast.DataReceivedEventHandler(mNetBroadcast_BroadcastReceived);
            mNetBroadcast.ParamReceived += new NetBroadcast.DataReceivedEventHandler(mNetBroadcast_ParamReceived);
            mNetBroadcast.Start();
        }

        void mNetBroadcast_ParamReceived(IPEndPoint iep, byte[] data)
        {
            // Invoke runs the handler on the UI thread and blocks the raising thread until it
            // finishes, so the handler can touch controls whatever thread raises ParamReceived.
            this.Invoke(new MethodInvoker(delegate()
            {
                DataReceivedPara(iep, data);
            }));
        }

        void mNetBroadcast_BroadcastReceived(IPEndPoint iep, byte[] data)
        {
            // Same marshalling as for ParamReceived, so that list items are only added from the UI
            // thread.
            this.Invoke(new MethodInvoker(delegate()
            {
                DataReceivedBroadcast(iep, data);
            }));
        }

        private void frmMain_FormClosed(object sender, FormClosedEventArgs e)
        {
            mNetBroadcast.Stop();
        }

        //接收处理
        private void DataReceivedBroadcast(IPEndPoint iep, byte[] data)
        {
            bool isHasItem = false;
            if (data == null) return;
            // A discovery reply is plain text with comma-separated fields: IP, MAC, device name.
            // Replies with fewer than three fields are dropped, and any extra fields are ignored.
            string[] fields = Encoding.Default.GetString(data, 0, data.Length).Split(new char[] { ',' });
            if (fields.Length < 3) return;
            string strIP = fields[0];
            string strMac = fields[1];
            string strDevName = fields[2];

            // A device is treated as a duplicate only when both its IP (column 1) and its MAC
            // (column 3) match an existing row, so a module that answers again with a new IP gets
            // a second row.
            foreach (ListViewItem item in listView_Dev.Items)
            {
                if (item.SubItems[1].Text == strIP && item.SubItems[3].Text == strMac)
                {
                    isHasItem = true;
                    break;
                }
            }
            if (!isHasItem)
            {
                // The WIFI column shows Y only when the name is exactly "AD-WIFI", compared
                // case-sensitively.
                bool isWifi = strDevName.Equals("AD-WIFI");
                ListViewItem dev = this.listView_Dev.Items.Add(isWifi ? "Y" : "N");
                dev.SubItems.Add(strIP);
                dev.SubItems.Add(strDevName);
                dev.SubItems.Add(strMac);
            }
            //默认选中第一个
            if (this.listView_Dev.Items.Count > 0)
                this.listView_Dev.Items[0].Selected = true;
        }

        private void DataReceivedPara(IPEndPoint iep, byte[] data)
        {
            // Reply layout read here: byte 0 must be 0xcc, byte 3 selects the command (1 for
            // parameters, 2 for the MAC mark), byte 5 nonzero marks a reply that carries data, and
            // any payload starts at byte 6.
            if (data == null || data.Length < 6) return;
            ByteBuilder builder = new ByteBuilder();
            builder.Append(data);

            if (builder.GetAt(0) == 0xcc && builder.GetAt(3) == 1)
            {
                if (builder.GetAt(5) > 0)
                {
                    // The payload must hold at least a whole NetDevParam before it is converted; a
                    // shorter one is dropped without touching the display.
                    if (data.Length - 6 < Marshal.SizeOf(typeof(NetDevParam))) return;
                    this.txtRes.Text = "Get OK!" + Environment.NewLine;
                    StringBuilder sb = new StringBuilder();
                    NetDevParam para = ConvertData.BytesToStruct<NetDevParam>(builder.GetByteArray(6, builder.Length - 6));
                    // Server and Protocol are coded 1 and 2, while DHCP and DNS count as enabled
                    // for any nonzero value.
                    sb.Append("SERV_TYPE: " + (para.Server == 1 ? "Server" : "Client"));
                    sb.Append(" PROT_TYPE: " + (para.Protocol == 1 ? "TCP" : "UDP"));
                    sb.Append(" DHCP_MODE: " + (para.DHCP > 0 ? "Enabled" : "DisEnabled"));
                    sb.AppendLine(" DNS_MODE: " + (para.DNS > 0 ? "Enabled" : "DisEnabled"));
                    sb.Append("IpAddr: " + BytesToIP(para.IpAddr, 0));
                    sb.AppendLine(" IpPort: " + BytesToPort(para.IpPort, 0));
                    sb.Append("DefGW: " + BytesToIP(para.DefGW, 0));
                    sb.AppendLine(" NetMask: " + BytesToIP(para.NetMask, 0));
                    sb.Append("PriDNS: " + BytesToIP(para.PriDNS, 0));
                    sb.AppendLine(" SecDNS: " + BytesToIP(para.SecDNS, 0));
                    sb.AppendLine("MacAddr: " + ConvertData.ByteArrayToHexString(para.MacAddr));
                    sb.Append("RemAddr: " + BytesToIP(para.RemAddr, 0));
                    sb.AppendLine(" RemPort: " + BytesToPort(para.RemPort, 0));
                    sb.AppendLine("Hosts: " + Encoding.Default.GetString(para.Hosts).Replace("\0", ""));
                    sb.AppendLine("DevName: " + Encoding.Default.GetString(para.DevName).Replace("\0", ""));
                    this.txtRes.Text += sb.ToString();
                    // Filling the panel also re-enables it, after btnBroadcast_Click disabled it.
                    ShowNDevParam(para);
                }
                else
                {
                    // A parameter reply without data is taken as the acknowledgment of a set.
                    txtRes.Text = "Set OK!";
                }
            }
            else if (builder.GetAt(0) == 0xcc && builder.GetAt(3) == 2)
            {
                if (builder.GetAt(5) > 0)
                {
                    if (data.Length < 7) return;
                    this.txtRes.Text = "Get mac OK!" + Environment.NewLine;
                    // The mark byte is shown as a decimal number.
                    this.txtRes.Text += builder.GetAt(6).ToString();
                }
                else
                {
                    txtRes.Text = "Set mac OK!";
                }
            }
        }

        /// <summary>
        /// Frame layout: start byte 0x7E, address low byte, address high byte, nCmd, nMsg, argument
        /// length, the arguments, and finally one byte from ConvertData.XOR computed over every
        /// byte before it. Note that nCmd is written before nMsg, the reverse of the parameter
        /// order. For example nAddr 0x1234 is written as 0x34 then 0x12; the 0xFFFF used by every
        /// caller becomes 0xFF, 0xFF.
        /// </summary>
        public byte[] BuildCmdPacketByte(int nAddr, byte nMsg, byte nCmd, byte[] ArgByte)
        {
            ByteBuilder builder = new ByteBuilder();
            byte argLen;
            // The length field is one byte, so it holds ArgByte.Length modulo 256.
            if (ArgByte != null) argLen = (byte)ArgByte.Length;
            else argLen = 0x00;
            builder.Append((sbyte)0x7E);
            builder.Append((byte)nAddr);
            builder.Append((byte)(nAddr >> 8));
            builder.Append(nCmd);
            builder.Append(nMsg);
            builder.Append(argLen);
            builder.Append(ArgByte);
            builder.Append(ConvertData.XOR(builder.GetByteArray(), 0, builder.GetByteArray().Length));

            return builder.GetByteArray();
        }

        //获取模块设置参数
        private void GetInfo(string smac)
        {
            byte[] mac = ConvertData.HexStringToByteArray(smac);
            // The argument is only the MAC bytes parsed from the hex text in the list row; the
            // device answers with a ParamReceived event.
            mNetBroadcast.TransData(BuildCmdPacketByte(0XFFFF, 0x32, 0x01, mac));
        }

        //设置模块参数
        private void SetInfo(string smac, byte[] data)
        {
            byte[] mac = ConvertData.HexStringToByteArray(smac);
            // The argument is the MAC bytes followed by the raw bytes of the NetDevParam
            // structure, sent with message byte 0x31 instead of the 0x32 used by GetInfo.
            byte[] sendData = new byte[mac.Length + data.Length];
            int i = 0;
            for (; i < mac.Length; i++)
            {
                sendData[i] = mac[i];
            }
            for (i = 0; i < data.Length; i++)
            {
                sendData[mac.Length + i] = data[i];
            }
            mNetBroadcast.TransData(BuildCmdPacketByte(0XFFFF, 0x31, 0x01, sendData));
        }

        //设置模块MAC标识
        private void SetMacMark(string smac, byte data)
        {
            byte[] mac = ConvertData.HexStringToByteArray(smac);
            // Argument is the MAC bytes plus one trailing mark byte; command 0x02 rather than the
            // 0x01 used for full parameters.
            byte[] sendData = new byte[mac.Length + 1];
            for (int i = 0; i < mac.Length; i++)
            {
                sendData[i] = mac[i];
            }
            sendData[mac.Length] = data;
            mNetBroadcast.TransData(BuildCmdPacketByte(0XFFFF, 0x31, 0x02, sendData));
        }

        //获取模块MAC标识
        private void GetMacMark(string smac)
        {
            byte[] mac = ConvertData.HexStringToByteArray(smac);
            // The array has one byte more than the MAC, and that last byte is left at zero.
            byte[] sendData = new byte[mac.Length + 1];
            for (int i = 0; i < mac.Length; i++)
            {
                sendData[i] = mac[i];
            }
            mNetBroadcast.TransData(BuildCmdPacketByte(0XFFFF, 0x32, 0x02, sendData));
        }

        /// <summary>
        /// Reads four consecutive bytes starting at index and joins them with dots in decimal, with
        /// no range check against the array length.
        /// </summary>
        public static string BytesToIP(byte[] bytArray, int index)
        {
            return bytArray[index] + "." + bytArray[index + 1] + "." + bytArray[index + 2] + "." + bytArray[index + 3];
        }

        public static byte[] IPToBytes(string info)
        {
            byte[] bytes = new byte[4];
            // Empty parts are dropped, so doubled dots still yield four parts. Fewer than four
            // parts throw IndexOutOfRangeException, a part above 255 throws OverflowException, and
            // parts after the fourth are ignored.
            string[] arr = info.Trim().Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);
            bytes[0] = Convert.ToByte(arr[0]);
            bytes[1] = Convert.ToByte(arr[1]);
            bytes[2] = Convert.ToByte(arr[2]);
            bytes[3] = Convert.ToByte(arr[3]);
            return bytes;
        }

        /// <summary>
        /// Low byte first. Example: 49152 gives 49152 % 256 = 0 and 49152 / 256 = 192, so the bytes
        /// are 0, 192. A value above 65535 or below 0 makes Convert.ToByte throw OverflowException.
        /// </summary>
        public static byte[] PortToBytes(string info)
        {
            byte[] bytes = new byte[2];
            int port = Convert.ToInt32(info);
            bytes[0] = Convert.ToByte(port % 256);
            bytes[1] = Convert.ToByte(port / 256);
            return bytes;
        }

        public static int BytesToPort(byte[] bytArray, int index)
        {
            // Inverse of PortToBytes: 0 + 192 * 256 = 49152.
            return bytArray[index] + bytArray[index + 1] * 256;
        }

        public int TryGetSelDev()
        {
            if (this.listView_Dev.SelectedItems.Count > 0)
            {
                return this.listView_Dev.SelectedItems[0].Index;
            }
            else return -1;
        }

        /// <summary>
        /// Returns the MAC column text of the selected row, or an empty string when nothing is
        /// selected; callers test Length &gt; 0 before sending anything.
        /// </summary>
        public string GetMac()
        {
            string mac = "";
            int selIndex = TryGetSelDev();
            if (selIndex == -1)
            {
                return mac;
            }
            else
            {
                mac = this.listView_Dev.SelectedItems[0].SubItems[3].Text;
                return mac;
            }
        }

        //显示当前设备的参数
        private void ShowNDevParam(NetDevParam para)
        {
            pnlRight.Enabled = true;
            // Combo indexes are the wire codes shifted down by one for Server and Protocol (1
            // becomes SERVER or TCP, 2 becomes CLIENT or UDP), but used directly for DHCP and DNS.
            // A code of 0 gives index -1, which clears the selection, and codes above 2 are out of
            // range for the two items.
            this.cmbServType.SelectedIndex = para.Server - 1;
            this.cmbProtType.SelectedIndex = para.Protocol - 1;
            this.cmbDhcpMode.SelectedIndex = para.DHCP;
            this.cmbDnsMode.SelectedIndex = para.DNS;
            this.txtIP.Text = BytesToIP(para.IpAddr, 0);
            this.txtGateWay.Text = BytesToIP(para.DefGW, 0);
            this.txtNetMask.Text = BytesToIP(para.NetMask, 0);
            this.txtPriDNS.Text = BytesToIP(para.PriDNS, 0);
            this.txtSecDNS.Text = BytesToIP(para.SecDNS, 0);
            this.txtPort.Text = BytesToPort(para.IpPort, 0).ToString();
            // Spaces are removed so that the text matches the form HexStringToByteArray reads back
            // in GetNDevParam.
            this.txtMac.Text = ConvertData.ByteArrayToHexString(para.MacAddr).Replace(" ", "");
            this.txtRemoteIP.Text = BytesToIP(para.RemAddr, 0);
            this.txtRemotePort.Text = BytesToPort(para.RemPort, 0).ToString();
            this.txtHosts.Text = Encoding.Default.GetString(para.Hosts).Replace("\0", "");
            this.txtDevName.Text = Encoding.Default.GetString(para.DevName).Replace("\0", "");
            this.txtTcpto.Text = para.Tcpto.ToString();
            this.txtMaxsk.Text = para.Maxsk.ToString();
        }

        /// <summary>
        /// Mirror of ShowNDevParam. Any text that fails to parse throws out of here into the
        /// calling click handler, and nothing is sent.
        /// </summary>
        private NetDevParam GetNDevParam()
        {
            NetDevParam para;
            para = new NetDevParam();
            // An unselected combo (-1) becomes code 0 here.
            para.Server = (byte)(this.cmbServType.SelectedIndex + 1);
            para.Protocol = (byte)(this.cmbProtType.SelectedIndex + 1);
            para.DHCP = (byte)this.cmbDhcpMode.SelectedIndex;
            para.DNS = (byte)this.cmbDnsMode.SelectedIndex;
            para.IpAddr = IPToBytes(this.txtIP.Text.Trim());
            para.DefGW = IPToBytes(this.txtGateWay.Text.Trim());
            para.NetMask = IPToBytes(this.txtNetMask.Text.Trim());
            para.PriDNS = IPToBytes(this.txtPriDNS.Text.Trim());
            para.SecDNS = IPToBytes(this.txtSecDNS.Text.Trim());
            para.IpPort = PortToBytes(this.txtPort.Text.Trim());
            para.MacAddr = ConvertData.HexStringToByteArray(this.txtMac.Text.Trim());
            para.RemAddr = IPToBytes(this.txtRemoteIP.Text.Trim());
            para.RemPort = PortToBytes(this.txtRemotePort.Text.Trim());
            // Hosts and DevName are fixed 50-byte and 16-byte fields, zero-padded; longer text is
            // truncated byte-wise, which can split a multi-byte character.
            para.Hosts = new byte[50];
            byte[] hosts = Encoding.Default.GetBytes(this.txtHosts.Text.Trim());
            Array.Copy(hosts, para.Hosts, Math.Min(hosts.Length, para.Hosts.Length));
            para.DevName = new byte[16];
            byte[] devname = Encoding.Default.GetBytes(this.txtDevName.Text.Trim());
            Array.Copy(devname, para.DevName, Math.Min(devname.Length, para.DevName.Length));
            // Only the low 8 bits survive the cast: 300 becomes 44.
            para.Tcpto = (byte)(Convert.ToInt32(this.txtTcpto.Text.Trim()));
            // Maxsk is always sent as 1, whatever txtMaxsk shows.
            para.Maxsk = 1;
            return para;
        }

        private void listView_Dev_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Once enabled, the buttons stay enabled even after the list is cleared; GetMac then
            // returns empty and the handlers send nothing.
            this.btnGetInfo.Enabled = this.btnSetInfo.Enabled = true;
        }

        private void btnBroadcast_Click(object sender, EventArgs e)
        {
            txtRes.Text = "";
            listView_Dev.Items.Clear();
            // Pending messages are processed around a 100 ms pause so that the cleared list and
            // result box are handled before the broadcast goes out and replies begin to arrive.
            Application.DoEvents();
            System.Threading.Thread.Sleep(100);
            Application.DoEvents();
            mNetBroadcast.Broadcast();
            // The panel stays disabled until a parameter reply reaches ShowNDevParam.
            this.pnlRight.Enabled = false;
        }

        private void btnGetInfo_Click(object sender, EventArgs e)
        {
            txtRes.Text = "";
            Application.DoEvents();
            string mac = GetMac();
            if (mac.Length > 0)
            {
                GetInfo(mac);
            }
        }

        private void btnSetInfo_Click(object sender, EventArgs e)
        {
            txtRes.Text = "";
            Application.DoEvents();
            string mac = GetMac();
            if (mac.Length > 0)
            {
                SetInfo(mac, ConvertData.StructToBytes<NetDevParam>(GetNDevParam()));
            }
        }

        private void btnDefInfo_Click(object sender, EventArgs e)
        {
            // Setting these indexes raises the SelectedIndexChanged handlers, so choosing SERVER
            // here also forces DNS off and disables the remote fields.
            this.cmbServType.SelectedIndex = 0;
            this.cmbProtType.SelectedIndex = 0;
            this.cmbDhcpMode.SelectedIndex = 0;
            this.cmbDnsMode.SelectedIndex = 0;
            this.txtIP.Text = "192.168.2.115";
            this.txtGateWay.Text = "192.168.2.1";
            this.txtNetMask.Text = "255.255.255.0";
            this.txtPriDNS.Text = "114.114.114.114";
            this.txtSecDNS.Text = "8.8.4.4";
            this.txtPort.Text = "49152";
            this.txtMac.Text = "5E45A26C301E";
            this.txtRemoteIP.Text = "192.168.2.100";
            this.txtRemotePort.Text = "49153";
            this.txtHosts.Text = "devserver.example";
            this.txtDevName.Text = "AD-NET-DEV";
            this.txtTcpto.Text = "240";
            this.txtMaxsk.Text = "1";
        }

        private void btnUdp_Click(object sender, EventArgs e)
        {
            // Modal: this form waits until the UDP test window closes.
            new frmUdpServer().ShowDialog();
        }

        private void tsMenuItemClear_Click(object sender, EventArgs e)
        {
            this.listView_Dev.Items.Clear();
            // The copy buffer is emptied together with the list.
            msgSb.Remove(0, msgSb.Length);
        }

        private void tsMenuItemCopy_Click(object sender, EventArgs e)
        {
            if (this.listView_Dev.SelectedItems != null && this.listView_Dev.SelectedItems.Count != 0)
            {
                string copyText = "";
                for (int i = 0; i < this.listView_Dev.Columns.Count; i++)
                {
                    // Builds one tab-separated row with a trailing tab, one cell for each column.
                    copyText = copyText + this.listView_Dev.SelectedItems[0].SubItems[i].Text + "\t";
                }
                Clipboard.SetText(copyText);
            }
        }

        private void tsMenuItemCopyAll_Click(object sender, EventArgs e)
        {
            msgSb.Remove(0, msgSb.Length);
            foreach (ListViewItem item in this.listView_Dev.Items)
            {
                string copyText = "";
                for (int i = 0; i < this.listView_Dev.Columns.Count; i++)
                {
                    try
                    {
                        // A row with fewer subitems than columns throws here; the catch skips the
                        // missing cell.
                        copyText = copyText + item.SubItems[i].Text + "\t";
                    }
                    catch { }
                }
                msgSb.Append(copyText + Environment.NewLine);
            }
            // Clipboard.SetText throws on an empty string, so an empty list copies nothing.
            if (msgSb != null && msgSb.Length != 0)
                Clipboard.SetText(msgSb.ToString());
        }
        /// <summary>
        /// Reusable buffer for Copy All; it is cleared at the start of each copy and by Clear.
        /// </summary>
        StringBuilder msgSb = new StringBuilder();

        private void cmbDnsMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same rule as cmbServType_SelectedIndexChanged: only CLIENT (index 1) allows DNS mode
            // and the remote fields. With DNS enabled the host name is editable, otherwise the
            // remote IP is.
            if (this.cmbServType.SelectedIndex > 0)
            {
                this.cmbDnsMode.Enabled = true;
                this.txtRemotePort.Enabled = true;
                this.txtHosts.Enabled = this.cmbDnsMode.SelectedIndex > 0;
                this.txtRemoteIP.Enabled = this.cmbDnsMode.SelectedIndex == 0;
            }
            else
            {
                // Resetting the index inside its own handler raises the event again only if the
                // index changed; the second pass takes this same branch and changes nothing.
                this.cmbDnsMode.SelectedIndex = 0;
                this.cmbDnsMode.Enabled = false;
                this.txtRemotePort.Enabled = false;
                this.txtHosts.Enabled = false;
                this.txtRemoteIP.Enabled = false;
            }
        }

        private void cmbServType_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.cmbServType.SelectedIndex > 0)
            {
                this.cmbDnsMode.Enabled = true;
                this.txtRemotePort.Enabled = true;
                this.txtHosts.Enabled = this.cmbDnsMode.SelectedIndex > 0;
                this.txtRemoteIP.Enabled = this.cmbDnsMode.SelectedIndex == 0;
            }
            else
            {
                // This assignment also raises cmbDnsMode_SelectedIndexChanged when the index
                // changes, and that handler repeats the same disabling.
                this.cmbDnsMode.SelectedIndex = 0;
                this.cmbDnsMode.Enabled = false;
                this.txtRemotePort.Enabled = false;
                this.txtHosts.Enabled = false;
                this.txtRemoteIP.Enabled = false;
            }
        }

        private void cmbDhcpMode_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The static address fields are editable only while DHCP is disabled (index 0); with
            // no selection (-1) they are disabled.
            this.txtGateWay.Enabled = this.txtNetMask.Enabled = this.txtIP.Enabled = this.cmbDhcpMode.SelectedIndex == 0;
        }

        private void btnQuickSet_Click(object sender, EventArgs e)
        {
            // Order matters: defaults are filled first, then a MAC not yet in the history replaces
            // the default one in txtMac, the mark is sent, and after a 200 ms pause the full
            // parameters, including the new MAC, are sent to the selected device.
            btnDefInfo_Click(sender, e);
            string mac = txtMac.Text;
            do 
            {
                // The loop ends only when CheckMac accepts a value, which also records that value
                // in memory and in the history file.
                mac = NetDevCommand.GetRandomMac();
            } while (!CheckMac(mac));
            txtMac.Text = mac;
            btnSetMacMark_Click(sender, e);
            System.Threading.Thread.Sleep(200);
            Application.DoEvents();
            btnSetInfo_Click(sender, e);
        }

        private void btnSetMacMark_Click(object sender, EventArgs e)
        {
            txtRes.Text = "";
            Application.DoEvents();
            string mac = GetMac();
            if (mac.Length > 0)
            {
                // Sends mark value 1 to the device in the selected row.
                SetMacMark(mac, 1);
            }
        }

        /// <summary>
        /// MACs already handed out, filled from the history file by InitMac and extended by
        /// CheckMac.
        /// </summary>
        List<string> OldMacArray = new List<string>();
        private void InitMac()
        {
            OldMacArray = LoadOldMac();
        }

        private bool CheckMac(string mac)
        {
            // Comparison is exact and case-sensitive, so the same MAC written in different case
            // counts as new.
            foreach (string oldMac in OldMacArray)
            {
                if (oldMac == mac) return false;
            }
            OldMacArray.Add(mac);
            SaveNewMac(mac);
            return true;
        }

        private void SaveNewMac(string mac)
        {
            // FileMode.Append creates the file in the application folder if it is missing and
            // writes one line per MAC.
            FileStream fs = new FileStream(Application.StartupPath + "\\maclist.ads", FileMode.Append);
            StreamWriter sw = new StreamWriter(fs);
            sw.WriteLine(mac);
            sw.Flush();
            sw.Close();
            fs.Close();
        }

        private List<string> LoadOldMac()
        {
            List<string> res = new List<string>();
            // OpenOrCreate leaves an empty file on first run. Lines are trimmed, and blank lines
            // are kept as empty strings, which no generated MAC will match.
            FileStream fs = new FileStream(Application.StartupPath + "\\maclist.ads", FileMode.OpenOrCreate);
            StreamReader sr = new StreamReader(fs);
            string line;
            while ((line = sr.ReadLine()) != null)
            {
                res.Add(line.Trim());
            }
            sr.Close();
            fs.Close();

            return res;
        }
    }
}
