using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Solmevio.Web
{
	/// <summary>
	/// The game's asset bundles: InitDownloadCoroutine fetches each one from the server
	/// (MakeDownloadURL). Assets are loaded from the Resources folder that stands for their
	/// bundle (GetResourcesEquivalentPath, matched by position with GetBundleTypesAll), which is
	/// where they come from when a bundle is not there; the engine here opens no asset bundles.
	/// </summary>
	public abstract class GameBundles
	{
		#region Fields
		/// <summary>
		/// Names of the bundles that arrived.
		/// </summary>
		protected readonly HashSet<string> m_vDownloaded = new HashSet<string>();
		#endregion

		#region Overridables
		protected abstract string GetBundleDownloadUrl();

		protected abstract string[] GetBundleTypesAll();

		protected abstract string[] GetResourcesEquivalentPath();

		protected abstract string MakeDownloadURL(string versionInfo, string sBundleName);
		#endregion

		#region Methods
		/// <summary>
		/// Downloads each of vBundles, one after the other; a failed one is logged.
		/// </summary>
		public IEnumerator InitDownloadCoroutine(string sVersion, string[] vBundles)
		{
			foreach (string sBundle in vBundles)
			{
				WWW pWWW = new WWW(MakeDownloadURL(sVersion, sBundle));
				yield return pWWW;
				if (pWWW.error != null)
				{
					UnityEngine.Debug.LogWarning("Bundle " + sBundle + " not downloaded (" + pWWW.error + "); its assets come from Resources.");
				}
				else
				{
					m_vDownloaded.Add(sBundle);
				}
			}
		}

		/// <summary>
		/// The asset sName of the bundle sBundle, or null.
		/// </summary>
		public Object Load(string sBundle, string sName, Type eType)
		{
			int iIndex = Array.IndexOf(GetBundleTypesAll(), sBundle);
			if (iIndex < 0 || iIndex >= GetResourcesEquivalentPath().Length)
			{
				return null;
			}
			return Resources.Load(GetResourcesEquivalentPath()[iIndex] + sName, eType ?? typeof(Object));
		}

		/// <summary>
		/// The asset sName of the first bundle that has it, or null.
		/// </summary>
		public Object Load(string sName, Type eType)
		{
			foreach (string sBundle in GetBundleTypesAll())
			{
				Object pAsset = Load(sBundle, sName, eType);
				if (pAsset != null)
				{
					return pAsset;
				}
			}
			return null;
		}

		/// <summary>
		/// Forgets the downloaded bundles.
		/// </summary>
		public void Clear()
		{
			m_vDownloaded.Clear();
		}
		#endregion
	}
}
