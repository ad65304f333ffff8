/*
 * Popup for choosing the country the player represents. On first wake it spawns one pooled view
 * per country from game data inside a loading coroutine, selects the player's current or
 * language-based default country, and fades out a foreground that covers the list; later wakes
 * only reset the search filter. Search input filters the views and picks a selection from the
 * results. Confirming a different country fires the country-changed trigger, stores and saves it,
 * and closes after an acknowledgment popup. Closing is refused while the player represents no
 * country.
 */
using System.Collections.Generic;
using Solmevio.Localization;

public class SelectCountryPopup : BaseSelectOptionPopup
{
	[UnityEngine.SerializeField]
	protected UIOktSpriteScrollForeground m_spriteScrollForeground;

	[UnityEngine.SerializeField]
	protected UIInput m_inputCountryName;

	[UnityEngine.SerializeField]
	protected UILabel m_labelNoResults;

	/// <summary>
	/// Id of the highlighted country; a value of 0 or less keeps the confirm button disabled.
	/// </summary>
	protected int m_iCountryId;
	/// <summary>
	/// Null until the views are built; IsListInitialized and the build guard rely on that.
	/// </summary>
	protected List<CountryDataView> m_lCountryViews;

	protected override void OnWake()
	{
		base.OnWake();

		if(m_labelNoResults != null)
		{
			m_labelNoResults.gameObject.SetActive(false);
		}

		// The list stays hidden while waking and is activated again in AfterWake.
		if(m_scrollOptions != null)
		{
			m_scrollOptions.gameObject.SetActive(false);
		}

		if(m_spriteScrollForeground != null)
		{
			m_spriteScrollForeground.SetVisible(true, false);
		}

		if(m_inputCountryName != null)
		{
			m_inputCountryName.defaultText = Lokaki.GetText("Label_Player_Competitor_Search");
		}
	}

	protected override void AfterWake()
	{
		base.AfterWake();

		if(m_scrollOptions != null)
		{
			m_scrollOptions.gameObject.SetActive(true);
		}

		// The views are built once per popup object; later openings reuse them and only clear the
		// search.
		if(IsListInitialized() == false)
		{
			_InitOptions();
		}
		else
		{
			ResetFilter();
			AnimateFadeoutForeground();
		}
	}

	protected override void OnSleep()
	{
		base.OnSleep();

		// Confirm is re-enabled because a filter with no results or an unset country may have
		// disabled it.
		SetButtonConfirmEnabled(true);
	}

	protected override void DoHideAnimation()
	{
		StartCoroutine(_DoHideAnimation());
	}

	protected override void OnClickCloseButton()
	{
		int iCountryId = -1;
		if(PlayerDataManager.GetData() != null)
		{
			iCountryId = PlayerDataManager.GetData().RepresentingCountryId;
		}

		// A player with no representing country (0 or less, or no player data) gets a message
		// instead of a close.
		if(iCountryId <= 0)
		{
			GenericPopup.SpawnConfirm(Lokaki.GetText("Label_Is_Not_Repesenting"),
            						  Lokaki.GetText("Error_Msg_Is_Not_Representing"));
		}
		else
		{
			base.OnClickCloseButton();
		}
	}

	protected System.Collections.IEnumerator _DoHideAnimation()
	{
		if(m_spriteScrollForeground != null)
		{
			m_spriteScrollForeground.SetVisible(true, true);
			// The foreground fades back in over the list before the list is hidden and the
			// scale-out animation runs.
			yield return new UnityEngine.WaitForSeconds(m_spriteScrollForeground.GetFadeDuration());
		}

		if(m_scrollOptions != null)
		{
			m_scrollOptions.gameObject.SetActive(false);
		}

		yield return null;
		DoHideAnimationPattern1();
	}
	
	public override void InitOptions()
	{
		base.InitOptions();
	}

	protected void _InitOptions()
	{
		StartCoroutine(_InitOptionsCoroutine());
	}

	protected System.Collections.IEnumerator _InitOptionsCoroutine()
	{
		Loading.ShowLoading();
		// A frame is yielded so the loading indicator can appear before the views are spawned, and
		// another frame passes before the immediate-snap selection.
		yield return null;

		InitCountryOptions();
		yield return null;

		SetSelectedCountry(GetPlayerDefaultCountryId(), true);

		AnimateFadeoutForeground();
		Loading.CloseLoading();
	}

