using Solmevio.Persistency;

/// <summary>
/// The Model holds a record for a Mission!
/// </summary>
public class Mission : OktModelBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public Mission()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "mission";
		
		// Each of the ten names must match a column of the mission table and the key its property
		// uses.
		m_vFields = new string[] {
			"id",
			"world_id",
			"reward_type",
			"quantity",
			"mission_type",
			"priority",
			"enabled",
			"reward",
			"mission_index", 
			"theme_id"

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
	/// The Mission's world_id.
	/// </summary>
	public long world_id {
		// A mission carries both its world_id and its own theme_id. The missiontheme table pairs
		// themes with missions as well.
		get {
			return GetLong ("world_id");
		}
		set {
			SetData ("world_id", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Mission's reward_type.
	/// </summary>
	public string reward_type {
		get {
			return GetString ("reward_type");
		}
		set {
			SetData ("reward_type", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Mission's quantity.
	/// </summary>
	public int quantity {
		get {
			return GetInt ("quantity");
		}
		set {
			SetData ("quantity", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Mission's mission_type.
	/// </summary>
	public string mission_type {
		get {
			return GetString ("mission_type");
		}
		set {
			SetData ("mission_type", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Mission's priority.
	/// </summary>
	public int priority {
		get {
			return GetInt ("priority");
		}
		set {
			SetData ("priority", value.ToString ());
		}
	}

	/// <summary>
	/// The Mission's enabled.
	/// </summary>
	public int enabled {
		// enabled is stored as an int, not a bool. reward_type and reward are text, and quantity
		// and priority are ints.
		get {
			return GetInt ("enabled");
		}
		set {
			SetData ("enabled", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Mission's reward.
	/// </summary>
	public string reward {
		get {
			return GetString ("reward");
		}
		set {
			SetData ("reward", value.ToString ());
		}
	}

	public int mission_index {
		get {
			return GetInt ("mission_index");
		}
		set {
			SetData ("mission_index", value.ToString ());
		}
	}

	/// <summary>
	/// The Mission's theme_id.
	/// </summary>
	public long theme_id {
		get {
			return GetLong ("theme_id");
		}
		set {
			SetData ("theme_id", value.ToString ());
		}
	}
}
