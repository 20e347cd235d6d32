/*
 * Keeps a per-volume SQLite catalog of directories, files and per-file error codes: directories
 * form a tree in which each row points at its parent, with -1 as the parent of top-level entries.
 * Each public method calls Open, prepares the SQL commands it needs on first use, caches them in
 * fields and passes them to a protected overload that does the work, so subclasses can override
 * either layer. Paths are resolved one segment at a time to a directory ID, and -1 means "not
 * found" throughout. Inserts go through a counter that commits the open transaction once
 * MaxTransactionCount is exceeded.
 */
using System;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Reflection;
using System.Security;
using Connection = System.Data.SQLite.SQLiteConnection;
using Command = System.Data.SQLite.SQLiteCommand;
using DataReader = System.Data.SQLite.SQLiteDataReader;
namespace MIVIRIO
{
    [DefaultMember("Item")]
    public abstract partial class ManifestDB : DBFile
    {
        /// <summary>
        /// Counts directory inserts since the last BeginTransaction that actually opened a
        /// transaction; IncrementTransactionCount compares it with MaxTransactionCount.
        /// </summary>
        protected UInt32 _count;
        /// <summary>
        /// Holds the volume string given to InitManifest, exposed through Name.
        /// </summary>
        protected String _name;
        /// <summary>
        /// Prepared commands, each null until the first public method that needs it prepares and
        /// caches it; the same instance is then reused with new parameter values on every call.
        /// </summary>
        protected Command _commandGetDirectories;
        protected Command _commandDirectoryIDSelect;
        protected Command _commandDirectoryInsert;
        protected Command _commandDirectoryDelete;
        protected Command _commandDirectoryIDsSelect;
        protected Command _commandDirectoryFilesDelete;
        protected Command _commandDirectoryPathSelect;
        protected Command _commandDirectoriesSelect;
        protected Command _commandDirectoryFilesSelect;
        protected Command _commandGetFiles;
        protected Command _commandFileDelete;
        protected Command _commandFileIDSelect;
        protected Command _commandFileErrorDelete;
        protected Command _commandFileErrorsDelete;
        protected Command _commandFileErrorInsert;

        /// <summary>
        /// Threshold for IncrementTransactionCount: a commit is triggered once _count goes above
        /// this value.
        /// </summary>
        protected abstract UInt32 MaxTransactionCount { get; }

        /// <summary>
        /// Builds the database file name from the alphanumeric form of the destination. A non-empty
        /// result gets ".db3" appended, for example "abc" becomes "abc.db3"; a null or empty result
        /// is returned unchanged.
        /// </summary>
        protected static String GetManifestFileName(String destination)
        {
            String alnum = Utilities.GetAlnum(destination);
            if (false == String.IsNullOrEmpty(alnum))
                alnum = String.Format("{0}.db3", alnum);
            return alnum;
        }
        /// <summary>
        /// Runs from the constructor. Because it is virtual, an override runs before the derived
        /// class's constructor body, so it must not rely on fields that constructor sets.
        /// </summary>
        protected virtual void InitManifest(String volume)
        {
            _count = 0;
            _name = volume;
            Init(GetManifestFileName(volume));
        }
        /// <summary>
        /// Called after each directory insert. For example, with MaxTransactionCount 1000 the
        /// 1001st insert commits. Nothing here resets _count, so every later insert also calls
        /// CommitTransaction until BeginTransaction resets the counter while no transaction is
        /// open.
        /// </summary>
        protected void IncrementTransactionCount()
        {
            _count++;
            if (_count > MaxTransactionCount)
            {
                CommitTransaction();
            }
        }

