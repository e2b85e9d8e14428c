/*
 * Runs a two-step wizard inside one form: a mode-selection control comes first, then either a
 * station or an access-point settings control, each filling the form while it is shown. All three
 * controls raise Next and Previous into the same two handlers, which tell the senders apart by
 * type. The handlers copy each control's parameters into the public fields and pick the next step.
 * Any step number above 2 closes the form with OK, so callers read WPub, WSTA and WAP afterwards.
 */
using SOLRINIX.Device;
using System;
using System.Windows.Forms;

namespace SOLRINIX.Wifi
{
    /// <summary>
    /// WIFI配置窗口，可配置WIFI的STA和AP参数
    /// WIFI configuration window, you can configure the WIFI STA and AP parameters
    /// </summary>
    public partial class frmQuickWifi : System.Windows.Forms.Form
    {
        /// <summary>
        /// These public fields carry the result back to the caller; with the parameterless
        /// constructor they keep fresh default objects.
        /// </summary>
        public WifiPubParameters WPub = new WifiPubParameters();
        public WifiSsidParameters WSTA = new WifiSsidParameters();
        public WifiSsidParameters WAP = new WifiSsidParameters();

        /// <summary>
        /// Each step control is created once and reused, so values entered on a step are still
        /// there after going back to it.
        /// </summary>
        private WifiType wct = new WifiType();
        private WifiSTA wsta = new WifiSTA();
        private WifiAP wap = new WifiAP();

        /// <summary>
        /// 构造函数
        /// </summary>
        public frmQuickWifi()
        {
            InitializeComponent();
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="pub">公共参数</param>
        /// <param name="sta">STA参数</param>
        /// <param name="ap">AP参数</param>
        public frmQuickWifi(WifiPubParameters pub, WifiSsidParameters sta, WifiSsidParameters ap)
        {
            InitializeComponent();
            SetPara(pub, sta, ap);
        }

        /// <summary>
        /// 设置参数给WIFI主界面
        /// </summary>
        /// <param name="pub">公共参数</param>
        /// <param name="sta">STA参数</param>
        /// <param name="ap">AP参数</param>
        public void SetPara(WifiPubParameters pub, WifiSsidParameters sta, WifiSsidParameters ap)
        {
            // The fields keep the caller's own objects, and each control is seeded from them.
            WPub = pub; WSTA = sta; WAP = ap;
            wct.SetPub(WPub);wsta.SetSTA(WSTA); wap.SetAP(WAP);
        }

        private void frmQuickWifi_Load(object sender, EventArgs e)
        {
            // Handlers are attached in Load, so the step controls' buttons route nothing until the
            // form is first shown.
            wct.ClickPrevious += ClickPrevious; wct.ClickNext += ClickNext;
            wsta.ClickPrevious += ClickPrevious; wsta.ClickNext += ClickNext;
            wap.ClickPrevious += ClickPrevious; wap.ClickNext += ClickNext;
            ShowFormControl(0);
        }

        /// <summary>
        /// 显示窗口的控件
        /// </summary>
        /// <param name="step">分步窗口的步骤</param>
        private void ShowFormControl(int step)
        {
            // Clear detaches the previous step's control without disposing it, so it can be
            // parented again later and two steps never show at once.
            Controls.Clear();
            switch (step)
            {
                //操作模式选择
                case 0:
                    wct.Dock = DockStyle.Fill; wct.Parent = this; Text = "选择WIFI运行模式";
                    break;
                //设置STA参数
                case 1:
                    wsta.Dock = DockStyle.Fill; wsta.Parent = this; Text = "设置WIFI STA模式参数";
                    break;
                //设置AP参数
                case 2:
                    wap.Dock = DockStyle.Fill; wap.Parent = this; Text = "设置WIFI AP模式参数";
                    break;
                // Any value other than 0 to 2 ends the wizard; ClickNext passes 10 for this.
                default:
                    //关闭窗口
                    DialogResult = DialogResult.OK; Close();
                    break;
            }
        }

        /// <summary>
        /// 下一步操作
        /// </summary>
        /// <param name="sender">发送者的控件类型</param>
        /// <param name="e">事件</param>
        private void ClickNext(object sender, EventArgs e)
        {
            //选择WIFI模式
            if (sender.GetType() == typeof(WifiType))
            {
                WPub = (sender as WifiType).GetPub();
                // A Mode of 0 jumps to the access-point step (2); every other value goes to the
                // station step (1).
                if (WPub.Mode == 0)
                    ShowFormControl(2);
                else ShowFormControl(1);
            }
            else if (sender.GetType() == typeof(WifiSTA))
            {
                WSTA = (sender as WifiSTA).GetSTA();
                // The station result is stored and the dialog closes at once, leaving WAP as it
                // was.
                ShowFormControl(10);
            }
            else if (sender.GetType() == typeof(WifiAP))
            {
                WAP = (sender as WifiAP).GetAP();
                ShowFormControl(10);
            }
        }

        /// <summary>
        /// 上一步操作
        /// </summary>
        /// <param name="sender">发送者的控件类型</param>
        /// <param name="e">事件</param>
        private void ClickPrevious(object sender, EventArgs e)
        {
            //选择WIFI模式
            if (sender.GetType() == typeof(WifiType)) { } //无动作
            else if (sender.GetType() == typeof(WifiSTA))
            {
                // Previous from either settings step returns to mode selection; Previous on that
                // first step does nothing.
                ShowFormControl(0);
            }
            else if (sender.GetType() == typeof(WifiAP))
            {
                ShowFormControl(0);
            }
        }
    }
}
