/*
 * Keeps a local SQLite copy of schedules and their students in step with the Talvivio client, and
 * decides attendance from biometric punches. CopySchedulesFromAllTalvivio fetches one day's
 * schedules remotely, then replaces that day's rows through DeleteAllSchedulesByDate and
 * InsertSchedules. MarkAutoAttendance finds unmarked schedules that started at least the
 * configured delay ago and passes each to MarkScheduleAttendance, which reads punches through
 * PunchManager and uploads. Each database method opens its own connection, and methods that need
 * the delay read settings on every call. Start and end times are written as "yyyy-MM-dd
 * HH:mm:ss.fff" text, the same form the queries bind, so string comparison in SQL follows time
 * order.
 */
using AttendProLite.Models;
using AttendProLite.Services;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Threading;

namespace AttendProLite.Managers
{
    class ScheduleManager
    {
        /// <summary>
        /// Read once per instance from the "db" entry of the application configuration; every
        /// database method below opens a fresh connection with it.
        /// </summary>
        private string connectionString = ConfigurationManager.ConnectionStrings["db"].ConnectionString;

        /// <summary>
        /// The fetch runs before the delete, so an exception from the remote call leaves the stored
        /// day untouched. Deletion and insertion commit in separate transactions, so a failure
        /// while inserting leaves that day with no schedules. Returns the fetched list, not a
        /// reload from the database.
        /// </summary>
        public List<Schedule> CopySchedulesFromAllTalvivio(DateTime dateTime)
        {
            Talvivio talvivio = new Talvivio();

            SettingManager settingManager = new SettingManager();
            Setting setting = settingManager.GetSetting();

            List<Schedule> schedules = talvivio.GetSchedules(dateTime, setting);
            DeleteAllSchedulesByDate(dateTime);
            InsertSchedules(schedules);

            return schedules;
        }

        /// <summary>
        /// Runs two queries on one connection: first the schedule row, then its student rows. When
        /// no schedule matches, the returned Schedule keeps its default field values but still gets
        /// whatever students are stored for that id, possibly none.
        /// </summary>
        public Schedule GetScheduleById(int id)
        {
            Schedule schedule = new Schedule();

            List<ScheduleStudent> scheduleStudents = new List<ScheduleStudent>();

            using SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();

            SQLiteCommand command = new SQLiteCommand(conn);

            // Reading
            string sql = "SELECT * FROM Schedules WHERE id= @Id LIMIT 1;";

            command.Parameters.Add(new SQLiteParameter("@Id", id));

            command.CommandText = sql;
            SQLiteDataReader reader = command.ExecuteReader();

            if (reader.HasRows)
            {
                // LIMIT 1 means this loop body runs at most once.
                while (reader.Read())
                {
                    schedule.Id = Convert.ToInt32(reader["id"]);
                    schedule.SchedulableType = reader["schedulable_type"].ToString();
                    schedule.SchedulableId = Convert.ToInt32(reader["schedulable_id"].ToString());
                    schedule.ScheduleName = reader["schedule_name"].ToString();
                    // Convert.ToDateTime parses the stored text with the current culture.
                    schedule.ScheduleDate = Convert.ToDateTime(reader["schedule_date"].ToString());
                    schedule.StartTime = Convert.ToDateTime(reader["start_time"].ToString());
                    schedule.EndTime = Convert.ToDateTime(reader["end_time"].ToString());
                    schedule.IsMarked = bool.Parse(reader["is_marked"].ToString());
                    schedule.IsCancelled = bool.Parse(reader["is_cancelled"].ToString());
                    schedule.Status = reader["status"].ToString();
                }
            }

            // schedule students
            reader.Dispose();
            command.Dispose();
            sql = string.Format("SELECT * FROM schedule_students WHERE schedule_id={0};",id);
            command = new SQLiteCommand (sql, conn);
            reader = command.ExecuteReader ();
            if (reader.HasRows) {
                while (reader.Read ()) {
                    ScheduleStudent scheduleStudent = new ScheduleStudent ();
                    scheduleStudent.Id = Convert.ToInt32 (reader ["id"]);
                    scheduleStudent.BiometricId = Convert.ToInt32 (reader ["biometric_id"]);
                    // Convert.ToInt32 throws on a database null, so exam_results_id must hold a
                    // value in every student row.
                    scheduleStudent.ExamResultId = Convert.ToInt32 (reader ["exam_results_id"]);
                    scheduleStudent.OnLeave = bool.Parse (reader ["on_leave"].ToString ());
                    scheduleStudent.Remark = reader ["remark"].ToString ();
                    scheduleStudents.Add (scheduleStudent);
                }
            }

            schedule.ScheduleStudents = scheduleStudents;

            // Disposing 
            reader.Dispose();
            command.Dispose();
            conn.Close();
            conn.Dispose();

            return schedule;
        }

