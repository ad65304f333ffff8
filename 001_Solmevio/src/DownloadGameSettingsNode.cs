/*
 * Refreshes the game settings files in two stages: a request for the dates the settings last
 * changed, then a downloader coroutine that uses those dates. ExecuteStep fires the request and
 * polls m_bDownloadedData, which the downloader's completion callback sets, and turns the result
 * into success or failure. Without a ready web service, a first login fails and any later login
 * succeeds without downloading.
 */
using UnityEngine;
using System.Collections;

using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Utils.UnityPrefs;
using Solmevio.Localization;
using Solmevio.Web;
using Solmevio.JSON;

public class DownloadGameSettingsNode : BaseCoroutineNode
{
	/// <summary>
	/// Null while the download is pending. ClearNode resets it so each run of the node waits for
	/// its own download.
	/// </summary>
	protected bool? m_bDownloadedData = null;

	public override string[] InputContextVariables
	{
		get
		{
			return new string[1] { "ConnectionDetected" }; 
		}
	}

	public override string NodeDescription
	{
		get
		{
			return "Downloads the GameSettings from the server.";
		}
	}

	public override string[] OutputContextVariables
	{
		get
		{
			return new string[0];
		}
	}

	public override void ClearNode()
	{
		base.ClearNode();

		m_bDownloadedData = null;
	}

	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		SingletonClass<TriggerManager>.GetInstance().TriggerOnPreLoadDownloadStart();

		bool bFirstLogin = PlayerPrefsX.GetBool("FirstLogin", true);
		//If it's the first login, we need to download this data before connecting to the game
		if(bFirstLogin && !GameWebService.GetInstance().IsReady())
		{
			dNotifyFailure("Failed to download the GameSettings data!");
			yield break;
		}
		else if(!GameWebService.GetInstance().IsReady())
		{
			dNotifySuccess("Successfully downloaded the GameSettings data!");
			yield break;
		}
		
		GameWebService.GetInstance().CallRequestSettingsChangedDates(OnRequestSettingsChangedDatesResponse);

		while(m_bDownloadedData == null)
		{
			yield return null;
		}
		
		if((bool)m_bDownloadedData)
		{
			dNotifySuccess("Successfully downloaded the GameSettings data!");
		}
		else
		{
			dNotifyFailure("Failed to download the GameSettings data!");
		}
	}

	protected void OnRequestSettingsChangedDatesResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		if(pResponse.Passed())
		{
			JsonObjectHelper pJsonObjectHelper = GameWebService.GetJsonObjectResult(pResponse);
			if( pJsonObjectHelper == null )
			{
				Debug.LogError("Could not convert settings changed dates. Response: " + pResponse.sResponse);
				// A failed or unparsable reply still passes null and the download still starts, so
				// a bad date request alone does not fail the step.
				GameDataDownloader.GetInstance().SetFileChangeDate(null);
			}
			else
			{
				GameDataDownloader.GetInstance().SetFileChangeDate(pJsonObjectHelper);
			}
		}
		else
		{
			GameDataDownloader.GetInstance().SetFileChangeDate(null);
		}


		// The completion flag goes both to the preload trigger and to m_bDownloadedData, which
		// releases the wait in ExecuteStep.
		StartCoroutine(GameDataDownloader.GetInstance().InitDownloadCoroutine((bool bCompleted) =>
			{
				SingletonClass<TriggerManager>.GetInstance().TriggerOnPreLoadFinishDownload(bCompleted);
				m_bDownloadedData = bCompleted;
			}));
	}
}
