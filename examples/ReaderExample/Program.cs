/*
 * Reader example, the host program's part: ReaderWriteSettings picks the link, ReaderWriteClass.Init and
 * Connect open it, and a PassiveWriteControl writes (F12), reads (F9) and locks (F8) a vehicle number,
 * with its ADRcp set to ReaderWriteClass.mADRcp and its ParseRsp fed from RxRspEventReceived.
 * Start the stand-in reader first (see README).
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using SOLRINIX.Bases;
using SOLRINIX.Device.Reader;
using SOLRINIX.Device.Reader.Passive;

namespace ReaderExample
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // only for the stand-in's pty on mono (serial and USB links)
            SOLRINIX.Stubs.PtySerial.Allow();
            using (ReaderWriteSettings settings = new ReaderWriteSettings())
            {
                if (settings.ShowDialog() != DialogResult.OK) return;
            }
            ReaderWriteClass.Init();
            Application.Run(new MainForm());
        }
    }

    class MainForm : Form
    {
        private PassiveWriteControl writeControl = new PassiveWriteControl();
        private Label lblInfo = new Label();

        public MainForm()
        {
            this.Text = "Reader example";
            this.ClientSize = new Size(640, 130);
            this.KeyPreview = true;
            this.lblInfo.Dock = DockStyle.Bottom;
            this.writeControl.Dock = DockStyle.Fill;
            this.Controls.Add(this.writeControl);
            this.Controls.Add(this.lblInfo);
            ReaderWriteClass.RxRspEventReceived += (s, e) => this.writeControl.ParseRsp(e.Protocol);
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            this.lblInfo.Text = "Connecting...";
            if (ReaderWriteClass.Connect())
            {
                this.lblInfo.Text = "Connected: mode " + ReaderWriteClass.Mode + ", version " + ReaderWriteClass.mADRcp.Version
                    + ", address " + ReaderWriteClass.mADRcp.Address + ". F12 write, F9 read, F8 lock.";
                if (ReaderWriteClass.mADRcp is PassiveRcp) this.writeControl.ADRcp = (PassiveRcp)ReaderWriteClass.mADRcp;
            }
            else
            {
                this.lblInfo.Text = "Not connected: check the settings and the reader.";
            }
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            this.writeControl.PassOnKeys(this, e);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            ReaderWriteClass.DisConnect();
            base.OnFormClosed(e);
        }
    }
}
