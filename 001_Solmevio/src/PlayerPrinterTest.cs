using UnityEngine;
using Solmevio.Patterns;

/// <summary>
/// Component with only an empty Update method.
/// </summary>
public class PlayerPrinterTest: MonoBehaviour
{
	// Update is called once per frame
	void Update () {
	
	}
}