        /// <summary>
        /// Matches on the calendar day only: DATE() strips the time from both sides, so 14:00 and
        /// 00:00 of the same day return the same list. Rows are ordered by start time,
        /// ScheduleStudents is not filled here, and a day with no rows gives an empty list.
        /// </summary>
        public List<Schedule> GetSchedulesByDate(DateTime dateTime)
        {
            List<Schedule> schedules = new List<Schedule>();

            SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();

            SQLiteCommand command = new SQLiteCommand(conn);

            // Reading
            string sql = "SELECT * FROM Schedules WHERE DATE(schedule_date)=DATE(@schedule_date) ORDER BY start_time ASC;";

            command.Parameters.Add(new SQLiteParameter("@schedule_date", dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
            command.CommandText = sql;
            SQLiteDataReader reader = command.ExecuteReader();

            Schedule schedule = null;
            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    schedule = new Schedule();
                    schedule.Id = Convert.ToInt32(reader["id"]);
                    schedule.SchedulableType = reader["schedulable_type"].ToString();
                    schedule.SchedulableId = Convert.ToInt32(reader["schedulable_id"].ToString());
                    schedule.ScheduleName = reader["schedule_name"].ToString();
                    schedule.ScheduleDate = Convert.ToDateTime(reader["schedule_date"].ToString());
                    schedule.StartTime = Convert.ToDateTime(reader["start_time"].ToString());
                    schedule.EndTime = Convert.ToDateTime(reader["end_time"].ToString());
                    schedule.IsMarked = bool.Parse(reader["is_marked"].ToString());
                    schedule.IsCancelled = bool.Parse(reader["is_cancelled"].ToString());
                    schedule.Status = reader["status"].ToString();

                    schedules.Add(schedule);
                }
            }

            // Disposing 
            command.Dispose();
            conn.Close();
            conn.Dispose();

            return schedules;
        }

