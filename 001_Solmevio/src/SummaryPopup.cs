/*
 * Drives the end-of-mission summary popup, shown in Victory or Defeat mode with the mission's star
 * rank and, for minigames, a result line. The caller stores mode, mission data and minigame result
 * first; the show coroutine then hides every piece in ResetToInit and brings them back in a timed
 * sequence of scale, position and alpha tweens, and the hide coroutine plays it roughly in
 * reverse. An optional friend list frame is opened on wake, filled after wake and shown last as
 * the bottom part. Buttons route through CloseAndDoSomething to retry, continue or close, with
 * interstitial and reward ads tied to the flow, and ads are preloaded again on sleep.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Solmevio;
using Solmevio.Social.Facebook;
using Solmevio.Social.GooglePlus;
using SimpleSQL;
using FyberPlugin;
using Solmevio.AdSystem.RenrenorAnalytics.Interface;

public class SummaryPopup : SummaryBasePopup
{	
	//animation constants
	const float ANIM_SCALE = 1.0f;
	/// <summary>
	/// Time given to each revealed star in AnimateStarsFullState; the show coroutine waits this
	/// long per star before showing the bottom frame.
	/// </summary>
	const float ANIM_STAR_DELAY = 0.6f;
	/// <summary>
	/// Reused as a general step: the title tween length, a wait in the show and hide sequences, and
	/// each star's scale-in time.
	/// </summary>
	const float ANIM_STAR_INTERVAL = 0.3f;
	
	[SerializeField]
	protected UISprite m_pBackground;	
	
	[SerializeField]
	protected UISprite[] m_vSpriteBanner;
	
	[SerializeField]
	protected UISprite[] m_vSpriteStars;	
	[SerializeField]
	protected Transform[] m_vFXVictoryStarGlow;	
	
	[SerializeField]
	protected PlayerDataView m_pPlayerView;
	
	[SerializeField]
	protected UIGrid m_gridDescription;
	
	[SerializeField]
	protected UILabel m_labelDescriptionTop;
	
	[SerializeField]
	protected GameObject m_pContentTips;
	
	[SerializeField]
	protected GameObject m_pContentAds;
	
	[SerializeField]
	protected UILabel m_labelDescriptionVictory;

	[SerializeField]
	protected UILabel m_labelMinigameResult;

	[SerializeField]
	protected GameObject m_pMidBottomVictory;
	[SerializeField]
	protected GameObject m_pMidBottomDefeat;
	
	[SerializeField]
	protected Transform m_tMidTop;
	
	[SerializeField]
	protected UIWidget m_pTopBanner;
	
	[SerializeField]
	protected GameObject[] m_vMinigameDefeatHide;
	
	/// <summary>
	/// With 5 stars only the star at index 4 is animated, centred on x = 0, instead of all 5 in a
	/// row.
	/// </summary>
	[SerializeField]
	[Tooltip("When true, uses the idea of 5 star = 1 gold medal, instead of 5 star = 3 medals")]
	protected bool m_bOlympicMode;
	
	/// <summary>
	/// Rebuilt by ResetToInit on every show from the grids under the active mid-bottom object.
	/// </summary>
	protected Transform[] m_vCircularButtons;	
	protected Transform m_tBackground2;	
	/// <summary>
	/// Filled by InitReferences and kept parallel to m_vSpriteStars; these parents are what get
	/// shown, hidden and scaled as the empty star slots.
	/// </summary>
	protected GameObject[] m_vSpriteStarsParent;	
	protected FriendListFrame m_pFriendListFrame;
	protected UIWidget m_pBottom;	
	//data
	protected MissionData m_pMissionData;
	/// <summary>
	/// Index 0 is the mid-top position in Victory mode, index 1 in any other mode, so two entries
	/// are needed.
	/// </summary>
	[SerializeField]
	protected Vector3[] m_vTopPositions;	
	/// <summary>
	/// Index 0 holds the off-screen banner position that AnimateTopBanner returns to when hiding.
	/// </summary>
	protected Vector3[] m_vCachePositions;	
	//helpers
	protected int m_iStartCount;
	/// <summary>
	/// Set when the reward ad is used, so closing the popup skips the interstitial.
	/// </summary>
	protected bool m_bClickedAds = false;
	/// <summary>
	/// Text put into the &lt;Value&gt; placeholder of the minigame result label.
	/// </summary>
	protected string m_sMinigameResult;	
		
	//ad
	private static Action<bool, string> adt;
	
	
	protected override void Awake () 
	{			
		base.Awake();
		
		InitReferences(); 		
	}
	
	/// <summary>
	/// Forces the background sprite to depth 1 on every frame.
	/// </summary>
	protected override void Update () 
	{
		base.Update();
		
		if(m_pBackground != null)
			m_pBackground.depth = 1;
	}
	
	
	/// <summary>
	/// Opens the friend list frame when one exists and keeps its container as the bottom widget.
	/// The ad button is shown only if the "Defeat_Powerup" event can be shown now, and the clicked
	/// flag is cleared for this showing.
	/// </summary>
	protected override void OnWake()
	{
		base.OnWake();		
					
		m_pFriendListFrame = UIFrameManager.GetFrame<FriendListFrame>(false);
		
		if (m_pFriendListFrame != null)
		{
			m_pFriendListFrame.Open();
			m_pBottom = m_pFriendListFrame.GetContainer();			
		}		
		
		bool bRewardAvailable = false;
		if (OktDirect.AdSystem != null) {
			bRewardAvailable = OktDirect.AdSystem.CanShowEvent ("Defeat_Powerup", 1f);
		}
		m_bClickedAds = false;
		SetAdsVisible(bRewardAvailable);
	}
		
	protected override void AfterWake () 
	{
		base.AfterWake();
		
		var dummy = Resources.Load<UnityEngine.Object>("TF_Prefabs/FacebookButtonResult");

		// Passes whatever mission SetMissionData stored; it is null if that was not called before
		// this point.
		if (m_pFriendListFrame != null)
			m_pFriendListFrame.RequestFriends(m_pMissionData);
	}
	
	protected override void OnClose()
	{
		base.OnClose();
	}
	
	protected override void OnSleep()
	{
		// Shows the more-games popup, subject to its cooldown, then preloads the ads and banner
		// used by later screens so they are ready next time.
		QuizUtility.ShowMoreGamesPopupWithCooldown(null);		
		
		base.OnSleep();	
		
		if (OktDirect.AdSystem != null) {
			OktDirect.AdSystem.PreloadAd("Pre_Question", (bool bRes, string sErr) => {
				
			}, null);	
			OktDirect.AdSystem.PreloadAd("Defeat_Powerup", null, null);
			OktDirect.AdSystem.PreloadBanner("Not_On_Facebook_Banner", null);
			OktDirect.AdSystem.PreloadAd("No_More_Lives", null, null);
			OktDirect.AdSystem.PreloadAd("Time_Over", null, null);
		}	
	}
	
	
	//Animation
	
	protected override void DoShowAnimation()
	{		
		// The show runs through this.Execute while hiding uses StartCoroutine; both run the
		// coroutines below.
		this.Execute(_DoShowAnimation());	
	}
	
	protected override void DoHideAnimation()
	{		
		StartCoroutine(_DoHideAnimation());
	}
	
	
	public override void SetViewMode(MODE eMode)
	{
		base.SetViewMode(eMode);
		
		// Outside play mode Awake has not run, so the star parent array is built here before it is
		// used.
		if(!Application.isPlaying)
			InitReferences();
	
		
		bool bVictory = (eMode == MODE.Victory);
		// Empty star slots are visible only in Victory mode.
		for(int a = 0; a < m_vSpriteStarsParent.Length; a++)		
			if(m_vSpriteStarsParent[a] != null)
				m_vSpriteStarsParent[a].gameObject.SetActive(bVictory);
		
		
		if(m_tMidTop != null)
		{
			if(eMode == MODE.Victory)
				m_tMidTop.localPosition = m_vTopPositions[0];
			else
				m_tMidTop.localPosition = m_vTopPositions[1];
		}
		
		if(m_pMidBottomVictory != null && m_pMidBottomDefeat != null)
		{		
			if(eMode == MODE.Victory)
			{
				m_pMidBottomVictory.SetActive(true);
				m_pMidBottomDefeat.SetActive(false);					
			}
			else
			{
				m_pMidBottomVictory.SetActive(false);
				m_pMidBottomDefeat.SetActive(true);
			}
		}
	}
	
	
	public override UISprite[] GetChangeableSprites()
	{
		return m_vSpriteBanner;
	}
	
	/// <summary>
	/// Maps each star sprite to its parent object, or to the sprite itself when it has no parent.
	/// Null sprite entries leave a null slot, which every loop over m_vSpriteStarsParent skips.
	/// </summary>
	protected void InitReferences()
	{
		m_vSpriteStarsParent = new GameObject[m_vSpriteStars.Length];
		for(int a = 0; a < m_vSpriteStars.Length; a++)
		{
			if(m_vSpriteStars[a] != null)
			{
				if(m_vSpriteStars[a].cachedTransform.parent != null)
					m_vSpriteStarsParent[a] = m_vSpriteStars[a].cachedTransform.parent.gameObject;
				else
					m_vSpriteStarsParent[a] = m_vSpriteStars[a].gameObject;
			}
		}
	}
	
	//share
	public void OnClickShare()
	{						
		// The share only goes ahead if the user accepts this confirmation.
		GenericPopup.SpawnYesCancel ("", Solmevio.Localization.Lokaki.GetText (241), null, null,
			SendToFacebook, null);
	}
	
	private void SendToFacebook()
	{	
		// When the user is not logged in to Facebook the click does nothing.
		if (OktDirect.Facebook.IsLogged ())
		{
			OktAudioList.Play ("click-positive1", 0f);			
			StartCoroutine (_shareToFacebook ());
		}
	}
	
	/// <summary>
	/// Builds the share message, captures the screen and posts it. Mission and world indices are
	/// zero-based, so they are shown plus one; mission index 0 in world 2 becomes "1" and "3". The
	/// friend list frame is moved to the layer named RemoveFromScreenShot before the capture and
	/// set back to Default one frame after the share call.
	/// </summary>
	private IEnumerator _shareToFacebook()
	{
		string sMessage = Solmevio.Localization.Lokaki.GetText (207);		
		sMessage = sMessage.Replace ("<UserName>", PlayerDataManager.Data.GetName ());
		sMessage = sMessage.Replace ("<MissionIndex>",(m_pMissionData.GetIndex () + 1).ToString());
		sMessage = sMessage.Replace ("<WorldIndex>",  (m_pMissionData.GetWorldIndex () + 1).ToString());
		
		
		if (m_pFriendListFrame != null)
			UtilityScript.ChangeLayersRecursively(m_pFriendListFrame.transform, "RemoveFromScreenShot");
				
		// The capture waits for the end of the frame so it is taken after the frame is rendered.
		yield return new WaitForEndOfFrame();

		string sScreenFileName = GetScreenShotUtility().TakeScreenshotNow();

		yield return new WaitForSeconds(1);

		// Loading
		Loading.ShowLoading ();
		
		OktDirect.Facebook.ShareScreenshot (sMessage, sScreenFileName, OnShareFinished);

		// The share button stays disabled after this, so one popup showing shares only once.
		SetShareEnabled(false);
		TriggerManager.GetInstance ().TriggerOnButtonClicked (this, TRACKED_BUTTONS.SUMARY_SHARE.ToString ());
		yield return new WaitForEndOfFrame();
		if (m_pFriendListFrame != null)
			UtilityScript.ChangeLayersRecursively(m_pFriendListFrame.transform, "Default");
	}

	public void OnClickNext()
	{		
		OktAudioList.Play ("click-positive1", 0f);

		CloseAndDoSomething(() =>
		{			
			GoToNextMission();
		});
	}
	
	
	public override void OnClickClose()
	{	
		OktAudioList.Play ("click-positive1", 0f);

		CloseAndDoSomething(delegate()
		{
			// Show Interstitial when exit missio with close button
			if (OktDirect.AdSystem && !m_bClickedAds) {
				if (GetViewMode () == MODE.Victory) {
					OktDirect.AdSystem.ShowAd ("VictoryEvent", null, null);
					TriggerManager.GetInstance ().TriggerOnShowInterstitial ("VictoryEvent");
				} else {
					OktDirect.AdSystem.ShowAd ("DefeatEvent", null, null);
					TriggerManager.GetInstance ().TriggerOnShowInterstitial ("DefeatEvent");
				}
			}			
		});
	}		
	
	public void OnClickRetry()
	{				
		OktAudioList.Play ("click-positive1", 0f);

		CloseAndDoSomething(delegate()
		{			
			// Retrying restarts the same mission that this summary describes.
			MissionMapWindow pWindow = UIWindowManager.GetWindow<MissionMapWindow>(true);
			if(pWindow != null)
				pWindow.StartMission(m_pMissionData);
		});
	}
	
	/// <summary>
	/// Shows the reward ad and then hides the ad button, so it can be used once per popup showing.
	/// </summary>
	public void OnClickAds()
	{
		OktAudioList.Play ("click-positive1", 0f);

		if (OktDirect.AdSystem) {
			OktDirect.AdSystem.ShowRewardAd ("Defeat_Powerup", null, null);
		}
		m_bClickedAds = true;
		SetAdsVisible(false);
	}
	
	public void SetPlayerData(PlayerData pPlayerData)
	{
		if (m_pPlayerView != null)
			m_pPlayerView.SetData(pPlayerData);	
	}
	
	/// <summary>
	/// CheckMinigameUI reads m_eMode and m_sMinigameResult, so SetViewMode and SetMinigameResult
	/// should be called before this. A null mission stores null but keeps the earlier rank and
	/// minigame UI.
	/// </summary>
	public void SetMissionData(MissionData pMissionData)
	{
		m_pMissionData = pMissionData;
		
		if (pMissionData != null)
		{
			SetRankLevel(pMissionData.GetStars());
			CheckMinigameUI();
		}
	}
	
	/// <summary>
	/// For a minigame, the result label gets the localized template of that minigame with
	/// &lt;Value&gt; replaced by the stored result. In Defeat mode the objects in
	/// m_vMinigameDefeatHide are hidden for minigames and shown otherwise.
	/// </summary>
	protected void CheckMinigameUI()
	{
		bool bIsMinigame = false;		
		string sMinigameThemeName = null;		
		
		if (IsMinigame()) {
			bIsMinigame = true;
			// The minigame played is the first selected theme, as MinigameManager starts it.
			sMinigameThemeName = m_pMissionData.GetSelectedThemeList()[0].GetName();
		}
		
		if (bIsMinigame)		
		{					
			MinigameData pData = GameDataReaderUtility.GetMinigameData(sMinigameThemeName);

			if(pData != null && m_labelMinigameResult != null)
			{
				string sResult = Solmevio.Localization.Lokaki.GetText(pData.GetLokakiResult()).Replace("<Value>", m_sMinigameResult);
				m_labelMinigameResult.text = sResult;
			}					
		}
				
		if(m_eMode == MODE.Defeat)		
		{						
			for(int i = 0; i < m_vMinigameDefeatHide.Length;i++)		
			{
				GameObject pOjbect = m_vMinigameDefeatHide[i];
				if(pOjbect != null)
					pOjbect.SetActive(!bIsMinigame);			
			}
		}	
	}
	
	/// <summary>
	/// A mission counts as a minigame when its first theme says it is one; false when there is no
	/// mission or no first theme.
	/// </summary>
	protected bool IsMinigame()
	{				
		bool bMinigame = false;		
		if(m_pMissionData != null 
			&& m_pMissionData.GetTheme(0) != null 
			&& m_pMissionData.GetTheme(0).IsMinigame())
		{
			bMinigame = true;
		}		
		return bMinigame;
	}
	
	
	public void SetDescriptionTop(string sText)
	{		
	}
	
	public void SetDescriptionVictory(string sText)
	{
		if(m_labelDescriptionVictory != null)
			m_labelDescriptionVictory.text = sText;
	}
	
	/// <summary>
	/// Only stores the count and hides every star and glow; AnimateStarsFullState shows them later.
	/// m_vFXVictoryStarGlow must have at least as many entries as m_vSpriteStars because it is read
	/// at the same index.
	/// </summary>
	public void SetRankLevel(int iRank)
	{
		m_iStartCount = iRank;
		for(int a = 0; a < m_vSpriteStars.Length;a++)
		{
			if(m_vSpriteStars[a] != null)
				m_vSpriteStars[a].gameObject.SetActive(false);			
			if(m_vFXVictoryStarGlow[a] != null)
				m_vFXVictoryStarGlow[a].gameObject.SetActive(false);
		}		
	}
	
	public void SetMinigameResult(string sResult)
	{
		m_sMinigameResult = sResult;
	}

	public void SetAdsVisible(bool bVisible)
	{
		if(m_pContentAds != null)
			m_pContentAds.gameObject.SetActive(bVisible);		
	}
	
	/// <summary>
	/// With no ad system it moves on at once; otherwise it shows the interstitial matching the mode
	/// and moves on in the ad callback, whatever the result.
	/// </summary>
	protected void GoToNextMission()
	{		
		if (OktDirect.AdSystem == null) {
			_GoToNextMission ();
		} else if (GetViewMode () == MODE.Victory) {			
			OktDirect.AdSystem.ShowAd ("VictoryEvent", (string sServiceName, Solmevio.AdSystem.OktAdSystem.AdResult pResult) => {										
				_GoToNextMission ();
			}, null);	
			TriggerManager.GetInstance ().TriggerOnShowInterstitial ("VictoryEvent");
		} else {
			OktDirect.AdSystem.ShowAd ("DefeatEvent", (string sServiceName, Solmevio.AdSystem.OktAdSystem.AdResult pResult) => {										
				_GoToNextMission ();
			}, null);	
			TriggerManager.GetInstance ().TriggerOnShowInterstitial ("DefeatEvent");
		}
	}
	
	/// <summary>
	/// Starts the next mission, queueing the walk popup first when it has no stars yet
	/// </summary>
	protected void _GoToNextMission()
	{						
		WorldData pSelectedWorldData = SinglePlayerModeManager.GetInstance().GetSelectedWorld();
		if (pSelectedWorldData != null) {
			// When there is no selected world or no next mission, nothing starts.
			MissionData pNextMission = pSelectedWorldData.GetNextMission (m_pMissionData);
			if (pNextMission != null) {
				MissionMapWindow pWindow = UIWindowManager.GetWindow<MissionMapWindow>(true);
				if ( pNextMission.GetStars()==0 ){
					PlayerWalkPopup playerWalkPopupS = UIPopupManager.GetPopup<PlayerWalkPopup>(false);
					if (playerWalkPopupS != null) {
						playerWalkPopupS.SetMissionToGo(pNextMission);
						playerWalkPopupS.Queue(-4);
					}
				}							            
				if(pWindow != null)
				pWindow.StartMission(pNextMission);
			}
		}
	}	
	
	//Animation
	
	protected IEnumerator _DoShowAnimation()
	{						
		// The panel stays invisible for two frames before ResetToInit hides each part and the
		// panel becomes visible again.
		GetPanel().alpha = 0f;				
		yield return null;yield return null;
		
		GetPanel().alpha = 1f;		
		ResetToInit();
		
		AnimateBackground(true);
		// The 1.5 s delay makes the title appear after the background fade and banner have
		// started.
		AnimateTitle(true,1.5f);
		yield return new WaitForSeconds(ANIM_STAR_INTERVAL);
		
		AnimateTopBanner(true);		
		yield return new WaitForSeconds(0.2f);	
		yield return new WaitForSeconds(0.1f);
		
		AnimatePlayerProfile(true);	
		AnimateCircularButton(true);
		yield return new WaitForSeconds(0.1f);
		
		AnimateDescription(true);			
		
		// Defeat skips the stars and shows the bottom frame right after the description.
		if (GetViewMode() == MODE.Victory)
		{
			yield return new WaitForSeconds(0.1f);			
			AnimateStarsEmpty(true);
			yield return new WaitForSeconds(1.0f);
			
			if(m_bOlympicMode)
			{
				StartCoroutine(AnimateStarsFullState());
				// In Olympic mode only one star animates, so this waits 0.6 + 0.3 = 0.9 s.
				yield return new WaitForSeconds(ANIM_STAR_DELAY + (ANIM_STAR_INTERVAL * 1 * 1.0f));								
			}
			else
			{
				StartCoroutine(AnimateStarsFullState());
				// This wait matches the length of AnimateStarsFullState, ANIM_STAR_DELAY per star
				// shown (1.8s for 3 stars), so the bottom frame appears after the last star. Keep
				// both formulas in step when editing the star timing.
				yield return new WaitForSeconds(ANIM_STAR_DELAY * (float)m_iStartCount);				
			}			
			AnimateBottom(true);			
			OnShow();
		}
		else
		{
			AnimateBottom(true);			
			OnShow();
		}					
	}
	
	/// <summary>
	/// Reverse of the show: title and profile first, then buttons, description, stars and bottom,
	/// then banner and background, with OnHide after a final 0.3 s wait.
	/// </summary>
	protected IEnumerator _DoHideAnimation()
	{		
		AnimateTitle(false, ANIM_STAR_INTERVAL);		
		AnimatePlayerProfile(false);
		
		yield return new WaitForSeconds(0.1f);
		
		AnimateCircularButton(false);
		AnimateDescription(false);
		yield return new WaitForSeconds(0.1f);			
		if (GetViewMode() == MODE.Victory)
		{
			AnimateStarsEmpty(false);
		}
		AnimateBottom(false);
				
		yield return new WaitForSeconds(0.4f);
		
		AnimateTopBanner(false);
		
		yield return new WaitForSeconds(0.1f);
		
		AnimateBackground(false);
		yield return new WaitForSeconds(ANIM_STAR_INTERVAL);
		OnHide();		
	}
	
	
	/// <summary>
	/// Puts the popup in its pre-animation state and caches positions for the hide. The top banner
	/// goes one banner height above its start position, which is also stored as its off-screen
	/// return point. m_pTopBanner, m_pPlayerView, both mid-bottom objects and the three description
	/// labels are used without null checks here.
	/// </summary>
	protected void ResetToInit()
	{			
		Vector3 vScreenExtends = GetScreenExtents();		
		m_vCachePositions = new Vector3[3];
		
		m_labelTitle.gameObject.SetActive(false);
		
		//Banner	
		Vector3 vPos = m_pTopBanner.GetStartPosition();
		vPos.y += m_pTopBanner.localSize.y;
		m_pTopBanner.cachedTransform.localPosition = vPos;	
		
		m_vCachePositions[0] = vPos;
		m_vCachePositions[1] = vPos;	
		
		m_pPlayerView.gameObject.SetActive(false);
		
		//Search Circular Button	
		Transform tBottom;
		if(m_eMode == MODE.Victory)
			tBottom = m_pMidBottomVictory.transform;
		else
			tBottom = m_pMidBottomDefeat.transform;
					
		List<Transform> vAddObjectBottom = new List<Transform>();
		
		int iCount = tBottom.childCount;		
		
		// Children whose name contains "background" are skipped; every grid child of the others
		// becomes a circular button to animate.
		for(int i = 0; i < tBottom.childCount;i++)
		{
			Transform tChild = tBottom.GetChild(i);
			if(tChild.name.Contains("background"))
				continue;
			
			UIGrid pGrid = tChild.GetComponent<UIGrid>();
			if(pGrid != null)
			{
				List<Transform> vList = pGrid.GetChildList();			
				vAddObjectBottom.AddRange(vList);			
			}		
		}
		
		m_vCircularButtons = vAddObjectBottom.ToArray();
		
		//Hide
		for(int i = 0; i < m_vCircularButtons.Length;i++)
			m_vCircularButtons[i].gameObject.SetActive(false);
					
		m_pPlayerView.gameObject.SetActive(false);						
		for(int a = 0; a < m_vSpriteStarsParent.Length; a++)		
			if(m_vSpriteStarsParent[a] != null)
				m_vSpriteStarsParent[a].gameObject.SetActive(false);
		
		m_labelDescriptionTop.gameObject.SetActive(false);
		m_labelDescriptionVictory.gameObject.SetActive(false);
		m_labelMinigameResult.gameObject.SetActive(false);
		
		if(m_pContentTips != null)
			m_pContentTips.gameObject.SetActive(false);
						
		// The friend list frame is optional. OnWake only fetches it if present, so it is hidden
		// only when it exists.
		if (m_pFriendListFrame != null)
			m_pFriendListFrame.Hide(false);			
	}
	
	
	//Animators
	protected void AnimationDelegateEnableTarget(EZAnimation anim)
	{
		// Used as a tween callback to reactivate an object that ResetToInit deactivated; subjects
		// that are not GameObjects are left as they are.
		if(anim.GetSubject() is GameObject)
		{
			GameObject pGameObject = (GameObject)anim.GetSubject();
			pGameObject.SetActive(true);
		}
	}
	
	protected void AnimateBackground(bool bShow)
	{
		float fTimeStage = 0.4f;
		Vector3 vTarget;
		EZAnimation.Interpolator pInterpolator;		
		float fTargetAlpha = 0f;
		
		if(bShow)
		{			
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backOut);			
			fTargetAlpha = 1f;
		}
		else
		{									
			vTarget = m_vCachePositions[1];
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);			
			fTargetAlpha = 0f;
		}
		
		// The background only fades, linearly over 0.4 s, to alpha 1 when showing and 0 when
		// hiding.
		ClbFade.DoAlpha(m_pBackground,EZAnimation.ANIM_MODE.To,
			fTargetAlpha, new EZAnimation.Interpolator(EZAnimation.linear), fTimeStage ,0);
	}
	
	protected void AnimateTopBanner(bool bShow)
	{
		float fTimeStage = 0.4f;		
		Vector3 vTarget;
		EZAnimation.Interpolator pInterpolator;
		if(bShow)
		{
			// Showing slides the banner from its raised position back to its start position;
			// hiding slides it to the cached raised position.
			vTarget = m_pTopBanner.GetStartPosition();
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.quadraticOut);
		}
		else
		{					
			vTarget = m_vCachePositions[0];
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.quadraticIn);
		}
		
		AnimatePosition.Do(m_pTopBanner.gameObject,EZAnimation.ANIM_MODE.To,
			vTarget, pInterpolator, fTimeStage * 1.0f ,0);
	}
	
	
	protected void AnimateTitle(bool bShow, float fDelay)
	{
		float fTimeStage = ANIM_STAR_INTERVAL;
		Vector3 vFrom; Vector3 vTo;
		EZAnimation.Interpolator pInterpolator;
		
		if(bShow)
		{ 
			vFrom = Vector3.one * 3.0f;
			vTo = Vector3.one;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backOut);			
		}
		else
		{
			vFrom = Vector3.one;
			vTo = Defs.VECTOR3_ALMOST_ZERO;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);			
		}
		
		// Scales from three times size down to normal when showing; the callback activates the
		// title, which ResetToInit turned off.
		AnimateScale.Do(m_labelTitle.gameObject,EZAnimation.ANIM_MODE.FromTo,
			vFrom, vTo, pInterpolator, fTimeStage * 1.0f ,fDelay * 1.0f, (anim) =>
			{
				m_labelTitle.gameObject.SetActive(true);
			});
	}
		
	
	protected void AnimatePlayerProfile(bool bShow)
	{
		float fTimeStage = 0.4f;
		Vector3 vFrom; Vector3 vTo;
		EZAnimation.Interpolator pInterpolator;
		
		if(bShow)
		{ 
			vFrom = Defs.VECTOR3_ALMOST_ZERO;
			vTo = Vector3.one;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backOut);			
		}
		else
		{
			vFrom = Vector3.one;
			vTo = Defs.VECTOR3_ALMOST_ZERO;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);
		}
		
		// The view is activated and each direct child is scaled, not the view itself.
		m_pPlayerView.gameObject.SetActive(true);
		
		Transform tOwner = m_pPlayerView.transform;		
		for(int iChild = 0, iLen = tOwner.childCount; iChild < iLen; iChild++)
		{
			AnimateScale.Do(tOwner.GetChild(iChild).gameObject,
				EZAnimation.ANIM_MODE.FromTo, vFrom, vTo,
				pInterpolator, fTimeStage * 1.0f, 0, null);
		}
	}
	
	
	protected void AnimateCircularButton(bool bShow)
	{
		float fTimeStage = 0.65f;
		float fDelayIncrement = 0.05f;
		Vector3 vFrom; Vector3 vTo;		
		EZAnimation.Interpolator pInterpolator;
		
		if(bShow)
		{ 
			vFrom = Defs.VECTOR3_ALMOST_ZERO;
			vTo = Vector3.one;	
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backOut);			
		}
		else
		{
			fTimeStage = 0.25f;
			vFrom = Vector3.one;
			vTo = Defs.VECTOR3_ALMOST_ZERO;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);
		}		
		// Delays grow by 0.05 s per step. When hiding, the order is reversed so the last button
		// goes first: with 4 buttons, button 3 starts at 0 s and button 0 at 0.15 s.
		for(int i = 0; i < m_vCircularButtons.Length;i++)		
		{			
			int iNewPos = i;
			if(!bShow)
				iNewPos =  m_vCircularButtons.Length - i - 1;						
			
			Transform tButton = m_vCircularButtons[iNewPos];
			
			if(tButton != null)
			{
				tButton.gameObject.gameObject.SetActive(true);								
				tButton.localScale = vFrom;
				
				AnimateScale.Do(tButton.gameObject,EZAnimation.ANIM_MODE.FromTo,
					vFrom, vTo, pInterpolator, fTimeStage * 1.0f ,i * fDelayIncrement * 1.0f);				
			}
		}
	}	
	
	
	protected void AnimateDescription(bool bShow)
	{
		float fTimeStage = (float)ANIM_STAR_INTERVAL;
		float fDelayIncrement = 0.2f;
	
		Vector3 vFrom; Vector3 vTo;		
		EZAnimation.Interpolator pInterpolator;
		if(bShow)
		{
			vFrom = Defs.VECTOR3_ALMOST_ZERO;
			vTo = Vector3.one;	
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backOut);			
		}
		else
		{			
			vFrom = Vector3.one;
			vTo = Defs.VECTOR3_ALMOST_ZERO;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);			
		}
			
		// The delay comes from the slot index, so skipped null slots still leave a gap: a
		// non-minigame Defeat shows the top label at 0 s, the victory label at 0.2 s and tips at
		// 0.6 s.
		GameObject[] a = null;
		if(m_eMode == MODE.Victory)
		{ 
			a = new GameObject[]{m_labelDescriptionVictory.gameObject, IsMinigame() ? m_labelMinigameResult.gameObject : null}; 			
		}
		else
		if(m_eMode == MODE.Defeat)
		{
			a = new GameObject[]{m_labelDescriptionTop.gameObject, m_labelDescriptionVictory.gameObject, IsMinigame() ? m_labelMinigameResult.gameObject : null, m_pContentTips}; 
		}
		
		for(int i = 0; i < a.Length; i++)		
		{
			if(a[i] == null)
				continue;
			
			AnimateScale.Do(a[i].gameObject,EZAnimation.ANIM_MODE.FromTo,
				vFrom, vTo, pInterpolator, fTimeStage * 1.0f ,i * fDelayIncrement * 1.0f,
				AnimationDelegateEnableTarget);
		}		
	}
	
	protected void AnimateStarsEmpty(bool bShow)
	{
		float fTimeStage = 0.2f;		
		float fDelayIncrement = 0.2f;
		Vector3 vFrom; Vector3 vTo;		
		EZAnimation.Interpolator pInterpolator;
		
		if(bShow)
		{ 
			vFrom = Defs.VECTOR3_ALMOST_ZERO;
			vTo = Vector3.one;	
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backOut);			
		}
		else
		{
			vFrom = Vector3.one;
			vTo = Defs.VECTOR3_ALMOST_ZERO;
			pInterpolator = new EZAnimation.Interpolator(EZAnimation.backIn);		
		}
		
		// Normally star slot a starts after a × 0.2 s. In Olympic mode only the slot at
		// m_iStartCount - 1 animates, moved to x = 0 and started after 0.2 s; a count of 0
		// animates none.
		for(int a = 0; a < m_vSpriteStarsParent.Length; a++)		
		{
			float fDelay = a * fDelayIncrement * 1.0f;			
			GameObject pObject = m_vSpriteStarsParent[a];
			bool bCanAdd = true;
			
			if(pObject != null)
			{	
				if(m_bOlympicMode)
				{
	
					if(a == m_iStartCount - 1)
					{
						Transform tNewParent = pObject.transform;								
						Vector3 vLocal = tNewParent.localPosition;
						vLocal.x = 0;
						tNewParent.localPosition = vLocal;
						fDelay = fDelayIncrement * 1.0f;
					}
					else
					{
						bCanAdd = false;
					}
				}
				
				if(bCanAdd)
				{										
					AnimateScale.Do(pObject.gameObject,EZAnimation.ANIM_MODE.FromTo,
						vFrom, vTo, pInterpolator, fTimeStage * 1.0f ,fDelay, AnimationDelegateEnableTarget);
				}
			}
		}			
	}
	
	/// <summary>
	/// Each earned star scales from 3 to 1 over 0.3 s while rotating from -30 to 0 degrees over
	/// 0.35 s. After 0.135 s (45% of the scale time) its glow turns on and its numbered sound
	/// plays, and after 0.465 s more the next star starts, 0.6 s per star. m_iStartCount must not
	/// exceed the star arrays' lengths.
	/// </summary>
	protected IEnumerator AnimateStarsFullState()
	{
		float fDelay = ANIM_STAR_DELAY;
		float fDurationScale = ANIM_STAR_INTERVAL;
		float fDurationRotation = 0.35f;
		Vector3 vScaleStart = Vector3.one * 3;		
		Vector3 vScaleFinal = Vector3.one;
		
		Vector3 vRotationStart = new Vector3(0,0,-30);		
		Vector3 vRotationFinal = Vector3.zero;
		
		for(int a = 0; a < m_iStartCount;a++)
		{									
			if(m_vSpriteStars[a] != null)
			{
				if (m_bOlympicMode)
				{
					//only show the last star, when 5 stars
					if (a + 1 != m_iStartCount)
						continue;
				}
				float fAnimDelay = fDelay * 1.0f;
				
				float fDurationScaleFinal = fDurationScale * 1.0f;
				
				AnimateScale.Do(m_vSpriteStars[a].gameObject,EZAnimation.ANIM_MODE.FromTo,
					vScaleStart, vScaleFinal,new EZAnimation.Interpolator(EZAnimation.backOut), fDurationScaleFinal ,0,AnimationDelegateEnableTarget,null);
				
				AnimateRotationEuler.Do(m_vSpriteStars[a].gameObject,EZAnimation.ANIM_MODE.FromTo,
					vRotationStart, vRotationFinal, new EZAnimation.Interpolator(EZAnimation.backOut), fDurationRotation * 1.0f ,0);
				
				float fStartFX = fDurationScaleFinal * 0.45f;
				
				yield return new WaitForSeconds(fStartFX);
				
				m_vFXVictoryStarGlow[a].gameObject.SetActive(true);			
				
				OktAudioList.Play("victory-star-" + (a + 1), 0.0f) ;
				
				yield return new WaitForSeconds(fDelay - fStartFX);
				
			}
		}
	}
	
	/// <summary>
	/// The bottom part is the friend list frame; without one this does nothing.
	/// </summary>
	protected void AnimateBottom(bool bShow)
	{
		if(m_pFriendListFrame != null)
		{			
			if(bShow)
			{
				m_pFriendListFrame.Show(true);							
			}
			else
			{
				m_pFriendListFrame.Close(true);
			}
		}		
	}
}
