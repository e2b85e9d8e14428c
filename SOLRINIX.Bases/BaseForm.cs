/*
 * A base form with a title label docked at the top that always mirrors the form's Text, and a
 * panel filling the rest for content. Before the Load event is raised, the overridable
 * ChangeLanguage runs so that subclasses can set their texts. KeyPreview sends every key press
 * through the form's OnKeyDown to PassOnKeys, which closes the form on Escape, before the focused
 * child gets the key.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SOLRINIX.Bases
{
    /// <summary>
    /// 窗体基类: 顶部标题栏(显示窗体标题), 下方绘图面板, 语言切换与按键处理
    /// </summary>
    public class BaseForm : Form
    {
        protected Label titleControl;
        protected Panel pnlDrawing;

        public BaseForm()
        {
            this.titleControl = new Label();
            this.pnlDrawing = new Panel();
            this.titleControl.Dock = DockStyle.Top;
            this.titleControl.Height = 28;
            this.titleControl.TextAlign = ContentAlignment.MiddleLeft;
            this.pnlDrawing.Dock = DockStyle.Fill;
            // pnlDrawing is added first and titleControl last, so the Top-docked title is laid out
            // first and the Fill panel takes the space below it.
            this.Controls.Add(this.pnlDrawing);
            this.Controls.Add(this.titleControl);
            this.KeyPreview = true;
        }

        /// <summary>
        /// 切换界面语言,窗体加载时调用
        /// </summary>
        public virtual void ChangeLanguage()
        {
        }

        /// <summary>
        /// 控件及其子控件使用窗体字体
        /// </summary>
        public void ChangeFont(Control control)
        {
            // Only the descendants are changed, not control itself. The recursion is depth-first
            // through every nested container.
            foreach (Control child in control.Controls)
            {
                child.Font = this.Font;
                ChangeFont(child);
            }
        }

        /// <summary>
        /// 按键处理, Esc 关闭窗体
        /// </summary>
        public virtual void PassOnKeys(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape) this.Close();
        }

        protected override void OnLoad(EventArgs e)
        {
            // This runs before base.OnLoad, so Load event subscribers already see the translated
            // texts.
            ChangeLanguage();
            base.OnLoad(e);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Overrides of PassOnKeys see each key before any KeyDown subscriber does.
            PassOnKeys(this, e);
            base.OnKeyDown(e);
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Every change to Text, including one made in a subclass constructor, is copied into
            // the title bar label.
            this.titleControl.Text = this.Text;
            base.OnTextChanged(e);
        }
    }
}