        /// <summary>
        /// Returns unmarked schedules on the same calendar day as dateTime whose start_time text
        /// sorts before dateTime's, each with its students loaded. Both parameters are bound from
        /// the same value: one selects the day, the other is the time cutoff.
        /// </summary>
        public List<Schedule> GetUnmakedSchedulesBefore(DateTime dateTime)
        {
            List<Schedule> schedules = new List<Schedule>();

            SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();

            SQLiteCommand command = new SQLiteCommand(conn);

            // Reading
            string sql = "SELECT * FROM Schedules WHERE DATE(schedule_date)=DATE(@schedule_date) AND start_time < @time AND NOT is_marked ORDER BY start_time ASC;";

            // Example: with a cutoff of 09:45, a schedule starting at 09:30 that day is returned
            // and one at 09:50 is not, and a 09:30 schedule on the previous day is excluded
            // because the day must match too.
            command.Parameters.Add(new SQLiteParameter("@schedule_date", dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
            command.Parameters.Add(new SQLiteParameter("@time", dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));

            command.CommandText = sql;
            Console.WriteLine(sql);
            SQLiteDataReader reader = command.ExecuteReader();

            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    Schedule schedule = new Schedule();
                    schedule.Id = Convert.ToInt32(reader["id"]);
                    schedule.SchedulableType = reader["schedulable_type"].ToString();
                    schedule.SchedulableId = Convert.ToInt32(reader["schedulable_id"].ToString());
                    schedule.ScheduleName = reader["schedule_name"].ToString();
                    schedule.ScheduleDate = Convert.ToDateTime(reader["schedule_date"].ToString());
                    schedule.StartTime = Convert.ToDateTime(reader["start_time"].ToString());
                    schedule.EndTime = Convert.ToDateTime(reader["end_time"].ToString());
                    schedule.IsMarked = bool.Parse(reader["is_marked"].ToString());
                    schedule.IsCancelled = bool.Parse(reader["is_cancelled"].ToString());
                    schedule.Status = reader["status"].ToString();

                    schedules.Add(schedule);
                }
            }

            // schedule students
            foreach (Schedule schedule in schedules)
            {
                // One extra query per schedule: each pass builds a fresh command bound to that
                // schedule's Id, and the list assigned below replaces ScheduleStudents even when
                // it stays empty.
                List<ScheduleStudent> scheduleStudents = new List<ScheduleStudent>();
                command = new SQLiteCommand(conn);

                sql = "SELECT * FROM schedule_students WHERE schedule_id=@schedule_id;";

                command.Parameters.Add(new SQLiteParameter("@schedule_id", schedule.Id));

                command.CommandText = sql;

                reader = command.ExecuteReader();
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        ScheduleStudent scheduleStudent = new ScheduleStudent();
                        scheduleStudent.Id = Convert.ToInt32(reader["id"]);
                        scheduleStudent.BiometricId = Convert.ToInt32(reader["biometric_id"]);
                        scheduleStudent.ExamResultId = Convert.ToInt32(reader["exam_results_id"]);
                        scheduleStudent.OnLeave = bool.Parse(reader["on_leave"].ToString());
                        scheduleStudent.Remark = reader["remark"].ToString();
                        scheduleStudents.Add(scheduleStudent);
                    }
                }

                schedule.ScheduleStudents = scheduleStudents;
            }

            // Disposing 
            command.Dispose();
            conn.Close();
            conn.Dispose();

