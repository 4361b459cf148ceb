/*
 * Copies two SQLite files from streaming assets into persistent storage, then brings the player
 * database up to date with patch queries. InitCo runs the steps as nested coroutines, in order.
 * The game database is always overwritten, and the player database is copied only when it is
 * absent. Rows from the game database's dbpatch table are then added to the player's dbpatch table
 * with patched = 0. Every unpatched query is then run and flagged 1. The remaining helpers share
 * one connection, command and reader held in fields; the static DataSet helpers open their own
 * connection per call.
 */
using UnityEngine;
using System.Data;
using System.Collections;
using Mono.Data.SqliteClient;
using System.Collections.Generic;
using System;
using System.Text;
using System.IO;

namespace Zentabex
{
	
	public class PatchManager : MonoBehaviour
	{
		
		#region private members 	
		
		/// <summary>
		/// Set by Awake, or found in the scene the first time Instance is read before any Awake has
		/// run.
		/// </summary>
		private static PatchManager _instance;
		
		private string connection;

		/// <summary>
		/// These three fields are shared by OpenDB, BasicQuery, the insert and select helpers, and
		/// CloseDB. Each helper call replaces dbcmd and reader with new ones.
		/// </summary>
		private IDbConnection dbcon;
		private IDbCommand dbcmd;		
		private IDataReader reader;
		
		private StringBuilder builder;
		
		#endregion
		
		#region public members 
		
		/// <summary>
		/// Looks up a PatchManager in the scene only when none has registered itself yet, and keeps
		/// that object across scene loads.
		/// </summary>
		public static PatchManager Instance {
		    get {
		    	if(_instance == null) {
		    		_instance = (PatchManager) FindObjectOfType(typeof(PatchManager));
		    		DontDestroyOnLoad(_instance.gameObject);
		    	}
		    	return _instance;
		    }
		}
		
		private SQLiteDB db;
		
		#endregion
		
		#region initiate 
		
		/// <summary>
		/// The first instance survives scene loads, and any later PatchManager object is destroyed,
		/// so only one remains.
		/// </summary>
		void Awake() {
			if(_instance == null)
				{
				DontDestroyOnLoad(this.gameObject);
				_instance = this;
			}else if(_instance != this){
				Destroy(this.gameObject);
			}		
		}
		
		/// <summary>
		/// The work runs inside a coroutine, so the player database is not yet patched when Init
		/// returns.
		/// </summary>
		public void Init() {
			StartCoroutine(InitCo());
		}
		
		/// <summary>
		/// Each yield waits for the previous coroutine to finish. The patch copy opens both files
		/// in persistentDataPath, so both copies must be complete first, and execution reads the
		/// rows that the copy step inserted. Passing true replaces the game file every run. Passing
		/// false keeps an existing player file and its data.
		/// </summary>
		public IEnumerator InitCo() {
			yield return StartCoroutine (CopyDB2 ("doonadb.db", true));
			yield return StartCoroutine (CopyDB2 ("playerdb.db", false));
			yield return StartCoroutine (CopyQueryPatchToPlayerDBCo ());
			yield return StartCoroutine (ExecuteQueryPatchFromPlayerDBCo ());
		}
		
		#endregion
		
		/// <summary>
		/// Does the same work as CopyQueryPatchToPlayerDBCo, but synchronously.
		/// </summary>
		private void CopyQueryPatchToPlayerDB() {
			
			Debug.Log ("SQLiteManager.CopyQueryPatchToPlayerDB()");
			List<DBPatch> ls_db_patch = new List<DBPatch>();
			
			//open db
			SQLiteDB doonadb = new SQLiteDB();
			SQLiteDB playerdb = new SQLiteDB();
			string path_doonadb = Application.persistentDataPath + "/doonadb.db";
			string path_playerdb = Application.persistentDataPath + "/playerdb.db";
			doonadb.Open (path_doonadb) ;
			playerdb.Open (path_playerdb) ;
			
			//get patch query
			SQLiteQuery getqry_doonadb = new SQLiteQuery(doonadb, "select * from dbpatch");
			// All patch rows are buffered in memory and the game-database query is released before
			// any row is written to the player database.
			while(getqry_doonadb.Step()) {
				DBPatch dbPatch = new DBPatch(getqry_doonadb.GetInteger("patchId"),
                                              getqry_doonadb.GetString("query") );
				ls_db_patch.Add (dbPatch);
			}
			getqry_doonadb.Release ();
			
			//copy patch query which is not in playerdb
			for(int i=0; i<ls_db_patch.Count; i++) {
				int patchId = ls_db_patch[i].patchId;
				string query = ls_db_patch[i].query;
				SQLiteQuery getqry_playerdb = new SQLiteQuery (playerdb, "select count(*) as count from dbpatch where patchId=?");
				getqry_playerdb.Bind(patchId);
				getqry_playerdb.Step();
				// Checking each patchId means a patch already present in the player database,
				// patched or not, is never inserted again, so its flag is kept. Example: the game
				// database has patches 1, 2 and 3 and the player has 1 and 2, so only 3 is
				// inserted, with patched = 0.
				bool is_not_exist = (getqry_playerdb.GetInteger ("count") == 0);
				getqry_playerdb.Release();
				if(is_not_exist) {
					SQLiteQuery insertqry_playerdb = new SQLiteQuery(playerdb, "insert into dbpatch (patchId, query, patched) values (?, ?, 0)");
					insertqry_playerdb.Bind(patchId);
					insertqry_playerdb.Bind(query);
					insertqry_playerdb.Step();
					insertqry_playerdb.Release();
				}
			}
			
			//close db
			doonadb.Close();
			playerdb.Close();
			
		}
		
