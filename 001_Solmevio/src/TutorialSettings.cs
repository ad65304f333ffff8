/*
 * Describes a single tutorial step: its message and offset, input locking mode, back-button
 * behaviour, auto-finish value, arrow and focus targets, analytics markers, and start and end
 * callbacks. The setters return the instance, so a step can be built in one chained expression. At
 * runtime DoStartDelegate and DoEndDelegate fire the matching analytics and one-shot callbacks.
 * SetArrowsVisible and SetFocus are used in true/false pairs: the first call spawns arrows or
 * reparents widgets onto the tutorial popup, and the second undoes it.
 */
using System;
using UnityEngine;
using Solmevio.Utils.Extensions;

public class TutorialSettings
{
    public enum LOCK_INPUT_TYPE
    {
        Free,       // Use IsLockInput() function to lock only the important widgets 
        Locked,     // Lock every input on screen
        TapToStep,  // Lock every input on screen and tap anywhere to continue
    }

    public enum BACK_ACTION
    {
        Default,   // Same as always: go back to previous step
        Skip,      // Directly skip the tutorial without any further steps
        Finish,    // Directly finish the tutorial no matter how many steps are left
        Ignore,    // Don't react on back button or key without message or arrow
    }

    public string m_sName;
    public bool m_bShowBorders;
    /// <summary>
    /// New steps start as Free and Default, the zero values of their enums.
    /// </summary>
    public LOCK_INPUT_TYPE m_eLockInputType;
    public BACK_ACTION m_eBackAction;
    /// <summary>
    /// Any value above zero turns auto-finish on (IsAutoFinish); zero or a negative value turns it
    /// off.
    /// </summary>
    public float m_fAutoFinish;
    public string m_sMessage;
    public Vector3 m_vMessageOffset;
    public object m_DataOnStart;
    public object m_DataOnEnd;
    public Action<object> m_delOnStart;
    public Action<object> m_delOnEnd;
    public Action m_delOnStartSimple;
    public Action m_delOnEndSimple;

    /// <summary>
    /// m_vArrows is filled index by index against m_vArrowSettings, and a setting without a target
    /// leaves a null slot.
    /// </summary>
    protected TutorialArrowSetting[] m_vArrowSettings;
    protected TutorialArrow[] m_vArrows;
    protected UIWidget[] m_vFocusTargets;
    /// <summary>
    /// These are the original parents, stored by the same index as m_vFocusTargets. The array is
    /// non-null only while the targets are reparented onto the popup.
    /// </summary>
    protected Transform[] m_vFocusTargetsParent;

    /// <summary>
    /// These two arrays grow together in AddAnalytic, so index a of each describes the same entry.
    /// </summary>
    protected int[] m_vStep;
    protected ANALYTIC_TYPE[] m_vAnalyticType;

    public TutorialSettings()
    {
    }

    public TutorialSettings(string sName)
        : this()
    {
        this.m_sName = sName;
    }

    public bool HasBorder()
    {
        return m_bShowBorders;
    }

    /// <summary>
    /// EndsWithTap reports TapToStep, while IsLockInput is true only for Locked.
    /// </summary>
    public bool EndsWithTap()
    {
        if (m_eLockInputType == LOCK_INPUT_TYPE.TapToStep) return true;
        return false;
    }

    public bool IsLockInput()
    {
        return m_eLockInputType == LOCK_INPUT_TYPE.Locked;
    }

    public BACK_ACTION GetBackAction()
    {
        return m_eBackAction;
    }

    public bool IsAutoFinish()
    {
        return m_fAutoFinish > 0;
    }

    public bool HasMessage()
    {
        return !string.IsNullOrEmpty(m_sMessage);
    }

    /// <summary>
    /// Returns false for a null array or an array whose entries are all null.
    /// </summary>
    public bool HasArrow()
    {
        if (m_vArrowSettings != null)
        {
            for (int a = 0; a < m_vArrowSettings.Length; ++a)
            {
                if (m_vArrowSettings[a] != null) return true;
            }
        }
        return false;
    }

    public TutorialSettings SetBordersVisible(bool bVisible)
    {
        this.m_bShowBorders = bVisible;
        return this;
    }

    /// <summary>
    /// Passing false leaves the current mode as it is; it does not reset the mode to Free.
    /// </summary>
    public TutorialSettings SetLocksInput(bool bLockInput)
    {
        if (bLockInput == true)
        {
            this.m_eLockInputType = LOCK_INPUT_TYPE.Locked;
        }
        return this;
    }

    public TutorialSettings SetBackAction(BACK_ACTION eAction)
    {
        m_eBackAction = eAction;
        return this;
    }

    public TutorialSettings SetAutoFinish(float fTime)
    {
        this.m_fAutoFinish = fTime;
        return this;
    }

