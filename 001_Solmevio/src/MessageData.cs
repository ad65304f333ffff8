/*
 * Wraps an FBMessage together with its sender, built either from a Hashtable or from an FBRequest.
 * The Hashtable path turns a nested sender table into PlayerData and then passes the remaining
 * keys to FBMessage. The request path keeps the raw FB user and also a PlayerData made from it.
 * State changes write straight into the wrapped message, and Read also tells the
 * MessageDataManager singleton when one exists.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Persistency;
using Solmevio.Social.Facebook;
using Solmevio.Patterns;

[System.Diagnostics.DebuggerDisplayAttribute("{DebuggerDisplay}")]
public class MessageData
{

    /// <summary>
    /// Created in both constructors before any parsing runs.
    /// </summary>
    private FBMessage m_pMessage;
    private PlayerData m_pSenderData;
    /// <summary>
    /// Set only on the FBRequest path; it stays null for messages read from a Hashtable.
    /// </summary>
    private FBUserData m_pFBSenderData;


    public MessageData(System.Collections.Hashtable pData)
    {
        m_pMessage = new FBMessage();
        FromHashtable(pData);
    }

    public MessageData(FBRequest pData)
    {
        m_pMessage = new FBMessage();
        FromFBRequest(pData);
    }

    public FBMessage GetData()
    {
        return m_pMessage;
    }

    public PlayerData GetSenderData()
    {
        return m_pSenderData;
    }

    public FBUserData GetFBSenderData()
    {
        return m_pFBSenderData;
    }

    /// <summary>
    /// IOktHashObject implementations.
    /// </summary>
    /// <param name="pData"></param>
    public void FromHashtable(System.Collections.Hashtable pData)
    {
        if (pData.ContainsKey("sender"))
        {
            Player pSender = new Player();
            pSender.FromHashtable((System.Collections.Hashtable)pData["sender"]);
            m_pSenderData = new PlayerData(pSender);
            // The sender entry is removed from the caller's table, which stays changed afterward.
            // The removal happens before the remaining keys go to FBMessage.
            pData.Remove("sender");
        }

        m_pMessage.FromHashtable(pData);
    }

    public void FromFBRequest(FBRequest pData)
    {
        m_pFBSenderData = pData.From;
        m_pSenderData = new PlayerData(pData.From);
        m_pMessage.FromFBRequest(pData);
    }

    public MESSAGE_CATEGORY GetCategory()
    {
        return m_pMessage.category;  
    }

    public MESSAGE_STATE GetState()
    {
        return m_pMessage.state;
    }

    /// <summary>
    /// States as the manager names them: a pending message is one not read yet.
    /// </summary>
    public static class STATE
    {
        public const MESSAGE_STATE PANDING = MESSAGE_STATE.NOT_READ;
    }

    /// <summary>
    /// My own methods.
    /// </summary>
    public void Consume()
    {
        // Marks the message accepted; unlike Read, it notifies no manager.
        m_pMessage.state = MESSAGE_STATE.ACCEPTED;
    }

    public void Read()
    {
        m_pMessage.state = MESSAGE_STATE.READ;
        // The state changes first, so the manager sees the message already marked read. Without a
        // manager only the local state changes.
        if (SingletonClass<MessageDataManager>.GetInstance() != null)
        {
            SingletonClass<MessageDataManager>.GetInstance().ReadMessageData(this);
        }
    }

    public string GetId()
    {
        if (m_pMessage != null)
        {
            return m_pMessage.id;
        }
        return "-1";
    }

    public string GetSenderID()
    {
        if (m_pMessage != null)
        {
            return m_pMessage.sender_id.ToString();
        }
        return "-1";
    }

    public string DebuggerDisplay
    {
        get
        {
            return string.Format("MessageData Id = {0}, SenderID = {1} ", GetId(), GetSenderID());
        }
    }
}
