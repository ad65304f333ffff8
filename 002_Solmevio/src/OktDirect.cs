using Solmevio.AdSystem;
using Solmevio.Analytics;
using Solmevio.FileSystem;
using Solmevio.Patterns;
using Solmevio.Social.Facebook;
using Solmevio.Social.GameCenter;
using Solmevio.Social.Sharing;
using Solmevio.Store;

/// <summary>
/// The framework's services, each one instance made on first use (the components on persistent
/// objects of their own). Facebook comes with its implementation set.
/// </summary>
public static class OktDirect
{
	#region Properties
	public static OktAdSystem AdSystem
	{
		get { return Singleton<OktAdSystem>.Instance; }
	}

	public static OktStoreManager Store
	{
		get { return Singleton<OktStoreManager>.Instance; }
	}

	public static ZendaLia Facebook
	{
		get
		{
			ZendaLia pFacebook = Singleton<ZendaLia>.Instance;
			if (pFacebook.GetFBImplementation() == null)
			{
				pFacebook.SetFBImplementation(new OktFBImplementation());
			}
			return pFacebook;
		}
	}

	public static OktSocialGameCenter GameCenter
	{
		get { return Singleton<OktSocialGameCenter>.Instance; }
	}

	public static OktFileSystem FileSystem
	{
		get { return Singleton<OktFileSystem>.Instance; }
	}

	public static OktAnalyticsManager AnalyticsManager
	{
		get { return Singleton<OktAnalyticsManager>.Instance; }
	}

	public static OktSharingService SharingService
	{
		get { return Singleton<OktSharingService>.Instance; }
	}
	#endregion
}
