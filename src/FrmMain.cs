/*
 * Five managers hold the data and device work, and this form only wires the controls to them.
 * Buttons hand their work to Run, which shows any error in a message box and then reloads every
 * grid. A one-minute timer, started after the first load, fetches and synchronizes punches without
 * user action and writes what happened to the status line. Filter boxes and date pickers re-query
 * their grid on each change, and RefreshAll rebuilds the person-type choices from the stored
 * people.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AttendProLite.Managers;
using AttendProLite.Models;
using AttendProLite.Services;

namespace AttendProLite
{
    public partial class FrmMain : Form
    {
        private readonly MachineManager machineManager = new MachineManager();
        private readonly PunchManager punchManager = new PunchManager();
        private readonly PersonManager personManager = new PersonManager();
        private readonly ScheduleManager scheduleManager = new ScheduleManager();
        private readonly SettingManager settingManager = new SettingManager();

        public FrmMain()
        {
            InitializeComponent();
            foreach (DataGridView grid in new[] { gridPunches, gridPeople, gridMachines, gridSchedules })
            {
                grid.ReadOnly = true;
                grid.AllowUserToAddRows = false;
                grid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
                grid.MultiSelect = false;
                grid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            }
            // Picks the first listed type (TFT) so that a new machine never gets an empty type
            // from this box.
            cmbMachineType.SelectedIndex = 0;
        }

        private void FrmMain_Load(object sender, EventArgs e)
        {
            // The grids are filled before the timer starts, so the first tick, a minute later,
            // never runs against empty boxes.
            RefreshAll();
            timer.Start();
        }

        /// <summary>
        /// Runs a button's job, shows what it throws, then refreshes the grids.
        /// </summary>
        private void Run(Action job)
        {
            try
            {
                job();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Error");
            }
            // Reached whether the job succeeded or threw, so the grids always show what the job
            // left behind, even after a partial failure.
            RefreshAll();
        }

        private void RefreshAll()
        {
            RefreshPunches(this, EventArgs.Empty);
            RefreshPeople(this, EventArgs.Empty);
            gridMachines.DataSource = machineManager.GetAllMachines();
            RefreshSchedules(this, EventArgs.Empty);
            // The person-type boxes offer the types that the stored people have.
            string[] types = personManager.GetAllPeople().Select(p => p.IdentifyableType).Where(t => t != "").Distinct().ToArray();
            foreach (ComboBox box in new[] { cmbPunchType, cmbPeopleType })
            {
                // The list is replaced only when its contents or order differ, so a refresh every
                // minute leaves an unchanged list alone.
                if (!box.Items.Cast<string>().SequenceEqual(types))
                {
                    box.Items.Clear();
                    box.Items.AddRange(types);
                }
            }
        }

        private void RefreshPunches(object sender, EventArgs e)
        {
            // Hooked to the date picker, the search box and the type box, so each keystroke or
            // date change runs a new query.
            gridPunches.DataSource = punchManager.GetAllPunchesByDate(dtpAttendance.Value, txtPunchSearch.Text, cmbPunchType.Text);
        }

        private void RefreshPeople(object sender, EventArgs e)
        {
            gridPeople.DataSource = personManager.GetAllPeople(txtPeopleSearch.Text, cmbPeopleType.Text);
        }

        private void RefreshSchedules(object sender, EventArgs e)
        {
            gridSchedules.DataSource = scheduleManager.GetSchedulesByDate(dtpSchedules.Value);
        }

        private void btnSettings_Click(object sender, EventArgs e)
        {
            using (FrmSettings settings = new FrmSettings())
            {
                settings.ShowDialog(this);
            }
        }

        private void btnFetchPunches_Click(object sender, EventArgs e)
        {
            Run(() => punchManager.CopyPunchesFromAllMachines());
        }

        private void btnSynchronize_Click(object sender, EventArgs e)
        {
            Run(() => punchManager.SyncronizePunchesByDate(dtpAttendance.Value));
        }

        private void btnSynchronizeAll_Click(object sender, EventArgs e)
        {
            Run(() => punchManager.SynchronizeAllPunches());
        }

        private void btnFetchPeople_Click(object sender, EventArgs e)
        {
            Run(() => personManager.CopyPeopleFromAllMachines());
        }

        private Machine SelectedMachine()
        {
            // Null when no row is current or the row is bound to something other than a Machine;
            // callers then do nothing.
            return gridMachines.CurrentRow?.DataBoundItem as Machine;
        }

        private void gridMachines_SelectionChanged(object sender, EventArgs e)
        {
            Machine machine = SelectedMachine();
            if (machine != null)
            {
                txtIp.Text = machine.IpAddress;
                // The stored port must lie within 0 to 65535, the range set on numPort, or setting
                // Value throws.
                numPort.Value = machine.Port;
                cmbMachineType.SelectedItem = machine.Type;
            }
        }

        private void btnAddMachine_Click(object sender, EventArgs e)
        {
            Run(() => machineManager.InsertMachine(new Machine { IpAddress = txtIp.Text.Trim(), Port = (int)numPort.Value, Type = cmbMachineType.Text }));
        }

        private void btnUpdateMachine_Click(object sender, EventArgs e)
        {
            Machine machine = SelectedMachine();
            if (machine != null)
            {
                // Keeps the selected machine's Id and takes all other fields from the editor, so
                // edits to the boxes overwrite the stored values.
                Run(() => machineManager.UpdateMachine(new Machine { Id = machine.Id, IpAddress = txtIp.Text.Trim(), Port = (int)numPort.Value, Type = cmbMachineType.Text }));
            }
        }

        private void btnDeleteMachine_Click(object sender, EventArgs e)
        {
            Machine machine = SelectedMachine();
            if (machine != null)
            {
                Run(() => machineManager.DeleteMachine(machine.Id));
            }
        }

        private void btnTestConnection_Click(object sender, EventArgs e)
        {
            Machine machine = SelectedMachine();
            if (machine != null)
            {
                // The check runs inside Run, so a connection attempt that throws shows an Error
                // box rather than the not-connected message.
                Run(() => MessageBox.Show(machineManager.IsMachineConnected(machine)
                    ? "Machine (" + machine.IpAddress + ") is connected." : "Machine (" + machine.IpAddress + ") is not connected.", "Test Connection"));
            }
        }

        private void btnClearLogs_Click(object sender, EventArgs e)
        {
            Run(() => MessageBox.Show(machineManager.ClearAllMachinesLog()
                ? "The logs of all machines are cleared." : "The log of at least one machine could not be cleared.", "Clear Logs"));
        }

        private void btnDownloadSchedules_Click(object sender, EventArgs e)
        {
            Run(() => scheduleManager.CopySchedulesFromAllTalvivio(dtpSchedules.Value));
        }

        private void btnMarkAttendance_Click(object sender, EventArgs e)
        {
            // Read before Run, because the lambda then uses only the Id and not the grid row.
            Schedule selected = gridSchedules.CurrentRow?.DataBoundItem as Schedule;
            if (selected == null)
            {
                return;
            }
            Run(() =>
            {
                // Reloads the schedule by Id so the time check and the marking use stored data,
                // not the copy shown in the grid.
                Schedule schedule = scheduleManager.GetScheduleById(selected.Id);
                if (!scheduleManager.IsValidTimeToMarkAttendance(schedule))
                {
                    MessageBox.Show("It is too early to mark attendance for " + schedule.ScheduleName + ".", "Mark Attendance");
                    // Leaves only the lambda; Run still refreshes the grids afterwards.
                    return;
                }
                MessageBox.Show(scheduleManager.MarkScheduleAttendance(schedule)
                    ? "Attendance of " + schedule.ScheduleName + " is marked." : "Attendance of " + schedule.ScheduleName + " is not marked: no student is present, or the backend refused it.", "Mark Attendance");
            });
        }

        /// <summary>
        /// Once a minute: fetches and synchronizes punches, saves and marks schedules when set, and
        /// clears the terminals' logs when due, but only after a fetch that threw nothing, so that no
        /// unread punch is cleared. Failures go to the status line.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            List<string> status = new List<string>();
            try
            {
                // Each step below appends to status, which becomes one line, for example "14:05
                // All machines connected; No internet".
                status.Add(machineManager.IsAllMachinesConnected() ? "All machines connected" : "Not all machines connected");
                // Wrapped in Step so a failed fetch is recorded and the rest of the tick still
                // runs; the result gates the log clearing below.
                bool fetched = Step(status, () => punchManager.CopyPunchesFromAllMachines());
                // Read once per tick, so changes saved in the settings dialog take effect at the
                // next tick.
                Setting setting = settingManager.GetSetting();
                if (new InternetConnection().Available())
                {
                    // Synchronizing and the schedule work need the internet; fetching from and
                    // clearing the terminals do not.
                    Step(status, () => punchManager.SynchronizeAllPunches());
                    if (setting.AutoSaveSchedule)
                    {
                        Step(status, () =>
                        {
                            // Saving today's schedules comes before marking, so marking sees the
                            // freshly saved list; if saving throws, marking is skipped in that
                            // tick.
                            scheduleManager.CopySchedulesFromAllTalvivio(DateTime.Today);
                            scheduleManager.MarkAutoAttendance();
                        });
                    }
                }
                else
                {
                    status.Add("No internet");
                }
                // All three conditions must hold; with fetched false, a terminal whose punches
                // were not read keeps its log.
                if (fetched && setting.AutoClearLog && machineManager.shouldClearPunches())
                {
                    Step(status, () => machineManager.ClearAllMachinesLog());
                }
                RefreshAll();
            }
            catch (Exception ex)
            {
                // Catches what Step does not cover, such as the connection check, reading the
                // settings or the refresh; the status line then ends at that message.
                status.Add(ex.Message);
            }
            lblStatus.Text = DateTime.Now.ToString("HH:mm") + "  " + string.Join("; ", status);
        }

        /// <summary>
        /// Returns true only when the job ran without throwing; otherwise it adds the exception
        /// message to status and returns false.
        /// </summary>
        private static bool Step(List<string> status, Action job)
        {
            try
            {
                job();
                return true;
            }
            catch (Exception ex)
            {
                status.Add(ex.Message);
                return false;
            }
        }
    }
}
