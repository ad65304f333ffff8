using Solmevio.Persistency;

/// <summary>
/// The Model holds a record for a Question!
/// </summary>
public class Question : OktModelBase
{
    /// <summary>
    /// Constructor.
    /// </summary>
    public Question()
    {
        m_sPrimaryKey = "id";
        m_sTableName = "question";
		
		// answer is one text column on the question row itself, separate from the answer table,
		// whose rows point back here by question_id.
		m_vFields = new string[] {
			"id",
			"theme_id",
			"question",
			"answer",
			"difficult",
            "tip",
			"generic",
			"image"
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
	/// The Question's theme_id.
	/// </summary>
	public long theme_id {
		get {
			return GetLong ("theme_id");
		}
		set {
			SetData ("theme_id", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Question's question.
	/// </summary>
	public string question {
		get {
			return GetString ("question");
		}
		set {
			SetData ("question", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Question's answer.
	/// </summary>
	public string answer {
		get {
			return GetString ("answer");
		}
		set {
			SetData ("answer", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Question's difficult.
	/// </summary>
	public int difficult {
		// difficult and generic are stored as ints.
		get {
			return GetInt ("difficult");
		}
		set {
			SetData ("difficult", value.ToString ());
		}
	}

    /// <summary>
    /// The tip associated with the Question
    /// </summary>
    public string tip
    {
        // tip and image are plain text columns.
        get
        {
            return GetString("tip");
        }
        set
        {
            SetData("tip", value.ToString());
        }
    }

	/// <summary>
	/// The Question's generic.
	/// </summary>
	public int generic {
		get {
			return GetInt ("generic");
		}
		set {
			SetData ("generic", value.ToString ());
		}
	}
	
	/// <summary>
	/// The Question's image.
	/// </summary>
	public string image {
		get {
			return GetString ("image");
		}
		set {
			SetData ("image", value.ToString ());
		}
	}
}
