using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using Xunit;

namespace Tests
{
    public class ConvertSCETests
    {
        private static readonly char S = Path.DirectorySeparatorChar;

        /// <summary>A row of the old database: its table, then its values.</summary>
        internal static object[] Row(string table, params object[] values)
        {
            object[] row = new object[values.Length + 1];
            row[0] = table;
            values.CopyTo(row, 1);
            return row;
        }

        /// <summary>Makes an old (SQL CE) rules database with the tables and columns ConvertSCE reads.</summary>
        internal static void MakeOldDatabase(string file, IEnumerable<object[]> rows)
        {
            using (SQLiteConnection c = new SQLiteConnection("Data Source = " + file + ";"))
            {
                c.Open();
                SQLiteCommand cmd = c.CreateCommand();
                cmd.CommandText = "CREATE TABLE Directories (Directory_ID bigint, Parent_Directory_ID bigint, DirectoryName nvarchar(255));"
                    + "CREATE TABLE Rules (Rule_ID int, Directory_ID bigint, Destination_ID bigint, Include bit, IncludeSubPaths bit, Enabled bit, IncludeAttributes int, ExcludeAttributes int);"
                    + "CREATE TABLE FileExtensions (Rule_ID int, Extension nvarchar(25), Include bit, IncludeAttributes int, ExcludeAttributes int);";
                cmd.ExecuteNonQuery();
                foreach (object[] row in rows)
                {
                    string[] names = new string[row.Length - 1];
                    cmd.Parameters.Clear();
                    for (int i = 0; i < names.Length; i++)
                    {
                        names[i] = "@p" + i;
                        cmd.Parameters.AddWithValue(names[i], row[i + 1]);
                    }
                    cmd.CommandText = String.Format("INSERT INTO {0} VALUES ({1})", row[0], String.Join(",", names));
                    cmd.ExecuteNonQuery();
                }
            }
        }

        internal static List<string> Query(string file, string sql)
        {
            List<string> rows = new List<string>();
            using (SQLiteConnection c = new SQLiteConnection("Data Source = " + file + ";"))
            {
                c.Open();
                SQLiteCommand cmd = c.CreateCommand();
                cmd.CommandText = sql;
                using (SQLiteDataReader r = cmd.ExecuteReader())
                {
                    while (r.Read())
                    {
                        string[] v = new string[r.FieldCount];
                        for (int i = 0; i < v.Length; i++)
                        {
                            object o = r.GetValue(i);
                            v[i] = o is bool ? ((bool)o ? "1" : "0") : Convert.ToString(o);
                        }
                        rows.Add(String.Join("|", v));
                    }
                }
            }
            return rows;
        }

        [Fact]
        public void ConvertsRulesDirectoriesAndExtensions()
        {
            using (TempFolder t = new TempFolder())
            {
                string old = t.File("sync.eds");
                string db = t.File("settings.db");
                MakeOldDatabase(old, new[]
                {
                    Row("Directories", 1, -1, "uuid:0011" + S), Row("Directories", 2, 1, "share" + S), Row("Directories", 3, 2, "docs" + S),
                    Row("Directories", 4, -1, "" + S + S + "?" + S + "UNC" + S), Row("Directories", 5, 4, "srv" + S), Row("Directories", 6, 5, "backup" + S), Row("Directories", 7, 6, "pc" + S),
                    Row("Rules", 10, 3, 7, 1, 1, 1, 0, 6), Row("Rules", 11, 7, 3, 0, 0, 0, 2, 0),
                    Row("FileExtensions", 10, "*.SDB", 1, 0, 0), Row("FileExtensions", 10, "*.doc", 1, 1, 2), Row("FileExtensions", 11, "*.txt", 0, 0, 0),
                });

                Assert.Equal(0, Programs.Run(Programs.ConvertSCE, "\"" + old + "\" \"" + db + "\""));

                Assert.Equal(new[] { old, db }, File.ReadAllLines(old + "conversion.log"));
                Assert.Equal(new[]
                {
                    "1|-1|uuid:0011" + S + "share" + S + "|1",
                    "2|1|docs" + S + "|1",
                    "3|-1|" + S + S + "?" + S + "UNC" + S + "srv" + S + "backup" + S + "|0",
                    "4|3|pc" + S + "|0",
                }, Query(db, "SELECT Directory_ID, Parent_Directory_ID, DirectoryName, IsSource FROM Directories ORDER BY Directory_ID"));
                Assert.Equal(new[] { "1|2|4|-1|1|1|1|0|6", "2|4|2|-1|0|0|0|2|0" },
                    Query(db, "SELECT Rule_ID, Directory_ID, Destination_ID, User_ID, Include, IncludeSubPaths, Enabled, IncludeAttributes, ExcludeAttributes FROM Rules ORDER BY Rule_ID"));
                Assert.Equal(new[] { "1|*.doc|1|1|2", "1|*.sbd|1|0|0", "2|*.txt|0|0|0" },
                    Query(db, "SELECT Rule_ID, Extension, Include, IncludeAttributes, ExcludeAttributes FROM FileExtensions ORDER BY Rule_ID, Extension"));
            }
        }

