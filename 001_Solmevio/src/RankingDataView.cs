/*
 * A pooled ranking row that shows either a player or a country. Assigning one through its property
 * clears the other and switches which view is active. SetIndex picks an alternating background
 * style from the row's position, while the last entry of m_vBackgroundStyles is kept for the row
 * of the logged-in player or of their representing country.
 */
using UnityEngine;
using Solmevio.Spawnpool;
using Solmevio.Utils;

public class RankingDataView : AutoReferenceMonoBehaviour, IPoolObject
{
	[SerializeField]
	private PlayerDataView              m_pPlayerView   = null;
	
	[SerializeField]
	private CountryDataView             m_pCountryView   = null;
	
	[SerializeField]
	private UISprite 			m_imageSpriteBg 	= null;
	
	[SerializeField]
	private UIPanel 			m_panelMaskBg 		= null;

	[SerializeField]
	private UIScrollView		m_scrollReference = null;

	[SerializeField]
	private UIOktSprite[] 		m_vBackgrounds = null;

	[SerializeField]
	private string[] 			m_vBackgroundStyles = null;
		
	private UIPanel             m_pFatherPanel 		= null;
	private PlayerData          m_pPlayerData 		= null;
	private CountryData         m_pCountryData 		= null;
	private int                 m_iPoolIndex	   	= 0;
	
	public PlayerData PlayerData {
		get {return m_pPlayerData;}
		// Setting a player clears the country; a null value clears both but leaves the views as
		// they were.
		set {
			
			m_pPlayerData = value;
			m_pCountryData = null;
			
			if (m_pPlayerData != null) {
				
				ActivatePlayerUI();
			}
		}
		
	}
		
	public CountryData CountryData {
		get {return m_pCountryData;}
		set {
			
			m_pPlayerData = null;
			m_pCountryData = value;
			
			if (m_pCountryData != null) {
				
				ActivateCountryUI();
			}
		}
	}
		
	protected void ActivatePlayerUI()
	{
		if(m_pPlayerView != null)
		{
			m_pPlayerView.gameObject.SetActive(true);

			m_pPlayerView.SetData(m_pPlayerData);

			if(PlayerDataManager.GetData().IsSamePlayer(m_pPlayerData))
			{
				// The own-player highlight is queued through Scheduler.Execute, unlike the country
				// case below, which applies its highlight at once.
				Scheduler.Execute(()=>SetBackgroundStyle(m_vBackgroundStyles.Length-1));
			}
		}
			
		if(m_pCountryView != null)
		{
			m_pCountryView.gameObject.SetActive(false);
		}
	}
	
	protected void ActivateCountryUI()
	{
		if(m_pCountryView != null)
		{
			m_pCountryView.gameObject.SetActive(true);

			m_pCountryView.SetData(m_pCountryData);

			if(m_pCountryData != null && PlayerDataManager.GetData().RepresentingCountryId == m_pCountryData.Id)
			{
				SetBackgroundStyle(m_vBackgroundStyles.Length-1);
			}
		}
			
		if(m_pPlayerView != null)
		{
			m_pPlayerView.gameObject.SetActive(false);
		}
	}
	
	#region IPoolObject implementation
	public void OnSpawn()
	{
	}

	public void OnDespawn()
	{
	}

	public void OnDespawnIn (float fTime)
	{
	}

	public Solmevio.Spawnpool.IPool PoolOwner {
		get;
		set;
	}

	#endregion

	public void SetPanel(UIPanel pPanel)
	{
		m_pFatherPanel = pPanel;
	}
	
	public void SetBgColor(Color pColor)
	{
		if(m_panelMaskBg != null)
		{
			m_panelMaskBg.Color = pColor;
		}
		
		if(m_imageSpriteBg != null)
		{
			m_imageSpriteBg.Color = pColor;
		}
	}
	
	public int GetIndex()
	{
		// Returns the position given to SetIndex, not the rank; GetDataIndex returns the rank.
		return m_iDataIndex;
	}

	public int GetDataIndex()
	{
		// Because the setters clear each other, at most one branch applies, and a row with neither
		// player nor country returns 0.
		int iRank = 0;

		if(m_pPlayerData != null)
		{
			iRank = m_pPlayerData.GetRank();
		}

		if(m_pCountryData != null)
		{
			iRank = m_pCountryData.Rank;
		}

		return iRank;
	}
	
	[SerializeField]
	private int m_iDataIndex 		= 0;
	
	public void SetIndex(int iIndex)
	{
		m_iDataIndex = iIndex;
		
		// With three or more styles, the row cycles through all but the last; for example, with 4
		// styles, index 5 gives 5 % 3 = 2. With two or fewer styles, the background is not changed
		// here.
		if(m_vBackgroundStyles.Length > 2)
		{
			int iStyleIndex = iIndex % (m_vBackgroundStyles.Length - 1);

			SetBackgroundStyle(iStyleIndex);
		}
	}

	public void SetBackgroundStyle(int iIndex)
	{
		// Out-of-range indexes are ignored; otherwise every assigned background sprite gets the
		// same style.
		if(iIndex < 0 || iIndex >= m_vBackgroundStyles.Length )
		{
			return;
		}

		string sStyleName = m_vBackgroundStyles[iIndex];

		for (int i = 0; i < m_vBackgrounds.Length; i++) 
		{
			if (m_vBackgrounds[i] != null)
			{
				m_vBackgrounds[i].SetStyle(sStyleName);
			}
		}
	}
	
	public void SetRanking(int iRank)
	{
		// Rank and score updates touch both the player data and its view; country rows ignore
		// them.
		if(m_pPlayerData != null)
		{
			m_pPlayerData.SetRank(iRank);
			
			m_pPlayerView.SetRank(iRank);
		}
	}
	
	public void SetScore(int iScore)
	{
		if(m_pPlayerData != null)
		{
			m_pPlayerData.SetScore(iScore);
			
			m_pPlayerView.SetScore(iScore);
		}
	}
	
	public int GetScore()
	{
		if(m_pPlayerData != null)
		{
			return m_pPlayerData.GetScore();
		}
		
		return 0;
	}
	
	public CountryDataView GetCountryView()
	{
		return m_pCountryView;
	}
}
