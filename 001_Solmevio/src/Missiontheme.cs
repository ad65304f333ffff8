using Solmevio.Persistency;

/// <summary>
/// The Model holds a record for a MissionTheme!
/// </summary>
public class Missiontheme : OktModelBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public Missiontheme()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "missiontheme";
		
		// Pairs one theme with one mission. Mission also holds a theme_id column of its own.
		m_vFields = new string[] {
			"id",
			"theme_id",
			"mission_id"

		};
    }
    /// <summary>
    /// Auto Increment from Sqlite.
    /// </summary>
    public long id
    {
        get
        {
            return GetLong("id");
        }
        set
        {
            SetData("id", value.ToString());
        }
    }

	/// <summary>
	/// The MissionTheme's theme_id.
	/// </summary>
	public long theme_id {
		get {
			return GetLong ("theme_id");
		}
		set {
			SetData ("theme_id", value.ToString ());
		}
	}
	
	/// <summary>
	/// The MissionTheme's mission_id.
	/// </summary>
	public long mission_id {
		get {
			return GetLong ("mission_id");
		}
		set {
			SetData ("mission_id", value.ToString ());
		}
	}
}
