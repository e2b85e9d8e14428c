/*
 * Lets an operator turn a typed vehicle number into bytes for the configured card type and write
 * it to a tag. It can also read the stored number back and send a lock command. Buttons and the
 * F8, F9 and F12 keys passed in by a host each send one command through ADRcp, and none of them
 * waits for the answer. Replies arrive later through ParseRsp, which moves onto the UI thread to
 * update the read-only box and the status label. After a successful write, ParseRsp sends the read
 * itself, so the stored value can be shown from its reply.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace SOLRINIX.Device.Reader.Passive
{
    public class PassiveWriteControl : System.Windows.Forms.UserControl
    {
        private System.Windows.Forms.GroupBox grbVehicleNo;
        private System.Windows.Forms.Label lblWriteVehicleSymbol;
        private System.Windows.Forms.Button btnDefaultVehicle;
        private System.Windows.Forms.TextBox txtOldVehicleNo;
        private System.Windows.Forms.Label lblOldVehicleNo;
        private System.Windows.Forms.TextBox txtNewVehicleNo;
        private System.Windows.Forms.Button btnWriteVehicleNo;
        private System.Windows.Forms.Button btnReadVehicleNo;
        private System.Windows.Forms.Label lblNewVehicleNo;
        /// <summary>
        /// Every command this control sends goes out through the object held here, addressed with
        /// its Address; the field is public, so a host can put a different object in it.
        /// </summary>
        public PassiveRcp ADRcp = new PassiveRcp();
        private System.ComponentModel.IContainer components = null;

        public PassiveWriteControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// A host passes its key events in here: F8 locks, F9 reads and F12 writes, and every other
        /// key is ignored. The KeyEventArgs is handed on as the EventArgs of the click handlers.
        /// </summary>
        public void PassOnKeys(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.F8:   //F8 加密电子标签
                    SecretCard();
                    break;
                case Keys.F9:   //F9 读电子标签
                    btnReadCardNo_Click(sender, e);
                    break;
                case Keys.F12:  //F12 写电子标签
                    btnWriteCardNo_Click(sender, e);
                    break;
            }
        }

        //接收设备应答
        public void ParseRsp(ProtocolStruct Data)
        {
            // Reader replies are handled inside this delegate, which runs on the UI thread through
            // Invoke. Invoke blocks until the delegate finishes, and an exception thrown inside it
            // comes back here, where it is only written to the console.
            string cCardNo = "";
            try
            {
                MethodInvoker d = delegate()
                {
                    switch (Data.Code)
                    {
                        case PassiveRcp.RCP_CMD_EPC_IDEN:		//取电子标签数据 - 后续数据帧
                        case PassiveRcp.RCP_CMD_EPC_MULT:		
                            // A read reply is shown only when it has data and its Type is 0x32 or
                            // 0x00; other replies are dropped without a message. GetNoForData
                            // decodes the payload from index 1 for the configured card type. A
                            // null result means the bytes did not form a valid number, so the old
                            // box keeps its previous text.
                            if (Data.Length > 0 && (Data.Type == 0x32 || Data.Type == 0x00))
                            {
                                cCardNo = Bases.ConvertData.GetNoForData(Bases.IniSettings.CardType, Data.Payload, 1, Data.Length);

                                if (cCardNo != null)
                                {
                                    txtOldVehicleNo.Text = cCardNo;
                                    lblWriteVehicleSymbol.Text = "读号码成功!";
                                }
                                else
                                {
                                    lblWriteVehicleSymbol.Text = "读号码成功,号码格式错误!";
                                }
                            }
                            break;
                        case PassiveRcp.RCP_CMD_EPC_RW:		//写电子标签
                            // A 0x12 reply is handled by its contents. With data and Type 0 it is
                            // decoded like a read reply. With no data and Type 0 it counts as a
                            // finished write. Any other Type changes nothing on screen.
                            if (Data.Length > 0 && Data.Type == 0x00)
                            {
                                cCardNo = Bases.ConvertData.GetNoForData(Bases.IniSettings.CardType, Data.Payload, 1, Data.Length);
                                if (cCardNo != null)
                                {
                                    txtOldVehicleNo.Text = cCardNo;
                                    lblWriteVehicleSymbol.Text = "读号码成功!";
                                }
                                else
                                {
                                    lblWriteVehicleSymbol.Text = "读号码成功,号码格式错误!";
                                }
                            }
                            else if (Data.Type == 0x00)
                            {
                                lblWriteVehicleSymbol.Text = "写号码成功!";
                                // This runs on the UI thread, so the form does not respond during
                                // these 20 ms before the read-back command is sent.
                                System.Threading.Thread.Sleep(20);	//必须等待1帧以上
                                //读取电子标签信息
                                if (!ADRcp.SendBytePkt(PassiveRcp.Read6C(ADRcp.Address, Convert.ToByte(0x01), Convert.ToByte(0x02), Convert.ToByte(12))))
                                {
                                    return;
                                }
                            }
                            break;
                        case PassiveRcp.RCP_CMD_SECRET:		//电子标签加密 - 加密
                            // Type 0 is the only success value for the lock reply; any other value
                            // tells the operator to retry with F8.
                            if (Data.Type == 0)//加密成功
                            {
                                MessageBox.Show("加密成功!");
                            }
                            else
                            {
                                MessageBox.Show("加密失败,按F8重新加密!");
                            }
                            break;
                    }
                };
                this.Invoke(d);		// 向控件提交一个任务，显示收到的结果 
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
            }
        }

        /// <summary>
        /// 写卡
        /// </summary>
        private void btnWriteCardNo_Click(object sender, EventArgs e)
        {
            // The trimmed entry is encoded for Bases.IniSettings.CardType, and a null result stops
            // here with a message, so nothing is sent. The length given to Write6C is the length
            // of the encoded array, not of the text.
            byte[] iData = Bases.ConvertData.SetDataToNo(Bases.IniSettings.CardType, this.txtNewVehicleNo.Text.Trim());
            if (iData == null)
            {
                MessageBox.Show("号码格式错误!", this.Text, MessageBoxButtons.OK);
                return;
            }
            // Clearing the label and pumping messages lets it repaint empty before the thread
            // sleeps; the final status is set by ParseRsp when the reply arrives, or here when the
            // command cannot be sent.
            lblWriteVehicleSymbol.Text = "";
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);
            if (!this.ADRcp.SendBytePkt(PassiveRcp.Write6C(this.ADRcp.Address, Convert.ToByte(0x01), Convert.ToByte(0x02), Convert.ToByte(iData.Length), iData)))
            {
                lblWriteVehicleSymbol.Text = "写号码失败!";
            }
            System.Threading.Thread.Sleep(20);	//必须等待1帧以上
        }

        /// <summary>
        /// 读卡
        /// </summary>
        private void btnReadCardNo_Click(object sender, EventArgs e)
        {
            // The label is cleared and repainted, then a read request is sent; the number is
            // filled in later by ParseRsp, and a request that cannot be sent is shown on the label.
            lblWriteVehicleSymbol.Text = "";
            Application.DoEvents();
            System.Threading.Thread.Sleep(20);	//必须等待1帧以上
            //读取电子标签信息
            if (!this.ADRcp.SendBytePkt(PassiveRcp.Read6C(this.ADRcp.Address, Convert.ToByte(0x01), Convert.ToByte(0x02), Convert.ToByte(12))))
            {
                lblWriteVehicleSymbol.Text = "读号码失败!";
            }
            System.Threading.Thread.Sleep(20);	//必须等待1帧以上
        }

        /// <summary>
        /// 加密卡 - 写卡最后操作
        /// F8
        /// </summary>
        private void SecretCard()
        {
            // Sends the lock command for the tag at ADRcp.Address; the outcome is shown by the 0x30
            // branch of ParseRsp, or here when the command cannot be sent, as a message box.
            if (!this.ADRcp.SendBytePkt(PassiveRcp.SetSecret(this.ADRcp.Address)))
            {
                MessageBox.Show("加密失败,按F8重新加密!");
            }
        }

        /// <summary>
        /// 设置待写入号码
        /// </summary>
        /// <param name="vehicleNo"></param>
        public void SetCardNo(String vehicleNo)
        {
            // Fills the entry box without sending anything. MaxLength limits typing only, so a
            // longer value set here is kept whole, and a null argument throws at ToString.
            txtNewVehicleNo.Text = vehicleNo.ToString();
        }
        #region 代码

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a group box that fills the control and holds the two number boxes, the status
        /// label and the buttons. Only the write and read buttons get Click handlers, and
        /// btnDefaultVehicle is hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.grbVehicleNo = new System.Windows.Forms.GroupBox();
            this.lblWriteVehicleSymbol = new System.Windows.Forms.Label();
            this.btnDefaultVehicle = new System.Windows.Forms.Button();
            this.txtOldVehicleNo = new System.Windows.Forms.TextBox();
            this.lblOldVehicleNo = new System.Windows.Forms.Label();
            this.txtNewVehicleNo = new System.Windows.Forms.TextBox();
            this.btnWriteVehicleNo = new System.Windows.Forms.Button();
            this.btnReadVehicleNo = new System.Windows.Forms.Button();
            this.lblNewVehicleNo = new System.Windows.Forms.Label();

            this.grbVehicleNo.SuspendLayout();
            this.SuspendLayout();
            // 
            // grbVehicleNo
            // 
            this.grbVehicleNo.Controls.Add(this.lblWriteVehicleSymbol);
            this.grbVehicleNo.Controls.Add(this.btnDefaultVehicle);
            this.grbVehicleNo.Controls.Add(this.txtOldVehicleNo);
            this.grbVehicleNo.Controls.Add(this.lblOldVehicleNo);
            this.grbVehicleNo.Controls.Add(this.txtNewVehicleNo);
            this.grbVehicleNo.Controls.Add(this.btnWriteVehicleNo);
            this.grbVehicleNo.Controls.Add(this.btnReadVehicleNo);
            this.grbVehicleNo.Controls.Add(this.lblNewVehicleNo);
            this.grbVehicleNo.Dock = DockStyle.Fill;
            this.grbVehicleNo.Location = new System.Drawing.Point(0, 0);
            this.grbVehicleNo.Name = "grbVehicleNo";
            this.grbVehicleNo.Size = new System.Drawing.Size(639, 100);
            this.grbVehicleNo.TabIndex = 99;
            this.grbVehicleNo.TabStop = false;
            this.grbVehicleNo.Text = "号码写入";
            // 
            // lblWriteVehicleSymbol
            // 
            this.lblWriteVehicleSymbol.AutoSize = true;
            this.lblWriteVehicleSymbol.Location = new System.Drawing.Point(378, 56);
            this.lblWriteVehicleSymbol.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblWriteVehicleSymbol.Name = "lblWriteVehicleSymbol";
            this.lblWriteVehicleSymbol.Size = new System.Drawing.Size(53, 12);
            this.lblWriteVehicleSymbol.TabIndex = 90;
            this.lblWriteVehicleSymbol.Text = "当前状态";
            // 
            // btnDefaultVehicle
            // 
            this.btnDefaultVehicle.Location = new System.Drawing.Point(549, 16);
            this.btnDefaultVehicle.Name = "btnDefaultVehicle";
            this.btnDefaultVehicle.Size = new System.Drawing.Size(76, 28);
            this.btnDefaultVehicle.TabIndex = 89;
            this.btnDefaultVehicle.Text = "Default";
            this.btnDefaultVehicle.UseVisualStyleBackColor = true;
            this.btnDefaultVehicle.Visible = false;
            // 
            // txtOldVehicleNo
            // 
            this.txtOldVehicleNo.Location = new System.Drawing.Point(129, 53);
            this.txtOldVehicleNo.MaxLength = 8;
            this.txtOldVehicleNo.Name = "txtOldVehicleNo";
            this.txtOldVehicleNo.ReadOnly = true;
            this.txtOldVehicleNo.Size = new System.Drawing.Size(236, 21);
            this.txtOldVehicleNo.TabIndex = 87;
            this.txtOldVehicleNo.TabStop = false;
            // 
            // lblOldVehicleNo
            // 
            this.lblOldVehicleNo.AutoSize = true;
            this.lblOldVehicleNo.Location = new System.Drawing.Point(12, 56);
            this.lblOldVehicleNo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblOldVehicleNo.Name = "lblOldVehicleNo";
            this.lblOldVehicleNo.Size = new System.Drawing.Size(71, 12);
            this.lblOldVehicleNo.TabIndex = 86;
            this.lblOldVehicleNo.Text = "已写入号码:";
            // 
            // txtNewVehicleNo
            // 
            this.txtNewVehicleNo.Location = new System.Drawing.Point(129, 19);
            this.txtNewVehicleNo.MaxLength = 8;
            this.txtNewVehicleNo.Name = "txtNewVehicleNo";
            this.txtNewVehicleNo.Size = new System.Drawing.Size(236, 21);
            this.txtNewVehicleNo.TabIndex = 85;
            this.txtNewVehicleNo.TabStop = false;
            // 
            // btnWriteVehicleNo
            // 
            this.btnWriteVehicleNo.Location = new System.Drawing.Point(381, 16);
            this.btnWriteVehicleNo.Name = "btnWriteVehicleNo";
            this.btnWriteVehicleNo.Size = new System.Drawing.Size(76, 28);
            this.btnWriteVehicleNo.TabIndex = 84;
            this.btnWriteVehicleNo.Text = "写入[F12]";
            this.btnWriteVehicleNo.UseVisualStyleBackColor = true;
            this.btnWriteVehicleNo.Click += new System.EventHandler(this.btnWriteCardNo_Click);
            // 
            // btnReadVehicleNo
            // 
            this.btnReadVehicleNo.Location = new System.Drawing.Point(465, 16);
            this.btnReadVehicleNo.Name = "btnReadVehicleNo";
            this.btnReadVehicleNo.Size = new System.Drawing.Size(76, 28);
            this.btnReadVehicleNo.TabIndex = 83;
            this.btnReadVehicleNo.Text = "读取[F9]";
            this.btnReadVehicleNo.UseVisualStyleBackColor = true;
            this.btnReadVehicleNo.Click += new System.EventHandler(this.btnReadCardNo_Click);
            // 
            // lblNewVehicleNo
            // 
            this.lblNewVehicleNo.AutoSize = true;
            this.lblNewVehicleNo.Location = new System.Drawing.Point(12, 22);
            this.lblNewVehicleNo.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.lblNewVehicleNo.Name = "lblNewVehicleNo";
            this.lblNewVehicleNo.Size = new System.Drawing.Size(71, 12);
            this.lblNewVehicleNo.TabIndex = 77;
            this.lblNewVehicleNo.Text = "待写入号码:";
            // 
            // PassiveWriteControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.grbVehicleNo);
            this.Name = "PassiveWriteControl";
            this.Size = new System.Drawing.Size(639, 100);
            this.grbVehicleNo.ResumeLayout(false);
            this.grbVehicleNo.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
