using Solmevio.Patterns;
using Solmevio.Web;
using Solmevio.Social.Facebook;
using Solmevio.JSON;

using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

/// <summary>
/// Collects Facebook app requests and server messages into one list, and tracks which ones are read
/// for the notification count.
/// </summary>
public class MessageDataManager : SingletonClass<MessageDataManager> {

    protected List<MessageData> m_lMessageData;
	protected bool m_bIsRequesting;
	/// <summary>
	/// Replies still awaited from the Facebook queries of the running request.
	/// </summary>
	protected int m_iPendingReplies;
    /// <summary>
    /// Read ids are kept only in memory, so they survive Clear but not an app restart.
    /// </summary>
    protected readonly List<string> m_sReadMessage = new List<string>();

    public MessageDataManager(){}

    public void RequestList( bool bForce = false )
    {
        if (m_bIsRequesting)
        {
            return;
        }

        if (!GameManager.GetInstance().IsOnline())
        {
            return;
        }

        if(bForce){
            Clear();
        }

        // A list that already exists means the data was loaded, so only a forced clear fetches
        // again.
        if(m_lMessageData == null){
            m_lMessageData = new List<MessageData>();

            m_bIsRequesting = true;
           if(OktDirect.Facebook != null && OktDirect.Facebook.IsLogged())
           {
                // Two queries share one callback. The busy flag clears when both have replied.
                m_iPendingReplies = 2;
                OktDirect.Facebook.GetObjectModule().GetObjectsAsked(OnGetAppRequests, true);
                OktDirect.Facebook.GetObjectModule().GetObjectsReceived(OnGetAppRequests, true);
            }
            else{
                m_bIsRequesting = false;
            }
        }
    }


    private void OnGetAppRequests(FBRequest[] vRequests){
        m_bIsRequesting = --m_iPendingReplies > 0;
        // An empty or failed (null) reply fires the event too, so the badge and the lists are refreshed.
        foreach(FBRequest pRequest in vRequests ?? new FBRequest[0]){
            MessageData pMessageData = new MessageData(pRequest);
            m_lMessageData.Add(pMessageData);
        }
       
        SingletonClass<TriggerManager>.GetInstance().TriggerOnMessageDataReceived(m_lMessageData);
    }

    protected void OnCallRequestEnergyMessagesResponse( OktWebRequestData pRequest, OktWebRequestResponse pResponse )
	{
		m_bIsRequesting = false;
		if (pResponse.Passed())
		{
            JsonObjectHelper pJson = GameWebService.GetJsonObjectResponse(pResponse);
            ArrayList messageList = pJson.ToArray("result");
            if(messageList != null){
                for(int i = 0; i < messageList.Count; i++)
                {
                    MessageData pMessageData = new MessageData((Hashtable)messageList[i]);
                    m_lMessageData.Add(pMessageData);
                }
            }
            SingletonClass<TriggerManager>.GetInstance().TriggerOnMessageDataReceived(m_lMessageData);
        }
    }

    public int GetNotificationCount()
    {
        int count = 0;
        if (m_lMessageData != null)
        {
            for (int i = 0; i < m_lMessageData.Count; i++)
            {
                MessageData pMessageData = m_lMessageData[i];
                // Only pending messages that have not been read count as notifications.
                if (pMessageData.GetState() == MessageData.STATE.PANDING && !m_sReadMessage.Contains(pMessageData.GetId()))
                {
                    count++;
                }
            }
        }
        return count;
    }

    public void ReadMessageData(MessageData pMessageData)
    {
        if (pMessageData != null && !m_sReadMessage.Contains(pMessageData.GetId()))
        {
            m_sReadMessage.Add(pMessageData.GetId());
        }
    }

    public void Clear(){
        m_lMessageData = null;
    }

    public List<MessageData> GetMessageDataList()
    {
        return m_lMessageData;
    }

    public bool IsDone()
    {
        return !m_bIsRequesting;
    }
}
