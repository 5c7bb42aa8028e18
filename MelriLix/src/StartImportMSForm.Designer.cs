#pragma warning disable

namespace MelriLix
{
	partial class StartImportMSForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartImportMSForm));
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.butLogFile = new System.Windows.Forms.Button();
			this.txtLogFile = new System.Windows.Forms.TextBox();
			this.lblLogFile = new System.Windows.Forms.Label();
			this.txtRenleDorModel = new System.Windows.Forms.TextBox();
			this.butRenleDorBrowse = new System.Windows.Forms.Button();
			this.lblRevisedMSFile = new System.Windows.Forms.Label();
			this.butRevitBrowser = new System.Windows.Forms.Button();
			this.txtRevitModel = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.butOk = new System.Windows.Forms.Button();
			this.butCancel = new System.Windows.Forms.Button();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.butHelp = new System.Windows.Forms.Button();
			this.ImportOpt = new System.Windows.Forms.GroupBox();
			this.chkImportLevels = new System.Windows.Forms.CheckBox();
			this.chkPropDeletion = new System.Windows.Forms.CheckBox();
			this.chkCreateNew = new System.Windows.Forms.CheckBox();
			this.chkUpdateSect = new System.Windows.Forms.CheckBox();
			this.chkUpdateGeom = new System.Windows.Forms.CheckBox();
			this.groupBox1.SuspendLayout();
			this.ImportOpt.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.butLogFile);
			this.groupBox1.Controls.Add(this.txtLogFile);
			this.groupBox1.Controls.Add(this.lblLogFile);
			this.groupBox1.Controls.Add(this.txtRenleDorModel);
			this.groupBox1.Controls.Add(this.butRenleDorBrowse);
			this.groupBox1.Controls.Add(this.lblRevisedMSFile);
			this.groupBox1.Controls.Add(this.butRevitBrowser);
			this.groupBox1.Controls.Add(this.txtRevitModel);
			this.groupBox1.Controls.Add(this.label1);
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// butLogFile
			// 
			resources.ApplyResources(this.butLogFile, "butLogFile");
			this.butLogFile.Name = "butLogFile";
			this.butLogFile.UseVisualStyleBackColor = true;
			this.butLogFile.Click += new System.EventHandler(this.butLogFile_Click);
			// 
			// txtLogFile
			// 
			resources.ApplyResources(this.txtLogFile, "txtLogFile");
			this.txtLogFile.Name = "txtLogFile";
			// 
			// lblLogFile
			// 
			resources.ApplyResources(this.lblLogFile, "lblLogFile");
			this.lblLogFile.Name = "lblLogFile";
			// 
			// txtRenleDorModel
			// 
			resources.ApplyResources(this.txtRenleDorModel, "txtRenleDorModel");
			this.txtRenleDorModel.Name = "txtRenleDorModel";
			// 
			// butRenleDorBrowse
			// 
			resources.ApplyResources(this.butRenleDorBrowse, "butRenleDorBrowse");
			this.butRenleDorBrowse.Name = "butRenleDorBrowse";
			this.butRenleDorBrowse.UseVisualStyleBackColor = true;
			this.butRenleDorBrowse.Click += new System.EventHandler(this.butRenleDorBrowse_Click);
			// 
			// lblRevisedMSFile
			// 
			resources.ApplyResources(this.lblRevisedMSFile, "lblRevisedMSFile");
			this.lblRevisedMSFile.Name = "lblRevisedMSFile";
			// 
			// butRevitBrowser
			// 
			resources.ApplyResources(this.butRevitBrowser, "butRevitBrowser");
			this.butRevitBrowser.Name = "butRevitBrowser";
			this.butRevitBrowser.UseVisualStyleBackColor = true;
			this.butRevitBrowser.Click += new System.EventHandler(this.butRevitBrowser_Click);
			// 
			// txtRevitModel
			// 
			resources.ApplyResources(this.txtRevitModel, "txtRevitModel");
			this.txtRevitModel.Name = "txtRevitModel";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// butOk
			// 
			resources.ApplyResources(this.butOk, "butOk");
			this.butOk.Name = "butOk";
			this.butOk.UseVisualStyleBackColor = true;
			this.butOk.Click += new System.EventHandler(this.butOk_Click);
			// 
			// butCancel
			// 
			resources.ApplyResources(this.butCancel, "butCancel");
			this.butCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.butCancel.Name = "butCancel";
			this.butCancel.UseVisualStyleBackColor = true;
			this.butCancel.Click += new System.EventHandler(this.butCancel_Click);
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "openFileDialog1";
			// 
			// butHelp
			// 
			resources.ApplyResources(this.butHelp, "butHelp");
			this.butHelp.Name = "butHelp";
			this.butHelp.UseVisualStyleBackColor = true;
			this.butHelp.Click += new System.EventHandler(this.butHelp_Click);
			// 
			// ImportOpt
			// 
			this.ImportOpt.Controls.Add(this.chkImportLevels);
			this.ImportOpt.Controls.Add(this.chkPropDeletion);
			this.ImportOpt.Controls.Add(this.chkCreateNew);
			this.ImportOpt.Controls.Add(this.chkUpdateSect);
			this.ImportOpt.Controls.Add(this.chkUpdateGeom);
			resources.ApplyResources(this.ImportOpt, "ImportOpt");
			this.ImportOpt.Name = "ImportOpt";
			this.ImportOpt.TabStop = false;
			// 
			// chkImportLevels
			// 
			resources.ApplyResources(this.chkImportLevels, "chkImportLevels");
			this.chkImportLevels.Checked = true;
			this.chkImportLevels.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkImportLevels.Name = "chkImportLevels";
			this.chkImportLevels.UseVisualStyleBackColor = true;
			// 
			// chkPropDeletion
			// 
			resources.ApplyResources(this.chkPropDeletion, "chkPropDeletion");
			this.chkPropDeletion.Checked = true;
			this.chkPropDeletion.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkPropDeletion.Name = "chkPropDeletion";
			this.chkPropDeletion.UseVisualStyleBackColor = true;
			// 
			// chkCreateNew
			// 
			resources.ApplyResources(this.chkCreateNew, "chkCreateNew");
			this.chkCreateNew.Checked = true;
			this.chkCreateNew.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkCreateNew.Name = "chkCreateNew";
			this.chkCreateNew.UseVisualStyleBackColor = true;
			// 
			// chkUpdateSect
			// 
			resources.ApplyResources(this.chkUpdateSect, "chkUpdateSect");
			this.chkUpdateSect.Checked = true;
			this.chkUpdateSect.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkUpdateSect.Name = "chkUpdateSect";
			this.chkUpdateSect.UseVisualStyleBackColor = true;
			// 
			// chkUpdateGeom
			// 
			resources.ApplyResources(this.chkUpdateGeom, "chkUpdateGeom");
			this.chkUpdateGeom.Checked = true;
			this.chkUpdateGeom.CheckState = System.Windows.Forms.CheckState.Checked;
			this.chkUpdateGeom.Name = "chkUpdateGeom";
			this.chkUpdateGeom.UseVisualStyleBackColor = true;
			// 
			// StartImportMSForm
			// 
			this.AcceptButton = this.butOk;
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.butCancel;
			this.Controls.Add(this.ImportOpt);
			this.Controls.Add(this.butHelp);
			this.Controls.Add(this.butCancel);
			this.Controls.Add(this.butOk);
			this.Controls.Add(this.groupBox1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "StartImportMSForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ImportOpt.ResumeLayout(false);
			this.ImportOpt.PerformLayout();
			this.ResumeLayout(false);

		}

		#endregion

		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtRenleDorModel;
		private System.Windows.Forms.Button butRenleDorBrowse;
		private System.Windows.Forms.Label lblRevisedMSFile;
		private System.Windows.Forms.Button butRevitBrowser;
		private System.Windows.Forms.TextBox txtRevitModel;
		private System.Windows.Forms.Button butOk;
		private System.Windows.Forms.Button butCancel;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.Button butLogFile;
		private System.Windows.Forms.TextBox txtLogFile;
		private System.Windows.Forms.Label lblLogFile;
		private System.Windows.Forms.Button butHelp;
		private System.Windows.Forms.GroupBox ImportOpt;
		public System.Windows.Forms.CheckBox chkUpdateGeom;
		public System.Windows.Forms.CheckBox chkPropDeletion;
		public System.Windows.Forms.CheckBox chkCreateNew;
		public System.Windows.Forms.CheckBox chkUpdateSect;
		public System.Windows.Forms.CheckBox chkImportLevels;
	}
}
