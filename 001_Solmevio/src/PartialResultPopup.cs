/*
 * Shows an intermediate challenge result through a challenge view and a theme view, each fed by
 * its own setter and skipped when not assigned. On wake, if the challenge view has a scroll view,
 * a scheduled action sets that scroll panel's depth one above the current popup's panel so the
 * list draws on top of it.
 */
using UnityEngine;
using Solmevio.Localization;
using Solmevio.Patterns;
using Solmevio.UI;
using Solmevio.Texts;

public class PartialResultPopup : QuizBasePopup
{
    #region vars
    // player views
    [SerializeField]
    protected ChallengeDataView m_pChallengeDataView = null;
    [SerializeField]
    protected ThemeDataView m_pThemeDataView = null;
    #endregion
    #region Main
    protected override void OnWake()
    {
        base.OnWake();

        if (this.m_pChallengeDataView != null && this.m_pChallengeDataView.GetScrollView() != null)
        {
            Solmevio.Utils.Scheduler.Execute(() =>
            {
                this.m_pChallengeDataView.GetScrollView().panel.depth = UIPopupManager.GetInstance().GetCurrentPopup().GetPanel().depth + 1;
            });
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
    public void SetChallengeData(ChallengeData pChallengeData)
    {
        // The data is passed on even when null; only a missing view makes this a no-op.
        if (this.m_pChallengeDataView != null)
        {
            // set challenge data
            this.m_pChallengeDataView.SetChallengeData(pChallengeData);
        }
    }
    public void SetThemeData(ThemeData pThemeData)
    {
        if (this.m_pThemeDataView != null)
        {
            // set theme data
            this.m_pThemeDataView.SetThemeData(pThemeData);
        }
    }
    #endregion
}
