namespace AttendProLite
{
    partial class FrmMain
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
            this.components = new System.ComponentModel.Container();
            this.flowTop = new System.Windows.Forms.FlowLayoutPanel();
            this.btnSettings = new System.Windows.Forms.Button();
            this.tabControl = new System.Windows.Forms.TabControl();
            this.tabAttendance = new System.Windows.Forms.TabPage();
            this.gridPunches = new System.Windows.Forms.DataGridView();
            this.flowAttendance = new System.Windows.Forms.FlowLayoutPanel();
            this.dtpAttendance = new System.Windows.Forms.DateTimePicker();
            this.lblPunchSearch = new System.Windows.Forms.Label();
            this.txtPunchSearch = new System.Windows.Forms.TextBox();
            this.lblPunchType = new System.Windows.Forms.Label();
            this.cmbPunchType = new System.Windows.Forms.ComboBox();
            this.btnFetchPunches = new System.Windows.Forms.Button();
            this.btnSynchronize = new System.Windows.Forms.Button();
            this.btnSynchronizeAll = new System.Windows.Forms.Button();
            this.tabPeople = new System.Windows.Forms.TabPage();
            this.gridPeople = new System.Windows.Forms.DataGridView();
            this.flowPeople = new System.Windows.Forms.FlowLayoutPanel();
            this.lblPeopleSearch = new System.Windows.Forms.Label();
            this.txtPeopleSearch = new System.Windows.Forms.TextBox();
            this.lblPeopleType = new System.Windows.Forms.Label();
            this.cmbPeopleType = new System.Windows.Forms.ComboBox();
            this.btnFetchPeople = new System.Windows.Forms.Button();
            this.tabMachines = new System.Windows.Forms.TabPage();
            this.gridMachines = new System.Windows.Forms.DataGridView();
            this.flowMachines = new System.Windows.Forms.FlowLayoutPanel();
            this.lblIp = new System.Windows.Forms.Label();
            this.txtIp = new System.Windows.Forms.TextBox();
            this.lblPort = new System.Windows.Forms.Label();
            this.numPort = new System.Windows.Forms.NumericUpDown();
            this.lblMachineType = new System.Windows.Forms.Label();
            this.cmbMachineType = new System.Windows.Forms.ComboBox();
            this.btnAddMachine = new System.Windows.Forms.Button();
            this.btnUpdateMachine = new System.Windows.Forms.Button();
            this.btnDeleteMachine = new System.Windows.Forms.Button();
            this.btnTestConnection = new System.Windows.Forms.Button();
            this.btnClearLogs = new System.Windows.Forms.Button();
            this.tabSchedules = new System.Windows.Forms.TabPage();
            this.gridSchedules = new System.Windows.Forms.DataGridView();
            this.flowSchedules = new System.Windows.Forms.FlowLayoutPanel();
            this.dtpSchedules = new System.Windows.Forms.DateTimePicker();
            this.btnDownloadSchedules = new System.Windows.Forms.Button();
            this.btnMarkAttendance = new System.Windows.Forms.Button();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.lblStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.timer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // flowTop
            // 
            this.flowTop.AutoSize = true;
            this.flowTop.Controls.Add(this.btnSettings);
            this.flowTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowTop.Name = "flowTop";
            // 
            // btnSettings
            // 
            this.btnSettings.AutoSize = true;
            this.btnSettings.Name = "btnSettings";
            this.btnSettings.Text = "Settings";
            this.btnSettings.Click += new System.EventHandler(this.btnSettings_Click);
            // 
            // tabControl
            // 
            this.tabControl.Controls.Add(this.tabAttendance);
            this.tabControl.Controls.Add(this.tabPeople);
            this.tabControl.Controls.Add(this.tabMachines);
            this.tabControl.Controls.Add(this.tabSchedules);
            this.tabControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl.Name = "tabControl";
            // 
            // tabAttendance
            // 
            this.tabAttendance.Controls.Add(this.gridPunches);
            this.tabAttendance.Controls.Add(this.flowAttendance);
            this.tabAttendance.Name = "tabAttendance";
            this.tabAttendance.Text = "Attendance";
            // 
            // gridPunches
            // 
            this.gridPunches.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridPunches.Name = "gridPunches";
            // 
            // flowAttendance
            // 
            this.flowAttendance.AutoSize = true;
            this.flowAttendance.Controls.Add(this.dtpAttendance);
            this.flowAttendance.Controls.Add(this.lblPunchSearch);
            this.flowAttendance.Controls.Add(this.txtPunchSearch);
            this.flowAttendance.Controls.Add(this.lblPunchType);
            this.flowAttendance.Controls.Add(this.cmbPunchType);
            this.flowAttendance.Controls.Add(this.btnFetchPunches);
            this.flowAttendance.Controls.Add(this.btnSynchronize);
            this.flowAttendance.Controls.Add(this.btnSynchronizeAll);
            this.flowAttendance.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowAttendance.Name = "flowAttendance";
            // 
            // dtpAttendance
            // 
            this.dtpAttendance.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpAttendance.Name = "dtpAttendance";
            this.dtpAttendance.Width = 110;
            this.dtpAttendance.ValueChanged += new System.EventHandler(this.RefreshPunches);
            // 
            // lblPunchSearch
            // 
            this.lblPunchSearch.AutoSize = true;
            this.lblPunchSearch.Name = "lblPunchSearch";
            this.lblPunchSearch.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.lblPunchSearch.Text = "Search";
            // 
            // txtPunchSearch
            // 
            this.txtPunchSearch.Name = "txtPunchSearch";
            this.txtPunchSearch.Width = 140;
            this.txtPunchSearch.TextChanged += new System.EventHandler(this.RefreshPunches);
            // 
            // lblPunchType
            // 
            this.lblPunchType.AutoSize = true;
            this.lblPunchType.Name = "lblPunchType";
            this.lblPunchType.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.lblPunchType.Text = "Person type";
            // 
            // cmbPunchType
            // 
            this.cmbPunchType.Name = "cmbPunchType";
            this.cmbPunchType.Width = 110;
            this.cmbPunchType.TextChanged += new System.EventHandler(this.RefreshPunches);
            // 
            // btnFetchPunches
            // 
            this.btnFetchPunches.AutoSize = true;
            this.btnFetchPunches.Name = "btnFetchPunches";
            this.btnFetchPunches.Text = "Fetch Punches";
            this.btnFetchPunches.Click += new System.EventHandler(this.btnFetchPunches_Click);
            // 
            // btnSynchronize
            // 
            this.btnSynchronize.AutoSize = true;
            this.btnSynchronize.Name = "btnSynchronize";
            this.btnSynchronize.Text = "Synchronize";
            this.btnSynchronize.Click += new System.EventHandler(this.btnSynchronize_Click);
            // 
            // btnSynchronizeAll
            // 
            this.btnSynchronizeAll.AutoSize = true;
            this.btnSynchronizeAll.Name = "btnSynchronizeAll";
            this.btnSynchronizeAll.Text = "Synchronize All";
            this.btnSynchronizeAll.Click += new System.EventHandler(this.btnSynchronizeAll_Click);
            // 
            // tabPeople
            // 
            this.tabPeople.Controls.Add(this.gridPeople);
            this.tabPeople.Controls.Add(this.flowPeople);
            this.tabPeople.Name = "tabPeople";
            this.tabPeople.Text = "People";
            // 
            // gridPeople
            // 
            this.gridPeople.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridPeople.Name = "gridPeople";
            // 
            // flowPeople
            // 
            this.flowPeople.AutoSize = true;
            this.flowPeople.Controls.Add(this.lblPeopleSearch);
            this.flowPeople.Controls.Add(this.txtPeopleSearch);
            this.flowPeople.Controls.Add(this.lblPeopleType);
            this.flowPeople.Controls.Add(this.cmbPeopleType);
            this.flowPeople.Controls.Add(this.btnFetchPeople);
            this.flowPeople.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowPeople.Name = "flowPeople";
            // 
            // lblPeopleSearch
            // 
            this.lblPeopleSearch.AutoSize = true;
            this.lblPeopleSearch.Name = "lblPeopleSearch";
            this.lblPeopleSearch.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.lblPeopleSearch.Text = "Search";
            // 
            // txtPeopleSearch
            // 
            this.txtPeopleSearch.Name = "txtPeopleSearch";
            this.txtPeopleSearch.Width = 140;
            this.txtPeopleSearch.TextChanged += new System.EventHandler(this.RefreshPeople);
            // 
            // lblPeopleType
            // 
            this.lblPeopleType.AutoSize = true;
            this.lblPeopleType.Name = "lblPeopleType";
            this.lblPeopleType.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.lblPeopleType.Text = "Person type";
            // 
            // cmbPeopleType
            // 
            this.cmbPeopleType.Name = "cmbPeopleType";
            this.cmbPeopleType.Width = 110;
            this.cmbPeopleType.TextChanged += new System.EventHandler(this.RefreshPeople);
            // 
            // btnFetchPeople
            // 
            this.btnFetchPeople.AutoSize = true;
            this.btnFetchPeople.Name = "btnFetchPeople";
            this.btnFetchPeople.Text = "Fetch People";
            this.btnFetchPeople.Click += new System.EventHandler(this.btnFetchPeople_Click);
            // 
            // tabMachines
            // 
            this.tabMachines.Controls.Add(this.gridMachines);
            this.tabMachines.Controls.Add(this.flowMachines);
            this.tabMachines.Name = "tabMachines";
            this.tabMachines.Text = "Machines";
            // 
            // gridMachines
            // 
            this.gridMachines.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridMachines.Name = "gridMachines";
            this.gridMachines.SelectionChanged += new System.EventHandler(this.gridMachines_SelectionChanged);
            // 
            // flowMachines
            // 
            this.flowMachines.AutoSize = true;
            this.flowMachines.Controls.Add(this.lblIp);
            this.flowMachines.Controls.Add(this.txtIp);
            this.flowMachines.Controls.Add(this.lblPort);
            this.flowMachines.Controls.Add(this.numPort);
            this.flowMachines.Controls.Add(this.lblMachineType);
            this.flowMachines.Controls.Add(this.cmbMachineType);
            this.flowMachines.Controls.Add(this.btnAddMachine);
            this.flowMachines.Controls.Add(this.btnUpdateMachine);
            this.flowMachines.Controls.Add(this.btnDeleteMachine);
            this.flowMachines.Controls.Add(this.btnTestConnection);
            this.flowMachines.Controls.Add(this.btnClearLogs);
            this.flowMachines.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowMachines.Name = "flowMachines";
            // 
            // lblIp
            // 
            this.lblIp.AutoSize = true;
            this.lblIp.Name = "lblIp";
            this.lblIp.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.lblIp.Text = "IP address";
            // 
            // txtIp
            // 
            this.txtIp.Name = "txtIp";
            this.txtIp.Width = 120;
            // 
            // lblPort
            // 
            this.lblPort.AutoSize = true;
            this.lblPort.Name = "lblPort";
            this.lblPort.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.lblPort.Text = "Port";
            // 
            // numPort
            // 
            this.numPort.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
            this.numPort.Name = "numPort";
            this.numPort.Value = new decimal(new int[] { 4370, 0, 0, 0 });
            this.numPort.Width = 70;
            // 
            // lblMachineType
            // 
            this.lblMachineType.AutoSize = true;
            this.lblMachineType.Name = "lblMachineType";
            this.lblMachineType.Padding = new System.Windows.Forms.Padding(0, 6, 0, 0);
            this.lblMachineType.Text = "Type";
            // 
            // cmbMachineType
            // 
            this.cmbMachineType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbMachineType.Items.AddRange(new object[] { "TFT", "BNW" });
            this.cmbMachineType.Name = "cmbMachineType";
            this.cmbMachineType.Width = 70;
            // 
            // btnAddMachine
            // 
            this.btnAddMachine.AutoSize = true;
            this.btnAddMachine.Name = "btnAddMachine";
            this.btnAddMachine.Text = "Add";
            this.btnAddMachine.Click += new System.EventHandler(this.btnAddMachine_Click);
            // 
            // btnUpdateMachine
            // 
            this.btnUpdateMachine.AutoSize = true;
            this.btnUpdateMachine.Name = "btnUpdateMachine";
            this.btnUpdateMachine.Text = "Update";
            this.btnUpdateMachine.Click += new System.EventHandler(this.btnUpdateMachine_Click);
            // 
            // btnDeleteMachine
            // 
            this.btnDeleteMachine.AutoSize = true;
            this.btnDeleteMachine.Name = "btnDeleteMachine";
            this.btnDeleteMachine.Text = "Delete";
            this.btnDeleteMachine.Click += new System.EventHandler(this.btnDeleteMachine_Click);
            // 
            // btnTestConnection
            // 
            this.btnTestConnection.AutoSize = true;
            this.btnTestConnection.Name = "btnTestConnection";
            this.btnTestConnection.Text = "Test Connection";
            this.btnTestConnection.Click += new System.EventHandler(this.btnTestConnection_Click);
            // 
            // btnClearLogs
            // 
            this.btnClearLogs.AutoSize = true;
            this.btnClearLogs.Name = "btnClearLogs";
            this.btnClearLogs.Text = "Clear Logs";
            this.btnClearLogs.Click += new System.EventHandler(this.btnClearLogs_Click);
            // 
            // tabSchedules
            // 
            this.tabSchedules.Controls.Add(this.gridSchedules);
            this.tabSchedules.Controls.Add(this.flowSchedules);
            this.tabSchedules.Name = "tabSchedules";
            this.tabSchedules.Text = "Schedules";
            // 
            // gridSchedules
            // 
            this.gridSchedules.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridSchedules.Name = "gridSchedules";
            // 
            // flowSchedules
            // 
            this.flowSchedules.AutoSize = true;
            this.flowSchedules.Controls.Add(this.dtpSchedules);
            this.flowSchedules.Controls.Add(this.btnDownloadSchedules);
            this.flowSchedules.Controls.Add(this.btnMarkAttendance);
            this.flowSchedules.Dock = System.Windows.Forms.DockStyle.Top;
            this.flowSchedules.Name = "flowSchedules";
            // 
            // dtpSchedules
            // 
            this.dtpSchedules.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpSchedules.Name = "dtpSchedules";
            this.dtpSchedules.Width = 110;
            this.dtpSchedules.ValueChanged += new System.EventHandler(this.RefreshSchedules);
            // 
            // btnDownloadSchedules
            // 
            this.btnDownloadSchedules.AutoSize = true;
            this.btnDownloadSchedules.Name = "btnDownloadSchedules";
            this.btnDownloadSchedules.Text = "Download Schedules";
            this.btnDownloadSchedules.Click += new System.EventHandler(this.btnDownloadSchedules_Click);
            // 
            // btnMarkAttendance
            // 
            this.btnMarkAttendance.AutoSize = true;
            this.btnMarkAttendance.Name = "btnMarkAttendance";
            this.btnMarkAttendance.Text = "Mark Attendance";
            this.btnMarkAttendance.Click += new System.EventHandler(this.btnMarkAttendance_Click);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.lblStatus });
            this.statusStrip.Name = "statusStrip";
            // 
            // lblStatus
            // 
            this.lblStatus.Name = "lblStatus";
            this.lblStatus.Text = "Ready";
            // 
            // timer
            // 
            this.timer.Interval = 60000;
            this.timer.Tick += new System.EventHandler(this.timer_Tick);
            // 
            // FrmMain
            // 
            this.ClientSize = new System.Drawing.Size(1000, 600);
            this.Controls.Add(this.tabControl);
            this.Controls.Add(this.flowTop);
            this.Controls.Add(this.statusStrip);
            this.Name = "FrmMain";
            this.Text = "AttendPro Lite";
            this.Load += new System.EventHandler(this.FrmMain_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.FlowLayoutPanel flowTop;
        private System.Windows.Forms.Button btnSettings;
        private System.Windows.Forms.TabControl tabControl;
        private System.Windows.Forms.TabPage tabAttendance;
        private System.Windows.Forms.DataGridView gridPunches;
        private System.Windows.Forms.FlowLayoutPanel flowAttendance;
        private System.Windows.Forms.DateTimePicker dtpAttendance;
        private System.Windows.Forms.Label lblPunchSearch;
        private System.Windows.Forms.TextBox txtPunchSearch;
        private System.Windows.Forms.Label lblPunchType;
        private System.Windows.Forms.ComboBox cmbPunchType;
        private System.Windows.Forms.Button btnFetchPunches;
        private System.Windows.Forms.Button btnSynchronize;
        private System.Windows.Forms.Button btnSynchronizeAll;
        private System.Windows.Forms.TabPage tabPeople;
        private System.Windows.Forms.DataGridView gridPeople;
        private System.Windows.Forms.FlowLayoutPanel flowPeople;
        private System.Windows.Forms.Label lblPeopleSearch;
        private System.Windows.Forms.TextBox txtPeopleSearch;
        private System.Windows.Forms.Label lblPeopleType;
        private System.Windows.Forms.ComboBox cmbPeopleType;
        private System.Windows.Forms.Button btnFetchPeople;
        private System.Windows.Forms.TabPage tabMachines;
        private System.Windows.Forms.DataGridView gridMachines;
        private System.Windows.Forms.FlowLayoutPanel flowMachines;
        private System.Windows.Forms.Label lblIp;
        private System.Windows.Forms.TextBox txtIp;
        private System.Windows.Forms.Label lblPort;
        private System.Windows.Forms.NumericUpDown numPort;
        private System.Windows.Forms.Label lblMachineType;
        private System.Windows.Forms.ComboBox cmbMachineType;
        private System.Windows.Forms.Button btnAddMachine;
        private System.Windows.Forms.Button btnUpdateMachine;
        private System.Windows.Forms.Button btnDeleteMachine;
        private System.Windows.Forms.Button btnTestConnection;
        private System.Windows.Forms.Button btnClearLogs;
        private System.Windows.Forms.TabPage tabSchedules;
        private System.Windows.Forms.DataGridView gridSchedules;
        private System.Windows.Forms.FlowLayoutPanel flowSchedules;
        private System.Windows.Forms.DateTimePicker dtpSchedules;
        private System.Windows.Forms.Button btnDownloadSchedules;
        private System.Windows.Forms.Button btnMarkAttendance;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel lblStatus;
        private System.Windows.Forms.Timer timer;
    }
}