        /// <summary>
        /// Lists every directory ID with no filter; GetDirectoryReader hands its reader to the
        /// caller.
        /// </summary>
        protected virtual Command PrepareGetDirectoriesCommand()
        {
            Command command = _connection.CreateCommand();
            command.CommandText = "SELECT [DirectoryID] FROM [Directories]";
            command.Prepare();
            return command;
        }
        /// <summary>
        /// Finds one child directory by stored name under a parent ID; this lookup is the step used
        /// to walk a path one segment at a time.
        /// </summary>
        protected virtual Command PrepareDirectoryIDSelectCommand()
        {
            Command command = _connection.CreateCommand();
            command.CommandText = "SELECT [DirectoryID] FROM [Directories] WHERE [DirectoryName] = @Name AND [ParentDirectoryID] = @ParentID";
            command.Parameters.Add(GetStringParam("@Name"));
            command.Parameters.Add(GetInt64Param("@ParentID"));
            command.Prepare();
            return command;
        }
        /// <summary>
        /// Writing commands, unlike the read-only ones, get base.Transaction assigned at
        /// preparation time and are passed to Add.
        /// </summary>
        protected virtual Command PrepareDirectoryDeleteCommand()
        {
            Command command = _connection.CreateCommand();
            command.Transaction = base.Transaction;
            command.CommandText = "DELETE FROM [Directories] WHERE [DirectoryID] = @ID";
            command.Parameters.Add(GetInt64Param("@ID"));
            command.Prepare();
            Add(command);
            return command;
        }
        /// <summary>
        /// Selects the IDs of the direct children of one directory; DeleteDirectory uses it to
        /// recurse.
        /// </summary>
        protected virtual Command PrepareDirectoryIDsSelectCommand()
        {
            Command command = _connection.CreateCommand();
            command.CommandText = "SELECT [DirectoryID] FROM [Directories] WHERE [ParentDirectoryID] = @ID";
            command.Parameters.Add(GetInt64Param("@ID"));
            command.Prepare();
            return command;
        }
        protected virtual Command PrepareDirectoryFilesDeleteCommand()
        {
            Command command = _connection.CreateCommand();
            command.Transaction = base.Transaction;
            command.CommandText = "DELETE FROM [Files] WHERE [DirectoryID] = @ID";
            command.Parameters.Add(GetInt64Param("@ID"));
            command.Prepare();
            Add(command);
            return command;
        }
        /// <summary>
        /// Selects the parent ID and name of one directory, the single step GetPath repeats up to
        /// the root.
        /// </summary>
        protected virtual Command PrepareDirectoryPathSelectCommand()
        {
            Command command = _connection.CreateCommand();
            command.CommandText = "SELECT [ParentDirectoryID], [DirectoryName] FROM [Directories] WHERE [DirectoryID] = @ID";
            command.Parameters.Add(GetInt64Param("@ID"));
            command.Prepare();
            return command;
        }
        /// <summary>
        /// Selects child directory names only, not IDs; no ORDER BY, so order is whatever SQLite
        /// returns.
        /// </summary>
        protected virtual Command PrepareDirectoriesSelectCommand()
        {
            Command command = _connection.CreateCommand();
            command.CommandText = "SELECT [DirectoryName] FROM [Directories] WHERE [ParentDirectoryID] = @ID";
            command.Parameters.Add(GetInt64Param("@ID"));
            command.Prepare();
            return command;
        }
        /// <summary>
        /// Selects the file names stored under one directory ID.
        /// </summary>
        protected virtual Command PrepareDirectoryFilesSelectCommand()
        {
            Command command = _connection.CreateCommand();
            command.CommandText = "SELECT [FileName] FROM [Files] WHERE [DirectoryID] = @ID";
            command.Parameters.Add(GetInt64Param("@ID"));
            command.Prepare();
            return command;
        }
        /// <summary>
        /// Inserts one directory row; the new row's ID is read afterwards through the identity
        /// command, not returned by this command.
        /// </summary>
        protected virtual Command PrepareDirectoryInsertCommand()
        {
            Command command = _connection.CreateCommand();
            command.Transaction = base.Transaction;
            command.CommandText = "INSERT INTO [Directories] ([ParentDirectoryID], [DirectoryName]) VALUES (@ParentID, @Name)";
            command.Parameters.Add(GetInt64Param("@ParentID"));
            command.Parameters.Add(GetStringParam("@Name"));
            command.Prepare();
            Add(command);
            return command;
        }

        /// <summary>
        /// Resolves a path to the ID of its deepest directory, or -1 if any segment is missing.
        /// Nothing is created; InsertDirectory is the creating variant.
        /// </summary>
        public virtual Int64 GetDirectoryID(String path)
        {
            this.Open();
            if (null == _commandDirectoryIDSelect)
            {
                _commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();
            }
            return GetDirectoryID(_commandDirectoryIDSelect, path);
        }
        /// <summary>
        /// Starts from parent -1 and looks up each token under the ID found for the previous one.
        /// For tokens "a" and "b" it looks for "a"+separator under -1, then "b"+separator under
        /// that row's ID. An empty token list skips the loop and returns -1.
        /// </summary>
        protected virtual Int64 GetDirectoryID(Command commandDirectoryIDSelect, String path)
        {
            String[] tokens = Path.Tokenize(path);

            Int64 ID = -1;
            for (int i = 0; i < tokens.Length; i++)
            {
                // Stored names always end with the separator, so a separator is appended only when
                // the token lacks one; lookups then match names written by InsertDirectory.
                String directoryMarker = (tokens[i].EndsWith(Path.DirectorySeparatorChar.ToString())) ? String.Empty : Path.DirectorySeparatorChar.ToString();
                String token = String.Format("{0}{1}", tokens[i], directoryMarker);
                commandDirectoryIDSelect.Parameters["@Name"].Value = token;
                commandDirectoryIDSelect.Parameters["@ParentID"].Value = ID;
                // ExecuteScalar yields null when no row matches and DBNull for a NULL column;
                // either means the path is not in the catalog.
                Object o = commandDirectoryIDSelect.ExecuteScalar();
                if (null == o || typeof(DBNull) == o.GetType())
                    return -1;
                ID = Convert.ToInt64(o);
            }
            return ID;
        }

