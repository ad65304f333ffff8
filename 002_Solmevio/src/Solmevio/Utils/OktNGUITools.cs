using UnityEngine;

namespace Solmevio.Utils
{
	/// <summary>
	/// Helpers for NGUI object trees.
	/// </summary>
	public static class OktNGUITools
	{
		#region Methods
		/// <summary>
		/// Moves tChild under tParent keeping its local position, rotation and scale (the values a
		/// widget is laid out with), and puts it on the parent's layer.
		/// </summary>
		public static void Reparent(Transform tParent, Transform tChild)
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
		#endregion
	}
}
