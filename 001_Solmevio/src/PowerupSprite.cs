/*
 * Configures a set of powerup buttons from a POWER_UP value. SetPowerup derives an icon sprite
 * name, a button sprite name and a button style from the powerup. It applies them to the icon and
 * to every button that EditorOnScan collected. SetConsumeMode then chooses which of the inventory,
 * coin or free content groups is shown and whether the buttons are enabled, while SetPrice and
 * SetAmount fill the labels.
 */
using UnityEngine;

/// <summary>
/// Sprite representing a powerup consisting of one icon and button variants for the standard powerups:
/// 
///  - Skip
///  - Eliminate
///  - Bonus Time
///  - Tip
/// </summary>
public class PowerupSprite : Solmevio.Utils.AutoReferenceMonoBehaviour
{
	[SerializeField] protected UISprite		m_spriteIcon		= null;
	[SerializeField] protected UIOktLabel	m_labelAmount		= null;
	[SerializeField] protected UIOktLabel	m_labelPrice		= null;

	/// <summary>
	/// Excluded from auto-referencing; EditorOnScan fills it with every UIOktButton found among the
	/// children.
	/// </summary>
	[Solmevio.Utils.IgnoreAutoReference]
	[SerializeField] protected UIOktButton[]	m_vButtons		= null;

	[SerializeField] protected GameObject		m_pContentInventory	= null;
	[SerializeField] protected GameObject		m_pContentCoin		= null;
	[SerializeField] protected GameObject		m_pContentFree		= null;

	//Cached
	protected UIWidget				m_pWidget			= null;

	//Data
	[HideInInspector][SerializeField] protected POWER_UP	m_ePowerup		= POWER_UP.UNKNOWN;

	//---------------------------------------------
	public override void EditorOnScan(bool bInverse)
	{
		base.EditorOnScan(bInverse);

		//Finding the Sprite Buttons.
		m_vButtons	= GetComponentsInChildren<UIOktButton>();
	}

	//----------------------------------------------------
	public POWER_UP GetPowerup()
	{
		return m_ePowerup;
	}

	//----------------------------------------------------
	public void SetPowerup( POWER_UP ePowerup)
	{
		m_ePowerup	= ePowerup;

		//---------------------------------------------
		// Determining the Sprite Keys
		string	sButtonSpriteKey	= "button_Help";
		string	sIconSpriteKey		= "Sprite_HelpIcon";

		string	sButtonBGStyle		= PowerupSprite.GetPowerupBackgroundStyle( ePowerup);
		int	iBackGroundIndex	= 0;
		// Index suffix per powerup: Skip 1, BonusTime 2, Eliminate 3, Tip 4, anything else 0.
		// Example: Tip gives "Sprite_HelpIcon4", "button_Help4" and the style "Button-11".
		switch( ePowerup)
		{
			case POWER_UP.Skip:			{	++iBackGroundIndex;		break;	}
			case POWER_UP.BonusTime:	{	iBackGroundIndex += 2;	break;	}
			case POWER_UP.Eliminate:	{	iBackGroundIndex += 3;	break;	}
			case POWER_UP.Tip:			{	iBackGroundIndex += 4;	break;	}
		}

		sIconSpriteKey		+= iBackGroundIndex;
		sButtonSpriteKey	+= iBackGroundIndex;

		//---------------------------------------------
		// Applying the Background
		if(m_spriteIcon != null)
		{
			m_spriteIcon.spriteName	= sIconSpriteKey;
		}

		if(m_vButtons != null)
		{
			for(int i = 0, nButtonCount = m_vButtons.Length; i < nButtonCount; ++i)
			{
				// Each non-null button gets the same style and, if it carries a UIOktSprite, the
				// same sprite name.
				if(m_vButtons[i] != null)
				{
					UIOktButton	pButton	= m_vButtons[i];
					pButton.SetStyle( sButtonBGStyle);

					UIOktSprite	pButtonSprite	= pButton.GetComponent<UIOktSprite>();
					if(pButtonSprite != null)
					{
						pButtonSprite.spriteName	= sButtonSpriteKey;
					}
				}
			}
		}
	}

