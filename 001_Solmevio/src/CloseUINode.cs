/*
 * Closes open UI in three ordered passes: popups first, then windows, then frames. Each pass runs
 * as a nested coroutine that finishes before the next one starts. A pass is gated by one of the
 * public flags; it triggers the close through the matching manager, then polls the affected
 * elements every 0.01 seconds until none reports IsAnimating. Success is only reported after every
 * watched closing animation has ended.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Trigger;


[AddComponentMenu("Solmevio/Trees/Procedural Sections/Close UI Node")]
public class CloseUINode : BaseCoroutineNode
{
	public bool m_bCloseAllFrames = true;
	public bool m_bCloseAllPopups = true;
	public bool m_bCloseAllWindows = true;
	/// <summary>
	/// Only consulted when m_bCloseAllWindows is false; in that case just the current window is
	/// closed, through GoBack.
	/// </summary>
	public bool m_bCloseCurrentWindow = true;

    #region Overriden functions
	public override string[] InputContextVariables	{get{return new string[] { 														}; }}
	public override string[] OutputContextVariables	{get{return new string[] { 														}; }}
	public override string NodeDescription			{get{return "Closes all the selected UIs."; 									}}
	#endregion

	#region Close UI
	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		// close all popups
		yield return StartCoroutine(HandlePopupsClosing());

		// close all windows
		yield return StartCoroutine(HandleWindowsClosing());

		// close all frames
		yield return StartCoroutine(HandleFramesClosing());

		// finish node
		dNotifySuccess("Successfully closed the UI.");
	}

	protected IEnumerator HandlePopupsClosing()
	{
		if (m_bCloseAllPopups)
		{
			// The open list is captured before Clear so the popups that are now closing can still
			// be polled for their animations.
			IList<UIPopup> lPopUpLists = UIPopupManager.GetInstance().GetOpenPopups();
			UIPopupManager.GetInstance().Clear();

			bool bPopupIsAnimating = true;
			// The inner loop stops at the first popup still animating. The 0.01 second wait runs
			// once per pass even when nothing animates, so this always takes at least one step.
			while (bPopupIsAnimating)
			{
				bPopupIsAnimating = false;

				for (int i = 0; i < lPopUpLists.Count; i++)
				{
					bPopupIsAnimating = lPopUpLists[i].IsAnimating();
					if (bPopupIsAnimating)
						break;
				}

				yield return new WaitForSeconds(0.01f);
			}
		}

	}

	protected IEnumerator HandleFramesClosing()
	{
		if (m_bCloseAllFrames)
		{
			IList<UIFrame> lFrameList = UIFrameManager.GetAllFrames();
			UIFrameManager.CloseAllFrames();
			
			bool bFrameIsAnimating = true;
			while (bFrameIsAnimating)
			{
				bFrameIsAnimating = false;
				
				// verificar se todos frames terminaram de animar
				for (int i = 0; i < lFrameList.Count; i++)
				{
					bFrameIsAnimating = lFrameList[i].IsAnimating();
					if (bFrameIsAnimating)
						break;
				}

				yield return new WaitForSeconds(0.01f);
			}
		}
	}


	protected IEnumerator HandleWindowsClosing()
	{
		if (m_bCloseAllWindows)
		{
			// close all windows
			UIWindow pLastOpenWindow = UIWindowManager.GetCurrentWindow();
			// Only the window that was current before closing is watched; other windows closing at
			// the same time are not polled.
			UIWindowManager.CloseAllWindows();
			
			// wait animation end
			while (pLastOpenWindow.IsAnimating())
				yield return new WaitForSeconds(0.01f);
		}
		else if (m_bCloseCurrentWindow)
		{
			UIWindow pCurrentWindow = UIWindowManager.GetCurrentWindow();
			UIWindowManager.GoBack();
			
			while (pCurrentWindow.IsAnimating())
				yield return new WaitForSeconds(0.01f);
		}
	}
	#endregion
}
