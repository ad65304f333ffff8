/*
 * Minimal controller that sets 3 stars and a score of 500, opens the gift window and calls
 * FinishMinigame by name after 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using ExtensionsDotNET;
using UnityEngine;

public class TestMinigameController : BaseMinigameController
{
	

	public override IEnumerator StartMinigame()
	{
		Debug.Log("Started this great minigame that does freaking nothing.");
		Stars = 3;
		Score = 500;
		UIWindowManager.OpenWindow<GiftWindow>(); 
		Invoke("FinishMinigame", 1.5f);
		yield break;
	}

}
