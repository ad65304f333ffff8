using System;
using UnityEngine;
using Solmevio.CoroutineTrees;
using Solmevio.Patterns;
using Solmevio.Utils.UnityPrefs;
using Solmevio.Localization;

/// <summary>
/// Runs the first scene: raises the start of the preload, runs the preload tree (whose last node
/// loads the main scene), keeps the loading state and whether the game is online, and restarts the
/// game from the first scene. It lives on across the main scene.
/// </summary>
public class ScenePreload : SingletonComponent<ScenePreload>
{
	#region Defines
	public enum LOADING_STATES
	{
		NONE,
		LOADING,
		READY,
		FAILED
	}

	public const string SCENE_PRELOAD = "Preload";
	public const string SCENE_MAIN_SCENE = "MainScene";
	#endregion

	#region Fields
	/// <summary>
	/// The start-up tree; when none is set, the scene's tree whose name holds "Preload".
	/// </summary>
	[SerializeField]
	protected CoroutineTree m_pPreloadTree = null;

	protected LOADING_STATES m_eState = LOADING_STATES.NONE;
	protected bool m_bOnline = false;
	#endregion

	#region Unity
	protected override void Awake()
	{
		base.Awake();
		DontDestroyOnLoad(gameObject);
	}

	protected void Start()
	{
		m_eState = LOADING_STATES.LOADING;
		// The last node loads the main scene, which ends the tree with the first scene; its finish
		// event marks the game ready.
		TriggerManager.OnPreLoadFinish += OnPreLoadFinish;
		TriggerManager.GetInstance().TriggerOnPreLoadStart();

		if (m_pPreloadTree == null)
		{
			foreach (CoroutineTree pTree in FindObjectsOfType<CoroutineTree>())
			{
				if (pTree.name.Contains("Preload"))
				{
					m_pPreloadTree = pTree;
					break;
				}
			}
		}

		if (m_pPreloadTree == null)
		{
			UnityEngine.Debug.LogError("ScenePreload: no preload tree in the scene.");
			m_eState = LOADING_STATES.FAILED;
			return;
		}
		m_pPreloadTree.ExecuteTree(new CoroutineTreeContext(), OnPreloadSuccess, OnPreloadFailure);
	}
	#endregion

	#region Public
	public LOADING_STATES GetState()
	{
		return m_eState;
	}

	public bool IsOnline()
	{
		return m_bOnline;
	}

	public void SetOnlineStatus(bool bOnline)
	{
		m_bOnline = bOnline;
	}

	/// <summary>
	/// Tells every listener that the game restarts, then loads the first scene again, whose set-up
	/// brings a new ScenePreload.
	/// </summary>
	public void Restart()
	{
		TriggerManager.GetInstance().TriggerOnGameRestart();
		Destroy(gameObject);
		Application.LoadLevel(SCENE_PRELOAD);
	}
	#endregion

	#region Tree
	protected void OnPreloadSuccess()
	{
		m_eState = LOADING_STATES.READY;
	}

	/// <summary>
	/// The game is ready; the device has its data and an account, so later starts are no longer
	/// first logins (ConnectionCheckerNode lets them go on offline).
	/// </summary>
	protected void OnPreLoadFinish(TriggerManager.EVENT eEvent, params object[] vParameters)
	{
		m_eState = LOADING_STATES.READY;
		PlayerPrefsX.SetBool(ConnectionCheckerNode.CONTEXT_KEY_FIRST_LOGIN, false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		TriggerManager.OnPreLoadFinish -= OnPreLoadFinish;
	}

	/// <summary>
	/// Tells the player that there is no connection; the popup's button starts the preload again.
	/// </summary>
	protected void OnPreloadFailure()
	{
		m_eState = LOADING_STATES.FAILED;
		UnityEngine.Debug.LogError("ScenePreload: the preload tree failed.");
		GenericPopup pPopup = QuizUtility.GetNoConnectionPopup();
		if (pPopup != null)
		{
			pPopup.SetLabelConfirm(Lokaki.GetText((int)GeneralDefine.eGeneralString.Ok), Restart);
		}
	}
	#endregion
}
