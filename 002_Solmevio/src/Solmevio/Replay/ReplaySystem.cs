using UnityEngine;
using JsonFx.Json;
using Solmevio.Exceptions;
using Solmevio.FileSystem;

namespace Solmevio.Replay
{
	/// <summary>
	/// Owns one recorder and one playback device and drives both from Update. Initialize must run
	/// before any play or record call, or those calls throw.
	/// </summary>
	public class ReplaySystem : MonoBehaviour
	{

		#region Instance
		
		public const string REPLAY_SYSTEM_VERSION = "1.0";
		/// <summary>
		/// Filled lazily by Instance. An instance already placed in the scene is adopted rather
		/// than duplicated.
		/// </summary>
		private static ReplaySystem INSTANCE;
		

		/// <summary>
		/// Returns the instance of the Replay System. The instance will be created if no instance exist.
		/// </summary>
		public static ReplaySystem Instance
		{
			get
			{
				// Unity's overloaded null check also treats a destroyed component as null, so a
				// fresh lookup runs after the old object is gone.
				if (INSTANCE == null) 
				{
					ReplaySystem fs = FindObjectOfType<ReplaySystem>();
					if (fs == null)
					{
						GameObject go = new GameObject("Replay System");
						fs = go.AddComponent<ReplaySystem>();
					}

					INSTANCE = fs;

					// Keeps whichever object was adopted alive across scene loads, including one
					// that was already in the scene.
					DontDestroyOnLoad(fs.gameObject);
				}

				return INSTANCE;
			}
		}
		
		#endregion

		#region Properties
		/// <summary>
		/// Specifies whether the System has been initialized or not
		/// </summary>
		/// <value><c>true</c> if initialized; otherwise, <c>false</c>.</value>
		public bool IsInitialized { get; private set; }
		/// <summary>
		/// Specifies whether the player has ended the playback or not
		/// </summary>
		/// <value><c>true</c> if this instance is finished; otherwise, <c>false</c>.</value>
		public bool IsFinished { get { return m_pPlaybackDevice.IsFinished; } }
		/// <summary>
		/// Specifies whether the player is playing or not.
		/// </summary>
		/// <value><c>true</c> if this instance is playing; otherwise, <c>false</c>.</value>
		public bool IsPlaying { get { return m_pPlaybackDevice.IsPlaying; } }
		/// <summary>
		/// Specifies whether the recorder is recording or not.
		/// </summary>
		/// <value><c>true</c> if this instance is recording; otherwise, <c>false</c>.</value>
		public bool IsRecording { get { return m_pVCR.IsRecording; } }
		/// <summary>
		///  The Playback Device component
		/// <para>This component is responsible for all the playback functionality</para>
		/// </summary>
		/// <value>The replay player.</value>
		public ReplayPlaybackDevice ReplayPlayer
		{
			get{ return m_pPlaybackDevice; }
		}
		/// <summary>
		/// The VCR component
		/// <para>This component is responsible for all the recording functionality</para>
		/// </summary>
		/// <value>The replay recorder.</value>
		public ReplayVCR ReplayRecorder
		{
			get{ return m_pVCR; }
		}

		/// <summary>
		/// Copied from the config in Initialize. It stays 0 until then, which would allow a
		/// checkpoint every frame.
		/// </summary>
		private float CHECKPOINT_INTERVAL { get; set; }
		#endregion


		#region Functions

		#region Replaying Functions

		/// <summary>
		/// Initializes a recording to start playing from it.
		/// </summary>
		/// <param name="pRecording">recording to start playing from</param>
		public void InitializeRecording(ReplayRecording pRecording)
		{
			if (!IsInitialized) {
				throw new NotInitializedException("Can't initialize this recording because the ReplaySystem isn't initialized!");
			}
			m_pPlaybackDevice.InitializeReplay (pRecording);
		}

		/// <summary>
		/// Play the replay.
		/// </summary>
		public void Play()
		{
			if (!IsInitialized) {
				throw new NotInitializedException("Can't start playing because the ReplaySystem isn't initialized!");
			}
			m_pPlaybackDevice.Play ();
		}

