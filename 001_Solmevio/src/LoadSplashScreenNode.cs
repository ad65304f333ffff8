/*
 * Shows the splash screen window and holds the tree until it closes. If the panel prefab exists
 * but is disabled, the node succeeds at once without opening anything; only a missing prefab
 * counts as failure.
 */
using System.Collections;
using UnityEngine;
using Solmevio.CoroutineTrees;


[AddComponentMenu("Solmevio/Trees/Procedural Sections/Splash Screen Load Node")]
public class LoadSplashScreenNode : BaseCoroutineNode
{
    #region Overriden functions
	public override string[] InputContextVariables	{get{return new string[] {									}; }}
	public override string[] OutputContextVariables	{get{return new string[] {									}; }}
	public override string NodeDescription			{get{return "Loads the game's splash screen."; 				}}
	#endregion

	#region Load Window
	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		// open splash screen window
		SplashScreenWindow pWindowPrefab = UIOktPanel.GetPanelPrefab<SplashScreenWindow>();
		if (pWindowPrefab != null)
		{
			if (pWindowPrefab.IsEnabled())
			{
				var pWindow = UIWindowManager.OpenWindow<SplashScreenWindow>();
				// Polled every frame; the node resumes once the window is no longer open, or at
				// once if it could not be opened.
				while (pWindow != null && pWindow.IsOpen())
					yield return null;

				dNotifySuccess("Splash screen loaded!!!");
			}
			else
			{
				dNotifySuccess("Splash screen loaded, but not enabled!");
			}
		}
		else
		{
			dNotifyFailure("Splash screen prefab does not exist!");
		}
	}
	#endregion
}
