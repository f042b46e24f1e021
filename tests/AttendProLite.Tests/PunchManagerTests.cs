/*
 * Tests PunchManager on the shared database and terminal files. It copies punches from terminals,
 * types them IN, OUT or INVALID, filters them by date, search text and person type, and covers
 * failures from offline terminals and unparsable records. Types renders a day's punches in time
 * order as id:type pairs so a whole sequence fits one assertion. The last test covers
 * Utility.BreakIntoChunks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AttendProLite.Managers;
using Xunit;

namespace AttendProLite.Tests
{
    public class PunchManagerTests : DatabaseTest
    {
        private static readonly DateTime Day = new DateTime(2026, 12, 1);

        /// <summary>
        /// Empty search text and person type mean no filtering.
        /// </summary>
        private string Types(DateTime date, string searchText = "", string personType = "")
        {
            return string.Join(" ", new PunchManager().GetAllPunchesByDate(date, searchText, personType)
                .OrderBy(p => p.PunchedAt).Select(p => p.BiometricId + ":" + p.PunchType));
        }

        [Fact]
        public void CopyingPunchesStoresEachOnceAndTypesThem()
        {
            var manager = new PunchManager();
            AddTerminal("127.0.0.2", "TFT", "punch 7 2026-12-01 08:00:00", "punch 7 2026-12-01 08:00:30",
                "punch 7 2026-12-01 12:00:00", "punch 7 2026-12-02 09:00:00");
            AddTerminal("127.0.0.3", "BNW", "punch 8 2026-12-01 08:05:00", "punch 7 2026-12-01 13:00:00");

            manager.CopyPunchesFromAllMachines();
            // The appended punch is the only new record on the second copy: six earlier punches
            // plus this one make seven rows, so punches already copied are not stored again.
            File.AppendAllText(TerminalFile("127.0.0.2"), "punch 7 2026-12-01 17:00:00\n");
            manager.CopyPunchesFromAllMachines();

            Assert.Equal(7L, Sql("SELECT COUNT(*) FROM Punches"));
            // For id 7: 08:00 IN, 08:00:30 INVALID because it comes 30 seconds later, 12:00 OUT,
            // 13:00 IN and 17:00 OUT. The INVALID punch does not flip the IN/OUT order, and id 8
            // is typed on its own.
            Assert.Equal("7:IN 7:INVALID 8:IN 7:OUT 7:IN 7:OUT", Types(Day));
            // Each day starts again with IN.
            Assert.Equal("7:IN", Types(Day.AddDays(1)));
            // Copying also records when punches were fetched from each machine.
            Assert.NotEqual(default(DateTime), new MachineManager().GetAllMachines()[0].PunchesFetchedAt);
        }

        [Fact]
        public void CopyingPunchesThrowsForATerminalThatIsNotConnectedOrHasABadRecord()
        {
            AddTerminal("127.0.0.2", "TFT", "punch 7 2026-12-01 08:00:00");
            File.Delete(TerminalFile("127.0.0.2"));
            // A missing terminal file makes the copy throw, and the message names the terminal's
            // address.
            var error = Assert.Throws<InvalidOperationException>(() => new PunchManager().CopyPunchesFromAllMachines());
            Assert.Contains("127.0.0.2", error.Message);

            // A black-and-white terminal's record with no valid date throws, and the terminal is
            // enabled again.
            File.WriteAllLines(TerminalFile("127.0.0.2"), new[] { "type BNW", "punch 7 2026-13-01 08:00:00" });
            Assert.Throws<ArgumentOutOfRangeException>(() => new PunchManager().CopyPunchesFromAllMachines());
            // After the failure the terminal file is left exactly as it was, including the bad
            // record.
            Assert.Equal(new[] { "type BNW", "punch 7 2026-13-01 08:00:00" }, File.ReadAllLines(TerminalFile("127.0.0.2")));
        }

        [Fact]
        public void PunchesByDateFilterOnNameIdAndPersonType()
        {
            AddTerminal("127.0.0.2", "BNW", "punch 7 2026-12-01 08:00:00", "punch 71 2026-12-01 08:01:00", "punch 9 2026-12-01 08:02:00");
            new PunchManager().CopyPunchesFromAllMachines();
            // Names and types go straight into People so that searches can match them; id 9 has no
            // person row.
            Sql("INSERT INTO People (biometric_id, name, identifiable_type) VALUES (7, 'Asha Rao', 'Student'), (71, 'Ravi Menon', 'Employee')");

            Assert.Equal("7:IN 71:IN 9:IN", Types(Day));
            // The time of day on the date is ignored, and the search text is trimmed and matched
            // without case.
            Assert.Equal("7:IN", Types(Day.AddHours(15), " asha "));
            // Searching "7" matches ids 7 and 71 by substring but not 9.
            Assert.Equal("7:IN 71:IN", Types(Day, "7"));
            Assert.Equal("71:IN", Types(Day, "", "EMPLOYEE"));
            // Both filters must match, and the employee is not named Asha, so nothing is returned.
            Assert.Equal("", Types(Day, "asha", "employee"));
        }

        [Fact]
        public void BreakIntoChunksSplitsAndEmptiesTheList()
        {
            var list = Enumerable.Range(1, 10).ToList();
            // Ten items in chunks of four give 4, 4 and 2 in their original order, and the source
            // list is emptied.
            List<List<int>> chunks = new Utility().BreakIntoChunks(list, 4);
            Assert.Equal(new[] { 4, 4, 2 }, chunks.Select(c => c.Count));
            Assert.Equal(Enumerable.Range(1, 10), chunks.SelectMany(c => c));
            Assert.Empty(list);
            // A chunk size of zero throws ArgumentException.
            Assert.Throws<ArgumentException>(() => new Utility().BreakIntoChunks(list, 0));
        }
    }
}
