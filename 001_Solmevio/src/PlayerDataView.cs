/*
 * Fills a set of optional NGUI labels, a portrait texture, a country view and a border sprite from
 * a PlayerData object. SetData is the single entry point. It rewrites the counters on every call,
 * but redoes the name, image, country and border only when the player changes. The portrait
 * download is put off through a counter that LateUpdate decrements only on frames where the
 * portrait is visible. When the always-update flag is set, Update re-applies the held data on a
 * timer, and a pool despawn clears the data so a reused instance treats its next player as new.
 */
using UnityEngine;

/// <summary>
/// Visualization of a Player's Data (name, energy, level, coin,...).
/// </summary>
public class PlayerDataView : Solmevio.Utils.AutoReferenceMonoBehaviour, Solmevio.Spawnpool.IPoolObject
{
	[SerializeField] protected bool		m_bOnlyFirstName	= false;
	[SerializeField] protected bool		m_bAlwaysUpdate		= false;
	[SerializeField] protected UILabel	m_labelName			= null;
	[SerializeField] protected UILabel	m_labelEnergy		= null;
	[SerializeField] protected UILabel	m_labelCoin			= null;
	[SerializeField] protected UILabel	m_labelLevel		= null;
	[SerializeField] protected UILabel	m_labelScore		= null;
	[SerializeField] protected UILabel	m_labelRank			= null;
	[SerializeField] protected UITexture		m_textureImage		= null;
	[SerializeField] protected CountryDataView	m_pCountryDataView	= null;
	[SerializeField] protected UILabel			m_labelEnergyCooldown	= null;
	[SerializeField] protected GameObject		m_pEnergyCooldownParent	= null;
	[SerializeField] protected GameObject		m_pFacebook			= null;
	[SerializeField] protected UIOktSprite		m_spritePlayerBorder	= null;
	protected Transform		m_tTitle			= null;
	protected UIGrid		m_pGridEnergyCooldown	= null;
	protected UIWidget		m_pContent	= null;

	//Data
	protected PlayerData	m_pPlayerData	= null;
	protected ClbTimingChecker m_pTimer		= null;

	/// <summary>
	/// Frames still to wait before the portrait download starts; SetData sets it to 2, and only
	/// LateUpdates where the portrait widget is visible count it down.
	/// </summary>
	protected int	m_iNeedsFlagUpdate		= 0;

	//----------------------------------------------------
	protected void Awake()
	{
		// The portrait widget also serves as the visibility check for the deferred download in
		// LateUpdate; with no portrait assigned, the download never starts.
		m_pContent	= m_textureImage;
	}

	//----------------------------------------------------
	protected void Update()
	{
		// Re-applies the data already held, so SetData sees the same player and refreshes only the
		// counters and cooldown, not the name, image or download.
		if(m_pTimer != null &&
			m_pTimer.MayEndFrame(true) == true &&
			m_bAlwaysUpdate == true &&
			m_pPlayerData != null)
		{
			this.SetData(m_pPlayerData);
		}
	}

	//----------------------------------------------------
	protected void LateUpdate()
	{
		if(m_pContent != null &&
			m_pContent.isVisible == true &&
			m_iNeedsFlagUpdate > 0)
		{
			// Example: SetData sets 2; the first visible LateUpdate leaves 1, and the second
			// reaches 0 and calls LoadTexture. Invisible frames do not count, so a view that is
			// never visible never downloads.
			--m_iNeedsFlagUpdate;
			if(m_iNeedsFlagUpdate <= 0)
			{
				LoadTexture();
			}
		}
	}

