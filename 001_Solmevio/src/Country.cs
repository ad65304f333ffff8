using Solmevio.Persistency;

/// <summary>
/// The Model holds a record for a Country!
/// </summary>
public class Country : OktModelBase
{
	/// <summary>
	/// Constructor.
	/// </summary>
	public Country ()
	{
		m_sPrimaryKey = "id";
		m_sTableName = "country";
		
		// There are three columns. lokaki_id_name is read and written as a long, not as text, and
		// flag is a string.
		m_vFields = new string[] {
			"id",
			"lokaki_id_name",
			"flag"};
	}
    /// <summary>
    /// Auto Increment from Sqlite.
    /// </summary>
    public long id
	{
		get {
			return GetLong ("id");
		}
		set {
			SetData ("id", value.ToString ());
		}
	}

	public long lokaki_id_name {
		get {
			return GetLong ("lokaki_id_name");
		}
		set {
			SetData ("lokaki_id_name", value.ToString ());
		}
	}
    public string flag
    {
        get
        {
            return GetString("flag");
        }
        set
        {
            SetData("flag", value.ToString());
        }
    }

}
