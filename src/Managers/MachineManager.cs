/*
 * Stores and reads attendance-machine records in the SQLite Machines table and runs device checks
 * across all stored machines. Every database method opens its own connection from the shared
 * connection string, runs one statement and closes it, so the only state shared between calls is
 * that string. Insert and update first call GetMachineIP to reject a duplicate IP. The bulk
 * methods IsAllMachinesConnected, ClearAllMachinesLog and shouldClearPunches start from
 * GetAllMachines and then act on each machine in turn.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using System.Globalization;
using System.Windows.Forms;
using AttendProLite.Models;
using AttendProLite.Services;

namespace AttendProLite.Managers
{
    class MachineManager
    {
        /// <summary>
        /// Read once per instance from the "db" entry in the application config; if that entry is
        /// missing, the indexer returns null and construction fails.
        /// </summary>
        private string ConnectionString = ConfigurationManager.ConnectionStrings["db"].ConnectionString;

        public Machine InsertMachine(Machine machine)
        {
            // Passing 0 excludes only a row with id 0, so the IP is checked against every other
            // stored machine.
            List<string> IPs = GetMachineIP(0);
            // The comparison ignores case, so IPs differing only in letter case count as
            // duplicates.
            if (IPs.Exists(x => string.Equals(x, machine.IpAddress, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show("Machine already exists with same IP");
                // A rejected insert returns the same object it would return on success, so the
                // return value alone does not show whether a row was written.
                return machine;
            }
            else
            {
                SQLiteConnection conn = new SQLiteConnection(ConnectionString);
                conn.Open();
                SQLiteCommand command = new SQLiteCommand(conn);
                string commandString = "INSERT INTO Machines (ip, port, machine_type, punches_fetched_at, punches_cleared_at, created_at, updated_at) VALUES (@IP, @Port, @Type, @Punches_Fetched_At, @Punches_Cleared_At ,@Created_At, @Updated_At);";
                command.Parameters.Add(new SQLiteParameter("IP", machine.IpAddress));
                command.Parameters.Add(new SQLiteParameter("Port", machine.Port));
                command.Parameters.Add(new SQLiteParameter("Type", machine.Type));
                // All four timestamps get the current local time in the same fixed invariant
                // format, which GetAllMachines parses back; each DateTime.Now call is separate, so
                // the values can differ by a few milliseconds.
                command.Parameters.Add(new SQLiteParameter("Punches_Fetched_At", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                command.Parameters.Add(new SQLiteParameter("Punches_Cleared_At", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                command.Parameters.Add(new SQLiteParameter("Created_At", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                command.Parameters.Add(new SQLiteParameter("Updated_At", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
                command.CommandText = commandString;
                command.ExecuteNonQuery();
                command.Dispose();
                conn.Close();
                conn.Dispose();
                // The new row's id is not read back, so the returned machine keeps whatever Id it
                // came in with.
                return machine;
            }
        }

        public Machine UpdateMachine(Machine machine)
        {
            // Excluding the machine's own id lets it keep its current IP while still blocking an
            // IP used by any other row.
            List<string> IPs = GetMachineIP(machine.Id);
            if (IPs.Exists(x => string.Equals(x, machine.IpAddress, StringComparison.OrdinalIgnoreCase)))
            {
                MessageBox.Show("Machine already exists with same IP");
                return machine;
            }
            else
            {
                SQLiteConnection conn = new SQLiteConnection(ConnectionString);
                conn.Open();
                SQLiteCommand command = new SQLiteCommand(conn);
                // Only ip, port and machine_type change; the timestamp columns keep their stored
                // values.
                string commandString = "UPDATE Machines SET ip=@Ip, port=@Port, machine_type=@Type WHERE id=@Id;";
                command.Parameters.Add(new SQLiteParameter("Ip", machine.IpAddress));
                command.Parameters.Add(new SQLiteParameter("Port", machine.Port));
                command.Parameters.Add(new SQLiteParameter("Type", machine.Type));
                command.Parameters.Add(new SQLiteParameter("Id", machine.Id));
                command.CommandText = commandString;
                command.ExecuteNonQuery();
                command.Dispose();
                conn.Close();
                conn.Dispose();
                return machine;
            }
        }
        public void UpdatePunchesFetchedAt(Machine machine)
        {
            SQLiteConnection conn = new SQLiteConnection(ConnectionString);
            conn.Open();
            SQLiteCommand command = new SQLiteCommand(conn);
            // The stored time is the local time of this call, in the same format used at insert.
            string commandString = "UPDATE Machines SET punches_fetched_at=@punched_at WHERE id=@machine_id;";
            command.Parameters.Add(new SQLiteParameter("punched_at", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
            command.Parameters.Add(new SQLiteParameter("machine_id", machine.Id));
            command.CommandText = commandString;
            Console.WriteLine(commandString);
            command.ExecuteNonQuery();
            command.Dispose();
            conn.Close();
            conn.Dispose();
        }
        public void UpdatePunchesClearedAt(Machine machine)
        {
            SQLiteConnection conn = new SQLiteConnection(ConnectionString);
            conn.Open();
            SQLiteCommand command = new SQLiteCommand(conn);
            // Records the clear time that shouldClearPunches later compares against.
            string commandString = "UPDATE Machines SET punches_cleared_at=@punches_cleared_at Where id=@machine_id";
            command.Parameters.Add(new SQLiteParameter("punches_cleared_at", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture)));
            command.Parameters.Add(new SQLiteParameter("machine_id", machine.Id));
            command.CommandText = commandString;
            command.ExecuteNonQuery();
            command.Dispose();
            conn.Close();
            conn.Dispose();
        }
        public bool DeleteMachine(int machineId)
        {
            SQLiteConnection conn = new SQLiteConnection(ConnectionString);
            conn.Open();
            SQLiteCommand command = new SQLiteCommand(conn);
            bool isSuccess = false;
            string commandString = "DELETE FROM Machines WHERE id=@machine_id;";
            command.Parameters.Add(new SQLiteParameter("machine_id", machineId));
            command.CommandText = commandString;
            int rowsEffected = command.ExecuteNonQuery();
            // An id with no matching row deletes nothing and yields false.
            isSuccess = rowsEffected > 0;
            command.Dispose();
            conn.Close();
            conn.Dispose();
            return isSuccess;
        }

        public List<Machine> GetAllMachines()
        {
            List<Machine> machines = new List<Machine>();
            string query = "select * from Machines";
            SQLiteConnection conn = new SQLiteConnection(ConnectionString);
            conn.Open();
            SQLiteCommand cmd = new SQLiteCommand(query, conn);
            SQLiteDataReader dataReader = cmd.ExecuteReader();
            Machine machine = null;
            // With no rows the loop is skipped and an empty list is returned.
            if (dataReader.HasRows){
                while (dataReader.Read())
                {
                    machine = new Machine();
                    machine.Id = Convert.ToInt32(dataReader["id"]);
                    machine.IpAddress = dataReader["ip"].ToString();
                    machine.Port = Convert.ToInt32(dataReader["port"]);
                    machine.Type = dataReader["machine_type"].ToString();
                    // An empty or NULL punch column is skipped, leaving the property at its
                    // default instead of failing to parse.
                    if (!dataReader["punches_fetched_at"].ToString().Equals(""))
                    {
                        machine.PunchesFetchedAt = Convert.ToDateTime(dataReader["punches_fetched_at"].ToString());
                    }
                    if (!dataReader["punches_cleared_at"].ToString().Equals(""))
                    {
                        machine.PunchesClearedAt = Convert.ToDateTime(dataReader["punches_cleared_at"].ToString());
                    }
                    // These two columns are parsed without an empty check, so an empty value would
                    // throw here.
                    machine.CreatedAt = Convert.ToDateTime(dataReader["created_at"].ToString());
                    machine.UpdatedAt = Convert.ToDateTime(dataReader["updated_at"].ToString());
                    machines.Add(machine);
                }
            }
            cmd.Dispose();
            conn.Close();
            conn.Dispose();
            return machines;
        }
        public Machine GetMachineById(int machineId)
        {
            // If no row matches, this default-constructed Machine is returned instead of null.
            Machine machine = new Machine();
            string query = $"select * from Machines where id = {machineId}";
            SQLiteConnection conn = new SQLiteConnection(ConnectionString);
            conn.Open();
            SQLiteCommand cmd = new SQLiteCommand(query, conn);
            SQLiteDataReader dataReader = cmd.ExecuteReader();
             if (dataReader.HasRows)
            {
                while (dataReader.Read())
                {
                    // Only id, ip, port and type are read here; the timestamp properties stay at
                    // their defaults.
                    machine = new Machine();
                    machine.Id = Convert.ToInt32(dataReader["id"]);
                    machine.IpAddress = dataReader["ip"].ToString();
                    machine.Port = Convert.ToInt32(dataReader["port"]);
                    machine.Type = dataReader["machine_type"].ToString();
                }
            }
            cmd.Dispose();
            conn.Close();
            conn.Dispose();
            return machine;
        }
        public bool IsMachineConnected(Machine machine)
        {
            bool isOnline = false;
            Essl machineService = new Essl();
            isOnline=machineService.IsConnected(machine);

            return isOnline;
        }
        /// <summary>
        /// Each stored machine is probed through IsMachineConnected, and one offline machine makes
        /// the result false.
        /// </summary>
        public bool IsAllMachinesConnected()
        {
            bool isOnline = true;
            List<Machine> machines = GetAllMachines();
            // No configured machines counts as not connected.
            if(machines.Count == 0)
            {
                return false;
            }
            
            // There is no early exit, so every machine is probed even after one has failed.
            foreach (var machine in machines)
            {
                if (!IsMachineConnected(machine))
                {
                    isOnline=false;
                }
            }
            return isOnline;
        }
        /// <summary>
        /// Asks the device service to clear punches on every stored machine and returns false if
        /// any one clear fails; with no machines it returns true.
        /// </summary>
        public bool ClearAllMachinesLog()
        {
            bool isSuccess=true;
            List<Machine> machines = GetAllMachines();
            Essl machineService = new Essl();
            // A failure does not stop the loop, so the remaining machines are still cleared.
            foreach (var machine in machines)
            {
                 if (!machineService.ClearPunches(machine))
                {
                    isSuccess = false;
                }
            }
            return isSuccess;
        }

        /// <summary>
        /// Returns the IP of every stored machine except the one with the given id, which is used
        /// as the duplicate check for insert and update.
        /// </summary>
        public List<string> GetMachineIP(int excludeMachineID)
        {
            List<string> ips = new List<string>();
            // The id is an int and is written straight into the query text.
            string ipQuery= $"select ip from Machines where id!= {excludeMachineID}";
            SQLiteConnection conn = new SQLiteConnection(ConnectionString);
            conn.Open();
            SQLiteCommand cmd = new SQLiteCommand(ipQuery, conn);
            SQLiteDataReader dataReader = cmd.ExecuteReader();
            if (dataReader.HasRows)
            {
                while (dataReader.Read())
                {
                    ips.Add(dataReader["ip"].ToString());
                }
            }
            dataReader.Dispose();
            cmd.Dispose();
            conn.Close();
            conn.Dispose();
            return ips;
        }
        /// <summary>
        /// Returns true when at least one machine was last cleared more than seven days ago.
        /// </summary>
        public bool shouldClearPunches()
        {
            bool shouldClear = false;
            List<Machine> machines = GetAllMachines();
            foreach (var machine in machines)
            {
               // For example, a machine cleared eight days ago passes this test and one cleared
               // six days ago does not, but a single stale machine is enough to return true. A
               // machine with an empty cleared time keeps the property's default value, which is
               // then compared in the same way.
               if(DateTime.Now>machine.PunchesClearedAt.AddDays(7))
                {
                    shouldClear = true;
                }
            }
            return shouldClear;
        }
    }
}
