using Solmevio.Persistency;

/// <summary>
/// The Model holds a record for a friend!
/// </summary>
public class Friends : OktModelBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public Friends()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "friends";

        // There is one row per link. player_id owns the row and friend_id names the other player.
        // Both are stored as longs, like the row's own id.
        m_vFields = new string[]{ 
            "id",
            "player_id",
            "friend_id"};
    }

    /// <summary>
    /// The friendship local Id from Sqlite.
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
    /// The PlayerId assigned to this Player.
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
    /// The FriendId assigned to this Player.
    /// </summary>
    public long friend_id
    {
        get
        {
            return GetLong("friend_id");
        }
        set
        {
            SetData("friend_id", value.ToString());
        }
    }
}
