/*
 * Keeps a local SQLite table of attendance punches up to date. It pulls raw punches from each
 * machine and stores the ones it does not already hold, then labels each as IN, OUT or INVALID. It
 * also serves filtered lists for viewing and posts valid, unsynchronized punches to a remote
 * service in batches. Intake runs FetchPunchesFromMachine, then InsertPunches for each machine,
 * then SetPunchStatus, which labels the rows still lacking a type. Each method opens its own
 * connection, and timestamps go in as invariant "yyyy-MM-dd HH:mm:ss.fff" text so that DATE(),
 * text comparison and equality matches all line up.
 */
using AttendProLite.Models;
using AttendProLite.Services;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using System.Globalization;

namespace AttendProLite.Managers
{
    /// <summary>
    /// Holds no state besides the connection string, so each public method can be called on its own
    /// and each opens and disposes its own SQLite connection.
    /// </summary>
    class PunchManager
    {
        /// <summary>
        /// Read when the manager is constructed, so a missing "db" connection string entry fails at
        /// construction rather than at the first query.
        /// </summary>
        string connectionString = ConfigurationManager.ConnectionStrings["db"].ConnectionString;

        //Attendance Viewer Results
        public List<Models.Punch> GetAllPunchesWithoutStatus()
        {
            List<Models.Punch> punches = new List<Models.Punch>();
            // Ascending order matters. SetPunchStatus labels punches in this order, so an earlier
            // unlabeled punch of the same day gets its type before a later one looks for its
            // predecessor.
            string strSelect = "SELECT * FROM Punches WHERE punch_type IS NULL ORDER BY punched_at ASC;";

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(strSelect, conn))
                {
                    using SQLiteDataReader reader = cmd.ExecuteReader();

                    Punch item = null;
                    if (reader.HasRows)
                    {

                        while (reader.Read())
                        {
                            // Only the key, the person and the time are loaded, because labeling
                            // needs nothing else; the other Punch fields keep their defaults.
                            item = new Punch();
                            item.Id = Convert.ToInt32(reader["id"]);
                            item.BiometricId = Convert.ToInt32(reader["biometric_id"]);
                            item.PunchedAt = Convert.ToDateTime(reader["punched_at"]);
                            punches.Add(item);
                        }

                    }
                }

            }

