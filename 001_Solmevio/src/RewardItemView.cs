/*
 * Shows one reward. SetRewardItem writes its localized name and quantity, then shows only the
 * visual matching its type: the powerup sprite for a powerup, the coin view for coins and the
 * energy view for energy. Any other type hides all three.
 */
using UnityEngine;

public class RewardItemView : Solmevio.Utils.AutoReferenceMonoBehaviour 
{
	[SerializeField] protected UILabel		m_labelRewardName	= null;
	[SerializeField] protected UILabel 		m_labelQuantity		= null;


	[SerializeField] protected PowerupSprite	m_pSpritePowerup	= null;
	[SerializeField] protected GameObject		m_pCoinView			= null;
	[SerializeField] protected GameObject		m_pEnergyView		= null;


	// Data.
	protected IRewardItem	m_pCurrentReward	= null;
	
	//-----------------------------------------------------
	public void SetRewardItem(IRewardItem pRewardItem)
	{
		m_pCurrentReward	= pRewardItem;
		
		if ( m_labelRewardName != null)
		{
			m_labelRewardName.text	= QuizUtility.GetRewardLokakiName( pRewardItem);
		}

		// The reward must not be null, because it is dereferenced here and below whichever labels
		// are assigned.
		if ( m_labelQuantity != null)
		{
			string	sQuantityString	= Solmevio.Localization.Lokaki.GetText(219);
			m_labelQuantity.text	= sQuantityString.Replace( "<quantity>", UtilityScript.ThousandFormat(pRewardItem.GetRewardQuantity()));
		}

		ITEM_TYPE	eRewardType	= pRewardItem.GetRewardType();
		string	sRewardName		= pRewardItem.GetRewardName();
		if ( m_pSpritePowerup != null)
		{
			if (eRewardType == ITEM_TYPE.PowerUp)
			{
				m_pSpritePowerup.gameObject.SetActive(true);

				// For powerups, the reward name is parsed into a POWER_UP value, and that value
				// picks the sprite.
				POWER_UP	ePowerup	= UtilityScript.ConvertEnum<POWER_UP>(sRewardName);
				m_pSpritePowerup.SetPowerup( ePowerup);
			}
			else
			{
				m_pSpritePowerup.gameObject.SetActive(false);
			}
		}

		if ( m_pCoinView != null)
		{
			if ( eRewardType == ITEM_TYPE.Coin)
			{
				m_pCoinView.gameObject.SetActive(true);
			}
			else
			{
				m_pCoinView.gameObject.SetActive(false);
			}
		}

		if ( m_pEnergyView != null)
		{
			if ( eRewardType == ITEM_TYPE.Energy)
			{
				m_pEnergyView.gameObject.SetActive(true);
			}
			else
			{
				m_pEnergyView.gameObject.SetActive(false);
			}
		}
	}

	//-----------------------------------------------------
	public void SetVisible( bool bVisible)
	{
		this.gameObject.SetActive( bVisible);

		if ( m_labelQuantity != null)
		{
			m_labelQuantity.gameObject.SetActive(bVisible);
		}
	}
}
