/*
 * Holds one offer trigger's settings (trigger type, comma-separated options and an odds fraction)
 * and decides whether a game event fires it. Each Check method pairs an event-specific test on the
 * options with a random roll in Odd. OfferTriggerEvents.TriggerPass picks the Check method that
 * matches the trigger type and passes it the event value.
 */
using UnityEngine;
using Solmevio.Utils.Extensions;

public class OfferTriggerDataClass
{
	public OfferTriggerDefs m_eType;
	public string m_sCompleteOptions;
	public string[] m_vOptions;
	public string m_sOdds;
	
	public OfferTriggerDataClass(OfferTriggerDefs eType, string sOptions,string sOdds)
	{
		m_eType = eType;
		m_sCompleteOptions = sOptions;
		// Split keeps empty entries, so "" gives a one-element array holding an empty string, and
		// "a,,b" gives three entries.
		m_vOptions=sOptions.Split(',');
		m_sOdds = sOdds;
	}
	
	public string Dump()
	{
		return "type[" + m_eType.ToString() + "] options[" + m_vOptions.toString() + "] odds[" + m_sOdds +"]";
	}
	
	public bool CheckLogin()
	{
		return Odd();
	}
	
	public bool CheckHeroLevelUp()
	{
		return Odd();
	}
	
	public bool CheckWorldUnlock(int iOption)
	{
		if(m_vOptions!=null && OfferRequisitesDataClass.IsInRange(m_vOptions, iOption))
		{
			return Odd();	
		}
		return false;
	}
	
	public bool CheckIAPCancel()
	{
		return Odd();
	}
	
	public bool CheckCancelPurchase(int iCrystalAmount)
	{
		if (m_vOptions == null)
			return false;
		
		// Odd is rolled before the range test, so the roll happens even when the amount falls
		// outside the configured range.
		return Odd() && OfferRequisitesDataClass.IsInRange(m_vOptions, iCrystalAmount);
	}
	
	public bool CheckColonyAttacked()
	{
		return Odd();
	}
	
	public bool CheckCancelSpeedup(int iCrystalAmount)
	{
		if (m_vOptions == null)
			return false;
		
		return Odd() && OfferRequisitesDataClass.IsInRange(m_vOptions, iCrystalAmount);
	}
	
	public bool CheckByPopupName(string sPopupName)
	{
		if (m_vOptions == null)
			return false;
		
		// Unity names instantiated objects with a "(Clone)" suffix; stripping it lets an option
		// such as "ShopPopup" match "ShopPopup(Clone)".
		if (ContainsInOptions(sPopupName.Replace("(Clone)", string.Empty)))
			return Odd();
		
		return false;
	}
	
	public bool CheckBalanceChange(int iOil)
	{
		if (m_vOptions == null || !Odd())
			return false;
		
		// The second option is the oil threshold. With options "0,500,0", 300 oil passes and 600
		// does not; with fewer than two options the threshold is 0, so only a negative balance
		// passes.
		int iMinOil = GetMinOil();
	
		// A negative configured threshold turns this trigger off.
		if (iMinOil < 0)
			return false;
		
		return iOil < iMinOil;
	}
	
	
	private int GetMinThorium()
	{
		if (m_vOptions!=null && m_vOptions.Length > 0)
			return m_vOptions[0].ToInt(0);
		return 0;
	}
	
	private int GetMinOil()
	{
		if (m_vOptions != null && m_vOptions.Length > 1)
			return m_vOptions[1].ToInt(0);
		return 0;
	}
	
	private int GetMinCrystal()
	{
		if (m_vOptions != null && m_vOptions.Length > 2)
			return m_vOptions[2].ToInt(0);
		return 0;
	}
	
	public bool CheckBattleFinish(string sParam)
	{
		if (m_vOptions==null || m_vOptions.Length<=0)
			return false;
		
		if (ContainsInOptions(sParam) && Odd())
			return true;
		
		return false;
	}

	public bool CheckWarFinish(string sResults)
	{
		if (m_vOptions==null || m_vOptions.Length<=0)
			return false;

		if (Odd() && ContainsInOptions(sResults))
			return true;

		return false;
	}

	public bool Odd()
	{
		// Random.Range with int bounds returns 0 to 99. Odds "0.25" gives 25, so rolls 0 to 24
		// pass (25%); 1 or more always passes and 0 or less never does.
		return ((int)Random.Range(0, 100) < (m_sOdds.ToFloat(1.0f) * 100.0f));
	}
	
	/// <summary>
	/// Exact match with one of the options, so an option list of "Shop" doesn't match "ShopPopup".
	/// </summary>
	private bool ContainsInOptions(string sValue)
	{
		if (System.Array.IndexOf(m_vOptions, sValue) >= 0)
			return true;
		return false;
	}
}
