using Solmevio.Persistency;
/// <summary>
/// The Model holds a record for an Answer!
/// </summary>
public class Answer : OktModelBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public Answer()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "answer";

        // There are three columns. question_id ties this row to a question row by its id.
        m_vFields = new string[]{ 
            "id",
            "question_id",
            "answer"};
            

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
    public string answer
    {
        get
        {
            return GetString("answer");
        }
        // Like the other string setters here, this calls value.ToString(), so assigning null
        // throws before SetData is reached.
        set
        {
            SetData("answer", value.ToString());
        }
    }
}
