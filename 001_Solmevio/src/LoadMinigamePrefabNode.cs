/*
 * Loads a minigame prefab from Resources, instantiates it, and publishes its
 * BaseMinigameController in the tree context under MinigameController, which StartMinigameNode
 * reads next. The name comes from the MinigameName context variable when present, otherwise from
 * the serialized field. The asset path is the Prefabs/Minigames/ folder plus that name. The load
 * is asynchronous and polled every frame. An exception while starting the load, a missing asset,
 * or a prefab without the controller on its root each end the step with a failure message.
 */
using System;
using System.Collections;
using UnityEngine;
using Solmevio.CoroutineTrees;

[AddComponentMenu("Solmevio/Trees/Procedural Sections/Load Minigame Prefab Node")]
public class LoadMinigamePrefabNode : BaseCoroutineNode
{
	protected const string INPUT_MINIGAME_NAME = "MinigameName";
	protected const string OUTPUT_MINIGAME_CONTROLLER = "MinigameController";
	protected const string MINIGAME_PREFABS_RESOURCE_PATH = "Prefabs/Minigames/";

	[SerializeField]
	protected string m_sMinigameName;
	
	#region Overriden functions
	public override string[] InputContextVariables			{get{return new string[] { INPUT_MINIGAME_NAME };													}}
	public override string[] OutputContextVariables			{get{return new string[] { OUTPUT_MINIGAME_CONTROLLER  };											}}
	public override string NodeDescription					{get{return "Loads a minigame prefab.";																}}
	#endregion

	#region Load Minigame Prefab
	protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, System.Action<string> dNotifySuccess, System.Action<string> dNotifyFailure)
	{
		if (pContext.ContainsKey(INPUT_MINIGAME_NAME))
		{
			// A context value overwrites the serialized name, so later runs without the variable
			// reuse the last name written here.
			m_sMinigameName = pContext[INPUT_MINIGAME_NAME].ToString();
		}
		
		// load minigame prefab
		var sMinigamePath = MINIGAME_PREFABS_RESOURCE_PATH+ m_sMinigameName;
		ResourceRequest pRequest = null;
		try
		{
			pRequest = Resources.LoadAsync<GameObject>(sMinigamePath);
		}
		catch (Exception pException)
		{
			var sErrorMessage = string.Format("Failed due to exception [{0}]!", pException.GetType().Name);
			sErrorMessage += "\n";
			sErrorMessage += string.Format("ExceptionMessage: {0}", pException.Message);
			
			dNotifyFailure(sErrorMessage);
			yield break;
		}
		
		while (!pRequest.isDone)
			yield return null;
		
		var pLoadedAsset = pRequest.asset as GameObject;
		if(pLoadedAsset == null)
		{
			var sErrorMessage = string.Format("Failed due to null Minigame Prefab! Check if the {0} minigame's prefab exists.", m_sMinigameName);
			dNotifyFailure(sErrorMessage);
			yield break;
		}
		
		// get controller from prefab
		var pMinigameController = (Instantiate(pLoadedAsset) as GameObject).GetComponent<BaseMinigameController>();
		if (pMinigameController != null)
		{
			// Unity appends (Clone) to instantiated names; cutting the string at its index
			// restores the prefab name, so Quiz(Clone) becomes Quiz.
			pMinigameController.name = pMinigameController.name.Remove(pMinigameController.name.IndexOf("(Clone)"));
			InjectInContext(pContext, OUTPUT_MINIGAME_CONTROLLER, pMinigameController);
		}
		else
		{
			var sErrorMessage = string.Format("Failed to find component BaseMinigameController in the loaded prefab [{0}]!", pLoadedAsset.name);
			dNotifyFailure(sErrorMessage);
			yield break;
		}

		var sSuccessMessage = string.Format("Loaded Minigame: [{0}]", m_sMinigameName);
		dNotifySuccess(sSuccessMessage);
	}
	#endregion
}
