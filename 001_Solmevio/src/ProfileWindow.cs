/*
 * Shows a player's profile: stats labels, the win ratio, medal counts and a grid of theme rows
 * taken from a spawn pool. Data arrives through SetPlayerData, which fills the labels, resets the
 * medals to zero and rebuilds the theme rows. RequestMedals then asks the web service for the
 * player's medals, and a successful response overwrites those zeros. While awake, the window
 * listens for the player-data reload event and refreshes when the reloaded player is the one
 * shown. Closing unregisters the window, and sleeping clears the data and returns the rows to the
 * pool.
 */
using UnityEngine;

using System;



using Solmevio.Trigger;
using Solmevio.Utils;
using Solmevio.Web;
using Solmevio.JSON;

public class ProfileWindow : UIWindow
{
	/// <summary>
	/// The player being shown, null while the window has no data; SetProfileInfo and
	/// SetGameStatistics return early when it is null.
	/// </summary>
	private PlayerData        m_pDatRef           = null;
	
	[SerializeField]
	private PlayerDataView    m_pPlayerDataView   = null;
	
	[SerializeField]
	private UIOktLabel        m_labelStage        = null;
	
	[SerializeField]
	private UIOktLabel        m_labelLevelProgress = null;
	
	[SerializeField]
	private UIOktLabel        m_labelChallengeCount = null;
	
	[SerializeField]
	private UIOktLabel        m_labelDifficult    = null;
	
	[SerializeField]
	private UIOktLabel        m_labelStarCount    = null;
	
	[SerializeField]
	private UIOktLabel        m_labelLocation     = null;
	
	[SerializeField]
	private UIOktLabel        m_labelVictories    = null;
	
	[SerializeField]
	private UIProgressBar     m_barWinRatio       = null;
	
	[SerializeField]
	private UIOktLabel        m_labelDefeats      = null;
	
	[SerializeField]
	private UIOktLabel        m_labelTotalGames   = null;
	
	[SerializeField]
	private UIOktLabel        m_labelFriendsCount = null;

	[SerializeField]
	private UIOktLabel        m_labelCollectionCount = null;
	
	[SerializeField]
	private Solmevio.Spawnpool.ManagedSpawnPool     m_poolThemeItem = null;

	[SerializeField]
	private UIGrid m_gridThemes = null;
	
	[SerializeField]
	private UIScrollView m_scrollThemes = null;

	[SerializeField]
	private UIButton m_buttonChangeCountry = null;

	[SerializeField]
	private UIOktLabel m_labelMedalBronze = null;

	[SerializeField]
	private UIOktLabel m_labelMedalSilver = null;

	[SerializeField]
	private UIOktLabel m_labelMedalGold = null;

	/// <summary>
	/// Indexed by position in the available themes array, each entry is a background style name,
	/// optionally followed by a comma and a foreground style name; an index past the end leaves
	/// that row's bar styles unchanged.
	/// </summary>
	[SerializeField]
	protected string[] m_vBarBackgrounds = null;

	
	#region ImplementAbstract
		
		/// <summary>
		/// Open runs first and SetPlayerData second, so the wake hooks run before any data exists.
		/// Medals are fetched in AfterWake, where m_pDatRef is still null unless it was already set,
		/// so they are requested again once the data is set.
		/// </summary>
		public void Open(PlayerData pData)
		{
			
			
			Open();
			
			SetPlayerData(pData);
			
			RequestMedals();
			
		}

		protected override void AfterWake ()
		{
			base.AfterWake();
				
			RequestMedals();
		}
		
		protected override void OnWake()
		{
			base.OnWake ();
			
			// Blanks the location label while no player is set yet.
			if(m_pDatRef == null)
			{
				SetLocation(string.Empty);
			}
			
			OktTriggerManager.AddEvent(TriggerManager.EVENT.OnPlayerDataReloaded.ToString(), OnPlayerDataReloaded);
		}
		
		protected override void OnClose()
		{
			base.OnClose();
			
			// Unregisters this window from the trigger manager, undoing the AddEvent made in
			// OnWake.
			OktTriggerManager.RemoveEvent(this);
			
		}
		
		protected override void OnSleep()
		{
			base.OnSleep();
			
			// Clearing the data first means a reopened window stays empty until SetPlayerData is
			// called again; CleanList then despawns the theme rows.
			SetPlayerData(null);
			
			CleanList();
		}

