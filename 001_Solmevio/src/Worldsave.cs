using Solmevio.Persistency;
using System;

/// <summary>
/// The Model holds a record for a WorldSave!
/// </summary>
public class Worldsave : OktModelBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public Worldsave()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "worldsave";
		
		// requisite_complete is an int, not a bool. date is text.
		m_vFields = new string[] {
			"id",
			"player_id",
			"world_id",
			"stars",
			"date",
			"hash",            
            "requisite_complete",
			"changed",
			"sid"
		};
    }

    /// <summary>
    /// The base defaults run first. Then no stars, changed set to 1 and an empty sid. date gets the
    /// local time when the defaults load, formatted by DateTime.ToString in the current culture, so
    /// its text differs between device settings.
    /// </summary>
    public override void LoadDefaultData()
    {
        base.LoadDefaultData();

        stars = 0;
        changed = 1;
        sid = string.Empty;
        date = DateTime.Now.ToString();
    }

    /// <summary>
    /// sid is player_id followed by world_id as text, set after the base step. Both must be set
    /// before insert, for example player 4 in world 10 gives "410".
    /// </summary>
    public override void PrepareforInsert()
    {
        base.PrepareforInsert();
        sid = player_id + string.Empty + world_id;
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

	/// <summary>
	/// The WorldSave's player_id.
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
	/// The WorldSave's world_id.
	/// </summary>
	public long world_id {
		get {
			return GetLong ("world_id");
		}
		set {
			SetData ("world_id", value.ToString ());
		}
	}
	
	/// <summary>
	/// The WorldSave's stars.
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
	/// The WorldSave's date.
	/// </summary>
	public string date{
		get {
			return GetString ("date");
		}
		set {
			SetData ("date", value.ToString ());
		}
	}
	
	/// <summary>
	/// The WorldSave's hash.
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
    /// The WorldSave's requisite_complete.
    /// </summary>
    public int requisite_complete
    {
        get
        {
            return GetInt("requisite_complete");
        }
        set
        {
            SetData("requisite_complete", value.ToString());
        }
    }

    /// <summary>
    /// The WorldSave's changed.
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
	/// The WorldSave's sid virtual id.
	/// </summary>
	public string sid {
		get {
			return GetString ("sid");
		}
		set {
			SetData ("sid", value.ToString ());
		}
	}
}
