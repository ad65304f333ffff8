/*
 * Shows one incoming energy message and lets the player act on it. SetMessageData binds the
 * message, fills the sender view and calls SetState. SetState picks the localized description and
 * button text by category, and shows the accept button only for unread or read messages.
 * RequestConsume starts the request for the message's category and shows the loading sprite that
 * Start placed over the accept button. The completion callbacks hide that sprite, consume the
 * message and call Refresh, which reruns SetMessageData so the view shows the new state.
 */
using UnityEngine;
using System.Diagnostics;
using Solmevio.Localization;
using Solmevio.Spawnpool;
using Solmevio.Utils;
using Solmevio.Patterns;
using Solmevio.Sound;
using Solmevio.Web;
using Solmevio.Trigger;
using Solmevio.JSON;
using System;
using static OktDirect;

[DebuggerDisplay("{DebuggerDisplay}")]
public class MessageDataView : AutoReferenceMonoBehaviour
{
	[SerializeField] protected PlayerDataView m_pPlayerDataView;
	[SerializeField] protected UIOktButton m_buttonAccept;
	[SerializeField] protected GameObject m_pContentDone;
	[SerializeField] protected UILabel m_labelDescription;
	
	protected GameObject 	m_pLoadingSprite;
	protected MessageData 	m_pMessageData;
	
	protected void Start()
	{
		// The loading sprite is a new instance of the pool's prefab. Without a pool it stays null,
		// and SetLoadingVisible then only toggles the button.
		SpawnPool pLoadingPool = LoadingUtility.GetPool();
		if(pLoadingPool != null)
		{
			GameObject pLoadingSprite = GameObject.Instantiate(pLoadingPool.GetPrefab()) as GameObject;
			m_pLoadingSprite = pLoadingSprite.gameObject;
			
			if(m_buttonAccept != null)
			{
				Transform pButtonTransform = m_buttonAccept.transform;
				Transform pLoadingTransform = m_pLoadingSprite.transform;
				
				// Taking the button's parent and local position puts the spinner exactly where the
				// button sits.
				pLoadingTransform.parent 	= pButtonTransform.parent;
				pLoadingTransform.localScale = Vector3.one;
				pLoadingTransform.localPosition = pButtonTransform.localPosition;
				
				
				UIWidget loadingWidget = m_pLoadingSprite.GetComponent<UIWidget>();
				if(loadingWidget != null)
				{
					if(m_buttonAccept.m_pTextLabel != null)
					{
						// A depth one above the button's text label, or above the button widget,
						// draws the spinner over the button.
						loadingWidget.depth = m_buttonAccept.m_pTextLabel.depth + 1;
					}
					else
					{
						loadingWidget.depth = m_buttonAccept.GetComponent<UIWidget>().depth + 1;
					}
				}
			}
		}
	}

	public void SetMessageData(MessageData pMessageData)
	{
		m_pMessageData = pMessageData;
		
		if(pMessageData != null)
		{
			// m_pPlayerDataView is used without a null check, so it must be assigned whenever a
			// non-null message is set.
			m_pPlayerDataView.SetData(pMessageData.GetSenderData());
			SetState(pMessageData.GetCategory(), pMessageData.GetState());
		}
	}
	
	public void SetState(MESSAGE_CATEGORY eCategory, MESSAGE_STATE eState)
	{
		if(m_labelDescription != null && m_buttonAccept != null)
		{
		
			string sDescription = null;
			string sButtonLabel = null;
						
			if(eCategory == MESSAGE_CATEGORY.ENERGY_SENT)
			{
				sDescription = Lokaki.GetText(TextId.data_message_sent_you_energy);
				sButtonLabel = Lokaki.GetText(TextId.data_message_button_take_energy);
			}
			else if(eCategory == MESSAGE_CATEGORY.REQUEST_ENERGY)
			{
				sDescription = Lokaki.GetText(TextId.data_message_requested_you_energy);
				sButtonLabel = Lokaki.GetText(TextId.data_message_button_send_energy);
			}
				
			// Categories other than the two energy ones leave the description null, which hides
			// the label.
			if(string.IsNullOrEmpty(sDescription))
			{
				m_labelDescription.gameObject.SetActive(false);
			}
			else
			{
				m_labelDescription.gameObject.SetActive(true);
				m_labelDescription.text = sDescription;
			}
			
			if(m_buttonAccept.m_pTextLabel != null)
			{
				// The button text falls back to the OK text when no category text was chosen.
				if(string.IsNullOrEmpty (sButtonLabel)) sButtonLabel = Lokaki.GetText(TextId.button_ok);
				m_buttonAccept.m_pTextLabel.text = sButtonLabel; 
			}
		}

		
		if(m_pContentDone != null)
		{
			m_pContentDone.gameObject.SetActive(eState == MESSAGE_STATE.ACCEPTED);	
		}
		
		if(m_buttonAccept != null)
		{
			// The accept button is shown for unread and read messages, the ones RequestConsume
			// accepts.
			m_buttonAccept.gameObject.SetActive(eState == MESSAGE_STATE.NOT_READ || eState == MESSAGE_STATE.READ);		
		}
	}
	
