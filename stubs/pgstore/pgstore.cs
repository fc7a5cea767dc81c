// Stand-in for pgstore, the backup/restore component the site calls: it does the work with PostgreSQL's
// own pg_dump / pg_restore / psql, on the database that the ODBC data source of the connection string names.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;

namespace pgstore
{
    // Server, port, database, user and password of the ODBC data source "Dsn=..." (odbc.ini).
    public class Config
    {
        public string Host = "127.0.0.1", Port = "5432", Database, User, Password;

        public Config()
        {
            string dsn = ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString.Replace("Dsn=", "").Trim();
            Database = dsn;
            foreach (string file in new[] { Environment.GetEnvironmentVariable("ODBCINI"),
                Path.Combine(Environment.GetEnvironmentVariable("HOME") ?? "/root", ".odbc.ini"), "/etc/odbc.ini" })
            {
                if (string.IsNullOrEmpty(file) || !File.Exists(file)) continue;
                Dictionary<string, string> keys = Section(file, dsn);
                if (keys == null) continue;
                string value;
                if (keys.TryGetValue("servername", out value)) Host = value;
                if (keys.TryGetValue("port", out value)) Port = value;
                if (keys.TryGetValue("database", out value)) Database = value;
                if (keys.TryGetValue("username", out value) || keys.TryGetValue("uid", out value)) User = value;
                if (keys.TryGetValue("password", out value) || keys.TryGetValue("pwd", out value)) Password = value;
                break;
            }
        }

        private static Dictionary<string, string> Section(string file, string name)
        {
            Dictionary<string, string> keys = null;
            foreach (string raw in File.ReadAllLines(file))
            {
                string line = raw.Trim();
                if (line.StartsWith("["))
                {
                    if (keys != null) break;
                    if (string.Equals(line.Trim('[', ']'), name, StringComparison.OrdinalIgnoreCase)) keys = new Dictionary<string, string>();
                }
                else if (keys != null && line.Contains("="))
                {
                    int at = line.IndexOf('=');
                    keys[line.Substring(0, at).Trim().ToLowerInvariant()] = line.Substring(at + 1).Trim();
                }
            }
            return keys;
        }
    }

    public static class Control
    {
        public static Config CurrentConfig { get; set; }

        public static string Result { get; private set; }

        // Writes <dir><fileName>.backup in pg_dump's custom format.
        public static void Backup(string dir, string fileName, bool compress)
        {
            string file = dir + fileName + ".backup";
            Result = Run("pg_dump", "-Fc -f \"" + file + "\"") ? "تم حفظ النسخة الاحتياطية " + Path.GetFileName(file) : Result;
        }

        // Restores a backup made by Backup (custom format) or a plain SQL dump over the current database.
        public static void Restaure(string path, bool createDatabase)
        {
            byte[] head = new byte[5];
            using (FileStream stream = File.OpenRead(path)) stream.Read(head, 0, head.Length);
            bool custom = System.Text.Encoding.ASCII.GetString(head) == "PGDMP";
            bool done = custom ? Run("pg_restore", "--clean --if-exists --no-owner -d " + Config.Database + " \"" + path + "\"")
                : Run("psql", "-q -v ON_ERROR_STOP=1 -f \"" + path + "\"");
            if (done) Result = "تمت استعادة النسخة الاحتياطية";
        }

        public static void SetDatabaseLogon(CrystalDecisions.CrystalReports.Engine.ReportDocument report) { }

        private static Config Config { get { return CurrentConfig ?? (CurrentConfig = new Config()); } }

        private static bool Run(string program, string arguments)
        {
            Config config = Config;
            ProcessStartInfo start = new ProcessStartInfo(program, "-h " + config.Host + " -p " + config.Port + " -U " + config.User
                + (program == "pg_restore" ? "" : " -d " + config.Database) + " " + arguments);
            start.UseShellExecute = false;
            start.RedirectStandardError = true;
            start.RedirectStandardOutput = true;
            start.EnvironmentVariables["PGPASSWORD"] = config.Password ?? "";
            using (Process process = Process.Start(start))
            {
                process.StandardOutput.ReadToEndAsync();
                string errors = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Result = process.ExitCode == 0 ? "" : errors.Trim();
                return process.ExitCode == 0;
            }
        }
    }
}