	//----------------------------------------------------
	public void SetData( PlayerData pData)
	{
		bool	bIsNewPlayer			= false;

		//-----------------------------------------------
		// Is new player data or simple update?
		if(pData	!= null &&
			pData.IsSamePlayer(m_pPlayerData))
		{
			bIsNewPlayer	= false;
		}
		else
		{
			bIsNewPlayer	= true;
		}

		//-----------------------------------------------
		m_pPlayerData	= pData;

		if(pData != null)
		{
			if(bIsNewPlayer == true)
			{
				SetName( pData.GetName() );
				SetImage( pData.GetImage() );
			}
			// Counters and the cooldown are rewritten on every call, including the timer-driven
			// refreshes.
			SetEnergy( pData.GetEnergy() );
			SetCoin( pData.GetCoin() );
			SetLevel( pData.GetLevel() );
			SetScore( pData.GetScore() );
			SetRank( pData.GetRank() );
			SetEnergyCooldown( pData.GetRemainingTimeEnergyFill() );
			// Runs after the field assignment because CheckEnergyFull reads m_pPlayerData rather
			// than the argument.
			CheckEnergyFull();

			if ( m_bAlwaysUpdate == true)
			{
				// The timer is created once and kept across calls; turning always-update off
				// discards it, which stops the refreshes in Update.
				if ( m_pTimer == null )
				{
					m_pTimer		= new ClbTimingChecker( 30);	// Checking updates one time per second (assuming 30FPS).
					m_pTimer.SetDelayRate( 1f);
				}
			}
			else
			{
				m_pTimer	= null;
			}


			if(bIsNewPlayer == true)
			{
				//Check if the Player has an image...
				if(m_textureImage != null)
				{
					// Fills the portrait only if SetImage left it empty, so a texture supplied by
					// the data is kept.
					LoadDefaultAvatar();	// Assigning the Default profile pic immediately.
					//...in that case we need to load the image.
					string sImagePath	= pData.GetImageUrl();
					if(string.IsNullOrEmpty(sImagePath) == false)
					{
						// Postponing the Texture Setting (doing that in the next Late Update).
						m_iNeedsFlagUpdate	= 2;
					}
					// Reactivates the portrait even when SetImage hid it for a null texture, since
					// the default avatar now fills it.
					m_textureImage.gameObject.SetActive( true);
				}

				//------------------------------------------------------------------------
				//Applying the Countries' data.
				if(m_pCountryDataView != null)
				{
					m_pCountryDataView.SetCountryId(pData.RepresentingCountryId);
				}

				//------------------------------------------------------------------------
				//Applying Player-specific Visuals
				if(m_spritePlayerBorder != null)
				{
					bool	bIsLocalPlayer	= (PlayerDataManager.GetData().IsSamePlayer(pData) == true);
					string	sStyle	= (bIsLocalPlayer == true)	? ("Background-11")	: ("Background-1");
					m_spritePlayerBorder.SetStyle( sStyle);
				}
			}
		}
		else
		{
			if(m_textureImage != null)
			{
				// Clearing the texture lets LoadDefaultAvatar fill it again for the next player;
				// with the data now null, Update also stops refreshing.
				m_textureImage.mainTexture	= null;
			}
		}
	}

	//----------------------------------------------------
	public PlayerData GetPlayerData()
	{
		return m_pPlayerData;
	}

	//----------------------------------------------------
	public void SetName( string sName)
	{
		if(m_labelName != null)
		{
			if(m_bOnlyFirstName == true)
			{
				// With the first-name flag set, only the first word of the name is shown.
				m_labelName.text	= UtilityScript.GetFirstWord(sName);
			}
			else
			{
				m_labelName.text	= sName;
			}
		}
	}

	//----------------------------------------------------
	public void SetEnergy( int iEnergy)
	{
		if(m_labelEnergy != null)
		{
			m_labelEnergy.text	= UtilityScript.ThousandFormat(iEnergy);
		}
	}

	//----------------------------------------------------
	public void SetCoin( int iCoin)
	{
		if(m_labelCoin != null)
		{
			m_labelCoin.text	= UtilityScript.ThousandFormat(iCoin);
		}
	}

	//----------------------------------------------------
	public void SetLevel(int iLevel)
	{
		if(m_labelLevel != null)
		{
			m_labelLevel.text	= UtilityScript.ThousandFormat(iLevel);
		}
	}

	//----------------------------------------------------
	public void SetScore( int iScore)
	{
		if(m_labelScore != null)
		{
			m_labelScore.text	= UtilityScript.ThousandFormat(iScore);
		}
	}

	//----------------------------------------------------
	public void SetRank( int iRank)
	{
		if(m_labelRank != null)
		{
			m_labelRank.text	= UtilityScript.ThousandFormat(iRank);
		}
	}

