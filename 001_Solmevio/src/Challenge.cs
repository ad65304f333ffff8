/*
 * Maps one row of the challenge table between two players onto typed properties. FromJson can also
 * fill it from a JSON string. Answers, questions, scores and the scoreboard are kept as raw JSON
 * text, and ids and links to the previous and next challenge are kept as longs. LoadDefaultData
 * runs the base defaults first and then sets its own starting values. FromJson overwrites only the
 * keys it reads and leaves every other column as it was.
 */
using Solmevio.Persistency;
using Solmevio.JSON;

public class Challenge : OktModelBase
{
    public Challenge()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "challenge";

        // Each name here is the literal key that the properties below pass to the base getters and
        // SetData, so renaming a column means changing both places.
        m_vFields = new string[] { 
            "id",
            "theme_id",
            "date",
            "expiration",
            "player1_id",
            "player2_id",
            "player1_answers_json",
            "player2_answers_json",
            "thread_id",
			"questions_json",
			"winner_id", 
			"stage", 
			"scores_json", 
			"last_challenge", 
			"next_challenge",
			"scoreboard_json"
        };
    }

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

    public long theme_id
    {
        get
        {
            return GetLong("theme_id");
        }
        set
        {
            SetData("theme_id", value.ToString());
        }
    }

    public string date
    {
        get
        {
            return GetString("date");
        }
        set
        {
            SetData("date", value.ToString());
        }
    }

    public string expiration
    {
        get
        {
            return GetString("expiration");
        }
        set
        {
            SetData("expiration", value.ToString());
        }
    }

    public long player1_id
    {
        get
        {
            return GetLong("player1_id");
        }
        set
        {
            SetData("player1_id", value.ToString());
        }
    }

    public long player2_id
    {
        get
        {
            return GetLong("player2_id");
        }
        set
        {
            SetData("player2_id", value.ToString());
        }
    }

    public string player1_answers_json
    {
        get
        {
            return GetString("player1_answers_json");
        }
        set
        {
            // The value is passed through without ToString, so the null that FromJson supplies for
            // a missing key reaches SetData instead of throwing here. The other JSON, stage and
            // questions setters do the same.
            SetData("player1_answers_json", value);
        }
    }

    public string player2_answers_json
    {
        get
        {
            return GetString("player2_answers_json");
        }
        set
        {
            SetData("player2_answers_json", value);
        }
    }

    public long thread_id
    {
        get
        {
            return GetLong("thread_id");
        }
        set
        {
            SetData("thread_id", value.ToString());
        }
    }
		
	public string questions_json
	{
		get
		{
			return GetString("questions_json");
		}
		set
		{
	 			SetData("questions_json", value);
		}
	}
	
	public long winner_id 
	{
		get
		{
			return GetLong ("winner_id");
		}
		set 
		{
			SetData ("winner_id", value.ToString ());
		}
	}
	
	public string stage 
	{
		get 
		{
			return GetString ("stage");		
		}
		set 
		{
			SetData ("stage", value);
		}	
	}
	
	public string scores_json
	{
		get 
		{
			return GetString ("scores_json");		
		}
		set 
		{
			SetData ("scores_json", value);
		}	
	}
	
	public long last_challenge
	{
		get
		{
			return GetLong ("last_challenge");
		}
		set 
		{
			SetData ("last_challenge", value.ToString ());
		}
	}
	
	public long next_challenge
	{
		get
		{
			return GetLong ("next_challenge");
		}
		set 
		{
			SetData ("next_challenge", value.ToString ());
		}
	}

    public string scoreboard_json
    {
        get
        {
            return GetString("scoreboard_json");
        }
        set
        {
            // Unlike the other JSON columns, this setter calls ToString, so assigning null throws
            // NullReferenceException.
            SetData("scoreboard_json", value.ToString());
        }
    }

    /// <summary>
    /// The base defaults are applied first, so the three assignments below override whatever the
    /// base set for these columns. A new challenge starts with no linked previous or next challenge
    /// (0) and winner_id -1.
    /// </summary>
    public override void LoadDefaultData()
    {
        base.LoadDefaultData();

        last_challenge = 0;
        next_challenge = 0;

        winner_id = -1;
    }

    /// <summary>
    /// Missing numeric keys become -1 and missing string keys become null. For example,
    /// {"id":5,"stage":"x"} gives id 5, stage "x", both player ids -1 and both answer strings null.
    /// The date, expiration, thread_id, winner_id and scoreboard_json columns are not touched.
    /// </summary>
    public void FromJson(string sJson)
    {
        JsonObjectHelper oJson = new JsonObjectHelper(sJson);

        id = oJson.GetLong("id", -1);
        player1_id = oJson.GetLong("player1_id", -1);
        player2_id = oJson.GetLong("player2_id", -1);
        player1_answers_json = oJson.GetString("player1_answers_json", null);
        player2_answers_json = oJson.GetString("player2_answers_json", null);
        scores_json = oJson.GetString("scores_json", null);
        questions_json = oJson.GetString("questions_json", null);
        stage = oJson.GetString("stage", null);
        theme_id = oJson.GetLong("theme_id", -1);
        // A missing key gives -1 here, while LoadDefaultData uses 0 for the same two columns.
        last_challenge = oJson.GetLong("last_challenge", -1);
        next_challenge = oJson.GetLong("next_challenge", -1);
    }
}
