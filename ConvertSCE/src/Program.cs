using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.SqlServerCe;
using System.Data.SQLite;
using System.Runtime.InteropServices;

namespace ConvertSCE
{
    /// <summary>
    /// This is a quick-and-dirty program utility to migrate a SQL Server CE (Sync Toy 1.4) sync.eds database to the SQLite (Sync Toy 2.0) format.
    /// Actually, it's sort of kitchen sink that migrates settings, rules and extensions.
    /// It doesn't migrate delta history (which it probably should) or Hook settings.
    /// </summary>
    internal class Program
    {
        #region Private Nested Data Structures
        private struct rule
        {
            public int ID;
            public long DirectoryID;
            public string Directory;
            public long DestinationID;
            public string Destination;
            public bool Include;
            public bool IncludeSubPaths;
            public bool Enabled;
            public int IncludeAttributes;
            public int ExcludeAttributes;
            public List<ruleExt> Extensions;
        }
        private struct ruleExt
        {
            public string Extension;
            public bool Include;
            public int IncludeAttributes;
            public int ExcludeAttributes;
        }
        #endregion
        #region Private Data Members
        private static SQLiteCommand _getDirectoryIDCommand;
        private static SQLiteParameter _getDirectoryIDNameParam;
        private static SQLiteParameter _getDirectoryIDParentParam;
        private static SQLiteCommand _setDirectoryIDCommand;
        private static SQLiteParameter _setDirectoryIDNameParam;
        private static SQLiteParameter _setDirectoryIDParentParam;
        private static SQLiteParameter _setDirectoryIDIsSourceParam;
        private static SQLiteCommand _selectIdentityCommand;
        #endregion
        #region P/Invoke Support Methods
        [DllImport("kernel32.dll", SetLastError = false)]
        extern static bool GetVolumePathName(
        string lpszFileName,
        [Out] StringBuilder lpszVolumePathName,
        uint cchBufferLength
        );
        /// <summary>
        /// The enum for the values returned by <see cref="GetDriveType">GetDriveType</see>
        /// </summary>
        public enum DriveType : uint
        {
            /// <summary>
            /// Not determined
            /// </summary>
            Unknown = 0,
            /// <summary>
            /// Invalid drive
            /// </summary>
            Error = 1,
            /// <summary>
            /// Removable Drive
            /// </summary>
            Removable = 2,
            /// <summary>
            /// Fixed Drive
            /// </summary>
            Fixed = 3,
            /// <summary>
            /// Network Drive
            /// </summary>
            Remote = 4,
            /// <summary>
            /// CDROM
            /// </summary>
            CDROM = 5,
            /// <summary>
            /// RAM Virtual Drive
            /// </summary>
            RAMDisk = 6
        }

        /// <summary>
        ///  Windows API to check the drive type from "kernel32.dll"
        /// </summary>
        /// <param name="lpRootPathName">An array of null-terminated strings, one for each subdirectory in the path. 
        /// If this parameter is a null pointer, the function uses the root of the current directory. 
        /// If this parameter is a UNC name, it must include a trailing backslash (for example, "\\MyServer\MyShare\").</param>
        /// <returns><see cref="DriveType">DriveType</see> enum </returns>
        [DllImport("kernel32.dll", SetLastError = false)]
        public static extern DriveType GetDriveType([MarshalAs(UnmanagedType.LPStr)] string lpRootPathName);

        [DllImport("kernel32.dll", SetLastError = true)]
        static extern bool GetVolumeNameForVolumeMountPoint(
            string lpszVolumeMountPoint, [Out] StringBuilder lpszVolumeName, uint cchBufferLength);

