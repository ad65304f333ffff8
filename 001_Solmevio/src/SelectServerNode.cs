/*
 * Chooses a game server at startup and registers it with GameWebService. ExecuteStep launches two
 * coroutines that share the node's fields. SelectServer obtains the server list, either cached on
 * SceneInitializer or downloaded by URL with retries, then picks a random untested entry.
 * HandleTimeout marks the node offline and stops selection after m_iTimeOut seconds. Whichever
 * finishes first clears m_bExecuting, which releases ExecuteStep; it then stops all coroutines and
 * reports the outcome from m_bSelectedServer.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Solmevio;
using Solmevio.Utils;
using Solmevio.JSON;
using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Web;

[AddComponentMenu("Solmevio/Trees/Procedural Sections/Select Server Node")]
public class SelectServerNode : BaseCoroutineNode
{
	protected bool m_bExecuting;
	protected bool m_bSelectedServer;
	
	protected bool m_bNodeNotified;

	[SerializeField]
	protected int m_iTimeOut = 5;

	[SerializeField, Header("Select Server")] 
	protected int m_iMaxRetries;
	protected int m_iSelectServerAttempts;
	/// <summary>
	/// Indices of servers already chosen. The list is recreated only in ClearNode, so runs without
	/// a clear skip earlier picks.
	/// </summary>
	protected List<int> m_lServerIndexTested;

	protected IEnumerator m_pTimeOutHandler;
	protected IEnumerator m_pSelectServerHandler;

	#region Overriden functions
	public override string[] InputContextVariables	{ get {return new string[] { 																		}; }}
	public override string[] OutputContextVariables	{ get {return new string[] { 																		}; }}
	public override string NodeDescription			{ get {return "Selects a server to connect to."; 													}}

	public override void ClearNode()
	{
		base.ClearNode();
		
		m_lServerIndexTested = new List<int>();
	}
	#endregion

	#region Select Server
	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		// initialize 
		m_bExecuting = true; 
		
		m_bNodeNotified = false;
		
		// Counts download attempts starting at one. With m_iMaxRetries 3, failures at attempts 1
		// and 2 are retried, and a failure at attempt 3 ends selection.
		m_iSelectServerAttempts = 1;
		
		// start coroutines
		m_pTimeOutHandler       = HandleTimeout(OnSelectServerTimeout, m_iTimeOut);
		m_pSelectServerHandler  = SelectServer();

		StartCoroutine(m_pTimeOutHandler);
		StartCoroutine(m_pSelectServerHandler);

		// wait till timeout or get response
		while (m_bExecuting) yield return null;
	
		// stop coroutines
		StopAllCoroutines();
	
		// get results
		if (m_bSelectedServer) dNotifySuccess("Selected Server!");
		else dNotifyFailure("Failed to select server. Starting in offline mode.");
	}
	
	protected void OnSelectServerTimeout()
	{
		m_bExecuting = false;
		SetOnlineStatus(false);
		m_bSelectedServer = false;
		StopCoroutine(m_pSelectServerHandler);
	}
	
	protected IEnumerator SelectServer()
	{
		string m_sServerList = string.Empty;
		if( SceneInitializer.GetInstance().ServerList == string.Empty)
		{
			string sUrl = SceneInitializer.GetInstance().m_sServerListUrl +"/server.list."+ Defs.VERSION_NAME;
			WWW www = new WWW(sUrl);
			yield return www;
			
			if (www.error != null)
			{
				if(m_iSelectServerAttempts< m_iMaxRetries)
				{
					m_iSelectServerAttempts += 1;
					yield return new WaitForSeconds(1.0f);
					// Each retry runs as a nested coroutine, which parses the list itself; this call
					// then ends.
					yield return StartCoroutine(SelectServer());
					yield break;
				}
				else
				{
					Debug.Log("Server test max retry reached!");
					OnSelectServerTimeout();
				}
			}
			else 
			{
				m_sServerList = www.text;
			}
		}
		else
		{
			m_sServerList = SceneInitializer.GetInstance().ServerList;
		}

		// The list has been obtained, so the timeout no longer applies while an entry is chosen
		// and registered.
		StopCoroutine(m_pTimeOutHandler);
		JsonObjectHelper pTempServerData = new JsonObjectHelper(m_sServerList);
		
		// Fails once every server of the list has been tested.
		if (pTempServerData.IsInitialized() && pTempServerData.ToArray().Count > m_lServerIndexTested.Count)
		{
			ArrayList servers = pTempServerData.ToArray();
			int iServerSelect = 0;
			if (servers.Count > 1)
			{
				// Draws until an untested index appears; the outer check guarantees one exists.
				// For example, with 3 servers and 0 and 2 already tested, drawing continues until
				// it hits 1. A one-entry list always uses index 0.
				iServerSelect = UnityEngine.Random.Range(0, servers.Count);
				
				while(m_lServerIndexTested.Contains(iServerSelect))
				{
					iServerSelect = UnityEngine.Random.Range(0, servers.Count);
				}
			}
			
			m_lServerIndexTested.Add(iServerSelect);
			string sServerSelected = servers[iServerSelect].ToString();

			// Change server
			OktServerConfig pServerConfig = new OktServerConfig(sServerSelected, "%SERVER_URL%/%ACTION%", sServerSelected);
			GameWebService.GetInstance().AddServer(pServerConfig);

			m_bSelectedServer = true;
		}
		else
		{
			Debug.Log("Solmevio server is down!");
			m_bSelectedServer = false;
		}
		
		m_bExecuting = false;
	}
	
	/// <summary>
	/// Only the offline transition is handled; passing true does nothing here.
	/// </summary>
	protected void SetOnlineStatus(bool bOnline)
	{
		if(!bOnline)
		{
			if(GameWebService.GetInstance().IsReady())
				GameWebService.GetInstance().SetOffline();
		}
	}
	#endregion

	#region TimeOut
	/// <summary>
	/// Counts whole seconds: with a limit of 5 the callback fires after 5 seconds.
	/// </summary>
	private IEnumerator HandleTimeout
	(
		System.Action delOnTimeOut = null,
		float fDefaultTimeOut = 30
	)
	{

		float fElapsedTime = 0;
		while (true)
		{
			// Elapsed time is counted before each one-second wait, so a fractional limit rounds
			// up: a limit of 2.5 fires after three waits.
			fElapsedTime += 1f;

			yield return new WaitForSeconds(1);

			if (fElapsedTime >= fDefaultTimeOut)
			{
				if(delOnTimeOut != null)
					delOnTimeOut();
				break;
			}
		}
	}
	#endregion
}
