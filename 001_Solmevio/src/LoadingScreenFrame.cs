/*
 * Shows a loading frame with an animated sprite, a title, and optional close and confirm buttons.
 * Start builds the sprite animation under m_tLoadingSprite. OnWake rewinds the animation and makes
 * the "LoadingFrame" visual visible through LoadingUtility, and OnClose hides it again.
 * SetDelegates stores the cancel and timeout callbacks, and ResetTimer starts a coroutine that
 * waits m_fTimeOutTime seconds.
 */
using UnityEngine;
using System.Collections;
using System;
using Solmevio.Localization;

public class LoadingScreenFrame : UIFrame
{
    [SerializeField]
    private UIOktButton m_buttonClose = null;
    [SerializeField]
    private UIOktLabel m_labelInfo = null;
    [SerializeField]
    private UIOktLabel m_labelTitle = null;// Title, if any.
    [SerializeField]
    private UISprite m_imgBackground = null;
    [SerializeField]
    private UIOktButton m_buttonConfirm = null;
    [SerializeField]
    private Transform m_tLoadingSprite = null;

    private UISpriteAnimation m_spriteAnimLoading = null;
    private Action m_delOnTimeout = null;
    private Action m_delOnCancel = null;
    /// <summary>
    /// Timer length in seconds; _StartTimer waits this long.
    /// </summary>
    float m_fTimeOutTime = 30;

    public void SetButtonsEnabled(bool bCloseEnabled, bool bEnabled)
    {
        if (m_buttonClose != null)
        {
            m_buttonClose.gameObject.SetActive(bCloseEnabled);
        }
        if (m_buttonConfirm != null)
        {
            m_buttonConfirm.gameObject.SetActive(bEnabled);
        }
        // The background is 1000 tall when the confirm button is shown and 480 otherwise. The
        // close button's visibility does not change it.
        if (bEnabled)
        {
            m_imgBackground.height = 1000;
        }
        else
        {
            m_imgBackground.height = 480;
        }
    }
    public void SetMessage(string sTitle, string sInfo, Action delOnClose, Action delOnCancelLoading)
    {
        if (m_labelInfo != null)
        {
            // The info label is blanked, and the title is set to sTitle when that label exists.
            m_labelInfo.text = String.Empty;
        }
        if (m_labelTitle != null)
        {
            m_labelTitle.text = sTitle;
        }
    }
    void Start()
    {
        m_spriteAnimLoading = LoadingUtility.InitSprite("LoadingFrame", m_tLoadingSprite, new Vector3(0, -150));
    }
    protected override void OnWake()
    {
        base.OnWake();
        if (m_spriteAnimLoading != null)
        {
            m_spriteAnimLoading.ResetToBeginning();
        }
        LoadingUtility.SetVisible("LoadingFrame", true, false);
    }
    protected override void OnClose()
    {
        base.OnClose();
        LoadingUtility.SetVisible("LoadingFrame", false, false);
    }
    public void ResetTimer()
    {
        StopCoroutine(_StartTimer());
        StartCoroutine(_StartTimer());
    }
    IEnumerator _StartTimer()
    {
        yield return new WaitForSeconds(m_fTimeOutTime);
    }
    public void SetDelegates(Action delOnCancel, Action delOnTimeout)
    {
        this.m_delOnCancel = delOnCancel;
        this.m_delOnTimeout = delOnTimeout;
    }
}
