/*
 * Shows a challenge with separate layouts for a draw and a non-draw result. SetChallengeData
 * stores the challenge and passes it to the view. When the popup wakes and the view has a scroll
 * view, UpdateUI is handed to Scheduler.Execute; it lifts that scroll panel above the current
 * popup and applies the draw state read from the stored challenge. SetChallengeData therefore has
 * to be called before UpdateUI runs.
 */
using UnityEngine;
using Solmevio.Localization;
using Solmevio.Patterns;
using Solmevio.UI;
using Solmevio.Texts;
using Solmevio.Utils;

public class OpponentsTurnPopup : QuizBasePopup
{
    #region vars
    [SerializeField]
    protected UILabel m_labelTitle = null;

    // player views
    [SerializeField]
    protected ChallengeDataView m_pChallengeDataView = null;
    [SerializeField]
    protected UISprite m_pBackground = null;

    // challenge labels
    [SerializeField]
    protected UIWidget m_pDrawContainer = null;
    [SerializeField]
    protected UIWidget m_pNonDrawContainer = null;


    protected ChallengeData m_pChallengeData;

    /// <summary>
    /// Mirrors the last value passed to SetDraw. SetChallengeData resets it to false until UpdateUI
    /// applies the challenge's real state.
    /// </summary>
    [HideInInspector]
    public bool m_bIsDraw;
    #endregion
    #region Main
    protected override void OnWake()
    {
        base.OnWake();

        // check if we cam do stuff
        if (this.m_pChallengeDataView != null && this.m_pChallengeDataView.GetScrollView() != null)
        {
            Solmevio.Utils.Scheduler.Execute(this.UpdateUI);
        }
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
    #endregion

    #region animations
    protected override void DoShowAnimation()
    {
        DoShowAnimationPattern1();
    }

    protected override void DoHideAnimation()
    {
        DoHideAnimationPattern1();
    }
    #endregion

    #region mine
    protected void UpdateUI()
    {
        // One above the current popup's panel depth, so the scroll view draws over the popup; a
        // popup at depth 10 puts the list at 11.
        this.m_pChallengeDataView.GetScrollView().panel.depth = UIPopupManager.GetInstance().GetCurrentPopup().GetPanel().depth + 1;
        SetDraw(this.m_pChallengeData.IsDraw());
    }

    public void SetChallengeData(ChallengeData pChallengeData)
    {
        m_bIsDraw = false;
        this.m_pChallengeData = pChallengeData;

        if (pChallengeData != null && this.m_pChallengeDataView != null)
        {
            // set challenge data
            this.m_pChallengeDataView.SetChallengeData(pChallengeData);
        }
    }

    /// <summary>
    /// Switches the title, background height and containers together. A draw uses text 201, height
    /// 2228 and the draw container; otherwise it uses text 65, height 2438 and the non-draw
    /// container, with the two containers toggled opposite each other.
    /// </summary>
    public virtual void SetDraw(bool bIsDraw)
    {
        m_bIsDraw = bIsDraw;

        if (m_labelTitle != null)
        {
            if (bIsDraw == true)
            {
                this.m_labelTitle.text = Lokaki.GetText(201);
            }
            else
            {
                this.m_labelTitle.text = Lokaki.GetText(65);
            }
        }

        if (this.m_pBackground != null)
        {
            if (bIsDraw == true)
            {
                this.m_pBackground.height = 2228;
            }
            else
            {
                this.m_pBackground.height = 2438;
            }
        }

        if (this.m_pDrawContainer != null)
        {
            this.m_pDrawContainer.gameObject.SetActive(bIsDraw);
        }

        if (this.m_pNonDrawContainer != null)
        {
            this.m_pNonDrawContainer.gameObject.SetActive(!bIsDraw);
        }
    }
    #endregion
}