        #endregion
        #region Private Methods
        /// <summary>
        /// This is the most signficant part of this migration utility, since the schema of the two databases are very different.
        /// </summary>
        /// <param name="path">The path and filename for the new database</param>
        /// <returns>A SQLiteConnetion to the new database.</returns>
        private static SQLiteConnection CreateSettings(string path)
        {
            // Synchronous Full with a Delete journal makes each commit reach the disk before it
            // returns. UTF-16 encoding is set here because it can only be chosen before the
            // database holds any tables.
            SQLiteConnection conn = new SQLiteConnection(String.Format("Data Source = {0}; Default Timeout = 60; Synchronous = Full; Journal Mode = Delete; UseUTF16Encoding = True;", path));
            conn.Open();
            SQLiteCommand cmd = conn.CreateCommand();
            // Directory_ID is AUTOINCREMENT, so keys are never reused. Roots have
            // Parent_Directory_ID -1, which matches no row.
            cmd.CommandText = "CREATE TABLE [Directories] ([Directory_ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Parent_Directory_ID] [bigint] NOT NULL, [DirectoryName] [nvarchar](255) NOT NULL, [IsSource] [bit] NOT NULL)";
            cmd.ExecuteNonQuery();
            // This index matches the (name, parent) lookup that runs for every path segment during
            // migration.
            cmd.CommandText = "CREATE INDEX [Idx_ParentID] ON [Directories] ([Parent_Directory_ID], [DirectoryName])";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "CREATE TABLE [Users] ([User_ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Name] [nvarchar](255) NOT NULL)";
            cmd.ExecuteNonQuery();
            cmd.CommandText = "CREATE UNIQUE INDEX [Idx_UserNames] ON [Users] ([Name])";
            cmd.ExecuteNonQuery();
            // User_ID defaults to -1, and the unique constraint allows only one rule per source,
            // destination and user.
            cmd.CommandText = "CREATE TABLE [Rules] ([Rule_ID] INTEGER PRIMARY KEY AUTOINCREMENT, [Directory_ID] [bigint] NOT NULL, [Destination_ID] [bigint] NOT NULL, [User_ID] [INTEGER] NOT NULL DEFAULT (-1), [Include] [bit] NOT NULL, [IncludeSubPaths] [bit] NOT NULL, [Enabled] [bit] NOT NULL, [IncludeAttributes] [int] NOT NULL, [ExcludeAttributes] [int] NOT NULL, CONSTRAINT [IDX_Rule] UNIQUE ([Directory_ID], [Destination_ID], [User_ID]))";
            cmd.ExecuteNonQuery();
            // The Extension column is declared at 25 characters, but SQLite does not enforce
            // declared lengths.
            cmd.CommandText = "CREATE TABLE [FileExtensions] ([Rule_ID] [int] NOT NULL, [Extension] [nvarchar](25) NOT NULL, [Include] [bit] NOT NULL, [IncludeAttributes] [int] NOT NULL, [ExcludeAttributes] [int] NOT NULL, CONSTRAINT [PK_FileExtensions] PRIMARY KEY ([Rule_ID], [Extension]))";
            cmd.ExecuteNonQuery();
            // Uncommitted reads apply only to tables shared between connections in shared-cache
            // mode.
            cmd.CommandText = "PRAGMA read_uncommitted = ON";
            cmd.ExecuteNonQuery();
            return conn;
        }

