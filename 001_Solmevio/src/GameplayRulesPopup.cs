/*
 * A rules popup whose lifecycle hooks defer to the base popup; it shows and hides with the base's
 * first animation pattern, and its OK button closes it.
 */
using UnityEngine;

public class GameplayRulesPopup : QuizBasePopup
{
    protected override void OnWake()
    {
        base.OnWake();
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
    protected override void DoShowAnimation()
    {
        DoShowAnimationPattern1();
    }
    protected override void DoHideAnimation()
    {
        DoHideAnimationPattern1();
    }

    public void OnClickOk()
    {
        Close();
    }
}
