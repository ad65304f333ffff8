/*
 * Drives the top bar: a player data view, a notification badge and a row of access buttons that
 * open windows. OnWake registers trigger and pause handlers and creates timers; OnClose removes
 * those same handlers. Each frame, Update polls the timers. It checks energy refill about once per
 * second, refreshes messages and multiplayer data at the configured interval, and otherwise
 * updates the badge about once per second. Access buttons are tied to windows by name. A window
 * waking disables its matching button and may fade the player view, while a button click parses
 * its own name to track the click and open the named window.
 */
using UnityEngine;
using Solmevio.Trigger;

public class HeaderFrame : UIFrame 
{
    [SerializeField]
    protected PlayerDataView m_pPlayerDataView;

    [SerializeField]
    protected UIBadge m_pBadgeNotification;

    [SerializeField]
    protected GameObject m_pAccessButtons;

    [SerializeField]
    protected UIGrid m_gridAccessButtons;

    /// <summary>
    /// Window class names for which the player view fades out. They are compared with
    /// GetType().Name by exact equality.
    /// </summary>
    [SerializeField]
    protected string[] m_vHidePlayerWindows;

    /// <summary>
    /// Filled by UpdateAccessButtons from every UIButton under m_pAccessButtons, inactive ones
    /// included.
    /// </summary>
    protected UIButton[] m_vAccessButtons;

    protected ClbTimingChecker m_pTimerCheckEnergy;
    protected ClbTimingChecker m_pTimerUpdateMessage;
    protected ClbTimingChecker m_pTimerCheckMessage;


    private bool m_bCanRefresh = true;
    // === UNITY FUNCTION ======================================================
    protected void Start()
    {
        // Buttons are collected and focused on the current window first, then the grid's cell
        // width is spread over the screen.
        UpdateAccessButtons();
        UpdateAccessButtonsLayout();
    }

    protected void Update()
    {
        if (m_pTimerCheckEnergy != null && m_pTimerCheckEnergy.MayEndFrame())
        {
            PlayerDataManager.GetInstance().CheckEnergyRefill();
        }

        // Because of the else, on a frame where the message refresh fires the badge check is
        // skipped until a later frame.
        if (m_pTimerUpdateMessage != null && m_pTimerUpdateMessage.MayEndFrame())
        {
            RefreshData();
        }
        else if (m_pTimerCheckMessage != null && m_pTimerCheckMessage.MayEndFrame())
        {
            UpdateBadge();
        }
    }

    // === UIWINDOW HANDLER ====================================================
    protected override void OnWake()
    {
        base.OnWake();

        // OnClose removes each of these three registrations again. A second OnWake without a close
        // in between would register the handlers twice.
        OktTriggerManager.AddEvent(TriggerManager.EVENT.OnPanelOnWake.ToString(), OnPanelOnWake);
        TriggerManager.OnPlayerDataReloaded += OnPlayerDataReloaded;
        TriggerManager.OnApplicationPause += OnTriggerApplicationPause;

        //Init player button
        if (m_pPlayerDataView != null)
        {
            m_pPlayerDataView.SetData(PlayerDataManager.GetData());

            // The energy timer exists only when there is a player view; otherwise it is set to
            // null so Update skips the energy check.
            m_pTimerCheckEnergy = new ClbTimingChecker(30);
            m_pTimerCheckEnergy.SetDelayRate(1f); //Once per second
        }
        else
        {
            m_pTimerCheckEnergy = null;
        }

        //Init badge notification
        if (m_pBadgeNotification != null)
        {
            m_pBadgeNotification.SetCount(0, false);
        }
        // Refreshing once immediately fills the badge and the multiplayer data without waiting for
        // the first timer.
        RefreshData();
        m_pTimerCheckMessage = new ClbTimingChecker(30);
        m_pTimerCheckMessage.SetDelayRate(1f); //Once per second
        
        float fNotificationUpdateInterval = GameManager.GetSettings().GetNotificationUpdateInterval();
        // An interval below 1 means this method creates no periodic refresh timer, and only the
        // immediate refresh and the one on resume run.
        if (fNotificationUpdateInterval >= 1f)
        {
            m_pTimerUpdateMessage = new ClbTimingChecker(30);
            m_pTimerUpdateMessage.SetDelayRate(fNotificationUpdateInterval); //Once per fNotificationUpdateInterval
        }
    }


