/*
 * Holds one in-memory social message, built either from a parsed Hashtable or from an FBRequest.
 * Both paths map the request type to a MESSAGE_CATEGORY and mark the message NOT_READ.
 */
using System.Collections;
using Solmevio.Social.Facebook;
using Solmevio.Types;

public class FBMessage
{
	public FBMessage ()
	{
	}

    private string m_iId;
    public string id {
        get { return m_iId; }
        set { m_iId = value; }
    }

	private long m_iSenderId;
	public long sender_id {
		get { return m_iSenderId; }
		set { m_iSenderId = value; }
	}

	private long m_iPlayerId;
	public long player_id {
		get { return m_iPlayerId; }
		set { m_iPlayerId = value; }
	}

	private MESSAGE_CATEGORY m_eCategory;
	public MESSAGE_CATEGORY category {
		get { return m_eCategory; }
		set { m_eCategory = value; }
	}

	private MESSAGE_STATE m_eState;
	public MESSAGE_STATE state {
		get { return m_eState; }
		set { m_eState = value; }
	}

	private string m_sDate;
	public string date {
		get { return m_sDate; }
		set { m_sDate = value; }
	}

	private string m_sMessage;
	public string message {
		get { return m_sMessage; }
		set { m_sMessage = value; }
	}

	public void FromHashtable(Hashtable pData)
	{
		if (pData == null)
			return;

        // The id is kept as text, and "0" is used when the key is absent.
        m_iId = pData.Contains("id") ? pData["id"].ToString() : "0";
		// The nested id is unboxed straight to long, so the cast throws InvalidCastException
		// unless the stored object is a boxed long. A missing "from" or "to" key gives 0.
		m_iSenderId = pData.Contains("from") ? (long)((Hashtable)pData["from"])["id"] : 0;
		m_iPlayerId = pData.Contains("to") ? (long)((Hashtable)pData["to"])["id"] : 0;

		// A missing "data" entry gives an empty type, which falls through to UNDEFINED below.
		string sType = pData.Contains ("data") ? ((Hashtable)pData ["data"]) ["type"].ToString () : string.Empty;

		// The comparison is case-sensitive: "AskFor" maps to REQUEST_ENERGY, "Sent" maps to
		// ENERGY_SENT, and anything else, including "askfor", maps to UNDEFINED.
		if (string.Compare (sType, "AskFor") == 0) {
			m_eCategory = MESSAGE_CATEGORY.REQUEST_ENERGY;
		} else if (string.Compare (sType, "Sent") ==0) {
			m_eCategory = MESSAGE_CATEGORY.ENERGY_SENT;
		} else {
			m_eCategory = MESSAGE_CATEGORY.UNDEFINED;
		}

		m_eState = MESSAGE_STATE.NOT_READ;
		m_sDate = pData.Contains("created_time") && pData["created_time"] != null ? pData["created_time"].ToString() : string.Empty; 
		m_sMessage = pData.Contains("message") && pData["message"] != null ? pData["message"].ToString() : string.Empty;
	}

    public void FromFBRequest(FBRequest pData)
    {
        if (pData == null)
            return;

        m_iId = pData.Id;
        // Convert.ToInt64 throws FormatException if the sender id text is not numeric. The player
        // id is always 0 on this path.
        m_iSenderId = System.Convert.ToInt64(pData.From.fbId);
        m_iPlayerId = 0;

        OktFBRequestType eType = pData.GetRequestType();

        if (eType == OktFBRequestType.AskFor)
        {
            m_eCategory = MESSAGE_CATEGORY.REQUEST_ENERGY;
        }
        else if (eType == OktFBRequestType.Sent)
        {
            m_eCategory = MESSAGE_CATEGORY.ENERGY_SENT;
        }
        else
        {
            m_eCategory = MESSAGE_CATEGORY.UNDEFINED;
        }

        m_eState = MESSAGE_STATE.NOT_READ;
        // These values are copied as they are, so they can be null here, whereas the Hashtable
        // path substitutes an empty string.
        m_sDate = pData.CreatedTime;
        m_sMessage = pData.Message;
    }

}