	/// <summary>
	/// While the spinner is shown the button is disabled, so no second request can be started from
	/// it.
	/// </summary>
	public void SetLoadingVisible(bool bVisible)
	{
		if(m_pLoadingSprite != null)
			m_pLoadingSprite.SetActive(bVisible);
			
		if(m_buttonAccept != null)
			m_buttonAccept.isEnabled = !bVisible;
			
	}
	
	public void RequestConsume()
	{
		if(m_pMessageData != null)
		{
			// Only unread or read messages can be consumed; any other state does nothing, which
			// matches the button visibility in SetState.
			if(m_pMessageData.GetState() == MESSAGE_STATE.NOT_READ || m_pMessageData.GetState() == MESSAGE_STATE.READ)
			{
				SetLoadingVisible(true);
				if(m_pMessageData.GetCategory() == MESSAGE_CATEGORY.REQUEST_ENERGY)
				{
					// Energy is sent back to the requester as a new request; OnRequestSent removes
					// the energy request once the send went through.
					string[] to =  new string[]{string.Copy(m_pMessageData.GetSenderID())};
					
					// The literal word "name" in the localized text is replaced with the player's
					// name. The only recipient is the message's sender.
					Facebook.GetRequestModule().SendRequest(Solmevio.Types.OktFBRequestType.Sent, 
																 Lokaki.GetText(TextId.data_message_request_message_energy).Replace("name", PlayerDataManager.Data.Name),
																 "YOUR_FACEBOOK_APP_ID", 
																 to, 
																 OnRequestSent);
				}
				else if(m_pMessageData.GetCategory() == MESSAGE_CATEGORY.ENERGY_SENT)
				{
					// Accepting sent energy first deletes the request. OnDeleteEnergySent grants
					// the energy only if that delete succeeded.
					Facebook.GetRequestModule().DeleteRequest(m_pMessageData.GetId(), OnDeleteEnergySent);
				}
			}
		}
	}
	
	private void OnDeleteEnergySent(string sId, bool bSuccess)
	{
		SetLoadingVisible(false);
		
		if(bSuccess)
		{
			// Grants one Energy item, consumes the message, refreshes the view and fires the
			// OnFacebookEnergyAccepted trigger with the message.
			SingletonClass<PlayerDataManager>.GetInstance().GiveGift(new GiftData[]
																{new GiftData(ITEM_TYPE.Energy, ITEM_TYPE.Energy.ToString(), 1, false)});
			m_pMessageData.Consume();
			Refresh();
			
			OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnFacebookEnergyAccepted.ToString(), m_pMessageData);
		}

	}
	
	private void OnDeleteEnergyAskFor(string sId, bool bSuccess)
	{
		if(bSuccess)
		{
		}
	}
	
	private void OnRequestSent(string request, string[] to)
	{
		SetLoadingVisible(false);
		
		// An empty request id means the send did not go through. Only the spinner is hidden, and
		// the message stays unread or read, so it can be tried again.
		if(string.IsNullOrEmpty(request))
		{
		}
		else if(to != null)
		{
			// The send-energy trigger receives the number of recipients in to.
			SingletonClass<TriggerManager>.GetInstance().TriggerOnFacebookSendEnergy(to.Length);
			
			// The message is consumed and refreshed right away, without waiting for the delete
			// result in OnDeleteEnergyAskFor.
			Facebook.GetRequestModule().DeleteRequest(m_pMessageData.GetId(), OnDeleteEnergyAskFor);
			m_pMessageData.Consume();
			Refresh();
		}
	}
	
	protected void OnRequestConsumeComplete(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		SetLoadingVisible(false);
		// On success the message is consumed. For sent energy, the gift is built from the JSON
		// result of the response.
		if(pResponse.Passed())
		{
	
			m_pMessageData.Consume();
			
			if(m_pMessageData.GetCategory() == MESSAGE_CATEGORY.ENERGY_SENT)
			{
				JsonObjectHelper p = GameWebService.GetJsonObjectResult(pResponse);
				
				GiftData gift = new GiftData(p.ToHashtable());
				
				if(gift != null)
				{
					SingletonClass<PlayerDataManager>.GetInstance().GiveGift(new GiftData[]{gift});
				}
				
			}
			
			Refresh();
		}
	}
	
	/// <summary>
	/// Reapplies the stored message so the labels, done marker and button match its current state.
	/// </summary>
	public void Refresh()
	{
		SetMessageData(m_pMessageData);
	}
	
	public MessageData GetMessageData()
	{
		return m_pMessageData;
	}

	public void SetButtonEnabled(bool bEnabled)
	{
		if(m_buttonAccept != null)
		{
			m_buttonAccept.isEnabled = bEnabled;
		}
	}
	
	
	//Debugging Time!
	public string DebuggerDisplay
	{
		get
		{return string.Format("View data: {0}", m_pMessageData == null ? "null" : m_pMessageData.DebuggerDisplay);}
	}
	
	
}
