using System;
using System.Collections;
using UnityEngine;

namespace Solmevio.CoroutineTrees
{
	/// <summary>
	/// A node that runs the nodes on its active child objects one after the other, in child order.
	/// The first failure stops the tree, which then fails with that node's message; the tree
	/// succeeds when every child has. A tree may be a child of another tree.
	/// </summary>
	public class CoroutineTree : BaseCoroutineNode
	{
		#region Overriden functions
		public override string NodeDescription
		{
			get { return "Runs its child nodes in order."; }
		}

		protected override IEnumerator ExecuteStep(CoroutineTreeContext pContext, Action<string> dNotifySuccess, Action<string> dNotifyFailure)
		{
			for (int i = 0; i < transform.childCount; ++i)
			{
				Transform pChild = transform.GetChild(i);
				BaseCoroutineNode pNode = pChild.GetComponent<BaseCoroutineNode>();
				if (pNode == null || pChild.gameObject.activeSelf == false)
				{
					continue;
				}

				yield return StartCoroutine(pNode.RunNode(pContext, this));
				if (pNode.Succeeded == false)
				{
					dNotifyFailure(pNode.Result);
					yield break;
				}
			}
			dNotifySuccess("Finished the tree " + Name + ".");
		}
		#endregion

		#region Execution
		/// <summary>
		/// Runs the tree on its own with pContext, then calls dOnSuccess or dOnFailure (either may
		/// be null).
		/// </summary>
		public void ExecuteTree(CoroutineTreeContext pContext, Action dOnSuccess, Action dOnFailure)
		{
			StartCoroutine(RunTree(pContext, dOnSuccess, dOnFailure));
		}

		protected IEnumerator RunTree(CoroutineTreeContext pContext, Action dOnSuccess, Action dOnFailure)
		{
			yield return StartCoroutine(RunNode(pContext, null));
			Action dDone = Succeeded ? dOnSuccess : dOnFailure;
			if (dDone != null)
			{
				dDone();
			}
		}
		#endregion
	}
}
