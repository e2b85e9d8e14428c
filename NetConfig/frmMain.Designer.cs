namespace NetConfig
{
    partial class frmMain
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.btnBroadcast = new System.Windows.Forms.Button();
            this.btnGetInfo = new System.Windows.Forms.Button();
            this.btnSetInfo = new System.Windows.Forms.Button();
            this.btnUdp = new System.Windows.Forms.Button();
            this.pnlButton = new System.Windows.Forms.Panel();
            this.btnSetMacMark = new System.Windows.Forms.Button();
            this.btnQuickSet = new System.Windows.Forms.Button();
            this.btnDefInfo = new System.Windows.Forms.Button();
            this.pnlRight = new System.Windows.Forms.Panel();
            this.txtTcpto = new System.Windows.Forms.TextBox();
            this.txtMaxsk = new System.Windows.Forms.TextBox();
            this.lblMaxsk = new System.Windows.Forms.Label();
            this.lblTcpto = new System.Windows.Forms.Label();
            this.txtIP = new System.Windows.Forms.TextBox();
            this.txtGateWay = new System.Windows.Forms.TextBox();
            this.txtNetMask = new System.Windows.Forms.TextBox();
            this.txtPriDNS = new System.Windows.Forms.TextBox();
            this.txtSecDNS = new System.Windows.Forms.TextBox();
            this.txtMac = new System.Windows.Forms.TextBox();
            this.txtPort = new System.Windows.Forms.TextBox();
            this.txtRemoteIP = new System.Windows.Forms.TextBox();
            this.txtRemotePort = new System.Windows.Forms.TextBox();
            this.txtHosts = new System.Windows.Forms.TextBox();
            this.txtDevName = new System.Windows.Forms.TextBox();
            this.lblDevName = new System.Windows.Forms.Label();
            this.lblHosts = new System.Windows.Forms.Label();
            this.lblRemotePort = new System.Windows.Forms.Label();
            this.lblRemoteIP = new System.Windows.Forms.Label();
            this.lblPort = new System.Windows.Forms.Label();
            this.lblMac = new System.Windows.Forms.Label();
            this.lblSecDNS = new System.Windows.Forms.Label();
            this.lblPriDNS = new System.Windows.Forms.Label();
            this.lblNetMask = new System.Windows.Forms.Label();
            this.lblGateWay = new System.Windows.Forms.Label();
            this.lblIP = new System.Windows.Forms.Label();
            this.cmbDnsMode = new System.Windows.Forms.ComboBox();
            this.lblDnsMode = new System.Windows.Forms.Label();
            this.cmbDhcpMode = new System.Windows.Forms.ComboBox();
            this.lblDhcpMode = new System.Windows.Forms.Label();
            this.cmbProtType = new System.Windows.Forms.ComboBox();
            this.cmbServType = new System.Windows.Forms.ComboBox();
            this.lblProtType = new System.Windows.Forms.Label();
            this.lblServType = new System.Windows.Forms.Label();
            this.pnlLeft = new System.Windows.Forms.Panel();
            this.listView_Dev = new System.Windows.Forms.ListView();
            this.colwifi = new System.Windows.Forms.ColumnHeader();
            this.colip = new System.Windows.Forms.ColumnHeader();
            this.colname = new System.Windows.Forms.ColumnHeader();
            this.colmac = new System.Windows.Forms.ColumnHeader();
            this.contextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.tsMenuItemClear = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMenuItemCopy = new System.Windows.Forms.ToolStripMenuItem();
            this.tsMenuItemCopyAll = new System.Windows.Forms.ToolStripMenuItem();
            this.txtRes = new System.Windows.Forms.TextBox();
            this.pnlDrawing.SuspendLayout();
            this.pnlButton.SuspendLayout();
            this.pnlRight.SuspendLayout();
            this.pnlLeft.SuspendLayout();
            this.contextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleControl
            // 
            this.titleControl.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.titleControl.Size = new System.Drawing.Size(794, 28);
            // 
            // pnlDrawing
            // 
            this.pnlDrawing.Controls.Add(this.pnlRight);
            this.pnlDrawing.Controls.Add(this.pnlLeft);
            this.pnlDrawing.Controls.Add(this.pnlButton);
            this.pnlDrawing.Controls.Add(this.txtRes);
            this.pnlDrawing.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.pnlDrawing.Size = new System.Drawing.Size(794, 488);
            // 
            // btnBroadcast
            // 
            this.btnBroadcast.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnBroadcast.Location = new System.Drawing.Point(3, 3);
            this.btnBroadcast.Name = "btnBroadcast";
            this.btnBroadcast.Size = new System.Drawing.Size(100, 39);
            this.btnBroadcast.TabIndex = 0;
            this.btnBroadcast.TabStop = false;
            this.btnBroadcast.Text = "Broadcast";
            this.btnBroadcast.UseVisualStyleBackColor = true;
            this.btnBroadcast.Click += new System.EventHandler(this.btnBroadcast_Click);
            // 
            // btnGetInfo
            // 
            this.btnGetInfo.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnGetInfo.Enabled = false;
            this.btnGetInfo.Location = new System.Drawing.Point(103, 3);
            this.btnGetInfo.Name = "btnGetInfo";
            this.btnGetInfo.Size = new System.Drawing.Size(100, 39);
            this.btnGetInfo.TabIndex = 1;
            this.btnGetInfo.TabStop = false;
            this.btnGetInfo.Text = "Get";
            this.btnGetInfo.UseVisualStyleBackColor = true;
            this.btnGetInfo.Click += new System.EventHandler(this.btnGetInfo_Click);
            // 
            // btnSetInfo
            // 
            this.btnSetInfo.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnSetInfo.Enabled = false;
            this.btnSetInfo.Location = new System.Drawing.Point(203, 3);
            this.btnSetInfo.Name = "btnSetInfo";
            this.btnSetInfo.Size = new System.Drawing.Size(100, 39);
            this.btnSetInfo.TabIndex = 2;
            this.btnSetInfo.TabStop = false;
            this.btnSetInfo.Text = "Set";
            this.btnSetInfo.UseVisualStyleBackColor = true;
            this.btnSetInfo.Click += new System.EventHandler(this.btnSetInfo_Click);
            // 
            // btnUdp
            // 
            this.btnUdp.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnUdp.Location = new System.Drawing.Point(523, 3);
            this.btnUdp.Name = "btnUdp";
            this.btnUdp.Size = new System.Drawing.Size(110, 39);
            this.btnUdp.TabIndex = 2;
            this.btnUdp.TabStop = false;
            this.btnUdp.Text = "UDP Test";
            this.btnUdp.UseVisualStyleBackColor = true;
            this.btnUdp.Click += new System.EventHandler(this.btnUdp_Click);
            // 
            // pnlButton
            // 
            this.pnlButton.Controls.Add(this.btnUdp);
            this.pnlButton.Controls.Add(this.btnSetMacMark);
            this.pnlButton.Controls.Add(this.btnQuickSet);
            this.pnlButton.Controls.Add(this.btnDefInfo);
            this.pnlButton.Controls.Add(this.btnSetInfo);
            this.pnlButton.Controls.Add(this.btnGetInfo);
            this.pnlButton.Controls.Add(this.btnBroadcast);
            this.pnlButton.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlButton.Location = new System.Drawing.Point(0, 0);
            this.pnlButton.Name = "pnlButton";
            this.pnlButton.Padding = new System.Windows.Forms.Padding(3);
            this.pnlButton.Size = new System.Drawing.Size(792, 45);
            this.pnlButton.TabIndex = 58;
            // 
            // btnSetMacMark
            // 
            this.btnSetMacMark.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnSetMacMark.Location = new System.Drawing.Point(463, 3);
            this.btnSetMacMark.Name = "btnSetMacMark";
            this.btnSetMacMark.Size = new System.Drawing.Size(60, 39);
            this.btnSetMacMark.TabIndex = 99;
            this.btnSetMacMark.TabStop = false;
            this.btnSetMacMark.Text = "AM";
            this.btnSetMacMark.UseVisualStyleBackColor = true;
            this.btnSetMacMark.Visible = false;
            this.btnSetMacMark.Click += new System.EventHandler(this.btnSetMacMark_Click);
            // 
            // btnQuickSet
            // 
            this.btnQuickSet.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnQuickSet.Location = new System.Drawing.Point(403, 3);
            this.btnQuickSet.Name = "btnQuickSet";
            this.btnQuickSet.Size = new System.Drawing.Size(60, 39);
            this.btnQuickSet.TabIndex = 98;
            this.btnQuickSet.TabStop = false;
            this.btnQuickSet.Text = "QS";
            this.btnQuickSet.UseVisualStyleBackColor = true;
            this.btnQuickSet.Visible = false;
            this.btnQuickSet.Click += new System.EventHandler(this.btnQuickSet_Click);
            // 
            // btnDefInfo
            // 
            this.btnDefInfo.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnDefInfo.Location = new System.Drawing.Point(303, 3);
            this.btnDefInfo.Name = "btnDefInfo";
            this.btnDefInfo.Size = new System.Drawing.Size(100, 39);
            this.btnDefInfo.TabIndex = 97;
            this.btnDefInfo.TabStop = false;
            this.btnDefInfo.Text = "Default";
            this.btnDefInfo.UseVisualStyleBackColor = true;
            this.btnDefInfo.Click += new System.EventHandler(this.btnDefInfo_Click);
            // 
            // pnlRight
            // 
            this.pnlRight.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlRight.Controls.Add(this.txtTcpto);
            this.pnlRight.Controls.Add(this.txtMaxsk);
            this.pnlRight.Controls.Add(this.lblMaxsk);
            this.pnlRight.Controls.Add(this.lblTcpto);
            this.pnlRight.Controls.Add(this.txtIP);
            this.pnlRight.Controls.Add(this.txtGateWay);
            this.pnlRight.Controls.Add(this.txtNetMask);
            this.pnlRight.Controls.Add(this.txtPriDNS);
            this.pnlRight.Controls.Add(this.txtSecDNS);
            this.pnlRight.Controls.Add(this.txtMac);
            this.pnlRight.Controls.Add(this.txtPort);
            this.pnlRight.Controls.Add(this.txtRemoteIP);
            this.pnlRight.Controls.Add(this.txtRemotePort);
            this.pnlRight.Controls.Add(this.txtHosts);
            this.pnlRight.Controls.Add(this.txtDevName);
            this.pnlRight.Controls.Add(this.lblDevName);
            this.pnlRight.Controls.Add(this.lblHosts);
            this.pnlRight.Controls.Add(this.lblRemotePort);
            this.pnlRight.Controls.Add(this.lblRemoteIP);
            this.pnlRight.Controls.Add(this.lblPort);
            this.pnlRight.Controls.Add(this.lblMac);
            this.pnlRight.Controls.Add(this.lblSecDNS);
            this.pnlRight.Controls.Add(this.lblPriDNS);
            this.pnlRight.Controls.Add(this.lblNetMask);
            this.pnlRight.Controls.Add(this.lblGateWay);
            this.pnlRight.Controls.Add(this.lblIP);
            this.pnlRight.Controls.Add(this.cmbDnsMode);
            this.pnlRight.Controls.Add(this.lblDnsMode);
            this.pnlRight.Controls.Add(this.cmbDhcpMode);
            this.pnlRight.Controls.Add(this.lblDhcpMode);
            this.pnlRight.Controls.Add(this.cmbProtType);
            this.pnlRight.Controls.Add(this.cmbServType);
            this.pnlRight.Controls.Add(this.lblProtType);
            this.pnlRight.Controls.Add(this.lblServType);
            this.pnlRight.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlRight.Enabled = false;
            this.pnlRight.Location = new System.Drawing.Point(324, 45);
            this.pnlRight.Name = "pnlRight";
            this.pnlRight.Size = new System.Drawing.Size(468, 279);
            this.pnlRight.TabIndex = 62;
            // 
            // txtTcpto
            // 
            this.txtTcpto.Location = new System.Drawing.Point(354, 189);
            this.txtTcpto.Name = "txtTcpto";
            this.txtTcpto.Size = new System.Drawing.Size(100, 23);
            this.txtTcpto.TabIndex = 121;
            this.txtTcpto.TabStop = false;
            // 
            // txtMaxsk
            // 
            this.txtMaxsk.Enabled = false;
            this.txtMaxsk.Location = new System.Drawing.Point(130, 189);
            this.txtMaxsk.Name = "txtMaxsk";
            this.txtMaxsk.Size = new System.Drawing.Size(100, 23);
            this.txtMaxsk.TabIndex = 122;
            this.txtMaxsk.TabStop = false;
            // 
            // lblMaxsk
            // 
            this.lblMaxsk.AutoSize = true;
            this.lblMaxsk.Location = new System.Drawing.Point(12, 192);
            this.lblMaxsk.Name = "lblMaxsk";
            this.lblMaxsk.Size = new System.Drawing.Size(46, 17);
            this.lblMaxsk.TabIndex = 124;
            this.lblMaxsk.Text = "Maxsk";
            // 
            // lblTcpto
            // 
            this.lblTcpto.AutoSize = true;
            this.lblTcpto.Location = new System.Drawing.Point(236, 192);
            this.lblTcpto.Name = "lblTcpto";
            this.lblTcpto.Size = new System.Drawing.Size(41, 17);
            this.lblTcpto.TabIndex = 123;
            this.lblTcpto.Text = "Tcpto";
            // 
            // txtIP
            // 
            this.txtIP.Location = new System.Drawing.Point(130, 69);
            this.txtIP.Name = "txtIP";
            this.txtIP.Size = new System.Drawing.Size(100, 23);
            this.txtIP.TabIndex = 95;
            this.txtIP.TabStop = false;
            this.txtIP.Text = "192.168.10.115";
            // 
            // txtGateWay
            // 
            this.txtGateWay.Location = new System.Drawing.Point(130, 99);
            this.txtGateWay.Name = "txtGateWay";
            this.txtGateWay.Size = new System.Drawing.Size(100, 23);
            this.txtGateWay.TabIndex = 96;
            this.txtGateWay.TabStop = false;
            this.txtGateWay.Text = "192.168.10.1";
            // 
            // txtNetMask
            // 
            this.txtNetMask.Location = new System.Drawing.Point(354, 99);
            this.txtNetMask.Name = "txtNetMask";
            this.txtNetMask.Size = new System.Drawing.Size(100, 23);
            this.txtNetMask.TabIndex = 97;
            this.txtNetMask.TabStop = false;
            this.txtNetMask.Text = "255.255.255.0";
            // 
            // txtPriDNS
            // 
            this.txtPriDNS.Location = new System.Drawing.Point(130, 129);
            this.txtPriDNS.Name = "txtPriDNS";
            this.txtPriDNS.Size = new System.Drawing.Size(100, 23);
            this.txtPriDNS.TabIndex = 98;
            this.txtPriDNS.TabStop = false;
            // 
            // txtSecDNS
            // 
            this.txtSecDNS.Location = new System.Drawing.Point(354, 129);
            this.txtSecDNS.Name = "txtSecDNS";
            this.txtSecDNS.Size = new System.Drawing.Size(100, 23);
            this.txtSecDNS.TabIndex = 99;
            this.txtSecDNS.TabStop = false;
            // 
            // txtMac
            // 
            this.txtMac.Location = new System.Drawing.Point(354, 39);
            this.txtMac.Name = "txtMac";
            this.txtMac.ReadOnly = true;
            this.txtMac.Size = new System.Drawing.Size(100, 23);
            this.txtMac.TabIndex = 100;
            this.txtMac.TabStop = false;
            // 
            // txtPort
            // 
            this.txtPort.Location = new System.Drawing.Point(354, 69);
            this.txtPort.Name = "txtPort";
            this.txtPort.Size = new System.Drawing.Size(100, 23);
            this.txtPort.TabIndex = 101;
            this.txtPort.TabStop = false;
            this.txtPort.Text = "49152";
            // 
            // txtRemoteIP
            // 
            this.txtRemoteIP.Location = new System.Drawing.Point(130, 159);
            this.txtRemoteIP.Name = "txtRemoteIP";
            this.txtRemoteIP.Size = new System.Drawing.Size(100, 23);
            this.txtRemoteIP.TabIndex = 102;
            this.txtRemoteIP.TabStop = false;
            // 
            // txtRemotePort
            // 
            this.txtRemotePort.Location = new System.Drawing.Point(354, 159);
            this.txtRemotePort.Name = "txtRemotePort";
            this.txtRemotePort.Size = new System.Drawing.Size(100, 23);
            this.txtRemotePort.TabIndex = 103;
            this.txtRemotePort.TabStop = false;
            // 
            // txtHosts
            // 
            this.txtHosts.Location = new System.Drawing.Point(354, 219);
            this.txtHosts.Name = "txtHosts";
            this.txtHosts.Size = new System.Drawing.Size(100, 23);
            this.txtHosts.TabIndex = 104;
            this.txtHosts.TabStop = false;
            // 
            // txtDevName
            // 
            this.txtDevName.Enabled = false;
            this.txtDevName.Location = new System.Drawing.Point(130, 249);
            this.txtDevName.Name = "txtDevName";
            this.txtDevName.Size = new System.Drawing.Size(324, 23);
            this.txtDevName.TabIndex = 105;
            this.txtDevName.TabStop = false;
            // 
            // lblDevName
            // 
            this.lblDevName.AutoSize = true;
            this.lblDevName.Location = new System.Drawing.Point(12, 252);
            this.lblDevName.Name = "lblDevName";
            this.lblDevName.Size = new System.Drawing.Size(69, 17);
            this.lblDevName.TabIndex = 116;
            this.lblDevName.Text = "Dev Name";
            // 
            // lblHosts
            // 
            this.lblHosts.AutoSize = true;
            this.lblHosts.Location = new System.Drawing.Point(236, 222);
            this.lblHosts.Name = "lblHosts";
            this.lblHosts.Size = new System.Drawing.Size(82, 17);
            this.lblHosts.TabIndex = 115;
            this.lblHosts.Text = "Server Hosts";
            // 
            // lblRemotePort
            // 
            this.lblRemotePort.AutoSize = true;
            this.lblRemotePort.Location = new System.Drawing.Point(236, 162);
            this.lblRemotePort.Name = "lblRemotePort";
            this.lblRemotePort.Size = new System.Drawing.Size(73, 17);
            this.lblRemotePort.TabIndex = 114;
            this.lblRemotePort.Text = "Server Port";
            // 
            // lblRemoteIP
            // 
            this.lblRemoteIP.AutoSize = true;
            this.lblRemoteIP.Location = new System.Drawing.Point(12, 162);
            this.lblRemoteIP.Name = "lblRemoteIP";
            this.lblRemoteIP.Size = new System.Drawing.Size(60, 17);
            this.lblRemoteIP.TabIndex = 113;
            this.lblRemoteIP.Text = "Server IP";
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Location = new System.Drawing.Point(236, 72);
            this.lblPort.Name = "lblPort";
            this.lblPort.Size = new System.Drawing.Size(66, 17);
            this.lblPort.TabIndex = 112;
            this.lblPort.Text = "Local Port";
            // 
            // lblMac
            // 
            this.lblMac.AutoSize = true;
            this.lblMac.Location = new System.Drawing.Point(236, 42);
            this.lblMac.Name = "lblMac";
            this.lblMac.Size = new System.Drawing.Size(66, 17);
            this.lblMac.TabIndex = 111;
            this.lblMac.Text = "Mac Addr";
            // 
            // lblSecDNS
            // 
            this.lblSecDNS.AutoSize = true;
            this.lblSecDNS.Location = new System.Drawing.Point(236, 132);
            this.lblSecDNS.Name = "lblSecDNS";
            this.lblSecDNS.Size = new System.Drawing.Size(58, 17);
            this.lblSecDNS.TabIndex = 110;
            this.lblSecDNS.Text = "Sec DNS";
            // 
            // lblPriDNS
            // 
            this.lblPriDNS.AutoSize = true;
            this.lblPriDNS.Location = new System.Drawing.Point(12, 132);
            this.lblPriDNS.Name = "lblPriDNS";
            this.lblPriDNS.Size = new System.Drawing.Size(53, 17);
            this.lblPriDNS.TabIndex = 109;
            this.lblPriDNS.Text = "Pri DNS";
            // 
            // lblNetMask
            // 
            this.lblNetMask.AutoSize = true;
            this.lblNetMask.Location = new System.Drawing.Point(236, 102);
            this.lblNetMask.Name = "lblNetMask";
            this.lblNetMask.Size = new System.Drawing.Size(65, 17);
            this.lblNetMask.TabIndex = 108;
            this.lblNetMask.Text = "Net Mask";
            // 
            // lblGateWay
            // 
            this.lblGateWay.AutoSize = true;
            this.lblGateWay.Location = new System.Drawing.Point(12, 102);
            this.lblGateWay.Name = "lblGateWay";
            this.lblGateWay.Size = new System.Drawing.Size(57, 17);
            this.lblGateWay.TabIndex = 107;
            this.lblGateWay.Text = "Gateway";
            // 
            // lblIP
            // 
            this.lblIP.AutoSize = true;
            this.lblIP.Location = new System.Drawing.Point(12, 72);
            this.lblIP.Name = "lblIP";
            this.lblIP.Size = new System.Drawing.Size(53, 17);
            this.lblIP.TabIndex = 106;
            this.lblIP.Text = "Local IP";
            // 
            // cmbDnsMode
            // 
            this.cmbDnsMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDnsMode.FormattingEnabled = true;
            this.cmbDnsMode.Items.AddRange(new object[] {
            "DisEnabled",
            "Enabled"});
            this.cmbDnsMode.Location = new System.Drawing.Point(130, 218);
            this.cmbDnsMode.Name = "cmbDnsMode";
            this.cmbDnsMode.Size = new System.Drawing.Size(100, 25);
            this.cmbDnsMode.TabIndex = 92;
            this.cmbDnsMode.TabStop = false;
            this.cmbDnsMode.SelectedIndexChanged += new System.EventHandler(this.cmbDnsMode_SelectedIndexChanged);
            // 
            // lblDnsMode
            // 
            this.lblDnsMode.AutoSize = true;
            this.lblDnsMode.Location = new System.Drawing.Point(12, 222);
            this.lblDnsMode.Name = "lblDnsMode";
            this.lblDnsMode.Size = new System.Drawing.Size(73, 17);
            this.lblDnsMode.TabIndex = 94;
            this.lblDnsMode.Text = "DNS Mode";
            // 
            // cmbDhcpMode
            // 
            this.cmbDhcpMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbDhcpMode.FormattingEnabled = true;
            this.cmbDhcpMode.Items.AddRange(new object[] {
            "DisEnabled",
            "Enabled"});
            this.cmbDhcpMode.Location = new System.Drawing.Point(130, 38);
            this.cmbDhcpMode.Name = "cmbDhcpMode";
            this.cmbDhcpMode.Size = new System.Drawing.Size(100, 25);
            this.cmbDhcpMode.TabIndex = 91;
            this.cmbDhcpMode.TabStop = false;
            this.cmbDhcpMode.SelectedIndexChanged += new System.EventHandler(this.cmbDhcpMode_SelectedIndexChanged);
            // 
            // lblDhcpMode
            // 
            this.lblDhcpMode.AutoSize = true;
            this.lblDhcpMode.Location = new System.Drawing.Point(12, 42);
            this.lblDhcpMode.Name = "lblDhcpMode";
            this.lblDhcpMode.Size = new System.Drawing.Size(80, 17);
            this.lblDhcpMode.TabIndex = 93;
            this.lblDhcpMode.Text = "DHCP Mode";
            // 
            // cmbProtType
            // 
            this.cmbProtType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbProtType.FormattingEnabled = true;
            this.cmbProtType.Items.AddRange(new object[] {
            "TCP",
            "UDP"});
            this.cmbProtType.Location = new System.Drawing.Point(354, 8);
            this.cmbProtType.Name = "cmbProtType";
            this.cmbProtType.Size = new System.Drawing.Size(100, 25);
            this.cmbProtType.TabIndex = 88;
            this.cmbProtType.TabStop = false;
            // 
            // cmbServType
            // 
            this.cmbServType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbServType.FormattingEnabled = true;
            this.cmbServType.Items.AddRange(new object[] {
            "SERVER",
            "CLIENT"});
            this.cmbServType.Location = new System.Drawing.Point(130, 8);
            this.cmbServType.Name = "cmbServType";
            this.cmbServType.Size = new System.Drawing.Size(100, 25);
            this.cmbServType.TabIndex = 87;
            this.cmbServType.TabStop = false;
            this.cmbServType.SelectedIndexChanged += new System.EventHandler(this.cmbServType_SelectedIndexChanged);
            // 
            // lblProtType
            // 
            this.lblProtType.AutoSize = true;
            this.lblProtType.Location = new System.Drawing.Point(236, 12);
            this.lblProtType.Name = "lblProtType";
            this.lblProtType.Size = new System.Drawing.Size(89, 17);
            this.lblProtType.TabIndex = 90;
            this.lblProtType.Text = "Protocol Type";
            // 
            // lblServType
            // 
            this.lblServType.AutoSize = true;
            this.lblServType.Location = new System.Drawing.Point(12, 12);
            this.lblServType.Name = "lblServType";
            this.lblServType.Size = new System.Drawing.Size(77, 17);
            this.lblServType.TabIndex = 89;
            this.lblServType.Text = "Server Type";
            // 
            // pnlLeft
            // 
            this.pnlLeft.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pnlLeft.Controls.Add(this.listView_Dev);
            this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLeft.Location = new System.Drawing.Point(0, 45);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.Size = new System.Drawing.Size(324, 279);
            this.pnlLeft.TabIndex = 61;
            // 
            // listView_Dev
            // 
            this.listView_Dev.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listView_Dev.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colwifi,
            this.colip,
            this.colname,
            this.colmac});
            this.listView_Dev.ContextMenuStrip = this.contextMenuStrip;
            this.listView_Dev.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView_Dev.FullRowSelect = true;
            this.listView_Dev.HideSelection = false;
            this.listView_Dev.Location = new System.Drawing.Point(0, 0);
            this.listView_Dev.MultiSelect = false;
            this.listView_Dev.Name = "listView_Dev";
            this.listView_Dev.Size = new System.Drawing.Size(322, 277);
            this.listView_Dev.TabIndex = 13;
            this.listView_Dev.TabStop = false;
            this.listView_Dev.UseCompatibleStateImageBehavior = false;
            this.listView_Dev.View = System.Windows.Forms.View.Details;
            this.listView_Dev.SelectedIndexChanged += new System.EventHandler(this.listView_Dev_SelectedIndexChanged);
            // 
            // colwifi
            // 
            this.colwifi.Text = "WIFI";
            this.colwifi.Width = 40;
            // 
            // colip
            // 
            this.colip.Text = "IP";
            this.colip.Width = 100;
            // 
            // colname
            // 
            this.colname.Text = "Name";
            this.colname.Width = 70;
            // 
            // colmac
            // 
            this.colmac.Text = "Mac";
            this.colmac.Width = 100;
            // 
            // contextMenuStrip
            // 
            this.contextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsMenuItemClear,
            this.tsMenuItemCopy,
            this.tsMenuItemCopyAll});
            this.contextMenuStrip.Name = "contextMenuStrip1";
            this.contextMenuStrip.ShowImageMargin = false;
            this.contextMenuStrip.Size = new System.Drawing.Size(100, 70);
            // 
            // tsMenuItemClear
            // 
            this.tsMenuItemClear.Name = "tsMenuItemClear";
            this.tsMenuItemClear.Size = new System.Drawing.Size(99, 22);
            this.tsMenuItemClear.Text = "C&lear";
            this.tsMenuItemClear.Click += new System.EventHandler(this.tsMenuItemClear_Click);
            // 
            // tsMenuItemCopy
            // 
            this.tsMenuItemCopy.Name = "tsMenuItemCopy";
            this.tsMenuItemCopy.Size = new System.Drawing.Size(99, 22);
            this.tsMenuItemCopy.Text = "&Copy";
            this.tsMenuItemCopy.Click += new System.EventHandler(this.tsMenuItemCopy_Click);
            // 
            // tsMenuItemCopyAll
            // 
            this.tsMenuItemCopyAll.Name = "tsMenuItemCopyAll";
            this.tsMenuItemCopyAll.Size = new System.Drawing.Size(99, 22);
            this.tsMenuItemCopyAll.Text = "Copy &All";
            this.tsMenuItemCopyAll.Click += new System.EventHandler(this.tsMenuItemCopyAll_Click);
            // 
            // txtRes
            // 
            this.txtRes.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.txtRes.Location = new System.Drawing.Point(0, 324);
            this.txtRes.Multiline = true;
            this.txtRes.Name = "txtRes";
            this.txtRes.Size = new System.Drawing.Size(792, 162);
            this.txtRes.TabIndex = 63;
            // 
            // frmMain
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.ClientSize = new System.Drawing.Size(794, 516);
            this.Font = new System.Drawing.Font("微软雅黑", 9F);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmMain";
            this.Text = "Net Config";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.frmMain_FormClosed);
            this.Load += new System.EventHandler(this.frmMain_Load);
            this.Controls.SetChildIndex(this.titleControl, 0);
            this.Controls.SetChildIndex(this.pnlDrawing, 0);
            this.pnlDrawing.ResumeLayout(false);
            this.pnlDrawing.PerformLayout();
            this.pnlButton.ResumeLayout(false);
            this.pnlRight.ResumeLayout(false);
            this.pnlRight.PerformLayout();
            this.pnlLeft.ResumeLayout(false);
            this.contextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private System.Windows.Forms.Button btnBroadcast;
        private System.Windows.Forms.Button btnGetInfo;
        private System.Windows.Forms.Button btnSetInfo;
        private System.Windows.Forms.Button btnUdp;
        private System.Windows.Forms.Panel pnlButton;
        private System.Windows.Forms.Panel pnlRight;
        private System.Windows.Forms.TextBox txtIP;
        private System.Windows.Forms.TextBox txtGateWay;
        private System.Windows.Forms.TextBox txtNetMask;
        private System.Windows.Forms.TextBox txtPriDNS;
        private System.Windows.Forms.TextBox txtSecDNS;
        private System.Windows.Forms.TextBox txtMac;
        private System.Windows.Forms.TextBox txtPort;
        private System.Windows.Forms.TextBox txtRemoteIP;
        private System.Windows.Forms.TextBox txtRemotePort;
        private System.Windows.Forms.TextBox txtHosts;
        private System.Windows.Forms.TextBox txtDevName;
        private System.Windows.Forms.Label lblDevName;
        private System.Windows.Forms.Label lblHosts;
        private System.Windows.Forms.Label lblRemotePort;
        private System.Windows.Forms.Label lblRemoteIP;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.Label lblMac;
        private System.Windows.Forms.Label lblSecDNS;
        private System.Windows.Forms.Label lblPriDNS;
        private System.Windows.Forms.Label lblNetMask;
        private System.Windows.Forms.Label lblGateWay;
        private System.Windows.Forms.Label lblIP;
        private System.Windows.Forms.ComboBox cmbDnsMode;
        private System.Windows.Forms.Label lblDnsMode;
        private System.Windows.Forms.ComboBox cmbDhcpMode;
        private System.Windows.Forms.Label lblDhcpMode;
        private System.Windows.Forms.ComboBox cmbProtType;
        private System.Windows.Forms.ComboBox cmbServType;
        private System.Windows.Forms.Label lblProtType;
        private System.Windows.Forms.Label lblServType;
        private System.Windows.Forms.Panel pnlLeft;
        private System.Windows.Forms.ListView listView_Dev;
        private System.Windows.Forms.ColumnHeader colip;
        private System.Windows.Forms.ColumnHeader colname;
        internal System.Windows.Forms.ColumnHeader colmac;
        private System.Windows.Forms.TextBox txtRes;
        private System.Windows.Forms.TextBox txtTcpto;
        private System.Windows.Forms.TextBox txtMaxsk;
        private System.Windows.Forms.Label lblMaxsk;
        private System.Windows.Forms.Label lblTcpto;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem tsMenuItemClear;
        private System.Windows.Forms.ToolStripMenuItem tsMenuItemCopy;
        private System.Windows.Forms.ToolStripMenuItem tsMenuItemCopyAll;
        private System.Windows.Forms.ColumnHeader colwifi;
        private System.Windows.Forms.Button btnQuickSet;
        private System.Windows.Forms.Button btnDefInfo;
        private System.Windows.Forms.Button btnSetMacMark;
    }
}
