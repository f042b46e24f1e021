/*
 * Tests ScheduleManager against the local backend. It downloads a day's schedules, replaces them
 * on a second download and marks lecture and exam attendance from the copied punches. Downloaded
 * fetches from the backend and then reloads one schedule by id so that its students are included.
 * Presence reads back from the backend's JSON what each upload set. Login runs before each
 * download because the backend needs a valid token.
 */
using System;
using System.Linq;
using AttendProLite.Managers;
using AttendProLite.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace AttendProLite.Tests
{
    public class ScheduleManagerTests : BackendTest
    {
        private static readonly DateTime Day = new DateTime(2026, 12, 1);
        /// <summary>
        /// xUnit builds a new class instance for each test, so every test gets its own manager.
        /// </summary>
        private readonly ScheduleManager manager = new ScheduleManager();

        private Schedule Downloaded(DateTime date, int index)
        {
            manager.CopySchedulesFromAllTalvivio(date);
            return manager.GetScheduleById(manager.GetSchedulesByDate(date)[index].Id);
        }

        /// <summary>
        /// A student entry without is_present reads as null.
        /// </summary>
        private static bool?[] Presence(JToken schedule)
        {
            return schedule["schedule_students"].Select(s => (bool?)s["is_present"]).ToArray();
        }

        [Fact]
        public void DownloadingStoresTheDaysSchedulesAndReplacesThem()
        {
            Login();
            Schedule exam = Downloaded(Day, 1);
            Assert.Equal(new[] { "Physics DUE", "Mathematics Unit Test DUE" },
                manager.GetSchedulesByDate(Day.AddHours(13)).Select(s => s.ScheduleName + " " + s.Status));
            Assert.Equal(new[] { 101, 102 }, exam.ScheduleStudents.Select(s => s.BiometricId));
            // Each student's exam result id is copied from the backend's exam_results_id.
            Assert.Equal(Backend.Schedules[1]["schedule_students"].Select(s => (int)s["exam_results_id"]), exam.ScheduleStudents.Select(s => s.ExamResultId));

            Backend.Schedules[0]["is_marked"] = true;
            // A second download replaces the stored schedules: Physics turns MARKED and the
            // student rows stay at five instead of doubling.
            manager.CopySchedulesFromAllTalvivio(Day);
            Assert.Equal(new[] { "Physics MARKED", "Mathematics Unit Test DUE" },
                manager.GetSchedulesByDate(Day).Select(s => s.ScheduleName + " " + s.Status));
            Assert.Equal(5L, Sql("SELECT COUNT(*) FROM schedule_students"));
        }

        [Fact]
        public void LectureAttendanceFollowsTheLatestPunchBeforeTheCutOff()
        {
            Login();
            // The cut-off is the start plus 15 minutes: 09:15.
            AddTerminal("127.0.0.2", "TFT", "punch 101 2026-12-01 08:55:00", "punch 102 2026-12-01 08:50:00",
                "punch 102 2026-12-01 09:05:00", "punch 103 2026-12-01 09:20:00");
            new PunchManager().CopyPunchesFromAllMachines();

            Schedule lecture = Downloaded(Day, 0);
            // A schedule that started 14 minutes ago has not reached its cut-off, so it is not yet
            // time to mark it.
            Assert.False(manager.IsValidTimeToMarkAttendance(new Schedule { StartTime = DateTime.Now.AddMinutes(-14) }));
            Assert.True(manager.IsValidTimeToMarkAttendance(lecture));
            // An upload that the backend refuses is not marked.
            Sql("UPDATE Settings SET auth_token = 'expired'");
            // With a token the backend refuses, the upload fails and the schedule is not marked.
            Assert.False(manager.MarkScheduleAttendance(lecture));
            Login();
            Assert.True(manager.MarkScheduleAttendance(lecture));
            Assert.True((bool)Backend.Schedules[0]["is_marked"]);
            // 101's last punch before 09:15 is 08:55, so 101 is present. 102's last punch before
            // then is the 09:05 one that follows 08:50, and 103 punched only at 09:20, after the
            // cut-off.
            Assert.Equal(new bool?[] { true, false, false }, Presence(Backend.Schedules[0]));
            // Downloading again shows the marked status that the backend now holds.
            Assert.Equal("MARKED", Downloaded(Day, 0).Status);

            // Nobody punched the next day, so nothing is sent.
            Assert.False(manager.MarkScheduleAttendance(Downloaded(Day.AddDays(1), 0)));
            // Because nothing was sent, the next day's schedule stays unmarked on the backend.
            Assert.False((bool)Backend.Schedules[2]["is_marked"]);
        }

        [Fact]
        public void ExamAttendanceSendsTheExamResultIds()
        {
            Login();
            AddTerminal("127.0.0.2", "BNW", "punch 102 2026-12-01 10:58:00");
            new PunchManager().CopyPunchesFromAllMachines();

            Schedule exam = Downloaded(Day, 1);
            Sql("UPDATE Settings SET auth_token = 'expired'");
            // The exam upload is refused for an expired token just as the lecture's is.
            Assert.False(manager.MarkScheduleAttendance(exam));
            Login();
            Assert.True(manager.MarkScheduleAttendance(exam));
            Assert.True((bool)Backend.Schedules[1]["is_marked"]);
            // Only 102 punched, at 10:58, so the first student, 101, is absent and 102 is present.
            Assert.Equal(new bool?[] { false, true }, Presence(Backend.Schedules[1]));
        }
    }
}
