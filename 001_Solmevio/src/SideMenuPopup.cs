/*
 * Slide-in side menu popup that shows the player's profile summary, level and experience bar, plus
 * music and sound-effect toggles, and sends button clicks on to other windows, most of them after
 * its own close animation through CloseAndDoSomething. It listens on two static TriggerManager
 * events from Start until OnDestroy, refreshing player data when it is reloaded and syncing the
 * toggle icons when sound settings change. Opening slides it in from the left by the background's
 * width, and dragging the background to the left can move or close it.
 */
using UnityEngine;

public class SideMenuPopup : QuizBasePopup
{
	/// <summary>
	/// Thresholds compared with the touch's totalDelta: a leftward drag past DRAG_START moves the
	/// panel with the finger, and one past DRAG_CLOSE closes the menu.
	/// </summary>
	public	const	float	DRAG_START		= 10.0f;
	public	const	float	DRAG_CLOSE		= 140.0f;

	private	const	string	SUFIX_OFF		= "Down";

	[SerializeField]
	protected	UISprite				m_background;
	[SerializeField]
	protected	PlayerDataView			m_pPlayerDataView;
	[SerializeField]
	private		UIProgressBar			m_barExperience;
	[SerializeField]
	private		UIOktLabel				m_labelLevel;
	[SerializeField]
	private		UIBadge					m_pBadgeNotification;

	[SerializeField]
	private 	UISprite				m_spriteMusic;
	[SerializeField]
	private 	UISprite				m_spriteSFX;

	[SerializeField]
	private 	UIOktLabel				m_labelMusicStatus;
	[SerializeField]
	private 	UIOktLabel				m_labelSFXStatus;

	protected void Start()
	{
		// These are static events, so the handlers stay attached while the menu is closed until
		// OnDestroy removes them.
		TriggerManager.OnPlayerDataReloaded		+= OnPlayerDataReloaded;
		TriggerManager.OnSoundSettingsChanged	+= OnSoundSettingsChanged;
	}

