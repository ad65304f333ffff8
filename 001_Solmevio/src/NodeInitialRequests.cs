/*
 * Fetches pending daily-reward gifts at startup and schedules each one on the player, holding the
 * step until the reply arrives. A lock keyed DailyReward is taken before the request and released
 * in the callback, and ExecuteStep polls it. Without a ready web service, the step succeeds at
 * once.
 */
using UnityEngine;
using System.Collections;

using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Web;
using Solmevio.JSON;

public class NodeInitialRequests : BaseCoroutineNode
{
	public override string[] InputContextVariables
	{
		get
		{
			return new string[0]; 
		}
	}

	public override string NodeDescription
	{
		get
		{
			return "Initializes the game's settings.";
		}
	}

	public override string[] OutputContextVariables
	{
		get
		{
			return new string[0];
		}
	}

	protected OktLocker m_pRequests;

	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{		
		if(GameWebService.GetInstance().IsReady())
		{
			m_pRequests = new OktLocker();
			RequestDailyReward();

			while(m_pRequests.IsLocked())
			{
				yield return null;
			}
			dNotifySuccess("NodeInitialRequests");
		}
		else
		{
			dNotifySuccess("GameWebService not ready");
		}
	}
	
	protected void RequestDailyReward()
	{
		m_pRequests.Lock("DailyReward");
		GameWebService.GetInstance().CallRequestGifts(OnReceiveItemsDailyReward);
	}
	
	protected void OnReceiveItemsDailyReward(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		// Unlocking before parsing ends the wait even when the reply fails or parsing throws. Any
		// exception is swallowed, so gifts scheduled before it stay scheduled.
		m_pRequests.Unlock("DailyReward", true);
		if(pResponse.Passed())
		{
			try
			{
				JsonObjectHelper pJsonResponseObject = GameWebService.GetJsonObjectResponse(pResponse);	
				ArrayList items = pJsonResponseObject.ToArray("result");
				for(int i = 0; i < items.Count; ++i)
				{
					GiftData pGiftData = new GiftData((Hashtable)items[i]);	
					PlayerDataManager.GetInstance().ScheduleGift(pGiftData);
				}
			}
			catch(System.Exception)
			{

			}
		}
	}
}
