/*
 * A topmost "connecting" dialog that closes itself when any thread sets IsAlive to false or when
 * TIMEOUT milliseconds pass. Each time the form becomes visible it sets the flag, computes a
 * deadline and starts a 100 ms WinForms timer. The timer's tick checks both conditions on the UI
 * thread. Closing stops the timer and clears the flag, so a caller polling IsAlive sees false
 * however the dialog ended.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SOLRINIX.Bases.Controls
{
    /// <summary>
    /// 连接等待窗口: 显示期间 IsAlive 为 true; IsAlive 被(任一线程)置 false 或超时后自行关闭
    /// </summary>
    public class WaitForm : Form
    {
        /// <summary>
        /// volatile makes a write from a worker thread visible to the UI thread's timer tick.
        /// </summary>
        private volatile bool isAlive = false;
        private DateTime closeTime;
        private Timer timer = new Timer();

        /// <summary>
        /// 超时(毫秒)
        /// </summary>
        public const int TIMEOUT = 3000;

        public bool IsAlive
        {
            get { return isAlive; }
            set { isAlive = value; }
        }

        public WaitForm()
        {
            Label label = new Label();
            label.Dock = DockStyle.Fill;
            label.TextAlign = ContentAlignment.MiddleCenter;
            label.Text = "正在连接, 请稍候...";
            this.Controls.Add(label);
            this.ClientSize = new Size(240, 60);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.timer.Interval = 100;
            this.timer.Tick += new EventHandler(timer_Tick);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // Becoming hidden does nothing. Each new showing re-arms the flag and sets a fresh
            // deadline.
            if (!this.Visible) return;
            isAlive = true;
            // If the form is shown at time T, the first tick after T+3000 ms closes it, so the
            // real close can come up to about one interval (100 ms) late.
            closeTime = DateTime.Now.AddMilliseconds(TIMEOUT);
            timer.Start();
        }

        private void timer_Tick(object sender, EventArgs e)
        {
            // The timer runs on the UI thread, so a flag cleared elsewhere takes effect at the
            // next tick, at most about 100 ms later.
            if (!isAlive || DateTime.Now > closeTime) this.Close();
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            timer.Stop();
            isAlive = false;
            base.OnFormClosed(e);
        }
    }
}
