/*
 * Scene singleton that relays TriggerManager events to OfferTriggerEvents. Start subscribes the
 * handlers and fires the login trigger once, and OnDestroy unsubscribes them. A game restart
 * destroys the object, so its handlers are removed through OnDestroy.
 */
using Solmevio.Patterns;
using UnityEngine;

public class OfferTriggerer : SingletonComponent<OfferTriggerer>
{
	protected void Start()
	{
		RegisterTrigger();

		OfferTriggerEvents.OnLoginFinish();
	}

	protected void OnDestroy()
	{
		CancelTrigger();
	}
	
	protected void RegisterTrigger()
	{
		TriggerManager.OnPanelOnSleep += OnPanelOnSleep;
		TriggerManager.OnWorldUnlock += OnWorldUnlock;
		TriggerManager.OnGameRestart += OnGameRestart;
	}
	
	protected void CancelTrigger()
	{
		TriggerManager.OnPanelOnSleep -= OnPanelOnSleep;
		TriggerManager.OnWorldUnlock -= OnWorldUnlock;
		TriggerManager.OnGameRestart -= OnGameRestart;
	}
	
	protected void OnPanelOnSleep(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		if (parameters[0] is UIPopup)
		{
			// The popup's class name is the value that CheckByPopupName compares with the offer
			// options.
			string popupName = parameters[0].GetType().Name;
		    OfferTriggerEvents.OnPopupClose(popupName);
		}
	}
	
	protected void OnWorldUnlock(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		if (parameters.Length > 0 && parameters[0] is WorldData)
		{
			WorldData pWorldData = (WorldData)parameters[0];
		    OfferTriggerEvents.OnWorldUnlock(pWorldData);
		}
	}

	protected void OnGameRestart(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		DestroyImmediate(gameObject);
	}
}