    /// <summary>
    /// With no offset given, the offset becomes Vector3.one.
    /// </summary>
    public TutorialSettings SetMessage(string sText, Vector3? vOffset = null)
    {
        this.m_sMessage = sText;
        if (vOffset.HasValue)
        {
            this.m_vMessageOffset = vOffset.Value;
        }
        else
        {
            this.m_vMessageOffset = Vector3.one;
        }
        return this;
    }

    public TutorialSettings AddAnalytic(ANALYTIC_TYPE eAnalyticType, int iStep)
    {
        if (m_vAnalyticType == null)
        {
            m_vAnalyticType = new ANALYTIC_TYPE[] { eAnalyticType };
            m_vStep = new int[] { iStep };
        }
        else
        {
            m_vAnalyticType = UtilityScript.Merge(m_vAnalyticType, new ANALYTIC_TYPE[] { eAnalyticType });
            m_vStep = UtilityScript.Merge(m_vStep, new int[] { iStep });
        }

        return this;
    }

    /// <summary>
    /// The step is scaled by 100 and truncated, so 1.5 becomes 150 and 0.257 becomes 25.
    /// </summary>
    public TutorialSettings AddAnalytic(ANALYTIC_TYPE eAnalyticType, float fStep)
    {
        return AddAnalytic(eAnalyticType, (int)(fStep * 100));
    }

    /// <summary>
    /// Each callback slot holds one delegate, and setting it again replaces the earlier one.
    /// </summary>
    public void SetStartDelegate(Action<object> del, object data)
    {
        m_delOnStart = del;
        m_DataOnStart = data;
    }

    public void SetStartDelegate(Action del)
    {
        m_delOnStartSimple = del;
    }

    public void SetEndDelegate(Action<object> del, object data)
    {
        m_delOnEnd = del;
        m_DataOnEnd = data;
    }

    public void SetEndDelegate(Action del)
    {
        m_delOnEndSimple = del;
    }

    public void SetArrowTargets(params TutorialArrowSetting[] vSettings)
    {
        this.m_vArrowSettings = vSettings;
    }

    /// <summary>
    /// A null array leaves the current targets untouched. A transform without a UIWidget leaves a
    /// null slot, which SetFocus skips.
    /// </summary>
    public void SetFocusTargets(params Transform[] vFocusTargets)
    {
        if (vFocusTargets == null) return;
        this.m_vFocusTargets = new UIWidget[vFocusTargets.Length];
        for (int a = 0; a < vFocusTargets.Length; ++a)
        {
            if (vFocusTargets[a] != null)
            {
                UIWidget pWidget = vFocusTargets[a].GetComponent<UIWidget>();
                if (pWidget != null)
                {
                    m_vFocusTargets[a] = pWidget;
                }
            }
        }
    }

    public void SetFocusTargets(params UIWidget[] vFocusTargets)
    {
        this.m_vFocusTargets = vFocusTargets;
    }

    /// <summary>
    /// First fires each analytics entry whose type has the OnStepStart flag. Then it invokes the
    /// simple callback before the data callback. Each callback is cleared right after it runs, so a
    /// second call does not fire it again; if a callback throws, it stays set.
    /// </summary>
    public void DoStartDelegate()
    {
        // Analytics
        if (m_vAnalyticType != null)
        {
            for (int a = 0; a < m_vAnalyticType.Length; ++a)
            {
                if (m_vAnalyticType[a].Has(ANALYTIC_TYPE.OnStepStart))
                {
                    TriggerAnalytic(m_vAnalyticType[a], m_vStep[a]);
                }
            }
        }
        // Callbacks
        if (m_delOnStartSimple != null)
        {
            m_delOnStartSimple.Invoke();
            m_delOnStartSimple = null;
        }
        if (m_delOnStart != null)
        {
            m_delOnStart.Invoke(m_DataOnStart);
            m_delOnStart = null;
            m_DataOnStart = null;
        }
    }

    public void DoEndDelegate()
    {
        // Analytics
        if (m_vAnalyticType != null)
        {
            for (int a = 0; a < m_vAnalyticType.Length; ++a)
            {
                if (m_vAnalyticType[a].Has(ANALYTIC_TYPE.OnStepEnd))
                {
                    TriggerAnalytic(m_vAnalyticType[a], m_vStep[a]);
                }
            }
        }
        // Callbacks
        if (m_delOnEndSimple != null)
        {
            m_delOnEndSimple.Invoke();
            m_delOnEndSimple = null;
        }
        if (m_delOnEnd != null)
        {
            m_delOnEnd.Invoke(m_DataOnEnd);
            m_delOnEnd = null;
            m_DataOnEnd = null;
        }
    }

