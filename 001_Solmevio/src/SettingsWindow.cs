/*
 * Runs the settings screen. On wake it sets the music, sfx and push-notification sliders to 0 or 1
 * from the stored sound groups and the SettingsPN preference, sets up the Game Center and sharing
 * controls, and shows the version and language text. Slider drags and releases go through
 * ToggleSlider, which treats values above 0.5 as on, and then through OnChangeSlider, which writes
 * the sound group or preference and raises a sound-settings event. The window also listens to
 * sound-settings changes through OnSoundSettingsChanged, so its sliders follow changes made
 * elsewhere. The subscription made in OnWake is removed in OnDestroy. Game Center sign-in and
 * sign-out go through ToggleGameCenter, and both response callbacks refresh the controls with
 * CheckGameCenter before showing a result popup.
 */
using UnityEngine;
using Solmevio.Patterns;
using System;
using Solmevio.Localization;
using Solmevio.Utils;
using Solmevio.Audio;
using Solmevio.AdSystem.Config;
using UnityPrefs = Solmevio.Utils.UnityPrefs;

public class SettingsWindow : UIWindow 
{
    #region Window overrides

    /// <summary>
    /// PlayerPrefs key shared by the push button and the push slider. Reads default to true, so
    /// push shows as on when nothing has been stored yet.
    /// </summary>
    private const string SETTING_PUSH_KEY = "SettingsPN";

    protected const string FB_OBJECT_ID_INVITE = "YOUR_FB_OBJECT_ID";

    [SerializeField]
    private UIScrollView m_scrollContent;

    [SerializeField]
    private UIOktButton m_buttonMusicToggle;

    [SerializeField]
    private UIOktButton m_buttonSfxToggle;

    [SerializeField]
    private UIOktButton m_buttonSharing;

    [SerializeField]
    private UIOktButton m_buttonFacebook;

    [SerializeField]
    private UIOktButton m_buttonGameCenter;

    [SerializeField]
    private UILabel m_labelGameCenter;

    [SerializeField]
    private UILabel m_labelVersionInfo;

    [SerializeField]
    private UILabel m_labelLanguage;

    [SerializeField]
    protected UISlider m_sliderMusic;

    [SerializeField]
    protected UISlider m_sliderSfx;

    [SerializeField]
    protected UISlider m_sliderPush;

    [SerializeField]
    protected UIWidget m_pGameCenter;

    [SerializeField]
    protected UITexture m_pSpriteGameCenterAchievementsButton;

    [SerializeField]
    protected UIOktButton m_buttonGameCenterAchievements;

    /// Awake
    protected void Awake()
    {
        // legacy handling
        // remove facebook toggles until we're back online, i.e. until we have native working
        m_buttonFacebook = null;

        // Resetting here puts the scroll content back at its start position when the window object
        // awakes.
        if (m_scrollContent != null)
        {
            // reset position
            m_scrollContent.ResetPosition();
        }
    }

    /// Wake
    protected override void OnWake() 
    {
        // The subscription added next is removed only in OnDestroy. The sliders are then placed
        // without animation at exactly 0 or 1.
        base.OnWake();

        // re-init when sound settings are changed
        TriggerManager.OnSoundSettingsChanged += OnSoundSettingsChanged;

        // sfx / music toggle
        ToggleSlider(m_sliderMusic, ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Music) ? 1.0f : 0.0f, true);
        ToggleSlider(m_sliderSfx, ClbSound.IsSoundGroupEnabled(SOUND_GROUP.Sfx) ? 1.0f : 0.0f, true);

        // push notification toggle
        ToggleSlider(m_sliderPush, UnityPrefs.PlayerPrefsX.GetBool(SETTING_PUSH_KEY, true) ? 1.0f : 0.0f, true);

        // test things
        CheckOnline();
        // CheckOnline and CheckGameCenter both set enabled states on Game Center controls.
        // CheckGameCenter runs second and also sets the sign-in or sign-out text.
        CheckGameCenter();

        // settings
        SetVersionInfo(Defs.GAME_VERSION_NUMBER + "." + Defs.VERSION_NAME);

