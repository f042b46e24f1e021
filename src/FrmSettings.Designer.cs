namespace AttendProLite
{
    partial class FrmSettings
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
            this.lblEmail = new System.Windows.Forms.Label();
            this.txtEmail = new System.Windows.Forms.TextBox();
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnLogin = new System.Windows.Forms.Button();
            this.lblBranch = new System.Windows.Forms.Label();
            this.cmbBranch = new System.Windows.Forms.ComboBox();
            this.chkAutoSaveSchedule = new System.Windows.Forms.CheckBox();
            this.lblSaveScheduleAfter = new System.Windows.Forms.Label();
            this.numSaveScheduleAfter = new System.Windows.Forms.NumericUpDown();
            this.chkAutoClearLog = new System.Windows.Forms.CheckBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCheckUpdates = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblEmail
            // 
            this.lblEmail.AutoSize = true;
            this.lblEmail.Location = new System.Drawing.Point(12, 15);
            this.lblEmail.Name = "lblEmail";
            this.lblEmail.Text = "Email";
            // 
            // txtEmail
            // 
            this.txtEmail.Location = new System.Drawing.Point(110, 12);
            this.txtEmail.Name = "txtEmail";
            this.txtEmail.Size = new System.Drawing.Size(240, 20);
            // 
            // lblPassword
            // 
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(12, 45);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Text = "Password";
            // 
            // txtPassword
            // 
            this.txtPassword.Location = new System.Drawing.Point(110, 42);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Size = new System.Drawing.Size(240, 20);
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // btnLogin
            // 
            this.btnLogin.Location = new System.Drawing.Point(360, 40);
            this.btnLogin.Name = "btnLogin";
            this.btnLogin.Size = new System.Drawing.Size(85, 24);
            this.btnLogin.Text = "Login";
            this.btnLogin.Click += new System.EventHandler(this.btnLogin_Click);
            // 
            // lblBranch
            // 
            this.lblBranch.AutoSize = true;
            this.lblBranch.Location = new System.Drawing.Point(12, 80);
            this.lblBranch.Name = "lblBranch";
            this.lblBranch.Text = "Branch";
            // 
            // cmbBranch
            // 
            this.cmbBranch.DisplayMember = "Name";
            this.cmbBranch.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbBranch.Location = new System.Drawing.Point(110, 77);
            this.cmbBranch.Name = "cmbBranch";
            this.cmbBranch.Size = new System.Drawing.Size(240, 21);
            // 
            // chkAutoSaveSchedule
            // 
            this.chkAutoSaveSchedule.AutoSize = true;
            this.chkAutoSaveSchedule.Location = new System.Drawing.Point(12, 115);
            this.chkAutoSaveSchedule.Name = "chkAutoSaveSchedule";
            this.chkAutoSaveSchedule.Text = "Auto save schedule";
            // 
            // lblSaveScheduleAfter
            // 
            this.lblSaveScheduleAfter.AutoSize = true;
            this.lblSaveScheduleAfter.Location = new System.Drawing.Point(170, 117);
            this.lblSaveScheduleAfter.Name = "lblSaveScheduleAfter";
            this.lblSaveScheduleAfter.Text = "after (minutes)";
            // 
            // numSaveScheduleAfter
            // 
            this.numSaveScheduleAfter.Location = new System.Drawing.Point(270, 113);
            this.numSaveScheduleAfter.Maximum = new decimal(new int[] { 1440, 0, 0, 0 });
            this.numSaveScheduleAfter.Name = "numSaveScheduleAfter";
            this.numSaveScheduleAfter.Size = new System.Drawing.Size(80, 20);
            // 
            // chkAutoClearLog
            // 
            this.chkAutoClearLog.AutoSize = true;
            this.chkAutoClearLog.Location = new System.Drawing.Point(12, 145);
            this.chkAutoClearLog.Name = "chkAutoClearLog";
            this.chkAutoClearLog.Text = "Auto clear log";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(110, 185);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(85, 24);
            this.btnSave.Text = "Save";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCheckUpdates
            // 
            this.btnCheckUpdates.Location = new System.Drawing.Point(205, 185);
            this.btnCheckUpdates.Name = "btnCheckUpdates";
            this.btnCheckUpdates.Size = new System.Drawing.Size(145, 24);
            this.btnCheckUpdates.Text = "Check for Updates";
            this.btnCheckUpdates.Click += new System.EventHandler(this.btnCheckUpdates_Click);
            // 
            // FrmSettings
            // 
            this.ClientSize = new System.Drawing.Size(460, 225);
            this.Controls.Add(this.lblEmail);
            this.Controls.Add(this.txtEmail);
            this.Controls.Add(this.lblPassword);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.btnLogin);
            this.Controls.Add(this.lblBranch);
            this.Controls.Add(this.cmbBranch);
            this.Controls.Add(this.chkAutoSaveSchedule);
            this.Controls.Add(this.lblSaveScheduleAfter);
            this.Controls.Add(this.numSaveScheduleAfter);
            this.Controls.Add(this.chkAutoClearLog);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.btnCheckUpdates);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "FrmSettings";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Settings";
            this.Load += new System.EventHandler(this.FrmSettings_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Label lblEmail;
        private System.Windows.Forms.TextBox txtEmail;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.TextBox txtPassword;
        private System.Windows.Forms.Button btnLogin;
        private System.Windows.Forms.Label lblBranch;
        private System.Windows.Forms.ComboBox cmbBranch;
        private System.Windows.Forms.CheckBox chkAutoSaveSchedule;
        private System.Windows.Forms.Label lblSaveScheduleAfter;
        private System.Windows.Forms.NumericUpDown numSaveScheduleAfter;
        private System.Windows.Forms.CheckBox chkAutoClearLog;
        private System.Windows.Forms.Button btnSave;
        private System.Windows.Forms.Button btnCheckUpdates;
    }
}
