/*
 * Declares an empty Unity component with no fields, methods or handlers.
 */
using UnityEngine;


namespace Prime31
{
	public class StoreKitEventListener : MonoBehaviour
	{
	}
}
