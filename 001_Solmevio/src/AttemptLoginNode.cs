/*
 * Works out whether the device already holds a player account and, when online, whether that
 * account must be reconciled with the server, then writes both answers to the tree context.
 * ExecuteStep reads the connection flag, calls AttemptLogin and polls until m_bNeedSync stops
 * being null. AttemptLogin sets that flag itself on every path except an online sync that
 * SyncAccount accepted, where SyncAccountCallback sets it later.
 */
using UnityEngine;
using System.Collections;

using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Utils;
using Solmevio.Utils.Extensions;

public class AttemptLoginNode : BaseCoroutineNode {

	public const string CONTEXT_KEY_HAS_ACCOUNT = "HasAccount";
	public const string CONTEXT_KEY_NEED_SYNCHRONIZATION = "NeedSynchronization";

	public override string[] OutputContextVariables
	{
		get
		{
			return new string[2] { CONTEXT_KEY_HAS_ACCOUNT, CONTEXT_KEY_NEED_SYNCHRONIZATION };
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
			return "Attempts to login to the game with the credentials of the device.";
		}
	}

	protected bool m_bIsOnline = false;
	/// <summary>
	/// Null means the login outcome is still pending, and ExecuteStep polls on it. Every path
	/// through AttemptLogin and SyncAccountCallback therefore ends by assigning true or false.
	/// </summary>
	protected bool? m_bNeedSync = null;
	private bool m_bAccountFound = false;
	protected bool m_bLoginError = false;

	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		// A missing ConnectionDetected key counts as offline, so this node also runs without a
		// connection check before it.
		if(pContext.ContainsKey("ConnectionDetected"))
		{
			m_bIsOnline = pContext.GetValue<bool>("ConnectionDetected");
		}
		else
		{
			m_bIsOnline = false;
		}
			
		AttemptLogin();
		
		while(m_bNeedSync == null)
		{
			yield return null;
		}
		
		if(m_bLoginError)
		{
			dNotifyFailure("Error during login");
		}
		else
		{
			InjectInContext(pContext, AttemptLoginNode.CONTEXT_KEY_HAS_ACCOUNT, m_bAccountFound);
			InjectInContext(pContext, AttemptLoginNode.CONTEXT_KEY_NEED_SYNCHRONIZATION, m_bNeedSync);
			
			// With no local account, being online succeeds so the tree can go on to create one;
			// being offline fails, because creating an account needs the network.
			if(!m_bAccountFound)
			{
				if(m_bIsOnline)
				{
					dNotifySuccess("Attempted to Login Result: No Account found in this Device!");
				}
				else
				{
					dNotifyFailure("Create Account Need internet connection");
				}
			}
			else if(m_bNeedSync != null && (bool)m_bNeedSync)
			{
				dNotifySuccess("Attempted to Login Result: Account found in need of synchronization!");
			}
			else
			{
				dNotifySuccess("Attempted to Login Result: Account found and is synchronized!");
			}
		}
	}

	public void SyncAccountCallback(GameDataSynchronizationManager.GameDataSynchronizationResponse pResponse)
	{
		if(pResponse.m_bSuccess)
		{
			if(pResponse.m_sMessage == WS_MESSAGES.ShowSyncAccountDialog.ToString())
			{
				m_bNeedSync = true;
			}
			else
			{
				m_bNeedSync = false;
			}
		}
		else
		{
			// A failed reply still sets m_bNeedSync so ExecuteStep's wait ends, and the error flag
			// then routes the step to dNotifyFailure.
			m_bLoginError = true;
			m_bNeedSync = false;
		}

		Solmevio.PlayerSegmentSystem.PlayerSegmentSystem pPlayerSystem = SingletonClass<Solmevio.PlayerSegmentSystem.PlayerSegmentSystem>.GetInstance();

		GameWebService.GetInstance().SetSegment(pPlayerSystem.GetTags().toString(string.Empty));
	}
	
	protected void AttemptLogin()
	{	
		m_bAccountFound = SingletonClass<PlayerDataManager>.GetInstance().ProcessLogin();
		
		if(m_bAccountFound)
		{
			if(m_bIsOnline)
			{
				// When SyncAccount returns false, false is assigned here so ExecuteStep's wait can
				// end.
				if(!SingletonClass<PlayerDataManager>.GetInstance().SyncAccount(SyncAccountCallback))
				{
					m_bNeedSync = false;
				}
			}
			else
			{
				m_bNeedSync = false;
			}
		}
		else
		{
			m_bNeedSync = false;
		}
	}
}
