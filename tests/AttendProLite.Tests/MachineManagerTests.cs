/*
 * Tests MachineManager against the database and the terminal files that DatabaseTest provides:
 * each test adds terminals with AddTerminal and then checks listing, updating, deleting,
 * connection checks and log clearing. A terminal answers only while its file at TerminalFile
 * exists, so deleting that file takes the terminal offline. Clearing is driven by the
 * punches_cleared_at column, which one test rewrites through Sql to move the seven-day limit.
 */
using System;
using System.IO;
using System.Linq;
using AttendProLite.Managers;
using AttendProLite.Models;
using Xunit;

namespace AttendProLite.Tests
{
    public class MachineManagerTests : DatabaseTest
    {
        [Fact]
        public void AddUpdateListAndDeleteAMachine()
        {
            var manager = new MachineManager();
            Machine first = AddTerminal("127.0.0.2", "TFT");
            Machine second = AddTerminal("127.0.0.3", "BNW");

            Assert.Equal(new[] { "127.0.0.2", "127.0.0.3" }, manager.GetAllMachines().Select(m => m.IpAddress));
            // GetMachineIP leaves out the machine whose id it is given, so with two machines it
            // returns only the other machine's address.
            Assert.Equal(new[] { "127.0.0.3" }, manager.GetMachineIP(first.Id));

            // Saving a machine under its own address is no duplicate.
            first.Port = 5005;
            // An update that only changes the port must leave the stored type as it was when the
            // terminal was added.
            manager.UpdateMachine(first);
            Machine stored = manager.GetMachineById(first.Id);
            Assert.Equal(5005, stored.Port);
            Assert.Equal("TFT", stored.Type);

            Assert.True(manager.DeleteMachine(second.Id));
            // A second delete of the same id finds nothing and reports false instead of throwing.
            Assert.False(manager.DeleteMachine(second.Id));
            Assert.Single(manager.GetAllMachines());
        }

        [Fact]
        public void AMachineIsConnectedOnlyWhereItsTerminalAnswers()
        {
            var manager = new MachineManager();
            // With no machines at all, the all-connected check is false, not vacuously true.
            Assert.False(manager.IsAllMachinesConnected());
            Machine machine = AddTerminal("127.0.0.2", "TFT");
            Assert.True(manager.IsAllMachinesConnected());

            AddTerminal("127.0.0.3", "BNW");
            // Removing the second terminal's file makes only that one unreachable: the first still
            // answers, but one silent terminal fails the all-machines check.
            File.Delete(TerminalFile("127.0.0.3"));
            Assert.True(manager.IsMachineConnected(machine));
            Assert.False(manager.IsAllMachinesConnected());
        }

        [Fact]
        public void ClearingLogsEmptiesTheTerminalsAndRestartsTheSevenDays()
        {
            var manager = new MachineManager();
            AddTerminal("127.0.0.2", "TFT", "user 7", "punch 7 2026-12-01 08:00:00");
            AddTerminal("127.0.0.3", "BNW", "punch 8 2026-12-01 08:00:00");
            Assert.False(manager.shouldClearPunches());

            // 6.9 days back on every machine is still under the seven-day limit, so nothing is due
            // yet.
            Sql("UPDATE Machines SET punches_cleared_at='" + DateTime.Now.AddDays(-6.9).ToString("yyyy-MM-dd HH:mm:ss.fff") + "'");
            Assert.False(manager.shouldClearPunches());
            // Pushing a single machine one minute past seven days is enough to make clearing due.
            Sql("UPDATE Machines SET punches_cleared_at='" + DateTime.Now.AddDays(-7).AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss.fff") + "' WHERE ip='127.0.0.3'");
            Assert.True(manager.shouldClearPunches());

            // Clearing drops the punch lines but keeps the type and user lines, and stamps every
            // machine's PunchesClearedAt with the current time.
            Assert.True(manager.ClearAllMachinesLog());
            Assert.Equal(new[] { "type TFT", "user 7" }, File.ReadAllLines(TerminalFile("127.0.0.2")));
            Assert.Equal(new[] { "type BNW" }, File.ReadAllLines(TerminalFile("127.0.0.3")));
            Assert.All(manager.GetAllMachines(), m => Assert.True(DateTime.Now - m.PunchesClearedAt < TimeSpan.FromMinutes(1)));
            Assert.False(manager.shouldClearPunches());

            File.Delete(TerminalFile("127.0.0.3"));
            // Once a terminal file is gone, clearing all logs reports false.
            Assert.False(manager.ClearAllMachinesLog());
        }
    }
}
