/*
 * Tests the online paths against a local backend that BackendTest runs. These are login and branch
 * lookup through Talvivio, saving settings, the internet check, copying people from terminals and
 * uploading punches. The assertions read the backend's Punches collection and the local tables to
 * see what was sent and what stayed pending.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AttendProLite.Managers;
using AttendProLite.Models;
using AttendProLite.Services;
using Xunit;

namespace AttendProLite.Tests
{
    public class OnlineTests : BackendTest
    {
        [Fact]
        public void LoginGivesATokenThatBranchesNeed()
        {
            // The token that Authenticate returns is what GetBranches needs, passed in through
            // Setting.authToken.
            User user = new Talvivio().Authenticate(new User { Email = "office@school.example", Password = "attend-office" });
            Assert.True(user.IsAuthenticated);
            Assert.Equal(new[] { "Main Campus", "North Campus" }, new Talvivio().GetBranches(new Setting { authToken = user.AuthToken }).Select(b => b.Name));
            // A token the backend refuses gives an empty branch list rather than an exception.
            Assert.Empty(new Talvivio().GetBranches(new Setting { authToken = "expired" }));
        }

        [Fact]
        public void SavedSettingIsReadBack()
        {
            var manager = new SettingManager();
            // Before any update the stored setting has no branch.
            Assert.Null(manager.GetSetting().branchId);
            Assert.True(manager.UpdateSetting(new Setting
            {
                AutoSaveSchedule = true, AutoClearLog = true, saveScheduleAfter = 20,
                branchId = 2, branchName = "North Campus", authToken = "token"
            }));
            Setting stored = manager.GetSetting();
            // Joining all six fields checks them in one assertion; the booleans print as True.
            Assert.Equal("True True 20 2 North Campus token", string.Join(" ", stored.AutoSaveSchedule, stored.AutoClearLog,
                stored.saveScheduleAfter, stored.branchId, stored.branchName, stored.authToken));
        }

        [Fact]
        public void InternetIsAvailableWhileTheBackendAnswers()
        {
            Assert.True(new InternetConnection().Available());
            // Once the backend stops, Available turns false, so the check depends on this backend
            // answering.
            Backend.Stop();
            Assert.False(new InternetConnection().Available());
        }

        [Fact]
        public void CopyingPeopleStoresTheTerminalsPeopleWithTheirNames()
        {
            Login();
            AddTerminal("127.0.0.2", "TFT", "user 101", "user 102");
            AddTerminal("127.0.0.3", "BNW", "user 101", "user 201", "user 999");
            // Copies the user records from both terminals and looks their details up on the
            // backend.
            new PersonManager().CopyPeopleFromAllMachines();

            // Id 101 appears on both terminals and is stored twice. Id 999 is unknown to the
            // backend and is kept with an empty name and type and id 0, which joins to "999", two
            // empty strings and "0", giving three spaces.
            Assert.Equal(new[] { "101 Asha Rao Student 5001", "101 Asha Rao Student 5001", "102 Ravi Menon Student 5002",
                    "201 Joseph Thomas Employee 71", "999   0" },
                new PersonManager().GetAllPeople().Select(p => string.Join(" ", p.BiometricId, p.Name, p.IdentifyableType, p.IdentifyableId)));
            // The person-type filter ignores case and the leading space, so " employee" matches
            // Employee.
            Assert.Equal(new[] { 201 }, new PersonManager().GetAllPeople("", " employee").Select(p => p.BiometricId));
            // Name search ignores case: "MENON" finds 102 only.
            Assert.Equal(new[] { 102 }, new PersonManager().GetAllPeople("MENON").Select(p => p.BiometricId));
        }

        [Fact]
        public void SynchronizingMarksTheAcceptedPunchesAndLeavesTheRestPending()
        {
            Login();
            // The 08:00:20 punch comes 20 seconds after 08:00:00 and is typed INVALID, and 999 is
            // unknown to the backend.
            AddTerminal("127.0.0.2", "BNW", "punch 101 2026-12-01 08:00:00", "punch 101 2026-12-01 08:00:20",
                "punch 101 2026-12-01 16:00:00", "punch 999 2026-12-01 08:10:00");
            var manager = new PunchManager();
            manager.CopyPunchesFromAllMachines();
            // This punch is inserted straight into the table and has no terminal record behind it.
            manager.InsertPunches(new List<Punch> { new Punch { BiometricId = 102, PunchedAt = new DateTime(2026, 12, 1, 9, 0, 0) } });

            manager.SynchronizeAllPunches();

            // Only 101's IN and OUT are uploaded; neither the INVALID punch nor 999's punch is
            // sent.
            Assert.Equal(new[] { "101 IN 2026-12-01 08:00:00", "101 OUT 2026-12-01 16:00:00" },
                Backend.Punches.Select(p => p["sid"] + " " + p["status"] + " " + p["punched_at"]));
            // Punches the backend does not take, such as 999's IN and the INVALID one, stay
            // unsynchronized while 101's IN and OUT are marked.
            Assert.Equal(new[] { "101 IN True", "101 INVALID False", "999 IN False", "101 OUT True" },
                manager.GetAllPunchesByDate(new DateTime(2026, 12, 1)).OrderBy(p => p.PunchedAt)
                    .Select(p => p.BiometricId + " " + p.PunchType + " " + p.IsSynchronized));
            // The directly inserted punch for 102 is still pending after synchronizing.
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM Punches WHERE biometric_id = 102 AND is_synchronized"));
        }
    }
}
