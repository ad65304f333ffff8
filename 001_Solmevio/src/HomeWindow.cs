/*
 * Drives the home screen: each wake opens the header frame, refreshes the challenge and
 * daily-question badges, runs checks that need the network, connects the ad network to the quiz
 * popup and banner, and shows ads, while sleep hides the banner again. Three TriggerManager events
 * are subscribed in Awake and removed in OnDestroy, so the challenge badge and the Facebook
 * reconnect keep reacting for the whole life of the object, even while the window sleeps. Button
 * handlers play a click sound, open the next window or start the daily question, and report the
 * click to TriggerManager under a tracked button name.
 */
using UnityEngine;

using Solmevio.Utils;
using Solmevio.Social;
using Solmevio.Social.Facebook;
using Solmevio.Net;
using Solmevio.MsgServer;
using Solmevio.Patterns;
using Solmevio.Localization;
using Solmevio.AdSystem;


public class HomeWindow : UIWindow 
{
	#region inspector

	[SerializeField]
	protected UIBadge		m_pBadgeChallenges;

	[SerializeField]
	protected UIBadge		m_pBadgeDailyQuestion;
	
	[SerializeField]
	protected UIOktButton	m_pBtnDailyQuestion;

	protected Transform		m_tTitle;
	
	#endregion

	#region engine events

	private void Awake()
	{
		// Subscribed once per object life rather than per wake, so these handlers also run while
		// the window is asleep.
		TriggerManager.OnChallengeDataReceived +=new TriggerManager.TriggerEventHandler(OnChallengeDataReceived);
		TriggerManager.OnConnectionStatusChanged += new TriggerManager.TriggerEventHandler(OnConnectionStatusChanged);
		TriggerManager.OnNoRepCountry +=new TriggerManager.TriggerEventHandler(OnNoRepCountry);
	}

	override protected void OnDestroy()
	{
		// Removing a freshly built delegate works because delegate equality compares target and
		// method, so this detaches the handlers added in Awake; without it the static events would
		// keep calling a destroyed window.
		TriggerManager.OnChallengeDataReceived -= new TriggerManager.TriggerEventHandler(OnChallengeDataReceived);
		TriggerManager.OnConnectionStatusChanged -= new TriggerManager.TriggerEventHandler(OnConnectionStatusChanged);
		TriggerManager.OnNoRepCountry -= new TriggerManager.TriggerEventHandler(OnNoRepCountry);
	}
	
	override protected void OnWake()
	{
		base.OnWake();

		HeaderFrame pHeader		= UIFrameManager.OpenFrame<HeaderFrame>();

		// The challenge badge is optional; its count comes from MultiplayerManager, the same way
		// OnChallengeDataReceived refreshes it.
		if(m_pBadgeChallenges != null)
		{
			int iCount = SingletonClass<MultiplayerManager>.GetInstance().GetNotificationsCount();
			m_pBadgeChallenges.SetCount(iCount);
		}

		SingletonClass<PlayerDataManager>.GetInstance().CheckRepCountrySelected();

		// Season rewards and purchase validation run only when ScenePreload reports online, and
		// purchase validation also needs the store to exist and be available.
		if(SingletonComponent<ScenePreload>.GetInstance().IsOnline())
		{
			SingletonClass<PlayerDataManager>.GetInstance().CheckSeasonRewards();

			if(OktDirect.Store != null && OktDirect.Store.IsStoreAvailable())
			{
				OktDirect.Store.ValidateAllPurchases();
			}
		}

		if(m_pBtnDailyQuestion != null)
		{
			// When a question can be offered, the button is enabled and its badge shows 1;
			// otherwise the button is forced into the disabled look, made non-interactive, and the
			// badge is cleared to 0, matching DisableDailyQuestion.
			if(SingletonClass<PlayerDataManager>.GetInstance().CanOfferDailyQuestion())
			{
				m_pBtnDailyQuestion.isEnabled = true;
				if(m_pBadgeDailyQuestion !=null)
				{
					m_pBadgeDailyQuestion.SetCount(1);
				}
			}
			else
			{
				m_pBtnDailyQuestion.SetState(UIButtonColor.State.Disabled, true);
				m_pBtnDailyQuestion.isEnabled = false;
				if(m_pBadgeDailyQuestion != null)
				{
					m_pBadgeDailyQuestion.SetCount(0);
				}
			}
		}

		// Only a RenrenorAdsNetwork found in the scene gets the quiz popup, the banner frame and a
		// new data provider, and this happens again on every wake.
		RenrenorAdsNetwork pNetwork = FindObjectOfType<RenrenorAdsNetwork>();

		if(pNetwork != null)
		{
			QuizAdsNetworkPopup pPopup = UIPopupManager.GetPopup<QuizAdsNetworkPopup>(false);
			QuizAdsNetworkBanner pBanner = UIFrameManager.GetFrame<QuizAdsNetworkBanner>(false);

			pNetwork.InitializeGameDependencies(pPopup, pBanner, new QuizAdsNetworkDataProvider());
		}

		OktDirect.AdSystem.ShowAd("WelcomeEvent", (sServiceName, eResult) => {}); 
		
		// The banner shown here is hidden again in OnSleep.
		OktDirect.AdSystem.ShowBanner("HomeBannerEvent");
	}