        [Fact]
        public void DrivePathsBecomeOneVolumeRoot()
        {
            using (TempFolder t = new TempFolder())
            {
                string old = t.File("sync.eds");
                string db = t.File("settings.db");
                string[] parts = t.Path.Split(new[] { S }, StringSplitOptions.RemoveEmptyEntries);
                List<object[]> rows = new List<object[]> { Row("Directories", 1, -1, S.ToString()) };
                for (int i = 0; i < parts.Length; i++)
                {
                    rows.Add(Row("Directories", i + 2, i + 1, parts[i] + S));
                }
                int last = parts.Length + 1;
                rows.Add(Row("Directories", 100, last, "a" + S));
                rows.Add(Row("Directories", 101, last, "b" + S));
                rows.Add(Row("Rules", 1, 100, 101, 1, 1, 1, 0, 0));
                MakeOldDatabase(old, rows);

                Assert.Equal(0, Programs.Run(Programs.ConvertSCE, "\"" + old + "\" \"" + db + "\""));

                List<string> roots = Query(db, "SELECT DirectoryName FROM Directories WHERE Parent_Directory_ID = -1");
                Assert.Single(roots);
                Assert.Matches("^" + S + S + @"\?" + S + @"Volume\{[0-9a-f-]+\}" + S + "$", roots[0]);
                Assert.Single(Query(db, "SELECT Rule_ID FROM Rules"));
            }
        }

        [Fact]
        public void PathOnARamDiskHasAnEmptyRoot()
        {
            using (TempFolder t = new TempFolder())
            {
                string old = t.File("sync.eds");
                string db = t.File("settings.db");
                // /dev/shm is a tmpfs, which GetDriveType reports as a RAM disk: no volume name.
                MakeOldDatabase(old, new[]
                {
                    Row("Directories", 1, -1, S.ToString()), Row("Directories", 2, 1, "dev" + S), Row("Directories", 3, 2, "shm" + S), Row("Directories", 4, 3, "backup" + S),
                    Row("Directories", 5, -1, "uuid:0011" + S), Row("Directories", 6, 5, "share" + S),
                    Row("Rules", 1, 6, 4, 1, 1, 1, 0, 0),
                });

                Assert.Equal(0, Programs.Run(Programs.ConvertSCE, "\"" + old + "\" \"" + db + "\""));

                Assert.Single(Query(db, "SELECT Rule_ID FROM Rules"));
                Assert.Contains(String.Empty, Query(db, "SELECT DirectoryName FROM Directories WHERE Parent_Directory_ID = -1"));
            }
        }

        [Fact]
        public void MissingOldDatabaseIsLogged()
        {
            using (TempFolder t = new TempFolder())
            {
                string old = t.File("missing.eds");
                string db = t.File("settings.db");

                Assert.Equal(0, Programs.Run(Programs.ConvertSCE, "\"" + old + "\" \"" + db + "\""));

                string[] log = File.ReadAllLines(old + "conversion.log");
                Assert.Equal(old, log[0]);
                Assert.Equal(db, log[1]);
                Assert.Contains("Exception", log[2]);
                Assert.False(File.Exists(db));
            }
        }

        [Fact]
        public void DuplicateRuleKeepsNoRule()
        {
            using (TempFolder t = new TempFolder())
            {
                string old = t.File("sync.eds");
                string db = t.File("settings.db");
                MakeOldDatabase(old, new[]
                {
                    Row("Directories", 1, -1, "uuid:0011" + S), Row("Directories", 2, 1, "share" + S), Row("Directories", 3, 2, "a" + S), Row("Directories", 4, 2, "b" + S),
                    Row("Rules", 1, 3, 4, 1, 1, 1, 0, 0), Row("Rules", 2, 3, 4, 1, 0, 1, 0, 0),
                });

                Assert.Equal(0, Programs.Run(Programs.ConvertSCE, "\"" + old + "\" \"" + db + "\""));

                string log = File.ReadAllText(old + "conversion.log");
                Assert.StartsWith(old + Environment.NewLine + db + Environment.NewLine, log);
                Assert.Contains("constraint", log, StringComparison.OrdinalIgnoreCase);
                Assert.Empty(Query(db, "SELECT Rule_ID FROM Rules"));
                Assert.Empty(Query(db, "SELECT Directory_ID FROM Directories"));
            }
        }
    }
}
