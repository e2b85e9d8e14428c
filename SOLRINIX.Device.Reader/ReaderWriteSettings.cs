/*
 * Lets the user choose how the reader connects and keeps that choice in the static IniSettings
 * values. The constructor lists the serial ports and sets a default baud rate. Load then replaces
 * those defaults with the stored settings. Checking a radio button enables only the matching input
 * panel. OK copies every field back to IniSettings and closes the dialog with DialogResult.OK.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLRINIX.Device.Reader;
using SOLRINIX.Bases;
using SOLRINIX.Bases.Controls;
using System.IO.Ports;

namespace SOLRINIX.Device.Reader
{
    public class ReaderWriteSettings : BaseForm
    {
        private Panel pnlComm;
        private Panel pnlNetBody;
        private TextBox txtIPPort;
        private Label pblRemotePort;
        private TextBox txtIP;
        private Label lblRemoteIP;
        private Panel pnlSerialBody;
        private ComboBox cmbBaudRate;
        private Label lblBaudRate;
        private ComboBox cmbPortName;
        private Label lblPortName;
        private Button btnOK;
        private Panel panel2;
        private Panel panel1;
        private RadioButton rdbUsb;
        private RadioButton rdbNet;
        private RadioButton rdbSerial;
        private IContainer components = null;

        public ReaderWriteSettings()
        {
            InitializeComponent();

            foreach (string portName in SerialPort.GetPortNames())
            {
                this.cmbPortName.Items.Add(portName);
            }
            // When no serial ports exist, nothing is selected and the port combo's Text stays
            // empty, so OK stores that empty text as PortName.
            if (this.cmbPortName.Items.Count > 0)
                this.cmbPortName.SelectedIndex = 0;
            // 9600 is one of the DropDownList items, so this selects it; Load later replaces it
            // with the stored rate.
            this.cmbBaudRate.Text = "9600";
        }

        public override void ChangeLanguage()
        {
            this.ChangeFont(this);

            IniSettings.LngType lng = IniSettings.AppsLanguage;
            // Chinese gets its own labels; every other language value falls to the English
            // default.
            switch (lng)
            {
                case IniSettings.LngType.Chinese:
                    this.Text = "参数配置";
                    this.rdbSerial.Text = "串口通讯";
                    this.rdbNet.Text = "网络通讯";
                    this.rdbUsb.Text = "USB通讯";
                    this.lblPortName.Text = "串口号:";
                    this.lblBaudRate.Text = "波特率:";
                    this.lblRemoteIP.Text = "目标IP:";
                    this.pblRemotePort.Text = "目标端口";
                    this.btnOK.Text = "确定";
                    break;
                default:
                    this.Text = "SETTINGS";
                    this.rdbSerial.Text = "SERIALPORT";
                    this.rdbNet.Text = "NET";
                    this.rdbUsb.Text = "USB";
                    this.lblPortName.Text = "PortName:";
                    this.lblBaudRate.Text = "BaudRate:";
                    this.lblRemoteIP.Text = "Dest IP:";
                    this.pblRemotePort.Text = "Dest Port:";
                    this.btnOK.Text = "OK";
                    break;
            }
        }

        private void ReaderWriteSettings_Load(object sender, EventArgs e)
        {
            // Reloads the stored values before they are read below. If Communication matches none
            // of the three cases, no radio is checked, CheckedChanged never fires, and both panels
            // keep their designer Enabled state.
            IniSettings.LoadCommunication();
            switch (IniSettings.Communication)
            {
                case IniSettings.CommType.Serial:
                    this.rdbSerial.Checked = true;
                    break;
                case IniSettings.CommType.Net:
                    this.rdbNet.Checked = true;
                    break;
                case IniSettings.CommType.USB:
                    this.rdbUsb.Checked = true;
                    break;
            }

            this.cmbPortName.Text = IniSettings.PortName;
            this.cmbBaudRate.Text = IniSettings.BaudRate.ToString();
            this.txtIP.Text = IniSettings.IP;
            this.txtIPPort.Text = IniSettings.IPPort.ToString();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // USB is the fallback whenever neither serial nor network is checked, including when
            // no radio is checked at all.
            if (this.rdbSerial.Checked)
                IniSettings.Communication = IniSettings.CommType.Serial;
            else if (this.rdbNet.Checked)
                IniSettings.Communication = IniSettings.CommType.Net;
            else
                IniSettings.Communication = IniSettings.CommType.USB;

            // All four values are saved whatever the mode, so the inactive mode's fields keep what
            // the form showed. Convert.ToInt32 throws on non-integer text before DialogResult is
            // set, leaving earlier assignments already made.
            IniSettings.PortName = this.cmbPortName.Text;
            IniSettings.BaudRate = Convert.ToInt32(this.cmbBaudRate.Text);
            IniSettings.IP = this.txtIP.Text;
            IniSettings.IPPort = Convert.ToInt32(this.txtIPPort.Text);
            this.DialogResult = DialogResult.OK;
        }

        private void CommType_CheckedChanged(object sender, EventArgs e)
        {
            // Both panels are disabled first so the previously active one turns off. USB enables
            // neither. The handler runs for both the unchecked and the newly checked button, and
            // both runs end in the same state.
            this.pnlSerialBody.Enabled = this.pnlNetBody.Enabled = false;
            if (this.rdbSerial.Checked)
                this.pnlSerialBody.Enabled = true;
            else if (this.rdbNet.Checked)
                this.pnlNetBody.Enabled = true;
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
        /// The radio row docks to the top and the OK row to the bottom. pnlComm fills the middle
        /// and holds the serial and network panels docked left, side by side. The radios share
        /// panel1, which makes them mutually exclusive.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ReaderWriteSettings));
            this.panel2 = new Panel();
            this.btnOK = new Button();
            this.pnlComm = new Panel();
            this.pnlNetBody = new Panel();
            this.txtIPPort = new TextBox();
            this.pblRemotePort = new Label();
            this.txtIP = new TextBox();
            this.lblRemoteIP = new Label();
            this.pnlSerialBody = new Panel();
            this.cmbBaudRate = new ComboBox();
            this.lblBaudRate = new Label();
            this.cmbPortName = new ComboBox();
            this.lblPortName = new Label();
            this.panel1 = new Panel();
            this.rdbUsb = new RadioButton();
            this.rdbNet = new RadioButton();
            this.rdbSerial = new RadioButton();
            this.pnlDrawing.SuspendLayout();
            this.panel2.SuspendLayout();
            this.pnlComm.SuspendLayout();
            this.pnlNetBody.SuspendLayout();
            this.pnlSerialBody.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // titleControl
            // 
            this.titleControl.Font = new Font("微软雅黑", 9F);
            this.titleControl.Size = new Size(480, 28);
            // 
            // pnlDrawing
            // 
            this.pnlDrawing.Controls.Add(this.pnlComm);
            this.pnlDrawing.Controls.Add(this.panel2);
            this.pnlDrawing.Controls.Add(this.panel1);
            this.pnlDrawing.Font = new Font("微软雅黑", 9F);
            this.pnlDrawing.Padding = new Padding(3);
            this.pnlDrawing.Size = new Size(480, 152);
            // 
            // panel2
            // 
            this.panel2.BorderStyle = BorderStyle.FixedSingle;
            this.panel2.Controls.Add(this.btnOK);
            this.panel2.Dock = DockStyle.Bottom;
            this.panel2.Location = new Point(3, 107);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(472, 40);
            this.panel2.TabIndex = 25;
            // 
            // btnOK
            // 
            this.btnOK.Location = new Point(172, 6);
            this.btnOK.Margin = new Padding(3, 4, 3, 4);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(120, 30);
            this.btnOK.TabIndex = 24;
            this.btnOK.TabStop = false;
            this.btnOK.Text = "&OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // pnlComm
            // 
            this.pnlComm.BorderStyle = BorderStyle.FixedSingle;
            this.pnlComm.Controls.Add(this.pnlNetBody);
            this.pnlComm.Controls.Add(this.pnlSerialBody);
            this.pnlComm.Dock = DockStyle.Fill;
            this.pnlComm.Location = new Point(3, 35);
            this.pnlComm.Name = "pnlComm";
            this.pnlComm.Padding = new Padding(3);
            this.pnlComm.Size = new Size(472, 72);
            this.pnlComm.TabIndex = 23;
            // 
            // pnlNetBody
            // 
            this.pnlNetBody.AutoSize = true;
            this.pnlNetBody.Controls.Add(this.txtIPPort);
            this.pnlNetBody.Controls.Add(this.pblRemotePort);
            this.pnlNetBody.Controls.Add(this.txtIP);
            this.pnlNetBody.Controls.Add(this.lblRemoteIP);
            this.pnlNetBody.Dock = DockStyle.Left;
            this.pnlNetBody.Location = new Point(235, 3);
            this.pnlNetBody.Name = "pnlNetBody";
            this.pnlNetBody.Padding = new Padding(3);
            this.pnlNetBody.Size = new Size(232, 64);
            this.pnlNetBody.TabIndex = 23;
            // 
            // txtIPPort
            // 
            this.txtIPPort.Location = new Point(106, 35);
            this.txtIPPort.Name = "txtIPPort";
            this.txtIPPort.Size = new Size(120, 23);
            this.txtIPPort.TabIndex = 7;
            this.txtIPPort.Text = "49152";
            // 
            // pblRemotePort
            // 
            this.pblRemotePort.Location = new Point(6, 35);
            this.pblRemotePort.Margin = new Padding(3);
            this.pblRemotePort.Name = "pblRemotePort";
            this.pblRemotePort.Size = new Size(100, 26);
            this.pblRemotePort.TabIndex = 6;
            this.pblRemotePort.Text = "Remote Port:";
            this.pblRemotePort.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // txtIP
            // 
            this.txtIP.Location = new Point(106, 5);
            this.txtIP.Name = "txtIP";
            this.txtIP.Size = new Size(120, 23);
            this.txtIP.TabIndex = 5;
            this.txtIP.Text = "192.168.0.120";
            // 
            // lblRemoteIP
            // 
            this.lblRemoteIP.Location = new Point(3, 3);
            this.lblRemoteIP.Margin = new Padding(3);
            this.lblRemoteIP.Name = "lblRemoteIP";
            this.lblRemoteIP.Size = new Size(100, 26);
            this.lblRemoteIP.TabIndex = 0;
            this.lblRemoteIP.Text = "Remote IP:";
            this.lblRemoteIP.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // pnlSerialBody
            // 
            this.pnlSerialBody.AutoSize = true;
            this.pnlSerialBody.Controls.Add(this.cmbBaudRate);
            this.pnlSerialBody.Controls.Add(this.lblBaudRate);
            this.pnlSerialBody.Controls.Add(this.cmbPortName);
            this.pnlSerialBody.Controls.Add(this.lblPortName);
            this.pnlSerialBody.Dock = DockStyle.Left;
            this.pnlSerialBody.Location = new Point(3, 3);
            this.pnlSerialBody.Name = "pnlSerialBody";
            this.pnlSerialBody.Padding = new Padding(3);
            this.pnlSerialBody.Size = new Size(232, 64);
            this.pnlSerialBody.TabIndex = 24;
            // 
            // cmbBaudRate
            // 
            this.cmbBaudRate.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbBaudRate.FormattingEnabled = true;
            this.cmbBaudRate.Items.AddRange(new object[] {
            "1200",
            "9600",
            "14400",
            "19200",
            "38400",
            "56000",
            "57600",
            "115200"});
            this.cmbBaudRate.Location = new Point(106, 35);
            this.cmbBaudRate.Margin = new Padding(3, 7, 3, 7);
            this.cmbBaudRate.Name = "cmbBaudRate";
            this.cmbBaudRate.Size = new Size(120, 25);
            this.cmbBaudRate.TabIndex = 3;
            this.cmbBaudRate.TabStop = false;
            // 
            // lblBaudRate
            // 
            this.lblBaudRate.Location = new Point(6, 35);
            this.lblBaudRate.Margin = new Padding(3);
            this.lblBaudRate.Name = "lblBaudRate";
            this.lblBaudRate.Size = new Size(100, 26);
            this.lblBaudRate.TabIndex = 2;
            this.lblBaudRate.Text = "BaudRate:";
            this.lblBaudRate.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // cmbPortName
            // 
            this.cmbPortName.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbPortName.FormattingEnabled = true;
            this.cmbPortName.Location = new Point(106, 3);
            this.cmbPortName.Margin = new Padding(3, 7, 3, 7);
            this.cmbPortName.Name = "cmbPortName";
            this.cmbPortName.Size = new Size(120, 25);
            this.cmbPortName.TabIndex = 1;
            this.cmbPortName.TabStop = false;
            // 
            // lblPortName
            // 
            this.lblPortName.Location = new Point(6, 3);
            this.lblPortName.Margin = new Padding(3);
            this.lblPortName.Name = "lblPortName";
            this.lblPortName.Size = new Size(100, 26);
            this.lblPortName.TabIndex = 0;
            this.lblPortName.Text = "Serial Port:";
            this.lblPortName.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // panel1
            // 
            this.panel1.BorderStyle = BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.rdbUsb);
            this.panel1.Controls.Add(this.rdbNet);
            this.panel1.Controls.Add(this.rdbSerial);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(3, 3);
            this.panel1.Name = "panel1";
            this.panel1.Padding = new Padding(3);
            this.panel1.Size = new Size(472, 32);
            this.panel1.TabIndex = 91;
            // 
            // rdbUsb
            // 
            this.rdbUsb.Dock = DockStyle.Left;
            this.rdbUsb.Location = new Point(243, 3);
            this.rdbUsb.Name = "rdbUsb";
            this.rdbUsb.Size = new Size(120, 24);
            this.rdbUsb.TabIndex = 2;
            this.rdbUsb.TabStop = true;
            this.rdbUsb.Text = "USB";
            this.rdbUsb.UseVisualStyleBackColor = true;
            this.rdbUsb.CheckedChanged += new EventHandler(this.CommType_CheckedChanged);
            // 
            // rdbNet
            // 
            this.rdbNet.Dock = DockStyle.Left;
            this.rdbNet.Location = new Point(123, 3);
            this.rdbNet.Name = "rdbNet";
            this.rdbNet.Size = new Size(120, 24);
            this.rdbNet.TabIndex = 1;
            this.rdbNet.TabStop = true;
            this.rdbNet.Text = "NET";
            this.rdbNet.UseVisualStyleBackColor = true;
            this.rdbNet.CheckedChanged += new EventHandler(this.CommType_CheckedChanged);
            // 
            // rdbSerial
            // 
            this.rdbSerial.Dock = DockStyle.Left;
            this.rdbSerial.Location = new Point(3, 3);
            this.rdbSerial.Name = "rdbSerial";
            this.rdbSerial.Size = new Size(120, 24);
            this.rdbSerial.TabIndex = 0;
            this.rdbSerial.TabStop = true;
            this.rdbSerial.Text = "SerialPort";
            this.rdbSerial.UseVisualStyleBackColor = true;
            this.rdbSerial.CheckedChanged += new EventHandler(this.CommType_CheckedChanged);
            // 
            // ReaderWriteSettings
            // 
            this.AutoScaleMode = AutoScaleMode.Inherit;
            this.ClientSize = new Size(480, 180);
            this.Font = new Font("微软雅黑", 9F);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ReaderWriteSettings";
            this.Text = "Settings";
            this.TopMost = true;
            this.Load += new EventHandler(this.ReaderWriteSettings_Load);
            this.pnlDrawing.ResumeLayout(false);
            this.panel2.ResumeLayout(false);
            this.pnlComm.ResumeLayout(false);
            this.pnlComm.PerformLayout();
            this.pnlNetBody.ResumeLayout(false);
            this.pnlNetBody.PerformLayout();
            this.pnlSerialBody.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
