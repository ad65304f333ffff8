/*
 * Abstract base for end-of-match summary popups that switch between a victory look and a defeat
 * look. SetViewMode sets the title, rewrites the names of the sprites a subclass returns from
 * GetChangeableSprites, swaps the victory and defeat top objects and respawns the matching effect.
 * Awake turns the effects assigned in the inspector into hidden templates, and each ClearParticle
 * destroys the current copies and instantiates new ones. On wake, sharing is enabled only with a
 * Facebook login, and it is re-enabled after a share that returns no ID.
 */
using UnityEngine;
using System;
using System.Text.RegularExpressions;

public abstract class SummaryBasePopup : QuizBasePopup
{
	public enum MODE
	{
		Victory,
		Defeat,
	};

	[SerializeField]
	protected	UILabel					m_labelTitle;
	[SerializeField]
	protected	GameObject				m_pFxVictory;
	[SerializeField]
	protected	GameObject				m_pFxDefeat;
	[SerializeField]
	protected	UIOktButton				m_buttonFbShare;

	[SerializeField]
	protected	GameObject				m_pTopVictory;
	[SerializeField]
	protected	GameObject				m_pTopDefeat;

	/// <summary>
	/// Created on first use by GetScreenShotUtility.
	/// </summary>
	protected	Solmevio.Utils.OktScreenShotUtility	m_pScreenShotUtility			= null;

	protected	UIOktButton[]			m_vShareButtons;
	/// <summary>
	/// Hidden templates taken from m_pFxVictory and m_pFxDefeat in Awake; from then on those two
	/// fields hold only the live copies that ClearParticle makes.
	/// </summary>
	protected	GameObject				m_pOriginalFxVictory;
	protected	GameObject				m_pOriginalFxDefeat;

	protected	MODE					m_eMode;

	///////////////////////////////////////////////////////////////////////////
	///	OVERRIDES																///
	///////////////////////////////////////////////////////////////////////////
	public abstract UISprite[] GetChangeableSprites();
	///////////////////////////////////////////////////////////////////////////
	///	END																		///
	///////////////////////////////////////////////////////////////////////////

	protected override void Awake()
	{
		base.Awake();

		// After Awake, m_pFxVictory stays null until the first SetViewMode creates a copy.
		if(m_pFxVictory != null)
		{
			m_pOriginalFxVictory	= m_pFxVictory;
			m_pFxVictory			= null;
			m_pOriginalFxVictory.gameObject.SetActive(false);
		}

		if(m_pFxDefeat != null)
		{
			m_pOriginalFxDefeat		= m_pFxDefeat;
			m_pFxDefeat				= null;
			m_pOriginalFxDefeat.gameObject.SetActive(false);
		}
	}

	protected override void OnWake()
	{
		base.OnWake();

		if(OktDirect.Facebook.IsLogged() == true)
		{
			SetShareEnabled(true);
		}
		else
		{
			SetShareEnabled(false);
		}
	}