	protected override void OnWake()
	{
		base.OnWake();

		// Each wake reloads the view from PlayerDataManager, which also restores data that
		// OnPlayerDataReloaded cleared while the menu was closed.
		SetPlayerData(PlayerDataManager.GetData());

		if(m_pBadgeNotification != null)
		{
			m_pBadgeNotification.SetCount(MessageDataManager.GetInstance().GetNotificationCount(), false);
		}

		// Passing the current state back through the setters refreshes icons and labels, and it
		// also re-sets both sound groups and fires the change event.
		SetMusicEnabled(ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Music));
		SetSFXEnabled(ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Sfx));
	}

	protected override void AfterWake()
	{
		base.AfterWake();
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	protected override void OnSleep()
	{
		base.OnSleep();
	}
	
	protected override float GetShowAnimDur()
	{
		return 0.15f;
	}

	protected override float GetHideAnimDur()
	{
		return 0.15f;
	}
	
	protected override EZAnimation.Interpolator GetShowAnimInterpolator()
	{
		return new EZAnimation.Interpolator(EZAnimation.quadraticOut);
	}

	protected override EZAnimation.Interpolator GetHideAnimInterpolator()
	{
		return new EZAnimation.Interpolator(EZAnimation.quadraticOut);
	}

	protected override void DoShowAnimation()
	{
		// We don't want the panel to be immediately visible.
		GetPanel().alpha = 0;

		// We want it to show a frame after!!
		Solmevio.Utils.Scheduler.Execute(_DoShowAnimation, null);
	}

	/// <summary>
	/// Runs one scheduled call after DoShowAnimation. It restores alpha and slides the menu from x
	/// = minus the background width to 0 (a width of 400 starts at -400), then calls OnShow.
	/// </summary>
	protected void _DoShowAnimation()
	{
		GetPanel().alpha = 1;

		Vector3 v3From = Vector3.zero, v3To;
		v3From.x = -m_background.width;
		v3To = Vector3.zero;
		AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.FromTo, v3From, v3To, GetShowAnimInterpolator(), GetShowAnimDur(), 0.0f, null, OnShow);
	}

	protected override void DoHideAnimation()
	{
		Vector3 v3To;
		v3To = Vector3.zero;
		// Slides the menu off to the left by the background width and calls OnHide when done.
		v3To.x = -m_background.width;
		AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, v3To, GetHideAnimInterpolator(), GetShowAnimDur(), 0.0f, null, OnHide);
	}

	protected override void OnClickShadow(GameObject go)
	{
		base.OnClickShadow(go);
		Close();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Matches the subscriptions in Start; without this, the static events would keep calling
		// handlers on a destroyed popup.
		TriggerManager.OnPlayerDataReloaded		-= OnPlayerDataReloaded;
		TriggerManager.OnSoundSettingsChanged	-= OnSoundSettingsChanged;
	}

	public	void OnClickPlayerProfiler()
	{
		OktAudioList.Play("click-positive1");

		CloseAndDoSomething(GotoProfile);
	}

	public	void OnClickHome()
	{
		OktAudioList.Play("click-positive1");

		BringToHome();
	}
	
	public	void OnClickSettings()
	{
		OktAudioList.Play("click-positive1");

		TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.Settings.ToString());
		UIWindowManager.OpenWindow<SettingsWindow>();
		Close();
	}

	public	void OnClickRanking()
	{
		OktAudioList.Play("click-positive1");
		TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.Ranking.ToString());
		// The ranking window opens only after the close finishes, through the callback given to
		// CloseAndDoSomething.
		CloseAndDoSomething(() => { UIWindowManager.OpenWindow<RankingWindow>(); });
	}

	private void OnConfirm()
	{
		UIWindowManager.OpenWindow<SettingsWindow>();
		Close();
	}

	public	void OnClickGift()
	{
		OktAudioList.Play("click-positive1");
		
		if(OktDirect.Facebook.IsLogged() == true)
		{
			CloseAndDoSomething(() => { UIWindowManager.OpenWindow<GiftWindow>(); });
		}
		else
		{
			// Without a Facebook login a message popup is shown instead; its cancel-labelled
			// button runs OnConfirm, which opens settings and closes this menu.
			GenericPopup pPopup = GenericPopup.Spawn();
			if(pPopup != null)
			{
				pPopup.SetTitle(Solmevio.Localization.Lokaki.GetText(160));
				pPopup.SetDescription(Solmevio.Localization.Lokaki.GetText(253));

				pPopup.SetLabelConfirm(Solmevio.Localization.Lokaki.GetText(162), null);
				pPopup.SetLabelCancel(Solmevio.Localization.Lokaki.GetText(161), OnConfirm);
				pPopup.Open();
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////
	///	DRAG EVENTS																///
	///////////////////////////////////////////////////////////////////////////
	public void OnDragBackground()
	{
		// Ignored during a show or hide tween or when closed, so dragging does not move the panel
		// while it animates.
		if(IsAnimating() == true)
			return;

		if(IsOpen() == false)
			return;

		if(UICamera.currentTouch != null)
		{
			Vector2 v2Pos = UICamera.currentTouch.totalDelta;

			// totalDelta is measured from the touch start. At x = -150 the menu closes; at x = -50
			// the panel sits at -50 and follows the finger; moves of less than 10 to the left, or
			// any move to the right, leave it in place.
			if(v2Pos.x < -(DRAG_CLOSE))
			{
				OnSlideToLeft();
			}
			else if(v2Pos.x < -(DRAG_START))
			{
				Transform tToMove = GetPanel().cachedTransform;
				Vector3 v3Pos = tToMove.localPosition;
				v3Pos.x = v2Pos.x;
				tToMove.localPosition = v3Pos;
			}
		}
	}

	public void OnReleaseBackground()
	{
		if(IsAnimating() == true)
			return;

		if(IsOpen() == false)
			return;

		if(UICamera.currentTouch != null)
		{
			Vector2 v2Pos = UICamera.currentTouch.totalDelta;

			// Releasing with less than DRAG_START of leftward travel (a tap, or x = -5) closes the
			// menu. A longer drag that did not reach DRAG_CLOSE (x = -60) slides the popup back to
			// 0 with no completion callback.
			if(v2Pos.x > -(DRAG_START))
			{
				Close();
			}
			else
			{
				AnimatePosition.Do(this.gameObject, EZAnimation.ANIM_MODE.To, Vector3.zero, GetShowAnimInterpolator(), GetShowAnimDur(), 0.0f, null, null);
			}
		}
	}
	///////////////////////////////////////////////////////////////////////////
	///	END DRAG EVENTS															///
	///////////////////////////////////////////////////////////////////////////

	///////////////////////////////////////////////////////////////////////////
	///	CLK																		///
	///////////////////////////////////////////////////////////////////////////
	public	void OnClickToggleMusic()
	{
		OktAudioList.Play("click-positive1");

		// The toggle reads the stored state from ClbSound, not the icon, so it follows settings
		// that were changed elsewhere.
		bool bMusic = ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Music);

		SetMusicEnabled(!bMusic);
	}
	public	void OnClickToggleSFX()
	{
		OktAudioList.Play("click-positive1");

		bool bSfx = ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Sfx);

		SetSFXEnabled(!bSfx);
	}
	///////////////////////////////////////////////////////////////////////////
	///	END CLK																	///
	///////////////////////////////////////////////////////////////////////////

	public	void BringToHome()
	{
		// If Home is already current the menu only closes. Otherwise Home opens after the close
		// and the window history is cleared.
		if(UIWindowManager.GetCurrentWindow() is HomeWindow)
		{
			Close();
		}
		else
		{
			CloseAndDoSomething(() => 
				{
					UIWindowManager.OpenWindow<HomeWindow>();
					UIWindowManager.ClearHistory();
				});
		}
	}

	public	void GotoProfile()
	{
		ProfileWindow	pProfile = UIWindowManager.GetWindow<ProfileWindow>(false);
		// The profile opens only when GetWindow returns a window.
		if(pProfile != null)
		{
			pProfile.Open(PlayerDataManager.GetData());
		}
	}

	public	void OnSlideToLeft()
	{
		Close();
	}

	public	void SetPlayerData(PlayerData pPlayerData)
	{
		if(m_pPlayerDataView != null)
		{
			m_pPlayerDataView.SetData(pPlayerData);
		}

		// A null player still reaches the view above, but the bar and the level label keep their
		// previous values.
		if(pPlayerData != null)
		{
			if(m_barExperience != null)
			{
				// The bar shows experience over the next level's requirement: level 4 with 300
				// experience, where level 5 needs 600, gives 0.5. At max level the bar is full.
				if(pPlayerData.GetLevel() < ExperienceSystem.GetMaxLevel())
				{
					LevelData levelData = ExperienceSystem.GetLevelData(pPlayerData.GetLevel()+1);
					m_barExperience.value = (float)pPlayerData.GetExperience()/(float)levelData.GetExperience();
				}
				else
				{
					m_barExperience.value = 1f;
				}
			}

			if(m_labelLevel != null)
			{
				// Localized text 157 is a template whose <Level> token is replaced with the level
				// number.
				m_labelLevel.text = Solmevio.Localization.Lokaki.GetText(157).Replace("<Level>", pPlayerData.GetLevel().ToString());
			}
		}
	}

	private void OnPlayerDataReloaded(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		// When the menu is closed the view is only cleared, and OnWake loads fresh data on the
		// next open.
		if(IsOpen() == true)
		{
			ForceReloadPlayer();
		}
		else
		{
			SetPlayerData(null);
		}
	}

	protected void ForceReloadPlayer()
	{
		// The view is cleared with null before the current data is set.
		SetPlayerData(null);
		SetPlayerData(PlayerDataManager.GetData());
	}

	private void SetMusicEnabled(bool bEnabled)
	{
		if(m_spriteMusic != null)
		{
			if(!bEnabled)
			{
				m_spriteMusic.spriteName	= "Sprite_IconMusicDown";

				m_labelMusicStatus.text		= Solmevio.Localization.Lokaki.GetText(136);
			}
			else
			{
				m_spriteMusic.spriteName	= "Sprite_IconMusic";

				m_labelMusicStatus.text		= Solmevio.Localization.Lokaki.GetText(135);
			}
		}

		// ClbSound is updated before the event fires, so the equality check in
		// OnSoundSettingsChanged can skip a group that already has the requested state.
		ClbSound.SetSoundGroupEnabled(SOUND_GROUP.Music, bEnabled);
		TriggerManager.GetInstance().TriggerOnSoundSettingsChanged(SOUND_GROUP.Music, bEnabled);
	}
	private void SetSFXEnabled(bool bEnabled)
	{
		if(m_spriteSFX != null)
		{
			if(!bEnabled)
			{
				m_spriteSFX.spriteName		= "Sprite_IconFXDown";
				
				m_labelSFXStatus.text		= Solmevio.Localization.Lokaki.GetText(136);
			}
			else
			{
				m_spriteSFX.spriteName		= "Sprite_IconFX";
				
				m_labelSFXStatus.text		= Solmevio.Localization.Lokaki.GetText(135);
			}
		}
		
		ClbSound.SetSoundGroupEnabled(SOUND_GROUP.Sfx, bEnabled);
		TriggerManager.GetInstance().TriggerOnSoundSettingsChanged(SOUND_GROUP.Sfx, bEnabled);
	}

	private void OnSoundSettingsChanged(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		// Expects parameters as (SOUND_GROUP, bool) and ignores any other shape. Only a group
		// whose stored state differs from the event is re-applied through its setter.
		if(parameters != null && parameters.Length > 1 && parameters[0] is SOUND_GROUP && parameters[1] is bool)
		{
			SOUND_GROUP soundGroup = (SOUND_GROUP)(int)parameters[0];
			bool bEnabled = (bool)parameters[1];

			if(soundGroup == SOUND_GROUP.Music)
			{
				bool bMusic = ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Music);
				if(bMusic != bEnabled)
				{
					SetMusicEnabled(bEnabled);
				}
			}
			else if(soundGroup == SOUND_GROUP.Sfx)
			{
				bool bSfx = ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Sfx);
				if(bSfx != bEnabled)
				{
					SetSFXEnabled(bEnabled);
				}
			}
		}
	}
}
