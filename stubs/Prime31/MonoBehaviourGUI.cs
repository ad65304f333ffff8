// Stand-in for Prime31's MonoBehaviourGUI (namespace Prime31), written from the game's calls: only
// the base class of the project's empty StoreKitGUIManager. StoreKit itself can't be had here.
using UnityEngine;

namespace Prime31
{
	public class MonoBehaviourGUI : MonoBehaviour
	{
	}
}
