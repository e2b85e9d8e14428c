/*
 * Loads a WifiPubParameters object into drop-down lists and text boxes, then writes the edits
 * back. Each enumerated field is stored as the position of the chosen item in its list. SetPub
 * fills the controls and GetPub copies changed values back into that same object, so the page and
 * its caller share one instance. The buttons only raise events and leave navigation to the host;
 * the type list starts disabled and Previous starts hidden.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SOLRINIX.Device;

namespace SOLRINIX.Wifi
{
    public class WifiType : UserControl
    {
        /// <summary>
        /// Default target for the parameterless constructor. It is public, so assigning it directly
        /// skips SetPub: the controls keep showing the old values, but the next GetPub writes into
        /// the newly assigned object.
        /// </summary>
        public WifiPubParameters WPub = new WifiPubParameters();
        /// <summary>
        /// Never assigned in InitializeComponent, so Dispose finds it null and only the base
        /// disposal runs.
        /// </summary>
        private IContainer components = null;

        public WifiType()
        {
            // Must run before SetPub, which writes into the controls created here.
            InitializeComponent();
            this.SetPub(WPub);
        }
        /// <summary>
        /// Keeps the caller's object by reference; later GetPub calls change it in place.
        /// </summary>
        public WifiType(WifiPubParameters pub)
        {
            InitializeComponent();
            WPub = pub;
            this.SetPub(WPub);
        }

        /// <summary>
        /// Rebinds WPub first, so the object passed here becomes the one GetPub later changes and
        /// returns.
        /// </summary>
        public void SetPub(WifiPubParameters pub)
        {
            WPub = pub;

            // Each index must be from -1 to one less than its item count, or the SelectedIndex
            // setter throws.
            cmbPType.SelectedIndex = WPub.Type;
            // Index 0 is AP and 1 is STA.
            cmbPMode.SelectedIndex = WPub.Mode;
            // MaxLength 5 only limits typing, so a longer number set here is still shown in full.
            txtTcpto.Text = WPub.Tcpto.ToString();
            txtMaxsk.Text = WPub.Maxsk.ToString();
            // Setting this can raise SelectedIndexChanged, which sets whether the remote IP box is
            // enabled for the loaded role.
            cmbPServer.SelectedIndex = WPub.Server;
            // Index 0 is TCP and 1 is UDP.
            cmbProtocol.SelectedIndex = WPub.Protocol;
            txtPRemotePort.Text = WPub.RemotePort.ToString();
            // A null RemoteIP shows as empty text, and GetPub then sees "" differ from null and
            // stores "".
            txtPRemoteIP.Text = WPub.RemoteIP;
        }

        /// <summary>
        /// Returns the instance given to SetPub, not a copy. Convert.ToInt32 throws on empty or
        /// non-numeric text, and any fields already written stay changed.
        /// </summary>
        public WifiPubParameters GetPub()
        {
            // A selection of -1 is stored as -1. cmbPType is disabled, so its index changes only
            // through SetPub.
            if (cmbPType.SelectedIndex != WPub.Type) WPub.Type = cmbPType.SelectedIndex;
            if (cmbPMode.SelectedIndex != WPub.Mode) WPub.Mode = cmbPMode.SelectedIndex;
            // Parses the text a second time only when it differs; for example "150" against a
            // stored 150 writes nothing.
            if (Convert.ToInt32(txtTcpto.Text) != WPub.Tcpto) WPub.Tcpto = Convert.ToInt32(txtTcpto.Text);
            if (Convert.ToInt32(txtMaxsk.Text) != WPub.Maxsk) WPub.Maxsk = Convert.ToInt32(txtMaxsk.Text);
            // With Server (0) chosen the IP box is disabled, but its text is still copied back
            // below.
            if (cmbPServer.SelectedIndex != WPub.Server) WPub.Server = cmbPServer.SelectedIndex;
            if (cmbProtocol.SelectedIndex != WPub.Protocol) WPub.Protocol = cmbProtocol.SelectedIndex;
            // Compared as text, so "049152" counts as a change and is stored as 49152.
            if (txtPRemotePort.Text != WPub.RemotePort.ToString()) WPub.RemotePort = Convert.ToInt32(txtPRemotePort.Text);
            if (txtPRemoteIP.Text != WPub.RemoteIP) WPub.RemoteIP = txtPRemoteIP.Text;

            return WPub;
        }

        /// <summary>
        /// Private backing event behind the public add and remove accessors below.
        /// </summary>
        private event EventHandler ClickPreviousEvent;
        /// <summary>
        /// Handlers added here go to the private event, so only this class can raise it.
        /// </summary>
        public event EventHandler ClickPrevious
        {
            add { ClickPreviousEvent += value; }
            remove { ClickPreviousEvent -= value; }
        }

        private event EventHandler ClickNextEvent;
        public event EventHandler ClickNext
        {
            add { ClickNextEvent += value; }
            remove { ClickNextEvent -= value; }
        }

        /// <summary>
        /// Previous starts hidden, so this runs only after the host makes the button visible.
        /// </summary>
        private void btnPrevious_Click(object sender, EventArgs e)
        {
            // Passes this page, not the button, as the sender.
            if (ClickPreviousEvent != null) ClickPreviousEvent(this, e);
        }
        private void btnNext_Click(object sender, EventArgs e)
        {
            // As with Previous, nothing is raised when no handler is attached.
            if (ClickNextEvent != null) ClickNextEvent(this, e);
        }

        /// <summary>
        /// Only enables or disables the box and keeps its text, so switching to Server and back
        /// leaves the old address in place.
        /// </summary>
        private void cmbPServer_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index 0 (Server) disables the remote IP box; Client or no selection (-1) enables it.
            if (cmbPServer.SelectedIndex == 0) txtPRemoteIP.Enabled = false;
            else txtPRemoteIP.Enabled = true;
        }

        /// <summary>
        /// base.Dispose also disposes the child controls added in InitializeComponent.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Item order sets the stored indexes: WIFI, WIFI-LAN and WIFI-WAN are 0 to 2, Server comes
        /// before Client, and TCP before UDP. SetPub in the constructors replaces the default texts
        /// 150, 32 and 49152.
        /// </summary>
        private void InitializeComponent()
        {
            this.cmbProtocol = new System.Windows.Forms.ComboBox();
            this.lblPProtocol = new System.Windows.Forms.Label();
            this.cmbPServer = new System.Windows.Forms.ComboBox();
            this.lblPServer = new System.Windows.Forms.Label();
            this.cmbPMode = new System.Windows.Forms.ComboBox();
            this.lblPMode = new System.Windows.Forms.Label();
            this.cmbPType = new System.Windows.Forms.ComboBox();
            this.lblPType = new System.Windows.Forms.Label();
            this.txtTcpto = new System.Windows.Forms.TextBox();
            this.lblPTcpto = new System.Windows.Forms.Label();
            this.txtMaxsk = new System.Windows.Forms.TextBox();
            this.lblPMaxsk = new System.Windows.Forms.Label();
            this.pnlButton = new System.Windows.Forms.Panel();
            this.btnNext = new System.Windows.Forms.Button();
            this.btnPrevious = new System.Windows.Forms.Button();
            this.txtPRemoteIP = new System.Windows.Forms.TextBox();
            this.lblPRemoteIP = new System.Windows.Forms.Label();
            this.txtPRemotePort = new System.Windows.Forms.TextBox();
            this.lblPRemotePort = new System.Windows.Forms.Label();
            this.pnlButton.SuspendLayout();
            this.SuspendLayout();
            // 
            // cmbProtocol
            // 
            this.cmbProtocol.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbProtocol.DropDownWidth = 100;
            this.cmbProtocol.FormattingEnabled = true;
            this.cmbProtocol.Items.AddRange(new object[] {
            "TCP",
            "UDP"});
            this.cmbProtocol.Location = new System.Drawing.Point(303, 37);
            this.cmbProtocol.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmbProtocol.Name = "cmbProtocol";
            this.cmbProtocol.Size = new System.Drawing.Size(99, 25);
            this.cmbProtocol.TabIndex = 2329;
            // 
            // lblPProtocol
            // 
            this.lblPProtocol.AutoSize = true;
            this.lblPProtocol.Location = new System.Drawing.Point(216, 42);
            this.lblPProtocol.Name = "lblPProtocol";
            this.lblPProtocol.Size = new System.Drawing.Size(60, 17);
            this.lblPProtocol.TabIndex = 2328;
            this.lblPProtocol.Text = "Protocol:";
            this.lblPProtocol.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbPServer
            // 
            this.cmbPServer.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPServer.DropDownWidth = 100;
            this.cmbPServer.FormattingEnabled = true;
            this.cmbPServer.Items.AddRange(new object[] {
            "Server",
            "Client"});
            this.cmbPServer.Location = new System.Drawing.Point(99, 37);
            this.cmbPServer.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmbPServer.Name = "cmbPServer";
            this.cmbPServer.Size = new System.Drawing.Size(99, 25);
            this.cmbPServer.TabIndex = 2327;
            this.cmbPServer.SelectedIndexChanged += new System.EventHandler(this.cmbPServer_SelectedIndexChanged);
            // 
            // lblPServer
            // 
            this.lblPServer.AutoSize = true;
            this.lblPServer.Location = new System.Drawing.Point(12, 42);
            this.lblPServer.Name = "lblPServer";
            this.lblPServer.Size = new System.Drawing.Size(48, 17);
            this.lblPServer.TabIndex = 2326;
            this.lblPServer.Text = "Server:";
            this.lblPServer.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbPMode
            // 
            this.cmbPMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPMode.DropDownWidth = 100;
            this.cmbPMode.FormattingEnabled = true;
            this.cmbPMode.Items.AddRange(new object[] {
            "AP",
            "STA"});
            this.cmbPMode.Location = new System.Drawing.Point(303, 7);
            this.cmbPMode.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmbPMode.Name = "cmbPMode";
            this.cmbPMode.Size = new System.Drawing.Size(99, 25);
            this.cmbPMode.TabIndex = 2325;
            // 
            // lblPMode
            // 
            this.lblPMode.AutoSize = true;
            this.lblPMode.Location = new System.Drawing.Point(216, 12);
            this.lblPMode.Name = "lblPMode";
            this.lblPMode.Size = new System.Drawing.Size(46, 17);
            this.lblPMode.TabIndex = 2324;
            this.lblPMode.Text = "Mode:";
            this.lblPMode.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // cmbPType
            // 
            this.cmbPType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbPType.DropDownWidth = 100;
            this.cmbPType.Enabled = false;
            this.cmbPType.FormattingEnabled = true;
            this.cmbPType.Items.AddRange(new object[] {
            "WIFI",
            "WIFI-LAN",
            "WIFI-WAN"});
            this.cmbPType.Location = new System.Drawing.Point(99, 7);
            this.cmbPType.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
            this.cmbPType.Name = "cmbPType";
            this.cmbPType.Size = new System.Drawing.Size(99, 25);
            this.cmbPType.TabIndex = 2323;
            // 
            // lblPType
            // 
            this.lblPType.AutoSize = true;
            this.lblPType.Location = new System.Drawing.Point(12, 12);
            this.lblPType.Name = "lblPType";
            this.lblPType.Size = new System.Drawing.Size(39, 17);
            this.lblPType.TabIndex = 2322;
            this.lblPType.Text = "Type:";
            this.lblPType.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtTcpto
            // 
            this.txtTcpto.Location = new System.Drawing.Point(303, 99);
            this.txtTcpto.MaxLength = 5;
            this.txtTcpto.Name = "txtTcpto";
            this.txtTcpto.Size = new System.Drawing.Size(99, 23);
            this.txtTcpto.TabIndex = 2337;
            this.txtTcpto.Text = "150";
            // 
            // lblPTcpto
            // 
            this.lblPTcpto.AutoSize = true;
            this.lblPTcpto.Location = new System.Drawing.Point(216, 102);
            this.lblPTcpto.Name = "lblPTcpto";
            this.lblPTcpto.Size = new System.Drawing.Size(44, 17);
            this.lblPTcpto.TabIndex = 2336;
            this.lblPTcpto.Text = "Tcpto:";
            this.lblPTcpto.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtMaxsk
            // 
            this.txtMaxsk.Location = new System.Drawing.Point(99, 99);
            this.txtMaxsk.MaxLength = 5;
            this.txtMaxsk.Name = "txtMaxsk";
            this.txtMaxsk.Size = new System.Drawing.Size(99, 23);
            this.txtMaxsk.TabIndex = 2335;
            this.txtMaxsk.Text = "32";
            // 
            // lblPMaxsk
            // 
            this.lblPMaxsk.AutoSize = true;
            this.lblPMaxsk.Location = new System.Drawing.Point(12, 102);
            this.lblPMaxsk.Name = "lblPMaxsk";
            this.lblPMaxsk.Size = new System.Drawing.Size(49, 17);
            this.lblPMaxsk.TabIndex = 2334;
            this.lblPMaxsk.Text = "Maxsk:";
            this.lblPMaxsk.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // pnlButton
            // 
            this.pnlButton.Controls.Add(this.btnNext);
            this.pnlButton.Controls.Add(this.btnPrevious);
            this.pnlButton.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButton.Location = new System.Drawing.Point(0, 134);
            this.pnlButton.Name = "pnlButton";
            this.pnlButton.Size = new System.Drawing.Size(414, 36);
            this.pnlButton.TabIndex = 2338;
            // 
            // btnNext
            // 
            this.btnNext.Dock = System.Windows.Forms.DockStyle.Right;
            this.btnNext.Location = new System.Drawing.Point(339, 0);
            this.btnNext.Name = "btnNext";
            this.btnNext.Size = new System.Drawing.Size(75, 36);
            this.btnNext.TabIndex = 1;
            this.btnNext.Text = "Next";
            this.btnNext.UseVisualStyleBackColor = true;
            this.btnNext.Click += new System.EventHandler(this.btnNext_Click);
            // 
            // btnPrevious
            // 
            this.btnPrevious.Dock = System.Windows.Forms.DockStyle.Left;
            this.btnPrevious.Location = new System.Drawing.Point(0, 0);
            this.btnPrevious.Name = "btnPrevious";
            this.btnPrevious.Size = new System.Drawing.Size(75, 36);
            this.btnPrevious.TabIndex = 0;
            this.btnPrevious.Text = "Previous";
            this.btnPrevious.UseVisualStyleBackColor = true;
            this.btnPrevious.Visible = false;
            this.btnPrevious.Click += new System.EventHandler(this.btnPrevious_Click);
            // 
            // txtPRemoteIP
            // 
            this.txtPRemoteIP.Location = new System.Drawing.Point(99, 69);
            this.txtPRemoteIP.Name = "txtPRemoteIP";
            this.txtPRemoteIP.Size = new System.Drawing.Size(99, 23);
            this.txtPRemoteIP.TabIndex = 2342;
            // 
            // lblPRemoteIP
            // 
            this.lblPRemoteIP.AutoSize = true;
            this.lblPRemoteIP.Location = new System.Drawing.Point(12, 72);
            this.lblPRemoteIP.Name = "lblPRemoteIP";
            this.lblPRemoteIP.Size = new System.Drawing.Size(71, 17);
            this.lblPRemoteIP.TabIndex = 2341;
            this.lblPRemoteIP.Text = "Remote IP:";
            this.lblPRemoteIP.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtPRemotePort
            // 
            this.txtPRemotePort.Location = new System.Drawing.Point(303, 69);
            this.txtPRemotePort.MaxLength = 5;
            this.txtPRemotePort.Name = "txtPRemotePort";
            this.txtPRemotePort.Size = new System.Drawing.Size(99, 23);
            this.txtPRemotePort.TabIndex = 2340;
            this.txtPRemotePort.Text = "49152";
            // 
            // lblPRemotePort
            // 
            this.lblPRemotePort.AutoSize = true;
            this.lblPRemotePort.Location = new System.Drawing.Point(214, 72);
            this.lblPRemotePort.Name = "lblPRemotePort";
            this.lblPRemotePort.Size = new System.Drawing.Size(84, 17);
            this.lblPRemotePort.TabIndex = 2339;
            this.lblPRemotePort.Text = "Remote Port:";
            this.lblPRemotePort.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // WifiChoiceType
            // 
            this.Controls.Add(this.txtPRemoteIP);
            this.Controls.Add(this.lblPRemoteIP);
            this.Controls.Add(this.txtPRemotePort);
            this.Controls.Add(this.lblPRemotePort);
            this.Controls.Add(this.pnlButton);
            this.Controls.Add(this.txtTcpto);
            this.Controls.Add(this.lblPTcpto);
            this.Controls.Add(this.txtMaxsk);
            this.Controls.Add(this.lblPMaxsk);
            this.Controls.Add(this.cmbProtocol);
            this.Controls.Add(this.lblPProtocol);
            this.Controls.Add(this.cmbPServer);
            this.Controls.Add(this.lblPServer);
            this.Controls.Add(this.cmbPMode);
            this.Controls.Add(this.lblPMode);
            this.Controls.Add(this.cmbPType);
            this.Controls.Add(this.lblPType);
            this.Name = "WifiChoiceType";
            this.Size = new System.Drawing.Size(414, 170);
            this.Controls.SetChildIndex(this.lblPType, 0);
            this.Controls.SetChildIndex(this.cmbPType, 0);
            this.Controls.SetChildIndex(this.lblPMode, 0);
            this.Controls.SetChildIndex(this.cmbPMode, 0);
            this.Controls.SetChildIndex(this.lblPServer, 0);
            this.Controls.SetChildIndex(this.cmbPServer, 0);
            this.Controls.SetChildIndex(this.lblPProtocol, 0);
            this.Controls.SetChildIndex(this.cmbProtocol, 0);
            this.Controls.SetChildIndex(this.lblPMaxsk, 0);
            this.Controls.SetChildIndex(this.txtMaxsk, 0);
            this.Controls.SetChildIndex(this.lblPTcpto, 0);
            this.Controls.SetChildIndex(this.txtTcpto, 0);
            this.Controls.SetChildIndex(this.pnlButton, 0);
            this.Controls.SetChildIndex(this.lblPRemotePort, 0);
            this.Controls.SetChildIndex(this.txtPRemotePort, 0);
            this.Controls.SetChildIndex(this.lblPRemoteIP, 0);
            this.Controls.SetChildIndex(this.txtPRemoteIP, 0);
            this.pnlButton.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.ComboBox cmbProtocol;
        private System.Windows.Forms.Label lblPProtocol;
        private System.Windows.Forms.ComboBox cmbPServer;
        private System.Windows.Forms.Label lblPServer;
        private System.Windows.Forms.ComboBox cmbPMode;
        private System.Windows.Forms.Label lblPMode;
        private System.Windows.Forms.ComboBox cmbPType;
        private System.Windows.Forms.Label lblPType;
        private System.Windows.Forms.TextBox txtTcpto;
        private System.Windows.Forms.Label lblPTcpto;
        private System.Windows.Forms.TextBox txtMaxsk;
        private System.Windows.Forms.Label lblPMaxsk;
        /// <summary>
        /// Docked to the bottom, with Next docked right and Previous docked left inside it.
        /// </summary>
        private System.Windows.Forms.Panel pnlButton;
        private System.Windows.Forms.Button btnNext;
        private System.Windows.Forms.Button btnPrevious;
        private System.Windows.Forms.TextBox txtPRemoteIP;
        private System.Windows.Forms.Label lblPRemoteIP;
        private System.Windows.Forms.TextBox txtPRemotePort;
        private System.Windows.Forms.Label lblPRemotePort;
    }
}
