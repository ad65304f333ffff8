namespace Solmevio.Replay
{
	/// <summary>
	/// Replay system config.
	/// </summary>
	public class ReplaySystemConfig {

		/// <summary>
		/// The flow controller.
		/// </summary>
		public IReplayFlowController m_pFlowController;

		/// <summary>
		/// The global static data handler.
		/// </summary>
		public ReplayStaticDataHandler m_pGlobalStaticDataHandler;

		/// <summary>
		/// The interval between checkpoint saves
		/// </summary>
		public float m_fCheckpointInterval;

	}
}
