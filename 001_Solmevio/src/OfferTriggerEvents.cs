/*
 * Static entry points that game code calls on events such as login, popup close, cancelled
 * purchases, world unlock and battle or war results. Each one forwards a trigger type and the
 * event value, as a string, to TriggerPass. TriggerPass scans OffersManager's offers and takes the
 * first eligible offer whose trigger data passes its check. OnTriggerPass then opens the offer
 * popup unless a tutorial is running or the shop is unavailable. At most one offer popup results
 * from one event.
 */
using Solmevio.Localization;
using Solmevio.Patterns;
using UnityEngine;

public static class OfferTriggerEvents
{
    private static void OnTriggerPass(OfferTriggerDefs eTrigger, OfferItemData pOffer)
    {
		// If tutorial is running cancel the offer popup.
		if (Tutorial.IsRunning())
		{
			return;
		}
		
        // The offer needs both its IAP available and the shop open; otherwise the event is only
        // logged and is not retried later.
        if (ShopManager.GetInstance() != null && pOffer.IsIapAvailable()
            && ShopManager.GetInstance().IsShopAvailable())
        {
            OffersManager.OpenGui(eTrigger, pOffer);
        }
        else
        {
            OktLog.Log("offer.trigger", "Offer popup was not shown for shop unavailability");
        }
    }
	
	private static bool ContainsTrigger(OfferTriggerDefs eType)
	{
		
		// An already activated timed offer counts as not containing any trigger.
		if (SingletonClass<OffersManager>.GetInstance().IsAvailable())
		{
			OfferItemData pOffer = SingletonClass<OffersManager>.GetInstance().GetTriggerOffer();
			if (pOffer == null)
				return false;

			if (pOffer.IsActivated() && pOffer.IsTimeOffer())
				return false;
			
			return pOffer.ContainsOfferTrigger(eType);
		}
		
		return false;
	}
	
	private static OfferTriggerDataClass GetTriggerData(OfferTriggerDefs eType)
	{
		if (ContainsTrigger(eType))
		{
			return SingletonClass<OffersManager>.GetInstance().GetTriggerOffer().GetTriggerData(eType);
		}
		
		return null;
	}
	
	/// <summary>
	/// sParam1 carries the event value as text; numeric triggers parse it back with ToInt(0).
	/// </summary>
	private static void TriggerPass(OfferTriggerDefs eTrigger, string sParam1 = "")
	{
		// Besides the enabled flag, this guards the loop below: IsAvailable is false whenever
		// Initialize found no offers and left the list null.
		if (!SingletonClass<OffersManager>.GetInstance().IsAvailable())
		{
        	OktLog.Log("offer.trigger", "'available' check... offer not shown.");
			return;
		}

		// A running timed offer blocks any other triggered offer.
		if (SingletonClass<OffersManager>.GetInstance().GetFirstAvailableRunningTimeOffer() != null)
		{
			return;
		}
		
		// List order decides priority. If an offer's check or roll fails, the next offer is still
		// tried.
		foreach (var offer in SingletonClass<OffersManager>.GetInstance().Offers)
		{
		    if (!offer.CanBeBought() || !offer.IsActivated() || !offer.IsProductAvailable() || !offer.ContainsOfferTrigger(eTrigger) || !offer.IsAvailableByFrequency())
		    {
		        continue;
		    }
			
			
			// programming guard... forcing not to start a different timed offer
			// in a specific time frame.
			if (offer.IsRunning() && offer.IsTimeOffer())
			{
				continue;
			}
			
			var dataClass = offer.GetTriggerData(eTrigger);

			if (dataClass == null)
			{
			    continue;
			}
			
			int iOfferId = offer.GetId();
			bool bFound = false;
			// Each trigger is evaluated by its own check.
			switch(eTrigger)
			{
			case OfferTriggerDefs.OnLogin:
				if (dataClass.CheckLogin())
				{
					bFound = true;
				}
				break;

			case OfferTriggerDefs.OnIAPCancel:
				if (dataClass.CheckIAPCancel())
				{
					bFound = true;
				}
				break;

			case OfferTriggerDefs.OnCancelPurchase:
				// For example, OnCancelPurchase(150) arrives as "150" and is compared as 150
				// against the offer's option range.
				if (dataClass.CheckCancelPurchase(sParam1.ToInt(0)))
				{
					bFound = true;
				}
				break;

			case OfferTriggerDefs.OnClosePopup:
				if (dataClass.CheckByPopupName(sParam1))
				{
					bFound = true;
				}
				break;

			case OfferTriggerDefs.OnWorldUnlock:
				if(dataClass.CheckWorldUnlock(sParam1.ToInt(0)))
				{
					bFound = true;
				}
				break;

			case OfferTriggerDefs.OnHeroLevelUp:
				if (dataClass.CheckHeroLevelUp())
				{
					bFound = true;
				}
				break;

			case OfferTriggerDefs.OnBalanceChange:
				if (dataClass.CheckBalanceChange(sParam1.ToInt(0)))
				{
					bFound = true;
				}
				break;

			case OfferTriggerDefs.OnBattleFinish:
				if (dataClass.CheckBattleFinish(sParam1))
				{
					bFound = true;
				}
				break;

			case OfferTriggerDefs.OnWarFinish:
				if (dataClass.CheckWarFinish(sParam1))
				{
					bFound = true;
				}
				break;

			case OfferTriggerDefs.OnColonyAttacked:
				if (dataClass.CheckColonyAttacked())
				{
					bFound = true;
				}
				break;

			case OfferTriggerDefs.OnCancelSpeedup:
				if (dataClass.CheckCancelSpeedup(sParam1.ToInt(0)))
				{
					bFound = true;
				}
				break;

			default:
				break;
			}
			
			// Returning after the first hit keeps a single event from opening more than one offer
			// popup.
			if (bFound)
			{
				OnTriggerPass(eTrigger,offer);
				return;
			}
		}
	}
	
