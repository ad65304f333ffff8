/*
 * Debug launcher that shows one button per name until a game starts. A click hides the menu
 * camera, instantiates the prefab at the same index and runs its controller's StartMinigame
 * coroutine on this object. The menu never reappears, because currentGame is never cleared.
 */
using UnityEngine;

public class TestAllMinigames : MonoBehaviour
{

	[SerializeField] protected GameObject[] minigames;
	[SerializeField] protected Camera cam;
	[SerializeField] protected string[] sgames = { "race", "hurdles", "javelin", "long jump", "high jump" };

    protected GameObject currentGame = null;

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}

	private void OnGUI()
	{
		int i;
		int left = 80, top = 220, w = 30, h = 110, deltap = 10, deltaw = 40;
		if (currentGame == null)
		{
			for (i = 0; i < sgames.Length; ++i)
			{
				// The Rect is x 80, y 120+40i, width 220, height 30; the third button (i = 2) sits
				// at y 200.
				if (GUI.Button(new Rect(left, h + i * deltaw + deltap, top, w), sgames[i]))
				{
					cam.gameObject.SetActive(false);
					currentGame = Instantiate(minigames[i]);
					currentGame.SetActive(true);
					var minigame = currentGame.GetComponent<BaseMinigameController>();
					StartCoroutine(minigame.StartMinigame());
				}
			}
		}
	}
}
