/*
 * Routes model storage to up to five SQLite files. LoadConfig reads a downloaded XML file into one
 * dictionary that holds both slot-to-filename and model-to-slot entries. Connect opens the files
 * by slot, copying bundled databases to disk when they are missing and choosing the question
 * database by language. Each query method finds a database from the model's table name or an
 * explicit slot, connects on demand, and binds parameters as strings in order.
 */
using UnityEngine;
using System.Collections.Generic;
using Solmevio.Persistency;
using Solmevio.Debugging;
using Solmevio.Utils;
using Solmevio.Crypto;
using Solmevio.Localization;
using System.Xml;
using System;
using System.Collections;


public class SqliteDataManager : OktDataManagerBase
{
	// Private ****************************************************************
	
	private SQLiteDB[] m_vSqliteDb;
	
	// Public *****************************************************************
	
	public SqliteDataManager() : base()
	{
	}
	
	/// <summary>
	/// Looks up the table name in the config; a model with no mapping goes to slot "0". A slot
	/// above 4 throws IndexOutOfRangeException, and a slot that was never filled throws Exception.
	/// </summary>
	protected SQLiteDB GetSqlDB( string sModelName )
	{
		CheckConnection();
		
		SQLiteDB pDB = null;
		
		string sDB = "0";
		
		if( m_dConfig.ContainsKey(sModelName) )
		{
			m_dConfig.TryGetValue( sModelName, out sDB );
		}
		
		int iDB = int.Parse(sDB);

		pDB = m_vSqliteDb[iDB];
		
		if(pDB == null )
		{
			string error = "Database not Mapped for model " + sModelName;
			LogError ( error );
			throw new Exception(error);
		}
		
		return pDB;
	}
	
	protected SQLiteDB GetSqlDB( int iSlot )
	{
		if( IsConnected() == false )
		{
			// Unlike CheckConnection, this does not reload the config; Connect loads it only when
			// m_dConfig is null.
			Connect (m_dConfig);
		}
		
		SQLiteDB pDB = null;
		
		pDB = m_vSqliteDb[iSlot];
		
		if(pDB == null )
		{
			string error = "Database not Mapped for slot " + iSlot;
			
			LogError ( error );
			throw new Exception(error);
		}
		
		return pDB;
	}

	public void LoadConfig(string sXmlFile)
	{
		m_dConfig = new Dictionary<string, string>();
		
		XmlDocument pXml = new XmlDocument();
		
		TextAsset pText = new TextAsset();		
		
		pText = ( TextAsset )Resources.Load( sXmlFile, typeof(TextAsset) );
		
		string pText2 =	GameDataDownloader.GetInstance().GetFile( GameDataDownloader.FILES.DbConfig );
		pXml.LoadXml( pText2 ); 
		
		// For example, <db id="0" filename="Main"/> and <modelmapping db="1" model="theme"/> give
		// {"0":"Main","theme":"1"}. Both kinds share one dictionary, so a repeated key makes Add
		// throw ArgumentException. Model names must match table names, because GetSqlDB looks them
		// up by table name.
		XmlNodeList pNodeList = pXml.GetElementsByTagName("db");
		
		for(int i=0; i<pNodeList.Count; ++i)
		{
			string sSlot = pNodeList[i].Attributes["id"].Value;
			
			string sFile = pNodeList[i].Attributes["filename"].Value;
			
			m_dConfig.Add( sSlot, sFile );
		}
		
		pNodeList = pXml.GetElementsByTagName("modelmapping");
		
		for(int i=0; i<pNodeList.Count; ++i)
		{
			string sSlot = pNodeList[i].Attributes["db"].Value;
			
			string sModel = pNodeList[i].Attributes["model"].Value;
			
			m_dConfig.Add( sModel, sSlot );
		}
	}
	
	
	private void VerifyDatabase (string sDbName)
	{
		// Copies the bundled Resources asset GameSettings/<name> to disk only when no .dat file
		// exists. An existing file is never overwritten, and nothing is written if the asset is
		// missing.
		if( System.IO.File.Exists(FileUtility.GetPath(sDbName + ".dat")) == false)
		{
			TextAsset pText = ( TextAsset )Resources.Load( "GameSettings/" + sDbName, typeof(TextAsset) );
			
			if(pText != null)
			{
				FileUtility.SaveFile(sDbName + ".dat", pText.bytes, false);
			}
		}
	}
	
