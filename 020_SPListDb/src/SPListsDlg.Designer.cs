using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SPListDb
{
	partial class SPListsDlg
	{
		private TableLayoutPanel ViewTable;
		private Button OK;
		private ColumnHeader ListName;
		private ListView Preview;
		private Button Cancel;
		internal TextBox CachePath;
		internal ListView Lists;
		private Button CacheBrowse;
		internal SaveFileDialog SaveCacheToDialog;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SPListsDlg));
			this.ViewTable = new System.Windows.Forms.TableLayoutPanel();
			this.Lists = new System.Windows.Forms.ListView();
			this.ListName = new System.Windows.Forms.ColumnHeader();
			this.Preview = new System.Windows.Forms.ListView();
			this.OK = new System.Windows.Forms.Button();
			this.Cancel = new System.Windows.Forms.Button();
			this.CachePath = new System.Windows.Forms.TextBox();
			this.CacheBrowse = new System.Windows.Forms.Button();
			this.SaveCacheToDialog = new System.Windows.Forms.SaveFileDialog();
			this.ViewTable.SuspendLayout();
			this.SuspendLayout();
			// 
			// ViewTable
			// 
			resources.ApplyResources(this.ViewTable, "ViewTable");
			this.ViewTable.Controls.Add(this.Lists, 0, 0);
			this.ViewTable.Controls.Add(this.Preview, 1, 0);
			this.ViewTable.Name = "ViewTable";
			// 
			// Lists
			// 
			resources.ApplyResources(this.Lists, "Lists");
			this.Lists.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Lists.CheckBoxes = true;
			this.Lists.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ListName});
			this.Lists.FullRowSelect = true;
			this.Lists.GridLines = true;
			this.Lists.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.Lists.HideSelection = false;
			this.Lists.MultiSelect = false;
			this.Lists.Name = "Lists";
			this.Lists.ShowGroups = false;
			this.Lists.UseCompatibleStateImageBehavior = false;
			this.Lists.View = System.Windows.Forms.View.Details;
			this.Lists.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.SPListsDlg_ItemCheck);
			this.Lists.SelectedIndexChanged += new System.EventHandler(this.SPListsDlg_SelectedIndexChanged);
			// 
			// ListName
			// 
			resources.ApplyResources(this.ListName, "ListName");
			this.ListName.Width = Properties.Settings.Default.SpListsWidth;
			// 
			// Preview
			// 
			resources.ApplyResources(this.Preview, "Preview");
			this.Preview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.Preview.Name = "Preview"; this.Preview.UseCompatibleStateImageBehavior = false;
			this.Preview.View = System.Windows.Forms.View.Details;
			// 
			// OK
			// 
			resources.ApplyResources(this.OK, "OK");
			this.OK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OK.Name = "OK";
			this.OK.UseVisualStyleBackColor = true;
			this.OK.Click += new System.EventHandler(this.OK_Click);
			// 
			// Cancel
			// 
			resources.ApplyResources(this.Cancel, "Cancel");
			this.Cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.Cancel.Name = "Cancel";
			this.Cancel.UseVisualStyleBackColor = true;
			this.Cancel.Click += new System.EventHandler(this.Cancel_Click);
			// 
			// CachePath
			// 
			resources.ApplyResources(this.CachePath, "CachePath");
			this.CachePath.Name = "CachePath";
			this.CachePath.ReadOnly = true;
			// 
			// CacheBrowse
			// 
			resources.ApplyResources(this.CacheBrowse, "CacheBrowse");
			this.CacheBrowse.Name = "CacheBrowse";
			this.CacheBrowse.UseVisualStyleBackColor = true;
			this.CacheBrowse.Click += new System.EventHandler(this.CacheBrowse_Click);
			// 
			// SaveCacheToDialog
			// 
			this.SaveCacheToDialog.DefaultExt = "xlsx";
			resources.ApplyResources(this.SaveCacheToDialog, "SaveCacheToDialog");
			// 
			// SPListsDlg
			// 
			this.AcceptButton = this.OK;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.Cancel;
			this.Controls.Add(this.CacheBrowse);
			this.Controls.Add(this.CachePath);
			this.Controls.Add(this.Cancel);
			this.Controls.Add(this.OK);
			this.Controls.Add(this.ViewTable);
			this.DataBindings.Add(new System.Windows.Forms.Binding("Location", global::SPListDb.Properties.Settings.Default, "SpListsDlgLoc", true, System.Windows.Forms.DataSourceUpdateMode.OnPropertyChanged));
			this.Location = global::SPListDb.Properties.Settings.Default.SpListsDlgLoc;
			this.Name = "SPListsDlg";
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SPListsDlg_Closed);
			this.Load += new System.EventHandler(this.SPListsDlg_Load);
			this.ViewTable.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion
	}
}
