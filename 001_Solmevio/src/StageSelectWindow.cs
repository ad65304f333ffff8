/*
 * Lists the available worlds as cloned WorldDataView items in a scroll grid, shows the player's
 * play, win and loss counts, places friends on their worlds, and plays world complete and unlock
 * animations. OnWake locks input behind the loading screen. AfterWake builds the list once, then
 * either starts the unlock animation for a world the player can now unlock, which releases the
 * lock, or releases the lock through the scheduler. m_bIsAnimatingComplete makes an unlock
 * animation wait for a running complete animation. While enabled, VIP start and finish rerun the
 * refresh and AfterWake.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Solmevio.Analytics;
using Solmevio.Audio;
using Solmevio.Patterns;
using Solmevio.Gameplay;
using Solmevio.Utils;
using Solmevio.Trigger;

public class StageSelectWindow : UIWindow
{
	[SerializeField]
	protected WorldDataView m_pSampleWorldDataView;
	[SerializeField]
	protected UIScrollView m_scrollStages;
	[SerializeField]
	protected UIGrid m_gridStages;
	[SerializeField]
	protected UILabel m_labelCountPlay;
	[SerializeField]
	protected UILabel m_labelCountVictory;
	[SerializeField]
	protected UILabel m_labelCountDefeat;

	protected WorldDataView[] m_vWorldDataView;
	protected String m_sText;
	protected Boolean m_bLockInput = false;
	protected Boolean m_bIsAnimatingComplete = false;

	protected bool m_bFriendsLoaded = false;

	protected void Awake()
	{
		if (m_pSampleWorldDataView != null)
		{
			m_pSampleWorldDataView.gameObject.SetActive(false);
		}
	}

	protected void OnEnable()
	{
		TriggerManager.OnVipStart += OnChangeVip;
		TriggerManager.OnVipFinish += OnChangeVip;
	}

	protected void OnDisable()
	{
		TriggerManager.OnVipStart -= OnChangeVip;
		TriggerManager.OnVipFinish -= OnChangeVip;
	}

	protected override void OnWake()
	{
		base.OnWake();
		SetLock(true);
		// Refreshes only views built by an earlier wake, because m_vWorldDataView is still null on
		// the first wake.
		UpdateWorldList();
		UpdatePlayerStats();

		UIFrameManager.OpenFrame<HeaderFrame>();
	}

	protected override void AfterWake()
	{
		base.AfterWake();
		InitWorldList();
		if (HasUnlockedStage())
		{
		}
		else
		{
			Scheduler.Execute(()=>
			{
				SetLock(false);
			});
		}

		Scheduler.Execute(RequestFriendsList);
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	protected override void OnSleep()
	{
		base.OnSleep();
	}

	protected void SetLock(Boolean bLock)
	{
		// Without the UI camera nothing changes, not even m_bLockInput. Lock and unlock use the
		// same id.
		if (UIOktCamera.GetInstance() == null)
		{
			return;
		}
		m_bLockInput = bLock;
		if (bLock)
		{
			Loading.ShowLoading();
			UIOktCamera.GetInstance().LockInput("StageSelectWindow.Load");
		}
		else
		{
			Loading.CloseLoading();
			UIOktCamera.GetInstance().UnlockInput("StageSelectWindow.Load");
		}
	}

	protected void InitWorldList()
	{
		if (m_vWorldDataView != null)
		{
			return;
		}
		if (m_gridStages == null)
		{
			return;
		}
		if (m_scrollStages == null)
		{
			return;
		}
		if (m_pSampleWorldDataView == null)
		{
			return;
		}
		List<WorldData> lWorldData = SinglePlayerModeManager.GetInstance().GetAvailableWorlds();
		WorldDataView pLatestWorld = null;
		m_scrollStages.ResetPosition();
		// A null world leaves its slot null; each view sits at its world's index.
		m_vWorldDataView = new WorldDataView[lWorldData.Count];
		for (Int32 i = 0; i < lWorldData.Count; i++)
		{
			WorldData pWorldData = lWorldData[i];
			if (pWorldData != null)
			{
				GameObject pObject = NGUITools.AddChild(m_gridStages.gameObject, m_pSampleWorldDataView.gameObject);
				WorldDataView pWorldDataView = pObject.GetComponent<WorldDataView>();
				pWorldDataView.SetWorldData(pWorldData);
				pObject.SetActive(true);
				m_vWorldDataView[i] = pWorldDataView;
				// Starts at the first built view and moves to each unlocked one, so the list
				// centers on the last unlocked world, or on the first world if none is unlocked.
				if (pLatestWorld == null || pWorldData.IsUnlocked())
				{
					pLatestWorld = pWorldDataView;
				}
				pWorldDataView.name = "m_vWorldDataView[" + i + "]";
			}
		}
		m_gridStages.Reposition();
		m_scrollStages.ResetPosition();
		SnapToWorld(pLatestWorld);
	}

	public void UpdateWorldList()
	{
		if (m_vWorldDataView != null)
		{
			for (Int32 i = 0; i < m_vWorldDataView.Length; i++)
			{
				if (m_vWorldDataView[i] != null)
				{
					m_vWorldDataView[i].Refresh();
				}
			}
		}
	}
	
	protected Boolean HasUnlockedStage()
	{
		Boolean bHasUnlocked = false;
		for (Int32 i = 0; i < m_vWorldDataView.Length; i++)
		{
			// Only the first world that is locked, not coming soon and unlockable is considered.
			// The loop stops there even when that world needs VIP the player lacks, and then
			// returns false.
			WorldData pWorldData = m_vWorldDataView[i].GetWorldData();
			if (pWorldData != null)
			{
				if (!pWorldData.IsUnlocked() && !pWorldData.IsComingSoon())
				{
					if (PlayerDataManager.GetInstance().CanUnlockWorld(pWorldData))
					{
						if (pWorldData.IsVipRequired())
						{
							if (PlayerDataManager.GetData().IsVIP())
							{
								bHasUnlocked = true;
							}
						}
						else
						{
							bHasUnlocked = true;
						}

						if (bHasUnlocked)
						{
							StartUnlockAnimation(m_vWorldDataView[i]);
						}
						break;
					}
				}
			}
		}
		return bHasUnlocked;
	}

	public void UpdatePlayerStats()
	{
		if (PlayerDataManager.GetData() != null)
		{
			PlayerStatsData pPlayerStatsData = PlayerDataManager.GetData().PlayerStats;
			SetPlayerStats(pPlayerStatsData);
		}
	}

	public void SetPlayerStats(PlayerStatsData pPlayerStatsData)
	{
		if (pPlayerStatsData == null)
		{
			return;
		}
		if (m_labelCountPlay != null)
		{
			m_labelCountPlay.text = UtilityScript.ThousandFormat(pPlayerStatsData.GetPlayCount());
		}
		if (m_labelCountVictory != null)
		{
			m_labelCountVictory.text = UtilityScript.ThousandFormat(pPlayerStatsData.GetWins());
		}
		if (m_labelCountDefeat != null)
		{
			m_labelCountDefeat.text = UtilityScript.ThousandFormat(pPlayerStatsData.GetLoses());
		}
	}

	public void OnClickWorldItem(WorldDataView pItem)
	{
		if (m_bLockInput)
		{
			return;
		}
		if (pItem != null && pItem.GetWorldData() != null)
		{
			// While a debug key is held, the click only runs the test animations.
			if (_test_animations(pItem))
			{
				return;
			}
			WorldData pWorldData = pItem.GetWorldData();
			// Coming-soon worlds ignore the click with no sound; other inaccessible worlds play a
			// negative sound.
			if (pWorldData.IsComingSoon())
			{
				return;
			}
			if (pWorldData.IsAccessible())
			{
				OktAudioList.Play("click-positive1");
				SinglePlayerModeManager.GetInstance().SelectWorld(pWorldData);
				UIWindowManager.OpenWindow<MissionMapWindow>();
				TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.WORLD_ITEM.ToString());
				return;
			}
			else
			{
				OktAudioList.Play("click-negative3");
			}
		}
	}

	public void RequestFriendsList()
	{
		if (!m_bFriendsLoaded)
		{
			// A null response leaves m_bFriendsLoaded false, so the next wake asks again.
			GameDataStorageManager.GetInstance().LoadWorldFriends(OnLoadFriendsListResponse);
		}
	}

	protected void OnLoadFriendsListResponse(List<PlayerData> lPlayers)
	{
		if (lPlayers != null)
		{
			m_bFriendsLoaded = true;
			
			for (int i = 0; i < lPlayers.Count; i++)
			{
				PlayerData pPlayerData = lPlayers[i];
				long lWorldId = pPlayerData.GetCurrentWorld();
				// Each friend goes on the first view of their current world; friends in an
				// unlisted world are left out.
				for (int i2 = 0; i2 < m_vWorldDataView.Length; i2++)
				{
					WorldDataView pWorldDataView = m_vWorldDataView[i2];
					if (pWorldDataView.GetWorldData() != null && pWorldDataView.GetWorldData().GetWorldId() == lWorldId)
					{
						pWorldDataView.AddFriendItem(pPlayerData);
						break;
					}
				}
			}
		}

	}

	public void SnapToWorld(WorldDataView pWorldDataView)
	{
		if (pWorldDataView == null)
		{
			return;
		}
		UICenterOnChild pScript = m_gridStages.GetComponent<UICenterOnChild>();
		if (pScript != null && pWorldDataView != null)
		{
			pScript.CenterOn(pWorldDataView.transform);
		}
	}

	public void StartCompleteAnimation(Int32 iWorldIndex)
	{
		m_bIsAnimatingComplete = true;
		StartCoroutine(_StartCompleteAnimation(iWorldIndex));
	}

	public void StartCompleteAnimation(WorldDataView pWorldDataView)
	{
		// Takes the world's GetIndex as its position in m_vWorldDataView.
		StartCompleteAnimation(pWorldDataView.GetWorldData().GetIndex());
	}

	protected IEnumerator _StartCompleteAnimation(Int32 iWorldIndex)
	{
		// Waits three frames, then waits while IsAnimating reports true, plus 0.3 s after it ends.
		yield return null;
		yield return null;
		yield return null;
		while (IsAnimating())
		{
			yield return null;
			if (!IsAnimating())
			{
				yield return new WaitForSeconds(0.3f);
			}
		}
		// An out-of-range index or an already complete world ends the coroutine at once and clears
		// the flag, so waiting unlock animations continue.
		if (iWorldIndex < 0 || iWorldIndex >= m_vWorldDataView.Length)
		{
			m_bIsAnimatingComplete = false;
			yield break;
		}
		WorldDataView pWorldDataView = m_vWorldDataView[iWorldIndex];
		if (pWorldDataView.GetState() == WorldDataView.STATE.Complete)
		{
			m_bIsAnimatingComplete = false;
			yield break;
		}
		SnapToWorld(pWorldDataView);
		yield return new WaitForSeconds(0.75f);
		SetLock(false);
		// The flag is cleared only when the view reports that its animation is done.
		pWorldDataView.AnimateCompleteStage(delegate(){
			m_bIsAnimatingComplete = false;
		});
	}

	public void StartUnlockAnimation(WorldDataView pWorldDataView)
	{
		StartCoroutine(_StartUnlockAnimation(pWorldDataView));
	}

	protected IEnumerator _StartUnlockAnimation(WorldDataView pWorldDataView)
	{
		yield return null;
		yield return null;
		yield return null;
		// If a complete animation is running, input is released at once and this waits for that
		// animation to end plus 0.3 s. If a popup is up, it also waits until the popup manager is
		// free plus 0.3 s.
		if (m_bIsAnimatingComplete)
		{
			SetLock(false);
		}
		while (m_bIsAnimatingComplete)
		{
			yield return null;
			if (!m_bIsAnimatingComplete)
			{
				yield return new WaitForSeconds(0.3f);
			}
		}

		while (!UIPopupManager.GetInstance().IsFreePopup())
		{
			yield return null;
			if (UIPopupManager.GetInstance().IsFreePopup())
			{
				yield return new WaitForSeconds(0.3f);
				break;
			}
		}
		SnapToWorld(pWorldDataView);
		yield return new WaitForSeconds(0.75f);
		SetLock(false);
		// When the animation ends, the world's stars reset to 0, progress 0 is saved for it and
		// the world-unlock trigger fires.
		pWorldDataView.AnimateUnlockedStage(delegate(){
			WorldData pWorldData = pWorldDataView.GetWorldData();
			pWorldData.SetStars(0);
			PlayerDataManager.GetInstance().SaveWorldProgress(pWorldData.GetWorldId(), 0);
			TriggerManager.GetInstance().TriggerOnWorldUnlock(pWorldData);
		});

	}

	public WorldDataView GetWorldDataView(Int32 iIndex)
	{
		if (iIndex < 0 || iIndex >= m_vWorldDataView.Length)
		{
			return null;
		}
		return m_vWorldDataView[iIndex];
	}

	protected Boolean _test_animations(WorldDataView pWorldDataView)
	{
		Boolean bTest = false;
		// Debug shortcuts. Ctrl replays the complete animation on this world. Shift with Ctrl also
		// replays the unlock on the next world, ignoring any exception there; Shift alone replays
		// the unlock on this world. D or F runs the world's test completion methods. Returns true
		// when any of these keys is held.
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
		{
			pWorldDataView.SetState(WorldDataView.STATE.Normal);
			StartCompleteAnimation(pWorldDataView);
			bTest = true;
		}
		if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
		{
			if (bTest)
			{
				WorldDataView pNextWorld = null;
				try
				{
					pNextWorld = m_vWorldDataView[pWorldDataView.GetWorldData().GetIndex() + 1];
					pNextWorld.SetState(WorldDataView.STATE.Blocked);
					StartUnlockAnimation(pNextWorld);
				}
				catch (Exception)
				{
				}
			}
			else
			{
				pWorldDataView.SetState(WorldDataView.STATE.Blocked);
				StartUnlockAnimation(pWorldDataView);
			}
			bTest = true;
		}

		if (Input.GetKey(KeyCode.D))
		{
			pWorldDataView.GetWorldData()._testCompleteAlmostAll();
			Debug.Log("--- unlocking almost all");
			bTest = true;
		}
		else if (Input.GetKey(KeyCode.F))
		{
			pWorldDataView.GetWorldData()._testCompleteAll();
			Debug.Log("--- unlocking all");
			bTest = true;
		}
		return bTest;
	}

	protected void OnChangeVip(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		// AfterWake reruns the unlock check, so a world that needs VIP can animate open as soon as
		// VIP starts.
		UpdateWorldList();
		AfterWake();
	}
}
