/*
 * Maps "theme" rows, keyed by id, with a name, a description and a jsondata text column that
 * QuestionEngine parses for question totals per difficulty. Two Theme objects are equal when their
 * ids match, and the debugger shows each one as "Theme: " followed by its name.
 */
using UnityEngine;
using Solmevio.Persistency;
using Solmevio.JSON;
using System.Diagnostics;

[DebuggerDisplay("{DebuggerDisplay}")]
public class Theme : OktModelBase
{
	public Theme() : base() 
	{
		m_sPrimaryKey = "id";
		m_sTableName = "theme";
		
		m_vFields = new string[] {
			"id", "name", "description", "jsondata" 
		};
	}
	
	public long id { get { return GetLong("id"); } set { SetData("id", value.ToString() ); } }
	public string name { get { return GetString("name"); } set { SetData("name", value.ToString() ); } }
	public string description { get { return GetString("description"); } set { SetData("description", value.ToString() ); } }
	public string jsondata { get { return GetString("jsondata"); } set { SetData("jsondata", value.ToString() ); } }

    #region Debug implementation
    public override bool Equals (object obj)
    {
        if(obj is Theme)
        {
            Theme other = (Theme)obj;
            return other.id == this.id;
        }

        return false;
    }

    public string DebuggerDisplay
    {
        get
        {
            return string.Format("Theme: " + this.name);
        }
    }
    #endregion
}
