/*
 * Applies device settings at startup: the app stops running in the background, the screen may dim
 * after 300 seconds without interaction, the cursor is set up, and the rate-me prompt is enabled
 * on platforms other than web.
 */
using UnityEngine;
using System.Collections;

using Solmevio.CoroutineTrees;
using Solmevio.Patterns;

public class InitSettingsNode : BaseCoroutineNode
{
	public override string[] InputContextVariables
	{
		get
		{
			return new string[0]; 
		}
	}

	public override string NodeDescription
	{
		get
		{
			return "Initializes the game's settings.";
		}
	}

	public override string[] OutputContextVariables
	{
		get
		{
			return new string[0];
		}
	}

	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		Application.runInBackground = false;
		
		Screen.sleepTimeout = 300;
				
		// Success is reported before the remaining setup, which still runs in the same call.
		dNotifySuccess("Successfully init settings!");
		
		GameWebPlatformUtility.SetupCursor();

		if(!QuizUtility.IsWebPlatform())
		{
			//	adding monetizer - Rate Me notification on app exit
			GameRateMeController.Enable();

		}

		yield break;
	}
}
