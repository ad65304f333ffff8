/*
 * Fills one country row of a medal table from a CountryData record: the name, the medal counts and
 * the rank go into labels, and the country id drives the flag. The flag loads at once when there
 * is no content widget. Otherwise LateUpdate counts down visible frames before calling
 * LoadFlagTexture, which uses a local texture or downloads one from a URL template in the
 * settings. The pool stores itself in PoolOwner, and despawning clears the data reference.
 */
using UnityEngine;

using Solmevio.Localization;
using Solmevio.Spawnpool;
using Solmevio.Utils;

public class CountryDataView : AutoReferenceMonoBehaviour, IPoolObject, INamedObject
{
    // ------------------------------------------------------------

    [SerializeField]        protected UILabel           m_labelName;
    [SerializeField]        protected UITexture         m_textureFlag;
    [SerializeField]        protected UILabel           m_labelGoldMedals;
    [SerializeField]        protected UILabel           m_labelSilverMedals;
    [SerializeField]        protected UILabel           m_labelBronzeMedals;
    [SerializeField]        protected UILabel           m_labelRank;

    [SerializeField]        protected UIOktSprite       m_spriteSelected;
    [SerializeField]        protected GameObject       m_pHideContent;
    /// <summary>
    /// Set in Awake to the flag texture widget. Its visibility gates the deferred flag load, and
    /// when it is null SetCountryId loads the flag at once.
    /// </summary>
    protected UIWidget          m_pContent;

    protected CountryData       m_pData         = null;
    protected int               m_iCountryId    = 0;
    protected string            m_sName         = null;
    /// <summary>
    /// Widget found above m_pHideContent in Awake. LateUpdate copies its visibility onto
    /// m_pHideContent.
    /// </summary>
    protected UIWidget          m_pHideContentParent = null;
    
    /// <summary>
    /// Visible frames left before the flag loads, where 0 means nothing is pending. SetCountryId
    /// sets 2: the first visible LateUpdate drops it to 1, and the second drops it to 0 and loads
    /// the flag. Hidden frames do not count.
    /// </summary>
    protected int               m_iNeedsFlagUpdate = 0;

    // ------------------------------------------------------------

    protected void Awake()
    {
        m_pContent = m_textureFlag;
        if (m_pHideContent != null)
        {
            // The active flag is saved and restored around the lookup, so the object ends in the
            // state it had.
            bool bActive = m_pHideContent.gameObject.activeSelf;
            m_pHideContent.gameObject.SetActive( false );
            m_pHideContentParent = m_pHideContent.GetComponentInParent<UIWidget>();
            m_pHideContent.gameObject.SetActive( bActive );
        }
    }

    // ------------------------------------------------------------

    protected void LateUpdate()
    {
        // Load the flag only when it's visible
        if (m_pContent != null)
        {
            if (m_pContent.isVisible == true && m_iNeedsFlagUpdate > 0)
            {
                if (--m_iNeedsFlagUpdate <= 0)
                {
                    LoadFlagTexture();
                }
            }
            if (m_pHideContent != null)
            {
                // Runs every frame, whether or not a flag load is pending.
                m_pHideContent.gameObject.SetActive( m_pHideContentParent.isVisible );
            }
        }
    }
    
    // ------------------------------------------------------------
    public CountryData GetCountryData()
    {
        return m_pData;
    }
    
    // ------------------------------------------------------------
    public void SetData(CountryData pData)
    {
        // m_pData is stored before SetCountryId, so that a flag load started from there can read
        // its Flag field. A null argument only clears the reference, and the labels and country id
        // keep their old values.
        m_pData = pData;
        if (m_pData != null)
        {
            int iLokakiName = m_pData.NameLokakiId;
            SetName(iLokakiName);
            int iGoldMedals = m_pData.Medals["gold"];
            int iSilverMedals = m_pData.Medals["silver"];
            int iBronzeMedals = m_pData.Medals["bronze"];
            SetGoldMedals(iGoldMedals);
            SetSilverMedals(iSilverMedals);
            SetBronzeMedals(iBronzeMedals);
            int iRank = m_pData.Rank;
            SetRank(iRank);
            // Called last because it may load the flag right away, using the data stored above.
            SetCountryId(m_pData.Id);
        }
    }

    // ------------------------------------------------------------

