/*
 * Records in a SQLite manifest which source files were copied to which backup destination, which
 * failed or needed a shadow copy, and per-user byte and file statistics by category. Directories
 * are stored one row per path level, each linked to its parent, and files are keyed by directory
 * ID and name. The backup methods follow one sequence: Open, GetSourceID to cache the source
 * folder and root IDs in the _last* fields, then GetFileID or InsertFile, then
 * GetDestinationRootID. After that comes an INSERT OR IGNORE, with an UPDATE when nothing was
 * inserted. Commands are prepared on first use and then reused; the prepared write commands take
 * base.Transaction and are passed to base.Add. The restore methods return counts, flags and open
 * readers, which GetBackupItem turns into BackupItem objects.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Data.SQLite;
using System.Globalization;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Text;
using BrateTix;
using MIVIRIO;
using WDUtilities;

public partial class BackupManifest : ManifestDB
{
    /// <summary>
    /// Value of the TransactionCount application setting, read once in the constructor and exposed
    /// only through MaxTransactionCount.
    /// </summary>
    protected	uint						_transactionCount;
    /// <summary>
    /// Rule matcher for statistics, created on the first SetFileStatistics call and null until
    /// then.
    /// </summary>
    protected	BackupRulesManager			_rules;

    /// <summary>
    /// Each command field below stays null until the first method that needs it prepares it. From
    /// then on the same command is reused, with new parameter values set on every call.
    /// </summary>
    protected	SQLiteCommand				_commandDirectorySelect;
    protected	SQLiteCommand				_commandDirectoryUpdate;

    protected	SQLiteCommand				_commandFileInsert;
    protected	SQLiteCommand				_commandFileUpdate;
    protected	SQLiteCommand				_commandFileSelect;

    protected	SQLiteCommand				_commandFileDestinationInsert;
    protected	SQLiteCommand				_commandFileDestinationUpdate;
    protected	SQLiteCommand				_commandFileDestinationDelete;

    protected	SQLiteCommand				_commandErrorInsert;
    protected	SQLiteCommand				_commandErrorUpdate;

    protected	SQLiteCommand				_commandShadowCopyInsert;

    protected	SQLiteCommand				_commandClearFileRetry;
	
	protected	SQLiteCommand				_commandClearFileFolderTally;

    /// <summary>
    /// Cache of the most recent source folder, source root, destination root and file, with their
    /// row IDs; -1 means not yet looked up. GetSourceID and GetDestinationRootID refresh these only
    /// when the path changes, compared case-insensitively. A run of calls for files in one folder
    /// on one destination therefore costs a single directory lookup.
    /// </summary>
    protected	string						_lastRoot;
    protected	string						_lastPath;
    protected	string						_lastDestination;
    protected	string						_lastFile;
    protected	long						_lastRootID;
    protected	long						_lastPathID;
    protected	long						_lastDestinationID;
    protected	long						_lastFileID;

    protected	SQLiteCommand				_commandInsertUser;
    protected	SQLiteCommand				_commandSelectUser;

    protected	SQLiteCommand				_commandSetTallied;
    protected	SQLiteCommand				_commandGetTallied;

    protected	SQLiteCommand				_commandSelectFileOnDestination;

    protected	SQLiteCommand				_commandSelectBackupCounts;

    protected	SQLiteCommand				_commandInsertFileFolderTotals;
    protected	SQLiteCommand				_commandUpdateFileFolderTotals;
    protected	SQLiteCommand				_commandSelectFileFolderTotals;
	
	protected	SQLiteCommand				_commandInsertFileFolderTallyTotals;
    protected	SQLiteCommand				_commandUpdateFileFolderTallyTotals;
    protected	SQLiteCommand				_commandSelectFileFolderTallyTotals;
	
    protected	SQLiteCommand				_commandInsertDocumentTotals;
    protected	SQLiteCommand				_commandUpdateDocumentTotals;
    protected	SQLiteCommand				_commandSelectDocumentTotals;
	
    protected	SQLiteCommand				_commandInsertMailTotals;
    protected	SQLiteCommand				_commandUpdateMailTotals;
    protected	SQLiteCommand				_commandSelectMailTotals;

    protected	SQLiteCommand				_commandInsertMovieTotals;
    protected	SQLiteCommand				_commandUpdateMovieTotals;
    protected	SQLiteCommand				_commandSelectMovieTotals;

    protected	SQLiteCommand				_commandInsertMusicTotals;
    protected	SQLiteCommand				_commandUpdateMusicTotals;
    protected	SQLiteCommand				_commandSelectMusicTotals;

    protected	SQLiteCommand				_commandInsertOtherTotals;
    protected	SQLiteCommand				_commandUpdateOtherTotals;
    protected	SQLiteCommand				_commandSelectOtherTotals;

    protected	SQLiteCommand				_commandInsertPictureTotals;
    protected	SQLiteCommand				_commandUpdatePictureTotals;
    protected	SQLiteCommand				_commandSelectPictureTotals;
    protected	SQLiteCommand				_commandSelectErrorTotals;

    /// <summary>
    /// Maps a user name to its UserID using the default case-sensitive string comparer. Only
    /// lookups that found a row are stored, so a failed lookup is retried on the next call.
    /// </summary>
    protected	Dictionary<string, long>	_userids;

    protected	SQLiteCommand				_commandGetLastBackedUpFiles;
    protected	SQLiteCommand				_commandGetErrorFiles;
    protected	SQLiteCommand				_commandGetShadowCopyFilesAll;
    protected	SQLiteCommand				_commandGetShadowCopyFiles;
    protected	SQLiteCommand				_commandGetFileModifiedforDestination;
    /// <summary>
    /// Hands the configured TransactionCount value to ManifestDB. When the setting is absent, the
    /// constructor leaves it at 0.
    /// </summary>
    protected override uint						MaxTransactionCount
	{
		get
		{
			return(_transactionCount);
		}
	}

    /// <summary>
    /// Builds a new database by running the script stored as resource 105 of type SCRIPT in this
    /// module. The command is disposed and the connection closed afterwards whether or not the
    /// script succeeds.
    /// </summary>
    protected	override void						Create()
    {
		SQLiteCommand	command = null;

        _connection = new SQLiteConnection(base.ConnectionString);

		try
		{
			_connection.Open();

			// GetType() gives the runtime type, so the handle is that of the module declaring the
			// actual class, and the script resource is looked up in that module.
			IntPtr moduleHandle = Marshal.GetHINSTANCE(GetType().Module);
			command = CreateCommand(moduleHandle, 105, "SCRIPT");
			command.ExecuteNonQuery();
		}
		finally
		{
			if (null != command)
				command.Dispose();
			_connection.Close();
		}
    }
    /// <summary>
    /// A read-only lookup. Unlike the write commands, it is neither given base.Transaction nor
    /// passed to base.Add.
    /// </summary>
    protected	SQLiteCommand			PrepareDirectorySelectCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.CommandText = "SELECT [DirectoryID], [DirectoryName] FROM [Directories] WHERE [DirectoryID] = @ID";
        command.Parameters.Add(DBFile.GetInt64Param("@ID"));
        command.Prepare();
        return command;
    }
    /// <summary>
    /// base.Transaction is captured when the command is prepared. The command keeps that
    /// transaction object for every later execution.
    /// </summary>
    protected	SQLiteCommand			PrepareDirectoryUpdateCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = "UPDATE [Directories] SET [DirectoryName] = @Name WHERE [DirectoryID] = @ID";
        command.Parameters.Add(DBFile.GetInt64Param("@ID"));
        command.Parameters.Add(DBFile.GetStringParam("@Name"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    /// <summary>
    /// Refreshes _lastPathID and _lastRootID for a source folder, creating missing directory rows,
    /// so the backup methods can use the cached IDs right after calling it.
    /// </summary>
    protected	virtual void			GetSourceID(string source)
    {
		string[]			tokens;
		
        // On the first call _lastPath is null, which never compares equal to a non-null source, so
        // the lookup always runs once.
        if (String.Compare(_lastPath, source, true) != 0)
        {
			// The cached file ID belongs to the previous folder. Resetting it to -1 makes the
			// GetFileID override query again for this folder.
			_lastFileID = -1;
            _lastPathID = GetDirectoryID(source);

            if (-1 == _lastPathID)
            {
                _lastPathID = InsertDirectory(source);
            }

            _lastPath = source;

			// The first token is taken as the source root and cached separately. _lastRootID later
			// serves as a statistics target, so counts can be read per source root.
			tokens = Path.Tokenize(source);

            if (String.Compare(_lastRoot, tokens[0], true) != 0)
            {
                _lastRootID = GetDirectoryID(tokens[0]);

                if (-1 == _lastRootID)
                {
                    _lastRootID = InsertDirectory(tokens[0]);
                }

                _lastRoot = tokens[0];
            }
        }
    }
    /// <summary>
    /// Only the root of a destination is recorded, so two destination paths with the same root
    /// share one _lastDestinationID. Every per-destination row in this class is keyed by that root.
    /// </summary>
    protected	virtual void			GetDestinationRootID(string destination)
    {
		destination = Path.GetPathRoot(destination);

        if (String.Compare(_lastDestination, destination, true) != 0)
        {
            _lastDestinationID = GetDirectoryID(destination);

            if (-1 == _lastDestinationID)
            {
                _lastDestinationID = InsertDirectory(destination);
            }

            _lastDestination = destination;
        }
    }
public override long				GetDirectoryID(string path)
{
	return(base.GetDirectoryID(path));
}
protected	override long				GetDirectoryID(SQLiteCommand commandDirectoryIDSelect, string path)
{
	return(base.GetDirectoryID(commandDirectoryIDSelect, path));
}

    /// <summary>
    /// Walks the path one level at a time and returns the ID of its deepest directory, inserting
    /// each level that has no row. Levels are matched by name and parent, starting from ParentID -1
    /// at the top. For example, if Tokenize yields "C:\" and "Data" and the separator is '\', the
    /// first lookup is ("C:\", -1). The second is ("Data\", ID of C:\). An empty token array
    /// returns -1.
    /// </summary>
    protected	long					InsertDirectory(SQLiteCommand commandDirectoryIDSelect, SQLiteCommand commandDirectoryInsert, SQLiteCommand commandDirectoryUpdate, SQLiteCommand commandIdentity, string path)
    {
		long					result = -1;
        object					value;
		int						i;
		long					ParentID;
		string[]				tokens = null;
		BackupItem				item;
		string					token;

		item = null;
		ParentID = -1;

		tokens = Path.Tokenize(path);

		// ParentID carries the ID of the level just resolved into the lookup for the next token.
		// That is how each row ends up linked to its parent.
		for(i = 0; i < tokens.Length; i++)
		{
			string		separator;

            // Stored directory names always end in the separator. A token that already ends with
            // it, such as a root, is used as is, and any other token gets one appended.
            if (tokens[i].EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.CurrentCulture))
            {
                separator = String.Empty;
            }
            else
            {
                separator = Path.DirectorySeparatorChar.ToString();
            }

            token = String.Format("{0}{1}", tokens[i], separator);
			
			commandDirectoryIDSelect.Parameters["@Name"].Value = token;
			commandDirectoryIDSelect.Parameters["@ParentID"].Value = ParentID;
            value = commandDirectoryIDSelect.ExecuteScalar();

			// Directory exists, get ID
            if (null != value && typeof (DBNull) != value.GetType())
			{
				ParentID = Convert.ToInt64(value);

				// Update
				if (null != commandDirectoryUpdate)
				{
					item = new BackupItem();
					item.path = path;

					UpdateDirectory(commandDirectoryIDSelect, commandDirectoryUpdate, item);
				}
            }
			// Doesn't exist, insert and get the new ID
			else
			{
				commandDirectoryInsert.Parameters["@Name"].Value = token;
				commandDirectoryInsert.Parameters["@ParentID"].Value = ParentID;
				commandDirectoryInsert.ExecuteNonQuery();
				// Only an actual insert counts toward the transaction.
				IncrementTransactionCount();

                // The identity query runs right after the insert on the same connection to fetch
                // the new row's ID. If it returns nothing, ParentID keeps the parent's ID.
                value = commandIdentity.ExecuteScalar();

                if (null != value && typeof(DBNull) != value.GetType())
				{
					ParentID = Convert.ToInt64(value);
				}
			}
		}

		result = ParentID;

		return(result);
    }
/// <summary>
/// Resolves the path to an ID, then reads the row. Both commands are prepared here on first use and
/// shared with the other directory methods.
/// </summary>
public				BackupItem				GetDirectory(string path)
{
	if (null == _commandDirectoryIDSelect)
		_commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();

	if (null == _commandDirectorySelect)
		_commandDirectorySelect = PrepareDirectorySelectCommand();

	return(GetDirectory(_commandDirectoryIDSelect, _commandDirectorySelect, path));
}
/// <summary>
/// Reads a directory by row ID. An ID of -1 yields null without querying.
/// </summary>
public				BackupItem				GetDirectory(long ID)
{
	if (null == _commandDirectorySelect)
		_commandDirectorySelect = PrepareDirectorySelectCommand();

	return(GetDirectory(_commandDirectorySelect, ID));
}

/// <summary>
/// Reads one row shaped (DirectoryID, ...) and rebuilds the full path from the ID. Returns null
/// when there is no row, and also when the read throws, since the exception is caught and dropped.
/// </summary>
public				BackupItem				GetDirectory(IDataReader reader)
{
	BackupItem						result = null;
	BackupItem						item;
	long							directoryID;

	if (null == reader)
		result = null;
	else
	{
		item = null;

		try
		{
			if (reader.Read())
			{
				item = new BackupItem();

				// Only column 0 is read. The path is rebuilt from the ID through GetPath, so the
				// DirectoryName column returned by the select is not used here.
				directoryID = reader.GetInt64(0);
				item.path = GetPath(directoryID);
				// For a folder, fullPath is the same as path. GetFile instead combines the path
				// with a file name.
				item.fullPath = item.path;
				item.root = Path.GetPathRoot(item.path);
				item.isFolder = true;
			}
		}
		catch (Exception)
		{
		}

		result = item;
	}
	
	return(result);
}

    /// <summary>
    /// A failed lookup gives -1, which GetDirectory(command, ID) turns into null.
    /// </summary>
    protected	BackupItem				GetDirectory(SQLiteCommand commandDirectoryIDSelect, SQLiteCommand commandDirectorySelect, string path)
    {
        long					DirectoryID = GetDirectoryID(commandDirectoryIDSelect, path);

        return GetDirectory(commandDirectorySelect, DirectoryID);
    }
    protected	BackupItem				GetDirectory(SQLiteCommand commandDirectorySelect, long ID)
    {
        SQLiteDataReader		reader;
        BackupItem				item = null;

        reader = null;

		// -1 is the not-found marker that the lookups return. Skipping the query for it returns
		// null.
		if (-1 != ID)
		{
			commandDirectorySelect.Parameters["@ID"].Value = ID;

			try
			{
				// SingleRow matches the single read in GetDirectory(IDataReader), which consumes
				// at most one row.
				reader = commandDirectorySelect.ExecuteReader(CommandBehavior.SingleRow);

				item = GetDirectory(reader);
			}
			finally
			{
                // The finally block closes and releases the reader even when ExecuteReader or the
                // row read throws. When ExecuteReader throws, reader stays null and both steps
                // receive or skip null.
                if (null != reader)
				{
					reader.Close();
				}

				object		disposable = reader;
				DisposeOf(ref disposable);
			}
		}

        return(item);
    }


    /// <summary>
    /// Public entry that prepares the shared ID lookup and the update command on first use.
    /// </summary>
    public void			UpdateDirectory(BackupItem item)
    {
        if (null == _commandDirectoryIDSelect)
			_commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();

        if (null == _commandDirectoryUpdate)
			_commandDirectoryUpdate = PrepareDirectoryUpdateCommand();

        UpdateDirectory(_commandDirectoryIDSelect, _commandDirectoryUpdate, item);
    }

    /// <summary>
    /// Rewrites a directory's stored name from the last component of item.path. Nothing happens
    /// when the path has no row.
    /// </summary>
    protected void		UpdateDirectory(SQLiteCommand commandDirectoryIDSelect, SQLiteCommand commandDirectoryUpdate, BackupItem item)
    {
        string					name = null;
        long					DirectoryID;

        DirectoryID = GetDirectoryID(commandDirectoryIDSelect, item.path);

        if (-1 != DirectoryID)
        {
            name = Path.GetFileName(item.path);

            // Appending the separator keeps the name in the same form InsertDirectory stores, so
            // later lookups by name still match. For example, "Data" becomes "Data\" when the
            // separator is '\'.
            if (!name.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.CurrentCulture))
            {
                name = String.Concat(name, Path.DirectorySeparatorChar);
            }

            commandDirectoryUpdate.Parameters["@ID"].Value = DirectoryID;
            commandDirectoryUpdate.Parameters["@Name"].Value = name;
            commandDirectoryUpdate.ExecuteNonQuery();
			IncrementTransactionCount();
        }

    }
/// <summary>
/// File IDs are unique per pair of directory ID and file name. This is the lookup behind GetFileID.
/// </summary>
protected override SQLiteCommand				PrepareFileIDSelectCommand()
{
	SQLiteCommand command = _connection.CreateCommand();
	command.CommandText = "SELECT [FileID] FROM [Files] WHERE [DirectoryID] = @ID AND [FileName] = @FileName";
	command.Parameters.Add(DBFile.GetInt64Param("@ID"));
	command.Parameters.Add(DBFile.GetStringParam("@FileName"));
	command.Prepare();
	return command;
}
    /// <summary>
    /// Adds a Files row. InsertFile reads the new FileID right afterwards through the identity
    /// command.
    /// </summary>
    protected	SQLiteCommand			PrepareFileInsertCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = "INSERT INTO [Files] ([DirectoryID], [FileName]) VALUES (@DirectoryID, @FileName)";
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Parameters.Add(DBFile.GetStringParam("@FileName"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    protected	SQLiteCommand			PrepareFileUpdateCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = "UPDATE [Files] SET [DirectoryID] = @DirectoryID, [FileName] = @FileName WHERE [FileID] = @FileID";
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Parameters.Add(DBFile.GetStringParam("@FileName"));
        command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    /// <summary>
    /// The insert is ignored when a conflicting row for the file and destination already exists.
    /// ExecuteNonQuery then reports 0, and SetFileInfoForDestination falls back to the update
    /// command.
    /// </summary>
    protected	SQLiteCommand			PrepareFileDestinationInsertCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = "INSERT OR IGNORE INTO [FileDestinations] ([FileID], [DirectoryID], [Bytes], [Modified]) VALUES (@FileID, @DirectoryID, @Bytes, @Modified)";
        command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Parameters.Add(DBFile.GetInt64Param("@Bytes"));
        command.Parameters.Add(DBFile.GetInt64Param("@Modified"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    /// <summary>
    /// Only the update stamps Copied with the current time. The insert leaves Copied to whatever
    /// the table supplies. GetLastBackedUpFiles orders by this column.
    /// </summary>
    protected	SQLiteCommand			PrepareFileDestinationUpdateCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = "UPDATE [FileDestinations] SET [Bytes] = @Bytes, [Modified] = @Modified, [Copied] = CURRENT_TIMESTAMP WHERE [FileID] = @FileID AND [DirectoryID] = @DirectoryID";
        command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Parameters.Add(DBFile.GetInt64Param("@Bytes"));
        command.Parameters.Add(DBFile.GetInt64Param("@Modified"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    protected	SQLiteCommand			PrepareFileDestinationDeleteCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = "DELETE FROM [FileDestinations] WHERE [DirectoryID] = @DirectoryID; DELETE FROM [ErrorFiles] WHERE [DirectoryID] = @DirectoryID; ";
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    /// <summary>
    /// The column order, FileName then DirectoryID, is the order GetFile(IDataReader) reads by
    /// index.
    /// </summary>
    protected	SQLiteCommand			PrepareFileSelectCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.CommandText = "SELECT [FileName], [DirectoryID] FROM [Files] WHERE [FileID] = @ID";
        command.Parameters.Add(DBFile.GetInt64Param("@ID"));
        command.Prepare();
        return command;
    }
    protected	SQLiteCommand			PrepareErrorInsertCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = "INSERT OR IGNORE INTO [ErrorFiles] ([FileID], [DirectoryID], [Bytes], [HRESULT]) VALUES (@FileID, @DirectoryID, @Bytes, @HRESULT)";
        command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Parameters.Add(DBFile.GetInt64Param("@Bytes"));
        command.Parameters.Add(DBFile.GetInt32Param("@HRESULT"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    protected	SQLiteCommand			PrepareErrorUpdateCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = "UPDATE [ErrorFiles] SET [Bytes] = @Bytes, [HRESULT] = @HRESULT WHERE [FileID] = @FileID AND [DirectoryID] = @DirectoryID";
        command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Parameters.Add(DBFile.GetInt64Param("@Bytes"));
        command.Parameters.Add(DBFile.GetInt32Param("@HRESULT"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    /// <summary>
    /// There is no update companion. When the insert is ignored, the existing row keeps its
    /// original InitialBackup value.
    /// </summary>
    protected	SQLiteCommand			PrepareShadowCopyInsertCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = "INSERT OR IGNORE INTO [ShadowCopyFiles] ([FileID], [DirectoryID], [InitialBackup]) VALUES (@FileID, @DirectoryID, @InitialBackup)";
        command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Parameters.Add(DBFile.GetBoolParam("@InitialBackup"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    /// <summary>
    /// Counts Files rows with this name in the source folder that also have a FileDestinations row
    /// for the destination root. IsFileInfoRecordedForDestination reads the count as a yes or no.
    /// </summary>
    protected	SQLiteCommand			PrepareSelectFileOnDestinationCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.CommandText = "SELECT COUNT(1) AS Expr1 FROM Files INNER JOIN FileDestinations ON Files.FileID = FileDestinations.FileID WHERE (Files.FileName = @Name) AND (Files.DirectoryID = @SourceDirectoryID) AND (FileDestinations.DirectoryID = @DestinationDirectoryID)";
        command.Parameters.Add(DBFile.GetStringParam("@Name"));
        command.Parameters.Add(DBFile.GetInt64Param("@SourceDirectoryID"));
        command.Parameters.Add(DBFile.GetInt64Param("@DestinationDirectoryID"));
        command.Prepare();
        return command;
    }
    /// <summary>
    /// Removes both the shadow copy and the error records for one file at one destination, so the
    /// file no longer shows up in either retry reader.
    /// </summary>
    protected	SQLiteCommand			PrepareClearFileRetryCommand()
	{
		SQLiteCommand command = _connection.CreateCommand();
		command.Transaction = base.Transaction;
		command.CommandText = "DELETE FROM [ShadowCopyFiles] WHERE [FileID] = @FileID AND [DirectoryID] = @DirectoryID; DELETE FROM [ErrorFiles] WHERE [FileID] = @FileID AND [DirectoryID] = @DirectoryID; ";
		command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
		command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
		command.Prepare();
		base.Add(command);
		return command;
	}
    /// <summary>
    /// Removes the tally row for one file at one destination.
    /// </summary>
    protected	SQLiteCommand			PrepareClearFileFolderTallyCommand()
	{
		SQLiteCommand command = _connection.CreateCommand();
		command.Transaction = base.Transaction;
		command.CommandText = "DELETE FROM [FileFolderTally] WHERE [FileID] = @FileID AND [DirectoryID] = @DirectoryID; ";
		command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
		command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
		command.Prepare();
		base.Add(command);
		return command;
	}
/// <summary>
/// Prepares the four commands the insert needs. The new ID is stored in _lastFileID, which the
/// GetFileID override returns while its cache check passes.
/// </summary>
public long							InsertFile(BackupItem item)
{
	if (null == _commandDirectoryIDSelect)
		_commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();

	if (null == _commandDirectoryInsert)
		_commandDirectoryInsert = PrepareDirectoryInsertCommand();

	if (null == _commandIdentity)
		_commandIdentity = PrepareIdentityCommand();

	if (null == _commandFileInsert)
		_commandFileInsert = PrepareFileInsertCommand();

	_lastFileID = InsertFile(_commandDirectoryIDSelect, _commandDirectoryInsert, _commandIdentity, _commandFileInsert, item);
	
	return(_lastFileID);
}
    /// <summary>
    /// Finds or creates the file's directory, then inserts the file row. Returns -1 when no
    /// directory ID could be obtained or the identity query returned nothing. Unlike the directory
    /// inserts, this insert does not call IncrementTransactionCount.
    /// </summary>
    protected	long					InsertFile(SQLiteCommand commandDirectoryIDSelect, SQLiteCommand commandDirectoryInsert, SQLiteCommand commandIdentity, SQLiteCommand commandFileInsert, BackupItem item)
    {
		long						result;
        long						DirectoryID;
        object						value = null;
		long						FileID = -1;

        DirectoryID = GetDirectoryID(commandDirectoryIDSelect, item.path);
        if (-1 == DirectoryID)
        {
            // A null update command means existing directory levels are only looked up, never
            // rewritten.
            DirectoryID = InsertDirectory(commandDirectoryIDSelect, commandDirectoryInsert, null, commandIdentity, item.path);
        }
		// File not in the manifest
		// Add
		if (-1 != DirectoryID)
		{
			commandFileInsert.Parameters["@DirectoryID"].Value = DirectoryID;
			commandFileInsert.Parameters["@FileName"].Value = item.name;
			commandFileInsert.ExecuteNonQuery();

			value = commandIdentity.ExecuteScalar();

			if (null != value && typeof (DBNull) != value.GetType())
			{
				FileID = Convert.ToInt64(value);
			}
		}
		
		result = FileID;

		return(result);
    }
    /// <summary>
    /// Prepares the shared lookups and the update command on first use.
    /// </summary>
    public void				UpdateFile(BackupItem item)
    {
        if (null == _commandDirectoryIDSelect)
			_commandDirectoryIDSelect = PrepareDirectoryIDSelectCommand();

        if (null == _commandFileIDSelect)
			_commandFileIDSelect = PrepareFileIDSelectCommand();

        if (null == _commandFileUpdate)
			_commandFileUpdate = PrepareFileUpdateCommand();

        UpdateFile(_commandDirectoryIDSelect, _commandFileIDSelect, _commandFileUpdate, item);
    }
    /// <summary>
    /// Locates the file by the directory of item.path and item.name. It writes that directory ID
    /// and the name back onto the row, and does nothing when either lookup fails.
    /// </summary>
    protected	void			UpdateFile(SQLiteCommand commandDirectoryIDSelect, SQLiteCommand commandFileIDSelect, SQLiteCommand commandFileUpdate, BackupItem item)
    {
        long						DirectoryID;
        long						FileID = -1;

        // @FileName is set before the lookups. The other two parameters are set only once the file
        // is known to exist.
        commandFileUpdate.Parameters["@FileName"].Value = item.name;

        DirectoryID = GetDirectoryID(commandDirectoryIDSelect, item.path);

        if (-1 != DirectoryID)
        {
            FileID = GetFileID(commandFileIDSelect, DirectoryID, item.name);
        }

        if (-1 != FileID)
        {
            commandFileUpdate.Parameters["@DirectoryID"].Value = DirectoryID;
            commandFileUpdate.Parameters["@FileID"].Value = FileID;
            commandFileUpdate.ExecuteNonQuery();
			IncrementTransactionCount();
        }
    }
    /// <summary>
    /// Splits the full path into folder and name, then chains three lookups. Each returns -1 on a
    /// miss and passes it on, so an unknown folder or file ends in null. GetFileID here is the
    /// caching override.
    /// </summary>
    public BackupItem				GetFile(string fullPath)
    {
        string					name;
        string					path = null;
        BackupItem				item;
        long					DirectoryID;
        long					FileID;

        item = null;

        path = Path.GetDirectoryName(fullPath);
        name = Path.GetFileName(fullPath);

        DirectoryID = GetDirectoryID(path);
        FileID = GetFileID(DirectoryID, name);
        item = GetFile(FileID);
		
		return(item);
    }

    /// <summary>
    /// Reads a file by row ID. An ID of -1 yields null without querying.
    /// </summary>
    public BackupItem				GetFile(long ID)
    {
        if (null == _commandFileSelect)
			_commandFileSelect = PrepareFileSelectCommand();

        return GetFile(_commandFileSelect, ID);
    }

    /// <summary>
    /// Reads one row shaped (FileName, DirectoryID) and rebuilds the item's folder from the
    /// directory ID. Any exception during the read is caught, and the method then returns null.
    /// </summary>
    public BackupItem				GetFile(IDataReader reader)
    {
        BackupItem				result = null;
        BackupItem				item;
        long					DirectoryID;

        if (null == reader)
            result = null;
        else
        {
            item = null;

            try
            {
                if (reader.Read())
                {
                    item = new BackupItem();

                    DirectoryID = reader.GetInt64(1);
                    item.path = GetPath(DirectoryID);
                    item.name = reader.GetString(0);
                    // fullPath joins the rebuilt folder and the stored name, and root is derived
                    // from the folder alone.
                    item.fullPath = Path.Combine(item.path, item.name);
                    item.root = Path.GetPathRoot(item.path);
                    item.isFolder = false;
                }
            }
            catch (Exception)
            {
            }

            result = item;
        }

        return result;
    }

    /// <summary>
    /// Resolves the full path to a FileID, then reads the row. A miss flows through as -1 and
    /// yields null.
    /// </summary>
    protected	BackupItem				GetFile(SQLiteCommand commandDirectoryIDSelect, SQLiteCommand commandFileIDSelect, SQLiteCommand commandFileSelect, string fullpath)
    {
        long					FileID = GetFileID(commandDirectoryIDSelect, commandFileIDSelect, fullpath);

        return GetFile(commandFileSelect, FileID);
    }

    /// <summary>
    /// Same close-and-dispose pattern as GetDirectory(command, ID). The finally block runs whether
    /// or not the read succeeds.
    /// </summary>
    protected	BackupItem				GetFile(SQLiteCommand commandFileSelect, long ID)
    {
        SQLiteDataReader		reader;
        BackupItem				item = null;

        reader = null;

		if (-1 != ID)
		{
			commandFileSelect.Parameters["@ID"].Value = ID;

            try
            {
                reader = commandFileSelect.ExecuteReader(CommandBehavior.SingleRow);

                item = GetFile(reader);
            }
            finally
            {
                if (null != reader)
				{
					reader.Close();
				}

				object		disposable = reader;
				DisposeOf(ref disposable);
            }
		}

        return(item);
    }

    /// <summary>
    /// Writes per-user statistic rows for one file. _rules.MatchStatistic decides the category
    /// flags and two user lists. Each category user gets one row per set flag per target ID. For
    /// example, flags Document and Picture with two users and targets {root, destination} give 2 ×
    /// 2 × 2 = 8 SetStatistics calls. Each file-folder user gets one FileFolder row per target plus
    /// one FileFolderTally row keyed by destinationID.
    /// </summary>
    protected void		SetFileStatistics(BackupItem item, long fileID, long[] targets, string destination, long destinationID)
    {
        long					target;
        TorvaRa.CategoryFlags		categoryFlags;
        string[]				categoryUsers = null;
        string[]				fileFolderUsers = null;
        string					user = null;
        long					UserID;

        if (null == _rules)
            _rules = new BackupRulesManager();

        // Rules are matched against the destination root only, the same root that
        // GetDestinationRootID records.
        destination = Path.GetPathRoot(destination);
        categoryUsers = null;
        fileFolderUsers = null;
        // Both user lists are reset to null first. A null list left by the matcher skips that
        // whole block.
        _rules.MatchStatistic(item.path, item.name, item.attributes, destination, out categoryFlags, out categoryUsers, out fileFolderUsers);
        if (null != categoryUsers)
        {
            for (int i = 0; i < categoryUsers.Length; i++)
            {
                user = categoryUsers[i];
                UserID = GetUserID(user);
                for (int j = 0; j < targets.Length; j++)
                {
                    target = targets[j];
                    // The flags are tested independently, so one file can count in several
                    // categories at once.
                    if (0 != (categoryFlags & TorvaRa.CategoryFlags.e_Document))
                    {
                        SetStatistics(UserID, fileID, target, item.bytes, "Document", ref _commandInsertDocumentTotals, ref _commandUpdateDocumentTotals);
                    }
                    if (0 != (categoryFlags & TorvaRa.CategoryFlags.e_Mail))
                    {
                        SetStatistics(UserID, fileID, target, item.bytes, "Mail", ref _commandInsertMailTotals, ref _commandUpdateMailTotals);
                    }
                    if (0 != (categoryFlags & TorvaRa.CategoryFlags.e_Movie))
                    {
                        SetStatistics(UserID, fileID, target, item.bytes, "Movie", ref _commandInsertMovieTotals, ref _commandUpdateMovieTotals);
                    }
                    if (0 != (categoryFlags & TorvaRa.CategoryFlags.e_Music))
                    {
                        SetStatistics(UserID, fileID, target, item.bytes, "Music", ref _commandInsertMusicTotals, ref _commandUpdateMusicTotals);
                    }
                    if (0 != (categoryFlags & TorvaRa.CategoryFlags.e_Other))
                    {
                        SetStatistics(UserID, fileID, target, item.bytes, "Other", ref _commandInsertOtherTotals, ref _commandUpdateOtherTotals);
                    }
                    if (0 != (categoryFlags & TorvaRa.CategoryFlags.e_Picture))
                    {
                        SetStatistics(UserID, fileID, target, item.bytes, "Picture", ref _commandInsertPictureTotals, ref _commandUpdatePictureTotals);
                    }
                }
            }
        }
        if (null != fileFolderUsers)
        {
            for (int i = 0; i < fileFolderUsers.Length; i++)
            {
                user = fileFolderUsers[i];
                UserID = GetUserID(user);
                for (int j = 0; j < targets.Length; j++)
                {
                    target = targets[j];
                    SetStatistics(UserID, fileID, target, item.bytes, "FileFolder", ref _commandInsertFileFolderTotals, ref _commandUpdateFileFolderTotals);
                }
                // The tally row is written once per user outside the target loop. It is always
                // keyed by the destination root, even when the caller's targets hold only the
                // source root.
                SetStatistics(UserID, fileID, destinationID, item.bytes, "FileFolderTally", ref _commandInsertFileFolderTallyTotals, ref _commandUpdateFileFolderTallyTotals);
            }
        }
    }
    /// <summary>
    /// INSERT OR IGNORE leaves an existing user unchanged. The select in GetUserID then reads the
    /// ID whether the row is new or old.
    /// </summary>
    protected	SQLiteCommand			PrepareInsertUserCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = "INSERT OR IGNORE INTO [Users] ([UserName]) VALUES (@Name)";
        command.Parameters.Add(DBFile.GetStringParam("@Name"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    protected	SQLiteCommand			PrepareSelectUserCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.CommandText = "SELECT [UserID] FROM [Users] WHERE ([UserName]= @Name)";
        command.Parameters.Add(DBFile.GetStringParam("@Name"));
        command.Prepare();
        return command;
    }
    /// <summary>
    /// Keeps a single row with TalliedID 1. The first statement creates it when absent, and the
    /// second overwrites its Categories value.
    /// </summary>
    protected	SQLiteCommand			PrepareSetTalliedCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = "INSERT OR IGNORE INTO [Tallied] ([TalliedID]) VALUES (1); UPDATE       [Tallied] \tSET                [Categories] = @Categories WHERE        (TalliedID = 1); ";
        command.Parameters.Add(DBFile.GetInt32Param("@Categories"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    protected	SQLiteCommand			PrepareGetTalliedCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.CommandText = "SELECT [Categories] FROM [Tallied] WHERE (TalliedID = 1)";
        command.Prepare();
        return command;
    }
    /// <summary>
    /// The table name is formatted into the SQL text, so each statistics table needs its own
    /// command pair. Rows are keyed by user, file and directory.
    /// </summary>
    protected	SQLiteCommand			PrepareInsertStatisticsCommand(string table)
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = String.Format(CultureInfo.CurrentCulture, "INSERT OR IGNORE INTO [{0}] ([UserID], [FileID], [DirectoryID], [Bytes]) VALUES (@UserID, @FileID, @DirectoryID, @Bytes)", table);
        command.Parameters.Add(DBFile.GetInt64Param("@UserID"));
        command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Parameters.Add(DBFile.GetInt64Param("@Bytes"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    /// <summary>
    /// Updates the byte count of the row that the matching insert found already present.
    /// </summary>
    protected	SQLiteCommand			PrepareUpdateStatisticsCommand(string table)
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.Transaction = base.Transaction;
        command.CommandText = String.Format(CultureInfo.CurrentCulture, "UPDATE [{0}] SET [Bytes] = @Bytes WHERE [UserID] = @UserID AND [FileID] = @FileID AND [DirectoryID] = @DirectoryID", table);
        command.Parameters.Add(DBFile.GetInt64Param("@UserID"));
        command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Parameters.Add(DBFile.GetInt64Param("@Bytes"));
        command.Prepare();
        base.Add(command);
        return command;
    }
    protected	SQLiteCommand			PrepareSelectTotalsCommand([MarshalAs (UnmanagedType.U1)] bool bUser, string table)
    {
        SQLiteCommand command = _connection.CreateCommand();
		string				filter;
		
		if (bUser)
			filter = " AND [UserID]=@UserID";
		else
			filter = string.Empty;
		
        command.CommandText = String.Format(CultureInfo.CurrentCulture, "SELECT [Count], [Bytes] FROM [{0}] WHERE [DirectoryID]=@DirectoryID{1}", table, filter);
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Parameters.Add(DBFile.GetInt64Param("@UserID"));
        command.Prepare();
        return command;
    }
    /// <summary>
    /// Returns a user's row ID, creating the row if needed. Returns -1 when the select finds
    /// nothing. Both commands are prepared on first use.
    /// </summary>
    protected	long					GetUserID(string user)
    {
        object					value = null;
        long					UserID = -1;
        long					result;

        // A cached ID skips both database statements.
        if (_userids.ContainsKey(user))
        {
            result = _userids[user];
        }
        else
        {
            if (null == _commandInsertUser)
                _commandInsertUser = PrepareInsertUserCommand();

            _commandInsertUser.Parameters["@Name"].Value = user;
            _commandInsertUser.ExecuteNonQuery();

            if (null == _commandSelectUser)
                _commandSelectUser = PrepareSelectUserCommand();

            _commandSelectUser.Parameters["@Name"].Value = user;
            value = _commandSelectUser.ExecuteScalar();

            // Only a real ID is cached. A null or DBNull result leaves UserID at -1 and is not
            // stored, so the next call tries the database again.
            if (null != value && typeof (DBNull) != value.GetType())
            {
                UserID = Convert.ToInt64(value);
                _userids[user] = UserID;
            }

            result = UserID;
        }

        return result;
    }
    /// <summary>
    /// Fills one BackupCategoryCounts for a user at a location. It opens the manifest and prepares
    /// every totals query on first use. The category reads use tables named with a "Totals" suffix,
    /// not the tables that SetFileStatistics writes to.
    /// </summary>
    public BackupCategoryCounts		GetStatistics(string user, string location, string locationTally)
    {
        BackupCategoryCounts	result = new BackupCategoryCounts();

        base.Open();

        if (null == _commandSelectFileFolderTotals)
            _commandSelectFileFolderTotals = PrepareSelectTotalsCommand(true, "FileFolderTotals");
		if (null == _commandSelectFileFolderTallyTotals)
            _commandSelectFileFolderTallyTotals = PrepareSelectTotalsCommand(true, "FileFolderTallyTotals");
        if (null == _commandSelectDocumentTotals)
            _commandSelectDocumentTotals = PrepareSelectTotalsCommand(true, "DocumentTotals");
        if (null == _commandSelectMailTotals)
            _commandSelectMailTotals = PrepareSelectTotalsCommand(true, "MailTotals");
        if (null == _commandSelectMovieTotals)
            _commandSelectMovieTotals = PrepareSelectTotalsCommand(true, "MovieTotals");
        if (null == _commandSelectMusicTotals)
            _commandSelectMusicTotals = PrepareSelectTotalsCommand(true, "MusicTotals");
        if (null == _commandSelectOtherTotals)
            _commandSelectOtherTotals = PrepareSelectTotalsCommand(true, "OtherTotals");
        if (null == _commandSelectPictureTotals)
            _commandSelectPictureTotals = PrepareSelectTotalsCommand(true, "PictureTotals");
        if (null == _commandSelectErrorTotals)
            _commandSelectErrorTotals = PrepareSelectTotalsCommand(false, "ErrorTotals");

		// FileFolderCount comes from exactly one table. When locationTally is given it uses the
		// tally totals at that location, and otherwise the file-folder totals at location.
		if(string.IsNullOrEmpty(locationTally))
        {
			result.FileFolderCount = GetStatistics(_commandSelectFileFolderTotals, user, location);
		}
		if(!string.IsNullOrEmpty(locationTally))
        {
            result.FileFolderCount = GetStatistics(_commandSelectFileFolderTallyTotals, user, locationTally);
        }
		
        result.DocumentCount = GetStatistics(_commandSelectDocumentTotals, user, location);
        result.MailCount = GetStatistics(_commandSelectMailTotals, user, location);
        result.MovieCount = GetStatistics(_commandSelectMovieTotals, user, location);
        result.MusicCount = GetStatistics(_commandSelectMusicTotals, user, location);
        result.OtherCount = GetStatistics(_commandSelectOtherTotals, user, location);
        result.PictureCount = GetStatistics(_commandSelectPictureTotals, user, location);
        // ErrorTotals was prepared without the user filter, so the error count covers all users at
        // the location.
        result.ErrorCount = GetStatistics(_commandSelectErrorTotals, user, location);

        return result;
    }
    /// <summary>
    /// Returns the (Files, Bytes) pair from one totals query. An unknown location or a missing row
    /// leaves the result as constructed.
    /// </summary>
    protected	BackupCounts			GetStatistics(SQLiteCommand command, string user, string location)
    {
        SQLiteDataReader reader = null;
        BackupCounts result = new BackupCounts();

        long					UserID;
        long					DirectoryID;

        // GetUserID can insert the user row as a side effect, even on this read path.
        UserID = GetUserID(user);
        DirectoryID = GetDirectoryID(location);

        // GetDirectoryID returns -1 for a location with no row, and the query is skipped.
        if (DirectoryID != -1)
        {
            command.Parameters["@UserID"].Value = UserID;
            command.Parameters["@DirectoryID"].Value = DirectoryID;

            try
            {
                reader = command.ExecuteReader(CommandBehavior.SingleRow);

                if (reader.Read())
                {
                    result.Files = reader.GetInt64(0);
                    result.Bytes = reader.GetInt64(1);
                }
            }
            finally
            {
                if (null != reader)
                {
                    reader.Close();
                }

                object		disposable = reader;
                DisposeOf(ref disposable);
            }
        }

        return result;
    }

    /// <summary>
    /// Upserts one statistics row keyed by (UserID, FileID, DirectoryID). The commands are passed
    /// by ref, so a command prepared here is stored back into the caller's field and reused next
    /// time.
    /// </summary>
    protected	void					SetStatistics(long UserID, long FileID, long DirectoryID, long Bytes, string table, ref SQLiteCommand commandInsert, ref SQLiteCommand commandUpdate)
    {
        if (null == commandInsert)
            commandInsert = PrepareInsertStatisticsCommand(table);

        commandInsert.Parameters["@UserID"].Value = UserID;
        commandInsert.Parameters["@FileID"].Value = FileID;
        commandInsert.Parameters["@DirectoryID"].Value = DirectoryID;
        commandInsert.Parameters["@Bytes"].Value = Bytes;

        // 0 rows affected means the insert was ignored because the row exists, so the update
        // overwrites its Bytes with the new value.
        if (0 == commandInsert.ExecuteNonQuery())
        {
            if (null == commandUpdate)
                commandUpdate = PrepareUpdateStatisticsCommand(table);

            commandUpdate.Parameters["@UserID"].Value = UserID;
            commandUpdate.Parameters["@FileID"].Value = FileID;
            commandUpdate.Parameters["@DirectoryID"].Value = DirectoryID;
            commandUpdate.Parameters["@Bytes"].Value = Bytes;
            commandUpdate.ExecuteNonQuery();
        }
    }

    /// <summary>
    /// Lists FileIDs copied to a destination root, most recently stamped first.
    /// </summary>
    protected SQLiteCommand		PrepareGetLastBackedUpFilesCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.CommandText = "SELECT [FileID] FROM [FileDestinations] WHERE [DirectoryID] = @DestinationDirectoryID ORDER BY [Copied] DESC";
        command.Parameters.Add(DBFile.GetStringParam("@DestinationDirectoryID"));
        command.Prepare();
        return command;
    }
    /// <summary>
    /// The LIMIT is the table's current row count, so the query returns every error row present
    /// when it runs.
    /// </summary>
    protected SQLiteCommand		PrepareGetErrorFilesCommand()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.CommandText = "SELECT [FileID], [DirectoryID] FROM [ErrorFiles] LIMIT (SELECT COUNT(1) FROM [ErrorFiles])";
        command.Prepare();
        return command;
    }
    /// <summary>
    /// bInitial selects only rows flagged InitialBackup. Otherwise every shadow copy row is
    /// returned, bounded by the same row-count LIMIT.
    /// </summary>
    protected SQLiteCommand		PrepareGetShadowCopyFilesCommand([MarshalAs (UnmanagedType.U1)] bool bInitial)
    {
        SQLiteCommand command = _connection.CreateCommand();

        if (bInitial)
        {
            command.CommandText = "SELECT [FileID], [DirectoryID] FROM [ShadowCopyFiles] WHERE [InitialBackup]=1 LIMIT (SELECT COUNT(1) FROM [ShadowCopyFiles])";
        }
        else
        {
            command.CommandText = "SELECT [FileID], [DirectoryID] FROM [ShadowCopyFiles] LIMIT (SELECT COUNT(1) FROM [ShadowCopyFiles])";
        }

        command.Prepare();
        return command;
    }
    /// <summary>
    /// Reads the Modified value stored for one file at one destination root.
    /// </summary>
    protected SQLiteCommand		PrepareGetFileModifiedforDestination()
    {
        SQLiteCommand command = _connection.CreateCommand();
        command.CommandText = "SELECT [Modified] FROM [FileDestinations] WHERE [DirectoryID] = @DirectoryID AND [FileID] = @FileID";
        command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
        command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
        command.Prepare();
        return command;
    }

    /// <summary>
    /// -1 marks every cached ID as not yet looked up, so the first GetSourceID and
    /// GetDestinationRootID calls always query.
    /// </summary>
    public BackupManifest(string manifestPath) :
                                        base(manifestPath)
    {
        _rules = null;

        _lastRootID = -1;
        _lastPathID = -1;
        _lastDestinationID = -1;
        _lastFileID = -1;

        Boolean fDone = false;

        try
        {
            // A missing setting converts to 0. A value that is not a valid unsigned number throws,
            // and the finally block then disposes the base before the exception leaves the
            // constructor.
            _transactionCount = Convert.ToUInt32(ConfigurationSettings.AppSettings["TransactionCount"], CultureInfo.CurrentCulture);
            _userids = new Dictionary<string, long>();

            // fDone becomes true only after both assignments succeed. Any exception before it
            // leaves fDone false, and the finally block disposes the base.
            fDone = true;
        }
        finally
        {
            if (false == fDone)
                base.Dispose(true);
        }
    }

    public override string			GetPath(long ID)
    {
        return base.GetPath(ID);
    }

	/// <summary>
	/// Returns the cached _lastFileID unless it is -1 or the name differs, compared
	/// case-insensitively, from _lastFile. DirectoryID is not part of the check. A stale ID is
	/// avoided only because GetSourceID resets _lastFileID whenever the folder changes.
	/// </summary>
	public override long	GetFileID(long DirectoryID, string file)
    {
		if (-1 == _lastFileID || string.Compare(_lastFile, file, true) != 0)
		{
			_lastFileID = base.GetFileID(DirectoryID, file);
		}
		
		return(_lastFileID);
    }

    /// <summary>
    /// Both branches run DisposeUnmanagedResources, because DisposeManagedResources only forwards
    /// to it. base.Dispose sits in finally, so the base is disposed even when that cleanup throws.
    /// </summary>
    [HandleProcessCorruptedStateExceptions]
    protected override void Dispose([MarshalAs (UnmanagedType.U1)] bool disposing)
    {
        if (disposing)
        {
            try
            {
                DisposeManagedResources();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        else
        {
            try
            {
                DisposeUnmanagedResources();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }

    private void DisposeManagedResources()
    {
        DisposeUnmanagedResources();
    }

#region Backup

    /// <summary>
    /// Answers from the manifest alone whether the item has a copy record for the destination root.
    /// Returns false when the count query yields nothing or 0.
    /// </summary>
    [return: MarshalAs (UnmanagedType.U1)]
    public bool		IsFileInfoRecordedForDestination(BackupItem item, string destination)
    {
        object					value = null;
        bool					result = false;

        Open();

        // Both calls refresh the cached source and destination IDs. The query below reads them
        // instead of looking them up again.
        GetSourceID(item.path);
        GetDestinationRootID(destination);

        if (null == _commandSelectFileOnDestination)
            _commandSelectFileOnDestination = PrepareSelectFileOnDestinationCommand();
        _commandSelectFileOnDestination.Parameters["@Name"].Value = item.name;
        _commandSelectFileOnDestination.Parameters["@SourceDirectoryID"].Value = _lastPathID;
        _commandSelectFileOnDestination.Parameters["@DestinationDirectoryID"].Value = _lastDestinationID;

        value = _commandSelectFileOnDestination.ExecuteScalar();
        if (null != value && typeof (DBNull) != value.GetType())
        {
            if (Convert.ToInt64(value) > 0)
            {
                result = true;
            }
            else
            {
                result = false;
            }
        }

        return result;
    }

	/// <summary>
	/// Clears the retry state for one file at one destination. If the file has no row yet, one is
	/// created first, so the delete always has a real FileID.
	/// </summary>
	public void	ClearFileRetryForDestination(BackupItem item, string destination)
    {
        long				FileID;

		Open();

        GetSourceID(item.path);

        FileID = GetFileID(_lastPathID, item.name);
        if (-1 == FileID)
        {
            FileID = InsertFile(item);
        }

        GetDestinationRootID(destination);
        if (null == _commandClearFileRetry)
            _commandClearFileRetry = PrepareClearFileRetryCommand();

        _commandClearFileRetry.Parameters["@FileID"].Value = FileID;
        _commandClearFileRetry.Parameters["@DirectoryID"].Value = _lastDestinationID;
        _commandClearFileRetry.ExecuteNonQuery();
	}
    /// <summary>
    /// Same lookup-or-insert sequence as ClearFileRetryForDestination, but it removes only the
    /// tally row.
    /// </summary>
    public void	ClearFileFolderTallyForDestination(BackupItem item, string destination)
    {
        long				FileID;

		Open();

        GetSourceID(item.path);

        FileID = GetFileID(_lastPathID, item.name);
        if (-1 == FileID)
        {
            FileID = InsertFile(item);
        }

        GetDestinationRootID(destination);
        if (null == _commandClearFileFolderTally)
            _commandClearFileFolderTally = PrepareClearFileFolderTallyCommand();

        _commandClearFileFolderTally.Parameters["@FileID"].Value = FileID;
        _commandClearFileFolderTally.Parameters["@DirectoryID"].Value = _lastDestinationID;
        _commandClearFileFolderTally.ExecuteNonQuery();
	}

    /// <summary>
    /// Records a successful copy. It resolves the source folder, file and destination root, upserts
    /// the size and modified time, updates statistics, and counts one transaction step.
    /// </summary>
    public void					SetFileInfoForDestination(BackupItem item, string destination)
    {
        long					FileID;
        long[]					l1 = null;

        Open();

        GetSourceID(item.path);

        FileID = GetFileID(_lastPathID, item.name);
        if (-1 == FileID)
        {
            FileID = InsertFile(item);
        }

        GetDestinationRootID(destination);
        if (null == _commandFileDestinationInsert)
            _commandFileDestinationInsert = PrepareFileDestinationInsertCommand();
        _commandFileDestinationInsert.Parameters["@FileID"].Value = FileID;
        _commandFileDestinationInsert.Parameters["@DirectoryID"].Value = _lastDestinationID;
        _commandFileDestinationInsert.Parameters["@Bytes"].Value = item.bytes;
        _commandFileDestinationInsert.Parameters["@Modified"].Value = item.lastWriteTime;
        // 0 rows means a record already existed, so the update overwrites Bytes and Modified and
        // stamps Copied.
        if (0 == _commandFileDestinationInsert.ExecuteNonQuery())
        {
            if (null == _commandFileDestinationUpdate)
                _commandFileDestinationUpdate = PrepareFileDestinationUpdateCommand();
            _commandFileDestinationUpdate.Parameters["@FileID"].Value = FileID;
            _commandFileDestinationUpdate.Parameters["@DirectoryID"].Value = _lastDestinationID;
            _commandFileDestinationUpdate.Parameters["@Bytes"].Value = item.bytes;
            _commandFileDestinationUpdate.Parameters["@Modified"].Value = item.lastWriteTime;
            _commandFileDestinationUpdate.ExecuteNonQuery();
        }

        // A successful copy counts toward both the source root and the destination root.
        l1 = new long[] {_lastRootID, _lastDestinationID};
        SetFileStatistics(item, FileID, l1, destination, _lastDestinationID);

        IncrementTransactionCount();
    }
    /// <summary>
    /// Converts the exception to its HRESULT with Marshal.GetHRForException and records it through
    /// the int overload.
    /// </summary>
    public void					SetFileErrorForDestination(BackupItem item, string destination, Exception ex)
    {
        int						hr;

        hr = Marshal.GetHRForException(ex);

        SetFileErrorForDestination(item, destination, hr);
    }
    /// <summary>
    /// Records or overwrites a failure for one file at one destination root, then updates
    /// statistics.
    /// </summary>
    public void					SetFileErrorForDestination(BackupItem item, string destination, int hr)
    {
        long					FileID;
        long[]					l1 = null;
        
		Open();

        GetSourceID(item.path);

        FileID = GetFileID(_lastPathID, item.name);
        if (-1 == FileID)
        {
            FileID = InsertFile(item);
        }

        GetDestinationRootID(destination);
        if (null == _commandErrorInsert)
            _commandErrorInsert = PrepareErrorInsertCommand();
        _commandErrorInsert.Parameters["@FileID"].Value = FileID;
        _commandErrorInsert.Parameters["@DirectoryID"].Value = _lastDestinationID;
        _commandErrorInsert.Parameters["@Bytes"].Value = item.bytes;
        _commandErrorInsert.Parameters["@HRESULT"].Value = hr;
        if (0 == _commandErrorInsert.ExecuteNonQuery())
        {
            if (null == _commandErrorUpdate)
                _commandErrorUpdate = PrepareErrorUpdateCommand();
            _commandErrorUpdate.Parameters["@FileID"].Value = FileID;
            _commandErrorUpdate.Parameters["@DirectoryID"].Value = _lastDestinationID;
            _commandErrorUpdate.Parameters["@Bytes"].Value = item.bytes;
            _commandErrorUpdate.Parameters["@HRESULT"].Value = hr;
            _commandErrorUpdate.ExecuteNonQuery();
        }

        // Errors count toward the source root only. SetFileStatistics still writes the
        // FileFolderTally row against the destination root.
        l1 = new long[] {_lastRootID};
        SetFileStatistics(item, FileID, l1, destination, _lastDestinationID);

        IncrementTransactionCount();
    }
    /// <summary>
    /// Records that a file needed a shadow copy for this destination. It also stores an error row
    /// with hr, so the file appears in both the shadow copy reader and the error reader.
    /// </summary>
    public void					SetShadowCopyForDestination(BackupItem item, string destination, [MarshalAs (UnmanagedType.U1)] bool fileExistsAtDestination, int hr)
    {
        long					FileID;
        long[]					l1 = null;
        
		Open();

        GetSourceID(item.path);

        FileID = GetFileID(_lastPathID, item.name);
        if (-1 == FileID)
        {
            FileID = InsertFile(item);
        }

        GetDestinationRootID(destination);
        if (null == _commandShadowCopyInsert)
            _commandShadowCopyInsert = PrepareShadowCopyInsertCommand();
        _commandShadowCopyInsert.Parameters["@FileID"].Value = FileID;
        _commandShadowCopyInsert.Parameters["@DirectoryID"].Value = _lastDestinationID;
        // InitialBackup is true when the file was not yet present at the destination.
        // HasShadowCopyFiles(true) and GetShadowCopyFileReader(true) filter on this flag.
        _commandShadowCopyInsert.Parameters["@InitialBackup"].Value = !fileExistsAtDestination;
        _commandShadowCopyInsert.ExecuteNonQuery();


        if (null == _commandErrorInsert)
            _commandErrorInsert = PrepareErrorInsertCommand();
        _commandErrorInsert.Parameters["@FileID"].Value = FileID;
        _commandErrorInsert.Parameters["@DirectoryID"].Value = _lastDestinationID;
        _commandErrorInsert.Parameters["@Bytes"].Value = item.bytes;
        _commandErrorInsert.Parameters["@HRESULT"].Value = hr;
        if (0 == _commandErrorInsert.ExecuteNonQuery())
        {
            if (null == _commandErrorUpdate)
                _commandErrorUpdate = PrepareErrorUpdateCommand();
            _commandErrorUpdate.Parameters["@FileID"].Value = FileID;
            _commandErrorUpdate.Parameters["@DirectoryID"].Value = _lastDestinationID;
            _commandErrorUpdate.Parameters["@Bytes"].Value = item.bytes;
            _commandErrorUpdate.Parameters["@HRESULT"].Value = hr;
            _commandErrorUpdate.ExecuteNonQuery();
        }

        l1 = new long[] {_lastRootID};
        SetFileStatistics(item, FileID, l1, destination, _lastDestinationID);

        IncrementTransactionCount();
    }

    /// <summary>
    /// Overwrites the HRESULT of every error row for this destination root with the fixed value
    /// below. The command is built once for this call and is neither given base.Transaction nor
    /// counted with IncrementTransactionCount.
    /// </summary>
    public void					SetDiskFullForDestination(string destination)
    {
        SQLiteCommand commandErrorSetDiskFull = null;

        Open();

        // Flag all entries for this destination as disk full...
        GetDestinationRootID(destination);

        commandErrorSetDiskFull = null;

        try
        {
            commandErrorSetDiskFull = _connection.CreateCommand();
            commandErrorSetDiskFull.CommandText = "UPDATE [ErrorFiles] SET [HRESULT]=@HRESULT WHERE [DirectoryID]=@DirectoryID";
            commandErrorSetDiskFull.Parameters.Add(DBFile.GetInt32Param("@HRESULT"));
            commandErrorSetDiskFull.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
            commandErrorSetDiskFull.Parameters["@HRESULT"].Value = -2147024784;
            commandErrorSetDiskFull.Parameters["@DirectoryID"].Value = _lastDestinationID;
            commandErrorSetDiskFull.ExecuteNonQuery();
        }
        finally
        {
            object		disposable = commandErrorSetDiskFull;
            DisposeOf(ref disposable);
        }
    }

    /// <summary>
    /// Drops all copy and error records for the destination root in one call, and counts one
    /// transaction step.
    /// </summary>
    public void					DeleteFileInfoForDestination(string destination)
    {
        Open();

        GetDestinationRootID(destination);

        if (null == _commandFileDestinationDelete)
            _commandFileDestinationDelete = PrepareFileDestinationDeleteCommand();

        _commandFileDestinationDelete.Parameters["@DirectoryID"].Value = _lastDestinationID;
        _commandFileDestinationDelete.ExecuteNonQuery();

        IncrementTransactionCount();
    }

    /// <summary>
    /// Returns the Modified value stored for the file at the destination root. When no record
    /// exists it returns the lastWriteTime passed in. A missing Files row is created along the way.
    /// </summary>
    public long	GetFileModifiedDateTimeForDestination(BackupItem item, string destination, long lastWriteTime)
    {
        long					result;
        object					value = null;
        long					FileID;

        result = lastWriteTime;

        Open();

        GetSourceID(item.path);

        FileID = GetFileID(_lastPathID, item.name);
        if (-1 == FileID)
        {
            FileID = InsertFile(item);
        }

        GetDestinationRootID(destination);
        if (null == _commandGetFileModifiedforDestination)
            _commandGetFileModifiedforDestination = PrepareGetFileModifiedforDestination();
        _commandGetFileModifiedforDestination.Parameters["@FileID"].Value = FileID;
        _commandGetFileModifiedforDestination.Parameters["@DirectoryID"].Value = _lastDestinationID;
        value = _commandGetFileModifiedforDestination.ExecuteScalar();

        if (null != value && typeof (DBNull) != value.GetType())
        {
            result = Convert.ToInt64(value);
        }

        return result;
    }
#endregion
#region Restore

    /// <summary>
    /// Reads whole-location totals from BackupTotals with no user filter. Returns the counts as
    /// constructed when the location has no directory row or no totals row.
    /// </summary>
    public BackupCounts GetBackupCounts(string location)
    {
        SQLiteDataReader		reader = null;
        BackupCounts result = new BackupCounts();

        long					DirectoryID;

        DirectoryID = GetDirectoryID(location);

        if (DirectoryID != -1)
        {
            if (null == _commandSelectBackupCounts)
                _commandSelectBackupCounts = PrepareSelectTotalsCommand(false, "BackupTotals");

            _commandSelectBackupCounts.Parameters["@DirectoryID"].Value = DirectoryID;

            try
            {
                reader = _commandSelectBackupCounts.ExecuteReader(CommandBehavior.SingleRow);

                if (reader.Read())
                {
                    result.Files = reader.GetInt64(0);
                    result.Bytes = reader.GetInt64(1);
                }
            }
            finally
            {
                if (null != reader)
                {
                    reader.Close();
                }

				object		disposable = reader;
				DisposeOf(ref disposable);
            }
        }

        return result;
    }

    /// <summary>
    /// Stores a categories value in the single Tallied row. The uint goes into an Int32 parameter.
    /// </summary>
    public void SetTallied(uint dwCategories)
    {
        Open();

        if (null == _commandSetTallied)
            _commandSetTallied = PrepareSetTalliedCommand();

        _commandSetTallied.Parameters["@Categories"].Value = dwCategories;
        _commandSetTallied.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns 0 when the row is absent or NULL. Otherwise the stored Int32 is cast back to uint.
    /// </summary>
    public uint GetTallied()
    {
        object			value = null;

        Open();

        if (null == _commandGetTallied)
            _commandGetTallied = PrepareGetTalliedCommand();

        value = _commandGetTallied.ExecuteScalar();

        if (null != value && typeof (DBNull) != value.GetType())
        {
            return (uint)Convert.ToInt32(value);
        }

        return 0;
    }

    /// <summary>
    /// Returns an open reader over FileIDs for the destination root. The caller must close it. Each
    /// row carries only the FileID column.
    /// </summary>
    public IDataReader	GetLastBackedUpFiles(string destination)
    {
        SQLiteDataReader reader = null;

        Open();

        GetDestinationRootID(destination);
        if (null == _commandGetLastBackedUpFiles)
            _commandGetLastBackedUpFiles = PrepareGetLastBackedUpFilesCommand();

        _commandGetLastBackedUpFiles.Parameters["@DestinationDirectoryID"].Value = _lastDestinationID;
        reader = _commandGetLastBackedUpFiles.ExecuteReader();

        return reader;
    }

    /// <summary>
    /// Reads one row shaped (FileID, DirectoryID), the shape that GetErrorFileReader and
    /// GetShadowCopyFileReader return. It builds the file item and adds the row's directory to
    /// destList. A failed read or lookup is caught, and the method then returns null.
    /// </summary>
    public BackupItem	GetBackupItem(IDataReader reader)
    {
        BackupItem				result = null;
        BackupItem				item;
        BackupItem				parent;
        long					DirectoryID;
        long					FileID;

        if (null == reader)
        {
            result = null;
        }
        else
        {
            item = null;

            try
            {
                if (reader.Read())
                {
                    FileID = reader.GetInt64(0);
                    DirectoryID = reader.GetInt64(1);

                    item = GetFile(FileID);
                    if (null != item)
                    {
                        // In the error and shadow copy tables, DirectoryID is the destination
                        // root. The path added to destList is therefore where the file was bound.
                        parent = GetDirectory(DirectoryID);
                        if (null != parent)
                        {
                            item.destList.Add(parent.fullPath);
                        }
                    }
                }

            }
            catch (Exception)
            {
            }

            result = item;
        }

        return result;
    }

    /// <summary>
    /// Loads (SourceID, FileID) rows for every error at the destination into the table given.
    /// sourceID is copied into each row as a string column. Unlike the backup methods, the
    /// destination is looked up as given, without reducing it to its root.
    /// </summary>
    public void		GetErrors(string destination, DataTable table, long sourceID)
    {
        IDataReader				reader;
        SQLiteCommand			command = null;

        reader = null;

        Open();

        if (null == table)
        {
            table = new DataTable();
        }

        long					DirectoryID;

        DirectoryID = GetDirectoryID(destination);

        if (DirectoryID != -1)
        {

			try
			{
				command = _connection.CreateCommand();
				command.CommandText = "SELECT @SourceID AS SourceID, FileID FROM ErrorFiles WHERE ErrorFiles.DirectoryID = @DirectoryID";
				command.Parameters.Add(DBFile.GetStringParam("@SourceID"));
				command.Parameters.Add(DBFile.GetInt64Param("@DirectoryID"));
				command.Parameters["@SourceID"].Value = sourceID.ToString(CultureInfo.CurrentCulture);
				command.Parameters["@DirectoryID"].Value = DirectoryID;

                try
                {
                    reader = command.ExecuteReader();

					// BeginLoadData suspends notifications and constraint checks while Load adds
					// the rows. EndLoadData in finally restores them.
					table.BeginLoadData();
					
                    table.Load(reader);
                }
                finally
                {
					table.EndLoadData();
					
                    if (null != reader)
                    {
                        reader.Close();
                    }

					object		disposableReader = reader;
					DisposeOf(ref disposableReader);
                }
            }
            finally
            {
				object		disposableCommand = command;
				DisposeOf(ref disposableCommand);
            }
		}
    }

    /// <summary>
    /// Reads the name, directory ID, size, HRESULT and failure time of one error file. When no row
    /// matches, the item is returned as constructed.
    /// </summary>
    public BackupErrorItem	GetBackupErrorItem(long FileID)
    {
        IDataReader				reader = null;
        BackupErrorItem result = new BackupErrorItem();
        SQLiteCommand			command = null;

        Open();

		try
		{
			command = _connection.CreateCommand();
			command.CommandText = "SELECT Files.FileName, Files.DirectoryID, ErrorFiles.Bytes, ErrorFiles.HRESULT, ErrorFiles.[Failed] FROM ErrorFiles INNER JOIN Files ON ErrorFiles.FileID = Files.FileID WHERE ErrorFiles.FileID = @FileID";
			command.Parameters.Add(DBFile.GetInt64Param("@FileID"));
			command.Parameters["@FileID"].Value = FileID;

            try
            {
                reader = command.ExecuteReader();

                if (reader.Read())
                {
                    result.name = reader.GetString(0);
                    result.directoryID = reader.GetInt64(1);
                    result.bytes = reader.GetInt64(2);
                    result.hresult = reader.GetInt32(3);

					// The Failed column is read as a DateTime and stored as a UTC FILETIME, that
					// is, 100-nanosecond ticks since 1601.
					System.DateTime	failedDateTime = reader.GetDateTime(4);
                    result.failed = failedDateTime.ToFileTimeUtc();
                }
            }
            finally
            {
                if (null != reader)
                {
                    reader.Close();
                }

				object		disposableReader = reader;
				DisposeOf(ref disposableReader);
            }
        }
        finally
        {
            object		disposableCommand = command;
            DisposeOf(ref disposableCommand);
        }

        return (result);
    }

    /// <summary>
    /// Returns an open reader over every error row as (FileID, DirectoryID). The caller must close
    /// it.
    /// </summary>
    public IDataReader	GetErrorFileReader()
    {
        SQLiteDataReader		reader = null;

        Open();

        if (null == _commandGetErrorFiles)
            _commandGetErrorFiles = PrepareGetErrorFilesCommand();

        reader = _commandGetErrorFiles.ExecuteReader();

        return reader;
    }

    /// <summary>
    /// Uses a throwaway COUNT command, disposed in finally even on the early returns. Returns true
    /// only when at least one matching row exists.
    /// </summary>
    [return: MarshalAs (UnmanagedType.U1)]
    public bool		HasShadowCopyFiles([MarshalAs (UnmanagedType.U1)] bool bInitial)
    {
        object					value;
        SQLiteCommand			command = null;

        Open();

        try
        {
            command = _connection.CreateCommand();
            if (bInitial)
            {
                command.CommandText = "SELECT COUNT(*) AS Expr1 FROM ShadowCopyFiles WHERE (InitialBackup = 1)";
            }
            else
            {
                command.CommandText = "SELECT COUNT(*) AS Expr1 FROM ShadowCopyFiles";
            }

            value = command.ExecuteScalar();

            if (null != value && typeof (DBNull) != value.GetType())
            {
                if (Convert.ToInt64(value) > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        finally
        {
            object		disposable = command;
            DisposeOf(ref disposable);
        }

        return false;
    }

    /// <summary>
    /// Both prepared variants are created on the first call, whichever one is asked for. The flag
    /// then chooses between InitialBackup rows only and all rows.
    /// </summary>
    public IDataReader	GetShadowCopyFileReader([MarshalAs (UnmanagedType.U1)] bool bInitial)
    {
        SQLiteDataReader		reader = null;

        Open();

        if (null == _commandGetShadowCopyFiles)
            _commandGetShadowCopyFiles = PrepareGetShadowCopyFilesCommand(true);

        if (null == _commandGetShadowCopyFilesAll)
            _commandGetShadowCopyFilesAll = PrepareGetShadowCopyFilesCommand(false);

        if (bInitial)
        {
            reader = _commandGetShadowCopyFiles.ExecuteReader();
        }
        else
        {
            reader = _commandGetShadowCopyFilesAll.ExecuteReader();
        }

        return reader;
    }
#endregion
}
