using System;
using System.Collections;
using UnityEngine;

namespace Solmevio.AdSystem
{
	/// <summary>
	/// The game's view of a house-ad popup: the network fills it in, shows it, reports whether its
	/// image could be loaded, and gets the result through AdFinishedCallback when it closes.
	/// </summary>
	public interface IOktAdsNetworkAdPopup
	{
		Hashtable AdExtraParameters { get; set; }
		Action<OktAdSystem.AdResult> AdFinishedCallback { get; set; }
		string AdLink { get; set; }
		string AdPurpose { get; set; }
		string AdText { get; set; }
		Texture AdTexture { get; set; }

		void ShowPopup();
		void NotifyReady();
		void NotifyError(string sError);
	}
}
