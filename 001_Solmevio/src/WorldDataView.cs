/*
 * Renders one world card: title, star progress, difficulty pips, lock text, friend slots and a
 * completed marker, all filled from the WorldData given to SetWorldData. SetWorldData derives a
 * STATE from that data, and SetState turns the card's sections on or off to match it, so Refresh
 * can replay the same data later. Friend slots are filled from an array or one player at a time,
 * and empty slots are hidden. The complete and unlock animations lock camera input under
 * INPUT_LOCK_KEY while they run and unlock it before calling the caller's one-shot callback.
 */
using UnityEngine;
using System.Collections;

using Solmevio.Localization;
using Solmevio.Patterns;
using Solmevio.Utils;

public class WorldDataView : AutoReferenceMonoBehaviour {

	/// <summary>
	/// Normal and Complete show the mid info, Blocked shows the lock content, and NewContent hides
	/// the title, friends and collection.
	/// </summary>
	public enum STATE {
		Normal,
		Complete,
		Blocked,
		NewContent
	}

	/// <summary>
	/// The same key locks and unlocks camera input around both animations.
	/// </summary>
	public const string INPUT_LOCK_KEY = "WorldDataView.UnlockAnimation";
	public const float ANIMATION_SPEED = 1;
	
	[SerializeField]
	protected UILabel m_labelTitle;

	[SerializeField]
	protected PlayerDataView[] m_vFriendView;

	[SerializeField]
	protected UISprite m_spriteCompleted;
	[SerializeField]
	protected UILabel m_labelProgress;
	[SerializeField]
	protected UISprite[] m_vSpriteDifficulty;
	[SerializeField]
	protected UIGrid m_gridDifficulty;
	
	[SerializeField]
	protected UILabel m_labelLockDescription;
	[SerializeField]
	protected UILabel m_labelLockRequirement;
	[SerializeField]
	protected UIWidget m_pLockerContent;
	[SerializeField]
	protected ParticleSystem m_pFXStageCompleteTrail;
	
	[SerializeField]
	protected UIGrid m_gridFriends;
	[SerializeField]
	protected UILabel m_labelFriendOffline;
	[SerializeField]
	protected UISprite[] m_vStats;

	[SerializeField]
	protected UISprite m_pTopTitle;
	[SerializeField]
	protected UISprite m_pMidCollection;
	[SerializeField]
	protected GameObject m_pMidInfo;
	[SerializeField]
	protected GameObject m_pBottomFriends;
	[SerializeField]
	protected GameObject m_pBlockedContent;
	[SerializeField]
	protected GameObject m_pNewContent;

	[SerializeField]
	protected UILabel m_labelMidCollectionCenter;

	protected WorldData m_pData;

	protected STATE m_eState = STATE.Normal;

	protected bool m_bIsSpecial = false;

	/// <summary>
	/// One-shot callbacks, each cleared right after it runs.
	/// </summary>
	protected System.Action m_delOnFinishCompleteAnim;
	protected System.Action m_delOnFinishUnlockAnim;

	/// <summary>
	/// Set the first time an online refresh empties the friend slots, so later refreshes leave
	/// filled slots alone.
	/// </summary>
	protected bool m_bFriendsLoaded;

	protected void Awake(){
		// The trail effect stays hidden until the unlock animation turns it on.
		if(m_pFXStageCompleteTrail != null){
			m_pFXStageCompleteTrail.gameObject.SetActive(false);
		}
	}

	public void Refresh(){
		if (m_pData != null){
			SetWorldData(m_pData);
		}
		else{
			// With no data yet, the card falls back to NewContent.
			SetState(STATE.NewContent);
		}
	}

