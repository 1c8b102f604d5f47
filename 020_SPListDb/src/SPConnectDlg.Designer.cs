using System;
using System.Windows.Forms;

namespace SPListDb
{
    partial class SPConnectDlg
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

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SPConnectDlg));
            this.URLCaption = new System.Windows.Forms.Label();
            this.LoginCaption = new System.Windows.Forms.Label();
            this.Password = new System.Windows.Forms.TextBox();
            this.PasswordCaption = new System.Windows.Forms.Label();
            this.Connect = new System.Windows.Forms.Button();
            this.Login = new System.Windows.Forms.TextBox();
            this.Address = new System.Windows.Forms.TextBox();
            this.ListCaption = new System.Windows.Forms.Label();
            this.ListTitle = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // URLCaption
            // 
            resources.ApplyResources(this.URLCaption, "URLCaption");
            this.URLCaption.Name = "URLCaption";
            // 
            // LoginCaption
            // 
            resources.ApplyResources(this.LoginCaption, "LoginCaption");
            this.LoginCaption.Name = "LoginCaption";
            // 
            // Password
            // 
            resources.ApplyResources(this.Password, "Password");
            this.Password.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.Password.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::SPListDb.Properties.Settings.Default, "SpConnectDlgPwd", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.Password.Name = "Password";
            this.Password.Text = global::SPListDb.Properties.Settings.Default.SpConnectDlgPwd;
            this.Password.UseSystemPasswordChar = true;
            this.Password.TextChanged += new System.EventHandler(this.ConnectInfo_Changed);
            this.Password.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Password_KeyDown);
            // 
            // PasswordCaption
            // 
            resources.ApplyResources(this.PasswordCaption, "PasswordCaption");
            this.PasswordCaption.Name = "PasswordCaption";
            // 
            // Connect
            // 
            resources.ApplyResources(this.Connect, "Connect");
            this.Connect.Name = "Connect";
            this.Connect.UseVisualStyleBackColor = true;
            this.Connect.Click += new System.EventHandler(this.Connect_Click);
            // 
            // Login
            // 
            resources.ApplyResources(this.Login, "Login");
            this.Login.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::SPListDb.Properties.Settings.Default, "SpConnectDlgLogin", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.Login.Name = "Login";
            this.Login.Text = global::SPListDb.Properties.Settings.Default.SpConnectDlgLogin;
            this.Login.TextChanged += new System.EventHandler(this.ConnectInfo_Changed);
            this.Login.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Login_KeyDown);
            // 
            // Address
            // 
            resources.ApplyResources(this.Address, "Address");
            this.Address.DataBindings.Add(new System.Windows.Forms.Binding("Text", global::SPListDb.Properties.Settings.Default, "SpConnectDlgSite", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
            this.Address.Name = "Address";
            this.Address.Text = global::SPListDb.Properties.Settings.Default.SpConnectDlgSite;
            this.Address.TextChanged += new System.EventHandler(this.ConnectInfo_Changed);
            this.Address.KeyDown += new System.Windows.Forms.KeyEventHandler(this.Address_KeyDown);
            // 
            // ListCaption
            // 
            resources.ApplyResources(this.ListCaption, "ListCaption");
            this.ListCaption.Name = "ListCaption";
            // 
            // ListTitle
            // 
            resources.ApplyResources(this.ListTitle, "ListTitle");
            this.ListTitle.Name = "ListTitle";
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ListTitle);
            this.Controls.Add(this.ListCaption);
            this.Controls.Add(this.Connect);
            this.Controls.Add(this.PasswordCaption);
            this.Controls.Add(this.Password);
            this.Controls.Add(this.Login);
            this.Controls.Add(this.LoginCaption);
            this.Controls.Add(this.URLCaption);
            this.Controls.Add(this.Address);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SPConnectDlg";
            this.Load += new System.EventHandler(this.SPConnectDlg_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        private Label URLCaption;
        private Label LoginCaption;
        private TextBox Password;
        private Label PasswordCaption;
        private Button Connect;
        private TextBox Login;
        private TextBox Address;
        private Label ListCaption;
        private TextBox ListTitle;
    }
}
