/*
 * Shows a column of debug buttons, each firing one call into the game's data, web service or
 * reward code, with a toggle that collapses the panel to a single Enable button. Load requests
 * pass PlayerDataRequestResponse as their callback, which logs each returned player. The Test
 * button hands a fixed JSON payload to OnPurchaseSuccesss, which turns each entry of its result
 * array into GiftData and grants it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Patterns;
using Solmevio.JSON;
using Solmevio.Web;

public class DebugWSComponent: MonoBehaviour
{
	private bool m_bEnabled = true;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	void OnGUI() {
		// Rows are placed at y = nIndex*40 + 10, so the first button sits at 10 and the second at
		// 50. The post-increment moves each later button down one row.
		int nIndex = 0;
		int iX = 80;
		int iWidth = 220;
		int iHeight = 30;
		int iSeparation = 10;
		int iFormer = 40;
		if ( !m_bEnabled )
		{
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "Enable")  )
				m_bEnabled = true;
		}
		else
		{
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "DISABLE")  )
				m_bEnabled = false;
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "RESTART")  )
				GameManager.GetInstance().Restart();
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "LoadMissionRank")  )
				GameDataStorageManager.GetInstance().LoadMissionRank(new GameDataStorageManager.PlayerDataRequestResponse(PlayerDataRequestResponse), 1);
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "LoadStageFriends")  )
				GameDataStorageManager.GetInstance().LoadWorldFriends(new GameDataStorageManager.PlayerDataRequestResponse(PlayerDataRequestResponse), 1);
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "LoadMissionFriends")  )
				GameDataStorageManager.GetInstance().LoadMissionFriends(new GameDataStorageManager.PlayerDataRequestResponse(PlayerDataRequestResponse), 1, -1);
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "Load Player Data")  )
				GameDataStorageManager.GetInstance().LoadPlayerData(new GameDataStorageManager.PlayerDataRequestResponse(PlayerDataRequestResponse), new int[] {26, 14, 15, 17} );
			// Sends a random score; Unity's integer Random.Range excludes its upper bound, so
			// values run from 100 to 599.
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "UpdateScore")  )
				GameWebService.GetInstance().CallProcessMissionRankUpdate(1, Random.Range(100, 600), null);
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "SyncPendingActions")  )
				PlayerDataManager.GetInstance().GetDataSyncManager().SyncPendingActions();
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "Test")  )
			{
				string sData  = "{\"passed\":1,\"time\":1423562834,\"result\":[{\"id\":\"29\",\"sender_id\":\"15\",\"player_id\":\"125\",\"item_type\":\"Coin\",\"item_name\":\"Coin\",\"quantity\":\"500\",\"date\":\"2015-02-10 08:07:14\",\"consumed\":0,\"silent\":1,\"origin\":1}]}";
				OnPurchaseSuccesss(sData);
			}
			// Saves progress first, then logs the stored hash of the matching player model next to
			// a hash computed fresh from that model's dictionary, so the two can be compared in
			// the log.
			if ( GUI.Button(new Rect(iX, (nIndex++)*iFormer+iSeparation, iWidth, iHeight), "temp")  )
			{
				PlayerDataManager.GetInstance().SavePlayerProgress();
				Player target = PlayerDataManager.GetInstance().GetPlayerIdentity();
				Player model = ServiceLocator.GetInstance().GetModelFactoryUtility().SearchPlayerByHisIdentity(target);
				Debug.Log(model.hash);
				string md5 = GameDataStorageManager.GetInstance().GenerateHash(model.ToDictonary());
				Debug.Log(md5);
			}
		}
	}
	/// <summary>
	/// Matches the GameDataStorageManager.PlayerDataRequestResponse delegate and only logs the
	/// name, score, mission and world of each player in the list.
	/// </summary>
	public void PlayerDataRequestResponse(List<PlayerData> lPlayers)
	{
		foreach(PlayerData player in lPlayers)
		{
			Debug.Log("name:L " + player.Name + " Score: " + player.GetScore()  + " Mission:" + player.GetCurrentMission() + " World:" + player.GetCurrentWorld()) ;
		}
	}
	/// <summary>
	/// Expects JSON with a result array of hashtables. Empty input and unparsable JSON are only
	/// logged, and a null result array grants nothing.
	/// </summary>
	private void OnPurchaseSuccesss(string sData)
	{
		Debug.Log("Purchase successfull:" + sData);
		if ( !string.IsNullOrEmpty(sData) )
		{
			JsonObjectHelper jsonObj = new JsonObjectHelper(sData);
			if ( jsonObj.IsInitialized() )
			{
				ArrayList array = jsonObj.ToArray("result");
				if ( array != null )
				{
					foreach(System.Collections.Hashtable pData in array)
					{
						GiftData gData = new GiftData(pData);
						PlayerDataManager.GetInstance().GiveReward(gData);
					}
				}
			}
			else
			{
				Debug.Log("INVALID JSON FROM THE PURCHASE");
			}
		}
		else
		{
			Debug.Log("Null data");
		}
	}
}