	public static void OnQueuedTriggerPass(OfferTriggerDefs eTriggers, string param)
	{
		// eTriggers is tested as bit flags, so both branches can run for one call, the war branch
		// first. The war flag is handled as a battle-finish trigger that carries the same param.
		if ((eTriggers & OfferTriggerDefs.OnWarFinish) > 0)
		{
			OnBattleFinish(param);
		}
		
		if ((eTriggers & OfferTriggerDefs.OnLogin) > 0)
		{
			OnLoginFinish();
		}
	}
	
	public static void OnPopupClose(string sPopupName)
	{
		TriggerPass(OfferTriggerDefs.OnClosePopup,sPopupName);
	}

	public static void OnWorldUnlock(WorldData pWorldData)
	{
		TriggerPass(OfferTriggerDefs.OnWorldUnlock, pWorldData.GetIndex().ToString());
	}
	
	public static void OnBalanceChanged(int iOldAmount, int iNewAmount)
	{
		// Only the new amount reaches CheckBalanceChange, which compares it with the configured
		// oil threshold.
		TriggerPass(OfferTriggerDefs.OnBalanceChange, iNewAmount.ToString());
	}
	
	public static void OnHeroLevelUp()
	{
		TriggerPass(OfferTriggerDefs.OnHeroLevelUp, string.Empty);
	}
	
	public static void OnLoginFinish()
	{
		TriggerPass(OfferTriggerDefs.OnLogin, string.Empty);
	}
	
	public static void OnIAPCancel()
	{
		TriggerPass(OfferTriggerDefs.OnIAPCancel, string.Empty);
	}
	
	public static void OnCancelPurchase(int iCrystalAmount)
	{
		TriggerPass(OfferTriggerDefs.OnCancelPurchase,iCrystalAmount.ToString());
	}

	public static void OnBattleFinish(string sParam)
	{
		TriggerPass(OfferTriggerDefs.OnBattleFinish,sParam);
	}
	
	public static void OnWarLost()
	{
		// "lose" and "won" must appear as exact entries in the offer's options for CheckWarFinish
		// to pass.
		TriggerPass(OfferTriggerDefs.OnWarFinish,"lose");
	}

	public static void OnWarWon()
	{
		TriggerPass(OfferTriggerDefs.OnWarFinish,"won");
	}
	
	public static void OnColonyAttacked()
	{
		TriggerPass(OfferTriggerDefs.OnColonyAttacked, string.Empty);
	}
	
	public static void OnCancelSpeedup(int iCrystalAmount)
	{
		TriggerPass(OfferTriggerDefs.OnCancelSpeedup,iCrystalAmount.ToString());
	}
	
    /// <summary>
    /// Skips the per-offer scan and the odds roll: if the trigger offer has an OnLogin trigger, it
    /// is shown straight away, subject only to the tutorial and shop gates.
    /// </summary>
    public static void OnOfferIconClick()
    {
        if (ContainsTrigger(OfferTriggerDefs.OnLogin))
        {
            OnTriggerPass(OfferTriggerDefs.OnLogin, SingletonClass<OffersManager>.GetInstance().GetTriggerOffer());
        }
    }
}
