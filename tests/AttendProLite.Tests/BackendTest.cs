using System;
using System.IO;
using AttendProLite.Managers;
using AttendProLite.Models;
using AttendProLite.Services;
using TalvivioStub;

namespace AttendProLite.Tests
{
    /// <summary>
    /// Starts the backend stand-in, on its shipped data, at the address in the tests' App.config.
    /// </summary>
    public abstract class BackendTest : DatabaseTest
    {
        internal readonly Backend Backend = new Backend(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data.json"));

        protected BackendTest()
        {
            Backend.Start(18461);
        }

        /// <summary>Logs in as the program's settings window does and saves branch 1.</summary>
        internal Setting Login()
        {
            User user = new Talvivio().Authenticate(new User { Email = "office@school.example", Password = "attend-office" });
            var settingManager = new SettingManager();
            Setting setting = settingManager.GetSetting();
            setting.authToken = user.AuthToken;
            setting.branchId = 1;
            setting.branchName = "Main Campus";
            setting.saveScheduleAfter = 15;
            settingManager.UpdateSetting(setting);
            return setting;
        }

        public override void Dispose()
        {
            Backend.Stop();
            base.Dispose();
        }
    }
}
