/*
 * Loads the stored Setting when the window opens, copies its values into the controls, and on save
 * copies the controls back and writes the whole object through SettingManager. The branch list
 * comes from Talvivio with the current setting: on load when a token is already stored, and again
 * right after a successful login. A login changes only the token held in memory, and the database
 * gets it with the next save.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using AttendProLite.Managers;
using AttendProLite.Models;
using AttendProLite.Services;

namespace AttendProLite
{
    public partial class FrmSettings : Form
    {
        private readonly SettingManager settingManager = new SettingManager();
        private readonly Talvivio talvivio = new Talvivio();
        /// <summary>
        /// Null until FrmSettings_Load fills it. The login and save handlers both change this same
        /// object, so a token from a login goes into the next save along with the other values.
        /// </summary>
        private Setting setting;

        public FrmSettings()
        {
            InitializeComponent();
        }

        private void FrmSettings_Load(object sender, EventArgs e)
        {
            setting = settingManager.GetSetting();
            chkAutoSaveSchedule.Checked = setting.AutoSaveSchedule;
            // NumericUpDown throws ArgumentOutOfRangeException for a value outside its Minimum to
            // Maximum range, so a stored value outside that range stops the load at this line.
            numSaveScheduleAfter.Value = setting.saveScheduleAfter;
            chkAutoClearLog.Checked = setting.AutoClearLog;
            if (!string.IsNullOrEmpty(setting.authToken))
            {
                ShowBranches();
            }
        }

        /// <summary>
        /// Fills the branch list for the token in the setting and selects the stored branch.
        /// </summary>
        private void ShowBranches()
        {
            List<Branch> branches = talvivio.GetBranches(setting);
            cmbBranch.DataSource = branches;
            // Find gives null when no listed branch carries the stored id, for example before any
            // branch was saved, so no stored branch gets selected.
            cmbBranch.SelectedItem = branches.Find(b => b.Id == setting.branchId);
        }

        private void btnLogin_Click(object sender, EventArgs e)
        {
            try
            {
                User user = talvivio.Authenticate(new User { Email = txtEmail.Text.Trim(), Password = txtPassword.Text });
                // A login that is refused without an exception leaves the token and the branch
                // list as they were and shows no message.
                if (user.IsAuthenticated)
                {
                    setting.authToken = user.AuthToken;
                    ShowBranches();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            Branch branch = cmbBranch.SelectedItem as Branch;
            setting.AutoSaveSchedule = chkAutoSaveSchedule.Checked;
            setting.saveScheduleAfter = (int)numSaveScheduleAfter.Value;
            setting.AutoClearLog = chkAutoClearLog.Checked;
            // With no branch selected, both branch fields are set to null instead of keeping the
            // earlier values.
            setting.branchId = branch?.Id;
            setting.branchName = branch?.Name;
            try
            {
                MessageBox.Show(settingManager.UpdateSetting(setting) ? "Settings saved." : "Settings not saved.", "Settings");
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
        }

        private void btnCheckUpdates_Click(object sender, EventArgs e)
        {
            talvivio.GetUpdatedAttendpro(talvivio.GetHttpClient(setting), true);
        }
    }
}
