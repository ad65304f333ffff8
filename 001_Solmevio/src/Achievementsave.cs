/*
 * Maps one row of the achievementsave table onto typed properties. The constructor names the
 * table, its primary key and its column list. Each property reads its column through the base
 * class's typed getters and writes it back as a string through SetData. Progress, completed and
 * changed are held as integers, hash and sid as strings.
 */
using Solmevio.Persistency;

public class Achievementsave : OktModelBase
{
    public Achievementsave()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "achievementsave";

        // Each name here is the literal key that the properties below pass to GetLong, GetInt,
        // GetString and SetData, so renaming a column means changing both places.
        m_vFields = new string[]{ 
            "id",
            "player_id",
            "achievement_id",
            "progress",
            "completed",
            "hash",
            "changed",
			"sid"};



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
    public long player_id
    {
        get
        {
            return GetLong("player_id");
        }
        set
        {
            SetData("player_id", value.ToString());
        }
    }
    public long achievement_id
    {
        get
        {
            return GetLong("achievement_id");
        }
        set
        {
            SetData("achievement_id", value.ToString());
        }
    }
    public int progress
    {
        get
        {
            return GetInt("progress");
        }
        set
        {
            SetData("progress", value.ToString());
        }
    }
    public int completed
    {
        get
        {
            return GetInt("completed");
        }
        set
        {
            SetData("completed", value.ToString());
        }
    }
    public string hash
    {
        get
        {
            return GetString("hash");
        }
        set
        {
            SetData("hash", value.ToString());
        }
    }
    public int changed
    {
        get
        {
            return GetInt("changed");
        }
        set
        {
            SetData("changed", value.ToString());
        }
    }
  
    public string sid
    {
        get
        {
            return GetString("sid");
        }
        set
        {
            // Calls ToString on the value, so assigning null throws NullReferenceException here
            // before SetData is reached.
            SetData("sid", value.ToString());
        }
    }



}