		/// <summary>
		/// All the work happens in the first frame, followed by one yield, so InitCo can wait on it
		/// like the copy steps.
		/// </summary>
		private IEnumerator CopyQueryPatchToPlayerDBCo() {
			
			Debug.Log ("SQLiteManager.CopyQueryPatchToPlayerDB()");
			List<DBPatch> ls_db_patch = new List<DBPatch>();
			
			//open db
			SQLiteDB doonadb = new SQLiteDB();
			SQLiteDB playerdb = new SQLiteDB();
			string path_doonadb = Application.persistentDataPath + "/doonadb.db";
			string path_playerdb = Application.persistentDataPath + "/playerdb.db";
			doonadb.Open (path_doonadb) ;
			playerdb.Open (path_playerdb) ;
			
			//get patch query
			SQLiteQuery getqry_doonadb = new SQLiteQuery(doonadb, "select * from dbpatch");
			while(getqry_doonadb.Step()) {
				DBPatch dbPatch = new DBPatch(getqry_doonadb.GetInteger("patchId"),
                                              getqry_doonadb.GetString("query") );
				ls_db_patch.Add (dbPatch);
			}
			getqry_doonadb.Release ();
			
			Debug.Log (ls_db_patch.Count);
			
			//copy patch query which is not in playerdb
			for(int i=0; i<ls_db_patch.Count; i++) {
				int patchId = ls_db_patch[i].patchId;
				string query = ls_db_patch[i].query;
				SQLiteQuery getqry_playerdb = new SQLiteQuery (playerdb, "select count(*) as count from dbpatch where patchId=?");
				getqry_playerdb.Bind(patchId);
				getqry_playerdb.Step();
				bool is_not_exist = (getqry_playerdb.GetInteger ("count") == 0);
				getqry_playerdb.Release();
				if(is_not_exist) {
					SQLiteQuery insertqry_playerdb = new SQLiteQuery(playerdb, "insert into dbpatch (patchId, query, patched) values (?, ?, 0)");
					insertqry_playerdb.Bind(patchId);
					insertqry_playerdb.Bind(query);
					insertqry_playerdb.Step();
					insertqry_playerdb.Release();
				}
			}
			
			//close db
			doonadb.Close();
			playerdb.Close();

			yield return null;			
		}
		
		/// <summary>
		/// Does the same work as ExecuteQueryPatchFromPlayerDBCo, but synchronously.
		/// </summary>
		private void ExecuteQueryPatchFromPlayerDB() {
			
			Debug.Log ("SQLiteManager.ExcuteQueryPatchFromPlayerDB()");
			
			//open db
			SQLiteDB playerdb = new SQLiteDB();
			string path_playerdb = Application.persistentDataPath + "/playerdb.db";
			playerdb.Open(path_playerdb);
			
			//get patch query
			SQLiteQuery qry = new SQLiteQuery(playerdb, "select * from dbpatch where patched = 0");
			List<DBPatch> list = new List<DBPatch>();
			while(qry.Step()) {
				DBPatch dbPatch = new DBPatch(qry.GetInteger("patchId"),
                                              qry.GetString("query") );
				list.Add (dbPatch);
			}
			qry.Release ();
			
			//execute patch query
			for(int i=0; i<list.Count; i++) {
				int patchId = list[i].patchId;
				string query = list[i].query;
				SQLiteQuery qryPatch = new SQLiteQuery(playerdb, query);
				qryPatch.Step();
				qryPatch.Release();
				
				SQLiteQuery updateDBFlag = new SQLiteQuery(playerdb, "update dbpatch set patched = 1 where patchId=?");
				updateDBFlag.Bind(patchId);
				updateDBFlag.Step();
				updateDBFlag.Release();
			}
			
			//close db
			playerdb.Close();
		}
		
