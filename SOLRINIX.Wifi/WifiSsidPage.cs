/*
 * The page that WifiSTA and WifiAP share, laid out like WifiType: it loads a WifiSsidParameters
 * object into text boxes and drop-down lists and writes the edits back into that same object, so
 * the page and its caller share one instance. Auth, Encry, DHCP and Channel are stored as the
 * position of the chosen item in its list; Mode is kept as given. Texts read from a device block
 * keep their '\0' padding, which is trimmed for display. The IP boxes can be edited only with DHCP
 * off, and Channel shows only on the AP page. The buttons only raise events, with the page as the
 * sender, and leave navigation to the host.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLRINIX.Device;

namespace SOLRINIX.Wifi
{
    public class WifiSsidPage : UserControl
    {
        protected WifiSsidParameters WSsid = new WifiSsidParameters();
        private readonly bool ap;
        private IContainer components = null;

        protected WifiSsidPage(bool ap)
        {
            this.ap = ap;
            InitializeComponent();
            lblChannel.Visible = cmbChannel.Visible = ap;
            SetSsid(WSsid);
        }

        protected void SetSsid(WifiSsidParameters ssid)
        {
            WSsid = ssid;
            txtSSID.Text = WSsid.SSID.TrimEnd('\0');
            txtKey.Text = WSsid.Key.TrimEnd('\0');
            // Each index must be from -1 to one less than its item count, or the setter throws.
            cmbAuth.SelectedIndex = WSsid.Auth;
            cmbEncry.SelectedIndex = WSsid.Encry;
            if (ap) cmbChannel.SelectedIndex = WSsid.Channel;
            cmbDHCP.SelectedIndex = WSsid.DHCP;
            txtIp.Text = WSsid.Ip.TrimEnd('\0');
            txtMask.Text = WSsid.Mask.TrimEnd('\0');
            txtGateway.Text = WSsid.Gateway.TrimEnd('\0');
        }

        protected WifiSsidParameters GetSsid()
        {
            WSsid.SSID = txtSSID.Text;
            WSsid.Key = txtKey.Text;
            WSsid.Auth = cmbAuth.SelectedIndex;
            WSsid.Encry = cmbEncry.SelectedIndex;
            if (ap) WSsid.Channel = cmbChannel.SelectedIndex;
            WSsid.DHCP = cmbDHCP.SelectedIndex;
            WSsid.Ip = txtIp.Text;
            WSsid.Mask = txtMask.Text;
            WSsid.Gateway = txtGateway.Text;
            return WSsid;
        }

        public event EventHandler ClickPrevious;
        public event EventHandler ClickNext;

        private void btnPrevious_Click(object sender, EventArgs e)
        {
            if (ClickPrevious != null) ClickPrevious(this, e);
        }
        private void btnNext_Click(object sender, EventArgs e)
        {
            if (ClickNext != null) ClickNext(this, e);
        }

        private void cmbDHCP_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 1 (ON) disables the address boxes; OFF or no selection enables them.
            txtIp.Enabled = txtMask.Enabled = txtGateway.Enabled = cmbDHCP.SelectedIndex != 1;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Puts a label and its box in one of two columns and five rows.
        /// </summary>
        private void AddField(string text, Control box, int column, int row)
        {
            Label label = new Label();
            label.AutoSize = true;
            label.Location = new Point(12 + 204 * column, 7 + 26 * row);
            label.Text = text;
            box.Location = new Point(99 + 204 * column, 4 + 26 * row);
            box.Size = new Size(99, 23);
            if (box is ComboBox) ((ComboBox)box).DropDownStyle = ComboBoxStyle.DropDownList;
            Controls.Add(label);
            Controls.Add(box);
            if (box == cmbChannel) lblChannel = label;
        }

        /// <summary>
        /// Item order sets the stored indexes: OPEN is Auth 0, NONE is Encry 0, OFF is DHCP 0, and
        /// Channel 0 is Auto.
        /// </summary>
        private void InitializeComponent()
        {
            txtSSID = new TextBox { Name = "txtSSID", MaxLength = 24 };
            txtKey = new TextBox { Name = "txtKey", MaxLength = 32 };
            cmbAuth = new ComboBox { Name = "cmbAuth" }; cmbAuth.Items.AddRange(new object[] { "OPEN", "SHARED", "WPAPSK", "WPA2PSK" });
            cmbEncry = new ComboBox { Name = "cmbEncry" }; cmbEncry.Items.AddRange(new object[] { "NONE", "WEP", "TKIP", "AES" });
            cmbDHCP = new ComboBox { Name = "cmbDHCP" }; cmbDHCP.Items.AddRange(new object[] { "OFF", "ON" });
            cmbChannel = new ComboBox { Name = "cmbChannel" }; cmbChannel.Items.Add("Auto");
            for (int i = 1; i <= 13; i++) cmbChannel.Items.Add(i.ToString());
            txtIp = new TextBox { Name = "txtIp", MaxLength = 15 };
            txtMask = new TextBox { Name = "txtMask", MaxLength = 15 };
            txtGateway = new TextBox { Name = "txtGateway", MaxLength = 15 };
            pnlButton = new Panel();
            btnNext = new Button();
            btnPrevious = new Button();
            SuspendLayout();
            AddField("SSID:", txtSSID, 0, 0);
            AddField("Key:", txtKey, 1, 0);
            AddField("Auth:", cmbAuth, 0, 1);
            AddField("Encry:", cmbEncry, 1, 1);
            AddField("DHCP:", cmbDHCP, 0, 2);
            AddField("Channel:", cmbChannel, 1, 2);
            AddField("IP:", txtIp, 0, 3);
            AddField("Mask:", txtMask, 1, 3);
            AddField("Gateway:", txtGateway, 0, 4);
            cmbDHCP.SelectedIndexChanged += new EventHandler(cmbDHCP_SelectedIndexChanged);
            // 
            // pnlButton
            // 
            pnlButton.Controls.Add(btnNext);
            pnlButton.Controls.Add(btnPrevious);
            pnlButton.Dock = DockStyle.Bottom;
            pnlButton.Name = "pnlButton";
            pnlButton.Size = new Size(414, 36);
            btnNext.Dock = DockStyle.Right;
            btnNext.Name = "btnNext";
            btnNext.Size = new Size(75, 36);
            btnNext.Text = "Next";
            btnNext.UseVisualStyleBackColor = true;
            btnNext.Click += new EventHandler(btnNext_Click);
            btnPrevious.Dock = DockStyle.Left;
            btnPrevious.Name = "btnPrevious";
            btnPrevious.Size = new Size(75, 36);
            btnPrevious.Text = "Previous";
            btnPrevious.UseVisualStyleBackColor = true;
            btnPrevious.Click += new EventHandler(btnPrevious_Click);
            Controls.Add(pnlButton);
            Size = new Size(414, 170);
            ResumeLayout(false);
            PerformLayout();
        }

        private TextBox txtSSID;
        private TextBox txtKey;
        private ComboBox cmbAuth;
        private ComboBox cmbEncry;
        private ComboBox cmbDHCP;
        private Label lblChannel;
        private ComboBox cmbChannel;
        private TextBox txtIp;
        private TextBox txtMask;
        private TextBox txtGateway;
        private Panel pnlButton;
        private Button btnNext;
        private Button btnPrevious;
    }

    /// <summary>
    /// WIFI STA模式参数页
    /// </summary>
    public class WifiSTA : WifiSsidPage
    {
        public WifiSTA() : base(false) { }

        public void SetSTA(WifiSsidParameters sta) { SetSsid(sta); }

        public WifiSsidParameters GetSTA() { return GetSsid(); }
    }

    /// <summary>
    /// WIFI AP模式参数页
    /// </summary>
    public class WifiAP : WifiSsidPage
    {
        public WifiAP() : base(true) { }

        public void SetAP(WifiSsidParameters ap) { SetSsid(ap); }

        public WifiSsidParameters GetAP() { return GetSsid(); }
    }
}
