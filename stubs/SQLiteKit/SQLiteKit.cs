// Stand-in for the SQLite wrapper SQLiteDB / SQLiteQuery (global namespace), written from the calls
// in SqliteDataManager.cs: a thin adapter over the NuGet package SQLitePCLRaw.bundle_e_sqlite3.
// Values are bound as text to the unnamed "?" placeholders, in order.
using System;
using System.Collections.Generic;
using SQLitePCL;

/// <summary>One open database file.</summary>
public class SQLiteDB
{
	static SQLiteDB()
	{
		Batteries_V2.Init();
	}

	internal sqlite3 m_pHandle;

	/// <summary>Opens the file for reading and writing; a missing file becomes an empty database.</summary>
	public void Open(string sPath)
	{
		int iResult = raw.sqlite3_open_v2(sPath, out m_pHandle, raw.SQLITE_OPEN_READWRITE | raw.SQLITE_OPEN_CREATE, null);
		if (iResult != raw.SQLITE_OK)
		{
			string sError = raw.sqlite3_errstr(iResult).utf8_to_string();
			m_pHandle.Dispose();
			m_pHandle = null;
			throw new System.IO.IOException("SQLite: cannot open " + sPath + ": " + sError);
		}
	}

	public void Close()
	{
		if (m_pHandle != null)
		{
			raw.sqlite3_close_v2(m_pHandle);
			m_pHandle = null;
		}
	}

	public long LastInsertRowId()
	{
		return raw.sqlite3_last_insert_rowid(m_pHandle);
	}
}

/// <summary>One prepared statement on a SQLiteDB.</summary>
public class SQLiteQuery
{
	private readonly SQLiteDB m_pDB;
	private sqlite3_stmt m_pStatement;
	private int m_iNextParameter = 1;
	private bool m_bHasRow;

	public SQLiteQuery(SQLiteDB pDB, string sQuery)
	{
		m_pDB = pDB;
		if (raw.sqlite3_prepare_v2(pDB.m_pHandle, sQuery, out m_pStatement) != raw.SQLITE_OK)
		{
			string sError = Error();
			m_pStatement.Dispose();
			throw new Exception("SQLite: " + sError + " in: " + sQuery);
		}
	}

	/// <summary>Binds the next "?" to the value, as text.</summary>
	public void Bind(string sValue)
	{
		raw.sqlite3_bind_text(m_pStatement, m_iNextParameter++, sValue);
	}

	/// <summary>Runs the statement up to its next row; true when a row is there.</summary>
	public bool Step()
	{
		int iResult = raw.sqlite3_step(m_pStatement);
		m_bHasRow = (iResult == raw.SQLITE_ROW);
		if (m_bHasRow == false && iResult != raw.SQLITE_DONE)
		{
			throw new Exception("SQLite: " + Error());
		}
		return m_bHasRow;
	}

	/// <summary>The current row as column name to text (null for NULL); empty when there is no row.</summary>
	public Dictionary<string, string> ToDictionary()
	{
		Dictionary<string, string> vRow = new Dictionary<string, string>();
		if (m_bHasRow)
		{
			int iCount = raw.sqlite3_column_count(m_pStatement);
			for (int i = 0; i < iCount; ++i)
			{
				vRow[raw.sqlite3_column_name(m_pStatement, i).utf8_to_string()] = raw.sqlite3_column_text(m_pStatement, i).utf8_to_string();
			}
		}
		return vRow;
	}

	public void Release()
	{
		raw.sqlite3_finalize(m_pStatement);
	}

	private string Error()
	{
		return raw.sqlite3_errmsg(m_pDB.m_pHandle).utf8_to_string();
	}
}
