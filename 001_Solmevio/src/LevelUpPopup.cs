/*
 * Plays a level-up celebration for a player. On wake it takes the current player data if none was
 * set, then shows the previous level with the level label and effects hidden. The show coroutine
 * scales the popup in, swipes a trail effect across the screen and pops the level label and the
 * player view. Only after that does it switch the view to the new level. OnShow is called about
 * 1.15 seconds after the scale-in ends (0.5 + 0.1 × 4 + 0.25).
 */
using UnityEngine;
using System.Collections;
public class LevelUpPopup : QuizBasePopup
{
    /// <summary>
    /// Peak scale for the label and player-view pops; each grows to this over 0.2 s and later
    /// shrinks back to 1.
    /// </summary>
    public const float ANIM_SIZE_SCALE = 1.25f;

    [SerializeField]
    protected UIOktLabel m_labelLevel = null;
    [SerializeField]
    protected UIOktLabel m_labelReward = null;
    [SerializeField]
    protected PlayerDataView m_pPlayerDataView = null;
    [SerializeField]
    protected ParticleSystem m_pFXLevelUpTrail = null;
    [SerializeField]
    protected ParticleSystem m_pFXLevelUpStar = null;
    protected Transform m_tTitle = null;

    protected PlayerData m_pPlayerData = null;

    protected override void OnWake()
    {
        base.OnWake();
        // Data set through SetPlayerData before wake is kept; otherwise the manager's current data
        // is used.
        if ((m_pPlayerData == null) && (PlayerDataManager.GetData() != null))
        {
            SetPlayerData(PlayerDataManager.GetData());
        }
        SetLevelUpPre();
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
        StartCoroutine(_DoShowAnimation());
    }
    protected override void DoHideAnimation()
    {
        DoHideAnimationPattern1();
    }

    public void SetPlayerData(PlayerData pPlayerData)
    {
        m_pPlayerData = pPlayerData;
        if(m_pPlayerDataView != null)
        {
            m_pPlayerDataView.SetData(pPlayerData);
        }
        if(m_labelReward != null)
        {
            // The reward shown is the one for the level just reached, formatted with thousands
            // separators. pPlayerData must be non-null here and for the level label.
            LevelData pData = ExperienceSystem.GetLevelData(pPlayerData.GetLevel());
            m_labelReward.text = UtilityScript.ThousandFormat(pData.GetRewardQuantity());
        }
        if(m_labelLevel != null)
        {
            string sText = Solmevio.Localization.Lokaki.GetText((int)GeneralDefine.eGeneralString.LevelUp_Level);
            // The localized template's <Level> token is replaced with the new level; for level 12
            // it becomes the formatted 12.
            sText = sText.Replace("<Level>", UtilityScript.ThousandFormat(pPlayerData.GetLevel()));
            m_labelLevel.text = sText;
        }
    }

    protected void SetLevelUpPre()
    {
        if(m_labelLevel != null)
        {
            m_labelLevel.gameObject.SetActive(false);
        }
        if ((m_pPlayerData != null) && (m_pPlayerDataView != null))
        {
            // The view starts one level below the new one, so 12 shows 11, and the coroutine
            // switches it to the new level during the animation.
            m_pPlayerDataView.SetLevel(m_pPlayerData.GetLevel() - 1);
        }
        if (m_pFXLevelUpTrail != null)
        {
            m_pFXLevelUpTrail.gameObject.SetActive(false);
        }
        if (m_pFXLevelUpStar != null)
        {
            m_pFXLevelUpStar.gameObject.SetActive(false);
        }
    }
    protected IEnumerator _DoShowAnimation()
    {
        GetPanel().alpha = 0; //Hide panel to stop flickering widgets
        yield return null; //Wait for end of frame to update pivots
        ClearAnimator();
        GetPanel().alpha = 1; //Show panel again
        // The popup scales from 1.3 to 1 with a back-out ease over the show duration; the rest of
        // the sequence waits for this to finish.
        m_pMainAnimator = AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, 1.3f * Vector3.one, Vector3.one, new EZAnimation.Interpolator(EZAnimation.backOut), GetShowAnimDur());
        yield return new WaitForSeconds(GetShowAnimDur());
        Vector3 vScreenExtents = GetScreenExtents();
        if (m_pFXLevelUpTrail != null)
        {
            //Starting position
            Vector3 vPos = m_pFXLevelUpTrail.transform.localPosition;
            // The trail starts at 75% of the screen extent to the left; an extent of 640 puts it
            // at x = -480, and after half a second it swipes to +480 over 0.2 s.
            vPos.x = -vScreenExtents.x * 0.75f;
            m_pFXLevelUpTrail.transform.localPosition = vPos;
            m_pFXLevelUpTrail.gameObject.SetActive(true);
            m_pFXLevelUpTrail.Clear(false);
        }
        yield return new WaitForSeconds(0.5f);
        if (m_pFXLevelUpTrail != null)
        {
            //Swipe
            Vector3 vPos = m_pFXLevelUpTrail.transform.localPosition;
            Vector3 vPosFinal = vPos;
            vPosFinal.x = vScreenExtents.x * 0.75f;
            AnimatePosition.Do(m_pFXLevelUpTrail.gameObject, EZAnimation.ANIM_MODE.To, vPosFinal, new EZAnimation.Interpolator(EZAnimation.linear), 0.2f);
        }
        yield return new WaitForSeconds(0.1f);
        if (m_labelLevel != null)
        {
            m_labelLevel.gameObject.SetActive(true);
            AnimateScale.Do(m_labelLevel.gameObject, EZAnimation.ANIM_MODE.To, ANIM_SIZE_SCALE * Vector3.one, new EZAnimation.Interpolator(EZAnimation.linear), 0.2f);
        }
        if (m_pFXLevelUpStar != null)
        {
            m_pFXLevelUpStar.gameObject.SetActive(true);
            m_pFXLevelUpStar.Clear(false);
        }
        // The star burst and a 50-unit horizontal punch of the whole popup happen together with
        // the label pop.
        PunchPosition.Do(gameObject, new Vector3(50, 0, 0), 1.0f);
        yield return new WaitForSeconds(0.1f);
        if (m_pPlayerDataView != null)
        {
            AnimateScale.Do(m_pPlayerDataView.gameObject, EZAnimation.ANIM_MODE.To, ANIM_SIZE_SCALE * Vector3.one, new EZAnimation.Interpolator(EZAnimation.linear), 0.2f);
        }
        yield return new WaitForSeconds(0.1f);
        if (m_labelLevel != null)
        {
            AnimateScale.Do(m_labelLevel.gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, new EZAnimation.Interpolator(EZAnimation.linear), 0.2f);
        }
        yield return new WaitForSeconds(0.1f);
        if (m_pPlayerDataView != null)
        {
            // The new level appears only here, while the view is scaled up, just before it shrinks
            // back to 1.
            m_pPlayerDataView.SetLevel(m_pPlayerData.GetLevel());
            AnimateScale.Do(m_pPlayerDataView.gameObject, EZAnimation.ANIM_MODE.To, Vector3.one, new EZAnimation.Interpolator(EZAnimation.linear), 0.2f);
        }
        yield return new WaitForSeconds(0.25f);
        // OnShow waits a final 0.25 s so the last shrink can finish first.
        OnShow();
    }
}