		/// <summary>
		/// Updates the playback device, in order to continue the replay.
		/// </summary>
		protected void UpdatePlaybackDevice()
		{
			if (IsPlaying) {
				m_pPlaybackDevice.UpdateReplay();
			}	
		}

		#endregion

		#region Recording Functions

		/// <summary>
		/// Starts recording a replay.
		/// </summary>
		public void StartRecording()
		{
			if (!IsInitialized) {
				throw new NotInitializedException("Can't start recording because the ReplaySystem isn't initialized!");
			}
			// Resetting to 0 matches the recorder's clock, which restarts at 0 when StartRecording
			// runs.
			m_fLastSavedCheckpointTime = 0;
			m_pVCR.StartRecording ();
		}

		/// <summary>
		/// Stop recording a replay.
		/// </summary>
		public void StopRecording()
		{
			if (!IsInitialized) {
				throw new NotInitializedException("Can't stop playing because the ReplaySystem isn't initialized!");
			}
			m_pVCR.StopRecording ();
		}
		private float m_fLastSavedCheckpointTime;
		/// <summary>
		/// Saves a checkpoint once the recording time has moved more than CHECKPOINT_INTERVAL past
		/// the last save. For example, with an interval of 5, saves happen just after 5, 10, 15 and
		/// so on.
		/// </summary>
		protected void UpdateVCR()
		{
			// The time difference is computed even when nothing is recording, but it is only used
			// while IsRecording is true.
			float pTimeDiff = Mathf.Abs (ReplayRecorder.CurrentRecordingTime - m_fLastSavedCheckpointTime);
			if (IsRecording && pTimeDiff > CHECKPOINT_INTERVAL) {
				SaveReplayCheckpoint ();
				m_fLastSavedCheckpointTime = ReplayRecorder.CurrentRecordingTime;
			}
		}

		/// <summary>
		/// The checkpoint is built on the main thread because the recorder reads Time.time. Only
		/// the JSON encoding and the file write run on a pool thread.
		/// </summary>
		private void SaveReplayCheckpoint()
		{
			// The checkpoint holds copies of the recorder's lists, so actions added while the pool
			// thread encodes don't change what gets written.
			ReplayRecording pCheckpoint = ReplayRecorder.GenerateRecordingCheckpoint ();

			System.Threading.ThreadPool.QueueUserWorkItem (obj => {

				string sJsonContents = pCheckpoint.ToCompressedJson();
				// Every checkpoint uses the same file name, so each save replaces the one before
				// it.
				m_pFileSystem.SaveFile ("ReplayCheckpoint", ".dat", sJsonContents, false, false);

			});
		}

		#endregion

		#endregion
		
		#region LifeCycle functions
		
		/// <summary>
		/// The recorder and playback device are created here, so the properties that delegate to
		/// them only work once Awake has run.
		/// </summary>
		public void Awake()
		{

			
			m_pVCR = new ReplayVCR();
			m_pPlaybackDevice = new ReplayPlaybackDevice ();
		}

		private ReplaySystemConfig m_pConfig;
		private ReplayPlaybackDevice m_pPlaybackDevice;
		private ReplayVCR m_pVCR;
		private OktFileSystem m_pFileSystem;

		/// <summary>
		/// Requires an initialized OktFileSystem somewhere in the scene. Without one it throws
		/// before anything is assigned, and IsInitialized stays false.
		/// </summary>
		public void Initialize(ReplaySystemConfig pConfig)
		{

			OktFileSystem pFileSystem = FindObjectOfType<OktFileSystem>();
			if (pFileSystem == null) {
				throw new NotInitializedException("No file system detected on scene!");
			}
			if (pFileSystem != null && !pFileSystem.IsInitialized) {
				throw new NotInitializedException("File System found is not initialized!");
			}
			m_pFileSystem = pFileSystem;

			m_pVCR.Initialize (pConfig);
			m_pPlaybackDevice.Initialize (pConfig);

			m_pConfig = pConfig;
			CHECKPOINT_INTERVAL = pConfig.m_fCheckpointInterval;

			IsInitialized = true;
		}

		/// <summary>
		/// Playback is advanced before the recorder is checked, so while playing, both run in the
		/// same frame.
		/// </summary>
		public void Update()
		{
			UpdatePlaybackDevice ();
			UpdateVCR ();
		}

		#endregion
	}
}
