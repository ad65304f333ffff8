using System.Collections.Generic;
using Solmevio.Persistency;

/// <summary>
/// The Model holds a record for a Player!
/// </summary>
[System.Diagnostics.DebuggerDisplay("Id = {id}, Name = {name}, Vip = {vip}")]
public class Player : OktModelBase
{
	/// <summary>
	/// Constructor.
	/// </summary>
	public Player ()
	{
		// The debugger shows a player by its id, name and vip value.
		m_sPrimaryKey = "id";
		m_sTableName = "player";
		
		// Each of these forty names must match a column of the player table and the key its
		// property uses.
		m_vFields = new string[] {
			"id",
            "sku_id",
			"name",
			"last_login",
			"level",
			"title",
			"location",
			"coins",
			"energy",
			"last_refill",
			"vip",
			"json",
			"login_type",
			"image_url",
			"fb_id",
			"stats_json",
			"current_world",
			"hash",
			"uid",
			"device_uid",
			"device_model",
			"device_os",
			"install_version",
			"current_version",
			"first_login",
			"language",
			"synched",
			"trialtimespan",
			"save_version",
			"last_reward",
			"platform",
			"last_logout", 
			"current_mission", 
			"xp",
			"tuto_json", 
			"last_daily_question", 
			"rep_country_id",
			"last_season_placement",
			"season_reward",
			"segment"
		};
	}

    /// <summary>
    /// Set the Default values for a new Player.
    /// </summary>
    public override void LoadDefaultData()
    {
        // The base defaults run first. Then a new player gets sku_id 1, level 1, an empty
        // image_url, and starts on mission 1 of world 1. Every other column keeps what the base
        // step gave it.
        base.LoadDefaultData();

        sku_id = 1L;

        level = 1; 
        image_url = string.Empty; 
        current_mission = 1;
        current_world = 1;
    }

    /// <summary>
    /// This adds nothing to the base step. Unlike the save records, no sid is derived for a player.
    /// </summary>
    public override void PrepareforInsert()
    {
        base.PrepareforInsert();
    }

