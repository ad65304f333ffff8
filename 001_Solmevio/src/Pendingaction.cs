using Solmevio.Persistency;

/// <summary>
/// The Model holds a record for a PendingAction!
/// Used to process Actions that take place while
/// our User is Offline.
/// </summary>
public class Pendingaction : OktModelBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public Pendingaction()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "pendingaction";

        // There are five columns. raw holds the action's payload as text, and category is free
        // text, not an enum.
        m_vFields = new string[]{ 
            "id",
            "player_id",
            "category",
            "raw",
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
    /// <summary>
    /// The Player Id assigned to this Save.
    /// </summary>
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
    /// The Category of this Save.
    /// </summary>
    public string category
    {
        get
        {
            return GetString("category");
        }
        set
        {
            SetData("category", value.ToString());
        }
    }

    /// <summary>
    /// The Raw/Json of this Save.
    /// </summary>
    public string raw
    {
        get
        {
            return GetString("raw");
        }
        set
        {
            SetData("raw", value.ToString());
        }
    }

    /// <summary>
    /// This class has no PrepareforInsert override, so sid is never derived here and keeps whatever
    /// the caller sets.
    /// </summary>
    public string sid
    {
        get
        {
            return GetString("sid");
        }
        set
        {
            SetData("sid", value.ToString());
        }
    }


}