    /// <summary>
    /// Steps of zero or less are ignored. If a type carries both Start and Finish, the Start branch
    /// is taken.
    /// </summary>
    protected void TriggerAnalytic(ANALYTIC_TYPE eAnalyticType, int iStep)
    {
        if (iStep > 0)
        {
            if (eAnalyticType.Has(ANALYTIC_TYPE.Start))
            {
            }
            else if (eAnalyticType.Has(ANALYTIC_TYPE.Finish))
            {
            }
        }
    }

    /// <summary>
    /// With nothing to show (no arrow settings) or no "TutorialArrowPool", this does nothing. True
    /// spawns one arrow for each setting that has a target and fades the arrows in over
    /// DEFAULT_ANIM_DUR / 2. False fades them out over the same time and despawns them.
    /// </summary>
    public void SetArrowsVisible(bool bVisible)
    {
        if (m_vArrowSettings == null) return;
        Solmevio.Spawnpool.SpawnPool pPool = Solmevio.Spawnpool.PoolManager.GetInstance().GetPool<Solmevio.Spawnpool.SpawnPool>("TutorialArrowPool");
        if (pPool == null) return;
        if (bVisible)
        {
            // Pair each true with a false. A second true overwrites this array, and the arrows
            // spawned earlier are then no longer tracked by this step.
            m_vArrows = new TutorialArrow[m_vArrowSettings.Length];
            for (int a = 0; a < m_vArrowSettings.Length; ++a)
            {
                if (m_vArrowSettings[a] != null && m_vArrowSettings[a].m_tTarget != null)
                {
                    TutorialArrow pArrow = pPool.Spawn<TutorialArrow>();
                    if (pArrow != null)
                    {
                        pArrow.SetTarget(m_vArrowSettings[a]);
                        m_vArrows[a] = pArrow;
                    }
                }
            }
            ClbFade.DoAlpha(m_vArrows, EZAnimation.ANIM_MODE.FromTo, 0.0f, 1.0f, new EZAnimation.Interpolator(EZAnimation.linear), Defs.DEFAULT_ANIM_DUR / 2, 0);
        }
        else if (m_vArrows != null)
        {
            float fTime = Defs.DEFAULT_ANIM_DUR / 2;
            IColorable[] vArrows = new IColorable[m_vArrows.Length];
            Array.Copy(m_vArrows, vArrows, vArrows.Length);
            ClbFade.DoAlpha(vArrows, EZAnimation.ANIM_MODE.FromTo, 1.0f, 0.0f, new EZAnimation.Interpolator(EZAnimation.linear), fTime, 0);
            for (int a = 0; a < m_vArrows.Length; ++a)
            {
                if (m_vArrows[a] != null)
                {
                    m_vArrows[a].SetTarget(null);
                    // The despawn is delayed by the fade time so the arrow finishes fading out
                    // before it returns to the pool.
                    pPool.Despawn(m_vArrows[a].gameObject, fTime);
                    m_vArrows[a] = null;
                }
            }
        }
        else
        {
            // Without a tracked set of arrows, every arrow in the pool is despawned.
            pPool.DespawnAll();
            Debug.LogWarning("Calling SetArrowsVisible(false) without calling SetArrowsVisible(true) before! Depawning ALL Arrows just in case");
        }
    }

    /// <summary>
    /// NGUITools.MarkParentAsChanged tells the moved widgets that their parent changed, so NGUI
    /// draws them under the popup and later back under the original parent.
    /// </summary>
    public void SetFocus(bool bEnabled)
    {
        if (bEnabled)
        {
            // The null check on saved parents stops a second true from overwriting the stored
            // parents with the popup's transform. Nothing happens if no TutorialPopup is found.
            if (m_vFocusTargets != null && m_vFocusTargetsParent == null)
            {
                TutorialPopup pPopup = UIPopupManager.GetPopup<TutorialPopup>(false);
                if (pPopup != null)
                {
                    Transform pTransform = pPopup.transform;
                    m_vFocusTargetsParent = new Transform[m_vFocusTargets.Length];
                    for (int a = 0; a < m_vFocusTargets.Length; ++a)
                    {
                        if (m_vFocusTargets[a] != null)
                        {
                            m_vFocusTargetsParent[a] = m_vFocusTargets[a].cachedTransform.parent;
                            m_vFocusTargets[a].cachedTransform.parent = pTransform;
                            NGUITools.MarkParentAsChanged(m_vFocusTargets[a].gameObject);
                        }
                    }
                }
            }
        }
        else if (m_vFocusTargets != null && m_vFocusTargetsParent != null)
        {
            for (int a = 0; a < m_vFocusTargets.Length; ++a)
            {
                if (m_vFocusTargets[a] != null)
                {
                    m_vFocusTargets[a].cachedTransform.parent = m_vFocusTargetsParent[a];
                    NGUITools.MarkParentAsChanged(m_vFocusTargets[a].gameObject);
                }
            }
            // Cleared afterwards, so a later SetFocus(true) on this step reparents again.
            m_vFocusTargetsParent = null;
        }
    }
}