        /// <summary>
        /// Resolves the path and creates any missing segments, returning the deepest directory's
        /// ID. It needs the lookup, the insert and the identity command, so all three are prepared
        /// here.
        /// </summary>
        public virtual Int64 InsertDirectory(String path)
        {
            this.Open();
            if (null == _commandDirectoryIDSelect)
            {
                _commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();
            }
            if (null == _commandDirectoryInsert)
            {
                _commandDirectoryInsert = PrepareDirectoryInsertCommand();
            }
            if (null == _commandIdentity)
            {
                _commandIdentity = PrepareIdentityCommand();
            }
            return InsertDirectory(_commandDirectoryIDSelect, _commandDirectoryInsert, _commandIdentity, path);
        }
        /// <summary>
        /// Walks the tokens like GetDirectoryID, but on a miss inserts the segment under the
        /// current parent and continues from the new row's ID, so existing segments are reused and
        /// only the missing tail is added. An empty token list returns -1.
        /// </summary>
        protected virtual Int64 InsertDirectory(Command commandDirectoryIDSelect, Command commandDirectoryInsert, Command commandIdentity, String path)
        {
            Int64 ID = -1;
            String[] tokens = Path.Tokenize(path);

            for (int i = 0; i < tokens.Length; i++)
            {
                String directoryMarker = (tokens[i].EndsWith(Path.DirectorySeparatorChar.ToString())) ? String.Empty : Path.DirectorySeparatorChar.ToString();
                String token = String.Format("{0}{1}", tokens[i], directoryMarker);

                commandDirectoryIDSelect.Parameters["@Name"].Value = token;
                commandDirectoryIDSelect.Parameters["@ParentID"].Value = ID;
                Object o = commandDirectoryIDSelect.ExecuteScalar();
                // Segment already present: take its ID as the parent for the next token and skip
                // the insert.
                if (null != o && typeof(DBNull) != o.GetType())
                {
                    ID = Convert.ToInt64(o);
                    continue;
                }
                commandDirectoryInsert.Parameters["@Name"].Value = token;
                commandDirectoryInsert.Parameters["@ParentID"].Value = ID;
                commandDirectoryInsert.ExecuteNonQuery();
                // The counter is bumped between the insert and the identity query, so a threshold
                // commit can happen before the new ID is read.
                IncrementTransactionCount();
                // The identity result becomes the parent for the next token; if it is null or
                // DBNull, ID keeps its previous value.
                o = commandIdentity.ExecuteScalar();
                if (null != o && typeof(DBNull) != o.GetType())
                    ID = Convert.ToInt64(o);
            }

            return ID;
        }

        /// <summary>
        /// Resolves the path to an ID and deletes that directory with all its descendants and their
        /// file rows. An unknown path does nothing.
        /// </summary>
        public virtual void DeleteDirectory(String path)
        {
            this.Open();
            if (null == _commandDirectoryIDSelect)
            {
                _commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();
            }
            if (null == _commandDirectoryDelete)
            {
                _commandDirectoryDelete = PrepareDirectoryDeleteCommand();
            }
            if (null == _commandDirectoryIDsSelect)
            {
                _commandDirectoryIDsSelect = PrepareDirectoryIDsSelectCommand();
            }
            if (null == _commandDirectoryFilesDelete)
            {
                _commandDirectoryFilesDelete = PrepareDirectoryFilesDeleteCommand();
            }
            DeleteDirectory(_commandDirectoryIDSelect, _commandDirectoryDelete, _commandDirectoryIDsSelect, _commandDirectoryFilesDelete, path);
        }
        /// <summary>
        /// Same recursive delete, starting from a known directory ID instead of a path.
        /// </summary>
        public virtual void DeleteDirectory(Int64 ID)
        {
            this.Open();
            if (null == _commandDirectoryDelete)
            {
                _commandDirectoryDelete = PrepareDirectoryDeleteCommand();
            }
            if (null == _commandDirectoryIDsSelect)
            {
                _commandDirectoryIDsSelect = PrepareDirectoryIDsSelectCommand();
            }
            if (null == _commandDirectoryFilesDelete)
            {
                _commandDirectoryFilesDelete = PrepareDirectoryFilesDeleteCommand();
            }
            DeleteDirectory(_commandDirectoryDelete, _commandDirectoryIDsSelect, _commandDirectoryFilesDelete, ID);
        }
        /// <summary>
        /// Path lookup first, then the ID-based delete; a missing path gives -1, which the next
        /// overload ignores.
        /// </summary>
        protected virtual void DeleteDirectory(Command commandDirectoryIDSelect, Command commandDirectoryDelete, Command commandDirectoryIDsSelect, Command commandDirectoryFilesDelete, String path)
        {
            Int64 ID = GetDirectoryID(commandDirectoryIDSelect, path);
            DeleteDirectory(commandDirectoryDelete, commandDirectoryIDsSelect, commandDirectoryFilesDelete, ID);
        }
        /// <summary>
        /// Depth-first: every child subtree is removed before this directory's file rows and then
        /// its own row, so no directory row is deleted while a child row still names it as parent.
        /// Recursion depth equals the depth of the tree.
        /// </summary>
        protected virtual void DeleteDirectory(Command commandDirectoryDelete, Command commandDirectoryIDsSelect, Command commandDirectoryFilesDelete, Int64 ID)
        {
            if (-1 == ID)
                return;
            // The child IDs are read fully into an array before any delete runs, so the reader is
            // closed before the shared delete commands are reused in the recursion.
            Int64[] IDs = GetDirectoryIDs(commandDirectoryIDsSelect, ID);
            for (int i = 0; i < IDs.Length; i++)
            {
                DeleteDirectory(commandDirectoryDelete, commandDirectoryIDsSelect, commandDirectoryFilesDelete, IDs[i]);
            }
            // File rows go before the directory row. FileErrors rows are not touched by this
            // delete.
            commandDirectoryFilesDelete.Parameters["@ID"].Value = ID;
            commandDirectoryFilesDelete.ExecuteNonQuery();
            commandDirectoryDelete.Parameters["@ID"].Value = ID;
            commandDirectoryDelete.ExecuteNonQuery();
        }
        /// <summary>
        /// Deletes only the file rows directly under the directory at path; subdirectories and
        /// their files stay.
        /// </summary>
        public virtual void DeleteDirectoryFiles(String path)
        {
            this.Open();
            if (null == _commandDirectoryIDSelect)
            {
                _commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();
            }
            if (null == _commandDirectoryFilesDelete)
            {
                _commandDirectoryFilesDelete = PrepareDirectoryFilesDeleteCommand();
            }
            DeleteDirectoryFiles(_commandDirectoryIDSelect, _commandDirectoryFilesDelete, path);
        }
        public virtual void DeleteDirectoryFiles(Int64 ID)
        {
            this.Open();
            if (null == _commandDirectoryFilesDelete)
            {
                _commandDirectoryFilesDelete = PrepareDirectoryFilesDeleteCommand();
            }
            DeleteDirectoryFiles(_commandDirectoryFilesDelete, ID);
        }
        protected virtual void DeleteDirectoryFiles(Command commandDirectoryIDSelect, Command commandDirectoryFilesDelete, String path)
        {
            Int64 ID = GetDirectoryID(commandDirectoryIDSelect, path);
            DeleteDirectoryFiles(commandDirectoryFilesDelete, ID);
        }
        /// <summary>
        /// Shared end point of both DeleteDirectoryFiles entry points; -1 from a failed lookup is a
        /// no-op.
        /// </summary>
        protected virtual void DeleteDirectoryFiles(Command commandDirectoryFilesDelete, Int64 ID)
        {
            if (-1 == ID)
                return;
            commandDirectoryFilesDelete.Parameters["@ID"].Value = ID;
            commandDirectoryFilesDelete.ExecuteNonQuery();
        }

