using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.UI
{
	/// <summary>
	/// Holds the widgets' styles (SpriteStyle) and finds them by name. The instance is the one in the
	/// scene, or a new persistent one (without styles) when the scene has none.
	/// </summary>
	public class SpriteStyleManager : MonoBehaviour
	{
		#region Fields
		private static SpriteStyleManager m_pInstance;

		[SerializeField]
		protected List<SpriteStyle> m_vStyles = new List<SpriteStyle>();
		#endregion

		#region Instance
		public static SpriteStyleManager GetInstance()
		{
			if (!HasInstance())
			{
				GameObject pObject = new GameObject("SpriteStyleManager");
				DontDestroyOnLoad(pObject);
				m_pInstance = pObject.AddComponent<SpriteStyleManager>();
			}
			return m_pInstance;
		}

		/// <summary>
		/// Whether a manager exists (in the scene or made earlier), without making one.
		/// </summary>
		public static bool HasInstance()
		{
			if (m_pInstance == null)
			{
				m_pInstance = FindObjectOfType<SpriteStyleManager>();
			}
			return m_pInstance != null;
		}
		#endregion

		#region Styles
		/// <summary>
		/// The style named sName, or null when there is none.
		/// </summary>
		public SpriteStyle GetStyle(string sName)
		{
			if (string.IsNullOrEmpty(sName))
			{
				return null;
			}
			foreach (SpriteStyle pStyle in m_vStyles)
			{
				if (pStyle != null && pStyle.m_sName == sName)
				{
					return pStyle;
				}
			}
			return null;
		}
		#endregion
	}
}