            return punches;
        }

        /// <summary>
        /// Returns one calendar day's labeled punches, newest first, joined to People by biometric
        /// id. The LEFT OUTER JOIN keeps punches from unknown ids, with empty name and type. Rows
        /// whose is_valid_punch is still null (not yet labeled) are left out, but INVALID rows are
        /// kept. Both filters are trimmed, lowercased substring matches, so an empty value becomes
        /// '%%' and matches every row. For example, searchText " 12 " matches a name containing
        /// "12" or biometric id 1203.
        /// </summary>
        public List<Models.Punch> GetAllPunchesByDate(DateTime date, string searchText = "", string personType = "")
        {
            List<Models.Punch> punches = new List<Models.Punch>();
            //************************************ Selecting Records Base on Search *************************************
            string strSelect = "SELECT Punches.*, People.name, People.identifiable_type FROM Punches LEFT OUTER JOIN People ON Punches.biometric_id = People.biometric_id WHERE DATE(punched_at)=DATE(@punched_at) AND is_valid_punch IS NOT NULL AND LOWER(COALESCE(People.identifiable_type, '')) LIKE '%' || @person_type || '%' AND (LOWER(COALESCE(People.name, '')) LIKE '%' || @search_text || '%' OR LOWER(COALESCE(Punches.biometric_id, '')) LIKE '%' || @search_text || '%' ) ORDER BY punched_at DESC; ";

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(strSelect, conn))
                {
                    // Only the date part counts, because the query wraps both sides in DATE(). Any
                    // time of day passed in selects the same day.
                    cmd.Parameters.Add(new SQLiteParameter("@punched_at", date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.Parameters.Add(new SQLiteParameter("@person_type", personType.Trim().ToLower()));
                    cmd.Parameters.Add(new SQLiteParameter("@search_text", searchText.Trim().ToLower()));
                    using SQLiteDataReader reader = cmd.ExecuteReader();

                    Punch item = null;
                    if (reader.HasRows)
                    {

                        while (reader.Read())
                        {
                            item = new Punch();
                            item.Id = Convert.ToInt32(reader["id"]);
                            item.Name = reader["name"].ToString();
                            item.PersonType = reader["identifiable_type"].ToString();
                            item.BiometricId = Convert.ToInt32(reader["biometric_id"]);
                            item.PunchedAt = Convert.ToDateTime(reader["punched_at"].ToString());
                            item.PunchType = reader["punch_type"].ToString();
                            // synchronized_at is empty until a punch is sent, so the parse check
                            // leaves SynchronizedAt at its default for unsent rows instead of
                            // throwing.
                            if (DateTime.TryParse(reader["synchronized_at"].ToString(), out _))
                            {
                                item.SynchronizedAt = Convert.ToDateTime(reader["synchronized_at"].ToString());
                            }
                            item.IsSynchronized = Convert.ToBoolean(reader["is_synchronized"].ToString());
                            item.IsValid = Convert.ToBoolean(reader["is_valid_punch"].ToString());
                            item.CreatedAt = Convert.ToDateTime(reader["created_at"].ToString());
                            item.UpdatedAt = Convert.ToDateTime(reader["updated_at"].ToString());
                            punches.Add(item);
                        }

                    }
                }


            }

            return punches;
        }

        /// <summary>
        /// In SQLite a null in either flag column fails this WHERE, so punches that SetPunchStatus
        /// has not labeled yet are never picked up for sending.
        /// </summary>
        public List<Models.Punch> GetUnsynchronizePunches()
        {

            List<Models.Punch> punches = new List<Models.Punch>();
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using SQLiteCommand cmd = new SQLiteCommand(conn);

                string strSelect = "SELECT * FROM Punches WHERE is_valid_punch AND NOT is_synchronized;";

                cmd.CommandText = strSelect;

                using SQLiteDataReader reader = cmd.ExecuteReader();

                Punch item = null;
                if (reader.HasRows)
                {

                    while (reader.Read())
                    {
                        item = new Punch();
                        item.Id = Convert.ToInt32(reader["id"]);
                        item.BiometricId = Convert.ToInt32(reader["biometric_id"]);
                        item.PunchedAt = Convert.ToDateTime(reader["punched_at"].ToString());
                        item.PunchType = reader["punch_type"].ToString();
                        item.IsValid = Convert.ToBoolean(reader["is_valid_punch"]);
                        item.CreatedAt = Convert.ToDateTime(reader["created_at"].ToString());
                        item.UpdatedAt = Convert.ToDateTime(reader["updated_at"].ToString());
                        punches.Add(item);
                    }

                }
            }

            return punches;
        }

        /// <summary>
        /// Same selection as GetUnsynchronizePunches, limited to the calendar day of date; the time
        /// part of date is ignored by DATE().
        /// </summary>
        public List<Models.Punch> GetUnsynchronizedPunchesDate(DateTime date)
        {

            List<Models.Punch> punches = new List<Models.Punch>();
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using SQLiteCommand cmd = new SQLiteCommand(conn);
                string strSelect = "SELECT * FROM Punches WHERE DATE(punched_at)=DATE(@punched_at) AND is_valid_punch AND NOT is_synchronized;";
                cmd.Parameters.Add(new SQLiteParameter("punched_at", date.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                cmd.CommandText = strSelect;

                using SQLiteDataReader reader = cmd.ExecuteReader();

                Punch item = null;
                if (reader.HasRows)
                {

                    while (reader.Read())
                    {
                        item = new Punch();
                        item.Id = Convert.ToInt32(reader["id"]);
                        item.BiometricId = Convert.ToInt32(reader["biometric_id"]);
                        item.PunchedAt = Convert.ToDateTime(reader["punched_at"].ToString());
                        item.PunchType = reader["punch_type"].ToString();
                        item.IsValid = Convert.ToBoolean(reader["is_valid_punch"]);
                        item.CreatedAt = Convert.ToDateTime(reader["created_at"].ToString());
                        item.UpdatedAt = Convert.ToDateTime(reader["updated_at"].ToString());
                        punches.Add(item);
                    }
                }
            }

            return punches;
        }

        /// <summary>
        /// Sends every valid, unsent punch, across all days.
        /// </summary>
        public void SynchronizeAllPunches()
        {
            List<AttendProLite.Models.Punch> punches = GetUnsynchronizePunches();
            Synchronize(punches);

        }

        /// <summary>
        /// Sends only the valid, unsent punches of one day.
        /// </summary>
        public void SyncronizePunchesByDate(DateTime dateTime)
        {
            List<AttendProLite.Models.Punch> punches = GetUnsynchronizedPunchesDate(dateTime);
            Synchronize(punches);

        }

        /// <summary>
        /// Loads the settings once and reuses them for every batch. Each chunk is posted and then
        /// marked before the next chunk is sent. Only the punches that PostPunches returns are
        /// marked, so punches missing from that result stay unsynchronized and are offered again
        /// next time. If a later chunk throws, the chunks already marked stay marked.
        /// </summary>
        public void Synchronize(List<AttendProLite.Models.Punch> punches)
        {
            Talvivio talvivio = new Talvivio();
            Utility utility = new Utility();
            SettingManager settingManager = new SettingManager();
            AttendProLite.Models.Setting setting = settingManager.GetSetting();

            // Each PostPunches call gets one chunk produced by BreakIntoChunks with a size of 50.
            List<List<AttendProLite.Models.Punch>> chunks = utility.BreakIntoChunks(punches, 50);
            foreach (List<AttendProLite.Models.Punch> punchChunk in chunks)
            {
                List<AttendProLite.Models.Punch> synchronizedPunches = talvivio.PostPunches(punchChunk, setting);
                MarkSynchronized(synchronizedPunches);
            }

        }


        /// <summary>
        /// Marks rows by biometric id plus the punched_at text, not by row id. The time must
        /// therefore format to exactly the stored text, milliseconds included, or the row is not
        /// touched. All updates share one transaction and the input list is returned as given.
        /// </summary>
        public List<AttendProLite.Models.Punch> MarkSynchronized(List<AttendProLite.Models.Punch> punches)
        {
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using SQLiteCommand cmd = new SQLiteCommand(conn);
                SQLiteTransaction trans = conn.BeginTransaction();
                foreach (AttendProLite.Models.Punch punch in punches)
                {
                    String strUpdate = "Update Punches SET is_synchronized=1, synchronized_at=@synchronized_at WHERE biometric_id=@biometric_id AND punched_at=@punched_at";
                    // Each punch gets its own local-clock time as synchronized_at.
                    cmd.Parameters.Add(new SQLiteParameter("@synchronized_at", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.Parameters.Add(new SQLiteParameter("@biometric_id", punch.BiometricId));
                    cmd.Parameters.Add(new SQLiteParameter("@punched_at", punch.PunchedAt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.CommandText = strUpdate;
                    cmd.ExecuteNonQuery();
                }
                trans.Commit();
            }
            return punches;
        }

        /// <summary>
        /// For each listed biometric id, looks at valid punches on the same calendar day strictly
        /// earlier than dateTime. GROUP BY biometric_id yields at most one row per id. The ids are
        /// ints, so the IN list holds only digits, and an empty array gives "IN ()", which SQLite
        /// accepts and which matches nothing.
        /// </summary>
        public List<Models.Punch> GetAllPunchesBefore(int[] biometricIds, DateTime dateTime)
        {
            List<Models.Punch> punches = new List<Models.Punch>();

            string strSelect = $"SELECT * FROM Punches WHERE DATE(punched_at) = DATE('{dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)}') AND punched_at < '{dateTime.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)}' AND biometric_id IN ({String.Join(",", biometricIds.Select(x => x.ToString()).ToArray())})  AND is_valid_punch GROUP BY biometric_id having MAX(punched_at);";

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();

                using (SQLiteCommand cmd = new SQLiteCommand(strSelect, conn))
                {
                    using SQLiteDataReader reader = cmd.ExecuteReader();

                    Punch item = null;
                    if (reader.HasRows)
                    {

                        while (reader.Read())
                        {
                            item = new Punch();
                            item.Id = Convert.ToInt32(reader["id"]);
                            item.BiometricId = Convert.ToInt32(reader["biometric_id"]);
                            item.PunchedAt = Convert.ToDateTime(reader["punched_at"].ToString());
                            item.PunchType = reader["punch_type"].ToString();
                            item.CreatedAt = Convert.ToDateTime(reader["created_at"].ToString());
                            item.UpdatedAt = Convert.ToDateTime(reader["updated_at"].ToString());
                            punches.Add(item);
                        }

                    }
                }

            }

            return punches;
        }

        /// <summary>
        /// Two passes in one transaction. First each punch is probed for an existing row with the
        /// same biometric id and time; then only the unmatched ones are inserted. New rows get no
        /// punch_type, which is what makes SetPunchStatus label them later. The full input list is
        /// returned, not just the inserted punches.
        /// </summary>
        public List<Models.Punch> InsertPunches(List<Models.Punch> punches)
        {
            // One timestamp is taken for the whole batch, so all rows inserted by this call share
            // created_at and updated_at.
            DateTime now = DateTime.Now;
            List<Models.Punch> insertedpunches = new List<Models.Punch>();
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using SQLiteCommand cmd = new SQLiteCommand(conn);
                SQLiteTransaction trans = conn.BeginTransaction();
                String sql = "";
                // This UPDATE sets the columns to the values they already have; only its
                // affected-row count is used, as a test for whether the pair exists.
                sql = "UPDATE Punches SET biometric_id=@biometric_id, punched_at=@punched_at WHERE biometric_id=@biometric_id AND punched_at=@punched_at;";
                cmd.CommandText = sql;
                foreach (Models.Punch punch in punches)
                {
                    cmd.Parameters.Add(new SQLiteParameter("@biometric_id", punch.BiometricId));
                    cmd.Parameters.Add(new SQLiteParameter("@punched_at", punch.PunchedAt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    int isUpdated = cmd.ExecuteNonQuery();
                    // Zero affected rows means no stored punch has this id and time, so this punch
                    // still needs inserting.
                    if (isUpdated == 0)
                        insertedpunches.Add(punch);
                }

                sql = "Insert into Punches (biometric_id, punched_at, created_at, updated_at) Values(@biometric_id, @punched_at, @created_at, @updated_at);";
                cmd.CommandText = sql;
                foreach (Models.Punch punch in insertedpunches)
                {
                    cmd.Parameters.Add(new SQLiteParameter("@biometric_id", punch.BiometricId));
                    cmd.Parameters.Add(new SQLiteParameter("@punched_at", punch.PunchedAt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.Parameters.Add(new SQLiteParameter("@created_at", now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.Parameters.Add(new SQLiteParameter("@updated_at", now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.ExecuteNonQuery();
                }
                trans.Commit();
            }
            return punches;
        }

        /// <summary>
        /// Machines are handled one after another. A disconnected machine throws out of
        /// FetchPunchesFromMachine, which stops the loop, so later machines and the labeling step
        /// do not run in that call. Labeling runs once, after every machine has been inserted.
        /// </summary>
        public void CopyPunchesFromAllMachines()
        {
            MachineManager machineManager = new MachineManager();
            List<Models.Machine> machines = machineManager.GetAllMachines();
            foreach (Models.Machine machine in machines)
            {
                InsertPunches(FetchPunchesFromMachine(machine));
            }

            SetPunchStatus();
        }

        /// <summary>
        /// Throws InvalidOperationException naming the machine's IP address when the connection
        /// check fails, before anything is fetched.
        /// </summary>
        public List<Models.Punch> FetchPunchesFromMachine(Models.Machine machine)
        {
            Essl essl = new Essl();
            List<AttendProLite.Models.Punch> fetchedpunches = new List<Models.Punch>();
            MachineManager machineManager = new MachineManager();

            //Check Machine if it is connected
            if (!machineManager.IsMachineConnected(machine))
            {
                throw new InvalidOperationException("Machine (" + machine.IpAddress + ") is disconnected.");
            }

            fetchedpunches = essl.GetPunches(machine);
            // The fetch time is recorded here, before the caller inserts the punches. It is
            // updated even if the later insert fails.
            machineManager.UpdatePunchesFetchedAt(machine);

            return fetchedpunches;

        }

        /// <summary>
        /// Labels each unlabeled punch, oldest first. For each one it finds the latest earlier
        /// valid, labeled punch of the same person on the same day and passes both to
        /// CalculateInOrOut. It then writes the type and a 1/0 validity flag. The lookups and
        /// updates share one connection and transaction, so a punch labeled earlier in the loop is
        /// seen by the next lookup.
        /// </summary>
        public void SetPunchStatus()
        {
            List<Models.Punch> punches = GetAllPunchesWithoutStatus();

            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using SQLiteCommand cmd = new SQLiteCommand(conn);
                SQLiteTransaction trans = conn.BeginTransaction();
                String sql = "";

                foreach (Models.Punch punch in punches)
                {
                    Models.Punch previousPunch = null;



                    // Because the query requires is_valid_punch, an INVALID punch is never used as
                    // the predecessor. The next punch is compared with the last valid one.
                    sql = "SELECT * FROM punches WHERE biometric_id = @biometric_id  AND Date(punched_at) = Date(@punched_at) AND punched_at < @punched_at AND is_valid_punch AND punch_type IS NOT NULL ORDER BY punched_at DESC LIMIT 1;";
                    cmd.Parameters.Add(new SQLiteParameter("@biometric_id", punch.BiometricId));
                    cmd.Parameters.Add(new SQLiteParameter("@punched_at", punch.PunchedAt.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                    cmd.CommandText = sql;
                    using (SQLiteDataReader reader = cmd.ExecuteReader())
                    {
                        if (reader.HasRows)
                        {
                            // With DESC and LIMIT 1 this reads at most one row: the closest
                            // earlier punch.
                            while (reader.Read())
                            {
                                previousPunch = new Models.Punch();
                                previousPunch.Id = Convert.ToInt32(reader["id"]);
                                previousPunch.BiometricId = Convert.ToInt32(reader["biometric_id"]);
                                previousPunch.PunchedAt = Convert.ToDateTime(reader["punched_at"].ToString());
                                previousPunch.PunchType = reader["punch_type"].ToString();
                            }
                        }
                    }

                    // A null previousPunch means no earlier valid punch exists that day, so the
                    // result is IN.
                    punch.PunchType = CalculateInOrOut(punch, previousPunch);
                    punch.IsValid = !punch.PunchType.Equals("INVALID");

                    sql = "UPDATE Punches SET punch_type= @punch_type, is_valid_punch= @punch_isvalid where id= @punch_id;";
                    cmd.Parameters.Add(new SQLiteParameter("@punch_type", punch.PunchType));
                    // The boolean is stored as 1 or 0; the viewer and sync queries read that
                    // column as the validity flag.
                    cmd.Parameters.Add(new SQLiteParameter("@punch_isvalid", Convert.ToInt32(punch.IsValid)));
                    cmd.Parameters.Add(new SQLiteParameter("@punch_id", punch.Id));
                    cmd.CommandText = sql;
                    cmd.ExecuteNonQuery();
                }
                trans.Commit();
            }
        }

        //Set IN / OUT
        public string CalculateInOrOut(Models.Punch currentPunch, Models.Punch previousPunch)
        {

            string type = "";
            // Without an earlier punch the result is IN. A punch less than one minute after the
            // previous one is INVALID. Otherwise types alternate: after IN comes OUT, and after
            // anything else comes IN. Example: IN at 09:00:00, then a punch at 09:00:40 gives a
            // diff of 0.67, so INVALID; a punch at 17:00 is then compared with 09:00 IN and
            // becomes OUT.
            if (previousPunch != null)
            {
                // TotalMinutes keeps fractions, so exactly 60 seconds gives 1.0 and counts as a
                // new punch.
                double diff = (currentPunch.PunchedAt - previousPunch.PunchedAt).TotalMinutes;
                if (diff >= 1)
                {
                    type = (previousPunch.PunchType.Equals("IN")) ? "OUT" : "IN";
                }
                else
                {
                    type = "INVALID";
                }

            }
            else
            {
                type = "IN";
            }

            return type;


        }
    }
}