	public void SetState(STATE eState) {
		m_eState = eState;

		// The title and friends sections show for every state except NewContent, and SetActive is
		// called only when that differs from the current state.
		if(m_pTopTitle != null && m_pBottomFriends != null){
			bool bNormal = false;
			if (eState == STATE.NewContent){
				bNormal  = false;
			}else{
				bNormal = true;
			}
            if(m_pTopTitle.gameObject.activeSelf != bNormal )
			    m_pTopTitle.gameObject.SetActive( bNormal );

            if (m_pBottomFriends.gameObject.activeSelf != bNormal)
                m_pBottomFriends.gameObject.SetActive(bNormal);
		}

		if(m_pMidInfo){
			if(eState == STATE.Normal || eState == STATE.Complete){
				m_pMidInfo.gameObject.SetActive(true);
			}else{
				m_pMidInfo.gameObject.SetActive(false);
			}
		}

		if(m_pMidCollection){
			if(eState == STATE.Normal || eState == STATE.Complete || eState == STATE.Blocked){
				m_pMidCollection.gameObject.SetActive(true);
			}else{
				m_pMidCollection.gameObject.SetActive(false);
			}
		}
		
		if(m_pBlockedContent != null) {
			if(eState == STATE.Blocked){
				m_pBlockedContent.gameObject.SetActive(true);
			}
			else {
				m_pBlockedContent.gameObject.SetActive(false);
			}
		}

		if(m_pNewContent != null){
			if(eState == STATE.NewContent){
				m_pNewContent.gameObject.SetActive(true);
			}
			else {
				m_pNewContent.gameObject.SetActive(false);
			}
		}


		if(m_spriteCompleted != null) {
			if(eState == STATE.Complete) {
				m_spriteCompleted.gameObject.SetActive(true);
			}
			else {
				m_spriteCompleted.gameObject.SetActive(false);
			}
		}
	}

	public void SetSpecialSprites(bool bSpecial){
		m_bIsSpecial = bSpecial;

		CheckSpriteState(m_pTopTitle,"Background_OneSideRounded4","Background_OneSideRounded5");
		CheckSpriteState(m_pMidCollection,"Background_Collection1","Background_HeaderSecundary1");
	}

	public bool IsSpecial(){
		return m_bIsSpecial;
	}

	public STATE GetState() {
		return m_eState;
	}

	public void SetWorldData(WorldData pData) {
		m_pData = pData;

		// A null clears the stored data but leaves the visible card as it was.
		if(pData == null){
			return;
		}

		SetSpecialSprites(pData.IsSpecial());

		// Coming-soon data skips progress, lock text, title and friends and shows only NewContent.
		if(pData.IsComingSoon()) {
			SetState(STATE.NewContent);
		}
		else {
			int iUnlocked = pData.GetUnlockedAmount();
			int iMax = pData.GetMissionTotal();

			// Progress shows gold stars against the mission total, with negative star counts
			// clamped to 0; for example, 7 stars and 12 missions give 7 of 12.
			int iStats = Mathf.Max(0, pData.GetStarsGold());

			SetProgress(iStats, iMax);
			SetDifficulty(pData.GetDifficult());

			// Accessible worlds are Complete or Normal; others are Blocked and get the VIP or the
			// regular lock message.
			if(pData.IsAccessible()) {
                if (pData.IsCompleted())
                {
					SetState(STATE.Complete);
				}
                else
                {
                    SetState(STATE.Normal);
				}
			}
			else {
                SetState(STATE.Blocked);
                bool bVip = pData.IsVipRequired();
                if (m_labelLockDescription != null)
                {
                    string sText;
                    if (bVip)
                    {
                        sText = Lokaki.GetText(SaredaKeys.VIP_NEED_UNLOCK_STAGE);
                    }
                    else
                    {
                        sText = Lokaki.GetText(SaredaKeys.BLOCKED_TEXT_STAGE);
                    }
                    m_labelLockDescription.text = sText;
                }
			}

			SetStageIndex((int)pData.GetWorldId());

			if(m_vFriendView != null){
				// Friends count as online only when the game is online and Facebook is logged in,
				// and web builds always count as online.
				bool bOnline = SingletonComponent<GameManager>.GetInstance().IsOnline() &&  OktDirect.Facebook != null && OktDirect.Facebook.IsLogged();
				if(QuizUtility.IsWebPlatform()){
					bOnline = true;
				}

				if(m_gridFriends != null) {
					
                    if (m_gridFriends.gameObject.activeSelf != bOnline)
                        m_gridFriends.gameObject.SetActive(bOnline);

                }
				if(m_labelFriendOffline != null) {
					if(m_labelFriendOffline.gameObject.activeSelf != !bOnline )
                        m_labelFriendOffline.gameObject.SetActive(!bOnline);

				}

				// The first time the card is online, every friend slot is emptied and hidden;
				// filling them is left to SetFriendList, AddFriendItem or the friend callbacks.
				if(bOnline && !m_bFriendsLoaded) {
					m_bFriendsLoaded = true;

					SetFriendList(null);
				}
			}
		}		
	}

	public WorldData GetWorldData() {
		return m_pData;
	}

	public void SetStageIndex(int iIndex) {
		if (m_labelTitle != null){
            // The <Stage> token in the localized text becomes the formatted world id.
            m_labelTitle.text = Lokaki.GetText(SaredaKeys.STAGE_TEXT).Replace("<Stage>",UtilityScript.ThousandFormat(iIndex));
		}
	}

