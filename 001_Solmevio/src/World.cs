/*
 * Maps "world" rows, keyed by id, holding integer namelok and descriptionlok values, a priority, a
 * difficult level, a collection_id and a special value; every setter stores its number as text in
 * the base model.
 */
using UnityEngine;
using Solmevio.Persistency;

public class World : OktModelBase
{
	public World() : base() 
	{
		m_sPrimaryKey = "id";
		m_sTableName = "world";
		
		m_vFields = new string[] {
			"id", "namelok", "descriptionlok", "priority", "difficult", "collection_id", "special" 
		};
	}
	
	public long id { get { return GetLong("id"); } set { SetData("id", value.ToString() ); } }
	public int namelok { get { return GetInt("namelok"); } set { SetData("namelok", value.ToString() ); } }
	public int descriptionlok { get { return GetInt("descriptionlok"); } set { SetData("descriptionlok", value.ToString() ); } }
	public int priority { get { return GetInt("priority"); } set { SetData("priority", value.ToString() ); } }
	public int difficult { get { return GetInt("difficult"); } set { SetData("difficult", value.ToString() ); } }
	public long collection_id { get { return GetLong("collection_id"); } set { SetData("collection_id", value.ToString() ); } }
	public int special { get { return GetInt("special"); } set { SetData("special", value.ToString() ); } }
}
