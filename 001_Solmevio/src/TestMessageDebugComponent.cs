/*
 * Debug IMGUI panel for energy messages. The Request list button asks GameWebService for energy
 * messages, and the response callback rebuilds m_lMessages from the JSON result. OnGUI then draws
 * one row per energy request or gift: a plain label once it is accepted, or a button that consumes
 * the message while it is pending. A separate callback turns a passed web response into a GiftData
 * and hands it to PlayerDataManager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TestMessageDebugComponent : MonoBehaviour 
{

	//----------------------------------------------------- MEMBERS
	private bool m_bEnabled = true;
	/// <summary>
	/// Starts empty, so no message rows are drawn before the first successful list response.
	/// </summary>
	List<MessageData> m_lMessages = new List<MessageData>();
	//----------------------------------------------------- UNITY METHODS
	//-----------------------------------------------------
	void OnGUI()
	{
		//
		// Common buttons.
		int iStay = 0;

		int iDefX = 80;
		int iDefWidth = 220;
		int iDefHeight = 30;
		int iBottomPadding = 10;
		int iShift = 40;

		// Enabled by default; once disabled, only the Enable button remains.
		if (!m_bEnabled)
		{
			if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Enable"))
			{
				m_bEnabled = true;
			}
		}
		else
		{

			//
			// Disable
			if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "DISABLE"))
			{
				m_bEnabled = false;
			}
			
			if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Request list"))
			{
				GameWebService.GetInstance().CallRequestEnergyMessages(OnCallRequestEnergyMessagesResponse);
			}

			if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Request Energy"))
			{
				GameWebService.GetInstance().CallProcessRequestEnergyMessage("1");
			}
			
			// Only REQUEST_ENERGY and ENERGY_SENT messages get a row; other categories take no row
			// at all. For an accepted message the button result is ignored, so it acts as a status
			// label.
			foreach(MessageData msg in m_lMessages)
			{
				if (msg.GetCategory() == MESSAGE_CATEGORY.REQUEST_ENERGY)
				{
					if (msg.GetState() ==  MESSAGE_STATE.ACCEPTED)
					{
						GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Life Sent to " + msg.GetSenderData().GetName());
					}
					else if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Send Life to " + msg.GetSenderData().GetName()))
					{
						msg.Consume();
					}
				}
				else if (msg.GetCategory() == MESSAGE_CATEGORY.ENERGY_SENT)
				{
					if (msg.GetState() ==  MESSAGE_STATE.ACCEPTED)
					{
						GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Life Accepted from " + msg.GetSenderData().GetName());
					}
					else if (GUI.Button(new Rect(iDefX, iStay++ * iShift + iBottomPadding, iDefWidth, iDefHeight), "Accept Life from " + msg.GetSenderData().GetName()))
					{
						msg.Consume();
					}
				}
			}
		}
	}
	
	private void OnAcceptEnergyResponse(Solmevio.Web.OktWebRequestData pRequest, Solmevio.Web.OktWebRequestResponse pResponse)
	{
		// Nothing happens unless the response passed. The whole JSON result becomes the GiftData's
		// hashtable and is handed over as a one-element array.
		if (pResponse.Passed())
		{
			Solmevio.JSON.JsonObjectHelper pJsonResponse = GameWebService.GetJsonObjectResult(pResponse);
			GiftData giftdata = new GiftData(pJsonResponse.ToHashtable());
			if(giftdata != null)
			{
				Solmevio.Patterns.SingletonClass<PlayerDataManager>.GetInstance().GiveGift(new GiftData[]{giftdata});
			}
		}
	}
	
	/**
	 * Callback called by <c>CallRequestEnergyMessages</c>.
	 * @param pRequest Web request object.
	 * @param pResponse Web response object.
	 */
	private void OnCallRequestEnergyMessagesResponse(Solmevio.Web.OktWebRequestData pRequest, Solmevio.Web.OktWebRequestResponse pResponse)
	{
		//
		// Passed.
		if (pResponse.Passed())
		{
			//
			// Get results
			Solmevio.JSON.JsonObjectHelper pJsonResponse = GameWebService.GetJsonObjectResponse(pResponse);
			
			//
			// Read messages
			ArrayList lMessageList = pJsonResponse.ToArray("result");
			// Cleared only after a passed response, so a failed request leaves the previous list
			// on screen. Clearing before adding keeps repeated requests from piling up duplicates.
			m_lMessages.Clear();

			// foreach casts each entry of the result array to Hashtable, so an entry of any other
			// type throws InvalidCastException.
			foreach (Hashtable message in lMessageList)
			{
				m_lMessages.Add(new MessageData(message));
			}

		}
	}
}
