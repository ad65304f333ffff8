using Solmevio.CoroutineTrees;
using Solmevio.Exceptions;
using Solmevio.Replay;
using UnityEngine;
using UnityStandIn;
using Xunit;

/// <summary>
/// First-commit code that rests on the engine stand-in: singletons found or made in the scene, and
/// a coroutine waiting on game time.
/// </summary>
public class EngineTests
{
	[Fact]
	public void ReplaySystemAdoptsTheSceneInstanceElseMakesAPersistentOneAndRefusesWorkUninitialized()
	{
		TestEngine.Start();
		ReplaySystem pPlaced = new GameObject("Placed").AddComponent<ReplaySystem>();
		Assert.Same(pPlaced, ReplaySystem.Instance);

		Object.DestroyImmediate(pPlaced.gameObject);
		ReplaySystem pMade = ReplaySystem.Instance;
		Assert.Equal("Replay System", pMade.name);
		Engine.RegisterScene("Next", () => { });
		Application.LoadLevel("Next");
		Assert.True(pMade != null);
		Assert.Same(pMade, ReplaySystem.Instance);

		Assert.Throws<NotInitializedException>(() => pMade.StartRecording());
		// No OktFileSystem in the scene: Initialize refuses and the system stays uninitialized.
		Assert.Throws<NotInitializedException>(() => pMade.Initialize(new ReplaySystemConfig()));
		Assert.False(pMade.IsInitialized);
	}

	[Fact]
	public void SingletonComponentTakesTheAwokenInstanceElseMakesAPersistentOne()
	{
		TestEngine.Start();
		MultiplayerTriggerer pPlaced = new GameObject("Placed").AddComponent<MultiplayerTriggerer>();
		Assert.Same(pPlaced, MultiplayerTriggerer.GetInstance());

		Object.DestroyImmediate(pPlaced.gameObject);
		MultiplayerTriggerer pMade = MultiplayerTriggerer.GetInstance();
		Assert.Equal("Singleton-MultiplayerTriggerer", pMade.name);
		Engine.RegisterScene("Next", () => { });
		Application.LoadLevel("Next");
		Assert.Same(pMade, MultiplayerTriggerer.GetInstance());
		Assert.True(pMade != null);
	}

	[Fact]
	public void FadeInNodeEndsItsTreeOnlyAfterItsWaitForSecondsOfGameTime()
	{
		TestEngine.Start();
		CoroutineTree pTree = new GameObject("Tree").AddComponent<CoroutineTree>();
		GameObject pNode = new GameObject("FadeIn");
		pNode.transform.parent = pTree.transform;
		pNode.AddComponent<UINodeScreenFadeIn>();
		bool bDone = false;
		pTree.ExecuteTree(new CoroutineTreeContext(), () => bDone = true, null);

		// The fade lasts 0.25 s and the node then waits 0.5 s more.
		Engine.Run(0.7f);
		Assert.False(bDone);
		Engine.Run(0.2f);
		Assert.True(bDone);
		Assert.Equal(1f, UINodeScreenFadeIn.m_spriteBlackFullScreen.alpha, 3);
	}
}