    public void SetName(int iLokakiName)
    {
        // Resolves the localization id to text through Lokaki and stores that text as the name.
        SetName(Lokaki.GetText(iLokakiName));
    }
    public void SetName(string sName)
    {
        m_sName = sName;
        if (m_labelName != null)
        {
            m_labelName.text = sName;
        }
    }
    public string GetName()
    {
        return m_sName;
    }

    // ------------------------------------------------------------

    public void SetGoldMedals(int iAmount)
    {
        if (m_labelGoldMedals != null)
        {
            m_labelGoldMedals.text = iAmount.ToString();
        }
    }
    public void SetSilverMedals(int iAmount)
    {
        if (m_labelSilverMedals != null)
        {
            m_labelSilverMedals.text = iAmount.ToString();
        }
    }
    public void SetBronzeMedals(int iAmount)
    {
        if (m_labelBronzeMedals != null)
        {
            m_labelBronzeMedals.text = iAmount.ToString();
        }
    }

    // ------------------------------------------------------------

    public void SetRank(int iRank)
    {
        if (m_labelRank != null)
        {
            m_labelRank.text = iRank.ToString();
        }
    }

    // ------------------------------------------------------------

    public void SetCountryId(int iId)
    {
        // Stored first, since LoadFlagTexture reads it. Calling this again before the countdown
        // ends restarts it at two visible frames.
        m_iCountryId = iId;
        if (m_pContent == null)
        {
            LoadFlagTexture();
        }
        else
        {
            m_iNeedsFlagUpdate = 2;
        }
    }

    // ------------------------------------------------------------

    public void SetSelected(bool bSelected)
    {
        if (m_spriteSelected != null)
        {
            int iDepth;
            string sStyle;
            if (bSelected)
            {
                iDepth = 8;
                sStyle = "Background-13";
            }
            else
            {
                iDepth = 6;
                sStyle = "Background-14";
            }
            m_spriteSelected.depth = iDepth;
            m_spriteSelected.SetStyle(sStyle);
        }
    }

    // ------------------------------------------------------------
    
    protected void LoadFlagTexture()
    {
        m_iNeedsFlagUpdate = 0;
        if (m_textureFlag != null)
        {
            string sServerFlagPath = GameManager.GetSettings().GetFlagsUrl();
            // A null or empty flags URL selects the local texture looked up by country id.
            if (string.IsNullOrEmpty(sServerFlagPath))
            {
                m_textureFlag.mainTexture = QuizUtility.GetCountryFlagTexture(m_iCountryId);
            }
            else
            {
                string sFlagServerUrl;
                string sFlagName;
                // The record's Flag name is used when it is set. Otherwise the name comes from the
                // country id.
                if (m_pData != null && string.IsNullOrEmpty(m_pData.Flag) == false)
                {
                    sFlagName = m_pData.Flag;
                }
                else
                {
                    sFlagName = GameDataReaderUtility.GetCountryFlagResourceName(m_iCountryId);
                    
                }
                // Every "%FlagName%" in the template is replaced. For the template
                // "flags/%FlagName%" and the flag name "abc", the URL is "flags/abc".
                sFlagServerUrl = sServerFlagPath.Replace("%FlagName%", sFlagName);

                bool bIsFlag = true;
                Solmevio.Web.ImageToDownload pImageToDownload = new Solmevio.Web.ImageToDownload( m_textureFlag.gameObject, sFlagServerUrl, null, null, bIsFlag );
                QuizUtility.StartImageDownloadWithGif( pImageToDownload );
            }
           
        }
        // Without a data record, the name is looked up from the country id, so a row filled only
        // through SetCountryId still gets a name. With data, the name written by SetData stays.
        if (m_pData == null)
        {
            int iLokakiName = GameDataReaderUtility.GetCountryLokakiId(m_iCountryId);
            SetName(iLokakiName);
        }
    }
    
    // ------------------------------------------------------------
    
	public Solmevio.Spawnpool.IPool PoolOwner
	{
		get
		{
			return m_pPool;
		}
		set
		{
			m_pPool = value;
		}
	}
    private Solmevio.Spawnpool.IPool m_pPool;
    
	public void	OnDespawn()
	{
		// Only the data reference is cleared. Labels keep their text until the next SetData.
		SetData( null );
	}

	public void	OnDespawnIn(float fTime)
	{
        
	}

	public void	OnSpawn()
	{
        
	}
}
