namespace Solmevio.Replay
{
	/// <summary>
	/// The game's side of a replay: ReplayPlaybackDevice hands it the recorded actions, in order, when
	/// their time comes.
	/// </summary>
	public interface IReplayFlowController
	{
		/// <summary>
		/// The replay starts: the recording gives its random seeds and static data.
		/// </summary>
		void OnReplayStarted(ReplayRecording pRecording);

		void ExecuteAction(ReplayBattleAction pAction);

		/// <summary>
		/// Every action was executed and the recording's end time has passed.
		/// </summary>
		void OnReplayFinished();
	}
}
