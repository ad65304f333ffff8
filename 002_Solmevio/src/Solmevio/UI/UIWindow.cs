using UnityEngine;

/// <summary>
/// A screen of the game. One window is current at a time: Open makes this window the current one
/// through the UIWindowManager (the window before it goes to the history), Close goes back to the
/// previous one. A window fades its panel in when it opens and out when it closes; IsAnimating is
/// true meanwhile. OnWake runs when the fade in starts and AfterWake when it ends; OnClose runs
/// when the fade out starts and OnSleep, with the window deactivated, when it ends.
/// </summary>
public abstract class UIWindow : UIOktPanel
{
	#region Constants
	/// <summary>
	/// Seconds of the fade in and of the fade out.
	/// </summary>
	private const float FADE_DURATION = 0.2f;
	#endregion

	#region Fields
	private bool m_bOpen;
	private bool m_bAnimating;
	#endregion

	#region UIOktPanel
	public override bool IsOpen()
	{
		return m_bOpen;
	}

	public override bool IsAnimating()
	{
		return m_bAnimating;
	}

	/// <summary>
	/// Makes this window the current one.
	/// </summary>
	public override void Open()
	{
		UIWindowManager.OpenWindow(this);
	}

	/// <summary>
	/// Closes the window. The current window goes back to the previous one when there is one.
	/// False when the window was not open.
	/// </summary>
	public override bool Close()
	{
		return UIWindowManager.CloseWindow(this);
	}
	#endregion

	#region Input
	/// <summary>
	/// The back input: goes back to the previous window.
	/// </summary>
	protected virtual void OnInputBack()
	{
		UIWindowManager.GoBack();
	}
	#endregion

	#region Transitions
	/// <summary>
	/// Shows the window (the manager's part of Open).
	/// </summary>
	internal void Wake()
	{
		if (m_bOpen)
		{
			return;
		}
		m_bOpen = true;
		m_bAnimating = true;
		gameObject.SetActive(true);
		OnWake();
		ClbFade.DoAlpha(GetPanel(), EZAnimation.ANIM_MODE.FromTo, 0f, 1f, EZAnimation.linear, FADE_DURATION, 0f, null, OnFadeIn);
	}

	/// <summary>
	/// Hides the window (the manager's part of Close); false when it was not open.
	/// </summary>
	internal bool Sleep()
	{
		if (!m_bOpen)
		{
			return false;
		}
		m_bOpen = false;
		m_bAnimating = true;
		OnClose();
		ClbFade.DoAlpha(GetPanel(), EZAnimation.ANIM_MODE.To, 0f, EZAnimation.linear, FADE_DURATION, 0f, null, OnFadeOut);
		return true;
	}

	private void OnFadeIn(EZAnimation pAnimation)
	{
		m_bAnimating = false;
		AfterWake();
	}

	private void OnFadeOut(EZAnimation pAnimation)
	{
		m_bAnimating = false;
		gameObject.SetActive(false);
		OnSleep();
	}
	#endregion
}