        /// <summary>
        /// Rebuilds the stored path of a directory ID by following parent links up to -1.
        /// </summary>
        public virtual String GetPath(Int64 ID)
        {
            this.Open();
            if (null == _commandDirectoryPathSelect)
            {
                _commandDirectoryPathSelect = PrepareDirectoryPathSelectCommand();
            }
            return GetPath(_commandDirectoryPathSelect, ID);
        }
        /// <summary>
        /// Each step prepends the directory's stored name, which ends with the separator, then
        /// moves to its parent. For a chain with IDs 5 -&gt; 2 -&gt; -1 named "b" and "a", the
        /// result is "a" then "b", each followed by the separator. If any ID along the chain has no
        /// row, the partial result is discarded and String.Empty is returned.
        /// </summary>
        protected virtual String GetPath(Command commandDirectoryPathSelect, Int64 ID)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            DataReader reader = null;
            // Loops until the parent is -1, the value InsertDirectory gives top-level rows; an ID
            // of -1 passed in returns an empty string at once.
            while (-1 != ID)
            {
                commandDirectoryPathSelect.Parameters["@ID"].Value = ID;
                reader = null;
                try
                {
                    // SingleRow because DirectoryID identifies at most one row.
                    reader = commandDirectoryPathSelect.ExecuteReader(System.Data.CommandBehavior.SingleRow);
                    if (false == reader.Read())
                        return String.Empty;
                    ID = reader.GetInt64(0);
                    // Column 0 is read into ID before column 1 is prepended, so the next iteration
                    // queries the parent.
                    builder.Insert(0, reader.GetString(1));
                }
                finally
                {
                    if (null != reader)
                        reader.Close();
                    // The reader is closed and then handed to DisposeOf in the finally block, on
                    // every return path including the early String.Empty.
                    Object disposable = reader;
                    DisposeOf(ref disposable);
                }
            }
            return builder.ToString();
        }

        /// <summary>
        /// Returns the names of the direct subdirectories of path; an unknown path yields an empty
        /// array, never null.
        /// </summary>
        public virtual String[] GetDirectories(String path)
        {
            this.Open();
            if (null == _commandDirectoryIDSelect)
            {
                _commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();
            }
            if (null == _commandDirectoriesSelect)
            {
                _commandDirectoriesSelect = PrepareDirectoriesSelectCommand();
            }
            return GetDirectories(_commandDirectoryIDSelect, _commandDirectoriesSelect, path);
        }
        public virtual String[] GetDirectories(Int64 ID)
        {
            this.Open();
            if (null == _commandDirectoriesSelect)
            {
                _commandDirectoriesSelect = PrepareDirectoriesSelectCommand();
            }
            return GetDirectories(_commandDirectoriesSelect, ID);
        }
        protected virtual String[] GetDirectories(Command commandDirectoryIDSelect, Command commandDirectoriesSelect, String path)
        {
            Int64 ID = GetDirectoryID(commandDirectoryIDSelect, path);
            return GetDirectories(commandDirectoriesSelect, ID);
        }
        /// <summary>
        /// Collects every child name for the ID; -1 skips the query and returns an empty array.
        /// </summary>
        protected virtual String[] GetDirectories(Command commandDirectoriesSelect, Int64 ID)
        {
            List<String> contents = new List<String>();
            if (-1 != ID)
            {
                commandDirectoriesSelect.Parameters["@ID"].Value = ID;
                DataReader reader = null;
                try
                {
                    // The reader is consumed to the end inside try, and the finally block closes
                    // it even if reading throws.
                    reader = commandDirectoriesSelect.ExecuteReader();
                    while (reader.Read())
                    {
                        contents.Add(reader.GetString(0));
                    }
                }
                finally
                {
                    if (null != reader)
                        reader.Close();
                    Object disposable = reader;
                    DisposeOf(ref disposable);
                }
            }
            return contents.ToArray();
        }

