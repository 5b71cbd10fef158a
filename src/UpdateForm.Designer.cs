namespace garnolor
{
    partial class UpdateForm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpdateForm));
            this.panelContent = new System.Windows.Forms.Panel();
            this.labelTotal = new System.Windows.Forms.Label();
            this.labelUpSpeed = new System.Windows.Forms.Label();
            this.labelRecieve = new System.Windows.Forms.Label();
            this.labelPercent = new System.Windows.Forms.Label();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.buttonClose = new System.Windows.Forms.Button();
            this.labelClose = new System.Windows.Forms.Label();
            this.labelAutoUpdateTitle = new System.Windows.Forms.Label();
            this.roundButton1 = new MacForm.RoundButton();
            this.panelContent.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelContent
            // 
            this.panelContent.Controls.Add(this.labelTotal);
            this.panelContent.Controls.Add(this.labelUpSpeed);
            this.panelContent.Controls.Add(this.labelRecieve);
            this.panelContent.Controls.Add(this.labelPercent);
            this.panelContent.Controls.Add(this.progressBar);
            this.panelContent.Location = new System.Drawing.Point(9, 67);
            this.panelContent.Margin = new System.Windows.Forms.Padding(2);
            this.panelContent.Name = "panelContent";
            this.panelContent.Size = new System.Drawing.Size(460, 120);
            this.panelContent.TabIndex = 1;
            // 
            // labelTotal
            // 
            this.labelTotal.AutoSize = true;
            this.labelTotal.BackColor = System.Drawing.Color.Transparent;
            this.labelTotal.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelTotal.ForeColor = System.Drawing.Color.Black;
            this.labelTotal.Location = new System.Drawing.Point(351, 27);
            this.labelTotal.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelTotal.Name = "labelTotal";
            this.labelTotal.Size = new System.Drawing.Size(76, 17);
            this.labelTotal.TabIndex = 3;
            this.labelTotal.Text = "总计：0Byte";
            // 
            // labelUpSpeed
            // 
            this.labelUpSpeed.AutoSize = true;
            this.labelUpSpeed.BackColor = System.Drawing.Color.Transparent;
            this.labelUpSpeed.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelUpSpeed.ForeColor = System.Drawing.Color.Black;
            this.labelUpSpeed.Location = new System.Drawing.Point(27, 68);
            this.labelUpSpeed.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelUpSpeed.Name = "labelUpSpeed";
            this.labelUpSpeed.Size = new System.Drawing.Size(76, 17);
            this.labelUpSpeed.TabIndex = 2;
            this.labelUpSpeed.Text = "速度：0Byte";
            // 
            // labelRecieve
            // 
            this.labelRecieve.AutoSize = true;
            this.labelRecieve.BackColor = System.Drawing.Color.Transparent;
            this.labelRecieve.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelRecieve.ForeColor = System.Drawing.Color.Black;
            this.labelRecieve.Location = new System.Drawing.Point(27, 27);
            this.labelRecieve.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelRecieve.Name = "labelRecieve";
            this.labelRecieve.Size = new System.Drawing.Size(88, 17);
            this.labelRecieve.TabIndex = 2;
            this.labelRecieve.Text = "已接收：0Byte";
            // 
            // labelPercent
            // 
            this.labelPercent.AutoSize = true;
            this.labelPercent.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.labelPercent.ForeColor = System.Drawing.Color.Black;
            this.labelPercent.Location = new System.Drawing.Point(384, 75);
            this.labelPercent.Margin = new System.Windows.Forms.Padding(2, 0, 2, 0);
            this.labelPercent.Name = "labelPercent";
            this.labelPercent.Size = new System.Drawing.Size(45, 22);
            this.labelPercent.TabIndex = 1;
            this.labelPercent.Text = "90%";
            // 
            // progressBar
            // 
            this.progressBar.Location = new System.Drawing.Point(30, 46);
            this.progressBar.Margin = new System.Windows.Forms.Padding(2);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(395, 18);
            this.progressBar.Step = 1;
            this.progressBar.TabIndex = 0;
            this.progressBar.Value = 10;
            // 
            // buttonClose
            // 
            this.buttonClose.Enabled = false;
            this.buttonClose.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.buttonClose.ForeColor = System.Drawing.Color.Black;
            this.buttonClose.Location = new System.Drawing.Point(189, 208);
            this.buttonClose.Margin = new System.Windows.Forms.Padding(2);
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.Size = new System.Drawing.Size(94, 29);
            this.buttonClose.TabIndex = 2;
            this.buttonClose.Text = "等待下载";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Visible = false;
            this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // labelClose
            // 
            this.labelClose.Image = global::garnolor.Properties.Resources.icon_exit_black_nor;
            this.labelClose.Location = new System.Drawing.Point(457, 7);
            this.labelClose.Name = "labelClose";
            this.labelClose.Size = new System.Drawing.Size(17, 17);
            this.labelClose.TabIndex = 8;
            this.labelClose.MouseEnter += new System.EventHandler(this.labelClose_MouseEnter);
            this.labelClose.MouseLeave += new System.EventHandler(this.labelClose_MouseLeave);
            // 
            // labelAutoUpdateTitle
            // 
            this.labelAutoUpdateTitle.AutoSize = true;
            this.labelAutoUpdateTitle.Font = new System.Drawing.Font("微软雅黑", 9F, System.Drawing.FontStyle.Bold);
            this.labelAutoUpdateTitle.Location = new System.Drawing.Point(10, 11);
            this.labelAutoUpdateTitle.Name = "labelAutoUpdateTitle";
            this.labelAutoUpdateTitle.Size = new System.Drawing.Size(56, 17);
            this.labelAutoUpdateTitle.TabIndex = 7;
            this.labelAutoUpdateTitle.Text = "自动更新";
            // 
            // roundButton1
            // 
            this.roundButton1.BackColor = System.Drawing.Color.Transparent;
            this.roundButton1.Cursor = System.Windows.Forms.Cursors.Hand;
            this.roundButton1.Enabled = false;
            this.roundButton1.EXBorderColor = System.Drawing.Color.Black;
            this.roundButton1.EXBorderSize = 1F;
            this.roundButton1.EXButtonColor = System.Drawing.Color.White;
            this.roundButton1.EXText = "等待下载";
            this.roundButton1.EXTextFont = new System.Drawing.Font("微软雅黑", 9F);
            this.roundButton1.Location = new System.Drawing.Point(363, 193);
            this.roundButton1.Name = "roundButton1";
            this.roundButton1.Size = new System.Drawing.Size(94, 29);
            this.roundButton1.TabIndex = 9;
            this.roundButton1.Text = "roundButton1";
            this.roundButton1.Click += new System.EventHandler(this.buttonClose_Click);
            // 
            // UpdateForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(480, 270);
            this.Controls.Add(this.roundButton1);
            this.Controls.Add(this.labelClose);
            this.Controls.Add(this.labelAutoUpdateTitle);
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.panelContent);
            this.DoubleBuffered = true;
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "UpdateForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.TopMost = true;
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel_header_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel_header_MouseMove);
            this.panelContent.ResumeLayout(false);
            this.panelContent.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        
        private System.Windows.Forms.Panel panelContent;
        private System.Windows.Forms.Label labelTotal;
        private System.Windows.Forms.Label labelRecieve;
        private System.Windows.Forms.Label labelPercent;
        private System.Windows.Forms.ProgressBar progressBar;
        private System.Windows.Forms.Button buttonClose;
        private System.Windows.Forms.Label labelClose;
        private System.Windows.Forms.Label labelAutoUpdateTitle;
        private MacForm.RoundButton roundButton1;
        private System.Windows.Forms.Label labelUpSpeed;
    }
}
