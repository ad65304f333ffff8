using Solmevio.Localization;
using UnityEngine;
using System.Collections.Generic;
using Solmevio.Services;
using System;

/// <summary>
/// Counted overlay: each ShowLoading must be matched by a CloseLoading; the frame closes only when
/// the count reaches zero.
/// </summary>
public class Loading
{
	private static int m_iLockCount = 0;
	private static List<string> m_listLabels = new List<string>();

	private static System.Action m_delOnTimeout;
	private static System.Action m_delCancelDelegate;

	private static LoadingScreenFrame m_pOpenFrame = null;

	public static void ShowLoading(System.Action delOnTimeOut)
	{
		ShowLoading(false, Lokaki.GetText(25), string.Empty, null, delOnTimeOut);
	}

	public static void ShowLoading()
	{
		ShowLoading(false, Lokaki.GetText(25), string.Empty, null, null);
	}

	public static void ShowLoading(string sTitle, string sInfo)
	{
		ShowLoading(false, sTitle, sInfo, null, null);
	}

	public static void ShowLoading(string sTitle, string sInfo, System.Action delOntimeOut)
	{
		ShowLoading(false, sTitle, sInfo, null, delOntimeOut);
	}

	public static void ShowLoading(bool bEnableClose, System.Action delOnCancel, System.Action delOntimeOut)
	{
		ShowLoading(bEnableClose, Lokaki.GetText(25), string.Empty, delOnCancel, delOntimeOut);
	}

	public static void ShowLoading(bool bEnableClose, string sTitle, string sText, System.Action delOnCancel, System.Action delOntimeOut = null)
	{
		// Counted even when the frame is already open; then the new title, delegates and buttons
		// are ignored.
		++m_iLockCount;
		if (m_pOpenFrame == null || !m_pOpenFrame.IsOpen())
		{
			// Cancel delegates accumulate across openings and are never removed here.
			m_delCancelDelegate += delOnCancel;
			m_pOpenFrame = UIFrameManager.GetFrame<LoadingScreenFrame>();
			m_pOpenFrame.SetMessage(sTitle, sText, null, null);
			m_pOpenFrame.SetButtonsEnabled(bEnableClose, bEnableClose);
			m_pOpenFrame.SetDelegates(delOnCancel, delOntimeOut);
			m_pOpenFrame.Open();
		}
	}

	public static void ClearLoading()
	{
		// Reset to 0 first, so the decrement in CloseLoading takes it to -1, which is clamped and
		// closes the frame.
		m_iLockCount = 0;
		CloseLoading();
	}

	public static void CloseLoading()
	{
		--m_iLockCount;

		// Extra closes never leave the count negative.
		if (m_iLockCount <= 0)
		{
			m_iLockCount = 0;
			if (m_pOpenFrame != null)
			{
				m_pOpenFrame.Close();
			}
		}
	}

	public static bool IsShowLoading()
	{
		return m_iLockCount > 0;
	}

	/**
	 * Show Loading Frame for a given key. If in fTime not closed it will be closed automatically.
	 */
	public static void ShowLoadingWithTimeout(string sKey, float fTime = 5f)
	{
		// already locked?
		if (!Solmevio.Utils.Scheduler.IsExecuting(sKey))
		{
			// Only one lock per key: while the key's command is scheduled, repeat calls add
			// nothing to the count.
			Loading.ShowLoading();
			// execute with scheduler (managed)
			Solmevio.Utils.Scheduler.ManagedExecute(sKey, () => 
				{
					Loading.CloseLoading();
				}, fTime);
		}
	}

	/**
	 * Close specific lock with a given key.
	 */
	public static void CloseLoading(string sKey)
	{
		// Only a key still locked is counted down, so closing a key after its timeout already fired
		// leaves other callers' locks alone.
		if (Solmevio.Utils.Scheduler.IsExecuting(sKey))
		{
			Solmevio.Utils.Scheduler.CancelManagedCommand(sKey);
			Loading.CloseLoading();
		}
	}
}
