/*
 * Reads SQLite's built-in sqlite_master catalog, whose rows describe each table, index, view and
 * trigger by name, owning table, root page and creating SQL; all five columns are exposed as
 * strings.
 */
using UnityEngine;
using Solmevio.Persistency;

public class Sqlitemaster : OktModelBase
{
	public Sqlitemaster() : base() 
	{
		m_sPrimaryKey = "id";
		m_sTableName = "sqlite_master";
		
		m_vFields = new string[] {
			"type", "name", "tbl_name", "rootpage", "sql" 
		};
	}
	
	public string type { get { return GetString("type"); } set { SetData("type", value.ToString() ); } }
	public string name { get { return GetString("name"); } set { SetData("name", value.ToString() ); } }
	public string tbl_name { get { return GetString("tbl_name"); } set { SetData("tbl_name", value.ToString() ); } }
	public string rootpage { get { return GetString("rootpage"); } set { SetData("rootpage", value.ToString() ); } }
	public string sql { get { return GetString("sql"); } set { SetData("sql", value.ToString() ); } }
}