	public void InitCountryOptions()
	{
		if(IsListInitialized() == false)
		{
			CountryData[] vCountryData = GameDataReaderUtility.GetCountryDataAll();
			SetCountryOptions(vCountryData);
		}
	}

	public void SetCountryOptions(CountryData[] vCountryData)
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
		
		// Returns early if the views already exist, so the country list is built at most once.
		if(m_lCountryViews != null)
		{
			return;
		}

		m_lCountryViews = new List<CountryDataView>(vCountryData.Length);

		for(int i = 0 ; i < vCountryData.Length ; ++i)
		{
			CountryDataView pOptionView = m_poolOptions.Spawn<CountryDataView>();
			if(pOptionView != null)
			{
				pOptionView.SetData(vCountryData[i]);
				pOptionView.SetSelected(false);
				m_lCountryViews.Add(pOptionView);
				Solmevio.Utils.OktNGUITools.Reparent(m_gridOptions.transform, pOptionView.transform); 
			}
		}

		m_gridOptions.Reposition();
	}

	public void SetSelectedCountry(int iNewCountry, bool? bImmediateEasing = null)
	{
		// When no value is given, snapping is immediate while the popup is not open and eased
		// while it is.
		if(bImmediateEasing == null)
		{
			if(IsOpen())
			{
				bImmediateEasing = false;
			}
			else
			{
				bImmediateEasing = true;
			}
		}

		if(m_lCountryViews != null)
		{
			CountryDataView pOldOptionView = null;
			CountryDataView pNewOptionView = null;
			for(int i = 0 ; i < m_lCountryViews.Count ; ++i)
			{
				CountryDataView pOptionView = m_lCountryViews[i];
				if(pOptionView != null)
				{
					int iId = pOptionView.GetCountryData().Id;
					if(iId == iNewCountry)
					{
						pNewOptionView = pOptionView;
					}
					
					if(iId == m_iCountryId)
					{
						pOldOptionView = pOptionView;
					}
				}
				
				// Scanning stops once both the previously and the newly selected views are found.
				if(pNewOptionView != null && pOldOptionView != null)
				{
					break;
				}
			}
			
			// Deselecting before selecting keeps the view selected when the same id is chosen
			// again, since both lookups then return it.
			if(pOldOptionView != null)
			{
				pOldOptionView.SetSelected(false);
			}
			
			if(pNewOptionView != null)
			{
				pNewOptionView.SetSelected(true);
				SnapToOptionView(pNewOptionView.transform, bImmediateEasing.Value);
			}
		}
		m_iCountryId = iNewCountry;

		if(m_iCountryId <= 0)
		{
			SetButtonConfirmEnabled(false);
		}
		else
		{
			SetButtonConfirmEnabled(true);
		}
	}

	protected void AnimateFadeoutForeground()
	{
		if(m_spriteScrollForeground != null)
		{
			m_spriteScrollForeground.SetVisible(false, true);
		}
	}

	public void OnClickCountryOption(CountryDataView pCountryDataView)
	{
		OktAudioList.Play("click-positive1");
		
		if(pCountryDataView != null)
		{
			int newCountryId = pCountryDataView.GetCountryData().Id;
			SetSelectedCountry(newCountryId);
		}
	}

	public void OnSubmitInput(string sText)
	{
		FilterCountry(sText);
	}

	public void ResetFilter()
	{
		if(m_inputCountryName != null)
		{
			m_inputCountryName.value = string.Empty;
		}

		FilterCountry(string.Empty);
	}

	public void FilterCountry(string sName)
	{
		if(IsListInitialized() == false)
		{
			return;
		}
		
		CountryDataView[] vCountryViews = QuizUtility.FilterPlayerName(m_lCountryViews, sName);

		for(int i = 0; i < m_lCountryViews.Count; ++i)
		{
			m_lCountryViews[i].gameObject.SetActive(false);
		}

		int iFirstCountryId = -1;
		bool bReRepresentCountryFound = false;
		// Selection prefers the player's default country if it survived the filter, otherwise the
		// first result, otherwise -1. For example, results with ids 5 and 9 and a player country
		// of 9 select 9, while an empty result selects -1, which disables confirm and shows the
		// no-results label.
		int iPlayerCountry = GetPlayerDefaultCountryId();
		for(int i = 0; i < vCountryViews.Length; ++i)
		{
			CountryDataView pCountryView = vCountryViews[i];
			if(pCountryView != null)
			{
				int iCountryId = pCountryView.GetCountryData().Id;
				if(iFirstCountryId == -1)
				{
					iFirstCountryId = pCountryView.GetCountryData().Id;
				}
				
				if(iCountryId == iPlayerCountry)
				{
					bReRepresentCountryFound = true;
				}

				vCountryViews[i].gameObject.SetActive(true);
			}
		}

		m_gridOptions.Reposition();

		if(bReRepresentCountryFound)
		{
			iFirstCountryId = iPlayerCountry;
		}

		SetSelectedCountry(iFirstCountryId, true);


		bool bNoResults = false;
		if(vCountryViews.Length == 0)
		{
			bNoResults = true;
		}

		if(m_labelNoResults != null)
		{
			m_labelNoResults.text = Lokaki.GetText("Label_No_Filter_Results").Replace("<Name>", sName);
			m_labelNoResults.gameObject.SetActive(bNoResults);
		}
	}

	public override void ConfirmSelection()
	{
		base.ConfirmSelection();

		int iCountryId = -1;
		if(PlayerDataManager.GetData() != null)
		{
			iCountryId = PlayerDataManager.GetData().RepresentingCountryId;
		}

		// Confirming the country already represented only closes; a different one goes through
		// OnChangeConfirmed.
		if(iCountryId != m_iCountryId)
		{
			OnChangeConfirmed();
		}
		else
		{
			Close();
		}
	}

	protected void OnChangeConfirmed()
	{
		CountryData pOldCountryData = GameDataReaderUtility.GetCountryData(PlayerDataManager.GetData().RepresentingCountryId);
		CountryData pNewCountryData = GameDataReaderUtility.GetCountryData(m_iCountryId);
		// The trigger receives the old country before RepresentingCountryId is overwritten below.
		Solmevio.Patterns.SingletonClass<TriggerManager>.GetInstance().TriggerOnCountryChanged(pOldCountryData,
		                                                                   					  pNewCountryData);

		PlayerDataManager.GetData().RepresentingCountryId = m_iCountryId;

		string sBodyText = Lokaki.GetText("Message_Competing_For").Replace("<Name>", Lokaki.GetText(pNewCountryData.NameLokakiId));
		GenericPopup pPopup = GenericPopup.SpawnConfirm(Lokaki.GetText("Header_Okay"),
			                         					sBodyText);

		// Progress is saved and the player-data reload trigger is fired before the popup waits on
		// the acknowledgment.
		Solmevio.Patterns.SingletonClass<PlayerDataManager>.GetInstance().SavePlayerProgress();
		Solmevio.Patterns.SingletonClass<TriggerManager>.GetInstance().TriggerOnPlayerDataReloaded(true);
		
		// Without a spawned popup the selection popup closes at once; otherwise it closes when the
		// acknowledgment closes.
		if(pPopup == null)
		{
			Close();
		}
		else
		{
			pPopup.SetOnCloseDelegate(()=> { Close(); });
		}
	}

	protected int GetPlayerDefaultCountryId()
	{
		// Falls back to the system-language country when the player has no representing country;
		// the result can still be 0 for an unmapped language.
		int iCountryId = 0;
		if(PlayerDataManager.GetData() != null)
		{
			iCountryId = PlayerDataManager.GetData().RepresentingCountryId;
		}
		
		if(iCountryId <= 0)
		{
			iCountryId = GetCountryBasedOnLanguage(Lokaki.GetSystemLanguage());
		}

		return iCountryId;
	}

	public bool IsListInitialized()
	{
		if(m_lCountryViews == null)
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Maps the language enum's name to a fixed country id; any language not listed returns 0,
	/// which the callers treat as no country.
	/// </summary>
	public static int GetCountryBasedOnLanguage(Solmevio.Localization.Lokaki.LANGUAGES eLanguage)
	{
		int iCountryId = 0;
		switch(eLanguage.ToString())
		{
		case "EN":	
			iCountryId = 198;
			break;
			
		case "ZH":
			iCountryId = 145;
			break;
			
		case "JA":
			iCountryId = 96;
			break;
			
		case "KO":
			iCountryId = 153;
			break;
			
		case "FR":
			iCountryId = 68;
			break;
			
		case "IT":
			iCountryId = 93;
			break;

		case "DE":
			iCountryId = 72;
			break;

		case "RU":
			iCountryId = 156;
			break;

		case "ES":
			iCountryId = 175;
			break;
			
		case "PT":
			iCountryId = 27;
			break;
			
		default:
			break;
		}

		return iCountryId;
	}
}