            return schedules;
        }

        /// <summary>
        /// Removes one calendar day's schedules and their student rows inside one transaction. The
        /// date is bound as "yyyy-MM-dd" text, and DATE() on both sides matches rows whatever time
        /// part schedule_date holds.
        /// </summary>
        public bool DeleteAllSchedulesByDate(DateTime scheduleDate)
        {
            bool result = false;
            string sql;
            SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();

            SQLiteCommand command = new SQLiteCommand(conn);
            SQLiteTransaction transaction = conn.BeginTransaction();

            // delete schedules students
            sql = "DELETE FROM schedule_students WHERE schedule_id IN (SELECT id FROM schedules WHERE DATE(schedule_date)=DATE(@schedule_date));";
            // Students are deleted first because their subquery finds the day's schedule ids;
            // deleting the schedules first would leave that subquery empty and the student rows in
            // place.
            command.Parameters.Add(new SQLiteParameter("@schedule_date", scheduleDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
            command.CommandText = sql;
            command.ExecuteNonQuery();

            // delete schedules
            sql = "DELETE FROM schedules WHERE DATE(schedule_date)=DATE(@schedule_date);";
            // The same command runs the second statement, so the earlier binding is cleared before
            // the name is bound again.
            command.Parameters.Clear();
            command.Parameters.Add(new SQLiteParameter("@schedule_date", scheduleDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
            command.CommandText = sql;
            command.ExecuteNonQuery();

            transaction.Commit();

            // Disposing 
            command.Dispose();
            conn.Close();

            return result;
        }

        /// <summary>
        /// Writes every schedule and its students in one transaction, committing only after the
        /// last row, so an exception from any insert leaves none of this call's rows. Ids are taken
        /// from the input objects, not generated by the database.
        /// </summary>
        public bool InsertSchedules(List<Schedule> schedules)
        {
            bool result = false;
            string sql;
            // Disposed on every way out, so a failed insert rolls back and closes the connection.
            using SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();

            using SQLiteCommand command = new SQLiteCommand(conn);
            using SQLiteTransaction transaction = conn.BeginTransaction();

            foreach (Schedule schedule in schedules)
            {
                // Schedule
                sql = "INSERT INTO schedules (id, schedulable_type, schedulable_id, schedule_name, schedule_date, start_time, end_time, is_marked, is_cancelled, status) VALUES (@id, @schedulable_type, @schedulable_id, @schedule_name, @schedule_date, @start_time, @end_time, @is_marked, @is_cancelled, @status );";

                // The command is reused, so each row binds its own values to a cleared collection.
                command.Parameters.Clear();
                command.Parameters.Add(new SQLiteParameter("id", schedule.Id));
                command.Parameters.Add(new SQLiteParameter("schedulable_type", schedule.SchedulableType));
                command.Parameters.Add(new SQLiteParameter("schedulable_id", schedule.SchedulableId));
                command.Parameters.Add(new SQLiteParameter("schedule_name", schedule.ScheduleName));
                // schedule_date is stored as day text only, while start and end keep the time to
                // the millisecond, the form the time queries compare against.
                command.Parameters.Add(new SQLiteParameter("schedule_date", schedule.ScheduleDate.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture)));
                command.Parameters.Add(new SQLiteParameter("start_time", schedule.StartTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                command.Parameters.Add(new SQLiteParameter("end_time", schedule.EndTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                // Booleans are stored as 1 or 0.
                command.Parameters.Add(new SQLiteParameter("is_marked", Convert.ToInt32(schedule.IsMarked)));
                command.Parameters.Add(new SQLiteParameter("is_cancelled", Convert.ToInt32(schedule.IsCancelled)));
                // Status is derived from the two flags by GetScheduleStatus; the incoming Status
                // value is not stored.
                command.Parameters.Add(new SQLiteParameter("status", this.GetScheduleStatus(schedule)));

                command.CommandText = sql;
                command.ExecuteNonQuery();

                // Schedule Student
                foreach (ScheduleStudent scheduleStudent in schedule.ScheduleStudents)
                {
                    // schedule_id comes from each student's own ScheduleId, not from the schedule
                    // being inserted, so callers must set it on every student.
                    sql = "INSERT INTO schedule_students (id, biometric_id, schedule_id, is_present, exam_results_id, on_leave, remark) VALUES (@id, @biometric_id, @schedule_id, @is_present, @exam_results_id, @on_leave, @remark);";

                    command.Parameters.Clear();
                    command.Parameters.Add(new SQLiteParameter("id", scheduleStudent.Id));
                    command.Parameters.Add(new SQLiteParameter("biometric_id", scheduleStudent.BiometricId));
                    command.Parameters.Add(new SQLiteParameter("schedule_id", scheduleStudent.ScheduleId));
                    command.Parameters.Add(new SQLiteParameter("is_present", Convert.ToInt32(scheduleStudent.IsPresent)));
                    command.Parameters.Add(new SQLiteParameter("exam_results_id", scheduleStudent.ExamResultId));
                    command.Parameters.Add(new SQLiteParameter("on_leave", Convert.ToInt32(scheduleStudent.OnLeave)));
                    command.Parameters.Add(new SQLiteParameter("remark", scheduleStudent.Remark));
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
            }

            transaction.Commit();

            // Disposing 
            command.Dispose();
            conn.Close();

            return result;
        }

        /// <summary>
        /// Cancellation wins over marking: IsCancelled true with IsMarked true gives "CANCELLED",
        /// IsCancelled false with IsMarked true gives "MARKED", and both false gives "DUE".
        /// </summary>
        private string GetScheduleStatus(Schedule schedule)
        {
            string ScheduleStatus = "DUE";

            if (schedule.IsCancelled)
            {
                ScheduleStatus = "CANCELLED";
            }
            else
            {
                ScheduleStatus = schedule.IsMarked == true ? "MARKED" : "DUE";
            }

            return ScheduleStatus;
        }


        /// <summary>
        /// Decides each student's presence from biometric punches up to a cutoff and uploads the
        /// schedule to the service. Returns false when nothing is uploaded or the service refuses
        /// it.
        /// </summary>
        public bool MarkScheduleAttendance(Schedule schedule)
        {
            bool result = false;

            Talvivio talvivio = new Talvivio();
            SettingManager settingManager = new SettingManager();
            PunchManager punchManager = new PunchManager();

            Setting setting = settingManager.GetSetting();

            // school biometric students
            int[] schoolStudentBiometrics = schedule.ScheduleStudents.Select(student => student.BiometricId).ToArray();

            // determine punches between start time with auto save and end time
            DateTime resultValidTime = schedule.StartTime.AddMinutes(setting.saveScheduleAfter);
            DateTime endTimeDateTime = schedule.EndTime;
            int comparisonResult = DateTime.Compare(resultValidTime, endTimeDateTime);
            // The punch cutoff is the earlier of start plus the configured delay and the end time:
            // with a start of 09:00 and a 15-minute delay, an end of 10:00 gives 09:15 and an end
            // of 09:10 gives 09:10.
            DateTime dateTimeBetweenStartAndEndTime = comparisonResult < 0 ? resultValidTime : endTimeDateTime;

            // Only punches of this schedule's students up to the cutoff are fetched; whether the
            // cutoff instant itself counts is decided inside PunchManager.
            List<Punch> punches = punchManager.GetAllPunchesBefore(schoolStudentBiometrics, dateTimeBetweenStartAndEndTime);

            bool isAnyPresent = false;

            // mark presence of biometrics
            foreach (ScheduleStudent scheduleStudent in schedule.ScheduleStudents)
            {
                // Reset first, so a student with no punches is never left present from an earlier
                // pass over the same object.
                scheduleStudent.IsPresent = false;

                // Filters the fetched punches in memory, scanning the whole list once per student.
                List<Punch> punchesByBiometric = punches.Where(punch => punch.BiometricId == scheduleStudent.BiometricId).ToList();
                if (punchesByBiometric.Count > 0)
                {
                    // Only the first of this student's punches, in the order PunchManager returns
                    // them, decides: "IN" means present, and any other type means absent.
                    scheduleStudent.IsPresent = punchesByBiometric.First().PunchType == "IN";
                }
            }

            // upload only if any student is present
            isAnyPresent = schedule.ScheduleStudents.Any(student => student.IsPresent);

            if (isAnyPresent)
            {
                // upload to talvivio
                result = talvivio.MarkAttendance(schedule, setting);
            }

            return result;
        }

        /// <summary>
        /// Picks schedules whose start lies more than the delay before now: with a 15-minute delay
        /// at 10:00 the cutoff is 09:45. Near midnight the cutoff can fall on the previous day, so
        /// at 00:05 it becomes 23:50 and the day filter then looks only at that earlier day.
        /// </summary>
        public void MarkAutoAttendance()
        {
            SettingManager settingManager = new SettingManager();
            Setting setting = settingManager.GetSetting();

            // get unmaked schedules
            List<Schedule> schedules = this.GetUnmakedSchedulesBefore(DateTime.Now.AddMinutes(-1 * setting.saveScheduleAfter));

            foreach (Schedule schedule in schedules)
            {
                MarkScheduleAttendance(schedule);
                // Blocks the calling thread for the whole batch, so five schedules take at least
                // ten seconds beyond their uploads.
                Thread.Sleep(2000); // delay for 2 seconds
            }
        }

        /// <summary>
        /// True only when start plus the delay is strictly before now; AddSeconds(delay * 60) is
        /// the same as adding the delay in minutes. With a 09:00 start and a 15-minute delay it is
        /// false at exactly 09:15 and true at 09:15:01.
        /// </summary>
        public bool IsValidTimeToMarkAttendance(Schedule schedule)
        {
            bool result = false;

            SettingManager settingManager = new SettingManager();
            Setting setting = settingManager.GetSetting();

            result = DateTime.Compare(schedule.StartTime.AddSeconds(setting.saveScheduleAfter * 60), DateTime.Now) < 0;

            return result;
        }
    }
}
