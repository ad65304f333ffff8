/*
 * Starts the platform services the game relies on (Google Play Games activation, the ad system and
 * a Game Center login) and waits for them before the tree continues. InitializeOktDirect and the
 * Game Center callbacks record completion in m_bOktDirectInitialized. ExecuteStep polls that flag
 * each frame, together with the ConnectionDetected context value written by TestServerNode. The
 * wait also ends when m_fTimeout, measured from m_iStartTime, is exceeded, and ClearNode resets
 * both fields between runs. On web platforms all of this is skipped and the node succeeds
 * immediately.
 */
using System;
using UnityEngine;
using System.Collections;
using GooglePlayGames;
using Solmevio;
using Solmevio.CoroutineTrees;
using Solmevio.Social.GameCenter;
using Solmevio.Trigger;
using Solmevio.Utils;

[AddComponentMenu("Solmevio/Trees/Procedural Sections/OktDirect Init Node")]
public class OktDirectInitializationNode : BaseCoroutineNode
{
	#region Overridden Methods
	public override string[] OutputContextVariables
	{
		get
		{
			return new string[] {};
		}
	}

	public override string[] InputContextVariables
	{
		get
		{
			return new string[] {};
		}
	}

	public override string NodeDescription
	{
		get
		{
			return "Initializes the OktDirect components.";
		}
	}
	#endregion

	#region Fields
	[SerializeField]
	protected float m_fTimeout;
	
	/// <summary>
	/// Null while initialization is pending; set to true once the login finishes or fails, or the
	/// wait is abandoned.
	/// </summary>
	protected bool? m_bOktDirectInitialized = null;
	
	protected long m_iStartTime;
	#endregion

	#region Properties
	protected bool TimedOut
	{
		get
		{
			// Compares the DateTime ticks elapsed since m_iStartTime with m_fTimeout seconds
			// converted to ticks by OktGeneralUtility.
			return (DateTime.UtcNow.Ticks - m_iStartTime) > OktGeneralUtility.SecondsToTick(m_fTimeout);
		}
	}
	#endregion
	
	#region Overriden Methods
	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		if (QuizUtility.IsWebPlatform())
		{
			dNotifySuccess("Successfully initialized the OktDirect services!");
		    OktSocialGameCenter pGameCenter = OktDirect.GameCenter;
            yield break;
		}
		
		InitializeOktDirect();
		
		m_iStartTime = DateTime.UtcNow.Ticks;
		var bIsConnected = ExtractFromContext<bool>(pContext, "ConnectionDetected", false);
		// Keeps waiting while initialization is pending, or while the device is connected but
		// Facebook is not yet available. Losing the connection or timing out marks the services as
		// initialized and leaves the loop.
		while ((m_bOktDirectInitialized == null) || (OktDirect.Facebook.IsAvailable() == false && bIsConnected  == true)) 
		{
			bIsConnected = ExtractFromContext<bool>(pContext, "ConnectionDetected", false);
			
			if (TimedOut || bIsConnected == false)
			{
				m_bOktDirectInitialized = true;
				break;
			}
			
			yield return null;
		}

		if (m_bOktDirectInitialized != null && (bool) m_bOktDirectInitialized)
		{
			dNotifySuccess("Successfully initialized the OktDirect services!");
		}
		else
		{
			dNotifyFailure("Failed to initialized the OktDirect services!");
		}
	}
	#endregion

	#region Methods
	public override void ClearNode()
	{
		base.ClearNode();
		m_bOktDirectInitialized = null;
		m_iStartTime = 0;
	}

	protected void InitializeOktDirect()
	{
		// Google Play Games configuration
		PlayGamesPlatform.DebugLogEnabled = true;
		PlayGamesPlatform.Activate();
		
		// ----------- AD System --------------//
		if (OktDirect.AdSystem != null) 
			OktDirect.AdSystem.Initialize(GameDataReaderUtility.GetAdSystemConfig ());

		var pGameCenter = OktDirect.GameCenter;
		if ((pGameCenter != null) && (pGameCenter.IsGameCenterAvailableFirstLogin()))
		{
			if (!pGameCenter.IsAuthenticated())
			{
				pGameCenter.LogIn(OnGameCenterAuthenticate);
			}
			else if (pGameCenter.IsAuthenticated() == false)
			{
				OnGameCenterAuthenticateFail("canceled");
			}
			else if (string.IsNullOrEmpty(pGameCenter.GetPlayerIdentifier()) == false)
			{
				OnGameCenterAuthenticate(OktDirect.GameCenter.GetPlayerIdentifier());
			}
			else
			{
				OnGameCenterAuthenticateFail("null identifier");
			}
		}
		else
		{
			// Without a first-login Game Center, initialization counts as complete straight away.
			m_bOktDirectInitialized = true;
		}
	}

	private void OnGameCenterAuthenticateFail(string obj)
	{
		m_bOktDirectInitialized = true;
	}

	private void OnGameCenterAuthenticate(string obj)
	{
		// A login reported after the timeout is ignored and leaves the flag untouched.
		if (!TimedOut)
		{
			TriggerManager.GetInstance().TriggerOnGameCenterLogin("Initialization");
			
			if (obj == null)
			{
				m_bOktDirectInitialized = true;
			}
			else
			{
				OnGameCenterAuthenticateFail(obj);
			}
		}
	}
	#endregion
}
