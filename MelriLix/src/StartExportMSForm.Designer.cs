namespace MelriLix
{
    partial class StartExportMSForm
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StartExportMSForm));
            this.MSFileLbl = new System.Windows.Forms.Label();
            this.MSFileText = new System.Windows.Forms.TextBox();
            this.MSFileBrowseBtn = new System.Windows.Forms.Button();
            this.LogFileBrowseBtn = new System.Windows.Forms.Button();
            this.logFileText = new System.Windows.Forms.TextBox();
            this.logFileLbl = new System.Windows.Forms.Label();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.sectionTextComb = new System.Windows.Forms.ComboBox();
            this.lengthUnitTextComb = new System.Windows.Forms.ComboBox();
            this.forceUnit = new System.Windows.Forms.ComboBox();
            this.lengthUNitLbl = new System.Windows.Forms.Label();
            this.forceUnitLbl = new System.Windows.Forms.Label();
            this.versionLbl = new System.Windows.Forms.Label();
            this.okBtn = new System.Windows.Forms.Button();
            this.cancelBtn = new System.Windows.Forms.Button();
            this.helpButton = new System.Windows.Forms.Button();
            this.ExpSelectedElms = new System.Windows.Forms.CheckBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            // 
            // MSFileLbl
            // 
            resources.ApplyResources(this.MSFileLbl, "MSFileLbl");
            this.MSFileLbl.Name = "MSFileLbl";
            // 
            // MSFileText
            // 
            resources.ApplyResources(this.MSFileText, "MSFileText");
            this.MSFileText.Name = "MSFileText";
            this.MSFileText.Leave += new System.EventHandler(this.MSFileText_Leave);
            // 
            // MSFileBrowseBtn
            // 
            resources.ApplyResources(this.MSFileBrowseBtn, "MSFileBrowseBtn");
            this.MSFileBrowseBtn.Name = "MSFileBrowseBtn";
            this.MSFileBrowseBtn.UseVisualStyleBackColor = true;
            this.MSFileBrowseBtn.Click += new System.EventHandler(this.MSFileBrowseBtn_Click);
            // 
            // LogFileBrowseBtn
            // 
            resources.ApplyResources(this.LogFileBrowseBtn, "LogFileBrowseBtn");
            this.LogFileBrowseBtn.Name = "LogFileBrowseBtn";
            this.LogFileBrowseBtn.UseVisualStyleBackColor = true;
            this.LogFileBrowseBtn.Click += new System.EventHandler(this.LogFileBrowseBtn_Click);
            // 
            // logFileText
            // 
            resources.ApplyResources(this.logFileText, "logFileText");
            this.logFileText.Name = "logFileText";
            this.logFileText.Leave += new System.EventHandler(this.logFileText_Leave);
            // 
            // logFileLbl
            // 
            resources.ApplyResources(this.logFileLbl, "logFileLbl");
            this.logFileLbl.Name = "logFileLbl";
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.MSFileText);
            this.groupBox1.Controls.Add(this.LogFileBrowseBtn);
            this.groupBox1.Controls.Add(this.MSFileLbl);
            this.groupBox1.Controls.Add(this.logFileText);
            this.groupBox1.Controls.Add(this.logFileLbl);
            this.groupBox1.Controls.Add(this.MSFileBrowseBtn);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.sectionTextComb);
            this.groupBox2.Controls.Add(this.lengthUnitTextComb);
            this.groupBox2.Controls.Add(this.forceUnit);
            this.groupBox2.Controls.Add(this.lengthUNitLbl);
            this.groupBox2.Controls.Add(this.forceUnitLbl);
            this.groupBox2.Controls.Add(this.versionLbl);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // sectionTextComb
            // 
            this.sectionTextComb.DropDownHeight = 400;
            this.sectionTextComb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.sectionTextComb.FormattingEnabled = true;
            resources.ApplyResources(this.sectionTextComb, "sectionTextComb");
            this.sectionTextComb.Items.AddRange(new object[] {
            resources.GetString("sectionTextComb.Items"),
            resources.GetString("sectionTextComb.Items1"),
            resources.GetString("sectionTextComb.Items2"),
            resources.GetString("sectionTextComb.Items3"),
            resources.GetString("sectionTextComb.Items4"),
            resources.GetString("sectionTextComb.Items5"),
            resources.GetString("sectionTextComb.Items6"),
            resources.GetString("sectionTextComb.Items7"),
            resources.GetString("sectionTextComb.Items8"),
            resources.GetString("sectionTextComb.Items9"),
            resources.GetString("sectionTextComb.Items10"),
            resources.GetString("sectionTextComb.Items11"),
            resources.GetString("sectionTextComb.Items12"),
            resources.GetString("sectionTextComb.Items13"),
            resources.GetString("sectionTextComb.Items14")});
            this.sectionTextComb.Name = "sectionTextComb";
            // 
            // lengthUnitTextComb
            // 
            this.lengthUnitTextComb.DropDownHeight = 400;
            this.lengthUnitTextComb.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.lengthUnitTextComb.FormattingEnabled = true;
            resources.ApplyResources(this.lengthUnitTextComb, "lengthUnitTextComb");
            this.lengthUnitTextComb.Items.AddRange(new object[] {
            resources.GetString("lengthUnitTextComb.Items"),
            resources.GetString("lengthUnitTextComb.Items1"),
            resources.GetString("lengthUnitTextComb.Items2"),
            resources.GetString("lengthUnitTextComb.Items3"),
            resources.GetString("lengthUnitTextComb.Items4")});
            this.lengthUnitTextComb.Name = "lengthUnitTextComb";
            // 
            // forceUnit
            // 
            this.forceUnit.DropDownHeight = 400;
            this.forceUnit.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.forceUnit.FormattingEnabled = true;
            resources.ApplyResources(this.forceUnit, "forceUnit");
            this.forceUnit.Items.AddRange(new object[] {
            resources.GetString("forceUnit.Items"),
            resources.GetString("forceUnit.Items1"),
            resources.GetString("forceUnit.Items2"),
            resources.GetString("forceUnit.Items3"),
            resources.GetString("forceUnit.Items4"),
            resources.GetString("forceUnit.Items5")});
            this.forceUnit.Name = "forceUnit";
            // 
            // lengthUNitLbl
            // 
            resources.ApplyResources(this.lengthUNitLbl, "lengthUNitLbl");
            this.lengthUNitLbl.Name = "lengthUNitLbl";
            // 
            // forceUnitLbl
            // 
            resources.ApplyResources(this.forceUnitLbl, "forceUnitLbl");
            this.forceUnitLbl.Name = "forceUnitLbl";
            // 
            // versionLbl
            // 
            resources.ApplyResources(this.versionLbl, "versionLbl");
            this.versionLbl.Name = "versionLbl";
            // 
            // okBtn
            // 
            resources.ApplyResources(this.okBtn, "okBtn");
            this.okBtn.Name = "okBtn";
            this.okBtn.UseVisualStyleBackColor = true;
            this.okBtn.Click += new System.EventHandler(this.okBtn_Click);
            // 
            // cancelBtn
            // 
            this.cancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelBtn, "cancelBtn");
            this.cancelBtn.Name = "cancelBtn";
            this.cancelBtn.UseVisualStyleBackColor = true;
            this.cancelBtn.Click += new System.EventHandler(this.cancelBtn_Click);
            // 
            // helpButton
            // 
            resources.ApplyResources(this.helpButton, "helpButton");
            this.helpButton.Name = "helpButton";
            this.helpButton.UseVisualStyleBackColor = true;
            this.helpButton.Click += new System.EventHandler(this.helpButton_Click);
            // 
            // ExpSelectedElms
            // 
            resources.ApplyResources(this.ExpSelectedElms, "ExpSelectedElms");
            this.ExpSelectedElms.Name = "ExpSelectedElms";
            this.ExpSelectedElms.UseVisualStyleBackColor = true;
            // 
            // StartExportMSForm
            // 
            this.AcceptButton = this.okBtn;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancelBtn;
            this.Controls.Add(this.ExpSelectedElms);
            this.Controls.Add(this.helpButton);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Controls.Add(this.okBtn);
            this.Controls.Add(this.cancelBtn);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "StartExportMSForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label MSFileLbl;
        private System.Windows.Forms.TextBox MSFileText;
        private System.Windows.Forms.Button MSFileBrowseBtn;
        private System.Windows.Forms.Button LogFileBrowseBtn;
        private System.Windows.Forms.TextBox logFileText;
        private System.Windows.Forms.Label logFileLbl;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.Label versionLbl;
        private System.Windows.Forms.Label lengthUNitLbl;
        private System.Windows.Forms.Label forceUnitLbl;
        private System.Windows.Forms.Button okBtn;
        private System.Windows.Forms.Button cancelBtn;
        private System.Windows.Forms.Button helpButton;
        private System.Windows.Forms.ComboBox sectionTextComb;
        private System.Windows.Forms.ComboBox lengthUnitTextComb;
        private System.Windows.Forms.ComboBox forceUnit;
        private System.Windows.Forms.CheckBox ExpSelectedElms;
    }
}
