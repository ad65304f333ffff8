/*
 * Singleton that owns the offer list loaded from game data. Initialize runs once: it merges
 * per-offer state from the stored login JSON keyed by offer id, enables each offer, then drops
 * offers that are not running and fail their frequency check. OnLoginResponse must therefore run
 * before Initialize for the merge to see any data. The query methods serve OfferTriggerEvents.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Solmevio.JSON;
using Solmevio.Localization;
using Solmevio.Patterns;
using UnityEngine;

public class OffersManager : SingletonClass<OffersManager>
{
	private bool m_bEnabled;
	private string m_sLoginJsonResponse;
	private List<OfferItemData> m_vOffers;
	
	private bool m_bInitilizded;
	
	#region Debug
	/// <summary>
	/// Conditional("DEBUG") drops calls to this method from builds that do not define DEBUG.
	/// </summary>
	[Conditional("DEBUG")]
	public static void Log(string sLog)
	{
	}
	#endregion
	
    public void Initialize()
    {
        if (m_bInitilizded)
		{
			Log("Already initialized!");
            return;
		}
		
        // The flag is set before loading, so a later call also returns early when no offers were
        // found.
        m_bInitilizded = true;

		var pGameDataOffers = GameDataReaderUtility.GetOffersInfo();
		// With no offers the manager stays disabled, which makes IsAvailable false on every
		// trigger path.
		if (pGameDataOffers == null || pGameDataOffers.Count == 0)
		{
			m_vOffers = null;
			m_bEnabled = false;
			return;	
		}
		
		m_vOffers = pGameDataOffers;
		InitializeOffers(m_vOffers);
		ValidateItems();
    }

	private void InitializeOffers(List<OfferItemData> vOffers)
	{
		var jsonHelper = new JsonObjectHelper(m_sLoginJsonResponse);
		foreach (var item in vOffers)
		{
			if (item == null)
			{
				continue;
			}

			var hashtable = jsonHelper.GetHastable(item.GetId().ToString());
			if (hashtable != null)
			{
				item.MergeWithHash(hashtable);				
			}
			item.SetEnabled(true, false);
		}
		m_bEnabled = true;
	}
	
	public void ValidateItems()
	{
		if (m_vOffers == null)
			return;
		
		// Iterating backwards keeps RemoveAt from shifting the next unvisited item into the
		// current index.
		for (int ind = m_vOffers.Count - 1; ind >= 0; --ind)
		{
			var item = m_vOffers[ind];
			if (item == null)
			{
				continue;
			}
			if (item.IsRunning())
				continue;
			if (!item.IsAvailableByFrequency())
			{
				m_vOffers.RemoveAt(ind);
			}
		}
	}
	
	public List<OfferItemData> Offers
	{
		get
		{
			return m_vOffers;
		}
	}
	
	public OfferItemData GetFirstAvailableRunningTimeOffer()
	{
		if (m_vOffers == null || m_vOffers.Count <= 0)
		{
			return null;
		}
		foreach (var offer in m_vOffers)
		{
			// A positive GetTime marks the running offer as timed.
			if (offer.IsRunning() && offer.GetTime() > 0)
			{
				return offer;
			}
		}
		
		return null;
	}
	
	public OfferItemData GetMainOffer()
	{
		if (m_vOffers == null)
		{
            return null;
        }
		
		foreach (var offer in m_vOffers)
		{
			if (offer != null)
			{
				return offer;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns the first non-null offer that is not an activated timed offer and passes its
	/// frequency check, or null if none qualifies.
	/// </summary>
	public OfferItemData GetTriggerOffer()
	{
		if (m_vOffers == null)
		{
            return null;
        }
		OfferItemData offer = null;
		foreach (var item in m_vOffers)
		{
			if (item != null)
			{
				if (item.IsTimeOffer() && item.IsActivated())
				{
					continue;
				}
				if (item.IsAvailableByFrequency())
				{
					offer= item;
					break;
				}
			}
		}
		
		return offer;
	}

	public void OnLoginResponse(string sJson)
	{
		// Null and empty input are both stored as an empty string.
		if (sJson == null || sJson == string.Empty)
		{
			m_sLoginJsonResponse = string.Empty;
			return;
		}
		
		m_sLoginJsonResponse = sJson;
	}
	
	public bool IsEnabled()
	{
		return m_bEnabled;
	}
	
	public bool IsAvailable()
	{
		return IsEnabled();
	}
	
	public void DisableOffer(OfferItemData pOffer)
	{
		m_vOffers.Remove(pOffer);
	}
	
	public static void OpenGui(OfferTriggerDefs eTrigger, OfferItemData pItemData)
	{
		var offerPopup = UIPopupManager.GetPopup<OfferPopup>();
		if(offerPopup)
		{
			offerPopup.Prepare(eTrigger, pItemData);
		}
		else
		{
			UnityEngine.Debug.Log("popup not found...");
		}
	}
}