		private IEnumerator ExecuteQueryPatchFromPlayerDBCo() {
			
			Debug.Log ("SQLiteManager.ExcuteQueryPatchFromPlayerDB()");
			
			//open db
			SQLiteDB playerdb = new SQLiteDB();
			string path_playerdb = Application.persistentDataPath + "/playerdb.db";
			playerdb.Open(path_playerdb);
			
			//get patch query
			SQLiteQuery qry = new SQLiteQuery(playerdb, "select * from dbpatch where patched = 0");
			List<DBPatch> list = new List<DBPatch>();
			while(qry.Step()) {
				DBPatch dbPatch = new DBPatch(qry.GetInteger("patchId"),
                                              qry.GetString("query") );
				list.Add (dbPatch);
			}
			qry.Release ();
			
			//execute patch query
			for(int i=0; i<list.Count; i++) {
				int patchId = list[i].patchId;
				string query = list[i].query;
				Debug.Log (query);			
				SQLiteQuery qryPatch = new SQLiteQuery(playerdb, query);
				qryPatch.Step();
				qryPatch.Release();
				
				SQLiteQuery updateDBFlag = new SQLiteQuery(playerdb, "update dbpatch set patched = 1 where patchId=?");
				updateDBFlag.Bind(patchId);
				updateDBFlag.Step();
				updateDBFlag.Release();
			}
			
			//close db
			playerdb.Close();

			yield return null;			
		}
		
		#region copy database to path
		
		/// <summary>
		/// On Android and iPhone, the file is read from streamingAssetsPath through WWW and written
		/// to persistentDataPath. On other platforms it is copied from
		/// streamingAssetsPath to Application.dataPath. When the target exists and forceOverwrite
		/// is false, nothing is copied.
		/// </summary>
		public void CopyDB(string databaseFile, bool forceOverwrite){
			//this is copy streaming path to persistant path
			string filePath = string.Empty;
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer) {
				filePath = Application.persistentDataPath + "/" + databaseFile;
				if (File.Exists(filePath) && !forceOverwrite){
					Debug.Log("file alreacy exist so copy is ignored : " + databaseFile);
				}else{
					WWW loadDB = new WWW(GetStreamingAssetUrl(databaseFile));
					while(!loadDB.isDone) {
					}
					// then save to Application.persistentDataPath
					if (File.Exists(filePath)){
						File.Delete(filePath);
					}
					File.WriteAllBytes(filePath, loadDB.bytes);
					Debug.Log("copying : " + databaseFile);
				}
			} else {
				filePath = Application.dataPath + "/" + databaseFile;
				if (File.Exists(filePath) && !forceOverwrite){
					Debug.Log("file alreacy exist so copy is ignored : " + databaseFile);
				}else{
					if (File.Exists(filePath)){
						File.Delete(filePath);
					}
					File.Copy(Application.streamingAssetsPath + "/" + databaseFile, filePath); 
					Debug.Log("copying : " + databaseFile);
				}
			}
			
		}

		/// <summary>
		/// WWW needs a URL: streamingAssetsPath carries its jar:file scheme (inside the app package)
		/// on Android and is a plain path elsewhere.
		/// </summary>
		private static string GetStreamingAssetUrl(string databaseFile){
			return (Application.streamingAssetsPath.Contains("://") ? "" : "file://") + Application.streamingAssetsPath + "/" + databaseFile;
		}

		/// <summary>
		/// On every platform the target is persistentDataPath. The source is loaded from
		/// streamingAssetsPath through WWW, and the coroutine waits for the download. When the
		/// target exists and forceOverwrite is false, the coroutine ends without loading anything.
		/// </summary>
		private IEnumerator CopyDB2(string databaseFile, bool forceOverwrite){
			//this is copy streaming path to persistant path
			
			string sourceFilePath = databaseFile;
			var destDir = string.Empty;
			var destFilePath = string.Empty;
			
			byte[] bytes = null;

			destDir = Application.persistentDataPath;
			destFilePath = destDir + "/" + databaseFile;
			
			if (File.Exists(destFilePath) && !forceOverwrite){
				Debug.Log("Copy is skipped : " + databaseFile);
			}else{
				sourceFilePath = GetStreamingAssetUrl(sourceFilePath);

				var loadDB = new WWW(sourceFilePath);							
				// Yielding the WWW pauses this coroutine until the load finishes, so the bytes
				// below are complete.
				yield return loadDB;
				
				bytes = loadDB.bytes;

				// When no bytes arrive, nothing is written and any existing target is left
				// unchanged.
				if (bytes != null) 
				{ 
					// FileMode.Create truncates an existing file, so an old copy is replaced
					// without being deleted first.
					using (FileStream destStream = new FileStream(destFilePath,
					                                                FileMode.Create, 
					                                                FileAccess.Write)) 
						{
						destStream.Write(bytes, 0, bytes.Length); 
						Debug.Log("Copy is complete : " + databaseFile); 
					}
					
				} 
			}
		}
		#endregion
		
