using Solmevio.Persistency;

/// <summary>
/// The Model holds a record for a MissionSave!
/// </summary>
public class Missionsave : OktModelBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public Missionsave()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "missionsave";

        m_vFields = new string[]{ 
            "id",
            "player_id",
            "mission_id",
            "stars",
            "score",
            "hash",
            "changed",
			"sid"};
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
	/// The MissionSave's player_id.
	/// </summary>
	public long player_id {
		get {
			return GetLong ("player_id");
		}
		set {
			SetData ("player_id", value.ToString ());
		}
	}
	
	/// <summary>
	/// The MissionSave's mission_id.
	/// </summary>
	public long mission_id {
		get {
			return GetLong ("mission_id");
		}
		set {
			SetData ("mission_id", value.ToString ());
		}
	}
	
	/// <summary>
	/// The MissionSave's stars.
	/// </summary>
	public int stars {
		get {
			return GetInt ("stars");
		}
		set {
			SetData ("stars", value.ToString ());
		}
	}

    /// <summary>
    /// The MissionSave's score.
    /// </summary>
    public int score
    {
        get
        {
            return GetInt("score");
        }
        set
        {
            SetData("score", value.ToString());
        }
    }
	
	/// <summary>
	/// The MissionSave's hash.
	/// </summary>
	public string hash {
		get {
			return GetString ("hash");
		}
		set {
			SetData ("hash", value.ToString ());
		}
	}
	
	/// <summary>
	/// The MissionSave's changed.
	/// </summary>
	public int changed {
		get {
			return GetInt ("changed");
		}
		set {
			SetData ("changed", value.ToString ());
		}
	}
	
	/// <summary>
	/// The MissionSave's virtual primary key.
	/// </summary>
	public string sid {
		get {
			return GetString ("sid");
		}
		set {
			SetData ("sid", value.ToString ());
		}
	}

    /// <summary>
    /// The base defaults run first. Then a fresh save has no stars, score 0 and changed set to 1,
    /// so it starts out marked as changed. sid stays empty until PrepareforInsert fills it.
    /// </summary>
    public override void LoadDefaultData()
    {
        base.LoadDefaultData();

        stars = 0;
        changed = 1;
        sid = string.Empty;
        score = 0;
    }

    /// <summary>
    /// sid is player_id followed by mission_id as text, built after the base step. Both ids must be
    /// set before insert, for example player 12 on mission 3 gives "123".
    /// </summary>
    public override void PrepareforInsert()
    {
        base.PrepareforInsert();
        sid = player_id + string.Empty + mission_id;
    }
}
