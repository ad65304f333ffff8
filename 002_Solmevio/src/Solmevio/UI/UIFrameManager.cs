using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds and opens the frames. A frame not in the scene yet is loaded from its prefab
/// (UIOktPanel.GetPanelPrefab) the first time it is asked for; frames open independently of the
/// windows and popups.
/// </summary>
public static class UIFrameManager
{
	#region Fields
	private static readonly Dictionary<Type, UIFrame> m_vFrames = new Dictionary<Type, UIFrame>();
	#endregion

	#region Frames
	/// <summary>
	/// The frame T; with bExistingOnly null when it is not loaded yet, else it is loaded.
	/// </summary>
	public static T GetFrame<T>(bool bExistingOnly = false) where T : UIFrame
	{
		return (T)UIPanelCache.Get(m_vFrames, typeof(T), bExistingOnly);
	}

	/// <summary>
	/// Opens the frame T; null when it has no prefab.
	/// </summary>
	public static T OpenFrame<T>() where T : UIFrame
	{
		T pFrame = GetFrame<T>();
		if (pFrame != null)
		{
			pFrame.Open();
		}
		return pFrame;
	}

	public static bool IsOpen<T>() where T : UIFrame
	{
		T pFrame = GetFrame<T>(true);
		return pFrame != null && pFrame.IsOpen();
	}

	/// <summary>
	/// The frames loaded so far, open or not (a copy).
	/// </summary>
	public static IList<UIFrame> GetAllFrames()
	{
		List<UIFrame> vFrames = new List<UIFrame>();
		foreach (UIFrame pFrame in m_vFrames.Values)
		{
			if (pFrame != null)
			{
				vFrames.Add(pFrame);
			}
		}
		return vFrames;
	}

	public static void CloseAllFrames()
	{
		foreach (UIFrame pFrame in GetAllFrames())
		{
			pFrame.Close();
		}
	}
	#endregion
}
