/*
 * Shows a theme's localized name and icon texture and keeps the theme so GetThemeData can return
 * it.
 */
using UnityEngine;

/// <summary>
/// Visualization of a Theme Data.
/// </summary>
public class ThemeDataView : Solmevio.Utils.AutoReferenceMonoBehaviour
{
	[SerializeField] protected UILabel		m_labelThemeName	= null;
	[SerializeField] protected UITexture	m_textureThemeIcon	= null;

	// Data.
	protected ThemeData						m_pThemeData		= null;
	[SerializeField] protected bool			m_bAbbreviateName	= false;

	//------------------------------------------------------
	public void SetThemeData(ThemeData pThemeData)
	{
		m_pThemeData	= pThemeData;

		if (m_labelThemeName != null)
		{
			// The theme must not be null; the abbreviation flag picks which localization key the
			// theme supplies for the name.
			m_labelThemeName.text	= Solmevio.Localization.Lokaki.GetText(pThemeData.GetLokakit(m_bAbbreviateName));
		}
		if (m_textureThemeIcon != null)
		{
			m_textureThemeIcon.mainTexture	= QuizTextureFactory.GetThemeTexture(pThemeData.GetNameTexture());
		}
	}

	//------------------------------------------------------
	public ThemeData GetThemeData()
	{
		return m_pThemeData;
	}
}
