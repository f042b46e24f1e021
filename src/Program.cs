/*
 * Prepares the SQLite database before the main window opens, then runs FrmMain on the
 * single-threaded apartment thread that Windows Forms needs. CreateDatabase is public, so test
 * setup builds a fresh database the same way.
 */
using System;
using System.Configuration;
using System.Data.SQLite;
using System.IO;
using System.Windows.Forms;

namespace AttendProLite
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            CreateDatabase();
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }

        /// <summary>
        /// Opening the "db" connection makes an empty file where none is; a database that holds no
        /// table yet gets the schema shipped in schema.sql.
        /// </summary>
        public static void CreateDatabase()
        {
            string connectionString = ConfigurationManager.ConnectionStrings["db"].ConnectionString;
            using (SQLiteConnection conn = new SQLiteConnection(connectionString))
            {
                conn.Open();
                using (SQLiteCommand command = new SQLiteCommand("SELECT COUNT(*) FROM sqlite_master WHERE type='table';", conn))
                {
                    // Any table at all counts as an existing schema, so a database that holds some
                    // tables but not all of them is left as it is.
                    if (Convert.ToInt32(command.ExecuteScalar()) > 0)
                    {
                        return;
                    }
                    using (Stream stream = typeof(Program).Assembly.GetManifestResourceStream("AttendProLite.schema.sql"))
                    using (StreamReader reader = new StreamReader(stream))
                    {
                        // The same command object is reused, and the whole script runs in one
                        // ExecuteNonQuery, which SQLite carries out statement by statement.
                        command.CommandText = reader.ReadToEnd();
                    }
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
