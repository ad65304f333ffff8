using System;
using System.Collections;
using UnityEngine;

namespace Solmevio.CoroutineTrees.Nodes
{
	/// <summary>
	/// Chooses one of two nodes: on the result of m_pCondition when it is set, else on the
	/// boolean context value m_sContextKey (false when missing). It runs m_pSuccessNode when that
	/// is true, m_pFailureNode when false, and ends with the result of the last node it ran (a
	/// branch that ran nothing succeeds).
	/// </summary>
	public class BranchCoroutineNode : BaseCoroutineNode
	{
		#region Fields
		public BaseCoroutineNode m_pCondition;
		public string m_sContextKey;
		public BaseCoroutineNode m_pSuccessNode;
		public BaseCoroutineNode m_pFailureNode;
		#endregion

		#region Overriden functions
		public override string NodeDescription
		{
			get { return "Runs one of two nodes depending on a condition."; }
		}

		protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, Action<string> dNotifySuccess, Action<string> dNotifyFailure)
		{
			bool bPassed = true;
			string sResult = "Branch " + Name + " ran nothing.";
			if (m_pCondition != null)
			{
				yield return StartCoroutine(m_pCondition.RunNode(pContext, this));
				bPassed = m_pCondition.Succeeded;
				sResult = m_pCondition.Result;
			}
			else
			{
				bPassed = ExtractFromContext<bool>(pContext, m_sContextKey, false);
			}

			BaseCoroutineNode pNext = bPassed ? m_pSuccessNode : m_pFailureNode;
			if (pNext != null)
			{
				yield return StartCoroutine(pNext.RunNode(pContext, this));
				bPassed = pNext.Succeeded;
				sResult = pNext.Result;
			}
			else if (m_pCondition == null)
			{
				bPassed = true;
			}

			if (bPassed)
			{
				dNotifySuccess(sResult);
			}
			else
			{
				dNotifyFailure(sResult);
			}
		}
		#endregion
	}
}
