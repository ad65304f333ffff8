using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.Patterns;

namespace Solmevio.Utils
{
	/// <summary>
	/// Runs work on later frames through the coroutines of one persistent object. Managed commands
	/// carry a key: while one is pending under a key, IsExecuting(key) is true, and it can be
	/// cancelled by that key.
	/// </summary>
	public class Scheduler : SingletonComponent<Scheduler>
	{
		#region Fields
		/// <summary>
		/// The pending managed commands: key to the token of the command scheduled last. They live
		/// and die with the scheduler's object, as its coroutines do.
		/// </summary>
		protected readonly Dictionary<string, object> m_vManaged = new Dictionary<string, object>();
		#endregion

		#region Execute
		/// <summary>
		/// Runs pCommand on the next frame.
		/// </summary>
		public static void Execute(Action pCommand)
		{
			Execute(pCommand, (YieldInstruction)null);
		}

		/// <summary>
		/// Runs pCommand once pWait is over; a null pWait waits one frame.
		/// </summary>
		public static void Execute(Action pCommand, YieldInstruction pWait)
		{
			GetInstance().StartCoroutine(_Execute(pCommand, pWait));
		}

		/// <summary>
		/// Runs pCommand after fDelay seconds of game time.
		/// </summary>
		public static void Execute(Action pCommand, float fDelay)
		{
			Execute(pCommand, new WaitForSeconds(fDelay));
		}

		/// <summary>
		/// Runs a coroutine on the scheduler's object, so it outlives the caller's object.
		/// </summary>
		public static void Execute(IEnumerator pRoutine)
		{
			GetInstance().StartCoroutine(pRoutine);
		}

		/// <summary>
		/// Sets pObject active or inactive after fDelay seconds.
		/// </summary>
		public static void ActiveObject(GameObject pObject, bool bActive, float fDelay)
		{
			Execute(() =>
			{
				if (pObject != null)
				{
					pObject.SetActive(bActive);
				}
			}, fDelay);
		}

		private static IEnumerator _Execute(Action pCommand, YieldInstruction pWait)
		{
			yield return pWait;
			pCommand();
		}
		#endregion

		#region Managed
		/// <summary>
		/// Runs pCommand after fDelay seconds under sKey. A command already pending under sKey is
		/// replaced.
		/// </summary>
		public static void ManagedExecute(string sKey, Action pCommand, float fDelay)
		{
			object pToken = new object();
			GetInstance().m_vManaged[sKey] = pToken;
			GetInstance().StartCoroutine(_ManagedExecute(sKey, pToken, pCommand, fDelay));
		}

		/// <summary>
		/// Whether a managed command is pending under sKey.
		/// </summary>
		public static bool IsExecuting(string sKey)
		{
			return GetInstance().m_vManaged.ContainsKey(sKey);
		}

		/// <summary>
		/// Drops the managed command pending under sKey, if any.
		/// </summary>
		public static void CancelManagedCommand(string sKey)
		{
			GetInstance().m_vManaged.Remove(sKey);
		}

		private static IEnumerator _ManagedExecute(string sKey, object pToken, Action pCommand, float fDelay)
		{
			yield return new WaitForSeconds(fDelay);
			Dictionary<string, object> vManaged = GetInstance().m_vManaged;
			object pCurrent;
			if (vManaged.TryGetValue(sKey, out pCurrent) && pCurrent == pToken)
			{
				// The key is free before the command runs, so the command may schedule it again.
				vManaged.Remove(sKey);
				pCommand();
			}
		}
		#endregion
	}
}
