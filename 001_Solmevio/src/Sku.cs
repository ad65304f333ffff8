/*
 * Maps rows of the "sku" table, keyed by "id", to typed properties that read and write the base
 * model's string data; numbers are stored as their text.
 */
using UnityEngine;
using Solmevio.Persistency;

public class Sku : OktModelBase
{
	public Sku() : base() 
	{
		m_sPrimaryKey = "id";
		m_sTableName = "sku";
		
		m_vFields = new string[] {
			"id", "name", "package", "description" 
		};
	}
	
	public long id { get { return GetLong("id"); } set { SetData("id", value.ToString() ); } }
	public string name { get { return GetString("name"); } set { SetData("name", value ); } }
	public string package { get { return GetString("package"); } set { SetData("package", value ); } }
	public string description { get { return GetString("description"); } set { SetData("description", value ); } }
}
