/*
 * Checks that the selected server answers, then decides whether the game continues online or
 * offline, shows a forced-update prompt, or waits out maintenance. ExecuteStep asks GameWebService
 * to test the server and polls m_bTestSuccessfull every frame. Outcomes are recorded through
 * UpdateTestStatus, which switches the web service offline on failure, reports the status to
 * ScenePreload and sets the flag last, releasing the wait. On failure the node also writes
 * ConnectionDetected false into the context, which OktDirectInitializationNode reads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Solmevio;
using Solmevio.CoroutineTrees;
using Solmevio.JSON;
using Solmevio.Localization;
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Web;

[AddComponentMenu("Solmevio/Trees/Procedural Sections/Test Server Node")]
public class TestServerNode : BaseCoroutineNode
{
	protected bool? m_bTestSuccessfull;
	protected CoroutineTreeContext m_pContext;
	protected System.Action<string> m_dNotifySuccess;
	protected System.Action<string> m_dNotifyFailure;

	#region Overriden functions
	public override string[] OutputContextVariables	{ get {return new string[] { 															}; }}
	public override string[] InputContextVariables	{ get {return new string[] { 															}; }}
	public override string NodeDescription 			{ get {return "Tests the connection to the server.";									}}
	
	public override void ClearNode()
	{
		base.ClearNode();
		m_bTestSuccessfull = null;
	}
	#endregion

	#region Testing Server
	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		// init
		m_pContext = pContext;
		m_dNotifySuccess = dNotifySuccess;
		m_dNotifyFailure = dNotifyFailure;

		// start server test
		try
		{
			// With no registered server, the response handler is called directly with no request
			// or response. Any exception here counts as a failed test.
			if (GameWebService.GetInstance().Servers.Count > 0)
				GameWebService.GetInstance().TestServer(OnTestServerResponse);
			else
				OnTestServerResponse(null, null);
		}
		catch (System.Exception)
		{
			UpdateTestStatus(false);
		}

		// wait till get response
		while (m_bTestSuccessfull == null) yield return null;

		if (m_bTestSuccessfull != null && (bool) m_bTestSuccessfull)
		{
			dNotifySuccess("Successfully connected to the selected server!");
		}
		else
		{
			InjectInContext(pContext, "ConnectionDetected", false);
			dNotifyFailure("Failed to connect to the selected server! Starting in Offline Mode!");
		}
	}

	protected void ShowUpdateVersionPopup()
	{
		QuizUtility.ShowUpdateVersionPopup();
	}

	protected void OnTestServerResponse(OktWebRequestData pRequest, OktWebRequestResponse pResponse)
	{
		bool bRequestOk = false;
		
		bRequestOk = pResponse.Passed();
		if (bRequestOk)
		{
			if (QuizUtility.IsWebPlatform())
			{
				UpdateTestStatus(true);
				return;
			}
			
			JsonObjectHelper pData = GameWebService.GetJsonObjectResult(pResponse);
			if (pData.IsInitialized())
			{
				string sGameVersionDelta = pData.GetString("fu");
				bool bForceUpdateVersion = sGameVersionDelta != "0";
				if (bForceUpdateVersion)
				{
					Debug.LogWarning("This version is out of date");
					string sForceUpdatingState = pData.GetString("um");
					// The fu preference lets a later failed test still show the update popup; it
					// is set only when um is "1" and removed otherwise.
					if(sForceUpdatingState == "1")
					{
						PlayerPrefs.SetString("fu", "1");
					}
					else
					{
						PlayerPrefs.DeleteKey("fu");
					}
					
					ShowUpdateVersionPopup();
					// Returns without calling UpdateTestStatus, so ExecuteStep keeps waiting while
					// the update popup is shown.
					return;
				}
				else
				{
					PlayerPrefs.DeleteKey("fu");
				}
			}

			// Also reached when the result does not parse as JSON, which therefore still counts as
			// success.
			UpdateTestStatus(true);
		}
		else
		{
			JsonObjectHelper pData = GameWebService.GetJsonObjectResult(pResponse);
			string sResponseKey = null;
			if (pData != null)
			{
				sResponseKey = pData.GetString("msg");
			}

			if (sResponseKey == "SERVER_ON_MAINTENANCE")
			{
				// Without a time_left value, -1 is passed, which ServerDownCoroutine treats as
				// nothing to wait for and then reports failure.
				float fTimeLeft = pData.GetFloat("time_left", -1);
				StartCoroutine(ServerDownCoroutine(fTimeLeft));
			}
			else if (PlayerPrefs.HasKey("fu"))
			{
				ShowUpdateVersionPopup();
			}
			else
			{
				UpdateTestStatus(false);
			}
		}
	}

	protected void UpdateTestStatus(bool bSuccessfull)
	{		
		// offline mode
		if (bSuccessfull == false)
		{
			if (GameWebService.GetInstance().IsReady() == true)
				GameWebService.GetInstance().SetOffline();
		}

		// set variables
		Solmevio.Patterns.SingletonComponent<ScenePreload>.GetInstance().SetOnlineStatus(bSuccessfull);

		// finish
		m_bTestSuccessfull = bSuccessfull;
	}
	#endregion

	#region ServerDown
	protected IEnumerator ServerDownCoroutine(float fTimeLeft)
	{
		// On a first login the player must wait out the maintenance; the game restarts when the
		// popup is closed or the time runs out.
		bool bForceWait = false;
		// firstlogin
		if (QuizUtility.IsFirstLogin())
		{
			bForceWait = true;
		}
		
		OktStopwatch pStopwatch = new OktStopwatch(false);
		pStopwatch.Start();
		
		string sRawText;
		if (bForceWait)
			sRawText = Lokaki.GetText("Menu_Connection_Description_Long");
		else
			sRawText = Lokaki.GetText("Menu_Connection_Description");
		
		// Remaining seconds, clamped at zero: with time_left 60 and 20 seconds elapsed, the popup
		// shows 40.
		float fRemaining = Mathf.Max(0,fTimeLeft - pStopwatch.GetTimePast());

		string sDescription = sRawText.Replace("<TimeLeft>", QuizUtility.ToDateFormatFloat(fRemaining, false));
		GenericPopup pPopup = GenericPopup.SpawnConfirm(Lokaki.GetText("Menu_Connection_Title"), sDescription);
		if (bForceWait)
			pPopup.SetLabelConfirm(null);
		
		yield return new WaitForOktPanelOpenAnimation(pPopup);

		while (fRemaining > 0)
		{
			if (pPopup.IsOpen())
			{
				fRemaining = Mathf.Max(0,fTimeLeft - pStopwatch.GetTimePast());
				if (fRemaining <= 0)
				{
					pPopup.Close();
					yield return new WaitForOktPanelCloseAnimation(pPopup);
				}
				else
				{
					sDescription = sRawText.Replace("<TimeLeft>", QuizUtility.ToDateFormatFloat(fRemaining, false));
					pPopup.SetDescription(sDescription);
				}

				yield return null;
			}
			else
			{
				break;
			}
		}
		
		// Restarts only when there was maintenance time and the wait was either forced or ran out.
		// For example, a player past first login who closes the popup with 40 seconds left
		// continues offline instead.
		if (fTimeLeft > 0 && (bForceWait || fRemaining <= 0))
		{
			// restart
			GameManager.GetInstance().Restart();
		}
		else
		{
			UpdateTestStatus(false);
		}

		yield break;
	}
	#endregion
}
