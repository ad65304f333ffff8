/*
 * Builds a coroutine tree and generic popups from bare GameObjects, follows the nodes through the
 * bus events that NodeLog records, and checks the outcome after stepping the engine or loading a
 * scene.
 */
using System;
using System.Collections.Generic;
using Solmevio.CoroutineTrees;
using Solmevio.CoroutineTrees.Nodes;
using Solmevio.Spawnpool;
using Solmevio.Trigger;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// Coroutine trees started by name as the minigames do, and the persistent pool of generic popups.
/// </summary>
public class FrameworkTests
{
	/// <summary>
	/// Records each node's name, with "+" on start and "-" on finish, in the order the bus reports
	/// them.
	/// </summary>
	private sealed class NodeLog
	{
		public readonly List<string> m_vSeen = new List<string>();

		public void OnStarted(OktTriggerEvent pEvent)
		{
			m_vSeen.Add("+" + pEvent.GetParam<BaseCoroutineNode>(0).Name);
		}

		public void OnFinished(OktTriggerEvent pEvent)
		{
			m_vSeen.Add("-" + pEvent.GetParam<BaseCoroutineNode>(0).Name);
		}
	}

	private static GameObject Child(GameObject pParent, string sName)
	{
		GameObject pChild = new GameObject(sName);
		pChild.transform.parent = pParent.transform;
		return pChild;
	}

	[Fact]
	public void NamedTreeRunsItsNodesInOrderAndStopsAtTheFirstFailure()
	{
		TestEngine.Start();
		GameObject pTrees = new GameObject("Trees");
		pTrees.AddComponent<OktCoroutineTrees>();
		GameObject pTree = Child(pTrees, "MG_BaseTreeClose");
		pTree.AddComponent<CoroutineTree>();
		Child(pTree, "ActionDelegate").AddComponent<ActionDelegateCoroutineNode>();
		// On a first login with no connection (only this machine is reachable) the checker fails.
		Child(pTree, "ConnectionChecker").AddComponent<ConnectionCheckerNode>();
		Child(pTree, "After").AddComponent<ActionDelegateCoroutineNode>();
		// The tree is left inactive; the tree that runs is logged as "TreeCloseMinigame", the name
		// passed to ExecuteTree.
		pTree.SetActive(false);

		NodeLog pLog = new NodeLog();
		OktTriggerManager.AddEvent(BaseCoroutineNode.EVENT_STARTED, pLog.OnStarted);
		OktTriggerManager.AddEvent(BaseCoroutineNode.EVENT_FINISHED, pLog.OnFinished);
		string sResult = null;
		// Each key pairs a node's object name with "DelegateToRun"; "ran" and "ran after" in the
		// log show which nodes ran their delegate.
		Dictionary<string, object> vContext = new Dictionary<string, object>
		{
			{ "ActionDelegate:DelegateToRun", (Action<object[]>)(v => pLog.m_vSeen.Add("ran")) },
			{ "After:DelegateToRun", (Action<object[]>)(v => pLog.m_vSeen.Add("ran after")) },
		};
		pTrees.GetComponent<OktCoroutineTrees>().ExecuteTree("TreeCloseMinigame", "MG_BaseTreeClose", () => sResult = "success", () => sResult = "failure", vContext);
		Engine.Run(2f);
		OktTriggerManager.RemoveEvent(pLog);

		Assert.Equal("failure", sResult);
		// After never starts, because the failing checker ends the tree, and the tree's own finish
		// is logged last.
		Assert.Equal(new[] { "+TreeCloseMinigame", "+ActionDelegate", "ran", "-ActionDelegate", "+ConnectionChecker", "-ConnectionChecker", "-TreeCloseMinigame" }, pLog.m_vSeen);
		// No object with the run's name is found once it has ended.
		Assert.Null(GameObject.Find("TreeCloseMinigame"));
	}

	[Fact]
	public void PersistentPopupPoolHandsTheDespawnedPopupOutAgainAfterASceneChange()
	{
		TestEngine.Start();
		GenericPopup.Clear();
		GenericPopup pFirst = GenericPopup.Spawn();
		GenericPopup pSecond = GenericPopup.Spawn();
		Assert.NotSame(pFirst, pSecond);

		ManagedSpawnPool pPool = GenericPopup.GetGenericPopupPool();
		pPool.Despawn(pFirst.gameObject);
		Assert.False(pFirst.gameObject.activeSelf);
		// One frame passes with the popup despawned, and the pool stays registered under its name.
		Engine.Step();
		Assert.Same(pPool, PoolManager.GetInstance().GetPool<ManagedSpawnPool>(pPool.GetName()));

		Engine.RegisterScene("Main", () => { });
		Application.LoadLevel("Main");
		// After the scene change the next Spawn reuses the despawned popup and reactivates it, and
		// the pool still counts only the two it made.
		Assert.Same(pFirst, GenericPopup.Spawn());
		Assert.True(pFirst.gameObject.activeSelf);
		Assert.Equal(2, pPool.Count);
	}
}
