using System;
using System.Collections.Generic;
using System.Collections;
using Solmevio.Utils.Extensions;
using JsonFx.Json;
using UnityEngine;
using Solmevio.FileSystem;
using Solmevio.Exceptions;

namespace Solmevio.Replay
{
	/// <summary>
	/// Collects actions, static data and random seeds for one session, timed from the moment
	/// StartRecording is called.
	/// </summary>
	public class ReplayVCR
	{
		protected List<ReplayBattleAction> m_lActions;
		protected List<ReplayStaticData> m_lStaticDataList;
		private bool m_bIsRecording;
		
		/// <summary>
		/// Seeds are replaced as a whole by RecordRandomSeedConfiguration, not merged.
		/// </summary>
		private Hashtable m_dSeedsDictionary;
		private float m_fEndTime;
		private float m_fRecordingTime;

		private OktFileSystem m_pFileSystem;


		private string m_sReplaySystemVersion;
		
		/// <summary>
		/// Initializes a new instance of the <see cref="ReplayVCR"/> class.
		/// </summary>
		public ReplayVCR()
		{
			m_lActions = new List<ReplayBattleAction>();
			m_lStaticDataList = new List<ReplayStaticData>();
			m_dSeedsDictionary = new Hashtable();
		}
		
		/// <summary>
		/// the current time of recording
		/// </summary>
		/// <value>The current recording time.</value>
		public float CurrentRecordingTime
		{
			// Measured from Time.time at StartRecording. Before the first start, m_fRecordingTime
			// is 0, so this returns the full game time.
			get{ return (Time.time - m_fRecordingTime); }
		}
		
		/// <summary>
		/// specifies if the recorder is recording or not.
		/// </summary>
		/// <value><c>true</c> if this instance is recording; otherwise, <c>false</c>.</value>
		public bool IsRecording
		{
			get{ return m_bIsRecording; }
		}

		#region Data Access Functions
		/// <summary>
		/// Gets an isolated a new instance that has all the actions that where sent to the VCR at moment of calling this function.
		/// This instance if not recording more actions past this execution of the function
		/// </summary>
		/// <returns>The replay checkpoint.</returns>
		public ReplayRecording GenerateRecordingCheckpoint()
		{
			ReplayRecording pCurrentRecording = GetCurrentRecording ();
			pCurrentRecording.m_lActions = new List<ReplayBattleAction>(m_lActions);
			pCurrentRecording.m_lStaticDataList = new List<ReplayStaticData>(m_lStaticDataList);
			pCurrentRecording.m_dSeedsDictionary = (Hashtable)m_dSeedsDictionary.Clone();
			pCurrentRecording.m_fEndTime = CurrentRecordingTime;
			pCurrentRecording.m_bIsFullRecording = false;
			return pCurrentRecording;
		}

		/// <summary>
		/// Gets the  current recording data as json (string).
		/// </summary>
		/// <returns>The current recording as json.</returns>
		public string GetAsJsonRecording()
		{
			return GetCurrentRecording ().ToJson ();
		}

		/// <summary>
		/// Gets the current recording data as a <c>ReplayRecording</c> object.
		/// </summary>
		/// <returns>The current recording.</returns>
		public ReplayRecording GetCurrentRecording()
		{
			// The lists and the seed table are handed over by reference, not copied.
			ReplayRecording pRecording = new ReplayRecording
			{
				m_lActions = m_lActions,
				m_lStaticDataList = m_lStaticDataList,
				m_dSeedsDictionary = m_dSeedsDictionary,
				m_fEndTime = m_fEndTime,
				m_sReplaySystemVersion = m_sReplaySystemVersion,
				m_bIsFullRecording = true
			};
			return pRecording;
		}

		/// <summary>
		/// Gets a <c>Recoding</c> object from a json (string).
		/// </summary>
		/// <param name="pJson">P json.</param>
		public ReplayRecording GetFromJson(string pJson)
		{
			ReplayRecording pNewRecording = new ReplayRecording ();
			pNewRecording.FromJson (pJson);
			return pNewRecording;
		}

		#endregion

		public void Initialize(ReplaySystemConfig pConfig)
		{
			OktFileSystem pFileSystem = MonoBehaviour.FindObjectOfType<OktFileSystem>();
			if (pFileSystem == null) {
				throw new NotInitializedException("No file system detected on scene!");
			}
			if (pFileSystem != null && !pFileSystem.IsInitialized) {
				throw new NotInitializedException("File System found is not initialized!");
			}
			m_pFileSystem = pFileSystem;
			// This clears anything recorded before Initialize; the constructor already created
			// empty collections.
			m_lActions = new List<ReplayBattleAction>();
			m_lStaticDataList = new List<ReplayStaticData>();
			m_dSeedsDictionary = new Hashtable();
		}