    protected override void OnClose()
    {
        base.OnClose();
        OktTriggerManager.RemoveEvent(this);
        TriggerManager.OnPlayerDataReloaded -= OnPlayerDataReloaded;
        TriggerManager.OnApplicationPause -= OnTriggerApplicationPause;
    }

    // === EVENTS ==============================================================
    public void OnClickMoreEnergy()
    {
        OktAudioList.Play("click-positive2");
        ShopWindow pShop = UIWindowManager.GetWindow<ShopWindow>();
        if (pShop != null)
        {
            pShop.Open(ITEM_TYPE.EnergyRefill);
        }

        // The click is tracked under the enum member's name after the shop has been asked to open.
        TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.MORE_ENERGY.ToString());
    }

    public void OnClickMoreCoin()
    {
        OktAudioList.Play("click-positive2");
        ShopWindow pShop = UIWindowManager.GetWindow<ShopWindow>();
        if (pShop != null)
        {
            pShop.Open(ITEM_TYPE.Coin);
        }

        TriggerManager.GetInstance().TriggerOnButtonClicked(this, TRACKED_BUTTONS.MORE_COIN.ToString());
    }

    public void OnClickSideMenu()
    {
        UIPopupManager.OpenPopup<SideMenuPopup>();
    }

    public void OnClickAccessButton(UIButton pButton)
    {
        OktAudioList.Play("click-positive2");
        SetFocusedButton(pButton);
    }

    private void OnPlayerDataReloaded(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        ForceReloadPlayer();
    }

    private void OnTriggerApplicationPause(TriggerManager.EVENT eEvent, params object[] parameters)
    {
        // The first parameter is the pause flag. Only the resume case (false) does anything: it
        // schedules a deferred RefreshData through the Scheduler and calls UpdateTimer on the
        // message timer.
        bool pauseStatus = (bool)parameters[0];
        if (pauseStatus)
        {

        }
        else
        {
            Solmevio.Utils.Scheduler.Execute(() =>
            {
                RefreshData();
            },4.0f);
            if (m_pTimerUpdateMessage != null)
            {
                m_pTimerUpdateMessage.UpdateTimer();
            }
        }
    }

    // === PROPERTIES ==========================================================
    protected void ForceReloadPlayer()
    {
        if (m_pPlayerDataView != null)
        {
            // Passing null first and then the current data makes the view reset before it loads
            // the reloaded player.
            m_pPlayerDataView.SetData(null);
            m_pPlayerDataView.SetData(PlayerDataManager.GetData());
        }
    }

    protected void UpdateBadge()
    {
        // The badge is updated only once the message manager reports IsDone, so a request still in
        // progress leaves the previous count showing.
        if (m_pBadgeNotification != null && MessageDataManager.GetInstance().IsDone())
        {
            m_pBadgeNotification.SetCount(MessageDataManager.GetInstance().GetNotificationCount(),true);
        }
    }

	public void RefreshData()
	{
		GameManager pGameManager = GameManager.GetInstance();
		if (pGameManager.IsOnline())
		{
			MessageDataManager.GetInstance().RequestList();

            // Only one multiplayer refresh at a time; the flag is set true again by OnRefreshData
            // when the refresh ends.
            if (m_bCanRefresh)
            {
                m_bCanRefresh = false;
                MultiplayerManager.GetInstance().RefreshData(OnRefreshData);
            }
		}
		else
		{
			// When offline, messages are cleared and a connection check is started instead of a
			// refresh.
			MessageDataManager.GetInstance().Clear();
			//We should try to re-connect here
		    GameWebService.GetInstance().CheckConnection();
		}
	}

    private void OnRefreshData()
    {
        m_bCanRefresh = true;
    }

    public void SetDetailsVisible(bool bVisible, bool bAnimate = false)
    {
        if(bAnimate)
        {
            // The animated path fades the widget's alpha to 1 or 0 over 0.2 linear time and leaves
            // the object active. The plain path instead switches the GameObject on or off.
            UIWidget widget = m_pPlayerDataView.GetComponent<UIWidget>();
            if(widget != null)
            {
                float duration = 0.2f;
                float alpha;
                if(bVisible)
                    alpha = 1f;
                else
                    alpha = 0;
                ClbFade.DoAlpha(
                    widget, 
                    EZAnimation.ANIM_MODE.To, 
                    alpha, 
                    new EZAnimation.Interpolator(EZAnimation.linear), 
                    duration, 
                    0f, 
                    null, 
                    null);
            }
        }
        else if (m_pPlayerDataView != null)
        {
            m_pPlayerDataView.gameObject.SetActive(bVisible);
        }
    }

    public void UpdateAccessButtons()
    {
        if (m_pAccessButtons == null)
        {
            return;
        }

        UIButton[] vButtons = m_pAccessButtons.GetComponentsInChildren<UIButton>(true);
        m_vAccessButtons = vButtons;

        SetFocusedButton(UIWindowManager.GetCurrentWindow());
    }

    public void UpdateAccessButtonsLayout()
    {
        if (m_gridAccessButtons == null)
        {
            return;
        }

        // Each cell gets an equal share of the screen width. Example: a width of 1080 with 5
        // children gives 216 per cell. With no children the float division yields infinity.
        Vector3 vScreenExtents = GetScreenExtents();
        float fScreenWidth = vScreenExtents.x;
        int iChildCount = m_gridAccessButtons.GetChildList().Count;
        float fCellWidth = fScreenWidth / (float)iChildCount;
        m_gridAccessButtons.cellWidth = fCellWidth;
    }

    protected void OnPanelOnWake(OktTriggerEvent pEvent)
    {
        // Parameter 0 of the wake event is the window that woke; a null or non-window parameter is
        // ignored.
        UIWindow pCurrentFrame = pEvent.GetParam<UIWindow>(0);
        if (pCurrentFrame != null)
        {
            SetFocusedButton(pCurrentFrame);
        }
    }

    public void SetFocusedButton(UIWindow pUIWindow)
    {
        //Ignore field
        if (pUIWindow == null)
        {
            return;
        }

        string sUIWindowType = pUIWindow.GetType().Name;
        if (m_vAccessButtons != null)
        {
            for (int i = 0; i < m_vAccessButtons.Length; i++)
            {
                UIButton pTargetButton = m_vAccessButtons[i];
                if (pTargetButton != null)
                {
                    // After both assignments, the button whose name contains the window's class
                    // name ends up disabled and every other button ends up enabled.
                    bool bFocused = false;
                    if (pTargetButton.name.Contains(sUIWindowType))
                    {
                        bFocused = false;
                    }
                    else
                    {
                        bFocused = true;
                    }

                    pTargetButton.isEnabled = !bFocused;
                    pTargetButton.isEnabled = bFocused;
                }
            }
        }

        if (m_pPlayerDataView != null && m_vHidePlayerWindows != null)
        {
            // The player view fades out when the window's class name exactly matches an entry, and
            // fades back in for any other window.
            bool bHide = false;
            for(int i = 0; i < m_vHidePlayerWindows.Length; i++)
            {
                if(sUIWindowType == m_vHidePlayerWindows[i])
                {
                    bHide = true;
                    break;
                }
            }

            if (bHide)
            {
                SetDetailsVisible(false, true);
            } 
            else
            {
                SetDetailsVisible(true, true);
            }
        }
        
    }

    public void SetFocusedButton(UIButton pUIButton)
    {
        //Ignore field
        if (pUIButton == null)
        {
            return;
        }

        //Protection: Still fragile!!!
        string sButtonName = pUIButton.name;

        // Example: a button named "03 - ShopWindow" becomes "ShopWindow". The click is tracked as
        // "Shop", and the window "ShopWindow" is opened. A name without a dash is kept whole,
        // because IndexOf returns -1. A name without "Window" makes the second Substring throw.
        sButtonName = sButtonName.Substring(sButtonName.IndexOf('-') + 1).Trim();

        string sTrackedButton = sButtonName.Substring(0, sButtonName.IndexOf("Window"));
        TriggerManager.GetInstance().TriggerOnButtonClicked(this, sTrackedButton);

        UIWindow pCurrentWindow = UIWindowManager.OpenWindow(sButtonName);

        // The profile window opened from the header always shows the current player's own data.
        if (pCurrentWindow is ProfileWindow)
        {
            ProfileWindow pProfileWindow = (ProfileWindow)pCurrentWindow;
            pProfileWindow.SetPlayerData(PlayerDataManager.GetData());
        }
    }
}
