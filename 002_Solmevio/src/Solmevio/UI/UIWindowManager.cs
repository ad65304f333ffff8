using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Opens the windows and keeps which one is current. A window not in the scene yet is loaded from
/// its prefab (UIOktPanel.GetPanelPrefab) the first time it is asked for. Opening a window puts
/// the current one in the history, which GoBack walks back; a window is never twice in it.
/// </summary>
public static class UIWindowManager
{
	#region Types
	/// <summary>
	/// The way of the last change of window: to a new one, or back to a previous one.
	/// </summary>
	public enum DIRECTION
	{
		Forward,
		Backward,
	}
	#endregion

	#region Fields
	private static readonly Dictionary<Type, UIWindow> m_vWindows = new Dictionary<Type, UIWindow>();
	private static readonly List<UIWindow> m_vHistory = new List<UIWindow>();
	private static UIWindow m_pCurrent;
	private static DIRECTION m_eDirection = DIRECTION.Forward;
	#endregion

	#region Open
	/// <summary>
	/// Opens the window T as the current one; null when it has no prefab.
	/// </summary>
	public static T OpenWindow<T>() where T : UIWindow
	{
		T pWindow = GetWindow<T>();
		if (pWindow != null)
		{
			OpenWindow(pWindow);
		}
		return pWindow;
	}

	/// <summary>
	/// Opens the window whose class is named sType; null when there is no such window.
	/// </summary>
	public static UIWindow OpenWindow(string sType)
	{
		Type pType = typeof(UIWindow).Assembly.GetType(sType);
		if (pType == null || !pType.IsSubclassOf(typeof(UIWindow)))
		{
			Debug.LogError("[UIWindowManager] No window named " + sType);
			return null;
		}
		UIWindow pWindow = GetWindow(pType, false);
		if (pWindow != null)
		{
			OpenWindow(pWindow);
		}
		return pWindow;
	}

	/// <summary>
	/// Makes pWindow the current window; the current one closes and goes to the history.
	/// </summary>
	internal static void OpenWindow(UIWindow pWindow)
	{
		UIWindow pCurrent = GetCurrentWindow();
		if (pWindow == pCurrent && pWindow.IsOpen())
		{
			return;
		}
		m_eDirection = DIRECTION.Forward;
		m_vHistory.Remove(pWindow);
		m_pCurrent = pWindow;
		if (pCurrent != null && pCurrent != pWindow)
		{
			m_vHistory.Add(pCurrent);
			pCurrent.Sleep();
		}
		pWindow.Wake();
	}
	#endregion

	#region Close
	/// <summary>
	/// Closes pWindow; the current window goes back to the previous one when there is one.
	/// </summary>
	internal static bool CloseWindow(UIWindow pWindow)
	{
		if (pWindow == GetCurrentWindow())
		{
			if (GetPrevious() != null)
			{
				GoBack();
				return true;
			}
			m_pCurrent = null;
		}
		return pWindow.Sleep();
	}

	public static void CloseWindow<T>() where T : UIWindow
	{
		T pWindow = GetWindow<T>(true);
		if (pWindow != null)
		{
			CloseWindow(pWindow);
		}
	}

	/// <summary>
	/// Closes the current window without going back: no window is current afterwards.
	/// </summary>
	public static void Close()
	{
		UIWindow pCurrent = GetCurrentWindow();
		m_pCurrent = null;
		if (pCurrent != null)
		{
			pCurrent.Sleep();
		}
	}

	/// <summary>
	/// Closes every window; the current one goes to the history, so that GoBack opens it again
	/// (MinigameManager.FinishMinigame walks back to the window the minigame was started from).
	/// </summary>
	public static void CloseAllWindows()
	{
		if (m_pCurrent != null)
		{
			m_vHistory.Remove(m_pCurrent);
			m_vHistory.Add(m_pCurrent);
		}
		m_pCurrent = null;
		foreach (UIWindow pWindow in new List<UIWindow>(m_vWindows.Values))
		{
			if (pWindow != null)
			{
				pWindow.Sleep();
			}
		}
	}

	/// <summary>
	/// Closes the current window and opens the previous one again; nothing without a previous one.
	/// </summary>
	public static void GoBack()
	{
		UIWindow pPrevious = GetPrevious();
		if (pPrevious == null)
		{
			return;
		}
		m_vHistory.RemoveAt(m_vHistory.Count - 1);
		m_eDirection = DIRECTION.Backward;
		UIWindow pCurrent = GetCurrentWindow();
		m_pCurrent = pPrevious;
		if (pCurrent != null)
		{
			pCurrent.Sleep();
		}
		pPrevious.Wake();
	}

	/// <summary>
	/// Takes pWindow out of the manager (and the history), destroying it with bDestroy.
	/// </summary>
	public static void RemoveWindow(UIWindow pWindow, bool bDestroy)
	{
		UIWindow pKnown;
		if (m_vWindows.TryGetValue(pWindow.GetType(), out pKnown) && pKnown == pWindow)
		{
			m_vWindows.Remove(pWindow.GetType());
		}
		m_vHistory.Remove(pWindow);
		if (m_pCurrent == pWindow)
		{
			m_pCurrent = null;
		}
		if (bDestroy)
		{
			UnityEngine.Object.Destroy(pWindow.gameObject);
		}
	}
	#endregion

	#region Queries
	/// <summary>
	/// The window T; with bExistingOnly null when it is not loaded yet, else it is loaded.
	/// </summary>
	public static T GetWindow<T>(bool bExistingOnly = false) where T : UIWindow
	{
		return (T)GetWindow(typeof(T), bExistingOnly);
	}

	private static UIWindow GetWindow(Type pType, bool bExistingOnly)
	{
		return UIPanelCache.Get(m_vWindows, pType, bExistingOnly);
	}

	public static bool IsOpen<T>() where T : UIWindow
	{
		T pWindow = GetWindow<T>(true);
		return pWindow != null && pWindow.IsOpen();
	}

	public static UIWindow GetCurrentWindow()
	{
		return (m_pCurrent != null) ? m_pCurrent : null;
	}

	/// <summary>
	/// The window GoBack would open, or null.
	/// </summary>
	public static UIWindow GetPrevious()
	{
		m_vHistory.RemoveAll(pWindow => pWindow == null);
		return (m_vHistory.Count > 0) ? m_vHistory[m_vHistory.Count - 1] : null;
	}

	public static DIRECTION GetDirection()
	{
		return m_eDirection;
	}

	public static void ClearHistory()
	{
		m_vHistory.Clear();
	}
	#endregion
}
