/*
 * Plays the walk of the player's marker from one mission node to the next on the mission map, then
 * closes itself. The mission comes from SetMissionToGo, and the walk starts on wake, or at once if
 * the popup is already open. The coroutine locks camera input during the walk and OnClose unlocks
 * it with the same key. Back input is disabled, and the popup closes after the coroutine whether
 * or not a walk took place.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Localization;
using Solmevio.Patterns;

public class PlayerWalkPopup : UIPopup
{
    #region vars
    protected MissionData m_pMissionData;
    #endregion

    #region Main
    protected override void OnWake()
    {
        base.OnWake();

        // animate player walking to mission
        AnimateGoToMission(this.m_pMissionData);
    }

    protected override void AfterWake()
    {
        base.AfterWake();
    }

    protected override void OnClose()
    {
        base.OnClose();

        if (UIOktCamera.HasInstance())
        {
            UIOktCamera.GetInstance().UnlockInput("PlayerWalkPopup.Animation", true);
        }
    }

    protected override void OnSleep()
    {
        base.OnSleep();
    }
    #endregion

    #region animations

    protected override void DoShowAnimation()
    {
        // Calls OnShow directly, with no animation pattern.
        OnShow();
    }

    protected override void DoHideAnimation()
    {
        /// delay a little bit! so we can load new daily challenge infos after the user went to the mission
        Solmevio.Utils.Scheduler.Execute(() =>
        {
            OnHide();
        });
    }
    #endregion

    protected override bool IsBackInputEnabled()
    {
        return false;
    }

    #region mine
    public void SetMissionToGo(MissionData pMissionData)
    {
        this.m_pMissionData = pMissionData;

        if (this.IsOpen() == true)
        {
            AnimateGoToMission(pMissionData);
        }
    }
    
    public void AnimateGoToMission(int iIndex)
    {
        StartCoroutine(_AnimateGoToMission(iIndex));
    }

    public void AnimateGoToMission(MissionData pMissionData)
    {
        if (pMissionData != null)
        {
            int iIndex = pMissionData.GetIndex();
            AnimateGoToMission(iIndex);
        }
    }

    protected IEnumerator _AnimateGoToMission(int iIndex)
    {
        // get data to move the mission to the mission.
        MissionMapWindow pWindow = UIWindowManager.GetWindow<MissionMapWindow>(true);

        if (pWindow != null && pWindow.GetMapLineGenerator() != null)
        {
            MissionDataView[] vAll = pWindow.GetMapLineGenerator().GetMissionDataViewAll();            
            // The walk needs a previous node, so index 0 and indices past the end are skipped.
            // Index 3 with five views walks from view 2 to view 3.
            if (vAll != null && iIndex > 0 && vAll.Length > 1 && iIndex < vAll.Length)
            {
                PlayerDataView pPlayerDataView = pWindow.GetPlayerDataView();
                MissionDataView pPrevious = vAll[iIndex-1];
                MissionDataView pCurrent = vAll[iIndex];

                // If the player view already sits on the target node there is nothing to walk, and
                // the coroutine goes straight to closing.
                if (pPlayerDataView != null && pPrevious != null && pCurrent != null && pCurrent.GetPlayerDataView() != pPlayerDataView)
                {
                    if (UIOktCamera.HasInstance())
                    {
                        // OnClose unlocks with this same key string, so the two must change
                        // together.
                        UIOktCamera.GetInstance().LockInput("PlayerWalkPopup.Animation");
                    }

                    pWindow.SnapToMission(pCurrent);                    

                    // remove player from displaying on previous
                    pPrevious.SetPlayerDataView(pPlayerDataView);
                    pPrevious.SetPlayerDataView(null, true);

                    // delay a bit to let the user see the enemies mission being ended first
                    yield return new WaitForSeconds(0.5f);

                    float fStart  = pPrevious.GetNodeDistanceOut();
                    float fEnd    = pCurrent.GetNodeDistanceIn();
                    // The duration is three seconds per unit of line distance, so a walk from 10
                    // to 12 takes 6 seconds.
                    float fDuration = (fEnd - fStart) * 3;

                    // animate player walking to next mission
                    ClbAnimatePositionLine.Do(pPlayerDataView.gameObject, EZAnimation.ANIM_MODE.FromTo, fStart, fEnd, pWindow,
                                    new EZAnimation.Interpolator(EZAnimation.linear), fDuration, 0f, null);

                    // Waiting the same duration means the marker is attached to the new node only
                    // after the movement has finished.
                    yield return new WaitForSeconds(fDuration);

                    // add player to new mission
                    pCurrent.SetPlayerDataView(pPlayerDataView, true);

                    // delay again
                    yield return new WaitForSeconds(0.5f);
                }
            }
        }

        // Cleared so a later wake does not replay the same walk.
        this.m_pMissionData = null;

        // Waits one frame before closing.
        yield return null;

        Close();
    }
    #endregion
}