	public void SetDifficulty(int iDifficulty) {
		// Shows the first iDifficulty pips and hides the rest; for example, difficulty 2 with 5
		// pips shows indices 0 and 1, and 0 or less hides all of them.
		for(int i=0; i<m_vSpriteDifficulty.Length; i++){
			int iCurrent = iDifficulty-1;
			if(m_vSpriteDifficulty[i] != null) {
				if(i <= iCurrent){
					m_vSpriteDifficulty[i].gameObject.SetActive(true);
				} else {
					m_vSpriteDifficulty[i].gameObject.SetActive(false);
				}
			}
		}
	}

	public void SetProgress(int iCurrent, int iMax) {

		if(m_labelProgress != null) {
            // The <Current> and <Max> tokens are replaced with the thousand-formatted counts.
            string sProgress = Lokaki.GetText(SaredaKeys.REGULAR_PROGRESS).Replace("<Current>", UtilityScript.ThousandFormat(iCurrent)).Replace("<Max>",UtilityScript.ThousandFormat(iMax));
            m_labelProgress.text = sProgress;
		}
	}

	public void SetFriendList(PlayerData[] vPlayers) {
		if(m_vFriendView != null){
			for(int i=0; i<m_vFriendView.Length; i++){
                // Slots beyond the end of vPlayers, or every slot when it is null, are cleared and
                // hidden; for example, 2 players and 4 slots fill slots 0 and 1 and hide 2 and 3.
                // Null slots are skipped.
                if(m_vFriendView[i] != null && (vPlayers == null || i >= vPlayers.Length)){
					m_vFriendView[i].SetData(null);
					m_vFriendView[i].gameObject.SetActive(false);
				}
				else if(m_vFriendView[i] != null) {
					m_vFriendView[i].SetData(vPlayers[i]);
					m_vFriendView[i].gameObject.SetActive(true);
				}
			}
		}
	}

	public void AddFriendItem(PlayerData pPlayerData){
		if(pPlayerData != null) {
			for(int i=0; i<m_vFriendView.Length; i++){
				// Uses the first slot whose PlayerData is null, so slots cleared by SetFriendList
				// are refilled in order; when no slot is free, the player is not shown.
				if(m_vFriendView[i].GetPlayerData() == null){
					m_vFriendView[i].SetData(pPlayerData);
					m_vFriendView[i].gameObject.SetActive(true);
					break;
				}
			}
		}
	}

	public void OnLoadWorldFriendsResponse(System.Collections.Generic.List<PlayerData> lPlayers) {
		// Stores the loaded friends on the world data, then reads back a list sized by the slot
		// count before closing the loading screen.
		m_pData.SetFriends(lPlayers);

		PlayerData[] vPlayerData = m_pData.GetFriendList(m_vFriendView.Length);

		SetFriendList(vPlayerData);

		Loading.CloseLoading();
	}

	protected void OnRequestFriends(){
		// Reuses friends already stored on the world data, with no loading screen.
		PlayerData[] vPlayerData = m_pData.GetFriendList(m_vFriendView.Length);

		SetFriendList(vPlayerData);
	}

	protected void CheckSpriteState(UISprite pSprite, string sNormal, string sSpecial){
		
		// Null sprites are left untouched.
		if(pSprite == null){
			return;
		}
		
		if(m_bIsSpecial){
			pSprite.spriteName = sSpecial;
		}else{
			pSprite.spriteName = sNormal; 
		}
	}

	public void AnimateCompleteStage(System.Action delOnFinish = null) {
		m_delOnFinishCompleteAnim = delOnFinish;

		if(UIOktCamera.HasInstance()){
			// Input stays locked until the coroutine finishes.
			UIOktCamera.GetInstance().LockInput(INPUT_LOCK_KEY);
		}

		StartCoroutine(_AnimateCompletedStage());
	}
	
	protected IEnumerator _AnimateCompletedStage() {
		// Waits one frame, then finishes.
		yield return null;		
		OnFinishCompleteAnimation();
	}

	protected void OnFinishCompleteAnimation() {
		if(UIOktCamera.HasInstance()){
			UIOktCamera.GetInstance().UnlockInput(INPUT_LOCK_KEY, true);
		}
		
		if(m_delOnFinishCompleteAnim != null){
			m_delOnFinishCompleteAnim();
			m_delOnFinishCompleteAnim = null;
		}
	}