	public override bool Connect(Dictionary<string, string> dConfig)
	{
		// Returns false without reopening; Disconnect must run first to reconnect.
		if(m_bIsConnected)
		{
			Debug.LogWarning("Trying to connect DB while the DB is already Connected");
			return false;
		}

		if(dConfig == default(Dictionary<string, string>))
		{
			LoadConfig(string.Empty);
			dConfig = m_dConfig;
		}
		
		m_vSqliteDb = new SQLiteDB[5];
		
		string sFile = string.Empty;

		for(int i=0; i<5; i++)
		{
			// Slots are read from "0" upward and reading stops at the first gap, so a config with
			// "0" and "2" opens only slot 0.
			if( dConfig.ContainsKey(i.ToString()) == false )
				break;

			if (dConfig.TryGetValue(i.ToString(), out sFile))
			{
				// A filename containing "QuestionData" anywhere is opened per language instead of
				// directly.
				if(sFile.Contains("QuestionData"))
				{
					ConnectToQuestionsDb(dConfig, i);
				}
				else
				{
					m_vSqliteDb[i] = new SQLiteDB();
					
					try
					{
						VerifyDatabase( sFile );
						
						string sFullPath = FileUtility.GetPath( sFile + ".dat" );
						
						Log( "Connect to db " + i + " path: " + sFullPath, 1); 
						
						m_vSqliteDb[i].Open( sFullPath );
						// Marked connected only once the database has opened.
						m_bIsConnected = true;
					}
					catch(System.IO.IOException e)
					{
						// Only IOException is caught; the slot keeps an unopened SQLiteDB object
						// and the loop moves on.
						LogError( "Fail to open Database "+sFile+". Error: " + e.Message); 
					}
				}
			}
			else
			{
				LogError("Could not create/open DB " + sFile);
			}
		}
		
		// True once any non-question database has opened; the question database alone does not set
		// it.
		return m_bIsConnected;
	}

	private void ConnectToQuestionsDb(Dictionary<string, string> dConfig, int dbIndex)
	{
		// Requires a value exactly equal to "QuestionData", while Connect matches with Contains,
		// so a filename such as "QuestionData_x" reaches this method but opens nothing.
		if(dConfig.ContainsValue("QuestionData"))
		{
			string lang = "QuestionData_" + Lokaki.GetUsingLanguage();
			string fileName = FileUtility.GetPath( lang + ".dat" );
			m_vSqliteDb[dbIndex] = new SQLiteDB();

			// The language file is used only if it is already on disk; the default-language file
			// is first copied from resources when absent.
			if(FileUtility.Exists( fileName ) )
			{
				m_vSqliteDb[dbIndex].Open( fileName );	
			}
			else
			{

				lang = "QuestionData_" + Defs.LOKAKI_DEFAULT_LANGUAGE;
				VerifyDatabase(lang);
				fileName = FileUtility.GetPath( lang + ".dat" );
				m_vSqliteDb[dbIndex].Open( fileName );
			}
			
			Log( "Connect to db " + dbIndex + " path: " + fileName , 1); 
		}
	}
	
	public override void Disconnect ()
	{
		if(m_vSqliteDb == null)
			return;

		// Closes each open slot but keeps the array; Connect replaces the array later.
		for(int i=0; i<m_vSqliteDb.Length; i++)
		{
			if( m_vSqliteDb[i] != null )
			{
				m_vSqliteDb[i].Close();
			}
		}
		
		m_bIsConnected = false;
		
		Log( "Disconnected", 1); 
	}
	
	private void CheckConnection()
	{
		// Database Check
		if( IsConnected() == false )
		{
			// Reloads the XML config each time the connection is missing, then connects with it.
			LoadConfig(string.Empty);
			Connect (m_dConfig);
		}
	}
	
	public override List<T> Find<T>(string sCondition, params string[] vParameters) 
	{
		// This instance exists only to read the table name; sCondition is the full SQL statement.
		T pModel = new T(); 
		
		SQLiteQuery pQuery = new SQLiteQuery( GetSqlDB( pModel.GetTableName() ), sCondition );
		
		foreach(string s in vParameters)
		{
			pQuery.Bind( s );
		}
		
		List<T> pList = new List<T>();
		// Each row becomes a new model; a query with no rows gives an empty list.
		while( pQuery.Step() )
		{
			pModel = new T();
			pModel.Load( pQuery.ToDictionary() );
			pList.Add( pModel );
		}
		
		pQuery.Release();
		
		return pList;
	}

