/*
 * Maps one message row onto typed properties. The row holds sender and recipient player ids,
 * category and state as integers, a date string, a foreign key id, a title and the message body.
 * Every setter converts its value with ToString before SetData, so assigning a null string throws
 * NullReferenceException.
 */
using Solmevio.Persistency;

/// <summary>
/// The Model holds a record for a Message!
/// </summary>
public class Message : OktModelBase
{
  public Message()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "message";

        // Each name here is the literal key that the properties below pass to the base getters and
        // SetData.
        m_vFields = new string[]{ 
            "id",
            "sender_id",
            "player_id",
            "category",
            "state",
            "date",
            "fk_id",
            "title",
            "message"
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
    public long sender_id
    {
        get
        {
            return GetLong("sender_id");
        }
        set
        {
            SetData("sender_id", value.ToString());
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
    /// <summary>
    /// Category and state are stored and returned as plain integers through GetInt. This class does
    /// not convert them to or from any enum type.
    /// </summary>
    public int category
    {
        get
        {
            return GetInt("category");
        }
        set
        {
            SetData("category", value.ToString());
        }
    }
    public int state
    {
        get
        {
            return GetInt("state");
        }
        set
        {
            SetData("state", value.ToString());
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
    /// <summary>
    /// The column holds a single long link to another record. This class does not say which table
    /// that record belongs to.
    /// </summary>
    public long fk_id
    {
        get
        {
            return GetLong("fk_id");
        }
    set
    {
        SetData("fk_id", value.ToString());
        }
    }
    public string title
    {
        get
        {
            return GetString("title");
        }
        set
        {
            SetData("title", value.ToString());
        }
    }

    public string message
    {
        get
        {
            return GetString("message");
        }
        set
        {
            SetData("message", value.ToString());
        }
    }


}
