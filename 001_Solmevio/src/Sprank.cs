/*
 * Maps rows of the "sprank" table, keyed by "id", that link a score to a player_id and a
 * mission_id; each property converts to and from the base model's string values.
 */
using UnityEngine;
using Solmevio.Persistency;

public class Sprank : OktModelBase
{
	public Sprank() : base() 
	{
		m_sPrimaryKey = "id";
		m_sTableName = "sprank";
		
		m_vFields = new string[] {
			"id", "score", "player_id", "mission_id" 
		};
	}
	
	public long id { get { return GetLong("id"); } set { SetData("id", value.ToString() ); } }
	public int score { get { return GetInt("score"); } set { SetData("score", value.ToString() ); } }
	public long player_id { get { return GetLong("player_id"); } set { SetData("player_id", value.ToString() ); } }
	public long mission_id { get { return GetLong("mission_id"); } set { SetData("mission_id", value.ToString() ); } }
}
