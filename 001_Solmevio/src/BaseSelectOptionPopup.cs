/*
 * Base for quiz popups that list options from a spawn pool in a scrollable grid, with a confirm
 * button. Awake renames the pool from its own name plus its prefab's instance ID. OnWake then runs
 * InitOptions. When a scroll view exists, that call is deferred through the Scheduler so the
 * scroll panel can first be set one depth above the popup panel. Subclasses build the list in
 * InitOptions and act on the choice in ConfirmSelection, which the confirm click reaches after
 * playing its sound.
 */
using UnityEngine;
using Solmevio.Spawnpool;

public abstract class BaseSelectOptionPopup : QuizBasePopup
{
    [SerializeField]
    protected SpawnPool m_poolOptions;

    [SerializeField]
    protected UIScrollView m_scrollOptions;

    [SerializeField]
    protected UIGrid m_gridOptions;

    [SerializeField]
    protected UIButton m_buttonConfirm;

    protected override void Awake()
    {
        base.Awake();
        if (m_poolOptions != null && m_poolOptions.GetPrefab() != null)
        {
            // Example: a pool object named Options whose prefab has instance ID 1234 gets the pool
            // name Options1234, so pools built from different prefabs end up with distinct names.
            m_poolOptions.m_PoolName = (m_poolOptions.name + m_poolOptions.GetPrefab().GetInstanceID());
        } 
    }

    protected override void OnWake()
    {
        base.OnWake();

        if (m_scrollOptions != null)
        {
            Solmevio.Utils.Scheduler.Execute(() =>
            {
                // The scroll panel is placed one depth above the popup's panel before the options
                // are built, so the list draws over the popup.
                m_scrollOptions.panel.depth = this.GetPanel().depth + 1;
                InitOptions();
            },null);
            
        }
        else
        {
            InitOptions();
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


    protected override void DoShowAnimation()
    {
        DoShowAnimationPattern1();
    }

    protected override void DoHideAnimation()
    {
        DoHideAnimationPattern1();
    }

    public virtual void InitOptions()
    {
    }
    // === EVENTS ==============================================================
    public void OnClickConfirm()
    {
        OktAudioList.Play("click-positive1");
        ConfirmSelection();
    }

    public void SnapToOptionView(Transform tOptionView, bool bImmediate = false)
    {
        if (tOptionView == null)
        {
            return;
        }

        UICenterOnChild pCenterOnChild = m_gridOptions.GetComponent<UICenterOnChild>();
        if (pCenterOnChild != null && tOptionView != null)
        {
            if (bImmediate)
            {
                // For an immediate snap, the spring strength is raised to float.MaxValue only
                // around this one CenterOn call. It is then restored, so later animated snaps keep
                // the configured strength.
                float fSpringStrength = pCenterOnChild.springStrength;
                pCenterOnChild.springStrength = float.MaxValue;
                pCenterOnChild.CenterOn(tOptionView);
                pCenterOnChild.springStrength = fSpringStrength;
            }
            else
            {
                pCenterOnChild.CenterOn(tOptionView);
            }
        }
    }

    public virtual void ConfirmSelection()
    {}

    // === PROPERTIES ==========================================================
    public void SetButtonConfirmEnabled(bool bEnabled)
    {
        if (m_buttonConfirm != null)
        {
            // Null-checked, so popups without a confirm button can call this freely.
            m_buttonConfirm.isEnabled = bEnabled;
        }
    }
}
