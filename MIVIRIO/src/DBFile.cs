using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices;

namespace MIVIRIO
{
    /// <summary>
    /// One SQLite database file. It is made through the virtual Create() when it does not exist,
    /// and while open it keeps one transaction running: the write commands registered with Add are
    /// pointed at each new transaction after a commit.
    /// </summary>
    public abstract class DBFile : IDisposable
    {
        protected SQLiteConnection _connection;
        protected SQLiteTransaction _transaction;
        protected SQLiteCommand _commandIdentity;
        private readonly List<SQLiteCommand> _commands = new List<SQLiteCommand>();
        private string _fileName;

        /// <summary>
        /// A relative file name is kept in the app's data folder, beside the event log.
        /// </summary>
        protected void Init(string fileName)
        {
            _fileName = System.IO.Path.Combine(EventLogger.DataFolder, fileName);
        }

        protected SQLiteTransaction Transaction
        {
            get { return _transaction; }
        }

        protected string ConnectionString
        {
            get { return String.Format("Data Source = {0}; Default Timeout = 60; Synchronous = Full; Journal Mode = Delete; UseUTF16Encoding = True;", _fileName); }
        }

        protected abstract void Create();

        public void Open()
        {
            if (!System.IO.File.Exists(_fileName))
            {
                System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(_fileName));
                Create();
            }
            if (null == _connection)
                _connection = new SQLiteConnection(ConnectionString);
            if (ConnectionState.Open != _connection.State)
            {
                _connection.Open();
                BeginTransaction();
            }
        }

        public void Close()
        {
            if (null != _connection && ConnectionState.Open == _connection.State)
            {
                if (null != _transaction)
                {
                    _transaction.Commit();
                    _transaction.Dispose();
                    _transaction = null;
                }
                _connection.Close();
            }
        }

        public virtual void BeginTransaction()
        {
            _transaction = _connection.BeginTransaction();
            foreach (SQLiteCommand command in _commands)
                command.Transaction = _transaction;
        }

        public void CommitTransaction()
        {
            if (null != _transaction)
            {
                _transaction.Commit();
                _transaction.Dispose();
                _transaction = null;
                BeginTransaction();
            }
        }

        /// <summary>
        /// Registers a write command, so it follows the current transaction.
        /// </summary>
        protected void Add(SQLiteCommand command)
        {
            _commands.Add(command);
        }

        protected SQLiteCommand PrepareIdentityCommand()
        {
            SQLiteCommand command = _connection.CreateCommand();
            command.CommandText = "SELECT last_insert_rowid()";
            command.Prepare();
            return command;
        }

        /// <summary>
        /// A command holding the script stored as embedded resource "&lt;id&gt;.&lt;type&gt;" of the
        /// module that hModule stands for.
        /// </summary>
        protected SQLiteCommand CreateCommand(IntPtr hModule, int id, string type)
        {
            string name = String.Format("{0}.{1}", id, type);
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (Module module in assembly.GetModules())
                {
                    if (Marshal.GetHINSTANCE(module) != hModule)
                        continue;
                    using (Stream stream = assembly.GetManifestResourceStream(name))
                    {
                        if (null == stream)
                            continue;
                        using (StreamReader reader = new StreamReader(stream))
                        {
                            SQLiteCommand command = _connection.CreateCommand();
                            command.CommandText = reader.ReadToEnd();
                            return command;
                        }
                    }
                }
            }
            throw new MissingManifestResourceException(name);
        }

        public static SQLiteParameter GetStringParam(string name)
        {
            return new SQLiteParameter(name, DbType.String);
        }

        public static SQLiteParameter GetInt64Param(string name)
        {
            return new SQLiteParameter(name, DbType.Int64);
        }

        public static SQLiteParameter GetInt32Param(string name)
        {
            return new SQLiteParameter(name, DbType.Int32);
        }

        public static SQLiteParameter GetBoolParam(string name)
        {
            return new SQLiteParameter(name, DbType.Boolean);
        }

        public static void DisposeOf(ref object obj)
        {
            IDisposable disposable = obj as IDisposable;
            if (null != disposable)
                disposable.Dispose();
            obj = null;
        }

        protected void DisposeUnmanagedResources()
        {
            Close();
        }

        protected virtual void Dispose(bool disposing)
        {
            Close();
            if (disposing && null != _connection)
            {
                _connection.Dispose();
                _connection = null;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
