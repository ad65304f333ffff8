/*
 * Popup for picking the game language from a pooled list with one view per supported language.
 * InitOptions builds the views once and selects the language in use, and clicking a view moves the
 * highlight. Confirming a different language asks for confirmation, then sets and saves the
 * language, fires the language-change trigger and restarts the game.
 */
using System.Collections.Generic;
using Solmevio.Localization;

public class SelectLanguagePopup : BaseSelectOptionPopup
{
	/// <summary>
	/// The highlighted language, compared with the language in use when confirming.
	/// </summary>
	protected Lokaki.LANGUAGES m_eLanguage;
	protected List<LanguageOptionView> m_lLanguageViews;

	public override void InitOptions()
	{
		base.InitOptions();

		InitLanguageOptions();
		SetSelectedLanguage(Lokaki.GetUsingLanguage());
	}

	public void InitLanguageOptions()
	{
		Lokaki.LANGUAGES[] vLanguages = Lokaki.GetSupportedLanguages();
		SetLanguageOptions(vLanguages);
	}

	public void SetLanguageOptions(Lokaki.LANGUAGES[] vLanguages)
	{
		if(m_poolOptions == null)
		{
			return;
		}

		if(m_scrollOptions == null)
		{
			return;
		}

		if(m_gridOptions == null)
		{
			return;
		}
		
		// Views are built only once; if the pool, scroll or grid is missing, the list stays null
		// and selection only records the language.
		if(m_lLanguageViews != null)
		{
			return;
		}

		m_lLanguageViews = new List<LanguageOptionView>(vLanguages.Length);

		for(int i = 0 ; i < vLanguages.Length ; ++i)
		{
			LanguageOptionView pOptionView = m_poolOptions.Spawn<LanguageOptionView>();
			if(pOptionView != null)
			{
				pOptionView.SetLanguageType(vLanguages[i]);
				pOptionView.SetSelected(false);
				m_lLanguageViews.Add(pOptionView);
				Solmevio.Utils.OktNGUITools.Reparent(m_gridOptions.transform, pOptionView.transform); 
			}
		}

		m_gridOptions.Reposition();
	}

	public void SetSelectedLanguage(Lokaki.LANGUAGES eNewLanguage)
	{
		if(m_lLanguageViews != null)
		{
			LanguageOptionView pOldOptionView = null;
			LanguageOptionView pNewOptionView = null;
			for(int i = 0 ; i < m_lLanguageViews.Count ; ++i)
			{
				LanguageOptionView pOptionView = m_lLanguageViews[i];
				if(pOptionView != null)
				{
					Lokaki.LANGUAGES eType = pOptionView.GetLanguageType();
					if(eType == eNewLanguage)
					{
						pNewOptionView = pOptionView;
					}
					
					if(eType == m_eLanguage)
					{
						pOldOptionView = pOptionView;
					}
				}
				
				if(pNewOptionView != null && pOldOptionView != null)
				{
					break;
				}
			}
			
			// Deselecting first keeps the view highlighted when the same language is picked again.
			if(pOldOptionView != null)
			{
				pOldOptionView.SetSelected(false);
			}
			
			if(pNewOptionView != null)
			{
				pNewOptionView.SetSelected(true);
				// Snapping here always passes false for immediate easing, whether or not the popup
				// is open.
				SnapToOptionView(pNewOptionView.transform, false);
			}
		}
		m_eLanguage = eNewLanguage;
	}

	public void OnClickLanguageOption(LanguageOptionView pLanguageOptionView)
	{
		OktAudioList.Play("click-positive1");

		if(pLanguageOptionView != null)
		{
			Lokaki.LANGUAGES eType = pLanguageOptionView.GetLanguageType();
			SetSelectedLanguage(eType);
		}
	}

	public override void ConfirmSelection()
	{
		base.ConfirmSelection();

		Lokaki.LANGUAGES eLanguage = Lokaki.GetUsingLanguage();
		// An unchanged language just closes; a change goes through a yes/cancel popup that has no
		// cancel callback.
		if(eLanguage != m_eLanguage)
		{
			string sBodyText = Lokaki.GetText("Message_This_May_Close_Game").Replace("<Language>", QuizUtility.GetEnumLokakiText(m_eLanguage));
			GenericPopup.SpawnYesCancel(Lokaki.GetText("Header_Confirmation"),
                      					sBodyText,
                      					Lokaki.GetText("Button_Confirm"),
                                      	Lokaki.GetText("Button_Cancel"),
			            				OnChangeConfirmed,
			 	 						null);
		}
		else
		{
			Close();
		}
	}

	protected void OnChangeConfirmed()
	{
		// The language is applied, announced and saved before GameManager restarts the game.
		Lokaki.SetCurrentLanguage(m_eLanguage);
		Solmevio.Patterns.SingletonClass<TriggerManager>.GetInstance().TriggerOnLanguageChange(m_eLanguage.ToString());

		GameSaverUtility.SetLanguage(m_eLanguage);

		Solmevio.Patterns.SingletonComponent<GameManager>.GetInstance().Restart();
	}
}
