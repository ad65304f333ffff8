using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Solmevio.Replay
{
	/// <summary>
	/// Plays a recording back: from Play on, each UpdateReplay hands the flow controller, in time
	/// order, every action whose time (from Play) has come; once all ran and the end time has
	/// passed, the replay is finished.
	/// </summary>
	public class ReplayPlaybackDevice
	{
		#region Fields
		protected ReplaySystemConfig m_pConfig;
		protected ReplayRecording m_pRecording;
		protected List<ReplayBattleAction> m_lActions;
		protected int m_iNextAction;
		protected float m_fStartTime;
		#endregion

		#region Properties
		public bool IsPlaying { get; private set; }
		public bool IsFinished { get; private set; }

		/// <summary>
		/// Seconds since Play.
		/// </summary>
		public float CurrentPlaybackTime
		{
			get { return Time.time - m_fStartTime; }
		}
		#endregion

		#region Methods
		public void Initialize(ReplaySystemConfig pConfig)
		{
			m_pConfig = pConfig;
		}

		/// <summary>
		/// Makes pRecording the one to play (from its start) and hands its static data to the
		/// config's global static data handler.
		/// </summary>
		public void InitializeReplay(ReplayRecording pRecording)
		{
			m_pRecording = pRecording;
			m_lActions = pRecording.m_lActions.OrderBy(p => p.m_iOccurredTime).ToList();
			m_iNextAction = 0;
			IsPlaying = false;
			IsFinished = false;
			if (m_pConfig.m_pGlobalStaticDataHandler != null)
			{
				m_pConfig.m_pGlobalStaticDataHandler.SetStaticData(pRecording.m_lStaticDataList);
			}
		}

		public void Play()
		{
			m_fStartTime = Time.time;
			IsPlaying = true;
			if (m_pConfig.m_pFlowController != null)
			{
				m_pConfig.m_pFlowController.OnReplayStarted(m_pRecording);
			}
		}

		public void UpdateReplay()
		{
			float fTime = CurrentPlaybackTime;
			IReplayFlowController pController = m_pConfig.m_pFlowController;
			while (m_iNextAction < m_lActions.Count && m_lActions[m_iNextAction].m_iOccurredTime <= fTime)
			{
				ReplayBattleAction pAction = m_lActions[m_iNextAction++];
				if (pController != null)
				{
					pController.ExecuteAction(pAction);
				}
			}
			if (m_iNextAction >= m_lActions.Count && fTime >= m_pRecording.m_fEndTime)
			{
				IsPlaying = false;
				IsFinished = true;
				if (pController != null)
				{
					pController.OnReplayFinished();
				}
			}
		}
		#endregion
	}
}