		public void OnClickChangeCountry()
		{
			OktAudioList.Play("click-positive1", 0);
			UIPopupManager.OpenPopup<SelectCountryPopup>();
		}

	#endregion
		
		#region Utils
		private void SetLocation(string sLocation)
		{
			if(m_labelLocation != null)
			{
				m_labelLocation.text = sLocation;
			}
		}
		
		private void SetProfileInfo()
		{
			// Nothing is written when there is no player or no stats, so the labels keep what they
			// showed before.
			if(m_pDatRef == null || m_pDatRef.PlayerStats == null)
			{
				return;
			}
			
			if(m_labelCollectionCount != null)
			{
				m_labelCollectionCount.text    = UtilityScript.ThousandFormat(m_pDatRef.PlayerStats.GetCollections(), false);
			}
			
			if(m_labelFriendsCount != null)
			{
				m_labelFriendsCount.text    = UtilityScript.ThousandFormat(m_pDatRef.PlayerStats.GetFriends(), false);
			}
			
			if(m_labelChallengeCount != null)
			{
				m_labelChallengeCount.text = UtilityScript.ThousandFormat(m_pDatRef.PlayerStats.GetChallengeCount(), false);
			}
			
			if(m_labelStarCount != null)
			{
				m_labelStarCount.text = UtilityScript.ThousandFormat(m_pDatRef.PlayerStats.GetStars(), false);
			}
			
			if(m_labelDifficult != null)
			{
				
			}
			
			if(m_labelLevelProgress != null)
			{
				m_labelLevelProgress.text = m_pDatRef.PlayerStats.GetCurrentMissionIndex().ToString();
			}
			
			if(m_labelStage != null)
			{
				m_labelStage.text = m_pDatRef.PlayerStats.GetCurrentWorldIndex().ToString();
			}
				
		}
		
		private void SetGameStatistics()
		{
			if(m_pDatRef == null)
			{
				return;
			}
			
			PlayerStatsData pPlayerStats = m_pDatRef.PlayerStats;
			
			if(m_labelDefeats != null)
			{
				m_labelDefeats.text    = UtilityScript.ThousandFormat(pPlayerStats.GetLoses(), false);
			}
			
			if(m_labelVictories != null)
			{
				m_labelVictories.text   = UtilityScript.ThousandFormat(pPlayerStats.GetWins(), false);
			}
			
			if(m_labelTotalGames != null)
			{
				m_labelTotalGames.text    = UtilityScript.ThousandFormat(pPlayerStats.GetPlayCount(), false);
			}
			
			// For example, 30 wins in 40 games gives 0.75.
			if(m_barWinRatio != null)
			{
				// The win ratio bar shows the wins over the games played; half before the first game.
				float fValue = pPlayerStats.GetPlayCount() > 0 ? (float)pPlayerStats.GetWins() / pPlayerStats.GetPlayCount() : 0.50f;
				
				m_barWinRatio.value              = fValue;
			}	

			// Medals start at zero on every refresh; OnRequestMedalsResponse fills in the real
			// counts when its request succeeds.
			SetMedalGold(0);
			SetMedalSilver(0);
			SetMedalBronze(0);
		}

		public void SetMedalGold(int iCount)
		{
			if(m_labelMedalGold != null)
			{
				m_labelMedalGold.text = UtilityScript.ThousandFormat(iCount);
			}
		}

		public void SetMedalSilver(int iCount)
		{
			if(m_labelMedalSilver != null)
			{
				m_labelMedalSilver.text = UtilityScript.ThousandFormat(iCount);
			}
		}

		public void SetMedalBronze(int iCount)
		{
			if(m_labelMedalBronze != null)
			{
				m_labelMedalBronze.text = UtilityScript.ThousandFormat(iCount);
			}
		}
		
