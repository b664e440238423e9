// Stand-in for System.Data.OleDb, whose OleDbConnection.Open throws NotImplementedException under
// Mono: the same names hand on to Mono.Data.Sqlite, the connection string's Data Source being the
// database file. Its public types stand apart from System.Data, so a part may compile without it.
using System;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OleDb
{
    public class OleDbException : Exception
    {
        public OleDbException(string message, Exception inner) : base(message, inner) { }
    }

    public sealed class OleDbConnection
    {
        internal SqliteConnection Inner;
        private readonly string mConnectionString;

        public OleDbConnection(string connectionString)
        {
            mConnectionString = connectionString;
        }

        /// <summary>Opens the database file named by Data Source; a missing file or a string without one fails.</summary>
        public void Open()
        {
            Match m = Regex.Match(mConnectionString ?? string.Empty, @"(?:^|;)\s*Data Source\s*=\s*(?<file>[^;]+)", RegexOptions.IgnoreCase);
            if (!m.Success) throw new OleDbException("The connection string names no Data Source.", null);
            try
            {
                Inner = new SqliteConnection("Data Source=" + m.Groups["file"].Value.Trim() + ";FailIfMissing=True");
                Inner.Open();
            }
            catch (Exception ex)
            {
                Inner = null;
                throw new OleDbException(ex.Message, ex);
            }
        }

        public void Close()
        {
            if (Inner != null) Inner.Close();
        }
    }

    public sealed class OleDbCommand
    {
        private OleDbConnection mConnection;
        private readonly string mCommandText;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            mCommandText = cmdText;
            mConnection = connection;
        }

        public OleDbDataReader ExecuteReader()
        {
            if (mConnection == null || mConnection.Inner == null) throw new InvalidOperationException("ExecuteReader requires an open connection.");
            try
            {
                SqliteCommand cmd = new SqliteCommand(mCommandText, mConnection.Inner);
                return new OleDbDataReader(cmd.ExecuteReader());
            }
            catch (SqliteException ex)
            {
                throw new OleDbException(ex.Message, ex);
            }
        }
    }

    public sealed class OleDbDataReader
    {
        private SqliteDataReader mReader;

        internal OleDbDataReader(SqliteDataReader pReader) { mReader = pReader; }

        public bool Read() { return mReader.Read(); }

        /// <summary>The column's value as text, as OleDb converts a text column.</summary>
        public string GetString(int ordinal)
        {
            object v = mReader.GetValue(ordinal);
            if (v is string) return (string)v;
            throw new InvalidCastException("Specified cast is not valid.");
        }

        public void Close() { mReader.Close(); }
    }
}