        /// <summary>
        /// Returns the part of a path that becomes the top row of the directory tree, always ending
        /// in a separator, or an empty string for null or empty input. Examples: "uuid:abc\x\y"
        /// gives "uuid:abc\x\". "\\?\UNC\srv\share\a" gives "\\?\UNC\srv\share\".
        /// </summary>
        private static string RootFromPath(string value)
        {
            string root = String.Empty;
            if (!String.IsNullOrEmpty(value))
            {
                if (value.StartsWith("uuid:", StringComparison.InvariantCultureIgnoreCase))
                {
                    // The first two non-empty segments form the root, so the path needs at least
                    // two segments here or parts[1] is out of range.
                    string[] parts = value.Split(new char[] { Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
                    root = String.Format(@"{0}{1}{2}{1}", parts[0], Path.DirectorySeparatorChar, parts[1]);
                }
                // UNC paths
                else if (value.StartsWith(String.Format(@"{0}{0}?{0}UNC{0}", Path.DirectorySeparatorChar), StringComparison.InvariantCultureIgnoreCase))
                {
                    String beforeUNC = String.Format(@"{0}{0}?{0}UNC{0}", Path.DirectorySeparatorChar);
                    // Splitting on both the UNC prefix and the separator leaves server and share
                    // as the first two parts, and the prefix is then put back in front.
                    string[] parts = value.Split(new string[] { beforeUNC, Path.DirectorySeparatorChar.ToString() }, StringSplitOptions.RemoveEmptyEntries);
                    root = String.Format(@"{0}{1}{2}{3}{2}", beforeUNC, parts[0], Path.DirectorySeparatorChar, parts[1]);
                }
                else
                {
                    // A drive-letter path is turned into its volume name, but only for removable
                    // and fixed drives. For every other drive type, or when an API call fails,
                    // root stays empty.
                    int pos = value.IndexOf(Path.VolumeSeparatorChar);
                    if (-1 != pos)
                    {
                        StringBuilder pName = new StringBuilder(256);
                        // The buffer holds 256 characters, and the same length is passed to the
                        // API.
                        if (GetVolumePathName(value, pName, 256))
                        {
                            switch (GetDriveType(pName.ToString()))
                            {
                                case DriveType.Removable:
                                case DriveType.Fixed:
                                    // pName is read into a string before this call, which then
                                    // overwrites the same buffer with the volume name.
                                    if (GetVolumeNameForVolumeMountPoint(pName.ToString(), pName, 256))
                                    {
                                        string tmp = pName.ToString();
                                        root = String.Format(@"{0}{1}", tmp, tmp.EndsWith(Path.DirectorySeparatorChar.ToString()) ? String.Empty : Path.DirectorySeparatorChar.ToString());
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // With no volume separator, a path containing '}' is taken to start with a
                        // volume name already, and everything up to and including the '}' becomes
                        // the root.
                        pos = value.IndexOf('}');
                        if (-1 != pos)
                        {
                            string tmp = value.Substring(0, pos + 1);
                            root = String.Format(@"{0}{1}", tmp, tmp.EndsWith(Path.DirectorySeparatorChar.ToString()) ? String.Empty : Path.DirectorySeparatorChar.ToString());
                        }
                        else
                        {
                            string tmp = Directory.GetDirectoryRoot(value);
                            root = String.Format(@"{0}{1}", tmp, tmp.EndsWith(Path.DirectorySeparatorChar.ToString()) ? String.Empty : Path.DirectorySeparatorChar.ToString());
                        }
                    }
                }
            }
            return root;
        }
        /// <summary>
        /// Get the full path given the ID number.  
        /// </summary>
        /// <param name="connection">A SQL Server Connection</param>
        /// <param name="ID">The ID number for the directory</param>
        /// <returns>The full path</returns>
        private static string GetPath(SqlCeConnection connection, long ID)
        {
            StringBuilder path = new StringBuilder();
            using (SqlCeCommand cmd = connection.CreateCommand())
            {
                SqlCeParameter param = cmd.CreateParameter();
                param.DbType = DbType.Int64;
                param.Direction = ParameterDirection.Input;
                param.ParameterName = "@ID";
                // Size is the byte width of an Int64, which is 8.
                param.Size = Marshal.SizeOf(typeof(long));
                cmd.Parameters.Add(param);
                cmd.CommandText = "SELECT [Parent_Directory_ID], [DirectoryName] FROM [Directories] WHERE [Directory_ID] = @ID";
                cmd.Prepare();
                do
                {
                    param.Value = ID;
                    using (SqlCeDataReader reader = cmd.ExecuteReader(CommandBehavior.SingleRow))
                    {
                        if (reader.Read())
                        {
                            ID = reader.GetInt64(0);
                            path.Insert(0, reader.GetString(1));
                        }
                        else
                        {
                            ID = -1;
                        }
                    }
                } while (-1 != ID);
            }
            return path.ToString();
        }
        /// <summary>
        /// Some quick helper methods to create the directory info in the new database
        /// </summary>
        /// <param name="Name">The name of the directory, only</param>
        /// <param name="Parent">The ID number of the parent disectory</param>
        /// <param name="isSource">Whether the directory is the source of a rule</param>
        /// <returns>The ID number for the new directory</returns>
        private static long SetDirectoryID(string Name, long Parent, bool isSource)
        {
            long ID = -1;
            _setDirectoryIDNameParam.Value = Name;
            _setDirectoryIDParentParam.Value = Parent;
            _setDirectoryIDIsSourceParam.Value = isSource;
            _setDirectoryIDCommand.ExecuteNonQuery();
            object obj = _selectIdentityCommand.ExecuteScalar();
            if (null != obj)
            {
                ID = Convert.ToInt64(obj);
            }
            return ID;
        }

        /// <summary>
        /// More payments for duplicated code in the CS SyncToy app
        /// in the classes <see cref="TreeOperations">TreeOperations</see> and <see cref="SyncOperations">SyncOperations</see>
        /// </summary>
        /// <param name="Path">The path to test</param>
        /// <param name="isSource">whether the path is the source of the rule</param>
        /// <returns>The ID number of the directory</returns>
        private static long DirectoryID(string Path, bool isSource)
        {
            long ID = -1;
            string root = RootFromPath(Path);
            // The root is removed and the rest is split into segments. The empty entries created
            // by leading or doubled separators are dropped. An empty root (a drive type other than
            // removable or fixed, or a failed lookup) leaves the whole path to be split.
            string remainder = String.IsNullOrEmpty(root) ? Path : Path.Replace(root, String.Empty);
            StringBuilder work = new StringBuilder(root);
            _getDirectoryIDNameParam.Value = root;
            _getDirectoryIDParentParam.Value = ID;
            object obj = _getDirectoryIDCommand.ExecuteScalar();
            if (null != obj && typeof(DBNull) != obj.GetType())
            {
                ID = Convert.ToInt64(obj);
            }
            else
            {
                // isSource is written only when a row is created. An existing row keeps the flag
                // it was first given.
                ID = SetDirectoryID(root, ID, isSource);
            }
            string[] dirs = remainder.Split(new char[] { System.IO.Path.DirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries);
            int i = 0;
            int max = dirs.Length;
            while (i < max)
            {
                string newDir = String.Format(@"{0}{1}", dirs[i], dirs[i].EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? String.Empty : System.IO.Path.DirectorySeparatorChar.ToString());
                work.Append(newDir);
                _getDirectoryIDNameParam.Value = newDir;
                _getDirectoryIDParentParam.Value = ID;
                obj = _getDirectoryIDCommand.ExecuteScalar();
                if (null != obj)
                {
                    ID = Convert.ToInt64(obj);
                }
                else
                {
                    ID = SetDirectoryID(newDir, ID, isSource);
                }
                i++;
            }
            return ID;
        }
        /// <summary>
        /// Helper method to call <see cref="DirectoryID">DirectoryID</see>, something I found inline in CS SyncToy
        /// </summary>
        /// <param name="path">The path to test</param>
        /// <param name="isSource">Whether the path is the source of a rule</param>
        /// <returns>The ID number of the directory</returns>
        private static long GetDirectoryID(string path, bool isSource)
        {
            return DirectoryID(path, isSource);
        }
        /// <summary>
        /// The second-most significant method in this migration utility, handle moving the extensions for a rule to the new database.
        /// </summary>
        /// <param name="lite">The SQLite connection</param>
        /// <param name="transaction">A SQLite transaction inside of which the new rules were created</param>
        /// <param name="r">The rule</param>
        private static void AddExtensions(SQLiteConnection lite, SQLiteTransaction transaction, rule r)
        {
            SQLiteCommand cmd = lite.CreateCommand();
            cmd.Transaction = transaction;
            cmd.CommandText = "INSERT INTO [FileExtensions] ([Rule_ID], [Extension], [Include], [IncludeAttributes], [ExcludeAttributes]) VALUES (@RuleID, @Extension, @Include, @IncludeAttributes, @ExcludeAttributes)";
            SQLiteParameter param1 = cmd.CreateParameter();
            param1.DbType = DbType.String;
            param1.Direction = ParameterDirection.Input;
            param1.ParameterName = "@RuleID";
            param1.Size = Marshal.SizeOf(typeof(int));
            SQLiteParameter param2 = cmd.CreateParameter();
            param2.DbType = DbType.String;
            param2.Direction = ParameterDirection.Input;
            param2.ParameterName = "@Extension";
            param2.Size = 55;
            SQLiteParameter param3 = cmd.CreateParameter();
            param3.DbType = DbType.Boolean;
            param3.Direction = ParameterDirection.Input;
            param3.ParameterName = "@Include";
            param3.Size = Marshal.SizeOf(typeof(bool));
            SQLiteParameter param4 = cmd.CreateParameter();
            param4.DbType = DbType.Int32;
            param4.Direction = ParameterDirection.Input;
            param4.ParameterName = "@IncludeAttributes";
            param4.Size = Marshal.SizeOf(typeof(int));
            SQLiteParameter param5 = cmd.CreateParameter();
            param5.DbType = DbType.Int32;
            param5.Direction = ParameterDirection.Input;
            param5.ParameterName = "@ExcludeAttributes";
            param5.Size = Marshal.SizeOf(typeof(int));
            cmd.Parameters.Add(param1);
            cmd.Parameters.Add(param2);
            cmd.Parameters.Add(param3);
            cmd.Parameters.Add(param4);
            cmd.Parameters.Add(param5);
            // The FileExtensions primary key is (Rule_ID, Extension), so a rule with the same
            // extension twice makes the second insert throw and the whole migration fails.
            foreach (ruleExt r2 in r.Extensions)
            {
                param1.Value = r.ID;
                param2.Value = r2.Extension;
                param3.Value = r2.Include;
                param4.Value = r2.IncludeAttributes;
                param5.Value = r2.ExcludeAttributes;
                cmd.ExecuteNonQuery();
            }
        }
        /// <summary>
        /// This took me quite some time to fiugre out, since I wasn't very familiar with
        /// the schemas or the Directory operations in CS SyncToy
        /// </summary>
        /// <param name="lite">The SQLite connection</param>
        /// <param name="transaction">The transaction inside of which to create the rule.</param>
        /// <param name="r">The rule</param>
        private static void AddRule(SQLiteConnection lite, SQLiteTransaction transaction, rule r)
        {
            // The source is resolved before the destination, so a directory shared by both keeps
            // the IsSource value from whichever call creates its row first.
            long SourceID = GetDirectoryID(r.Directory, true);
            long DestinationID = GetDirectoryID(r.Destination, false);
            SQLiteCommand cmd = lite.CreateCommand();
            cmd.Transaction = transaction;
            cmd.CommandText = "INSERT INTO [Rules] ([Directory_ID], [Destination_ID], [Include], [IncludeSubPaths], [Enabled], [IncludeAttributes], [ExcludeAttributes], [User_ID]) VALUES (@SourceID, @DestinationID, @Include, @IncludeSubPaths, @Enabled, @IncludeAttributes, @ExcludeAttributes, @UserID)";
            cmd.Parameters.AddWithValue("@SourceID", SourceID);
            cmd.Parameters.AddWithValue("@DestinationID", DestinationID);
            cmd.Parameters.AddWithValue("@Include", r.Include);
            cmd.Parameters.AddWithValue("@IncludeSubPaths", r.IncludeSubPaths);
            cmd.Parameters.AddWithValue("@Enabled", r.Enabled);
            cmd.Parameters.AddWithValue("@IncludeAttributes", r.IncludeAttributes);
            cmd.Parameters.AddWithValue("@ExcludeAttributes", r.ExcludeAttributes);
            // Every migrated rule gets User_ID -1, the column default. Because of the unique
            // constraint on (Directory_ID, Destination_ID, User_ID), two old rules with the same
            // source and destination paths make this insert throw.
            cmd.Parameters.AddWithValue("@UserID", -1);
            cmd.ExecuteNonQuery();
            object obj = _selectIdentityCommand.ExecuteScalar();
            if (null != obj)
            {
                // r is a struct passed by value, so this new SQLite Rule_ID changes only this
                // copy. AddExtensions must get this copy so the extensions point at the new rule
                // rather than the old SQL Server CE Rule_ID.
                r.ID = Convert.ToInt32(obj);
                AddExtensions(lite, transaction, r);
            }
        }
        /// <summary>
        /// The most significant method in this migration utility, handle getting the rules from the SQL Server CE database and writing them to SQLite
        /// </summary>
        /// <param name="ce">A SQL Server CE connection</param>
        /// <param name="lite">A SQLite connection</param>
        private static void MigrateRules(SqlCeConnection ce, SQLiteConnection lite)
        {
            _getDirectoryIDCommand = lite.CreateCommand();
            _getDirectoryIDNameParam = _getDirectoryIDCommand.CreateParameter();
            _getDirectoryIDNameParam.DbType = DbType.String;
            _getDirectoryIDNameParam.Direction = ParameterDirection.Input;
            _getDirectoryIDNameParam.ParameterName = "@Name";
            _getDirectoryIDNameParam.Size = 255;
            _getDirectoryIDParentParam = _getDirectoryIDCommand.CreateParameter();
            _getDirectoryIDParentParam.DbType = DbType.Int64;
            _getDirectoryIDParentParam.Direction = ParameterDirection.Input;
            _getDirectoryIDParentParam.ParameterName = "@Parent";
            _getDirectoryIDParentParam.Size = Marshal.SizeOf(typeof(long));
            _getDirectoryIDCommand.Parameters.Add(_getDirectoryIDNameParam);
            _getDirectoryIDCommand.Parameters.Add(_getDirectoryIDParentParam);
            _getDirectoryIDCommand.CommandText = "SELECT [Directory_ID] FROM [Directories] WHERE [DirectoryName] = @Name AND [Parent_Directory_ID] = @Parent";
            // The same prepared lookup runs for every path segment, with only the parameter values
            // changed.
            _getDirectoryIDCommand.Prepare();
            _setDirectoryIDCommand = lite.CreateCommand();
            // All rule, extension and new directory inserts share this one transaction and are
            // committed together at the end. If any rule throws, the exception leaves before the
            // commit and none of the migrated rows are kept.
            SQLiteTransaction tx = lite.BeginTransaction();
            _setDirectoryIDCommand.Transaction = tx;
            _setDirectoryIDNameParam = _setDirectoryIDCommand.CreateParameter();
            _setDirectoryIDNameParam.DbType = DbType.String;
            _setDirectoryIDNameParam.Direction = ParameterDirection.Input;
            _setDirectoryIDNameParam.ParameterName = "@Name";
            _setDirectoryIDNameParam.Size = 255;
            _setDirectoryIDParentParam = _setDirectoryIDCommand.CreateParameter();
            _setDirectoryIDParentParam.DbType = DbType.Int64;
            _setDirectoryIDParentParam.Direction = ParameterDirection.Input;
            _setDirectoryIDParentParam.ParameterName = "@Parent";
            _setDirectoryIDParentParam.Size = Marshal.SizeOf(typeof(long));
            _setDirectoryIDIsSourceParam = _setDirectoryIDCommand.CreateParameter();
            _setDirectoryIDIsSourceParam.DbType = DbType.Boolean;
            _setDirectoryIDIsSourceParam.Direction = ParameterDirection.Input;
            _setDirectoryIDIsSourceParam.ParameterName = "@IsSource";
            _setDirectoryIDIsSourceParam.Size = Marshal.SizeOf(typeof(bool));
            _setDirectoryIDCommand.Parameters.Add(_setDirectoryIDNameParam);
            _setDirectoryIDCommand.Parameters.Add(_setDirectoryIDParentParam);
            _setDirectoryIDCommand.Parameters.Add(_setDirectoryIDIsSourceParam);
            _setDirectoryIDCommand.CommandText = "INSERT INTO [Directories] ([DirectoryName], [Parent_Directory_ID], [IsSource]) VALUES (@Name, @Parent, @IsSource)";
            _setDirectoryIDCommand.Prepare();
            _selectIdentityCommand = lite.CreateCommand();
            // last_insert_rowid() is per connection and reports the most recent insert. It must
            // run straight after the insert whose key it reads, with no other insert on this
            // connection in between.
            _selectIdentityCommand.CommandText = "SELECT last_insert_rowid()";
            _selectIdentityCommand.Prepare();
            SqlCeCommand cmd = ce.CreateCommand();
            cmd.CommandText = "SELECT Rule_ID, Directory_ID, Destination_ID, Include, IncludeSubPaths, Enabled, IncludeAttributes, ExcludeAttributes FROM Rules ORDER BY Rule_ID";
            List<rule> list = new List<rule>();
            // All rules are read and the reader is closed before any further query, because the
            // same command is then reused for the extension lookups.
            using (SqlCeDataReader reader = cmd.ExecuteReader())
            {
                while (reader.Read())
                {
                    rule r = new rule();
                    r.ID = reader.GetInt32(0);
                    r.DirectoryID = reader.GetInt64(1);
                    r.DestinationID = reader.GetInt64(2);
                    r.Include = reader.GetBoolean(3);
                    r.IncludeSubPaths = reader.GetBoolean(4);
                    r.Enabled = reader.GetBoolean(5);
                    r.IncludeAttributes = reader.GetInt32(6);
                    r.ExcludeAttributes = reader.GetInt32(7);
                    list.Add(r);
                }
            }
            int max = list.Count;
            for (int i = 0; i < max; i++)
            {
                // This is a copy of the list entry. The paths and extensions filled in here reach
                // AddRule only through this copy, and the list itself is left unchanged.
                rule r = list[i];
                r.Directory = GetPath(ce, r.DirectoryID);
                r.Destination = GetPath(ce, r.DestinationID);
                r.Extensions = new List<ruleExt>();
                cmd.CommandText = "SELECT Extension, Include, IncludeAttributes, ExcludeAttributes FROM FileExtensions WHERE Rule_ID = @ID";
                // The command still holds the parameters from the previous rule, so they are
                // cleared before @ID is added again.
                cmd.Parameters.Clear();
                cmd.Parameters.AddWithValue("@ID", r.ID);
                using (SqlCeDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        ruleExt s = new ruleExt();
                        s.Extension = reader.GetString(0);
                        s.Include = reader.GetBoolean(1);
                        s.IncludeAttributes = reader.GetInt32(2);
                        s.ExcludeAttributes = reader.GetInt32(3);
                        // The comparison ignores case, so "*.SDB" is rewritten to "*.sbd" as well.
                        if (s.Extension.Equals("*.sdb", StringComparison.InvariantCultureIgnoreCase))
                        {
                            // The default extension for SQLite is *.sbd not *.sdb, 
                            // so correct SyncToy 1.4, which replaced all *.sbd with *.sdb
                            s.Extension = "*.sbd";
                        }
                        r.Extensions.Add(s);
                    }
                }
                AddRule(lite, tx, r);
            }
            tx.Commit();
        }
        #endregion
        #region Public Entry Point Trivial main - handles errors from all nested calls
        /// <summary>
        /// Trivial main - handles errors from all nested calls, and there are basically no
        /// output.
        /// </summary>
        /// <param name="args">Two command line argument, first the .eds file and second the .db file.</param>
        static void Main(string[] args)
        {
            // The log name is the first argument with "conversion.log" appended, so
            // "C:\data\sync.eds" gives "C:\data\sync.edsconversion.log". It is written before any
            // database work so the arguments are recorded even if opening fails.
            using (StreamWriter o = File.CreateText(String.Format("{0}conversion.log", args[0])))
            {
                o.WriteLine(args[0]);
                o.WriteLine(args[1]);
                o.Close();
            }
            try
            {
                using (SqlCeConnection ce = new SqlCeConnection(String.Format("Data Source = {0};", args[0])))
                {
                    ce.Open();
                    using (SQLiteConnection lite = CreateSettings(args[1]))
                    {
                        MigrateRules(ce, lite);
                        lite.Close();
                    }
                }
            }
            catch (Exception x)
            {
                try
                {
                    // This recreates the same log file, so on failure it holds the two arguments
                    // followed by the exception text. Any error while writing it is swallowed, so
                    // the program always exits quietly.
                    using (StreamWriter o = File.CreateText(String.Format("{0}conversion.log", args[0])))
                    {
                        o.WriteLine(args[0]);
                        o.WriteLine(args[1]);
                        o.Write(x.ToString());
                        o.Close();
                    }
                }
                catch
                {
                }
            }
            finally
            {
            }
        }
        #endregion
    }
}
