/*
 * A popup that runs a queue of TutorialSettings steps one after another. Steps are appended with
 * AddTutorialStep, and Open proceeds only when the queue is not empty. AfterWake then calls
 * Finish, which moves the first queued step into m_pCurrentTutorial through SetTutorialStep. Each
 * later Finish hides the current step's arrows and runs its end delegate, then starts the next
 * step. When the queue is empty it instead closes, keeping the last step so OnSleep can unfocus
 * it, fire the completion trigger and run the one-shot sleep delegates. The back and close buttons
 * follow the current step's BACK_ACTION, and show and hide fade the background, label and close
 * button.
 */
using Solmevio.Patterns;
using Solmevio.Spawnpool;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialPopup : UIPopup
{
    /// <summary>
    /// Assigned to the arrow pool in Awake.
    /// </summary>
    public const string POOL_NAME_ARROWS = "TutorialArrowPool";

    [SerializeField] protected UISprite m_spriteBackground;
    [SerializeField] protected UIOktLabel m_labelDescription;
    [SerializeField] protected SpawnPool m_poolSpriteArrow;

    /// <summary>
    /// Pending steps in order; index 0 is always the next to start.
    /// </summary>
    protected readonly List<TutorialSettings> m_lTutorialsToShow = new List<TutorialSettings>();

    /// <summary>
    /// The step on screen; null before the first step and after the last one closes the popup.
    /// </summary>
    protected TutorialSettings m_pCurrentTutorial;
    /// <summary>
    /// Set only when Finish closes the popup; OnSleep unfocuses it and clears it.
    /// </summary>
    protected TutorialSettings m_pLastTutorial;

    /// <summary>
    /// Multicast; every registered action runs once at the next sleep, then the field is cleared.
    /// </summary>
    protected Action m_delOnSleep;

    /// <summary>
    /// The background alpha as set up in the scene; the show animation fades back to it.
    /// </summary>
    protected float m_fStartAlpha;

    protected override void Awake() {
        base.Awake();

        if (m_poolSpriteArrow != null) {
            m_poolSpriteArrow.m_PoolName = POOL_NAME_ARROWS;
        }

        if (m_spriteBackground != null) {
            m_fStartAlpha = m_spriteBackground.alpha;
        }
    }

    // Public Methods:
    public override void Open() {
        // Does nothing when already open; to add steps to an open popup use AddTutorialStep.
        if (!IsOpen()) {
            if (m_lTutorialsToShow.Count > 0) {
                base.Open();
            }
            else {
                Debug.LogWarning("Can't Open a TutorialPopup without Tutorial Settings! (use AddTutorialStep)");
            }
        }
    }

    // Interface:
    protected override void DoShowAnimation() {
        StartCoroutine(this._DoShowAnimation());
    }

    protected override void DoHideAnimation() {
        StartCoroutine(this._DoHideAnimation());
    }

    protected override void OnWake() {
        this.SetMessageText(string.Empty);
        base.OnWake();
    }

    protected override void AfterWake() {
        base.AfterWake();

        // On a normal wake no step is current yet, so Finish starts the first queued one.
        if (m_pCurrentTutorial == null) {
            this.Finish();
        }
    }

    protected override void OnClose() {
        base.OnClose();
    }

    protected override void OnSleep() {
        // Order matters: the last step is unfocused and the completion trigger fires for
        // TutorialMisc's current type before sleep delegates run. The trigger only fires if a step
        // was finished into m_pLastTutorial.
        base.OnSleep();

        if (m_pLastTutorial != null) {
            m_pLastTutorial.SetFocus(false);
            m_pLastTutorial = null;

            if (TutorialMisc.GetCurrentTutorial() != TUTORIAL_TYPE.None) {
                SingletonClass<TriggerManager>.GetInstance().TriggerOnTutorialCompleted(TutorialMisc.GetCurrentTutorial());
            }
        }

        if (m_delOnSleep != null) {
            m_delOnSleep();
            m_delOnSleep = null;
        }
    }

    public override Color GetShadowColor() {
        // Fully transparent, so no shadow tint is drawn; the background sprite's alpha is what is
        // faded.
        return new Color(0f, 0f, 0f, 0f);
    }

    protected override Vector3 GetInitialSize() {
        return Vector3.one;
    }

    protected override bool IsBackInputEnabled() {
        // A step marked Ignore turns off back input entirely.
        if (m_pCurrentTutorial != null && m_pCurrentTutorial.GetBackAction() == TutorialSettings.BACK_ACTION.Ignore) {
            return false;
        }

        return true;
    }

    protected override void OnClickCloseButton() {
        // Does nothing with no current step. Ignore is treated as Finish here. Skip calls Step,
        // which finishes only steps that end with a tap. Any other action shows the exit-game
        // confirmation.
        if (m_pCurrentTutorial != null) {
            TutorialSettings.BACK_ACTION eAction = m_pCurrentTutorial.GetBackAction();
            if (eAction == TutorialSettings.BACK_ACTION.Ignore) {
                eAction = TutorialSettings.BACK_ACTION.Finish;
            }

            if (eAction == TutorialSettings.BACK_ACTION.Skip) {
                this.Step();
            }
            else if (eAction == TutorialSettings.BACK_ACTION.Finish) {
                this.Finish();
            }
            else {
                QuizUtility.ShowConfirmExitGamePopup();
            }
        }
    }

    protected void OnShow() {
        this.OnShow(null);
    }

    public void Open(TutorialSettings[] vSettings) {
        this.AddTutorialStep(vSettings);
        this.Open();
    }

    public void Clear() {
        // Emptying the queue first makes Finish close the popup instead of starting another step.
        m_lTutorialsToShow.Clear();
        this.Finish();
    }

    public void AddTutorialStep(params TutorialSettings[] vSettings) {
        if (vSettings == null) {
            return;
        }

        if (vSettings.Length <= 0) {
            return;
        }

        if (IsOpen()) {
            // Open but idle, with no current step and an empty queue, means nothing would ever
            // start the new steps, so Finish starts the first at once. Example: two steps added
            // while idle leave one current and one queued.
            bool bFinish = (m_pCurrentTutorial == null && m_lTutorialsToShow.Count == 0);
            m_lTutorialsToShow.AddRange(vSettings);

            if (bFinish) {
                this.Finish();
            }
        }
        else {
            m_lTutorialsToShow.AddRange(vSettings);
        }
    }

    public void SetTutorialStep(TutorialSettings pSettings) {
        if (pSettings != null) {
            TutorialSettings pLast = m_pCurrentTutorial;
            // The start delegate may itself finish or replace the step; if the current step
            // changed, this returns and leaves the new state alone.
            pSettings.DoStartDelegate();
            if (!object.ReferenceEquals(pLast, m_pCurrentTutorial)) {
                return;
            }

            if (pSettings.HasArrow()) {
                this.InitArrowPool();
            }

            pSettings.SetArrowsVisible(true);

            if (pSettings.IsAutoFinish()) {
                StartCoroutine(this.ScheduleFinishTutorial(pSettings));
            }

            if (pSettings.HasMessage()) {
                this.SetMessageOffset(pSettings.m_vMessageOffset);
                this.SetMessageText(pSettings.m_sMessage);
            }
        }

        // Assigned last, so during the start delegate the previous step is still current; a null
        // argument clears the current step.
        m_pCurrentTutorial = pSettings;
    }

    public void Step() {
        if (m_pCurrentTutorial != null && m_pCurrentTutorial.EndsWithTap()) {
            this.Finish();
        }
    }

    public bool Finish() {
        // Returns true only if a step was current. If there is neither a current nor a queued
        // step, nothing changes and it returns false.
        bool bIsCurrentTutorial = false;
        TutorialSettings pNextTutorial = null;

        if (m_pCurrentTutorial != null) {
            bIsCurrentTutorial = true;
            m_pCurrentTutorial.SetArrowsVisible(false);
            m_pCurrentTutorial.DoEndDelegate();
        }

        if (m_lTutorialsToShow.Count > 0) {
            pNextTutorial = m_lTutorialsToShow[0];
        }

        // Focus moves only between two real steps; the first step is focused by the show animation
        // through GetFirstTutorial.
        if (m_pCurrentTutorial != null && pNextTutorial != null) {
            m_pCurrentTutorial.SetFocus(false);
            pNextTutorial.SetFocus(true);
        }

        if (pNextTutorial != null) {
            m_lTutorialsToShow.RemoveAt(0);
            this.SetTutorialStep(pNextTutorial);
        }
        else if (m_pCurrentTutorial != null) {
            m_pLastTutorial = m_pCurrentTutorial;

            m_lTutorialsToShow.Clear();
            m_pCurrentTutorial = null;

            this.Close();
        }

        return bIsCurrentTutorial;
    }

    public bool Finish(string sName) {
        if (m_pCurrentTutorial == null) {
            return false;
        }

        // Finishes only when both names are non-empty and equal; TutorialMisc.Finish calls this
        // for each name it is given.
        if (string.IsNullOrEmpty(sName) || string.IsNullOrEmpty(m_pCurrentTutorial.m_sName)) {
            return false;
        }

        if (m_pCurrentTutorial.m_sName == sName) {
            return this.Finish();
        }

        return false;
    }

    public string GetCurrentTutorialName() {
        if (m_pCurrentTutorial != null) {
            return m_pCurrentTutorial.m_sName;
        }

        return null;
    }

    /// <summary>
    /// The current step, else the first queued one; the show animation uses this before AfterWake
    /// has started a step.
    /// </summary>
    protected TutorialSettings GetFirstTutorial() {
        if (m_pCurrentTutorial != null) {
            return m_pCurrentTutorial;
        }

        if (m_lTutorialsToShow.Count > 0 && m_lTutorialsToShow[0] != null) {
            return m_lTutorialsToShow[0];
        }

        return null;
    }

    protected IEnumerator ScheduleFinishTutorial(TutorialSettings pSetting) {
        if (pSetting != null) {
            yield return new WaitForSeconds(pSetting.m_fAutoFinish);

            // Finishes only if the same step is still current. Example: with m_fAutoFinish 3, a
            // step ended earlier and replaced is not cut short by its old timer.
            if (object.ReferenceEquals(m_pCurrentTutorial, pSetting)) {
                this.Finish();
            }
        }

        yield break;
    }

    public void SetMessageOffset(Vector3 vOffset) {
        if (m_labelDescription != null) {
            m_labelDescription.cachedTransform.localPosition = vOffset;
        }
    }

    public void SetDialogueOffset(Vector3 vOffset) {
    }

    protected void SetMessageText(string sText) {
        if (m_labelDescription != null) {
            m_labelDescription.text = sText;
        }
    }

    public void InitArrowPool() {
        if (m_poolSpriteArrow != null) m_poolSpriteArrow.Start();
    }

    protected IEnumerator _DoShowAnimation() {
        // Everything starts transparent, and one frame passes so the first step's focus is applied
        // before anything fades in.
        this.GetPanel().alpha = 0f;
        m_spriteBackground.alpha = 0f;
        IColorable[] vSprites = this.GetAnimationSprites();
        for (int i = 0; i < vSprites.Length; ++i) {
            if (vSprites[i] != null)
                vSprites[i].SetColorAlpha(0f);
        }
        yield return null;

        if (this.GetFirstTutorial() != null) {
            this.GetFirstTutorial().SetFocus(true);
        }

        this.GetPanel().alpha = 1f;
        // The background fades to its start alpha over 0.5s; the label and close button fade in
        // from 0.3s to 0.6s, and then OnShow runs.
        ClbFade.DoAlpha(m_spriteBackground, EZAnimation.ANIM_MODE.To, m_fStartAlpha
                        , new EZAnimation.Interpolator(EZAnimation.linear)
                        , 0.5f);
        yield return new WaitForSeconds(0.3f);
        ClbFade.DoAlpha(vSprites, EZAnimation.ANIM_MODE.To, 1f
                        , new EZAnimation.Interpolator(EZAnimation.linear)
                        , 0.3f);
        yield return new WaitForSeconds(0.3f);
        this.OnShow(null);
    }

    protected IEnumerator _DoHideAnimation() {
        // Reverse order: the sprites fade out over 0.3s, the background fades from 0.2s to 0.4s,
        // and then OnHide runs.
        IColorable[] vSprites = this.GetAnimationSprites();
        ClbFade.DoAlpha(vSprites, EZAnimation.ANIM_MODE.To, 0f
                        , new EZAnimation.Interpolator(EZAnimation.linear)
                        , 0.3f);
        yield return new WaitForSeconds(0.2f);
        ClbFade.DoAlpha(m_spriteBackground, EZAnimation.ANIM_MODE.To, 0f
                        , new EZAnimation.Interpolator(EZAnimation.linear)
                        , 0.2f);
        yield return new WaitForSeconds(0.2f);
        this.OnHide(null);
    }

    protected IColorable[] GetAnimationSprites() {
        // The label is always added; the close button's sprite only when the button exists.
        List<IColorable> lSprites = new List<IColorable>(2);
        lSprites.Add(m_labelDescription);
        if (this.m_buttonClose != null) {
            lSprites.Add(this.m_buttonClose.GetComponent<UISprite>());
        }

        return lSprites.ToArray();
    }

    public void AddOnSleepDelegate(Action pAction) {
        // Actions combine, and all of them run at the next OnSleep.
        m_delOnSleep += pAction;
    }
}
