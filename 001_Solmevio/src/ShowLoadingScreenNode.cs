using System;
using UnityEngine;
using System.Collections;
using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Trigger;


/// <summary>
/// Opens the loading screen and advances its bar as each later node of the same tree finishes.
/// </summary>
[AddComponentMenu("Solmevio/Trees/Procedural Sections/Loading Screen Node")]
public class ShowLoadingScreenNode : BaseCoroutineNode
{
	protected CoroutineTree m_pCurrent;
	
	#region Overriden functions
	public override string[] InputContextVariables	{get{return new string[] {											}; }}
	public override string NodeDescription			{get{return "Shows the loading screen.";							}}

	public override string[] OutputContextVariables	{get{return new string[] {											}; }}
	#endregion

	#region Show Loading Screen
	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		// Close everything for loading screen (only once)
		UIWindowManager.Close();
		
		// Open loading window
		LoadingScreenWindow pWindow = UIWindowManager.OpenWindow<LoadingScreenWindow>();
		if (pWindow != null)
		{
			CoroutineTree pCoroutineTree = GetComponentInParent<CoroutineTree>();
			if (pCoroutineTree != null)
			{
					m_pCurrent = pCoroutineTree.OwnerTree;
				
				// Progress counts only nodes after this one; with 10 nodes and this at index 3,
				// the total is 7 less this node, 6.
				BaseCoroutineNode[] vNozes = pCoroutineTree.GetComponentsInChildren<BaseCoroutineNode>();
				
				// escuta/ouvinte de finalizacao de cada nozinho
				OktTriggerManager.RemoveEvent(this);
				OktTriggerManager.AddEvent("Solmevio.CoroutineTrees.Started",	OnStartNode);
				OktTriggerManager.AddEvent("Solmevio.CoroutineTrees.Finished", OnFinishNode);
				
				int iIndex = Array.IndexOf(vNozes, this);
				int iTotal = vNozes.Length;
				if (iIndex != -1)
				{
					iTotal = iTotal - iIndex;
				}

				pWindow.SetTotal(iTotal-1);// Take Off This Node
				pWindow.SetLoadProgress(0.01f, true);
			}
			
			while (pWindow.IsAnimating())
				yield return null;
			
			pWindow.SetVersionLabel(string.Empty);
			dNotifySuccess("Successefully opend the LoadingScreenWindow.");
		}
		else
		{
			dNotifyFailure("Failed get a reference to the LoadingScreenWindow");
		}
	}
	
	protected void OnStartNode(OktTriggerEvent pEvent)
	{
		BaseCoroutineNode pFinishedNode = pEvent.GetParam<BaseCoroutineNode>(0);
		if(pFinishedNode != null)
		{
			LoadingScreenWindow.SetProgessText(pFinishedNode.Name);
		}
	}
	
	protected void OnFinishNode(OktTriggerEvent pEvent)
	{
		// Get params
		var pFinishedNode = pEvent.GetParam<BaseCoroutineNode>(0);
		if(pFinishedNode == null)
		{
			return;
		}

		// Nodes of other trees do not move the bar.
		if (pFinishedNode.OwnerTree != m_pCurrent)
		{
			return;
		}

		// Increment progress bar
		var fCurrent = 0.0f;
		// Past halfway the bar advances with its animation flag set to true, before that with
		// false.
		if (LoadingScreenWindow.GetProgress() > 0.5f)
			fCurrent = LoadingScreenWindow.AddProgress(1.0f, true);
		else
			fCurrent = LoadingScreenWindow.AddProgress(1.0f, false);

		// Check if this is the end node
		bool bIsLast = false;
		if (fCurrent >= 1.0f)
		{
			// Progress Bar full, END!
			bIsLast = true;
		}
		else if (pFinishedNode != null)
		{
			// Check if it was the last node (after this trigger, no parent remains)
			if ((pFinishedNode.Parent == null) ||   // Loading the main menu (game end!?)
				(pFinishedNode.Parent.IsDone))      // The tree is over
			{
				bIsLast = true;
			}
		}
		else
		{
			bIsLast = true;
		}

		// If the node is the last, remove it. There is no longer anything to do
		if (bIsLast)
		{
			OktTriggerManager.RemoveEvent(this);
		}
	}
	#endregion
}