	override protected void AfterWake()
	{
		base.AfterWake();
	}

	override protected void OnClose()
	{
		base.OnClose();
	}

	override protected void OnSleep()
	{
		base.OnSleep();
		OktDirect.AdSystem.HideBanner();
	}
	
	#endregion
	
	#region public

	public void OnClickSinglePlayer()
	{
		OktAudioList.Play("click-positive1");
		
		// The loading overlay stays up until the scheduled action has opened StageSelectWindow,
		// and that action then closes it.
		Loading.ShowLoading();
		
		Scheduler.Execute(() =>
		                  {
			UIWindowManager.OpenWindow<StageSelectWindow>();
			
			Loading.CloseLoading();
		}, null); 
		
		// Ads used later in single-player are preloaded, but only when the ad system exists.
		if(OktDirect.AdSystem != null)
		{
			OktDirect.AdSystem.PreloadAd("Pre_Question");
			OktDirect.AdSystem.PreloadAd("Defeat_Powerup");
			OktDirect.AdSystem.PreloadBanner("Not_On_Facebook_Banner");
            OktDirect.AdSystem.PreloadAd("No_More_Lives");
            OktDirect.AdSystem.PreloadAd("Time_Over");
		}

		SingletonClass<TriggerManager>.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.SINGLE_PLAYER.ToString());
	}

	public void OnClickChallenge()
	{
		UIWindowManager.OpenWindow<PreChallengeFriendWindow>();

		OktAudioList.Play("click-positive1");

		SingletonClass<TriggerManager>.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.MULTIPLAYER.ToString());
	}
	
	public void OnClickDailyQuestion() 
	{
		// Checked again at click time, so a click while no question can be offered does nothing.
		if(SingletonClass<PlayerDataManager>.GetInstance().CanOfferDailyQuestion())
		{
			OktAudioList.Play("click-positive1");

			MissionManager.StartDailyQuestion();

            SingletonClass<TriggerManager>.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.DAILY_QUESTION.ToString());
		}
	}	
	
	public void OnClickTest()
	{
		WebViewPopup.OpenUrl("https://debug.example/quiz_debug.html?raw=1");
	}

	#endregion
	
	#region events

	protected void OnChallengeDataReceived(TriggerManager.EVENT eEvent, params object[] parameters)
	{

		if(m_pBadgeChallenges != null)
		{
			int iCount = SingletonClass<MultiplayerManager>.GetInstance().GetNotificationsCount();
			m_pBadgeChallenges.SetCount(iCount);
		}
	}
	
	protected void OnConnectionStatusChanged(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		// Expects two bool parameters; a Facebook login is tried only when the service exists, is
		// not logged in, the second flag is true and the data sync manager allows a reconnect.
		bool bOnline	= (bool)parameters[0];
		bool bGood		= (bool)parameters[1];
		
		ZendaLia pFb = OktDirect.Facebook;

		if(pFb != null && !pFb.IsLogged() && bGood && SingletonClass<PlayerDataManager>.GetInstance().GetDataSyncManager().MayTryReconnectFb())
		{
			pFb.Login("publish_actions");
		}
	}		
	
	protected void OnNoRepCountry(TriggerManager.EVENT eEvent, params object[] parameters)
	{
	}

	/// <summary>
	/// Lets other code turn off the daily question before the next wake, applying the same disabled
	/// state as the else branch in OnWake.
	/// </summary>
	public void DisableDailyQuestion()
	{
		if(m_pBtnDailyQuestion != null)
		{
			m_pBtnDailyQuestion.SetState(UIButtonColor.State.Disabled, true);
			m_pBtnDailyQuestion.isEnabled = false;
			if(m_pBadgeDailyQuestion != null)
			{
				m_pBadgeDailyQuestion.SetCount(0);
			}
		}	
	}
	
	#endregion
}