	public void AnimateUnlockedStage(System.Action delOnFinish = null) {
		m_delOnFinishUnlockAnim = delOnFinish;

		if(UIOktCamera.HasInstance()){
			UIOktCamera.GetInstance().LockInput(INPUT_LOCK_KEY);
		}

		//Initializing position
		m_pLockerContent.cachedTransform.localPosition = m_pLockerContent.GetStartPosition();
		// The lock labels are set fully opaque so their later fade starts from visible text.
		m_labelLockDescription.SetColorAlpha(1);
		m_labelLockRequirement.SetColorAlpha(1);

		StartCoroutine(_AnimateUnlockedStage());
	}
	
	protected IEnumerator _AnimateUnlockedStage() {

		// Stays zero when there is no current window, so the trail then starts and ends at x 0.
		Vector3 vScreenExtents = Vector3.zero;
		UIWindow pWindow = UIWindowManager.GetCurrentWindow();
		if(pWindow != null){
			vScreenExtents = pWindow.GetScreenExtents();
		}

		Vector3 vPos = m_pFXStageCompleteTrail.transform.localPosition;
		// The trail starts at minus half the window's x extent and 35 units above the locker, then
		// sweeps to plus half in 0.3 s; for example, extent 800 runs it from -400 to 400.
		vPos.x = -vScreenExtents.x * 0.5f;
		vPos.y = m_pLockerContent.cachedTransform.localPosition.y + 35;
		m_pFXStageCompleteTrail.transform.localPosition = vPos;

		m_pFXStageCompleteTrail.gameObject.SetActive(true);
		m_pFXStageCompleteTrail.Clear(false);
		float fDuration = 0.3f;
		AnimatePosition.Do(m_pFXStageCompleteTrail.gameObject,EZAnimation.ANIM_MODE.To, new Vector3(vScreenExtents.x * 0.5f, vPos.y, vPos.z),EZAnimation.linear,fDuration,0,null,null);

		// The shake and the unlock sound start halfway through the sweep, after 0.15 s.
		yield return new WaitForSeconds(fDuration * 0.5f);


		ShakeRotation.Do(m_pLockerContent.gameObject, new Vector3(0, 0, 10), 2.0f, fDuration);

		OktAudioList.Play("stage-unlock", 0);

		yield return new WaitForSeconds(fDuration);


		m_pFXStageCompleteTrail.gameObject.SetActive(false);
		m_pFXStageCompleteTrail.Clear(false);

		fDuration = 0.6f;

		vPos = m_pLockerContent.cachedTransform.localPosition;
		// Target y is -(window y extent + locker height) / 2; for example, 600 and 200 give -400.
		vPos.y = (vScreenExtents.y + m_pLockerContent.localSize.y) * -0.5f;
		AnimatePosition.Do(m_pLockerContent.gameObject,EZAnimation.ANIM_MODE.To,vPos,EZAnimation.backIn,fDuration,0,null,null);


		// Halfway into the 0.6 s drop, the lock labels fade out while the mid info fades in, both
		// over 0.3 s.
		yield return new WaitForSeconds(fDuration * 0.5f);

		IColorable[] vSprites = new IColorable[]{m_labelLockDescription, m_labelLockRequirement};
		ClbFade.DoAlpha(vSprites,EZAnimation.ANIM_MODE.To,0,EZAnimation.linear,fDuration * 0.5f,0,null,null);

		// Inactive children are included because m_pMidInfo is switched on only after its fade is
		// set up.
		Component[] vComponents = m_pMidInfo.gameObject.GetComponentsInChildren(typeof(IColorable),true);
		vSprites = new IColorable[vComponents.Length];
		for(int i=0; i<vComponents.Length; i++){
			vSprites[i] = vComponents[i] as IColorable;
		}

		ClbFade.DoAlpha(vSprites,EZAnimation.ANIM_MODE.FromTo,0,1,EZAnimation.linear,fDuration * 0.5f,0,null,null);

		m_pMidInfo.gameObject.SetActive(true);

		// The animation ends once the fades finish, 1.05 s after the coroutine starts (0.15 + 0.3
		// + 0.3 + 0.3).
		yield return new WaitForSeconds(fDuration * 0.5f);

		OnFinishUnlockAnimation();
	}

	protected void OnFinishUnlockAnimation(){
		
		if(UIOktCamera.HasInstance()){
			UIOktCamera.GetInstance().UnlockInput(INPUT_LOCK_KEY, true);
		}

		if(m_delOnFinishUnlockAnim != null){
			m_delOnFinishUnlockAnim();
			m_delOnFinishUnlockAnim = null;
		}
	}
}
