/*
 * Tests the ad event rules and the replay recorder and player. The ad test moves entries of
 * AdsDisplayedTimes back in time to step across the one-day window and the cooldown. The replay
 * tests set a FlowController as the replay's game side and record actions while
 * UnityStandIn.Engine.Run advances the clock. They then play a recording back and compare the
 * calls the controller saw, in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Solmevio.AdSystem.Config;
using Solmevio.FileSystem;
using Solmevio.Patterns;
using Solmevio.Replay;
using UnityEngine;
using Xunit;

/// <summary>
/// The ad rules and replays.
/// </summary>
public class ServicesTests
{
	[Fact]
	public void AnAdEventsDailyLimitAndCooldownDecideWhetherAnAdMayShow()
	{
		TestEngine.Start();
		// With MaxAdsPerDay 2, two ads within a day reach the limit; with AdCooldown 5, an ad
		// shown six minutes ago is already out of cooldown.
		AdEvent pEvent = new AdEvent("TestEvent", "Interstitial") { MaxAdsPerDay = 2, AdCooldown = 5 };
		// Ads shown more than a day ago count for nothing.
		pEvent.AdsDisplayedTimes = new LinkedList<DateTime>(new[] { DateTime.UtcNow.AddHours(-25), DateTime.UtcNow.AddHours(-26) });
		Assert.False(pEvent.ExceededAdRequestLimit() || pEvent.IsInAdCooldown());

		// Records an ad now; it is the only entry inside the day, so the event is in cooldown
		// while 1 of 2 stays under the limit.
		pEvent.UpdateAdsDisplayedTime();
		Assert.True(pEvent.IsInAdCooldown());
		Assert.False(pEvent.ExceededAdRequestLimit());

		// First is the ad just recorded, since moving it six minutes back is what ends the
		// cooldown, so new times go at the head of the list.
		pEvent.AdsDisplayedTimes.First.Value = DateTime.UtcNow.AddMinutes(-6);
		Assert.False(pEvent.IsInAdCooldown());
		pEvent.UpdateAdsDisplayedTime();

		// The second ad of the day reaches the limit, also for the event as the next session loads it.
		Assert.True(pEvent.ExceededAdRequestLimit());
		// A fresh instance with the same name and type also exceeds the limit, so the displayed
		// times outlive the AdEvent object.
		Assert.True(new AdEvent("TestEvent", "Interstitial") { MaxAdsPerDay = 2 }.ExceededAdRequestLimit());
	}

	/// <summary>
	/// The game's side of a replay: notes what it is handed.
	/// </summary>
	private sealed class FlowController : IReplayFlowController
	{
		/// <summary>
		/// Each entry is "start", "end", or the action type, a colon and its data joined by commas,
		/// so an action with no data shows as "spin:".
		/// </summary>
		public readonly List<string> m_vSeen = new List<string>();
		public void OnReplayStarted(ReplayRecording pRecording) { m_vSeen.Add("start"); }
		public void ExecuteAction(ReplayBattleAction pAction) { m_vSeen.Add(pAction.m_eType + ":" + string.Join(",", pAction.m_lData)); }
		public void OnReplayFinished() { m_vSeen.Add("end"); }
	}

	[Fact]
	public void ReplayVCRRecordsActionsThatReplaySystemPlaysBackInOrder()
	{
		string sFolder = TestEngine.Start();
		OktDirect.FileSystem.Initialize(new OktFileSystemConfig(true, "secret", CompressionType.COMPRESSION_ZLIB, HashType.HASH_MURMUR3, "meta/"));
		FlowController pController = new FlowController();
		ReplaySystem pReplay = ReplaySystem.Instance;
		pReplay.Initialize(new ReplaySystemConfig { m_pFlowController = pController, m_fCheckpointInterval = 100f });

		pReplay.StartRecording();
		UnityStandIn.Engine.Run(0.5f);
		pReplay.ReplayRecorder.RecordAction("answer", "B");
		UnityStandIn.Engine.Run(0.5f);
		pReplay.ReplayRecorder.RecordAction("spin");
		// The 0.2f gives this action its time, so it plays at 0.2, ahead of "answer" at about 0.5,
		// as the check after 0.3 shows.
		pReplay.ReplayRecorder.RecordAction("theme", 0.2f, "Sprints");
		pReplay.StopRecording();
		Assert.False(pReplay.IsRecording);

		// Played back from the replay file the recorder saved.
		string sSaved = File.ReadAllText(Path.Combine(sFolder, "ReplayFile.dat"));
		// Rebuilt from the JSON in ReplayFile.dat, so playback depends on what the recorder saved
		// rather than on its memory.
		pReplay.InitializeRecording(pReplay.ReplayRecorder.GetFromJson(sSaved));
		pReplay.Play();
		UnityStandIn.Engine.Run(0.3f);
		Assert.Equal(new[] { "start", "theme:Sprints" }, pController.m_vSeen);
		UnityStandIn.Engine.Run(1.5f);

		// By 1.8 the remaining actions have played in time order, and the controller has been told
		// the replay finished.
		Assert.Equal(new[] { "start", "theme:Sprints", "answer:B", "spin:", "end" }, pController.m_vSeen);
		Assert.True(pReplay.IsFinished);
	}

	[Fact]
	public void AReplayCheckpointTakenMidRecordingPlaysBackOnlyTheActionsBeforeIt()
	{
		TestEngine.Start();
		OktDirect.FileSystem.Initialize(new OktFileSystemConfig(true, "secret", CompressionType.COMPRESSION_ZLIB, HashType.HASH_MURMUR3, "meta/"));
		FlowController pController = new FlowController();
		ReplaySystem pReplay = ReplaySystem.Instance;
		pReplay.Initialize(new ReplaySystemConfig { m_pFlowController = pController, m_fCheckpointInterval = 100f });

		pReplay.StartRecording();
		pReplay.ReplayRecorder.RecordAction("answer", "B");
		UnityStandIn.Engine.Run(0.5f);
		// The checkpoint holds only "answer"; "spin" is recorded after it, so it is absent from
		// the played-back list.
		ReplayRecording pCheckpoint = pReplay.ReplayRecorder.GenerateRecordingCheckpoint();
		pReplay.ReplayRecorder.RecordAction("spin");
		pReplay.StopRecording();

		pReplay.InitializeRecording(pCheckpoint);
		pReplay.Play();
		UnityStandIn.Engine.Run(1f);
		Assert.Equal(new[] { "start", "answer:B", "end" }, pController.m_vSeen);
	}
}