        /// <summary>
        /// Returns the IDs of the direct children of path, or an empty array when the path is
        /// unknown.
        /// </summary>
        public virtual Int64[] GetDirectoryIDs(String path)
        {
            this.Open();
            if (null == _commandDirectoryIDSelect)
            {
                _commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();
            }
            if (null == _commandDirectoryIDsSelect)
            {
                _commandDirectoryIDsSelect = PrepareDirectoryIDsSelectCommand();
            }
            return GetDirectoryIDs(_commandDirectoryIDSelect, _commandDirectoryIDsSelect, path);
        }
        public virtual Int64[] GetDirectoryIDs(Int64 ID)
        {
            this.Open();
            if (null == _commandDirectoryIDsSelect)
            {
                _commandDirectoryIDsSelect = PrepareDirectoryIDsSelectCommand();
            }
            return GetDirectoryIDs(_commandDirectoryIDsSelect, ID);
        }
        protected virtual Int64[] GetDirectoryIDs(Command commandDirectoryIDSelect, Command commandDirectoryIDsSelect, String path)
        {
            Int64 ID = GetDirectoryID(commandDirectoryIDSelect, path);
            return GetDirectoryIDs(commandDirectoryIDsSelect, ID);
        }
        /// <summary>
        /// Same pattern as GetDirectories, reading column 0 as Int64 IDs.
        /// </summary>
        protected virtual Int64[] GetDirectoryIDs(Command commandDirectoryIDsSelect, Int64 ID)
        {
            List<Int64> contents = new List<Int64>();
            if (-1 != ID)
            {
                commandDirectoryIDsSelect.Parameters["@ID"].Value = ID;
                DataReader reader = null;
                try
                {
                    reader = commandDirectoryIDsSelect.ExecuteReader();
                    while (reader.Read())
                    {
                        contents.Add(reader.GetInt64(0));
                    }
                }
                finally
                {
                    if (null != reader)
                        reader.Close();
                    Object disposable = reader;
                    DisposeOf(ref disposable);
                }
            }
            return contents.ToArray();
        }

        /// <summary>
        /// Returns the file names stored directly under path; an unknown path gives an empty array.
        /// </summary>
        public virtual String[] GetDirectoryFiles(String path)
        {
            this.Open();
            if (null == _commandDirectoryIDSelect)
            {
                _commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();
            }
            if (null == _commandDirectoryFilesSelect)
            {
                _commandDirectoryFilesSelect = PrepareDirectoryFilesSelectCommand();
            }
            return GetDirectoryFiles(_commandDirectoryIDSelect, _commandDirectoryFilesSelect, path);
        }

        public virtual String[] GetDirectoryFiles(Int64 ID)
        {
            this.Open();
            if (null == _commandDirectoryFilesSelect)
            {
                _commandDirectoryFilesSelect = PrepareDirectoryFilesSelectCommand();
            }
            return GetDirectoryFiles(_commandDirectoryFilesSelect, ID);
        }

        protected virtual String[] GetDirectoryFiles(Command commandDirectoryIDSelect, Command commandDirectoryFilesSelect, String path)
        {
            Int64 ID = GetDirectoryID(commandDirectoryIDSelect, path);
            return GetDirectoryFiles(commandDirectoryFilesSelect, ID);
        }
        /// <summary>
        /// Reads each FileName for the directory; -1 skips the query and returns an empty array.
        /// </summary>
        protected virtual String[] GetDirectoryFiles(Command commandDirectoryFilesSelect, Int64 ID)
        {
            List<String> contents = new List<String>();
            if (-1 != ID)
            {
                commandDirectoryFilesSelect.Parameters["@ID"].Value = ID;
                DataReader reader = null;
                try
                {
                    reader = commandDirectoryFilesSelect.ExecuteReader();
                    while (reader.Read())
                    {
                        contents.Add(reader.GetString(0));
                    }
                }
                finally
                {
                    if (null != reader)
                        reader.Close();
                    Object disposable = reader;
                    DisposeOf(ref disposable);
                }
            }
            return contents.ToArray();
        }

        /// <summary>
        /// Lists every file's name with its directory ID; GetFileReader returns its reader.
        /// </summary>
        protected virtual Command PrepareGetFilesCommand()
        {
            Command command = _connection.CreateCommand();
            command.CommandText = "SELECT [FileName], [DirectoryID] FROM [Files]";
            command.Prepare();
            return command;
        }

