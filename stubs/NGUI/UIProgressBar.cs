// Stand-in for NGUI's UIProgressBar, UISlider and UIInput, written from the game's calls only, with the maker's
// UIProgressBar.Value. A bar keeps its value (0..1) and runs onChange when it changes.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bar that shows a value between 0 and 1.
/// </summary>
public class UIProgressBar : UIWidgetContainer
{
	public UIWidget foregroundWidget;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private float m_fValue = 1f;

	public Transform cachedTransform { get { return transform; } }

	/// <summary>The value, kept within 0..1; a change runs onChange.</summary>
	public float value
	{
		get { return m_fValue; }
		set
		{
			float fValue = Mathf.Clamp01(value);
			if (fValue == m_fValue)
				return;
			m_fValue = fValue;
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>The maker's addition: the value, as AnimateFloatValue drives it.</summary>
	public float Value
	{
		get { return value; }
		set { this.value = value; }
	}
}

/// <summary>
/// A progress bar that the user can drag.
/// </summary>
public class UISlider : UIProgressBar
{
}

/// <summary>
/// A text input field.
/// </summary>
public class UIInput : MonoBehaviour
{
	public string defaultText = "";

	private string m_sValue = "";

	public string value
	{
		get { return m_sValue; }
		set { m_sValue = value ?? ""; }
	}
}