    /// <summary>
    /// Builds a map of fifteen of the forty columns, keyed by column name. Name, uid, hash,
    /// language and the device columns are among those left out. Every value goes through ToString,
    /// so numbers come out as plain text, for example coins 250 becomes "250".
    /// </summary>
    public Dictionary<string, string> ToDictonaryAlternative()
    {
        return new Dictionary<string, string>()
        {
            { "id", id.ToString()              },
            { "last_refill", last_refill.ToString()     },
            { "last_reward", last_reward.ToString()     },
            { "last_logout", last_logout.ToString()     },
            { "coins", coins.ToString()            },
            { "energy", energy.ToString()           },
            { "current_world", current_world.ToString()    },
            { "stats_json", stats_json.ToString()       },
            { "synched", synched.ToString()          },
            { "fb_id", fb_id.ToString()      },
            { "current_mission", current_mission.ToString()},
            { "xp", xp.ToString()          },
            { "level", level.ToString()          },
            { "sku_id", sku_id.ToString()},
            { "tuto_json", tuto_json.ToString()}
        };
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
    /// The Player's sku_id.
    /// </summary>
    public long sku_id
    {
        get
        {
            return GetLong("sku_id");
        }
        set
        {
            SetData("sku_id", value.ToString());
        }
    }
	
	/// <summary>
	/// The Player's name.
	/// </summary>
	public string name {
		get {
			return GetString ("name");
		}
		set {
			SetData ("name", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's last_login.
	/// </summary>
	public string last_login {
		get {
			return GetString ("last_login");
		}
		set {
			SetData ("last_login", value.ToString ());
		}
	}

	/// <summary>
	/// The Player's level.
	/// </summary>
	public int level {
		get {
			return GetInt ("level");
		}
		set {
			SetData ("level", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's title.
	/// </summary>
	public string title {
		get {
			return GetString ("title");
		}
		set {
			SetData ("title", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's location.
	/// </summary>
	public string location {
		get {
			return GetString ("location");
		}
		set {
			SetData ("location", value.ToString ());
		}
	}

	/// <summary>
	/// The Player's coins.
	/// </summary>
	public int coins {
		// coins and energy are plain ints, and nothing here keeps them within a range.
		get {
			return GetInt ("coins");
		}
		set {
			SetData ("coins", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's energy.
	/// </summary>
	public int energy {
		get {
			return GetInt ("energy");
		}
		set {
			SetData ("energy", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's last_refill.
	/// </summary>
	public string last_refill {
		// Times such as last_login, last_refill, last_reward and last_logout are stored as text,
		// so any comparison needs them parsed first.
		get {
			return GetString ("last_refill");
		}
		set {
			SetData ("last_refill", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's vip.
	/// </summary>
	public int vip {
		get {
			return GetInt ("vip");
		}
		set {
			SetData ("vip", value.ToString ());
		}
	}

	/// <summary>
	/// The Player's json.
	/// </summary>
	public string json {
		get {
			return GetString ("json");
		}
		set {
			SetData ("json", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's login_type.
	/// </summary>
	public string login_type {
		get {
			return GetString ("login_type");
		}
		set {
			SetData ("login_type", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's image_url.
	/// </summary>
	public string image_url {
		get {
			return GetString ("image_url");
		}
		set {
			SetData ("image_url", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's fb_id.
	/// </summary>
	public string fb_id {
		get {
			return GetString ("fb_id");
		}
		// Unlike every other setter here, this passes value straight to SetData without ToString.
		// A null is handed on instead of throwing in the setter.
		set {
			SetData ("fb_id", value);
		}
	}

	/// <summary>
	/// The Player's stats_json.
	/// </summary>
	public string stats_json {
		get {
			return GetString ("stats_json");
		}
		set {
			SetData ("stats_json", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's current_world.
	/// </summary>
	public long current_world {
		get {
			return GetLong ("current_world");
		}
		set {
			SetData ("current_world", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's hash.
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
	/// The Player's uid.
	/// </summary>
	public string uid {
		get {
			return GetString ("uid");
		}
		set {
			SetData ("uid", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's device_uid.
	/// </summary>
	public string device_uid {
		get {
			return GetString ("device_uid");
		}
		set {
			SetData ("device_uid", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's device_model.
	/// </summary>
	public string device_model {
		get {
			return GetString ("device_model");
		}
		set {
			SetData ("device_model", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's device_os.
	/// </summary>
	public string device_os {
		get {
			return GetString ("device_os");
		}
		set {
			SetData ("device_os", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's install_version.
	/// </summary>
	public string install_version {
		get {
			return GetString ("install_version");
		}
		set {
			SetData ("install_version", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's current_version.
	/// </summary>
	public string current_version {
		get {
			return GetString ("current_version");
		}
		set {
			SetData ("current_version", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's first_login.
	/// </summary>
	public string first_login {
		get {
			return GetString ("first_login");
		}
		set {
			SetData ("first_login", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's language.
	/// </summary>
	public string language{
		get {
			return GetString ("language");
		}
		set {
			SetData ("language", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's synched.
	/// </summary>
	public int synched {
		// synched, vip and save_version are ints, while trialtimespan is a long.
		get {
			return GetInt ("synched");
		}
		set {
			SetData ("synched", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's trialtimespan.
	/// </summary>
	public long trialtimespan {
		get {
			return GetLong ("trialtimespan");
		}
		set {
			SetData ("trialtimespan", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's save_version.
	/// </summary>
	public int save_version {
		get {
			return GetInt ("save_version");
		}
		set {
			SetData ("save_version", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's last_reward.
	/// </summary>
	public string last_reward {
		get {
			return GetString ("last_reward");
		}
		set {
			SetData ("last_reward", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's platform.
	/// </summary>
	public string platform {
		get {
			return GetString ("platform");
		}
		set {
			SetData ("platform", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Player's last_logout.
	/// </summary>
	public string last_logout {
		get {
			return GetString ("last_logout");
		}
		set {
			SetData ("last_logout", value.ToString ());
		}
	}
	
	/// <summary>
	/// current_mission and current_world are longs, and both default to 1 for a new player.
	/// </summary>
	public long current_mission {
		get {
			return GetLong ("current_mission");
		}
		set {
			SetData ("current_mission", value.ToString ());
		}
	}
	
	public int xp {
		get {
			return GetInt ("xp");
		}
		set {
			SetData ("xp", value.ToString ());
		}
	}

	/// <summary>
	/// tuto_json and stats_json hold JSON as text, and ToDictonaryAlternative copies both.
	/// </summary>
	public string tuto_json {
		get {
			return GetString ("tuto_json");
		}
		set {
			SetData ("tuto_json", value.ToString ());
		}
	}
	
	/// <summary>
	/// rep_country_id is an int, while the other ids in this record are longs.
	/// </summary>
	public int rep_country_id {
		get {
			return GetInt ("rep_country_id");
		}
		set {
			SetData ("rep_country_id", value.ToString ());
		}
	}

	/// <summary>
	/// last_daily_question is text, like the other time columns.
	/// </summary>
	public string last_daily_question
	{
		get
		{
			return GetString ("last_daily_question");
		}
		set
		{
				SetData ("last_daily_question", value.ToString ());
		}
	}
	
	public int   last_season_placement
	{
		get
		{
			return GetInt ("last_season_placement");
		}
		set
		{
			SetData ("last_season_placement", value.ToString ());
		}
	}
	
	public string season_reward
	{
		get
		{
			return GetString ("season_reward");
		}
		set
		{
			SetData ("season_reward", value.ToString ());
		}
	}
	
	public string segment
	{
		get
		{
			return GetString ("segment");
		}
		set
		{
			SetData ("segment", value.ToString ());
		}
	}
	
	

}