        /// <summary>
        /// Deletes exactly one file row by its FileID.
        /// </summary>
        protected virtual Command PrepareFileDeleteCommand()
        {
            Command command = _connection.CreateCommand();
            command.Transaction = base.Transaction;
            command.CommandText = "DELETE FROM [Files] WHERE [FileID] = @ID";
            command.Parameters.Add(GetInt64Param("@ID"));
            command.Prepare();
            Add(command);
            return command;
        }
        /// <summary>
        /// Several rows can share a directory and file name; they are returned sorted by Instance
        /// so the GetFileID overloads can take the first or the last.
        /// </summary>
        protected virtual Command PrepareFileIDSelectCommand()
        {
            Command command = _connection.CreateCommand();
            command.CommandText = "SELECT [FileID] FROM [Files] WHERE [DirectoryID] = @ID AND [FileName] = @FileName ORDER BY [Instance]";
            command.Parameters.Add(GetInt64Param("@ID"));
            command.Parameters.Add(GetStringParam("@FileName"));
            command.Prepare();
            return command;
        }
        /// <summary>
        /// Deletes the error rows whose ID column matches a file ID.
        /// </summary>
        protected virtual Command PrepareFileErrorDeleteCommand()
        {
            Command command = _connection.CreateCommand();
            command.Transaction = base.Transaction;
            command.CommandText = "DELETE FROM [FileErrors] WHERE [ID] = @ID";
            command.Parameters.Add(GetInt64Param("@ID"));
            command.Prepare();
            Add(command);
            return command;
        }
        /// <summary>
        /// Inserts an error row keyed by file ID; ErrorCode is bound as a 32-bit parameter.
        /// </summary>
        protected virtual Command PrepareFileErrorInsertCommand()
        {
            Command command = _connection.CreateCommand();
            command.Transaction = base.Transaction;
            command.CommandText = "INSERT INTO [FileErrors] ([ID], [ErrorCode]) VALUES (@ID, @ErrorCode)";
            command.Parameters.Add(GetInt64Param("@ID"));
            command.Parameters.Add(GetInt32Param("@ErrorCode"));
            command.Prepare();
            Add(command);
            return command;
        }
        /// <summary>
        /// Clears the whole FileErrors table with no filter.
        /// </summary>
        protected virtual Command PrepareFileErrorsDeleteCommand()
        {
            Command command = _connection.CreateCommand();
            command.Transaction = base.Transaction;
            command.CommandText = "DELETE FROM [FileErrors]";
            command.Prepare();
            Add(command);
            return command;
        }

        /// <summary>
        /// Goes through the public GetFileID, which prepares the lookup commands, then the public
        /// DeleteFile(Int64); only the row with the lowest Instance is removed.
        /// </summary>
        public virtual void DeleteFile(String fullpath)
        {
            this.Open();
            Int64 ID = GetFileID(fullpath);
            DeleteFile(ID);
        }

        /// <summary>
        /// Looks up the file within a known directory ID, then deletes that one row; a missing file
        /// resolves to -1 and nothing is deleted.
        /// </summary>
        public virtual void DeleteFile(Int64 DirectoryID, String file)
        {
            this.Open();
            Int64 ID = GetFileID(DirectoryID, file);
            DeleteFile(ID);
        }
        public virtual void DeleteFile(Int64 ID)
        {
            this.Open();
            if (null == _commandFileDelete)
            {
                _commandFileDelete = PrepareFileDeleteCommand();
            }
            DeleteFile(_commandFileDelete, ID);
        }
        protected virtual void DeleteFile(Command commandDirectoryIDSelect, Command commandFileIDSelect, Command commandFileDelete, String fullpath)
        {
            Int64 ID = GetFileID(commandDirectoryIDSelect, commandFileIDSelect, fullpath);
            DeleteFile(commandFileDelete, ID);
        }
        /// <summary>
        /// A -1 ID from a failed lookup makes this a no-op.
        /// </summary>
        protected virtual void DeleteFile(Command commandFileDelete, Int64 ID)
        {
            if (-1 == ID)
                return;
            commandFileDelete.Parameters["@ID"].Value = ID;
            commandFileDelete.ExecuteNonQuery();
        }

        /// <summary>
        /// With oldestVersion false the row with the lowest Instance is returned, with true the row
        /// with the highest; -1 when nothing matches.
        /// </summary>
        public virtual Int64 GetFileID(Int64 DirectoryID, String file, bool oldestVersion)
        {
            this.Open();
            if (null == _commandFileIDSelect)
            {
                _commandFileIDSelect = PrepareFileIDSelectCommand();
            }
            return GetFileID(_commandFileIDSelect, DirectoryID, file, oldestVersion);
        }

        public virtual Int64 GetFileID(String fullpath, bool oldestVersion)
        {
            this.Open();
            if (null == _commandDirectoryIDSelect)
            {
                _commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();
            }
            if (null == _commandFileIDSelect)
            {
                _commandFileIDSelect = PrepareFileIDSelectCommand();
            }
            return GetFileID(_commandDirectoryIDSelect, _commandFileIDSelect, fullpath, oldestVersion);
        }

        public virtual Int64 GetFileID(Int64 DirectoryID, String file)
        {
            this.Open();
            if (null == _commandFileIDSelect)
            {
                _commandFileIDSelect = PrepareFileIDSelectCommand();
            }
            return GetFileID(_commandFileIDSelect, DirectoryID, file);
        }

