using UnityEngine;

namespace Solmevio.Utils
{
	/// <summary>
	/// Base of components whose serialized references are wired by name: a field refers to the
	/// child object named like the field (an array field to the children "field[0]", "field[1]"
	/// ...). The scan runs from the editor tooling (EditorOnScanStart, then EditorOnScan); at run
	/// time the references are the serialized ones. The Unity messages are virtual, so subclasses
	/// override them and call the base.
	/// </summary>
	public class AutoReferenceMonoBehaviour : MonoBehaviour, IAutoReference
	{
		#region Unity Messages
		protected virtual void Awake()
		{
		}

		protected virtual void Update()
		{
		}

		protected virtual void OnDestroy()
		{
		}
		#endregion

		#region IAutoReference
		/// <summary>
		/// Called before the scan; subclasses prepare their children here.
		/// </summary>
		public virtual void EditorOnScanStart(bool bInverse)
		{
		}

		/// <summary>
		/// Wires the serialized references to the children named like the fields; with bInverse,
		/// names the referenced objects after the fields instead.
		/// </summary>
		public virtual void EditorOnScan(bool bInverse)
		{
			OktMonoBehaviourUtility.ScanFieldReferences(this, bInverse);
		}
		#endregion
	}
}
