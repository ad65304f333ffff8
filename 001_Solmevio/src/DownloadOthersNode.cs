/*
 * Downloads the Themes asset bundle for the current version and then starts a Facebook friends
 * sync, behind the same web-service and first-login gate as the settings download. ExecuteStep
 * waits for the bundle coroutine through yield return, then reports success whatever the download
 * outcome.
 */
using UnityEngine;
using System.Collections;

using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Utils.UnityPrefs;

public class DownloadOthersNode : BaseCoroutineNode
{
	protected bool m_bDownloadedBundles;

	public override string[] InputContextVariables
	{
		get
		{
			return new string[0]; 
		}
	}

	public override string NodeDescription
	{
		get
		{
			return "Download other configuration objects.";
		}
	}

	public override string[] OutputContextVariables
	{
		get
		{
			return new string[0];
		}
	}

	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		bool bFirstLogin = PlayerPrefsX.GetBool("FirstLogin", true);
		//If it's the first login, we need to download this data before connecting to the game
		if(bFirstLogin && !GameWebService.GetInstance().IsReady())
		{
			dNotifyFailure("Failed to download the Others data!");
			yield break;
		}
		else if(!GameWebService.GetInstance().IsReady())
		{
			dNotifySuccess("Successfully downloaded the GameSettings data!");
			yield break;
		}
		
		yield return StartCoroutine(_TryDownloadBundles());

		// A null callback is passed, so the step does not wait for the friends sync and succeeds
		// right after starting it.
		SingletonClass<PlayerDataManager>.GetInstance().GetDataSyncManager().SyncFBFriends(null);

		dNotifySuccess("Downloaded others!");
	}

	private IEnumerator _TryDownloadBundles()
	{
		QuizBundles quizBundle = QuizBundles.GetInstance();
		string[] assetBundleList= new string[1] {QuizBundles.BUNDLES.Themes.ToString()};
		yield return StartCoroutine(quizBundle.InitDownloadCoroutine(Defs.VERSION_NAME, assetBundleList));

	}
	
}
