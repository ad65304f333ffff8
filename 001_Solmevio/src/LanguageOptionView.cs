/*
 * Shows one selectable language entry: SetLanguageType stores the language and shows its localized
 * name, GetLanguageType returns it, and SetSelected shows or hides the selection sprite.
 */
using UnityEngine;
using Solmevio.Utils;
using Solmevio.Localization;
public class LanguageOptionView : AutoReferenceMonoBehaviour
{
	[SerializeField] protected UILabel m_labelTitle;
	[SerializeField] protected UISprite m_spriteSelected;
	
	protected Lokaki.LANGUAGES m_eLanguage;
	
	public void SetLanguageType(Lokaki.LANGUAGES eLanguage)
	{
		m_eLanguage = eLanguage;
		string sText = QuizUtility.GetEnumLokakiText(eLanguage);
		if(m_labelTitle != null) 
		{
			m_labelTitle.text = sText;
		}
		// The object's name follows the displayed text, so each entry in the hierarchy is named by
		// its language.
		gameObject.name = "LanguageOptionView: " + sText; 
	}
	
	public Lokaki.LANGUAGES GetLanguageType()
	{
		return m_eLanguage;
	}
	
	public void SetSelected(bool bSelected)
	{
		if(m_spriteSelected != null)
		{
			m_spriteSelected.gameObject.SetActive(bSelected);
		}
	}
}
