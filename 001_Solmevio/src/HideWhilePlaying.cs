/*
 * Tags its object EditorOnly and deactivates it while the game plays.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class HideWhilePlaying : MonoBehaviour {

	public void Awake() {
		gameObject.tag = "EditorOnly";

		if(Application.isPlaying) {
			gameObject.SetActive(false);
		}

	}
}
