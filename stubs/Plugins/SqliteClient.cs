// Stand-in for Mono.Data.SqliteClient: thin wrappers handing on to Mono.Data.Sqlite.
using System;
using System.Data;
using S = Mono.Data.Sqlite;

namespace Mono.Data.SqliteClient
{
	public class SqliteConnection : IDbConnection
	{
		internal readonly S.SqliteConnection inner;
		public SqliteConnection(string connectionString) { inner = new S.SqliteConnection(connectionString); }
		public string ConnectionString { get => inner.ConnectionString; set => inner.ConnectionString = value; }
		public int ConnectionTimeout => inner.ConnectionTimeout;
		public string Database => inner.Database;
		public ConnectionState State => inner.State;
		public IDbTransaction BeginTransaction() => inner.BeginTransaction();
		public IDbTransaction BeginTransaction(IsolationLevel level) => inner.BeginTransaction(level);
		public void ChangeDatabase(string name) => inner.ChangeDatabase(name);
		/// <summary>
		/// Gives a Mono.Data.Sqlite command, whereas the real client's CreateCommand gives this
		/// namespace's SqliteCommand.
		/// </summary>
		public IDbCommand CreateCommand() => inner.CreateCommand();
		public void Open() => inner.Open();
		public void Close() => inner.Close();
		public void Dispose() => inner.Dispose();
	}

	/// <summary>
	/// Unlike the real class, this one implements no IDbCommand and offers only Connection,
	/// CommandText and ExecuteReader.
	/// </summary>
	public class SqliteCommand
	{
		readonly S.SqliteCommand inner = new S.SqliteCommand();
		SqliteConnection connection;
		public SqliteConnection Connection { get => connection; set { connection = value; inner.Connection = value?.inner; } }
		public string CommandText { get => inner.CommandText; set => inner.CommandText = value; }
		public SqliteDataReader ExecuteReader() => new SqliteDataReader(inner.ExecuteReader());
	}

	public class SqliteDataReader : IDisposable
	{
		readonly S.SqliteDataReader inner;
		internal SqliteDataReader(S.SqliteDataReader reader) { inner = reader; }
		public bool HasRows => inner.HasRows;
		public int FieldCount => inner.FieldCount;
		public object this[int i] => inner[i];
		public string GetName(int i) => inner.GetName(i);
		public Type GetFieldType(int i) => inner.GetFieldType(i);
		public bool Read() => inner.Read();
		public bool NextResult() => inner.NextResult();
		public void Close() => inner.Close();
		public void Dispose() => inner.Dispose();
	}
}
