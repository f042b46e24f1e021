/*
 * Keeps a local SQLite People table in step with the attendance devices and an outside lookup.
 * CopyPeopleFromAllMachines drives the whole refresh: it empties the table, inserts the bare
 * biometric IDs read through Essl from each machine that reports as connected, then fills the name
 * and identifiable fields with what Talvivio returns, in batches. GetAllPeople reads the table
 * back with optional filters. Each database operation opens and closes its own connection from the
 * shared connection string, so no connection or transaction outlives a call.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using AttendProLite.Services;
using System.Data.SQLite;
using AttendProLite.Models;

namespace AttendProLite.Managers
{
    class PersonManager
    {
        /// <summary>
        /// Read when each PersonManager is built; if the config has no "db" entry the indexer
        /// returns null, and construction throws before any method runs.
        /// </summary>
        private string ConnectionString = ConfigurationManager.ConnectionStrings["db"].ConnectionString;

        public List<Person> GetAllPeople(string searchText = "", string personType = "")
        {
            List<Person> people = new List<Person>();
            // Both filters become contains-matches. A searchText of "  Ab " is trimmed and lowered
            // to "ab", giving '%ab%', which is tested against the name and against the text of
            // biometric_id, so "12" also hits 112 and 120. An empty string gives '%%', which
            // matches every row because COALESCE turns NULL columns into ''.
            string sql = "select * from People WHERE (LOWER(COALESCE(name, '')) LIKE '%' || @name || '%' OR LOWER(COALESCE(biometric_id, '')) LIKE '%' || @biometric_id || '%') AND LOWER(COALESCE(identifiable_type, '')) LIKE '%' || @identifiable_type || '%' ORDER BY biometric_id";
            SQLiteConnection connection = new SQLiteConnection(ConnectionString);
            connection.Open();

            SQLiteCommand sqlite_cmd = new SQLiteCommand(sql, connection);
            sqlite_cmd.Parameters.AddWithValue("@name", searchText.Trim().ToLower());
            sqlite_cmd.Parameters.AddWithValue("@biometric_id", searchText.Trim().ToLower());
            sqlite_cmd.Parameters.AddWithValue("@identifiable_type", personType.Trim().ToLower());
            SQLiteDataReader sqlite_datareader = sqlite_cmd.ExecuteReader();
            Person person = null;

            if (sqlite_datareader.HasRows)
            {
                while (sqlite_datareader.Read())
                {
                    person = new Person();
                    person.BiometricId = Convert.ToInt32(sqlite_datareader["biometric_id"]);
                    person.Name = sqlite_datareader["name"].ToString();
                    // A NULL identifiable_id becomes 0, while name and identifiable_type go
                    // through ToString, which yields an empty string for DBNull.
                    person.IdentifyableId = sqlite_datareader["identifiable_id"] is DBNull ? 0 : Convert.ToInt32(sqlite_datareader["identifiable_id"]);
                    person.IdentifyableType = sqlite_datareader["identifiable_type"].ToString();
                    people.Add(person);
                }
            }
            sqlite_cmd.Dispose();
            connection.Close();
            connection.Dispose();
            return people;
        }

        public void DeleteAllPeople()
        {

            string sql = "DELETE FROM People";
            SQLiteConnection connection = new SQLiteConnection(ConnectionString);
            connection.Open();
            SQLiteCommand sqlite_cmd = new SQLiteCommand(sql, connection);
            sqlite_cmd.ExecuteNonQuery();
            sqlite_cmd.Dispose();
            connection.Close();
            connection.Dispose();
        }

        public List<Person> InsertPeople(List<Person> people)
        {
            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();
            SQLiteConnection connection = new SQLiteConnection(ConnectionString);
            connection.Open();
            SQLiteCommand command = new SQLiteCommand(connection);
            // All inserts share one transaction, so the batch is written in a single commit. Only
            // biometric_id is stored; the other columns are left for UpdatePeopleInformation. The
            // list is returned unchanged.
            SQLiteTransaction transaction = connection.BeginTransaction();
            foreach (Person person in people)
            {
                string sql = "Insert into People (biometric_id) Values(@person_biometric_id);";
                // The command is reused, so each pass binds its own value to a cleared collection.
                command.Parameters.Clear();
                command.Parameters.Add(new SQLiteParameter("person_biometric_id", person.BiometricId));
                command.CommandText = sql;
                command.ExecuteNonQuery();
            }
            transaction.Commit();
            command.Dispose();
            connection.Close();
            connection.Dispose();
            stopWatch.Stop();
            Console.WriteLine("Time elapsed: {0} Seconds", stopWatch.Elapsed.TotalSeconds);
            return people;
        }

        public void CopyPeopleFromAllMachines()
        {
            MachineManager machineManager = new MachineManager();
            List<Machine> machines = machineManager.GetAllMachines();
            // The order matters: the table is emptied first so every machine's people are stored
            // fresh, and names are looked up only after all IDs are in place. Each machine's list
            // goes in as returned, with no de-duplication across machines.
            this.DeleteAllPeople();
            foreach (Machine machine in machines)
            {
                this.InsertPeople(this.FetchPeopleFromMachine(machine));
            }
            this.UpdatePeopleInformation();
        }

        public void UpdatePeopleInformation()
        {
            Talvivio talvivio = new Talvivio();
            Utility utility = new Utility();
            List<Person> peopleInfos = new List<Person>();
            SettingManager settingManager = new SettingManager();
            Setting setting = settingManager.GetSetting();
            // The lookup runs over every stored row, passed to BreakIntoChunks with a size of 50.
            // Each chunk gets its own talvivio.GetPeople call, connection and transaction.
            List<Person> people = this.GetAllPeople();
            List<List<Person>> chunks = utility.BreakIntoChunks<Person>(people, 50);
            foreach (List<Person> chunk in chunks)
            {
                peopleInfos = talvivio.GetPeople(chunk, setting);
                SQLiteConnection connection = new SQLiteConnection(ConnectionString);
                connection.Open();
                SQLiteCommand command = new SQLiteCommand(connection);
                SQLiteTransaction transaction = connection.BeginTransaction();
                foreach (Person person in peopleInfos)
                {
                    // Rows are matched on biometric_id, so a returned person whose ID is not in
                    // the table changes no row.
                    string sql = "UPDATE people SET name=@name, identifiable_type=@identifiable_type, identifiable_id=@identifiable_id WHERE biometric_id=@biometric_id;";
                    // The command is reused, so each row binds its own values to a cleared collection.
                    command.Parameters.Clear();
                    command.Parameters.AddWithValue("@name", person.Name);
                    command.Parameters.AddWithValue("@biometric_id", person.BiometricId);
                    command.Parameters.AddWithValue("@identifiable_type", person.IdentifyableType);
                    command.Parameters.AddWithValue("@identifiable_id", person.IdentifyableId);
                    command.CommandText = sql;
                    command.ExecuteNonQuery();
                }
                transaction.Commit();
                command.Dispose();
                connection.Close();
                connection.Dispose();
            }
        }

        public List<Person> FetchPeopleFromMachine(Machine machine)
        {
            Essl essl = new Essl();
            List<Person> people = new List<Person>();
            MachineManager machineManager = new MachineManager();
            // A machine that does not report as connected yields an empty list rather than an
            // error, so CopyPeopleFromAllMachines inserts nothing for it.
            if (machineManager.IsMachineConnected(machine))
            {
                people = essl.GetPeople(machine);
            }
            return people;
        }
    }
}
