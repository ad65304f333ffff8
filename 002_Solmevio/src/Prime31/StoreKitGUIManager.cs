/*
 * Declares an empty component deriving from MonoBehaviourGUI, adding no members.
 */
using UnityEngine;


namespace Prime31
{
	public class StoreKitGUIManager : MonoBehaviourGUI
	{
	}
}
