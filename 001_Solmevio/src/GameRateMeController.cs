/*
 * Shows a rate-the-game prompt when a victory summary popup wakes, but only once the player's
 * current mission reaches the settings' requirement and the cooldown kept in PlayerPrefs allows
 * it. Start subscribes the handler and keeps the object across scene loads; Enable creates such an
 * object from code. The stored value has three meanings: negative after the player accepts, which
 * blocks the prompt for good; zero when the prompt was never shown; otherwise the GetNowTime value
 * of the last postponement.
 */
using System;

using Solmevio.Patterns;
using Solmevio.Serialization;
using Solmevio.Gameplay;
using Solmevio.Trigger;
using Solmevio.UI;
using Solmevio.Utils;
using Solmevio.Localization;
using UnityEngine;
using PlayerPrefs = UnityEngine.PlayerPrefs;

public class GameRateMeController : AutoReferenceMonoBehaviour
{

	public const String PREFS_KEY_LATEST_SEEN = "GameRateMeController.m_iLatestSeen";


	protected void Start()
	{
		OktTriggerManager.AddEvent(TriggerManager.EVENT.OnPanelAfterWake.ToString(), OnPanelAfterWake);
		DontDestroyOnLoad(this.gameObject);
	}

	protected void OnPanelAfterWake(OktTriggerEvent pEvent)
	{
		if (pEvent.HasParam<SummaryPopup>(0))
		{
			var pParam = pEvent.GetParam<SummaryPopup>(0);
			if (pParam.GetViewMode() == SummaryPopup.MODE.Victory)
			{
				Int32 iMissionToShow = GameManager.GetSettings().GetRateMeRequirement();
				if (PlayerDataManager.GetData().GetCurrentMission() >= iMissionToShow)
				{
					if (!IsInCooldown())
					{
						ShowRateMe();
					}
				}
			}
		}
	}

	protected Boolean IsInCooldown()
	{
		Boolean bIsInCooldown;
		Int32 iLatestSeen = PlayerPrefs.GetInt(PREFS_KEY_LATEST_SEEN, 0);
		if (iLatestSeen < 0)
		{
			// rate me already done, skip
			bIsInCooldown = true;
		}
		else if (iLatestSeen == 0)
		{
			// never seen, true
			bIsInCooldown = false;
		}
		else
		{
			// check gap
			Int32 iNowTime = GetNowTime();
			Int32 iTimeGap = iNowTime - iLatestSeen;
			Int32 iCooldownTime = GameManager.GetSettings().GetRateMeCooldown();
			// The gap must exceed the cooldown strictly. With last seen 1000, cooldown 600 and now
			// 1600, the gap is 600, so it is still in cooldown; at 1601 the prompt may show again.
			// The setting must use GetNowTime's unit.
			if (iTimeGap > iCooldownTime)
			{
				// cooldown ok
				bIsInCooldown = false;
			}
			else
			{
				// in cooldown
				bIsInCooldown = true;
			}
		}
		return bIsInCooldown;
	}

	protected void ShowRateMe()
	{
		String sTitle = Lokaki.GetText(101);
		String sMsg = Lokaki.GetText(102);
		String sButtonMsgYes = Lokaki.GetText(103);
		String sButtonMsgNo = Lokaki.GetText(104);

		// "Rate now" confirms and opens the store; "No, thanks" postpones.
		GenericPopup.SpawnYesCancel(sTitle, sMsg, sButtonMsgYes, sButtonMsgNo, OnConfirm, OnLater);
	}

	protected void OnConfirm()
	{
		String sUrl = GameManager.GetSettings().GetStoreUrl();
		QuizUtility.OpenURL(sUrl);
		// A negative value makes IsInCooldown return true from now on.
		PlayerPrefs.SetInt(PREFS_KEY_LATEST_SEEN, -1);
	}

	protected void OnLater()
	{
		PlayerPrefs.SetInt(PREFS_KEY_LATEST_SEEN, GetNowTime());
	}

	public static Int32 GetNowTime()
	{
		return DateTime.UtcNow.ToUnixDate();
	}

	public static void Enable()
	{
		GameObject pObject = new GameObject("GameRateMeController");
		pObject.AddComponent<GameRateMeController>();
	}

}