	//------------------------------------------------------
	public void SetEnabled( bool bEnabled)
	{
		// Besides the enabled flag, the matching style state is applied at once so the button's
		// look follows its state.
		for(int i = 0; i < m_vButtons.Length; ++i)
		{
			if(m_vButtons[i] != null)
			{
				m_vButtons[i].isEnabled	= bEnabled;

				if(bEnabled == true)
				{
					m_vButtons[i].ApplyStyleState( UIButtonColor.State.Normal, false);
				}
				else
				{
					m_vButtons[i].ApplyStyleState( UIButtonColor.State.Disabled, false);
				}
			}
		}
	}

	//------------------------------------------------------
	public void SetConsumeMode( POWER_UP_CONSUME_MODE eConsumeMode)
	{
		// Unavailable reuses the coin layout and then disables the buttons; the order matters
		// because the coin branch enables them.
		if(eConsumeMode == POWER_UP_CONSUME_MODE.Unavailable)
		{
			//Setting the fallback: From now on, will buy with coins.
			SetConsumeMode( POWER_UP_CONSUME_MODE.Coin);

			//Disabling the buttons.
			SetEnabled( false);
		}
		else
		{
			//Activating the proper Mode
			SetEnabled(true);

			// Only the content group matching the mode stays active, and any other mode hides all
			// three.
			if(m_pContentInventory != null)
			{
				m_pContentInventory.gameObject.SetActive( (eConsumeMode == POWER_UP_CONSUME_MODE.Inventory));
			}
			if(m_pContentCoin != null)
			{
				m_pContentCoin.gameObject.SetActive( (eConsumeMode == POWER_UP_CONSUME_MODE.Coin));
			}
			if(m_pContentFree!= null)
			{
				m_pContentFree.gameObject.SetActive( (eConsumeMode == POWER_UP_CONSUME_MODE.Free));
			}

			//Special Treatment for FREE POWER UP
			if(eConsumeMode == POWER_UP_CONSUME_MODE.Free)
			{
				// Centering the small icon.
				if(m_spriteIcon != null)
				{
					// Free centers the icon; every other mode moves it back to its recorded start
					// position.
					m_spriteIcon.cachedTransform.localPosition	= Vector3.zero;
				}
			}
			else
			{
				// Restoring the original Position
				if(m_spriteIcon != null)
				{
					m_spriteIcon.cachedTransform.localPosition	= m_spriteIcon.GetStartPosition();
				}
			}
		}
	}

	//----------------------------------------------------
	public void SetPrice( int iPrice)
	{
		if(m_labelPrice != null)
		{
			m_labelPrice.text	= UtilityScript.ThousandFormat(iPrice);
		}
	}

	//----------------------------------------------------
	public void SetAmount( int iAmount)
	{
		if(m_labelAmount != null)
		{
			// The "<Amount>" placeholder in the localized template is replaced with the formatted
			// count.
			string	sAmountString	= Solmevio.Localization.Lokaki.GetText( 114);
			sAmountString			= sAmountString.Replace( "<Amount>", UtilityScript.ThousandFormat(iAmount));

			m_labelAmount.text	= sAmountString;
		}
	}

	//-------------------------------------------------------
	public UIWidget GetWidget()
	{
		// Looked up once and then cached.
		if(m_pWidget == null)
		{
			m_pWidget	= GetComponent<UIWidget>();
		}

		return m_pWidget;
	}

	//---------------------------------------------
	public static string GetPowerupBackgroundStyle( POWER_UP ePowerup)
	{
		string	sStyleName	= "Button-";

		int		iBackgroundId	= 0;
		// Powerups not listed fall through to "Button-0".
		switch( ePowerup)
		{
			case POWER_UP.Skip:			{	iBackgroundId	= 7;	break;	}
			case POWER_UP.BonusTime:	{	iBackgroundId	= 1;	break;	}
			case POWER_UP.Eliminate:	{	iBackgroundId	= 5;	break;	}
			case POWER_UP.Tip:			{	iBackgroundId	= 11;	break;	}
		}

		sStyleName	+= iBackgroundId;
		return sStyleName;
	}
}
