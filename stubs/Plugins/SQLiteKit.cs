// Stand-in for the SQLite kit (SQLiteDB, SQLiteQuery, SQLiteAsync): hands on to Mono.Data.Sqlite.
using System;
using System.Globalization;
using Mono.Data.Sqlite;

public class SQLiteDB
{
	internal SqliteConnection connection;
	public void Open(string path) { connection = new SqliteConnection("URI=file:" + path); connection.Open(); }
	public void Close() { connection.Close(); }
}

public class SQLiteQuery
{
	readonly SqliteCommand command;
	SqliteDataReader reader;

	public SQLiteQuery(SQLiteDB db, string sql) { command = db.connection.CreateCommand(); command.CommandText = sql; }
	public void Bind(int value) { command.Parameters.Add(new SqliteParameter { Value = value }); }
	public void Bind(string value) { command.Parameters.Add(new SqliteParameter { Value = value }); }
	public bool Step() { if (reader == null) reader = command.ExecuteReader(); return reader.Read(); }
	object Value(string column) { object v = reader[column]; return v is DBNull ? null : v; }
	public string GetString(string column) { object v = Value(column); return v == null ? null : Convert.ToString(v, CultureInfo.InvariantCulture); }
	public int GetInteger(string column) => Convert.ToInt32(Value(column), CultureInfo.InvariantCulture);
	public float GetFloat(string column) => Convert.ToSingle(Value(column), CultureInfo.InvariantCulture);
	public void Release() { reader?.Close(); command.Dispose(); }
}

public class SQLiteAsync { }
