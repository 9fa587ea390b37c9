// Stand-in for Mono.Data.Sqlite (Mono's SQLite provider): hands on to Microsoft.Data.Sqlite, so the database is real.
using System;
using System.Data;
using Ms = Microsoft.Data.Sqlite;

namespace Mono.Data.Sqlite
{
    public class SqliteConnection : IDisposable
    {
        readonly Ms.SqliteConnection m_conn;
        internal Ms.SqliteTransaction m_transaction;

        // Mono's "URI=file:<path>" becomes Microsoft's "Data Source=<path>".
        public SqliteConnection(string connectionString)
        {
            // unpooled: a closed connection lets its file go (the game deletes the database file and opens a new one)
            m_conn = new Ms.SqliteConnection(connectionString.Replace("URI=file:", "Data Source=") + ";Pooling=False");
        }

        public static string SQLiteVersion
        {
            get
            {
                using (var c = new Ms.SqliteConnection("Data Source=:memory:"))
                {
                    c.Open();
                    return c.ServerVersion;
                }
            }
        }

        public ConnectionState State { get { return m_conn.State; } }
        public void Open() { m_conn.Open(); }
        public void Close() { m_conn.Close(); }
        public void Dispose() { m_conn.Dispose(); }

        // Microsoft's provider wants each command inside a pending transaction to name it; Mono's does not.
        public SqliteCommand CreateCommand()
        {
            var cmd = m_conn.CreateCommand();
            if (m_transaction != null && m_transaction.Connection != null) cmd.Transaction = m_transaction;
            return new SqliteCommand(cmd);
        }

        public SqliteTransaction BeginTransaction()
        {
            m_transaction = m_conn.BeginTransaction();
            return new SqliteTransaction(m_transaction);
        }
    }

    public class SqliteCommand : IDisposable
    {
        readonly Ms.SqliteCommand m_cmd;

        internal SqliteCommand(Ms.SqliteCommand cmd)
        {
            m_cmd = cmd;
            Parameters = new SqliteParameterCollection(cmd.Parameters);
        }

        public string CommandText { get { return m_cmd.CommandText; } set { m_cmd.CommandText = value; } }
        public CommandType CommandType { get { return m_cmd.CommandType; } set { m_cmd.CommandType = value; } }
        public SqliteParameterCollection Parameters { get; }
        public int ExecuteNonQuery() { return m_cmd.ExecuteNonQuery(); }
        public SqliteDataReader ExecuteReader() { return new SqliteDataReader(m_cmd.ExecuteReader()); }
        public void Dispose() { m_cmd.Dispose(); }
    }

    public class SqliteParameterCollection
    {
        readonly Ms.SqliteParameterCollection m_params;

        internal SqliteParameterCollection(Ms.SqliteParameterCollection parameters) { m_params = parameters; }

        // Mono binds null as NULL; Microsoft's provider wants DBNull.
        public Ms.SqliteParameter AddWithValue(string parameterName, object value)
        {
            return m_params.AddWithValue(parameterName, value ?? DBNull.Value);
        }
    }

    public class SqliteDataReader : IDisposable
    {
        readonly Ms.SqliteDataReader m_reader;

        internal SqliteDataReader(Ms.SqliteDataReader reader) { m_reader = reader; }

        public int FieldCount { get { return m_reader.FieldCount; } }
        public bool Read() { return m_reader.Read(); }
        public string GetName(int i) { return m_reader.GetName(i); }
        public string GetDataTypeName(int i) { return m_reader.GetDataTypeName(i); }
        public object GetValue(int i) { return m_reader.GetValue(i); }
        public void Dispose() { m_reader.Dispose(); }
    }

    public class SqliteTransaction : IDisposable
    {
        readonly Ms.SqliteTransaction m_transaction;

        internal SqliteTransaction(Ms.SqliteTransaction transaction) { m_transaction = transaction; }

        public void Commit() { m_transaction.Commit(); }
        public void Rollback() { m_transaction.Rollback(); }
        public void Dispose() { m_transaction.Dispose(); }
    }

    public class SqliteException : Ms.SqliteException
    {
        public SqliteException(string message) : base(message, 1) { }
    }
}
