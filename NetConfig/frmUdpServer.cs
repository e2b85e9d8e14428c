/*
 * A UDP test window that binds a UDPSocket to a local port, logs each received datagram with its
 * sender, and sends typed text to a remote address and port. The Open button toggles the socket's
 * Active state, and the button caption shows the resulting state. Incoming data arrives through
 * the DataReceived event and is passed to the form's thread with Invoke before it is appended to
 * the log. Sending and logging both use Encoding.Default. Closing the form deactivates the socket.
 */
using System;
using System.Net;
using System.Text;
using System.Windows.Forms;
using SOLRINIX.Network;

namespace NetConfig
{
    /// <summary>
    /// UDP测试: 打开本地端口记录收到的数据及发送方, 向远程地址发送文本
    /// </summary>
    public class frmUdpServer : Form
    {
        private UDPSocket udp = new UDPSocket();
        private TextBox txtLocalPort = new TextBox();
        private Button btnOpen = new Button();
        private TextBox txtLog = new TextBox();
        private TextBox txtRemoteIP = new TextBox();
        private TextBox txtRemotePort = new TextBox();
        private TextBox txtSend = new TextBox();
        private Button btnSend = new Button();

        public frmUdpServer()
        {
            this.Text = "UDP Test";
            this.ClientSize = new System.Drawing.Size(520, 320);
            txtLocalPort.Text = "8000";
            btnOpen.Text = "Open";
            txtRemoteIP.Text = "127.0.0.1";
            txtRemotePort.Text = "8001";
            btnSend.Text = "Send";
            txtLog.Multiline = true;
            txtLog.ReadOnly = true;
            txtLog.ScrollBars = ScrollBars.Vertical;
            txtLog.Dock = DockStyle.Fill;

            FlowLayoutPanel top = new FlowLayoutPanel();
            top.Dock = DockStyle.Top;
            top.Height = 32;
            top.Controls.AddRange(new Control[] { NewLabel("Local Port"), txtLocalPort, btnOpen });
            FlowLayoutPanel bottom = new FlowLayoutPanel();
            bottom.Dock = DockStyle.Bottom;
            bottom.Height = 32;
            bottom.Controls.AddRange(new Control[] { NewLabel("Remote IP"), txtRemoteIP, NewLabel("Port"), txtRemotePort, txtSend, btnSend });
            // The Fill log box is added before both docked panels, so the panels take the top and
            // bottom edges first and the log fills the space between them.
            this.Controls.Add(txtLog);
            this.Controls.Add(top);
            this.Controls.Add(bottom);

            btnOpen.Click += new EventHandler(btnOpen_Click);
            btnSend.Click += new EventHandler(btnSend_Click);
            udp.DataReceived += new DataReceivedEventHandler(udp_DataReceived);
            // Deactivating on close stops further DataReceived calls, which would otherwise try to
            // Invoke on a form that no longer exists.
            this.FormClosed += delegate { udp.Active = false; };
        }

        private static Label NewLabel(string text)
        {
            Label label = new Label();
            label.Text = text;
            label.AutoSize = true;
            return label;
        }

        private void btnOpen_Click(object sender, EventArgs e)
        {
            if (!udp.Active)
            {
                // Convert.ToInt32 throws FormatException for non-numeric port text, and it does so
                // before Init or Active is reached.
                udp.Init("127.0.0.1", Convert.ToInt32(txtLocalPort.Text.Trim()), true, false);
                udp.Active = true;
            }
            else
            {
                udp.Active = false;
            }
            // The caption is read back from udp.Active rather than assumed, so it shows the
            // socket's real state after the toggle.
            btnOpen.Text = udp.Active ? "Close" : "Open";
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            // Encoding.Default matches the decoding in udp_DataReceived, so text sent between two
            // of these windows comes out unchanged.
            udp.Send(txtRemoteIP.Text.Trim(), Convert.ToInt32(txtRemotePort.Text.Trim()), Encoding.Default.GetBytes(txtSend.Text));
        }

        void udp_DataReceived(IPEndPoint iep, byte[] data)
        {
            // Invoke blocks the raising thread until the UI thread has appended the line, so log
            // entries stay in arrival order.
            this.Invoke(new MethodInvoker(delegate()
            {
                txtLog.AppendText(iep + ": " + Encoding.Default.GetString(data) + Environment.NewLine);
            }));
        }
    }
}
