/*
 * Maps one knownquestion row onto typed properties. Each row links a player to a question id and a
 * theme id, all stored as longs through the base class.
 */
using Solmevio.Persistency;


/// <summary>
/// The Model holds a record for a KnownQuestion!
/// </summary>
public class Knownquestion : OktModelBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public Knownquestion()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "knownquestion";

        // Each name here is the literal key that the properties below pass to GetLong and SetData.
        m_vFields = new string[]{ 
            "id",
            "player_id",
            "question_id",
            "theme_id"};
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
    public long question_id
    {
        get
        {
            return GetLong("question_id");
        }
        set
        {
            SetData("question_id", value.ToString());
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
}
