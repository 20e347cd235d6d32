// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which cannot be had here.
// Only the members that ConvertSCE calls; the SQL work is handed on to SQLite, and the
// .eds file is opened as a SQLite database holding the old tables.
using System;
using System.Data;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
    public sealed class SqlCeConnection : IDisposable
    {
        private readonly SQLiteConnection _connection;

        public SqlCeConnection(string connectionString)
        {
            // FailIfMissing: opening a database that is not there is an error, as in SQL CE.
            _connection = new SQLiteConnection(connectionString + "FailIfMissing = True;");
        }

        public void Open()
        {
            _connection.Open();
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(_connection.CreateCommand());
        }

        public void Dispose()
        {
            _connection.Dispose();
        }
    }

    public sealed class SqlCeCommand : IDisposable
    {
        private readonly SQLiteCommand _command;

        internal SqlCeCommand(SQLiteCommand command)
        {
            _command = command;
            Parameters = new SqlCeParameterCollection(command.Parameters);
        }

        public string CommandText
        {
            get { return _command.CommandText; }
            set { _command.CommandText = value; }
        }

        public SqlCeParameterCollection Parameters { get; private set; }

        public SqlCeParameter CreateParameter()
        {
            return new SqlCeParameter(_command.CreateParameter());
        }

        public void Dispose()
        {
            _command.Dispose();
        }

        public void Prepare()
        {
            _command.Prepare();
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(_command.ExecuteReader());
        }

        public SqlCeDataReader ExecuteReader(CommandBehavior behavior)
        {
            return new SqlCeDataReader(_command.ExecuteReader(behavior));
        }
    }

    public sealed class SqlCeParameterCollection
    {
        private readonly SQLiteParameterCollection _parameters;

        internal SqlCeParameterCollection(SQLiteParameterCollection parameters)
        {
            _parameters = parameters;
        }

        public SqlCeParameter Add(SqlCeParameter value)
        {
            _parameters.Add(value.Inner);
            return value;
        }

        public SqlCeParameter AddWithValue(string parameterName, object value)
        {
            return new SqlCeParameter(_parameters.AddWithValue(parameterName, value));
        }

        public void Clear()
        {
            _parameters.Clear();
        }
    }

    public sealed class SqlCeParameter
    {
        internal SqlCeParameter(SQLiteParameter inner)
        {
            Inner = inner;
        }

        internal SQLiteParameter Inner { get; private set; }

        public DbType DbType { get { return Inner.DbType; } set { Inner.DbType = value; } }
        public ParameterDirection Direction { get { return Inner.Direction; } set { Inner.Direction = value; } }
        public string ParameterName { get { return Inner.ParameterName; } set { Inner.ParameterName = value; } }
        public int Size { get { return Inner.Size; } set { Inner.Size = value; } }
        public object Value { get { return Inner.Value; } set { Inner.Value = value; } }
    }

    public sealed class SqlCeDataReader : IDisposable
    {
        private readonly SQLiteDataReader _reader;

        internal SqlCeDataReader(SQLiteDataReader reader)
        {
            _reader = reader;
        }

        public bool Read() { return _reader.Read(); }
        public int GetInt32(int i) { return _reader.GetInt32(i); }
        public long GetInt64(int i) { return _reader.GetInt64(i); }
        public bool GetBoolean(int i) { return _reader.GetBoolean(i); }
        public string GetString(int i) { return _reader.GetString(i); }
        public void Dispose() { _reader.Dispose(); }
    }
}
