using UnityEngine;

namespace Solmevio.Utils
{
	/// <summary>
	/// Helpers for NGUI object trees (also as extensions of Transform).
	/// </summary>
	public static class OktNGUITools
	{
		#region Methods
		/// <summary>
		/// Moves tChild under tParent keeping its local position, rotation and scale (the values a
		/// widget is laid out with), and puts it on the parent's layer.
		/// </summary>
		public static void Reparent(this Transform tParent, Transform tChild)
		{
			Vector3 vPosition = tChild.localPosition;
			Quaternion qRotation = tChild.localRotation;
			Vector3 vScale = tChild.localScale;

			tChild.parent = tParent;
			tChild.localPosition = vPosition;
			tChild.localRotation = qRotation;
			tChild.localScale = vScale;
			tChild.gameObject.layer = tParent.gameObject.layer;
		}

		/// <summary>
		/// The first transform named sName under tRoot, at any depth (depth first); null when there is none.
		/// </summary>
		public static Transform FindInChildren(this Transform tRoot, string sName)
		{
			foreach (Transform tChild in tRoot)
			{
				Transform tFound = tChild.name == sName ? tChild : tChild.FindInChildren(sName);
				if (tFound != null)
				{
					return tFound;
				}
			}
			return null;
		}
		#endregion
	}
}