	public override T GetOne<T>(string sCondition, params string[] vParameters)
	{
		T pModel = new T(); 
		
		SQLiteQuery pQuery = new SQLiteQuery( GetSqlDB( pModel.GetTableName() ), sCondition );
		
		foreach(string s in vParameters)
		{
			pQuery.Bind( s );
		}

		if( pQuery.Step() )
		{
			pModel.Load( pQuery.ToDictionary() );
			pQuery.Release();
			
			return pModel;
		}

		pQuery.Release();
		
		// When there is no row, returns default(T), which is null for model classes.
		return default(T);
	}

	public override long Insert (IOktModel pModel)
	{
		pModel.PrepareforInsert();
		
		string sQuery;
		ArrayList pBinding;
		
		OktOrmUtility.BuildInsertQuery( pModel, pModel.GetFields(false), out sQuery, out pBinding );
		
		if(sQuery != string.Empty)
		{
			string sValues = string.Empty;
			try
			{
				SQLiteDB pDB = GetSqlDB(pModel.GetTableName());
				SQLiteQuery pQuery = new SQLiteQuery( pDB, sQuery );
				
				foreach(object pValue in pBinding)
				{
					pQuery.Bind( pValue.ToString() );
					sValues += "," + pValue.ToString();
				}
				
				pQuery.Step();
				
				pQuery.Release();
				
				// The row id comes from the database mapped for this table; -1 means the builder
				// produced no query.
				return pDB.LastInsertRowId();
			}
			catch(System.Exception e)
			{
				// Rethrown as a plain Exception that carries only the message.
				throw new System.Exception(e.Message);
			}
		}
		
		return -1;
	}
	
	
	public override bool Delete (IOktModel pModel)
	{
		CheckConnection();
		
		SQLiteQuery pQuery;
		
		string sQuery;
		ArrayList pBinding;
		
		OktOrmUtility.BuildDeleteQuery( pModel, pModel.GetFields(true), out sQuery, out pBinding );
		
		if(sQuery != string.Empty)
		{
			SQLiteDB pDB = GetSqlDB(pModel.GetTableName()); 
			
			pQuery = new SQLiteQuery( pDB, sQuery );
			
			foreach(object pValue in pBinding)
			{
				pQuery.Bind( pValue.ToString() );
			}
			
			pQuery.Step();
			
			pQuery.Release();
			
			// True whenever a delete statement ran, even if it matched no row.
			return true;
		}
		
		return false;
	}
	
	
	public override bool Save (IOktModel pModel)
	{
		CheckConnection();
		
		pModel.PrepareforSave();
		
		SQLiteQuery pQuery;
		
		string sQuery;
		ArrayList pBinding;
		
		OktOrmUtility.BuildUpdateQuery( pModel, pModel.GetFields(true), out sQuery, out pBinding );
		
		if(sQuery != string.Empty)
		{
			string sValues = string.Empty;
			try
			{
				SQLiteDB pDB		= GetSqlDB(pModel.GetTableName());
				pQuery				= new SQLiteQuery( pDB, sQuery );
				
				foreach(object pValue in pBinding)
				{
					pQuery.Bind( pValue.ToString() );
					sValues += "," + pValue.ToString();
				}
				
				bool bResult		= pQuery.Step();

				pQuery.Release();
				
				// The result of the single Step call.
				return bResult;
			}
			catch(System.Exception e)
			{
				throw new System.Exception(e.Message);
			}
		}
		
		return false;
	}

	public override Dictionary<string, string> ExecuteQuery(string sQuery, params string[] vParameters)
	{
		int targetDb = 0;

		if(vParameters.Length > 0)
		{
			// The first parameter picks the slot and is not bound; the rest bind in order, e.g.
			// ("1","42") queries slot 1 with "42". With no parameters, slot 0 is used.
			targetDb = int.Parse(vParameters[0]);
		}

		Dictionary<string, string> pResult = default(Dictionary<string, string>);
		SQLiteQuery pQuery;
		SQLiteDB pDB = GetSqlDB( targetDb );
		

		pQuery = new SQLiteQuery( pDB, sQuery );

		int i = 0;
		foreach(string sValue in vParameters)
		{
			if(i == 0)
			{
				i++;
				continue;
			}
			
			pQuery.Bind( sValue );
		}

		try
		{
			pQuery.Step();
			
			pResult = pQuery.ToDictionary(); 
			
			pQuery.Release();
		}
		catch(Exception e)
		{
			// On failure the connection is dropped and null is returned; the next GetSqlDB call
			// reconnects.
			Debug.LogError("Exception:" + e);
			Disconnect();
		}

		return pResult;
	}
}