        public virtual Int64 GetFileID(String fullpath)
        {
            this.Open();
            if (null == _commandDirectoryIDSelect)
            {
                _commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();
            }
            if (null == _commandFileIDSelect)
            {
                _commandFileIDSelect = PrepareFileIDSelectCommand();
            }
            return GetFileID(_commandDirectoryIDSelect, _commandFileIDSelect, fullpath);
        }
        /// <summary>
        /// Splits fullpath into directory and file name, resolves the directory through the segment
        /// lookup, then searches for the file name in that directory.
        /// </summary>
        protected virtual Int64 GetFileID(Command commandDirectoryIDSelect, Command commandFileIDSelect, String fullpath, bool oldestVersion)
        {
            Int64 DirectoryID;
            String file;
            
            // An unknown directory gives -1, and the next overload returns -1 without querying
            // Files.
            String dir = Path.GetDirectoryName(fullpath);
            file = Path.GetFileName(fullpath);
            DirectoryID = GetDirectoryID(commandDirectoryIDSelect, dir);
            return GetFileID(commandFileIDSelect, DirectoryID, file, oldestVersion);
        }
        /// <summary>
        /// Reads rows in ascending Instance order. For Instance values 1, 2 and 3 with IDs 10, 11
        /// and 12, false returns 10 and true reads to the end and returns 12.
        /// </summary>
        protected virtual Int64 GetFileID(Command commandFileIDSelect, Int64 DirectoryID, String file, bool oldestVersion)
        {
            if (-1 == DirectoryID)
                return -1;
            Int64 ID = -1;
            commandFileIDSelect.Parameters["@ID"].Value = DirectoryID;
            commandFileIDSelect.Parameters["@FileName"].Value = file;
            DataReader reader = null;
            try
            {
                // SingleResult limits the command to one result set; several rows may still be
                // read.
                reader = commandFileIDSelect.ExecuteReader(System.Data.CommandBehavior.SingleResult);
                // No row for this name in this directory returns -1; the finally block still
                // closes the reader.
                if (false == reader.Read())
                    return -1;
                ID = reader.GetInt64(0);
                // With false the first row, the lowest Instance, is used and the rest are not
                // read.
                if (false == oldestVersion)
                    return ID;
                // Overwrites ID with each following row, so the value left is the one from the
                // last row.
                while (reader.Read())
                {
                    ID = reader.GetInt64(0);
                }
                return ID;
            }
            finally
            {
                if (null != reader)
                    reader.Close();
                Object disposable = reader;
                DisposeOf(ref disposable);
            }
        }

        /// <summary>
        /// Default lookups pass false, so every caller without the flag gets the lowest-Instance
        /// row.
        /// </summary>
        protected virtual Int64 GetFileID(Command commandDirectoryIDSelect, Command commandFileIDSelect, String fullpath)
        {
            return GetFileID(commandDirectoryIDSelect, commandFileIDSelect, fullpath, false);
        }
        protected virtual Int64 GetFileID(Command commandFileIDSelect, Int64 DirectoryID, String file)
        {
            return GetFileID(commandFileIDSelect, DirectoryID, file, false);
        }

        /// <summary>
        /// Resolves a file name within a directory ID and removes its error rows; a missing file
        /// does nothing.
        /// </summary>
        public virtual void DeleteFileError(Int64 DirectoryID, String file)
        {
            this.Open();
            if (null == _commandFileIDSelect)
            {
                _commandFileIDSelect = PrepareFileIDSelectCommand();
            }
            if (null == _commandFileErrorDelete)
            {
                _commandFileErrorDelete = PrepareFileErrorDeleteCommand();
            }
            DeleteFileError(_commandFileIDSelect, _commandFileErrorDelete, DirectoryID, file);
        }

        public virtual void DeleteFileError(String fullpath)
        {
            this.Open();
            if (null == _commandDirectoryIDSelect)
            {
                _commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();
            }
            if (null == _commandFileIDSelect)
            {
                _commandFileIDSelect = PrepareFileIDSelectCommand();
            }
            if (null == _commandFileErrorDelete)
            {
                _commandFileErrorDelete = PrepareFileErrorDeleteCommand();
            }
            DeleteFileError(_commandDirectoryIDSelect, _commandFileIDSelect, _commandFileErrorDelete, fullpath);
        }

        public virtual void DeleteFileError(Int64 ID)
        {
            this.Open();
            if (null == _commandFileErrorDelete)
            {
                _commandFileErrorDelete = PrepareFileErrorDeleteCommand();
            }
            DeleteFileError(_commandFileErrorDelete, ID);
        }

        protected virtual void DeleteFileError(Command commandDirectoryIDSelect, Command commandFileIDSelect, Command commandFileErrorDelete, String fullpath)
        {
            Int64 ID = GetFileID(commandDirectoryIDSelect, commandFileIDSelect, fullpath);
            DeleteFileError(commandFileErrorDelete, ID);
        }
        /// <summary>
        /// The parameter named fullpath is used as the file name inside DirectoryID, not as a full
        /// path.
        /// </summary>
        protected virtual void DeleteFileError(Command commandFileIDSelect, Command commandFileErrorDelete, Int64 DirectoryID, String fullpath)
        {
            Int64 ID = GetFileID(commandFileIDSelect, DirectoryID, fullpath);
            DeleteFileError(commandFileErrorDelete, ID);
        }
        protected virtual void DeleteFileError(Command commandFileErrorDelete, Int64 ID)
        {
            if (-1 == ID)
                return;
            commandFileErrorDelete.Parameters["@ID"].Value = ID;
            commandFileErrorDelete.ExecuteNonQuery();
        }

        /// <summary>
        /// Resolves the file, then records hrError against its ID; an unknown file records nothing.
        /// </summary>
        public virtual void SetFileError(Int64 DirectoryID, String file, Int64 hrError)
        {
            this.Open();
            if (null == _commandFileIDSelect)
            {
                _commandFileIDSelect = PrepareFileIDSelectCommand();
            }
            if (null == _commandFileErrorInsert)
            {
                _commandFileErrorInsert = PrepareFileErrorInsertCommand();
            }
            SetFileError(_commandFileIDSelect, _commandFileErrorInsert, DirectoryID, file, hrError);
        }

