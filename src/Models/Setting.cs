/*
 * Application options returned by SettingManager: auto-save and auto-clear switches, a save
 * interval, the selected branch (its nullable branchId allows none) and an auth token.
 */
using System;
using AttendProLite;

namespace AttendProLite.Models
{
    class Setting
    {
        public bool AutoSaveSchedule { get; set; }
        public bool AutoClearLog { get; set; }
        public int saveScheduleAfter { get; set; }
        public Nullable<int> branchId { get; set; }
        public string branchName { get; set; }
        public string authToken { get; set; }
    }
}