		#region Replay core code
		
		/// <summary>
		/// Every platform reads from persistentDataPath, where InitCo copies and patches the
		/// databases. The connection string is kept in the connection field.
		/// </summary>
		private void OpenDB (string databaseFile){
			connection = GetConStr (databaseFile);
			
			Debug.Log ("Stablishing connection to: " + connection);
			dbcon = new SqliteConnection(connection);
			dbcon.Open();
			
		}
		/// <summary>
		/// Closes the reader, then the command, then the connection, and clears each field. Both
		/// reader and dbcmd must have been set by an earlier helper call.
		/// </summary>
		public void CloseDB(){
			reader.Close();
			reader = null;
			dbcmd.Dispose();
			dbcmd = null;
			dbcon.Close();
			dbcon = null;
		}
		#endregion
		
		#region Standard SQL functions 
		/// <summary>
		/// Returns the shared reader. Read it before calling another helper, because that call
		/// replaces it, and CloseDB closes it.
		/// </summary>
		public IDataReader BasicQuery(string query){
			dbcmd = dbcon.CreateCommand();
			dbcmd.CommandText = query;
			reader = dbcmd.ExecuteReader();
			return reader;		
		}
		
		/// <summary>
		/// col and colType are paired by index and need at least one entry. Example: name "t", col
		/// {id, name}, colType {INTEGER, TEXT} gives "CREATE TABLE t(id INTEGER, name TEXT)". Any
		/// exception is logged and returns false.
		/// </summary>
		public bool CreateTable(string name, string[] col, string[] colType){
			
			string query;
			query = "CREATE TABLE " + name + "(" + col[0] + " " + colType[0];
			for(int i=1; i<col.Length; i++){
				query += ", " + col[i] + " " + colType[i];
			}
			query += ")";
			try{
				dbcmd = dbcon.CreateCommand();
				dbcmd.CommandText = query;
				reader = dbcmd.ExecuteReader ();
			}catch (Exception e){
				Debug.Log(e);
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// The value is placed into the SQL as written, so a text value must carry its own quotes,
		/// such as "'abc'". Returns 1, or 0 after logging an exception.
		/// </summary>
		public int InsertIntoSingle(string tableName , string colName, string value){
			string query;
			query = "INSERT INTO " + tableName + "(" + colName + ") VALUES (" + value + ")";
			
			try{
				dbcmd = dbcon.CreateCommand();
				dbcmd.CommandText = query;
				reader = dbcmd.ExecuteReader ();
			}catch (Exception e){
				Debug.Log(e);
				return 0;
			}			
			
			return 1;
			
		}
		/// <summary>
		/// Both loops stop at col.Length, so values needs at least that many entries, and extra
		/// values are ignored. Example: col {a, b} and values {1, 2} give "INSERT INTO t(a, b)
		/// VALUES (1, 2)".
		/// </summary>
		public int InsertIntoSpecific(string tableName , string[] col, string[] values){
			
			string query;
			query = "INSERT INTO " + tableName + "(" + col[0];
			for(int i=1; i<col.Length; i++){
				query += ", " + col[i];
			}
			query += ") VALUES (" + values[0];
			for(int i=1; i<col.Length; i++){
				query += ", " + values[i];
			}
			query += ")";
			
			Debug.Log (query);
			
			try{
				dbcmd = dbcon.CreateCommand();
				dbcmd.CommandText = query;
				reader = dbcmd.ExecuteReader ();
			}catch (Exception e){
				Debug.Log(e);
				return 0;
			}			
			
			return 1;			
		}
		/// <summary>
		/// There is no column list, so values must cover the table's columns in their declared
		/// order.
		/// </summary>
		public int InsertInto(string tableName , string[] values){
				
			string query;
			query = "INSERT INTO " + tableName + " VALUES (" + values[0];
			for(int i=1; i<values.Length; i++){
				query += ", " + values[i];
			}
			query += ")";
			
			try{
				dbcmd = dbcon.CreateCommand();
				dbcmd.CommandText = query;
				reader = dbcmd.ExecuteReader ();
			}catch (Exception e){
				Debug.Log(e);
				return 0;
			}			
			
			return 1;			
		}
		
		/// <summary>
		/// The WHERE parts are joined without spaces. Example: wCol "id", wPar "=" and wValue "3"
		/// give "WHERE id=3". Each row becomes its own string array in the returned ArrayList, read
		/// with GetString.
		/// </summary>
		public ArrayList SingleSelectWhere (string tableName, string itemToSelect, string wCol, string wPar, string wValue){

			string query;
			query = "SELECT " + itemToSelect + " FROM " + tableName + " WHERE " + wCol + wPar + wValue;

			Debug.Log("SingleSelectWhere() : "+ query);
			
			dbcmd = dbcon.CreateCommand();
			dbcmd.CommandText = query;
			reader = dbcmd.ExecuteReader ();
			
			string[] results = new string[reader.FieldCount];
			Debug.Log(results.Length);
			ArrayList resultsArray = new ArrayList();
			while (reader.Read()){ 
				// A fresh array is made for each row, so earlier list entries are not overwritten.
				results = new string[reader.FieldCount];
				for (int i=0; i<reader.FieldCount; i++){
					Debug.Log (reader.GetString(i));
					results[i] = reader.GetString(i);
				}
				resultsArray.Add (results);
			}		
			
			return resultsArray;
			
		}
		
		#endregion		

			#region DataSet
		/// <summary>
		/// OpenDB uses it too: persistentDataPath, where InitCo copies and patches the databases.
		/// </summary>
		public static string GetConStr (string databaseFile){
			return "URI=file:" + Application.persistentDataPath + "/" + databaseFile;
		}
		/// <summary>
		/// Each result set becomes a DataTable whose columns take their names and types from the
		/// reader. The loop stops when NextResult is false, and also at the first set with no rows,
		/// so an empty result yields an empty DataSet.
		/// </summary>
		public static DataSet ExecuteDataSet (string databaseFile, SqliteCommand command){
			SqliteConnection connection = new SqliteConnection(GetConStr (databaseFile));
			// The given command is bound to a new connection that this method opens and closes.
			command.Connection = connection;
			
			connection.Open();
			SqliteDataReader dr = command.ExecuteReader();
			DataSet ds = new DataSet();
			while(dr.HasRows){
				
				DataTable dt = new DataTable();
				int fieldCount = dr.FieldCount;
				for (int i = 0; i < fieldCount; i++){
					dt.Columns.Add(dr.GetName(i), dr.GetFieldType(i));
				}
				dt.BeginLoadData();
				// One values array is reused across rows, because Rows.Add copies the values into
				// a new DataRow.
				object[] valueset = new object[fieldCount];
				while (dr.Read()){
					for (int i = 0; i < fieldCount; i++){
						valueset[i] = dr[i];
					}
					dt.Rows.Add(valueset);
				}
				dt.EndLoadData();
				ds.Tables.Add(dt);
				
				if (!dr.NextResult()){
					break;
				}
			}
			dr.Close();
			dr.Dispose();
			connection.Close();
			
			return ds;
		}
		/// <summary>
		/// Works like the overload above, but builds the command from the query text.
		/// </summary>
		public static DataSet ExecuteDataSet (string databaseFile, string query){
			SqliteConnection connection = new SqliteConnection (GetConStr(databaseFile));			
			SqliteCommand cmd = new SqliteCommand();
			cmd.Connection = connection;
			cmd.CommandText = query;
			
			connection.Open();
			SqliteDataReader dr = cmd.ExecuteReader();
			DataSet ds = new DataSet();
			while(dr.HasRows){
				
				DataTable dt = new DataTable();
				int fieldCount = dr.FieldCount;
				for (int i = 0; i < fieldCount; i++){
					dt.Columns.Add(dr.GetName(i), dr.GetFieldType(i));
				}
				dt.BeginLoadData();
				object[] valueset = new object[fieldCount];
				while (dr.Read()){
					for (int i = 0; i < fieldCount; i++){
						valueset[i] = dr[i];
					}
					dt.Rows.Add(valueset);
				}
				dt.EndLoadData();
				ds.Tables.Add(dt);

				if (!dr.NextResult()){
					break;
				}
			}
			dr.Close();
			dr.Dispose();
			connection.Close();

			return ds;
		}

			#endregion

	}
}
