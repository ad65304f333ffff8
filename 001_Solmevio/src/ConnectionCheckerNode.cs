/*
 * Probes network reachability by racing a web request against a whole-second timer, then writes
 * the result and the stored first-login flag to the tree context. Both coroutines set the shared
 * m_bConectionTested flag, and whichever sets it first ends ExecuteStep's wait, after which
 * StopAllCoroutines cancels the other. On a first login, any offline result fails the step. On
 * later logins, offline is accepted and the web service is switched offline.
 */
using UnityEngine;
using System.Collections;
using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Utils.UnityPrefs;

public class ConnectionCheckerNode : BaseCoroutineNode
{
	public const string CONTEXT_KEY_CONNECTION_DETECTED = "ConnectionDetected";
	public const string CONTEXT_KEY_FIRST_LOGIN = "FirstLogin";

	protected bool m_bConnectionDetected = false;
	protected bool m_bConectionTested = false;

	[SerializeField]
	public int m_iTimeOut = 5;

	[SerializeField]
	protected string m_sCheckUrl = "http://www.google.com";

	public override string[] OutputContextVariables
	{
		get
		{
			return new string[2]{ CONTEXT_KEY_CONNECTION_DETECTED, CONTEXT_KEY_FIRST_LOGIN };
		}
	}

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
			return "Verifies an existing connection to the server.";
		}
	}

	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		// Both flags are reset so that running the node again waits for a fresh probe instead of
		// reusing the last result.
		m_bConectionTested = false;
		m_bConnectionDetected = false;

		StartCoroutine(_CheckConnection());
			
		// TimeOut
		StartCoroutine(_HandleTimeout(OnTimeout, m_iTimeOut));
			
		while(m_bConectionTested == false)
		{
			yield return null;
		}
		
		StopAllCoroutines();
		
		InjectInContext(pContext, CONTEXT_KEY_CONNECTION_DETECTED, m_bConnectionDetected);

		// Because the default is true, a device that never stored FirstLogin counts as a first
		// login.
		bool bFirstLogin = PlayerPrefsX.GetBool(CONTEXT_KEY_FIRST_LOGIN, true);
		InjectInContext(pContext, CONTEXT_KEY_FIRST_LOGIN, bFirstLogin);
		if(bFirstLogin)
		{
			// Forcing Offline connection in first login
			// If we don't have internet connection, let's forcing the user
			// To play the game first in visitor mode :D
			if(!m_bConnectionDetected || SceneInitializer.GetInstance().m_bForceOffline)
			{
				dNotifyFailure("Forcing Offline connection in First Login. Starting in Offline Mode.");
				yield break;
			}	
			
			else if(m_bConnectionDetected && !SceneInitializer.GetInstance().m_bForceOffline)
			{
				dNotifySuccess("Detected internet connection. Starting with internet connection.");
				yield break;
			}
		}
		else
		{
			if(!m_bConnectionDetected || SceneInitializer.GetInstance().m_bForceOffline)
			{
				// This overwrites the value injected above, because a forced-offline run may have
				// detected a connection and still must report false.
				InjectInContext(pContext, CONTEXT_KEY_CONNECTION_DETECTED, false);
				
				SetOnlineStatus(false);
				
				dNotifySuccess("Starting in Offline Mode.");
				yield break;
			}	
			
			else if(m_bConnectionDetected)
			{
				dNotifySuccess("Detected internet connection. Starting with internet connection.");
				yield break;
			}
		}
			
		dNotifyFailure("Code should never reach this point.");
	}

	protected IEnumerator _CheckConnection()
	{
		if(QuizUtility.IsWebPlatform())
		{
			// Web builds skip the request and are always treated as connected.
			m_bConectionTested = true;
			m_bConnectionDetected = true;
		}
		else
		{
			WWW www = new WWW(m_sCheckUrl);
			
			yield return www;
			
			// Only a request that finishes without error marks a connection. If the timeout fires
			// first, m_bConnectionDetected stays false and the run counts as offline.
			if(www.error == null)
			{
				m_bConnectionDetected = true;
			}

			m_bConectionTested = true;
		}
	}

	protected void SetOnlineStatus(bool bOnline)
	{
		if(!bOnline)
		{
			if(GameWebService.GetInstance().IsReady())
			{
				GameWebService.GetInstance().SetOffline();
			}
		}
		else
		{
			GameWebService.GetInstance().SetOnline();
		}

		m_bConnectionDetected = bOnline;
	}

	protected void OnTimeout()
	{
		m_bConectionTested = true;
	}

	/// <summary>
	/// Counts whole seconds, so with the default of 5 the callback fires after 5 seconds.
	/// </summary>
	private IEnumerator _HandleTimeout(System.Action delOnTimeOut = null, float fDefaultTimeOut = 30f)
	{
		float fElapsedTime = 0;
		while(true)
		{
			fElapsedTime++;
			yield return new WaitForSeconds(1f);
			
			// The check comes after the yield, so a timeout of zero or below still fires only
			// after the first one-second wait.
			if(fElapsedTime >= fDefaultTimeOut)
			{
				if(delOnTimeOut != null)
				{
					delOnTimeOut();
				}
				break;
			}
		}
		
		yield break;
	}
}
