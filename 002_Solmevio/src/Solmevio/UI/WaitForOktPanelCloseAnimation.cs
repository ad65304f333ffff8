using System.Collections;

/// <summary>
/// Yielded from a coroutine: waits while the panel plays its close animation.
/// </summary>
public class WaitForOktPanelCloseAnimation : IEnumerator
{
	#region Fields
	protected UIOktPanel m_pPanel;
	#endregion

	#region Constructor
	public WaitForOktPanelCloseAnimation(UIOktPanel pPanel)
	{
		m_pPanel = pPanel;
	}
	#endregion

	#region IEnumerator
	public object Current
	{
		get { return null; }
	}

	/// <summary>
	/// True (wait one more frame) while the panel is animating.
	/// </summary>
	public bool MoveNext()
	{
		return m_pPanel != null && m_pPanel.IsAnimating();
	}

	public void Reset()
	{
	}
	#endregion
}
