/*
 * Reads and writes the settings row in the SQLite database named by the "db" connection string.
 * GetSetting fills a Setting from the first row and UpdateSetting writes all of its fields back,
 * and ScheduleManager calls GetSetting each time it needs the schedule delay.
 */
using AttendProLite.Models;
using AttendProLite.Services;
using System;
using System.Configuration;
using System.Data.SQLite;

namespace AttendProLite.Managers
{
    class SettingManager
    {
        private string connectionString = ConfigurationManager.ConnectionStrings["db"].ConnectionString;

        /// <summary>
        /// Returns a Setting left at its defaults when the table has no rows; LIMIT 1 makes the
        /// loop run at most once.
        /// </summary>
        public Setting GetSetting()
        {
            Setting setting = new Setting();

            // Reading
            string sql = "SELECT * FROM Settings LIMIT 1;";

            // Disposed on every way out, a failed conversion included.
            using SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();

            using SQLiteCommand command = new SQLiteCommand(sql, conn);
            using SQLiteDataReader reader = command.ExecuteReader();

            if (reader.HasRows)
            {
                while (reader.Read())
                {
                    setting.saveScheduleAfter = Convert.ToInt32(reader["save_schedule_after"].ToString());
                    setting.AutoSaveSchedule = Convert.ToBoolean(reader["auto_save_schedule"].ToString());
                    setting.AutoClearLog = Convert.ToBoolean(reader["auto_clear_log"].ToString());
                    // A null branch_id leaves branchId at its default instead of reaching
                    // Convert.ToInt32, which throws on a database null.
                    if (reader["branch_id"] != DBNull.Value)
                    {
                        setting.branchId = Convert.ToInt32(reader["branch_id"]);
                    }
                    setting.branchName = reader["branch_name"].ToString();
                    setting.authToken = reader["auth_token"].ToString();
                }
            }

            // Disposing 
            reader.Dispose();
            command.Dispose();
            conn.Close();
            conn.Dispose();

            return setting;
        }

        /// <summary>
        /// The UPDATE has no WHERE clause, so it rewrites every row in settings. Returns true when
        /// at least one row changed and false on an empty table, where no row is created.
        /// </summary>
        public bool UpdateSetting(Setting setting)
        {
            bool result = false;

            SQLiteConnection conn = new SQLiteConnection(connectionString);
            conn.Open();

            SQLiteCommand command = new SQLiteCommand(conn);
            string sql = "UPDATE settings SET save_schedule_after= @saveScheduleAfter,auto_save_schedule= @AutoSaveSchedule, auto_clear_log=@AutoClearLog, branch_id= @BranchId , branch_name= @BranchName, auth_token=@AuthToken;";

            command.Parameters.Add(new SQLiteParameter("saveScheduleAfter", setting.saveScheduleAfter));
            // Booleans are written as 1 or 0.
            command.Parameters.Add(new SQLiteParameter("AutoSaveSchedule", Convert.ToInt32(setting.AutoSaveSchedule)));
            command.Parameters.Add(new SQLiteParameter("AutoClearLog", Convert.ToInt32(setting.AutoClearLog)));
            command.Parameters.Add(new SQLiteParameter("BranchId", Convert.ToInt32(setting.branchId)));
            command.Parameters.Add(new SQLiteParameter("BranchName", setting.branchName));
            command.Parameters.Add(new SQLiteParameter("AuthToken", setting.authToken));

            command.CommandText = sql;
            int rowAffected = command.ExecuteNonQuery();

            // Disposing 
            command.Dispose();
            conn.Close();
            conn.Dispose();

            if (rowAffected > 0)
            {
                result = true;
            }

            return result;
        }
    }
}