	protected override void AfterWake()
	{
		base.AfterWake();
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	protected override void OnSleep()
	{
		base.OnSleep();
	}

	public virtual MODE GetViewMode()
	{
		return m_eMode;
	}

	public virtual void SetViewMode(MODE eMode)
	{
		m_eMode = eMode;

		if(m_labelTitle != null)
		{
			if(eMode == MODE.Victory)
			{
				m_labelTitle.text = Solmevio.Localization.Lokaki.GetText(10);	//	VICTORIA!!
			}
			else
			{
				m_labelTitle.text = Solmevio.Localization.Lokaki.GetText(15);	//	DERROTA!!
			}
		}

		SetSpritesMode(GetChangeableSprites(), eMode);

		// Fresh copies replace the previous ones on every call, so each mode change restarts the
		// effect. Both copies exist only when both templates were assigned, which the toggle below
		// requires.
		ClearParticle();
		if(m_pFxVictory != null && m_pFxDefeat != null)
		{
			if(eMode == MODE.Victory)
			{
				m_pFxVictory.SetActive(true);
				m_pFxDefeat.SetActive(false);
			}
			else
			{
				m_pFxVictory.SetActive(false);
				m_pFxDefeat.SetActive(true);
			}
		}

		if(m_pTopVictory != null && m_pTopDefeat != null)
		{
			if(eMode == MODE.Victory)
			{
				m_pTopVictory.SetActive(true);
				m_pTopDefeat.SetActive(false);
			}
			else
			{
				m_pTopVictory.SetActive(false);
				m_pTopDefeat.SetActive(true);
			}
		}
	}

	protected void SetSpritesMode(UISprite[] vSprites, MODE eMode)
	{
		// The pattern "Victorie|Defeat" matches either mode token. Switching to Defeat turns
		// "Title_Victorie" into "Title_Defeat", and names without a token stay unchanged.
		string sModeRegex = GetModeSpriteName(MODE.Victory) + "|" + GetModeSpriteName(MODE.Defeat);
		if(vSprites != null)
		{
			for(int i = 0; i < vSprites.Length; ++i)
			{
				if(vSprites[i] != null)
				{
					string sSpriteName = vSprites[i].spriteName;
					sSpriteName = Regex.Replace(sSpriteName, sModeRegex, GetModeSpriteName(eMode));
					vSprites[i].spriteName = sSpriteName;
				}
			}
		}
	}

	protected string GetModeSpriteName(MODE eMode)
	{
		if(eMode == MODE.Victory)
		{
			// Victory maps to the spelling "Victorie" used in sprite names; other modes use the
			// enum name.
			return "Victorie";
		}
		return eMode.ToString();
	}

	protected Solmevio.Utils.OktScreenShotUtility GetScreenShotUtility()
	{
		if(m_pScreenShotUtility == null)
		{
			m_pScreenShotUtility = new Solmevio.Utils.OktScreenShotUtility();
		}

		return m_pScreenShotUtility;
	}

	public void SetShareEnabled(bool bEnabled)
	{
		// On the first call this caches every UIOktButton on the share button's GameObject.
		if(m_vShareButtons == null)
		{
			m_vShareButtons = m_buttonFbShare.GetComponents<UIOktButton>();
		}

		for(int i = 0; i < m_vShareButtons.Length; ++i)
		{
			if(m_vShareButtons[i] != null)
			{
				m_vShareButtons[i].isEnabled = bEnabled;

				if(bEnabled)
				{
					m_vShareButtons[i].ApplyStyleState(UIButtonColor.State.Normal, false);
				}
				else
				{
					m_vShareButtons[i].ApplyStyleState(UIButtonColor.State.Disabled, false);
				}
			}
		}
	}

	protected void OnShareFinished(string sShareID)
	{
		Loading.CloseLoading();

		// A null ID re-enables sharing and shows messages 187 and 250; any non-null ID shows
		// message 231.
		if(sShareID == null)
		{
			SetShareEnabled(true);
			GenericPopup.SpawnConfirm(Solmevio.Localization.Lokaki.GetText(187), Solmevio.Localization.Lokaki.GetText(250), null);
		}
		else
		{
			GenericPopup pGenericPopup = GenericPopup.Spawn();
			pGenericPopup.ShowConfirm(string.Empty, Solmevio.Localization.Lokaki.GetText(231), null);
		}
	}

	protected virtual void ClearParticle()
	{
		if(m_pFxVictory != null)
		{
			Destroy(m_pFxVictory);
		}

		if(m_pOriginalFxVictory != null)
		{
			m_pFxVictory = (GameObject)Instantiate(m_pOriginalFxVictory);
			// The victory copy keeps local transform values under the template's parent, as does
			// the defeat copy.
			m_pFxVictory.transform.SetParent(m_pOriginalFxVictory.transform.parent, false);
		}
		
		if(m_pFxDefeat != null)
		{
			Destroy(m_pFxDefeat);
		}
		
		if(m_pOriginalFxDefeat != null)
		{
			m_pFxDefeat = (GameObject)Instantiate(m_pOriginalFxDefeat);
			m_pFxDefeat.transform.SetParent(m_pOriginalFxDefeat.transform.parent, false);
		}
	}
}