        // Refreshed on every wake from the language Lokaki is currently using.
        UpdateLanguageText();
    }

    private void OnDestroy()
    {
        base.OnDestroy();
        // just unsub it for now..
        TriggerManager.OnSoundSettingsChanged -= OnSoundSettingsChanged;
    }

    //these will be called after intro animation finished
    protected override void AfterWake() 
    {
        base.AfterWake();
    }

    /// On click share CO-NP
	public void OnClickShareCPNP()
    {
        // Sends a Facebook app invite with the configured app link and reports the invite to
        // TriggerManager at once, without waiting for any result.
        OktDirect.Facebook.AppInvite(GameManager.GetSettings().GetFBAppLink());
        TriggerManager.GetInstance().TriggerOnFacebookFriendInvited();
    }

    //On click toggle sfx
    public void OnClickToggleSfx(UIOktButton pBtn)
    {
        // The new state is the inverse of the current style: a button styled ButtonSettingsOn
        // turns sound off, and any other style turns it on.
        bool bEnabled = !(pBtn.GetStyleName() == "ButtonSettingsOn");
        // The group is changed before the click sound is played. The tracked-button event names
        // the new state, SFX_ON or SFX_OFF.
        ClbSound.SetSoundGroupEnabled(SOUND_GROUP.Sfx, bEnabled);
        Solmevio.Audio.OktAudioList.Play("click-positive1");
        ToggleButton(pBtn, bEnabled);
        if(bEnabled)
            TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.SFX_ON.ToString());
        else
            TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.SFX_OFF.ToString());
    }
    //On click toggle music
    public void OnClickToggleMusic(UIOktButton pBtn)
    {
        // Same flow as the sfx toggle, applied to the music group.
        bool bEnabled = !(pBtn.GetStyleName() == "ButtonSettingsOn");
        ClbSound.SetSoundGroupEnabled(SOUND_GROUP.Music, bEnabled);
        Solmevio.Audio.OktAudioList.Play("click-positive1");
        ToggleButton(pBtn, bEnabled);
        if (bEnabled)
            TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.MUSIC_ON.ToString());
        else
            TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.MUSIC_OFF.ToString());
    }

    //On click toggle push notification
    public void OnClickTogglePushNotification(UIOktButton pBtn)
    {
        // Unlike the sound toggles, this plays no click sound. It stores the new state under the
        // same key the push slider writes.
        bool bEnabled = !(pBtn.GetStyleName() == "ButtonSettingsOn");
        ToggleButton(pBtn, bEnabled);
        UnityPrefs.PlayerPrefsX.SetBool(SETTING_PUSH_KEY, bEnabled);

        if (bEnabled)
            TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.PUSH_ON.ToString());
        else
            TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.PUSH_OFF.ToString());
    }

    //On click toggle FB name
    public void OnClickToggleFbName(UIOktButton pBtn)
    {
        // Only restyles the button; no setting is stored for the Facebook name or picture toggles.
        ToggleButton(pBtn, !(pBtn.GetStyleName() == "ButtonSettingsOn"));
    }

    //On click toggle FB image
    public void OnClickToggleFbPicture(UIOktButton pBtn)
    {
        ToggleButton(pBtn, !(pBtn.GetStyleName() == "ButtonSettingsOn"));
    }

    /// <summary>
    /// Keeps style and label text id in step: ButtonSettingsOn goes with id 135 and
    /// ButtonSettingsOff with id 136. The click handlers read the style name back, so the style is
    /// the button's only record of its state.
    /// </summary>
    private void ToggleButton(UIOktButton pBtn, bool bEnable)
    {
        if (pBtn != null)
        {
            if (bEnable)
            {
                pBtn.SetStyle("ButtonSettingsOn");
                pBtn.m_pTextLabel.LokakiID = 135;
            }
            else
            {
                pBtn.SetStyle("ButtonSettingsOff");
                pBtn.m_pTextLabel.LokakiID = 136;
            }
        }
    }

    public void OnClickConnectGameCenter()
    {
        // When offline, an error popup with an empty cancel label is shown and Game Center is not
        // touched.
        if (!GameManager.GetInstance().IsOnline())
        {
            GenericPopup pPopup = GenericPopup.Spawn();
            if (pPopup != null)
            {
                pPopup.SetTitle(Lokaki.GetText("lblErrorTitle"));
                pPopup.SetDescription(Lokaki.GetText("lblNoInternet"));
                pPopup.SetLabelConfirm(Lokaki.GetText("lblOk"));
                pPopup.SetLabelCancel(string.Empty);
                pPopup.Open();
            }
            return;
        }
        ToggleGameCenter();
    }

    public void OnClickGameCenter()
    {
        // Achievements open only for an existing, authenticated Game Center; otherwise the click
        // does nothing.
        if (OktDirect.GameCenter != null && OktDirect.GameCenter.IsAuthenticated())
        {
            OktDirect.GameCenter.ShowAchievements();
        }
    }

    /// on drag slider
    public void OnDragSlider(UIProgressBar pBar)
    {
        // While dragging, bUpdateValue is false, so the bar keeps the finger's value. The label
        // and the setting still switch as soon as the value crosses 0.5.
        bool slided = ToggleSlider(pBar, pBar.Value, false);
        OnChangeSlider(pBar, slided);
    }

    /// on release on slider
    public void OnReleaseSlider(UIProgressBar pBar)
    {
        // On release the bar is animated over 0.1 seconds to 0 or 1. For example, 0.7 settles at 1
        // and 0.4 settles at 0.
        bool slided = ToggleSlider(pBar, pBar.Value, true, true);
        OnChangeSlider(pBar, slided);
    }

    protected void OnChangeSlider(UIProgressBar pBar, bool bEnabled)
    {
        // Ignored while the window is animating, so slider moves during that time change neither
        // sound nor preferences.
        if (IsAnimating()) return;
        if (pBar == m_sliderMusic)
        {
            // toggle music
            ClbSound.SetSoundGroupEnabled(SOUND_GROUP.Music, bEnabled);
            // Music and sfx changes are broadcast through TriggerManager, while a push change is
            // only stored.
            TriggerManager.GetInstance().TriggerOnSoundSettingsChanged(SOUND_GROUP.Music, bEnabled);
        }
        else if (pBar == m_sliderSfx)
        {
            // toggle sfx
            ClbSound.SetSoundGroupEnabled(SOUND_GROUP.Sfx, bEnabled);
            TriggerManager.GetInstance().TriggerOnSoundSettingsChanged(SOUND_GROUP.Sfx, bEnabled);
        }
        else if (pBar == m_sliderPush)
        {
            UnityPrefs.PlayerPrefsX.SetBool(SETTING_PUSH_KEY, bEnabled);
        }
    }

    /// change language
    public void OnClickChangeLanguage()
    {
        Solmevio.Audio.OktAudioList.Play("click-positive1");

        UIPopupManager.OpenPopup<SelectLanguagePopup>();
    }

    public void OnClickCredits() 
    {
        Solmevio.Audio.OktAudioList.Play("click-positive1");

        UIPopupManager.OpenPopup<CreditsPopup>();
    }

    public void SetVersionInfo(string sVersion)
    {
        if (m_labelVersionInfo != null)
        {
            m_labelVersionInfo.text = sVersion;
        }
    }
    #endregion


    #region Slider handling 

    /// toggle slider
    protected bool ToggleSlider(UIProgressBar pBar, float fValue, bool bUpdateValue, bool bAnimate = false)
    {
        // Only values strictly above 0.5 count as on: 0.5 is off and 0.51 is on.
        bool bEnabled = (fValue > 0.5f);
        // The label comes from a child UILabel, or else from a UIOktButton on the same object.
        // Without either, only the value is handled.
        UILabel pLabel = pBar.GetComponentInChildren<UILabel>();
        if (pLabel == null)
        {
            UIOktButton pButton = pBar.GetComponent<UIOktButton>();
            if(pButton != null)
            {
                pLabel = pButton.m_pTextLabel;
            }
        }
        if (pLabel != null)
        {
            string sTxt = null;
            if (bEnabled)
            {
                sTxt = Lokaki.GetText("lblOn");
            }
            else
            {
                sTxt = Lokaki.GetText("lblOff");
            }
            // The text and the click sound change only when the text actually differs, so repeated
            // drag events on one side stay silent. The sound is skipped while the window animates
            // and is run through Scheduler.Execute.
            if (sTxt != pLabel.text)
            {
                pLabel.text = sTxt;
                if (IsAnimating() == false) Solmevio.Utils.Scheduler.Execute(delegate() { OktAudioList.Play("click-positive1"); });
            }
        }
        // With bUpdateValue false the bar value is left alone, and only the computed state is
        // returned.
        if (bUpdateValue)
        {
            float fTargetValue = bEnabled ? 1.0f : 0.0f;
            if (bAnimate)
            {
                AnimateFloatValue.Do(pBar, EZAnimation.ANIM_MODE.To, fTargetValue, new EZAnimation.Interpolator(EZAnimation.linear), 0.1f);
            }
            else
            {
                pBar.Value = fTargetValue;
            }
        }
        return bEnabled;
    }

    #endregion


    #region Facebook & GameCenter hooking

    /// check
    private void CheckOnline()
    {
        Solmevio.Social.GameCenter.OktSocialGameCenter pGameCenter = OktDirect.GameCenter;

        // The Game Center button is enabled whenever a Game Center object exists, signed in or
        // not. Sharing needs a Facebook login.
        m_buttonGameCenter.isEnabled = (pGameCenter != null);
        m_buttonSharing.isEnabled = OktDirect.Facebook.IsLogged();
    }

    /// check game center
    private void CheckGameCenter()
    {
        // init
        bool bAvailable = false;

        // game center
        Solmevio.Social.GameCenter.OktSocialGameCenter pGameCenter = OktDirect.GameCenter;
        if (pGameCenter != null)
        {
            // init
            bAvailable = true;

            // Sign-out text needs both authentication and an online connection, so a signed-in
            // player who is offline sees the sign-in text.
            if (pGameCenter.IsAuthenticated() && GameManager.GetInstance().IsOnline())
            {
                m_buttonGameCenter.text = Lokaki.GetText("lblMenuGamecenterSignout");
            }
            else
            {
                m_buttonGameCenter.text = Lokaki.GetText("lblMenuGamecenterSignin");
            }
        }
        // The whole Game Center group is hidden when no Game Center object exists.
        if (m_pGameCenter != null) m_pGameCenter.gameObject.SetActive(bAvailable);

        if (bAvailable)
        {
            if (m_labelGameCenter != null)
            {
                m_labelGameCenter.text = GetGameCenterName();
            }
            // The achievements texture is loaded only when none is set yet.
            if (m_pSpriteGameCenterAchievementsButton != null && m_pSpriteGameCenterAchievementsButton.mainTexture == null)
            {
                Texture2D pTexture = GetGameCenterTexture();
                m_pSpriteGameCenterAchievementsButton.mainTexture = pTexture;
            }
        }

        if (m_buttonGameCenterAchievements != null)
        {
            // The achievements button is enabled only for an authenticated Game Center.
            if (OktDirect.GameCenter == null || !OktDirect.GameCenter.IsAuthenticated())
            {
                m_buttonGameCenterAchievements.isEnabled = false;
            }
            else
            {
                m_buttonGameCenterAchievements.isEnabled = true;
            }
        }
    }

    /// On facebook friend sync request
    private void OnFacebookFriendSyncRequest(GameDataSynchronizationManager.GameDataSynchronizationResponse pResponse)
    {
        // Only closes the loading indicator; the response is not inspected.
        Loading.CloseLoading();
    }

    /// on fb
    /// @call
    private void OnFacebookSyncRequest(GameDataSynchronizationManager.GameDataSynchronizationResponse pResponse)
    {
        // Only successful responses are handled; for others nothing here runs, including closing
        // the loading indicator.
        if (pResponse.m_bSuccess)
        {
            // A LocalDataUpdated message closes loading and restarts the game. Any other success
            // message starts a friend sync, and loading closes right away without waiting for that
            // sync.
            if (pResponse.m_sMessage == WS_MESSAGES.LocalDataUpdated.ToString())
            {
                // close loading                
                Loading.CloseLoading();
                //restart game
                GameManager.GetInstance().Restart();
            }
            else
            {
                // Request friend sync because we are online now
                PlayerDataManager.GetInstance().GetDataSyncManager().SyncFBFriends(OnFacebookFriendSyncRequest);
                // close loading
                Loading.CloseLoading();
            }
        }
    }

    /// on sound settings changed
    private void OnSoundSettingsChanged(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        // The parameters must be a SOUND_GROUP followed by a bool; anything else is ignored.
        if (parameters != null
            && parameters.Length > 1
            && (parameters[0] is SOUND_GROUP)
            && (parameters[1] is bool)
            )
        {
            SOUND_GROUP pType = (SOUND_GROUP)parameters[0];
            bool bEnabled = (bool)parameters[1];

            if(pType == SOUND_GROUP.Music)
            {
                // Here any value above 0 counts as on, while ToggleSlider uses 0.5. For example, a
                // music bar at 0.3 counts as on here, so a disabled event snaps it to 0, while an
                // enabled event leaves it at 0.3.
                bool bSlided = (m_sliderMusic.value) > 0.0f;
                if (bSlided != bEnabled)
                {
                    // Only a mismatch moves the bar, to exactly 0 or 1 without animation.
                    ToggleSlider(m_sliderMusic, bEnabled?1.0f:0.0f, true);
                }
            }
            else if (pType == SOUND_GROUP.Sfx)
            {
                bool bSlided = (m_sliderSfx.value) > 0.0f;
                if (bSlided != bEnabled)
                {
                    ToggleSlider(m_sliderSfx, bEnabled?1.0f:0.0f, true);
                }
            }
        }
    }
    public void UpdateLanguageText() 
    {
        if (m_labelLanguage != null)
        {
            // Shows the localized name of the language Lokaki currently uses.
            string sLanguage = Lokaki.GetEnumLokakiText(Lokaki.GetUsingLanguage());

            m_labelLanguage.text = sLanguage;
        }

    }


    /// Toggle game center
    protected void ToggleGameCenter()
    {
        Solmevio.Social.GameCenter.OktSocialGameCenter GameCenter = OktDirect.GameCenter;
        if (GameCenter != null)
        {
            // When not signed in, a loading indicator is shown, and the LogIn callback
            // OnResponseGameCenterLogin closes it. When signed in, sign-out happens only after the
            // player confirms a popup titled with the Game Center name.
            if (!GameCenter.IsAuthenticated())
            {
                Loading.ShowLoading();
                GameCenter.LogIn(OnResponseGameCenterLogin);
            }
            else
            {
                string sName = GetGameCenterName();
                string sTitle = sName;
                // <Name> in the localized text is replaced with the Game Center label.
                string sMessage = Lokaki.GetText("lblSureGameCenterSignOut").Replace("<Name>", sName);
                GenericPopup.SpawnYesCancel(sTitle, sMessage, null, null,
                    delegate
                    {
                        GameCenter.LogOut(OnResponseGameCenterLogout);
                    }, null);
            }
        }
    }

    /// on logged / not logged in with game center
    protected void OnResponseGameCenterLogin(string sError)
    {
        Loading.CloseLoading();
        // The controls are refreshed before the popup so they reflect the new login state.
        CheckGameCenter();
        string sTitle;
        string sMessage;
        // A null or empty error counts as success. Both messages have <Name> and <Error> replaced,
        // and on success sError is null or empty, so any <Error> token is removed.
        if (string.IsNullOrEmpty(sError))
        {
            TriggerManager.GetInstance().TriggerOnGameCenterLogin("SettingsWindow");
            sTitle = GetGameCenterName();
            sMessage = Lokaki.GetText("lblGameCenterLogInSuccess");
        }
        else
        {
            sTitle = Lokaki.GetText("lblError");
            sMessage = Lokaki.GetText("lblGameCenterLogInFail");
        }
        sMessage = sMessage.Replace("<Name>", GetGameCenterName());
        sMessage = sMessage.Replace("<Error>", sError);
        GenericPopup.SpawnConfirm(sTitle, sMessage);
    }

    /// on logged out / not logged out from game center
    protected void OnResponseGameCenterLogout(string sError)
    {
        // Mirrors the login response but closes no loading indicator, since sign-out does not show
        // one.
        CheckGameCenter();
        string sTitle;
        string sMessage;
        if (string.IsNullOrEmpty(sError))
        {
            sTitle = GetGameCenterName();
            sMessage = Lokaki.GetText("lblGameCenterLogOutSuccess");
        }
        else
        {
            sTitle = Lokaki.GetText("lblError");
            sMessage = Lokaki.GetText("lblGameCenterLogOutFail");
        }
        sMessage = sMessage.Replace("<Name>", GetGameCenterName());
        sMessage = sMessage.Replace("<Error>", sError);
        GenericPopup.SpawnConfirm(sTitle, sMessage);
    }

    /// game center name
    protected string GetGameCenterName()
    {
        // Returns the localized Game Center label, not a player name.
        string sName = null;
        sName = Lokaki.GetText("lblGameCenter");
        return sName;
    }

    /// game center texture
    protected Texture2D GetGameCenterTexture()
    {
        Texture2D gameCenterTexture = null;
        // Loaded by Resources folder path; Resources.Load returns null when the asset isn't found.
        gameCenterTexture = UnityEngine.Resources.Load<Texture2D>("SocialGameCenter/games_controller_white");
        return gameCenterTexture;
    }

    #region Debugging
    /// <summary>
    /// The Conditional attribute drops every call to this method from builds without the DEBUG
    /// symbol; the body is empty in any case.
    /// </summary>
    [System.Diagnostics.Conditional("DEBUG")]
    private void Log(string sMsg)
    {
    }
    #endregion


    #endregion
}
