using System;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Patterns;
using Solmevio.Spawnpool;

/// <summary>
/// Keeps the popups: the open ones, in the order they opened (the last is the current one, over
/// the others), and the queue of popups waiting for no popup to be open. A popup not in the scene
/// yet is loaded from its prefab (UIOktPanel.GetPanelPrefab) the first time it is asked for.
/// </summary>
public class UIPopupManager : SingletonComponent<UIPopupManager>
{
	#region Types
	/// <summary>
	/// Called with a queued popup when its turn comes, to open it.
	/// </summary>
	public delegate void DelegateCommand(UIPopup pPopup);

	private class QueuedPopup
	{
		public UIPopup m_pPopup;
		public DelegateCommand m_dCommand;
		public int m_iPriority;
	}
	#endregion

	#region Fields
	/// <summary>
	/// Full-screen sprites (shadows, black screens) put under the main panel parent.
	/// </summary>
	[SerializeField]
	protected SpawnPool m_pBackgroundsPool;

	protected readonly Dictionary<Type, UIPopup> m_vPopups = new Dictionary<Type, UIPopup>();
	protected readonly List<UIPopup> m_vOpenPopups = new List<UIPopup>();
	private readonly List<QueuedPopup> m_vQueue = new List<QueuedPopup>();
	private bool m_bProcessingQueue;
	#endregion

	#region Popups
	/// <summary>
	/// The popup T; with bExistingOnly null when it is not loaded yet, else it is loaded.
	/// </summary>
	public static T GetPopup<T>(bool bExistingOnly = false) where T : UIPopup
	{
		return (T)UIPanelCache.Get(GetInstance().m_vPopups, typeof(T), bExistingOnly);
	}

	/// <summary>
	/// Opens the popup T over the open ones; null when it has no prefab.
	/// </summary>
	public static T OpenPopup<T>() where T : UIPopup
	{
		T pPopup = GetPopup<T>();
		if (pPopup != null)
		{
			pPopup.Open();
		}
		return pPopup;
	}

	public static bool IsOpen<T>() where T : UIPopup
	{
		T pPopup = GetPopup<T>(true);
		return pPopup != null && pPopup.IsOpen();
	}

	/// <summary>
	/// Takes pPopup out of the manager (open list and queue), destroying it with bDestroy.
	/// </summary>
	public static void RemovePopup(UIPopup pPopup, bool bDestroy)
	{
		UIPopupManager pManager = GetInstance();
		UIPopup pKnown;
		if (pManager.m_vPopups.TryGetValue(pPopup.GetType(), out pKnown) && pKnown == pPopup)
		{
			pManager.m_vPopups.Remove(pPopup.GetType());
		}
		pManager.m_vOpenPopups.Remove(pPopup);
		pManager.m_vQueue.RemoveAll(pItem => pItem.m_pPopup == pPopup);
		if (bDestroy)
		{
			Destroy(pPopup.gameObject);
		}
	}
	#endregion

	#region Open Popups
	/// <summary>
	/// The popup opened last among the open ones, or null.
	/// </summary>
	public UIPopup GetCurrentPopup()
	{
		IList<UIPopup> vOpen = GetOpenPopups();
		return (vOpen.Count > 0) ? vOpen[vOpen.Count - 1] : null;
	}

	/// <summary>
	/// The open popups (closing ones included), the oldest first (a copy).
	/// </summary>
	public IList<UIPopup> GetOpenPopups()
	{
		m_vOpenPopups.RemoveAll(pPopup => pPopup == null);
		return new List<UIPopup>(m_vOpenPopups);
	}

	/// <summary>
	/// Whether no popup is open (or closing).
	/// </summary>
	public bool IsFreePopup()
	{
		return GetOpenPopups().Count == 0;
	}

	/// <summary>
	/// Empties the queue and closes every open popup.
	/// </summary>
	public void Clear()
	{
		m_vQueue.Clear();
		foreach (UIPopup pPopup in GetOpenPopups())
		{
			pPopup.Close();
		}
	}

	internal void AddOpenPopup(UIPopup pPopup)
	{
		m_vOpenPopups.Remove(pPopup);
		m_vOpenPopups.Add(pPopup);
	}

	internal void RemoveOpenPopup(UIPopup pPopup)
	{
		m_vOpenPopups.Remove(pPopup);
	}
	#endregion

	#region Queue
	/// <summary>
	/// Queues pPopup after the queued popups of its priority or higher, then opens queued popups
	/// if no popup is open. A popup that is open or waiting already gets no second turn: what is
	/// added to it shows in the turn it has.
	/// </summary>
	internal void Enqueue(UIPopup pPopup, DelegateCommand dCommand, int iPriority)
	{
		if (pPopup.IsOpen() || m_vQueue.Exists(pItem => pItem.m_pPopup == pPopup))
		{
			return;
		}
		int iIndex = m_vQueue.FindIndex(pItem => pItem.m_iPriority < iPriority);
		QueuedPopup pQueued = new QueuedPopup { m_pPopup = pPopup, m_dCommand = dCommand, m_iPriority = iPriority };
		m_vQueue.Insert((iIndex < 0) ? m_vQueue.Count : iIndex, pQueued);
		ProcessQueue();
	}

	/// <summary>
	/// While no popup is open, gives the next queued popup its turn: its command, or Open.
	/// </summary>
	internal void ProcessQueue()
	{
		if (m_bProcessingQueue)
		{
			return;
		}
		m_bProcessingQueue = true;
		try
		{
			while (m_vQueue.Count > 0 && IsFreePopup())
			{
				QueuedPopup pQueued = m_vQueue[0];
				m_vQueue.RemoveAt(0);
				if (pQueued.m_pPopup == null)
				{
					continue;
				}
				if (pQueued.m_dCommand != null)
				{
					pQueued.m_dCommand(pQueued.m_pPopup);
				}
				else
				{
					pQueued.m_pPopup.Open();
				}
			}
		}
		finally
		{
			m_bProcessingQueue = false;
		}
	}
	#endregion

	#region Backgrounds
	/// <summary>
	/// The pool of full-screen sprites; made, with a blank sprite as its prefab, when there is none.
	/// </summary>
	public SpawnPool GetBackgroundsPool()
	{
		if (m_pBackgroundsPool == null)
		{
			GameObject pPrefab = new GameObject("Background");
			pPrefab.AddComponent<UISprite>();
			pPrefab.SetActive(false);
			pPrefab.transform.parent = transform;
			m_pBackgroundsPool = SpawnPool.Create<SpawnPool>(pPrefab, "BackgroundsPool");
			m_pBackgroundsPool.transform.parent = transform;
		}
		return m_pBackgroundsPool;
	}

	/// <summary>
	/// The parent of the full-screen sprites: the manager's object.
	/// </summary>
	public Transform GetMainPanelParent()
	{
		return transform;
	}
	#endregion
}