        public virtual void SetFileError(String fullpath, Int64 hrError)
        {
            this.Open();
            if (null == _commandDirectoryIDSelect)
            {
                _commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();
            }
            if (null == _commandFileIDSelect)
            {
                _commandFileIDSelect = PrepareFileIDSelectCommand();
            }
            if (null == _commandFileErrorInsert)
            {
                _commandFileErrorInsert = PrepareFileErrorInsertCommand();
            }
            SetFileError(_commandDirectoryIDSelect, _commandFileIDSelect, _commandFileErrorInsert ,fullpath, hrError);
        }

        /// <summary>
        /// Records an error for a file ID that is already known, without any lookup.
        /// </summary>
        public virtual void SetFileError(Int64 ID, Int64 hrError)
        {
            this.Open();
            if (null == _commandFileErrorInsert)
            {
                _commandFileErrorInsert = PrepareFileErrorInsertCommand();
            }
            SetFileError(_commandFileErrorInsert, ID, hrError);
        }

        protected virtual void SetFileError(Command commandDirectoryIDSelect, Command commandFileIDSelect, Command commandFileErrorInsert, String fullpath, Int64 hrError)
        {
            Int64 ID = GetFileID(commandDirectoryIDSelect, commandFileIDSelect, fullpath);
            SetFileError(commandFileErrorInsert, ID, hrError);
        }
        protected virtual void SetFileError(Command commandFileIDSelect, Command commandFileErrorInsert, Int64 DirectoryID, String fullpath, Int64 hrError)
        {
            Int64 ID = GetFileID(commandFileIDSelect, DirectoryID, fullpath);
            SetFileError(commandFileErrorInsert, ID, hrError);
        }
        /// <summary>
        /// -1 is skipped, so errors are only recorded for files found in the catalog.
        /// </summary>
        protected virtual void SetFileError(Command commandFileErrorInsert, Int64 ID, Int64 hrError)
        {
            if (-1 == ID)
                return;
            commandFileErrorInsert.Parameters["@ID"].Value = ID;
            // hrError is an Int64 stored through a parameter created with GetInt32Param.
            commandFileErrorInsert.Parameters["@ErrorCode"].Value = hrError;
            commandFileErrorInsert.ExecuteNonQuery();
        }

        /// <summary>
        /// Removes every recorded file error at once, for all files.
        /// </summary>
        public virtual void DeleteFileErrors()
        {
            this.Open();
            if (null == _commandFileErrorsDelete)
            {
                _commandFileErrorsDelete = PrepareFileErrorsDeleteCommand();
            }
            DeleteFileErrors(_commandFileErrorsDelete);
        }
        /// <summary>
        /// Runs with no parameters; the command's text has no WHERE clause.
        /// </summary>
        protected virtual void DeleteFileErrors(Command commandFileErrorsDelete)
        {
            commandFileErrorsDelete.ExecuteNonQuery();
        }

        /// <summary>
        /// Initializes from the volume name; if initialization throws, the partly built object is
        /// disposed and the exception still propagates.
        /// </summary>
        public ManifestDB(String name)
        {
            bool success = false;
            try
            {
                // Sets the counter, the name and the database file named by GetManifestFileName.
                InitManifest(name);
                success = true;
            }
            finally
            {
                // base.Dispose is called directly, so this class's Dispose override and
                // ReleaseManifest do not run on this failure path.
                if (false == success)
                    base.Dispose(true);
            }
        }
        /// <summary>
        /// Managed-disposal step for the manifest part; currently it only calls ReleaseManifest.
        /// </summary>
        private void DisposeManifest()
        {
            ReleaseManifest();
        }
        public String Name
        {
            get
            {
                return _name;
            }
        }

        /// <summary>
        /// Starts a transaction only when none is open, so nested calls do not reset _count in the
        /// middle of a batch.
        /// </summary>
        public override void BeginTransaction()
        {
            if (null == _transaction)
            {
                // The counter is reset before the base transaction starts, so
                // IncrementTransactionCount counts only inserts made under it.
                _count = 0;
                base.BeginTransaction();
            }
        }
        /// <summary>
        /// Returns an open reader over all directory IDs; the caller owns it and must close it
        /// before this shared command is executed again.
        /// </summary>
        public virtual System.Data.IDataReader GetDirectoryReader()
        {
            this.Open();
            if (null == _commandGetDirectories)
            {
                _commandGetDirectories = PrepareGetDirectoriesCommand();
            }
            return _commandGetDirectories.ExecuteReader();
        }
        /// <summary>
        /// Returns an open reader over every file row as (FileName, DirectoryID); the caller must
        /// close it.
        /// </summary>
        public virtual System.Data.IDataReader GetFileReader()
        {
            this.Open();
            if (null == _commandGetFiles)
            {
                _commandGetFiles = PrepareGetFilesCommand();
            }
            return _commandGetFiles.ExecuteReader();
        }

        /// <summary>
        /// Marked so that its finally blocks are still entered when a corrupted-state exception
        /// passes through, letting base disposal run.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // Disposing path: manifest release first, then base.Dispose(true) in finally, so the
            // base class is released even if ReleaseManifest throws.
            if (false != disposing)
            {
                try
                {
                    DisposeManifest();
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                // Finalizer path: ReleaseManifest is called directly instead of DisposeManifest,
                // then base.Dispose(false) runs in finally.
                try
                {
                    ReleaseManifest();
                }
                finally
                {
                    base.Dispose(false);
                }
            }
        }
    }
}
