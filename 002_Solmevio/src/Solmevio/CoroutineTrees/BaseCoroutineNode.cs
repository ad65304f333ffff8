using System;
using System.Collections;
using UnityEngine;
using Solmevio.Trigger;

namespace Solmevio.CoroutineTrees
{
	/// <summary>
	/// One step of a coroutine tree. Its ExecuteStep runs as a coroutine of the node and ends the
	/// step by calling the success or the failure callback once (the coroutine may go on after
	/// that, and the call may come later from elsewhere). Each start and finish is announced through
	/// the static events and on the event bus as EVENT_STARTED / EVENT_FINISHED, with the node as
	/// parameter 0.
	/// </summary>
	public abstract class BaseCoroutineNode : MonoBehaviour
	{
		#region Constants
		public const string EVENT_STARTED = "Solmevio.CoroutineTrees.Started";
		public const string EVENT_FINISHED = "Solmevio.CoroutineTrees.Finished";
		#endregion

		#region Events
		public static event Action<BaseCoroutineNode, CoroutineTreeContext> NodeStart;
		public static event Action<BaseCoroutineNode, CoroutineTreeContext, string> NodeSuccess;
		public static event Action<BaseCoroutineNode, CoroutineTreeContext, string> NodeFailure;
		#endregion

		#region Fields
		protected BaseCoroutineNode m_pParent;
		protected CoroutineTree m_pOwnerTree;
		protected bool m_bIsDone;
		protected bool m_bSucceeded;
		protected string m_sResult;
		#endregion

		#region Properties
		/// <summary>
		/// The node's object name.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// The node that runs this one (a tree or a branch); null for a tree run on its own.
		/// </summary>
		public BaseCoroutineNode Parent
		{
			get { return m_pParent; }
		}

		/// <summary>
		/// The outermost tree of the current run; a tree run on its own owns itself.
		/// </summary>
		public CoroutineTree OwnerTree
		{
			get { return m_pOwnerTree; }
		}

		/// <summary>
		/// True once the step of the current run has reported.
		/// </summary>
		public bool IsDone
		{
			get { return m_bIsDone; }
		}

		public bool Succeeded
		{
			get { return m_bSucceeded; }
		}

		/// <summary>
		/// The message the step reported.
		/// </summary>
		public string Result
		{
			get { return m_sResult; }
		}

		/// <summary>
		/// The context keys the node reads (documentation only).
		/// </summary>
		public virtual string[] InputContextVariables
		{
			get { return new string[0]; }
		}

		/// <summary>
		/// The context keys the node writes (documentation only).
		/// </summary>
		public virtual string[] OutputContextVariables
		{
			get { return new string[0]; }
		}

		public virtual string NodeDescription
		{
			get { return string.Empty; }
		}
		#endregion

		#region Execution
		/// <summary>
		/// Runs the node as a step of pParent (null for a tree run on its own) and ends when the
		/// step has reported. Runs as a coroutine of the caller, so a node that stops its own
		/// coroutines does not stop it.
		/// </summary>
		public IEnumerator RunNode(CoroutineTreeContext pContext, BaseCoroutineNode pParent)
		{
			m_pParent = pParent;
			m_pOwnerTree = (pParent != null) ? pParent.OwnerTree : this as CoroutineTree;
			ClearNode();
			pContext.ApplyParameters(this);

			if (NodeStart != null)
			{
				NodeStart(this, pContext);
			}
			OktTriggerManager.TriggerEvent(EVENT_STARTED, this);

			StartCoroutine(ExecuteStep(pContext, OnStepSuccess, OnStepFailure));
			while (m_bIsDone == false)
			{
				yield return null;
			}

			if (m_bSucceeded)
			{
				if (NodeSuccess != null)
				{
					NodeSuccess(this, pContext, m_sResult);
				}
			}
			else if (NodeFailure != null)
			{
				NodeFailure(this, pContext, m_sResult);
			}
			OktTriggerManager.TriggerEvent(EVENT_FINISHED, this);
		}

		/// <summary>
		/// Resets the node before each run; subclasses reset their own state too.
		/// </summary>
		public virtual void ClearNode()
		{
			m_bIsDone = false;
			m_bSucceeded = false;
			m_sResult = null;
		}

		/// <summary>
		/// The step itself; it reports through dNotifySuccess or dNotifyFailure.
		/// </summary>
		protected abstract IEnumerator ExecuteStep(CoroutineTreeContext pContext, Action<string> dNotifySuccess, Action<string> dNotifyFailure);

		private void OnStepSuccess(string sMessage)
		{
			Report(true, sMessage);
		}

		private void OnStepFailure(string sMessage)
		{
			Report(false, sMessage);
		}

		/// <summary>
		/// Only the first report of a run counts.
		/// </summary>
		private void Report(bool bSucceeded, string sMessage)
		{
			if (m_bIsDone == false)
			{
				m_bIsDone = true;
				m_bSucceeded = bSucceeded;
				m_sResult = sMessage;
			}
		}
		#endregion

		#region Context
		protected static void InjectInContext(CoroutineTreeContext pContext, string sKey, object pValue)
		{
			pContext[sKey] = pValue;
		}

		/// <summary>
		/// The value of sKey, or pDefault when the context lacks it.
		/// </summary>
		protected static T ExtractFromContext<T>(CoroutineTreeContext pContext, string sKey, T pDefault)
		{
			return pContext.ContainsKey(sKey) ? pContext.GetValue<T>(sKey) : pDefault;
		}
		#endregion
	}
}
