using System.ComponentModel;
using System.Windows.Forms;

namespace SPListDb
{
	partial class SPPleaseWaitDlg
	{
		private ProgressBar DownloadProgress;
		private Button Cancel;
		private Label Caption;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SPPleaseWaitDlg));
			this.DownloadProgress = new System.Windows.Forms.ProgressBar();
			this.Cancel = new System.Windows.Forms.Button();
			this.Caption = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// DownloadProgress
			// 
			resources.ApplyResources(this.DownloadProgress, "DownloadProgress");
			this.DownloadProgress.Name = "DownloadProgress"; this.DownloadProgress.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
			// 
			// Cancel
			// 
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// Caption
			// 
			resources.ApplyResources(this.Caption, "Caption");
			this.Caption.Name = "Caption";
			// 
			// SPPleaseWaitDlg
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.Caption);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.DownloadProgress);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SPPleaseWaitDlg";
			this.ShowInTaskbar = false;
			this.TopMost = true;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SPPleaseWaitDlg_FormClosed);
			this.Load += new System.EventHandler(this.SPPleaseWaitDlg_Load);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion
	}
}
