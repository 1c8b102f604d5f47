namespace AutoUpgrade
{
    partial class FormUpdate
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormUpdate));
            this.lbTitle = new System.Windows.Forms.Label();
            this.lbStatus = new System.Windows.Forms.Label();
            this.btnRestart = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.lbLinkName = new System.Windows.Forms.Label();
            this.lbLinkUrl = new System.Windows.Forms.Label();
            this.pgsBar = new AutoUpgrade.MyProgressBar();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // lbTitle
            // 
            this.lbTitle.AutoSize = true;
            this.lbTitle.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbTitle.ForeColor = System.Drawing.Color.DodgerBlue;
            this.lbTitle.Location = new System.Drawing.Point(12, 9);
            this.lbTitle.Name = "lbTitle";
            this.lbTitle.Size = new System.Drawing.Size(205, 22);
            this.lbTitle.TabIndex = 2;
            this.lbTitle.Text = "题库名称 更新版本：V1.03";
            // 
            // lbStatus
            // 
            this.lbStatus.AutoSize = true;
            this.lbStatus.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbStatus.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(64)))), ((int)(((byte)(64)))), ((int)(((byte)(64)))));
            this.lbStatus.Location = new System.Drawing.Point(12, 45);
            this.lbStatus.Name = "lbStatus";
            this.lbStatus.Size = new System.Drawing.Size(200, 22);
            this.lbStatus.TabIndex = 3;
            this.lbStatus.Text = "当前状态：连接服务器 . . .";
            // 
            // btnRestart
            // 
            this.btnRestart.Font = new System.Drawing.Font("微软雅黑", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.btnRestart.Location = new System.Drawing.Point(199, 153);
            this.btnRestart.Name = "btnRestart";
            this.btnRestart.Size = new System.Drawing.Size(152, 45);
            this.btnRestart.TabIndex = 6;
            this.btnRestart.Text = "启动题库程序";
            this.btnRestart.UseVisualStyleBackColor = true;
            this.btnRestart.Click += new System.EventHandler(this.btnRestart_Click);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.LightSteelBlue;
            this.panel1.Controls.Add(this.lbLinkName);
            this.panel1.Controls.Add(this.lbLinkUrl);
            this.panel1.Location = new System.Drawing.Point(12, 236);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(541, 43);
            this.panel1.TabIndex = 7;
            // 
            // lbLinkName
            // 
            this.lbLinkName.AutoSize = true;
            this.lbLinkName.Font = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbLinkName.ForeColor = System.Drawing.Color.White;
            this.lbLinkName.Location = new System.Drawing.Point(11, 9);
            this.lbLinkName.Name = "lbLinkName";
            this.lbLinkName.Size = new System.Drawing.Size(92, 27);
            this.lbLinkName.TabIndex = 8;
            this.lbLinkName.Text = "题库名称";
            this.lbLinkName.Click += new System.EventHandler(this.lbLinkName_Click);
            // 
            // lbLinkUrl
            // 
            this.lbLinkUrl.AutoSize = true;
            this.lbLinkUrl.Font = new System.Drawing.Font("微软雅黑", 15F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(134)));
            this.lbLinkUrl.ForeColor = System.Drawing.Color.White;
            this.lbLinkUrl.Location = new System.Drawing.Point(296, 9);
            this.lbLinkUrl.Name = "lbLinkUrl";
            this.lbLinkUrl.Size = new System.Drawing.Size(89, 27);
            this.lbLinkUrl.TabIndex = 3;
            this.lbLinkUrl.Text = "WebUrl";
            this.lbLinkUrl.Click += new System.EventHandler(this.lbLinkUrl_Click);
            // 
            // pgsBar
            // 
            this.pgsBar.BackColor = System.Drawing.SystemColors.ScrollBar;
            this.pgsBar.Location = new System.Drawing.Point(16, 81);
            this.pgsBar.Name = "pgsBar";
            this.pgsBar.Size = new System.Drawing.Size(537, 40);
            this.pgsBar.TabIndex = 4;
            // 
            // FormUpdate
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(565, 291);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.btnRestart);
            this.Controls.Add(this.pgsBar);
            this.Controls.Add(this.lbStatus);
            this.Controls.Add(this.lbTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "FormUpdate";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "自动更新程序";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormUpdate_FormClosing);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lbTitle;
        private System.Windows.Forms.Label lbStatus;
        private MyProgressBar pgsBar;
        private System.Windows.Forms.Button btnRestart;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label lbLinkUrl;
        private System.Windows.Forms.Label lbLinkName;
    }
}
