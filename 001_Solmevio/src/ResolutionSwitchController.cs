using Solmevio.Patterns;
using Solmevio.PlayerSegmentSystem;
using UnityEngine;

/// <summary>
/// Points every listed NGUI atlas and font reference at its SD or HD copy under Resources,
/// depending on the player segment.
/// </summary>
public class ResolutionSwitchController : SingletonComponent <ResolutionSwitchController>
{
    public static readonly string RESOURCE_PATH = "GUI/";
    public MonoBehaviour[] m_vAtlases;
    protected static string m_sAtlasFolder;

    protected int m_iCurrentQuality;

    /// <summary>
    /// Used in editor to set another resolution.
    /// </summary>
    public int m_editorQuality = -1;

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // A disabled component does not switch atlases on Awake.
        if (enabled)
        {
            UpdateQuality();
        }
    }

    /// <summary>
    /// Updates the quality.
    /// </summary>
    public void UpdateQuality()
    {
        int iQuality = DetectQuality();
        SetAtlasQuality(iQuality);
    }

    /// <summary>
    /// Sets the quality of the atlas.
    /// Quality 0 to SD, 1 to HQ.
    /// </summary>
    /// <param name="iQuality">I quality.</param>
    public void SetAtlasQuality(int iQuality)
    {
        m_iCurrentQuality = iQuality;
        string sFolder;
        // Only 0 selects SD; any other value selects HD.
        if (iQuality == 0)
            sFolder = RESOURCE_PATH + "SD/";
        else
            sFolder = RESOURCE_PATH + "HD/";
        // Static, so GetAtlasFolder reflects the last call on any instance.
        m_sAtlasFolder = sFolder;

        for (int i=0; i<m_vAtlases.Length; i++)
        {
            MonoBehaviour sAtlas = m_vAtlases[i];
            // Null entries, and entries that are neither UIAtlas nor UIFont, are skipped.
            if (sAtlas != null)
            {
                // Get atlas/font
                if (sAtlas is UIAtlas)
                {
					// "Main Reference" loads "GUI/SD/Main" or "GUI/HD/Main".
					string sAtlasPath = sFolder + GetName(sAtlas);
					UIAtlas pAtlas = Resources.Load<UIAtlas>(sAtlasPath);
                    // If nothing loads, the previous replacement stays in place.
                    if (pAtlas != null)
                    {
                        (sAtlas as UIAtlas).replacement = pAtlas;
                    }

                } else if (sAtlas is UIFont)
                {
                    string sFontPath = sFolder + GetName(sAtlas);
                    UIFont pFont = Resources.Load<UIFont>(sFontPath);
                    if (pFont != null)
                    {
                        (sAtlas as UIFont).replacement = pFont;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the current atlas quality.
    /// </summary>
    public int GetAtlasQuality()
    {
        return m_iCurrentQuality;
    }

    /// <summary>
    /// Detects the quality of the device.
    /// </summary>
    public int DetectQuality()
    {
        // Wait until segments are loaded
        if (SingletonClass<PlayerSegmentSystem>.HasInstance() && SingletonClass<PlayerSegmentSystem>.GetInstance().IsLoaded())
        {
            if (PlayerSegmentSystem.HasTag("AtlasSD"))
            {
                return 0;
            } else
                return 1;
        }
        // Low quality if not initialized yet!
        return 0;
    }

    #region Private

    protected static string GetName(MonoBehaviour pAtlas)
    {
		return GetName(pAtlas.name);
    }

    /// <summary>
    /// Removes every occurrence of "Reference", not only a suffix; Trim drops the space left
    /// behind.
    /// </summary>
    protected static string GetName(string sName)
    {
        // Remove reference from name
        return sName.Replace("Reference", string.Empty).Trim();
    }

    /// <summary>
    /// Inverse of GetName: "Main" becomes "Main Reference".
    /// </summary>
    protected static string ToReferenceName(string sName)
    {
        // Add reference suffix
        return sName + " Reference";
    }

    #endregion


    /// <summary>
    /// Retrieves the current atlas folder.
    /// </summary>
    /// <returns>The atlas folder.</returns>
    public static string GetAtlasFolder()
    {        
        // Wait for initialization
        if (ResolutionSwitchController.GetInstance() != null)
        {
            return m_sAtlasFolder;
        }
        return RESOURCE_PATH + "HD/";
    }
    
    /// <summary>
    /// Gets the Atlas.
    /// </summary>
    /// <returns>The atlas.</returns>
    /// <param name="sName">S name.</param>
    public static UIAtlas GetUIAtlas(string sName)
    {
        // Loads the reference object from the GUI/ root, so "Main" becomes "GUI/Main Reference".
        // The quality switch happens through its replacement.
        string sAtlasPath = RESOURCE_PATH + ToReferenceName(sName);
        UIAtlas pAtlas = Resources.Load<UIAtlas>(sAtlasPath);
        return pAtlas;
    }
    
    /// <summary>
    /// Gets the font.
    /// </summary>
    /// <returns>The font.</returns>
    /// <param name="sName">S name.</param>
    public static UIFont GetUIFont(string sName)
    {
        string sAtlasPath = RESOURCE_PATH + ToReferenceName(sName);
        UIFont pFont = Resources.Load<UIFont>(sAtlasPath);
        return pFont;
    }

    public static Font GetDynamicFont(string sName)
    {
        // Dynamic fonts come from GUI/Font/ whatever the atlas quality.
        string sAtlasPath = RESOURCE_PATH + "Font/" + sName;
        Font pFont = Resources.Load<Font>(sAtlasPath);
        return pFont;
    }

	/// <summary>
	/// Removes the atlas references from all linked atlases
	/// </summary>
    [ContextMenu("Reset Atlas References")]
	protected void ResetAtlasReferences()
	{
		// Clean references
		for (int i=0; i<m_vAtlases.Length; i++)
		{
			MonoBehaviour sAtlas = m_vAtlases[i];
			if (sAtlas != null)
			{
				// Get atlas/font
				if (sAtlas is UIFont)
				{
					(sAtlas as UIFont).replacement = null;
				} else if (sAtlas is UIAtlas)
				{
					(sAtlas as UIAtlas).replacement = null;
				}
			}
		}
	}

	public static void ResetAtlas()
	{
	}
}