		#region Recording Actions

		/// <summary>
		/// Records an action happened in a battle.
		/// </summary>
		/// <param name="type">type of the action</param>
		/// <param name="data">data assigned to the action</param>
		public void RecordAction(string pType, float pOcurredTime, List<object> pData)
		{
			if (ReplaySystem.Instance.IsPlaying) {
				return;
			}
			if (!IsRecording) {
				return;
			}

			ReplayBattleAction pAction = new ReplayBattleAction ();
			pAction.m_eType = pType;
			pAction.m_lData = pData;
			pAction.m_iOccurredTime = pOcurredTime;

			m_lActions.Add (pAction);
		}

		/// <summary>
		/// Records an action happened in a battle.
		/// </summary>
		/// <param name="type">type of the action</param>
		/// <param name="data">data assigned to the action</param>
		public void RecordAction(string pType, float pOcurredTime, params object[] pData)
		{
			// A call with no data still records the action, with an empty list.
			RecordAction(pType, pOcurredTime, new List<object>(pData));
		}

		/// <summary>
		/// records an action happened in a battle, with the current recording time
		/// </summary>
		/// <param name="type">type of the action</param>
		/// <param name="data">data assigned to the action</param>
		public void RecordAction(string pType, params object[] pData)
		{
			RecordAction(pType, CurrentRecordingTime, new List<object>(pData));
		}
		/// <summary>
		/// Records an action happened in a battle, with the current recording time
		/// </summary>
		/// <param name="type">type of the action</param>
		/// <param name="data">data assigned to the action</param>
		public void RecordAction(string pType, List<object> pData)
		{
			RecordAction(pType, CurrentRecordingTime, pData);
		}

		#endregion

		#region Recording Random seed configuration

		/// <summary>
		/// Records a random seed configuration.
		/// </summary>
		/// <param name="pConfiguration">configuration dictionary</param>
		public void RecordRandomSeedConfiguration(Dictionary<string, int> pConfiguration)
		{
			// A null configuration depends on the ToHashtable extension, whose behaviour is not
			// shown here.
			m_dSeedsDictionary = pConfiguration.ToHashtable ();
		}

		#endregion

		#region Recording Static Data

		/// <summary>
		/// Records the static data found in a battle.
		/// </summary>
		/// <param name="type">type of the static data</param>
		/// <param name="data">data assigned to the static data</param>
		public void RecordStaticData(string sName, List<object> pData)
		{
			if (ReplaySystem.Instance.IsPlaying) {
				return;
			}
			if (!IsRecording) {
				return;
			}

			ReplayStaticData pStaticData = new ReplayStaticData();
			pStaticData.m_sName = sName;
			pStaticData.m_lData = pData;

			m_lStaticDataList.Add(pStaticData);
		}

		/// <summary>
		/// Records the static data.
		/// </summary>
		/// <param name="type">Type.</param>
		/// <param name="data">Data.</param>
		public void RecordStaticData(string sName, params object[] pData)
		{
			RecordStaticData (sName, new List<object>(pData));
		}

		#endregion

		/// <summary>
		/// Starts recording
		/// </summary>
		public void StartRecording()
		{
			// Starting again discards every action, static data entry and seed from the previous
			// recording.
			PrepareNewRecording ();
			
			m_bIsRecording = true;
		}
		

		/// <summary>
		/// Stops the recording
		/// </summary>
		public void StopRecording(float pRecordingEndTime)
		{
			if (!IsRecording) {
				UnityEngine.Debug.LogError("Recorder not initialized. Please call StartRecording before attempint to record anything.");
				return;
			}
			if (ReplaySystem.Instance.IsPlaying) {
				return;
			}

			m_fEndTime = pRecordingEndTime;
			m_bIsRecording = false;

			// Writes synchronously on the caller's thread to a fixed name, so each stop overwrites
			// the previous replay file.
			m_pFileSystem.SaveFile("ReplayFile", ".dat", GetCurrentRecording().ToCompressedJson() , false,false);
		}
		/// <summary>
		/// Stops the recording
		/// </summary>
		public void StopRecording()
		{
			StopRecording (CurrentRecordingTime);
		}
		
		/// <summary>
		/// Prepares new recording structures, and restarts the time
		/// </summary>
		private void PrepareNewRecording()
		{
			m_sReplaySystemVersion = ReplaySystem.REPLAY_SYSTEM_VERSION;
			
			m_lActions = new List<ReplayBattleAction>();
			m_lStaticDataList = new List<ReplayStaticData>();
			m_dSeedsDictionary = new Hashtable();
			
			// An end time of -1 marks a recording that has not been stopped yet; the value is
			// replaced when StopRecording runs.
			m_fEndTime = -1;
			m_fRecordingTime = Time.time;
		}
	}
}
