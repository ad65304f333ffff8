using UnityEngine;

namespace Solmevio.Debug
{
	/// <summary>
	/// The textures of the web build's mouse cursor: m_pDefault normally, m_pOnPress while a button
	/// is held. Nothing is drawn here: the host has no screen.
	/// </summary>
	public class OktCustomCursor : MonoBehaviour
	{
		#region Fields
		public Texture2D m_pDefault;
		public Texture2D m_pOnPress;
		#endregion
	}
}
