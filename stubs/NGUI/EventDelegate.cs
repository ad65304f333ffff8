// Stand-in for NGUI's EventDelegate, written from the game's calls only: a callback kept in the event lists of
// buttons, triggers and progress bars, run by Execute.
using System.Collections.Generic;

/// <summary>
/// A callback that an NGUI event list keeps.
/// </summary>
public class EventDelegate
{
	public delegate void Callback();

	private readonly Callback m_pCallback;

	public EventDelegate(Callback pCallback)
	{
		m_pCallback = pCallback;
	}

	/// <summary>Runs the callback.</summary>
	public void Execute()
	{
		if (m_pCallback != null)
			m_pCallback();
	}

	/// <summary>Runs every callback of the list in order (a callback may change the list).</summary>
	public static void Execute(List<EventDelegate> vList)
	{
		if (vList == null)
			return;
		for (int i = 0; i < vList.Count; ++i)
		{
			EventDelegate pDelegate = vList[i];
			if (pDelegate != null)
				pDelegate.Execute();
		}
	}
}
