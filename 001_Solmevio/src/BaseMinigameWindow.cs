/*
 * A base window for minigame screens that drives time and distance readouts, a timed pop-up
 * message, up to three action buttons and progress bars, a hint container and a pause overlay.
 * OnWake resets it to unpaused, hidden bars and a zero time, and then the Setup methods choose
 * which buttons, bars and hint each event shows. Pause is not stored in a field: it is read from
 * and written to the global Time.timeScale. Two fields carry state between calls.
 * m_pMessageCoroutine lets a new timed message stop the previous one, and m_vHidingWidgets lets a
 * fade-out finish by deactivating its widget only if nothing has shown it again in the meantime.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BaseMinigameWindow : UIWindow
{
    [Header("References")]
	[SerializeField]	protected GameObject					m_pTimeTexts;
	[SerializeField] protected GameObject                   m_pDistanceTexts;
	[SerializeField]	protected UILabel						m_labelTime;
	[SerializeField]	protected UILabel						m_labelDistance;
    [SerializeField] protected UILabel                      m_labelMessage;
    [SerializeField] protected UISprite                      m_spriteMessageBackground;

    [SerializeField]	protected UIProgressBar					m_pbrAction1;
	[SerializeField]	protected UIProgressBar					m_pbrAction2;
    [SerializeField]    protected UIProgressBar                 m_pbrAction3;

	[SerializeField]	protected UIOktButton					m_buttonAction1;
    [SerializeField]	protected UIOktButton                   m_buttonAction2;
	[SerializeField]	protected UIOktButton					m_buttonAction3;

    [Header("Hint")]
    [SerializeField]    protected UIWidget                      m_pContainerTapInfo = null;
    [SerializeField]    protected UIOktLabel                    m_labelHint = null;

    [Header("Pause")]
    [SerializeField]    protected GameObject                    m_pPausedContent = null;

    /// <summary>
    /// Set only by the timed SetMessageLabel, so that a later timed call can stop the running
    /// animation coroutine.
    /// </summary>
    private Coroutine m_pMessageCoroutine = null;
    /// <summary>
    /// Widgets whose fade-out is still running. The fade's completion callback deactivates a widget
    /// only while it is still in this set, and re-showing the widget removes it, which cancels the
    /// pending deactivation.
    /// </summary>
    private readonly HashSet<UIWidget> m_vHidingWidgets = new HashSet<UIWidget>();



	protected override void OnWake()
	{
		base.OnWake();
        // Time.timeScale is global, so a pause left over from an earlier window would otherwise
        // carry into this one.
        SetPaused(false);

        if (m_spriteMessageBackground != null)
        {
            // Starting at alpha 0 makes the first AnimateMessage see alpha below 1 and fade the
            // background in.
            m_spriteMessageBackground.alpha = 0.0f;
        }
        // The bars are hidden without a fade because the window is only now opening.
        ShowProgressBarActionInstant(false, false, false);
        SetTimeLabel(0.0f);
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
	

	public void SetTimeLabel(string sText)
	{
		if(m_labelTime != null)
		{
			m_labelTime.text = sText;
		}
	}

	public void SetTimeLabel(float fValue)
	{
		if(m_labelTime != null)
		{
			// The "0.00" format always shows two decimals: 3.14159 becomes "3.14" and 5 becomes
			// "5.00".
			m_labelTime.text = fValue.ToString("0.00");
		}
	}

	public void ShowTimeLabel(bool bShow)
	{
		// There is no null check here, so m_pTimeTexts must be assigned before this is called.
		m_pTimeTexts.SetActive(bShow);
	}

	public void SetDistanceLabel(string sText)
	{
		if(m_labelDistance != null)
		{
			m_labelDistance.text = sText;
		}
	}

	public void SetDistanceLabel(float fValue)
	{
		if(m_labelDistance != null)
		{
			m_labelDistance.text = fValue.ToString("0.00");
		}
	}

	public void ShowDistanceLabel(bool bShow)
	{
		m_pDistanceTexts.SetActive(bShow);
	}

    public void SetMessageLabel(string sText)
    {
        if (m_labelMessage != null)
        {
            // A null or empty text hides the label and its background together. If m_labelMessage
            // itself is null, the whole call does nothing.
            if (string.IsNullOrEmpty(sText))
            {
                m_labelMessage.gameObject.SetActive(false);
                if(m_spriteMessageBackground != null)
                {
                    m_spriteMessageBackground.gameObject.SetActive(false);                    
                }
            }
            else
            {
                m_labelMessage.gameObject.SetActive(true);
                m_labelMessage.text = sText;
                if (m_spriteMessageBackground != null)
                {
                    m_spriteMessageBackground.gameObject.SetActive(true);
                }
            }
        }
    }

    /// <summary>
    /// The label's active state is read before SetMessageLabel changes it, so the hide animation
    /// only runs when a visible message is being cleared. A new timed message or clear stops the
    /// previous message coroutine, though animations it already started keep running.
    /// </summary>
    public void SetMessageLabel(string sText, float fTotalDuration)
    {
        if (m_labelMessage != null)
        {
            bool bActive = m_labelMessage.gameObject.activeSelf;

            SetMessageLabel(sText);
            // The old coroutine is stopped if the message is visible now or was visible before.
            // When an already empty message is cleared again, the tracked coroutine is left alone,
            // so a background hide already in progress keeps running.
            if (m_pMessageCoroutine != null && (m_labelMessage.gameObject.activeSelf || bActive))
            {
                StopCoroutine(m_pMessageCoroutine);
                m_pMessageCoroutine = null;
            }
            if (m_labelMessage.gameObject.activeSelf)
            {
                m_pMessageCoroutine = StartCoroutine(AnimateMessage(fTotalDuration));
            }
            else if(bActive && m_spriteMessageBackground != null)
            {
                // The hide animation needs the background. Without it, the label has already been
                // deactivated by SetMessageLabel and no fade plays.
                m_pMessageCoroutine = StartCoroutine(AnimateMessageHide(fTotalDuration));
            }
        }
    }

	public UIProgressBar GetProgressBar1()
	{
		return m_pbrAction1;
	}

	public void SetProgressBar1Value(float fValue)
	{
		// No null check, so bar 1 must be assigned.
		m_pbrAction1.value = fValue;
	}

	public UIProgressBar GetProgressBar2()
	{
		return m_pbrAction2;
	}

	public void SetButton1Label(string sText)
	{
		if(m_buttonAction1 != null)
		{
			m_buttonAction1.text = sText;
		}
	}

	public void SetButton2Label(string sText)
	{
		if(m_buttonAction2 != null)
		{
			m_buttonAction2.text = sText;
		}
	}

	public void SetButton1Callback(EventDelegate.Callback pAction)
	{
		if(m_buttonAction1 != null)
		{
			// Clearing before adding means each call replaces the click handler instead of
			// stacking another one.
			m_buttonAction1.onClick.Clear();
			m_buttonAction1.onClick.Add(new EventDelegate(pAction));
		}
	}

	public void SetButton2Callback(EventDelegate.Callback pAction)
	{
		if(m_buttonAction2 != null)
		{
			m_buttonAction2.onClick.Clear();
			m_buttonAction2.onClick.Add(new EventDelegate(pAction));
		}
	}

	public void SetButton2PressReleaseCallback(EventDelegate.Callback pPressAction, EventDelegate.Callback pReleaseAction)
	{
		if(m_buttonAction2 != null)
		{
			// AddMissingComponent reuses an existing trigger, and the Clear calls make repeated
			// setup replace the press and release handlers rather than add to them.
			UIEventTrigger pPressRelease = NGUITools.AddMissingComponent<UIEventTrigger>(m_buttonAction2.gameObject);
			pPressRelease.onPress.Clear();
			pPressRelease.onPress.Add(new EventDelegate(pPressAction));
			pPressRelease.onRelease.Clear();
			pPressRelease.onRelease.Add(new EventDelegate(pReleaseAction));
		}
	}
    
    public void SetButton3PressReleaseCallback(EventDelegate.Callback pPressAction, EventDelegate.Callback pReleaseAction)
    {
        if (m_buttonAction3 != null)
        {
            UIEventTrigger pPressRelease = NGUITools.AddMissingComponent<UIEventTrigger>(m_buttonAction3.gameObject);
            pPressRelease.onPress.Clear();
            pPressRelease.onPress.Add(new EventDelegate(pPressAction));
            pPressRelease.onRelease.Clear();
            pPressRelease.onRelease.Add(new EventDelegate(pReleaseAction));
        }
    }

	public void ShowButtonAction(bool bButton1, bool bButton2, bool bButton3 = false)
	{
		if(m_buttonAction1 != null)
		{
			m_buttonAction1.gameObject.SetActive(bButton1);
		}
		if(m_buttonAction2 != null)
		{
			m_buttonAction2.gameObject.SetActive(bButton2);
		}
		if(m_buttonAction3 != null)
		{
			m_buttonAction3.gameObject.SetActive(bButton3);
		}
	}

    public void OnClickTogglePause()
    {
        OktAudioList.Play("click-positive1", 0.0f);
        // The back input calls ToggleGamePause directly, without this click sound.
        ToggleGamePause();
    }

	public void ShowProgressBarActionInstant(bool bBar1, bool bBar2, bool bBar3 = false)
	{
		// Sets the active state at once with no fade and leaves m_vHidingWidgets untouched.
		if(m_pbrAction1 != null)
		{
			m_pbrAction1.gameObject.SetActive(bBar1);
		}
		if(m_pbrAction2 != null)
		{
			m_pbrAction2.gameObject.SetActive(bBar2);
		}
        if (m_pbrAction3 != null)
        {
            m_pbrAction3.gameObject.SetActive(bBar3);
        }
	}

	public void ShowProgressBarAction(bool bBar1, bool bBar2, bool bBar3 = false)
	{
        // Unity's bool test on an object treats a missing or destroyed bar as null. Null entries
        // are skipped by AnimateShowWidgets, and the three arrays are matched by index.
        UIWidget pWidget1 = m_pbrAction1 ? m_pbrAction1.GetComponent<UIWidget>() : null;
        UIWidget pWidget2 = m_pbrAction2 ? m_pbrAction2.GetComponent<UIWidget>() : null;
        UIWidget pWidget3 = m_pbrAction3 ? m_pbrAction3.GetComponent<UIWidget>() : null;
        AnimateShowWidgets(new UIWidget[] { pWidget1, pWidget2, pWidget3 }, new bool[] {bBar1, bBar2, bBar3 });
	}


    public void SetupRace()
    {
		ShowButtonAction(true, false, false);
		ShowProgressBarAction(false, false, false);
		// Text is fetched by numeric id, and any non-empty result fades the hint container in.
		SetLabelHint(Solmevio.Localization.Lokaki.GetText(574));
    }

	public void SetupHurdles()
	{
		ShowButtonAction(true, false, false);
		ShowProgressBarAction(false, false, false);
		SetLabelHint(Solmevio.Localization.Lokaki.GetText(575));
	}

	/// <summary>
	/// Javelin clears the hint of an earlier setup; its input states set their own.
	/// </summary>
	public void SetupJavelin()
	{
		// Javelin and Jump hide the time label, while Race and Hurdles leave it as it was.
		ShowTimeLabel(false);
		ShowButtonAction(false, false, false);
		ShowProgressBarAction(false, false, false);
		SetLabelHint(string.Empty);
	}

    public void SetupJump()
    {
        ShowTimeLabel(false);
        ShowButtonAction(false, false, false);
        ShowProgressBarAction(false, false, false);
		SetLabelHint(Solmevio.Localization.Lokaki.GetText(576));
    }

    protected override void OnInputBack()
    {
        // The back input toggles pause instead of closing the window.
        ToggleGamePause();
    }



    protected void ToggleGamePause()
    {
        // Any positive scale, even 0.5, counts as running and gets paused. Anything else that sets
        // the scale to 0 counts as paused here.
        if (Time.timeScale > 0.0f)
        {
            SetPaused(true);
        }
        else
        {
            SetPaused(false);
        }
    }

    protected void SetPaused(bool bPaused)
    {
        if (bPaused)
        {
            // WaitForSeconds runs on scaled time, so a message coroutine's stay period freezes
            // while the game is paused.
            Time.timeScale = 0.0f;
        }
        else
        {
            // Resuming always restores 1.0, not whatever scale was in use before the pause.
            Time.timeScale = 1.0f;
        }
        if (m_pPausedContent != null)
        {
            m_pPausedContent.SetActive(bPaused);
        }
    }

    protected IEnumerator AnimateMessage(float fTotalDuration)
    {
        // The in and out fractions take 15% and 25% of the total, leaving 60% as stay. With
        // fTotalDuration 2, the fade-in lasts 0.3 s, the scale-in 0.6 s and the wait 1.2 s, and
        // then the fade and shrink take 0.5 s.
        float fInDurationParam = 0.15f;
        float fOutDurationParam = 0.25f;
        float fStayDurationParam = (1.0f - (fInDurationParam + fOutDurationParam));

        float fInDuration = (fInDurationParam * fTotalDuration);

        EZAnimation.EZAnimator pAlpha = ClbFade.DoAlpha(m_labelMessage,
            EZAnimation.ANIM_MODE.FromTo,
            0.0f,
            1.0f,
            new EZAnimation.Interpolator(EZAnimation.linear),
            fInDuration,
            0.0f, null, null);

        // The background is faded in only when it is not already opaque, so back-to-back messages
        // keep it solid. Only AnimateMessageHide fades it out again.
        if (m_spriteMessageBackground != null && m_spriteMessageBackground.alpha < 1.0f)
        {
            pAlpha = ClbFade.DoAlpha(m_spriteMessageBackground,
                EZAnimation.ANIM_MODE.To,
                1.0f,
                new EZAnimation.Interpolator(EZAnimation.linear),
                fInDuration,
                0.0f, null, null);
        }


        // The scale-in runs for twice the fade-in time, easing from three times the size down to
        // normal.
        fInDuration *= 2.0f;
        EZAnimation.EZAnimator pScaleAnim = AnimateScale.Do(m_labelMessage.cachedGameObject,
        EZAnimation.ANIM_MODE.FromTo,
        (3.0f * Vector3.one),
        Vector3.one,
        new EZAnimation.Interpolator(EZAnimation.quarticInOut),
        fInDuration,
        0.0f,
        null,
        null);

        // The wait starts as soon as the in-animations are launched, so the stay period overlaps
        // them.
        yield return new WaitForSeconds(fTotalDuration * fStayDurationParam);
        float fOutDuration = (fOutDurationParam * fTotalDuration);

        EZAnimation.EZAnimator pFadeAnim = ClbFade.DoAlpha(m_labelMessage,
            EZAnimation.ANIM_MODE.To,
            0.0f,
            new EZAnimation.Interpolator(EZAnimation.linear),
            fOutDuration,
            0.0f,
            null,
            null);

        // The label shrinks to zero scale. The next message starts again from three times the
        // size, so the zero scale does not carry over.
        EZAnimation.EZAnimator pPositionAnim = AnimateScale.Do(m_labelMessage.cachedGameObject,
        EZAnimation.ANIM_MODE.To,
        Vector3.zero,
        new EZAnimation.Interpolator(EZAnimation.linear),
        fOutDuration,
        0.0f,
        null,
        null);
    }

    protected IEnumerator AnimateMessageHide(float fTotalDuration)
    {
        float fInDuration = 0.2f;

        // SetMessageLabel has just deactivated the background, so it is switched back on to make
        // the fade-out visible.
        m_spriteMessageBackground.gameObject.SetActive(true);

        EZAnimation.EZAnimator pAlpha = ClbFade.DoAlpha(m_spriteMessageBackground,
            EZAnimation.ANIM_MODE.To,
            0.0f,
             new EZAnimation.Interpolator(EZAnimation.linear),
            fInDuration,
            0.0f, null, null);
        yield return new WaitForSeconds(fInDuration);
        // The object may have been destroyed during the wait, which Unity's null check catches.
        if (m_spriteMessageBackground != null)
        {
            m_spriteMessageBackground.gameObject.SetActive(false);
        }
    }

	public void SetButton3Label(string sText)
	{
		if(m_buttonAction3 != null)
		{
			m_buttonAction3.text = sText;
		}
	}

	public void SetButton3Callback(EventDelegate.Callback pAction)
	{
		if(m_buttonAction3 != null)
		{
			m_buttonAction3.onClick.Clear();
			m_buttonAction3.onClick.Add(new EventDelegate(pAction));
		}
	}

	public UIProgressBar GetProgressBar3()
	{
		return m_pbrAction3;
	}

    public void SetContainerTapInfoVisible(bool bVisible)
    {
        if (m_pContainerTapInfo != null)
        {
            m_pContainerTapInfo.gameObject.SetActive(bVisible);
        }
    }

	public void SetLabelHint(string sText)
	{
		// Empty text fades the container out but never deactivates it.
		if (string.IsNullOrEmpty(sText))
		{
            if (m_pContainerTapInfo != null)
            {
                ClbFade.DoAlpha(m_pContainerTapInfo,
                    EZAnimation.ANIM_MODE.To,
                    0.0f,
                    new EZAnimation.Interpolator(EZAnimation.linear),
                    0.3f,
                    0.0f, null, null);
            }
            else
            {
                SetContainerTapInfoVisible(false);
            }
		}
		else
		{
            // Each non-empty call replays the 0 to 1 fade, even if the hint is only being updated.
            // With no m_labelHint set, the container is activated but its alpha is left as it was.
            SetContainerTapInfoVisible(true);
			if (m_labelHint != null)
			{
				m_labelHint.text = sText;

                ClbFade.DoAlpha(m_pContainerTapInfo,
                    EZAnimation.ANIM_MODE.FromTo,
                    0.0f,
                    1.0f,
                    new EZAnimation.Interpolator(EZAnimation.linear),
                    0.3f,
                    0.0f, null, null);
			}
		}
	}


    // Show / Hide AnimatedProgBars etc via fade in / out anim
    protected void AnimateShowWidgets(UIWidget[] vWidgets, bool[] vVisible) 
    {
        // The same 0.3 s is used for fading in and for fading out.
        float fTime = 0.3f;
        for (int i = 0; i < vWidgets.Length; i++)
        {
            UIWidget pWidget = vWidgets[i];
            if (pWidget != null)
            {
                bool bNewVisible = vVisible[i];
                // A widget that is still active but fading out counts as hidden. For example, if
                // bar 1 is hidden and then shown again within 0.3 s, it is active and in the set,
                // so it is removed and fades in from 0 again.
                if (pWidget.gameObject.activeSelf != bNewVisible || (bNewVisible && m_vHidingWidgets.Contains(pWidget)))
                {
                    if (bNewVisible)
                    {
                        m_vHidingWidgets.Remove(pWidget);
                        pWidget.gameObject.SetActive(true);
                        ClbFade.DoAlpha(pWidget,
                            EZAnimation.ANIM_MODE.FromTo,
                            0.0f,
                            1.0f,
                            new EZAnimation.Interpolator(EZAnimation.linear),
                            fTime,
                            0.0f,
                            null,
                            null);
                    }
                    else
                    {
                        // A widget stays active while it fades, and it is deactivated only in the
                        // completion callback.
                        m_vHidingWidgets.Add(pWidget);
                        ClbFade.DoAlpha(pWidget,
                            EZAnimation.ANIM_MODE.To,
                            0.0f,
                            new EZAnimation.Interpolator(EZAnimation.linear),
                            fTime,
                            0.0f,
                            null,
                            delegate (EZAnimation anim)
                            {
                                // The widget is taken from the animation's subject instead of
                                // being captured from the loop.
                                if (anim.GetSubject() is UIWidget)
                                {
                                    UIWidget pWidget1 = (UIWidget)anim.GetSubject();
                                    // Remove returns false if the widget was shown again during
                                    // the fade, so it stays active.
                                    if (m_vHidingWidgets.Remove(pWidget1))
                                    {
                                        pWidget1.gameObject.SetActive(false);
                                    }
                                }
                            }
                         );
                    }
                }
            }

        }

    }
}