	//----------------------------------------------------
	public void SetImage( Texture2D pImage)
	{
		if(m_textureImage != null)
		{
			m_textureImage.mainTexture	= pImage;
			// The portrait object is shown only while it has a texture.
			if(pImage == null)
			{
				m_textureImage.gameObject.SetActive( false);
			}
			else
			{
				m_textureImage.gameObject.SetActive( true);
			}
		}
	}

	//----------------------------------------------------
	public void SetEnergyCooldown( float fSeconds)
	{
		if(m_labelEnergyCooldown != null)
		{
			string	sText	= QuizUtility.ToDateFormatFloat( fSeconds, false, 2, false);

			m_labelEnergyCooldown.text	= sText;
		}
	}

	//----------------------------------------------------
	public void CheckEnergyFull()
	{
		if(m_pPlayerData != null &&
			m_pEnergyCooldownParent != null)
		{
			// The cooldown group is visible only while energy is not full; the enclosing grid is
			// then repositioned so its layout matches the new visibility.
			bool	bIsCoolingDown	= (m_pPlayerData.IsEnergyFull() == false);
			m_pEnergyCooldownParent.SetActive( bIsCoolingDown);

			UIGrid	pGridEnergyCooldown	= this.GetGridEnergyCooldown();
			if(pGridEnergyCooldown != null)
			{
				pGridEnergyCooldown.Reposition();
			}
		}
	}

	//-----------------------------------------------------
	public void LoadDefaultAvatar()
	{
		if(m_textureImage != null &&
			m_textureImage.mainTexture == null)
		{
			Texture2D pDefaultPortrait = QuizTextureFactory.GetThemeTexture("_GenericPhoto");
			m_textureImage.mainTexture	= pDefaultPortrait;
		}
	}

	//----------------------------------------------------
	public void SetFacebookVisible( bool bVisible)
	{
		if(m_pFacebook != null)
		{
			// The Facebook marker and the level label are shown alternately; if no Facebook object
			// is assigned, neither one is touched.
			if(bVisible == true)
			{
				m_pFacebook.gameObject.SetActive( true);
			}
			else
			{
				m_pFacebook.gameObject.SetActive( false);
			}

			// Showing Facebook instead of player level.
			if(m_labelLevel != null)
			{
				if(bVisible == true)
				{
					m_labelLevel.gameObject.SetActive( false);
				}
				else
				{
					m_labelLevel.gameObject.SetActive( true);
				}
			}
		}
	}

	//----------------------------------------------------
	protected UIGrid GetGridEnergyCooldown()
	{
		// Lazily cached; the search starts at the cooldown parent and repeats on each call for as
		// long as nothing is found.
		if(m_pGridEnergyCooldown == null)
		{
			m_pGridEnergyCooldown	= NGUITools.FindInParents<UIGrid>(m_pEnergyCooldownParent);
		}

		return m_pGridEnergyCooldown;
	}

	//----------------------------------------------------
	public virtual void OnSpawn()
	{
	}

	//----------------------------------------------------
	public virtual void OnDespawn()
	{
		// Clearing the data lets a pooled instance start empty, and the next SetData is treated as
		// a new player.
		SetData( null);
	}

	//----------------------------------------------------
	public virtual void OnDespawnIn(float fTime)
	{
	}

	//----------------------------------------------------
    public Solmevio.Spawnpool.IPool PoolOwner { get; set; }

	//----------------------------------------------------
    public void Despawn()
    {
        if (this.PoolOwner != null)
        {
            this.PoolOwner.Despawn(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }

	//----------------------------------------------------
	protected void OnDownloadPortrait(Solmevio.Web.IObjectToLoad loadedImage)
	{
		// Download callback: the default avatar is applied only if the portrait is still empty
		// afterwards.
		this.LoadDefaultAvatar();
	}

	//----------------------------------------------------
	protected void LoadTexture()
	{
		// Reset first so that LateUpdate cannot start a second download for the same player.
		m_iNeedsFlagUpdate		= 0;

		if(m_textureImage != null &&
			m_pPlayerData != null)
		{
			// The portrait's game object and the player's image URL go to the downloader, which
			// reports back through OnDownloadPortrait.
			Solmevio.Web.ImageToDownload webImage	= new Solmevio.Web.ImageToDownload(m_textureImage.gameObject, m_pPlayerData.GetImageUrl(), OnDownloadPortrait);
			QuizUtility.StartImageDownloadWithGif(webImage);
		}
	}
}