		private void CreateItems()
		{
			// Despawns the previous rows first, so a rebuild does not stack new rows on old ones.
			CleanList();
				
			if(m_poolThemeItem != null)
			{	
				Theme[] vThemes = PlayerDataManager.GetAvailableThemes();
				
				if(vThemes != null)
				{
					for(int i=0; i<vThemes.Length; i++)
					{
						Theme pTheme = vThemes[i];
						
						// Themes whose name starts with MG_ get no row, but the loop index still
						// advances, so m_vBarBackgrounds is matched by position in the full themes
						// array, not by row.
						if(pTheme != null && !pTheme.name.StartsWith("MG_") )
						{
							ProfileThemeItem vItem = m_poolThemeItem.Spawn<ProfileThemeItem>();
							
							if(vItem != null)
							{
								// Each row is named and textured by the theme id, and its bar
								// value is the player's performance for that theme.
								vItem.gameObject.name = pTheme.id.ToString();
							
								vItem.SetThemeImage(pTheme.id.ToString());
								
								vItem.SetPerformance(m_pDatRef.PlayerStats.GetThemePerformance(pTheme.id));
								
								// Moves the row under the grid; Reposition runs once after the
								// loop to lay all rows out.
								m_gridThemes.transform.Reparent(vItem.transform);

								if(i >= 0 && i < m_vBarBackgrounds.Length)
								{
									// For example, "StyleA, StyleB" gives background StyleA and
									// foreground StyleB. An empty first part skips the background,
									// while a second part is applied whenever it exists, even if
									// it is empty after trimming.
									string[] sStringSplit = m_vBarBackgrounds[i].Split(',');

									string sStyleName = sStringSplit[0].Trim();

									if (!string.IsNullOrEmpty(sStyleName)) {
										vItem.SetBarStyleBackground(sStyleName);
									}

									if (sStringSplit.Length > 1) {
										sStyleName = sStringSplit[1].Trim();

										vItem.SetBarStyleForeground(sStyleName);
									}
								}
							}
						}
					}
			
					m_gridThemes.Reposition();
				}
			}
		
		}
		
		private void CleanList()
		{
			if(m_poolThemeItem != null)
			{
				m_poolThemeItem.DespawnAll();
			}
		}
		
		#endregion
		
		/// <summary>
		/// The data view always receives the new value, even null; labels, stats and rows are
		/// filled only when that view is assigned and the data is not null.
		/// </summary>
		public void SetPlayerData(PlayerData pData)
		{
			
			m_pDatRef = pData;
			
			if(m_pPlayerDataView != null)
			{
				m_pPlayerDataView.SetData(pData);
				
				if(pData != null)
				{
					SetProfileInfo();
					
					SetGameStatistics();
					
					CreateItems();
				}
			}

			// The change-country button is shown only when this profile is the logged-in player;
			// with null data, its visibility is left as it was.
			if (pData != null && m_buttonChangeCountry != null) {
				bool isLogged = pData.IsSamePlayer(PlayerDataManager.Data);

				m_buttonChangeCountry.gameObject.SetActive(isLogged);
			}
		}
		
		protected void OnPlayerDataReloaded(OktTriggerEvent pEvent)
		{
			// Reloads only when the shown player is the one that was reloaded. Clearing first and
			// then setting the fresh data runs a full refresh, including a new set of theme rows.
			if(m_pDatRef != null && m_pDatRef.IsSamePlayer(PlayerDataManager.GetData()))
			{
				SetPlayerData(null);
				
				SetPlayerData(PlayerDataManager.GetData());
			}
		}

		protected void RequestMedals()
		{
			if (m_pDatRef != null) {
				// Sends the player's id; the reply arrives through OnRequestMedalsResponse.
				GameWebService.GetInstance().CallRequestPlayerRanking(m_pDatRef.GetId(), OnRequestMedalsResponse);
			}
		}

		protected void OnRequestMedalsResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
		{
			// On a failed response, the medal labels keep their current values, such as the zeros
			// set by SetGameStatistics.
			if (pResponse.Passed()) {
				JsonObjectHelper jsonObject = GameWebService.GetJsonObjectResult(pResponse);
				// The counts sit inside a Medals object of the result, and a missing key reads as
				// 0.
				jsonObject = new JsonObjectHelper(jsonObject.GetHastable("Medals"));

				int gold = jsonObject.GetInt("gold", 0);
				int silver = jsonObject.GetInt("silver", 0);
				int bronze = jsonObject.GetInt("bronze", 0);

				SetMedalGold(gold);
				SetMedalSilver(silver);
				SetMedalBronze(bronze);
			}
		}
}
