/*
 * Starts the minigame whose controller an earlier node, such as LoadMinigamePrefabNode, stored
 * under the MinigameController context key. The node fails if the key is absent. Otherwise it runs
 * the controller's StartMinigame coroutine to completion, then calls AfterStartMinigame and
 * reports success with the controller's name.
 */
using System;
using System.Collections;
using UnityEngine;
using Solmevio.CoroutineTrees;
using Solmevio.Miscellaneous;

[AddComponentMenu("Solmevio/Trees/Procedural Sections/Start Minigame Node")]
public class StartMinigameNode : BaseCoroutineNode
{
	#region Overriden functions
	protected const string INPUT_MINIGAME_CONTROLLER = "MinigameController";

	public override string[] InputContextVariables		{get{return new string[] { INPUT_MINIGAME_CONTROLLER };}}
	public override string NodeDescription				{get{return "Starts the minigame.";					  }}

	public override string[] OutputContextVariables		{get{return new string[] { };}}
	#endregion

	#region Minigame startup
	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		if (!pContext.ContainsKey(INPUT_MINIGAME_CONTROLLER))
		{
			var sErrorMessage = string.Format("Failed because the {0} context variable doesn't exist!", INPUT_MINIGAME_CONTROLLER);
			dNotifyFailure(sErrorMessage);
			yield break;
		}

		// get minigame controller
		var pMinigameController = pContext.GetValue<BaseMinigameController>(INPUT_MINIGAME_CONTROLLER);
		// The tree stays on this node until StartMinigame finishes, so AfterStartMinigame only
		// runs after the startup sequence.
		yield return StartCoroutine(pMinigameController.StartMinigame());
		if (pMinigameController != null)
			pMinigameController.AfterStartMinigame();
		
		// start minigame
		var sSuccessMessage = string.Format("Successfully started the {0} minigame.", pMinigameController.name);
		dNotifySuccess(sSuccessMessage);
	}
	#endregion
}
