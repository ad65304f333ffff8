// Stand-in for Unity Ads (namespace UnityEngine.Advertisements; ShowResult is the project's own file
// beside this one), written from the game's calls. Ads can't be had here: it initializes, but no ad
// is ever ready, and a show reports ShowResult.Failed at once.
using System;

namespace UnityEngine.Advertisements
{
	public class ShowOptions
	{
		public Action<ShowResult> resultCallback { get; set; }
	}

	public static class Advertisement
	{
		public static bool isSupported
		{
			get { return true; }
		}

		public static bool isInitialized { get; private set; }

		public static bool isShowing
		{
			get { return false; }
		}

		public static void Initialize(string sGameId)
		{
			isInitialized = true;
		}

		public static bool IsReady(string sZoneId)
		{
			return false;
		}

		public static void Show(string sZoneId, ShowOptions pOptions)
		{
			if (pOptions != null && pOptions.resultCallback != null)
			{
				pOptions.resultCallback(ShowResult.Failed);
			}
		}
	}
}
