/// <summary>
/// A part of the screen shown beside the windows and popups (header, loading overlay, banner ...).
/// A frame opens and closes at once: Open activates it and runs OnWake and AfterWake, Close runs
/// OnClose, deactivates it and runs OnSleep. It plays no open or close animation of its own, so
/// IsAnimating is false.
/// </summary>
public abstract class UIFrame : UIOktPanel
{
	#region Fields
	private bool m_bOpen;
	#endregion

	#region UIOktPanel
	public override bool IsOpen()
	{
		return m_bOpen;
	}

	public override bool IsAnimating()
	{
		return false;
	}

	public override void Open()
	{
		if (m_bOpen)
		{
			return;
		}
		m_bOpen = true;
		gameObject.SetActive(true);
		OnWake();
		AfterWake();
	}

	/// <summary>
	/// False when the frame was not open.
	/// </summary>
	public override bool Close()
	{
		if (!m_bOpen)
		{
			return false;
		}
		m_bOpen = false;
		OnClose();
		gameObject.SetActive(false);
		OnSleep();
		return true;
	}
	#endregion
}
