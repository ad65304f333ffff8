using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.CoroutineTrees
{
	/// <summary>
	/// The registry through which the game starts a tree by name. The trees it knows are the
	/// CoroutineTrees on its child objects; each execution runs a copy of one, which is destroyed
	/// when it ends, so the same tree can run again or twice at once.
	/// </summary>
	public class OktCoroutineTrees : MonoBehaviour
	{
		#region Execution
		/// <summary>
		/// Runs a copy of the tree sTreeName, named sName, with a context holding vContext (may be
		/// null); then calls dOnSuccess or dOnFailure (either may be null). An unknown tree fails at once.
		/// </summary>
		public void ExecuteTree(string sName, string sTreeName, Action dOnSuccess, Action dOnFailure, Dictionary<string, object> vContext)
		{
			CoroutineTree pTemplate = null;
			for (int i = 0; i < transform.childCount && pTemplate == null; ++i)
			{
				Transform pChild = transform.GetChild(i);
				if (pChild.name == sTreeName)
				{
					pTemplate = pChild.GetComponent<CoroutineTree>();
				}
			}

			if (pTemplate == null)
			{
				UnityEngine.Debug.LogError("[OktCoroutineTrees] No tree named " + sTreeName + ".");
				if (dOnFailure != null)
				{
					dOnFailure();
				}
				return;
			}

			GameObject pCopy = Instantiate(pTemplate.gameObject);
			pCopy.name = sName;
			pCopy.SetActive(true);
			pCopy.GetComponent<CoroutineTree>().ExecuteTree(new CoroutineTreeContext(vContext),
				() => { Destroy(pCopy); if (dOnSuccess != null) dOnSuccess(); },
				() => { Destroy(pCopy); if (dOnFailure != null) dOnFailure(); });
		}
		#endregion
	}
}
