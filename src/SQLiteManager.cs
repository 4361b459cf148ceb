/*
 * Keeps one SQLiteAsync per name: the first request creates it and later requests get the same
 * one. The manager lives on a single scene object, which Instance finds by name or creates. That
 * object survives scene loads only after its Start has run.
 */
using UnityEngine;
using Mono.Data.SqliteClient;
using System.Collections.Generic;

public class SQLiteManager : MonoBehaviour 
{
	static SQLiteManager instance = null;
	
	Dictionary<string, SQLiteAsync> dbs = new Dictionary<string, SQLiteAsync>();
	
	SQLiteManager(){
		
	}
	
	public SQLiteAsync GetSQLiteAsync(string name)
	{
		if(dbs.ContainsKey(name) == false)
		{
			dbs[name] = new SQLiteAsync();
		}
		return dbs[name];		
	}
	
	
	public static SQLiteManager Instance
	{
		get{
			if(instance == null){
				GameObject obj = GameObject.Find("SQLiteManager");
				if(obj == null){
					obj = new GameObject("SQLiteManager");
				}
				
				// If an object with this name already carries the component, that component is
				// reused instead of adding a second one.
				instance = obj.GetComponent<SQLiteManager>();
				if(instance == null){
	    			instance = obj.AddComponent<SQLiteManager>();
				}		
			}	
			return instance;	
		}
	}	
	// Use this for initialization
	void Start () 
	{
		DontDestroyOnLoad(gameObject);
	}
}
