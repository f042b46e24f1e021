using System;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using AttendProLite.Managers;
using AttendProLite.Models;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AttendProLite.Tests
{
    /// <summary>
    /// Gives each test a folder of its own holding a database made by the program's start code
    /// and the stand-in's terminal files.
    /// </summary>
    public abstract class DatabaseTest : IDisposable
    {
        protected readonly string Folder = Path.Combine(Path.GetTempPath(), "attendpro-" + Guid.NewGuid().ToString("N"));

        protected DatabaseTest()
        {
            Directory.CreateDirectory(Folder);
            AppDomain.CurrentDomain.SetData("DataDirectory", Folder + Path.DirectorySeparatorChar);
            Environment.SetEnvironmentVariable("ZKEM_TERMINALS", Folder);
            Program.CreateDatabase();
        }

        /// <summary>Writes a terminal file for the stand-in and registers the machine.</summary>
        internal Machine AddTerminal(string ip, string type, params string[] lines)
        {
            File.WriteAllLines(TerminalFile(ip), new[] { "type " + type }.Concat(lines));
            new MachineManager().InsertMachine(new Machine { IpAddress = ip, Port = 4370, Type = type });
            // Reads the machine back so the caller gets the row as stored. Single throws when two
            // registered machines share the ip.
            return new MachineManager().GetAllMachines().Single(m => m.IpAddress == ip);
        }

        internal string TerminalFile(string ip)
        {
            return Path.Combine(Folder, ip + "_4370.txt");
        }

        internal object Sql(string sql)
        {
            using (var conn = new SQLiteConnection(ConfigurationManager.ConnectionStrings["db"].ConnectionString))
            {
                conn.Open();
                // Gives the first column of the first row, or null when the query returns no rows.
                return new SQLiteCommand(sql, conn).ExecuteScalar();
            }
        }

        public virtual void Dispose()
        {
            Directory.Delete(Folder, true);
        }
    }
}
