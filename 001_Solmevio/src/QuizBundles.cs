/*
 * A singleton over GameBundles that names the single "Themes" bundle, builds its download address
 * and maps it to the Images/ThemesIcons/ resources folder. The static Load helpers forward to the
 * shared instance, which is created on first use. ClearInstance clears that instance and drops it,
 * so the next call builds a new one.
 */
using UnityEngine;
using Solmevio.Web;


public class QuizBundles : GameBundles
{
	public enum BUNDLES {Themes};

	protected string[] m_vAllBundles;

	private static QuizBundles m_instance;

	private readonly string[] m_vResourcesEquivalent = {"Images/ThemesIcons/"};

	public static QuizBundles GetInstance()
	{
		if( m_instance == null )
		{
			m_instance = new QuizBundles();
		}
		
		return m_instance;
	}
	
	public static void ClearInstance ()
	{
		if (m_instance != null) 
		{
			m_instance.Clear ();
		}
		m_instance = null;
	}

    /// <summary>
    /// The address is built as base URL, version name, platform, then bundle file and version
    /// query, e.g.
    /// "&lt;base&gt;&lt;version&gt;/&lt;platform&gt;/Themes.unity3d?ci=&lt;versionInfo&gt;". No
    /// separator is added after the base URL.
    /// </summary>
    protected override string MakeDownloadURL(string versionInfo, string sBundleName)
    {
        string url = string.Empty;

        url = GetBundleDownloadUrl();
        url += sBundleName + ".unity3d?ci=" + versionInfo;

        return url;
    }

    protected override string GetBundleDownloadUrl()
    {
        string platform = GetPlatform();

        string url = string.Empty;

        url = GameManager.GetSettings().GetBundlesBaseURL();
        url += (string)Defs.VERSION_NAME + "/" + platform + "/";

        return url;
    }

    private string GetPlatform()
    {
        // Uses the name of Unity's RuntimePlatform value, so each platform gets its own bundle
        // folder.
        return Application.platform.ToString();
    }



    protected override string[] GetBundleTypesAll()
	{
		// Built once from the enum names, which gives {"Themes"}, and cached afterwards.
		if (m_vAllBundles == null) 
		{
			BUNDLES[] vAllBundleTypes = (BUNDLES[]) System.Enum.GetValues( typeof( BUNDLES ) );
			m_vAllBundles = new string[ vAllBundleTypes.Length ];
			for(int i=0; i<m_vAllBundles.Length; i++)
			{
				m_vAllBundles[i] = vAllBundleTypes[i].ToString();
			}
		}
		
		return m_vAllBundles;
	}
	
	protected override string[] GetResourcesEquivalentPath()
	{
		return m_vResourcesEquivalent;
	}

	public static UnityEngine.Object Load(BUNDLES eBundle, string sName, System.Type eType = null)
	{
		return GetInstance().Load( eBundle.ToString(), sName, eType );
	}

	public static T Load<T>(BUNDLES eBundle, string sName) where T : UnityEngine.Object
	{
		Object pResult = GetInstance().Load( eBundle.ToString(), sName, typeof(T) );
		
		// Returns null when nothing loaded or the object has another type, instead of throwing on
		// the cast.
		if(pResult is T)
			return (T)pResult;
		
		return (T)null;
	}
	
	public static T Load<T>(string sName) where T : UnityEngine.Object
	{
		Object pResult = GetInstance().Load( sName, typeof(T) );
		
		if(pResult is T)
			return (T)pResult;
		
		return (T)null;
	}
}
