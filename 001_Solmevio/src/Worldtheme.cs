/*
 * Maps "worldtheme" rows, each pairing a theme_id with a world_id under its own id, so one theme
 * can appear in several rows.
 */
using UnityEngine;
using Solmevio.Persistency;

public class Worldtheme : OktModelBase
{
	public Worldtheme() : base() 
	{
		m_sPrimaryKey = "id";
		m_sTableName = "worldtheme";
		
		m_vFields = new string[] {
			"id", "theme_id", "world_id" 
		};
	}
	
	public long id { get { return GetLong("id"); } set { SetData("id", value.ToString() ); } }
	public long theme_id { get { return GetLong("theme_id"); } set { SetData("theme_id", value.ToString() ); } }
	public long world_id { get { return GetLong("world_id"); } set { SetData("world_id", value.ToString() ); } }
}
