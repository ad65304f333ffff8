/*
 * Drives a minigame through an ordered list of states, each holding enter, update and finish
 * delegates that subclasses fill by overriding the virtual hooks. Initialize builds the list,
 * opens the window and steps from the None entry into Start. After that, Update either calls the
 * current state's update delegate or, once FinishState has set the flag, advances one state on the
 * next frame. States usually end themselves: the intro popup's close callback, the countdown
 * coroutine and the close tree started by End all call FinishState. Reaching Dead closes the
 * window, reports the result and destroys this object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solmevio.Trigger;
using Solmevio.Localization;

/////---------------------------
///
///          MINIGGAME LOADING PHASES:
///          1: OnEnterStartState;
///          2: OnEnterAnimateOpenState;
///          3: OnEnterPrepareState;
///          4: OnEnterCountDownState;
///          5: OnEnterPlayingState;
///          ----
///           OnEnterResultState;
///           OnEnterDeadState;
////
///
///---------------------------/
///

public abstract class BaseMinigameController : MonoBehaviour
{
	/// <summary>
	/// When true, Initialize skips its first OpenWindow call and FinishMinigame does not report to
	/// MinigameManager.
	/// </summary>
	[SerializeField, Tooltip("If you need to test in separeted scene")]
	protected bool m_bTestInScene;

	/// <summary>
	/// The base list uses only None through Dead; WaitInput1, WaitInput2, PlayerRun and PlayerThrow
	/// are for subclasses that build their own list, as the javelin controller does.
	/// </summary>
	public enum STATE
	{
		None,
		Start,
		AnimateOpen,
		Prepare,
		CountDown,
		Playing,
		Result,
		Dead,
		WaitInput1,
		WaitInput2,
		PlayerRun,
		PlayerThrow
	}

	/// <summary>
	/// One entry of the state list. Any of the three delegates may be null, and then the matching
	/// Call method does nothing and returns false.
	/// </summary>
	public struct GenericState
	{
		public System.Action m_onEnter;
		public System.Action m_onUpdate;
		public System.Action m_onFinish;

		public STATE m_eState;

		public STATE GetState() { return m_eState; }

		public GenericState(STATE eState, System.Action onEnter = null, System.Action onUpdate = null, System.Action onFinish = null)
		{
			this.m_eState = eState;
			this.m_onEnter = onEnter;
			this.m_onUpdate = onUpdate;
			this.m_onFinish = onFinish;
		}

		// Call it the return value tells if it has or not one function delegated to do anything.
		public bool CallOnEnter() { if (m_onEnter != null) { m_onEnter();  return true; } return false; }
		public bool CallOnUpdate() { if (m_onUpdate != null) { m_onUpdate(); return true; } return false; }
		public bool CallOnFinish() { if (m_onFinish != null) { m_onFinish(); return true; } return false; }
	};


	[SerializeField, Space] protected Camera m_pCamera;

	protected string m_sName;


	protected BaseMinigameWindow m_pWindow;
	protected MinigameIntroPopup m_pIntroPopup;

	/// <summary>
	/// This is an index into m_pStates, not a STATE value. It starts at 0, the None entry, so the
	/// first GoToNextState enters Start.
	/// </summary>
	protected int m_iState;
	protected List<GenericState> m_pStates;
	/// <summary>
	/// FinishState sets this and Update consumes it on a later frame, so a state change never
	/// happens inside the callback that finished the state.
	/// </summary>
	protected bool m_bCurrentStateFinished;
	protected bool m_bInitialized;
	/// <summary>
	/// Static, so the latest result text is shared by every controller instance.
	/// </summary>
	public static string m_sResult;

	// Settings
	protected float m_fGoldMedalValue;
	protected float m_fSilverMedalValue;
	protected float m_fBronzeMedalValue;
	/// <summary>
	/// Filled by LoadData(MinigameData) together with the three medal values above.
	/// </summary>
	protected float m_fDistance;


	protected string MGName { get { return m_sName; } set { m_sName = value; } }
	protected int Score { get; set; }
	public int Stars { get; set; }

	/////-----------------------
	//
	//        MONOBEHAVIOUR
	//
	//-----------------------/
	//
	public void Awake()
	{
		// Objects start hidden; AfterStartMinigame activates them once the data has been loaded.
		gameObject.SetActive(false);
	}

	public void Start()
	{
	}

	/////-----------------------
	//
	//        PROTOTYPE
	//
	//---
	//
	// States control
	//---
	protected void FinishState() { m_bCurrentStateFinished = true; }
	/// <summary>
	/// Advances exactly one entry: it runs the old state's finish delegate, then the new state's
	/// enter delegate. At the last entry (Dead in the base list) it only clears the flag and stays
	/// put.
	/// </summary>
	protected void GoToNextState()
	{
		// The flag is cleared before the enter delegate runs, so an enter hook that calls
		// FinishState is advanced again on the next frame, e.g. Start then AnimateOpen on
		// consecutive frames.
		m_bCurrentStateFinished = false;
		if (m_iState != (m_pStates.Count - 1))
		{
			m_pStates[m_iState].CallOnFinish();
			m_iState++;
			m_pStates[m_iState].CallOnEnter();
		}
	}
	/// <summary>
	/// Returns None while the list is missing or the index is out of range.
	/// </summary>
	protected STATE GetState()
	{
		if (m_pStates != null && m_iState < m_pStates.Count)
		{
			return m_pStates[m_iState].GetState();
		}
		return STATE.None;
	}

	// Entering states
	protected virtual void OnEnterStartState()
	{
	}

	protected virtual void OnEnterAnimateOpenState()
	{
		// AnimateOpen has no other exit: it ends when the intro popup closes and calls
		// FinishState.
		ShowIntroPopup();
	}

	protected virtual void OnEnterPrepareState()
	{
	}

	protected virtual void OnEnterCountDownState()
	{
		// The coroutine calls FinishState itself after the last count step.
		StartCoroutine(UpdateCountDown());
	}

	protected virtual void OnEnterPlayingState()
	{
	}

	protected virtual void OnEnterResultState()
	{
		// Show final result
		if (m_pWindow != null)
		{
			m_pWindow.SetLabelHint(null);
		}
	}

	/// <summary>
	/// FinishMinigame runs before this object is destroyed. Dead is the last entry, so
	/// GoToNextState never leaves it.
	/// </summary>
	protected virtual void OnEnterDeadState()
	{
		if (m_pWindow != null)
		{
			m_pWindow.Close();
		}
		FinishMinigame();
		Destroy(gameObject);
	}

	// Updating States.
	protected virtual void OnUpdateStartState()
	{
	}

	protected virtual void OnUpdateAnimateOpenState()
	{
	}

	protected virtual void OnUpdatePrepareState()
	{
	}

	protected virtual void OnUpdateCountDownState()
	{
	}

	protected virtual void OnUpdatePlayingState()
	{
	}

	protected virtual void OnUpdateResultState()
	{
	}

	protected virtual void OnUpdateDeadState()
	{
	}

	// Do stuff before finishing state
	protected virtual void OnFinishStartState()
	{
	}

	protected virtual void OnFinishAnimateOpenState()
	{
	}

	protected virtual void OnFinishPrepareState()
	{
	}

	protected virtual void OnFinishCountDownState()
	{
	}

	protected virtual void OnFinishPlayingState()
	{
	}

	protected virtual void OnFinishResultState()
	{
	}

	protected virtual void OnFinishDeadState()
	{
	}



	protected void Update()
	{
		// Nothing runs until Initialize has built the list and entered the first state.
		if(!m_bInitialized) { return; }
		if(m_bCurrentStateFinished)
		{
			GoToNextState();
		}
		else
		{
			m_pStates[m_iState].CallOnUpdate();
		}
	}


	// Prototype
	protected virtual void InitializeStates()
	{
		m_pStates = new List<GenericState>();
		// Placeholder at index 0 with no delegates; m_iState starts here.
		m_pStates.Add(new GenericState(STATE.None, null, null, null));
		m_pStates.Add(new GenericState(STATE.Start, OnEnterStartState, OnUpdateStartState, OnFinishStartState));
		m_pStates.Add(new GenericState(STATE.AnimateOpen, OnEnterAnimateOpenState, OnUpdateAnimateOpenState, OnFinishAnimateOpenState));
		m_pStates.Add(new GenericState(STATE.Prepare, OnEnterPrepareState, OnUpdatePrepareState, OnFinishPrepareState));
		m_pStates.Add(new GenericState(STATE.CountDown, OnEnterCountDownState, OnUpdateCountDownState, OnFinishCountDownState));
		m_pStates.Add(new GenericState(STATE.Playing, OnEnterPlayingState, OnUpdatePlayingState, OnFinishPlayingState));
		m_pStates.Add(new GenericState(STATE.Result, OnEnterResultState, OnUpdateResultState, OnFinishResultState));
		m_pStates.Add(new GenericState(STATE.Dead, OnEnterDeadState, OnUpdateDeadState, OnFinishDeadState));
	}

	protected virtual void Initialize()
	{
		// Initialize states
		InitializeStates();

		// In test mode no window is opened here, but the later OpenWindow call still assigns
		// m_pWindow. Start's enter hook runs before that assignment, so an OnEnterStartState
		// override cannot rely on m_pWindow.
		if (!m_bTestInScene)
		{
			//Open window
			UIWindowManager.OpenWindow<BaseMinigameWindow>();
		}

		// Turns on camera
		if (m_pCamera != null)
		{
			m_pCamera.gameObject.SetActive(true);
		}

		// Go to first state
		GoToNextState();

		// Flag initialized as true
		m_bInitialized = true;

		// Setup window
		m_pWindow = UIWindowManager.OpenWindow<BaseMinigameWindow>();

	}

	protected void ShowIntroPopup()
	{
		m_pIntroPopup = UIPopupManager.OpenPopup<MinigameIntroPopup>();
		// FinishState as the close callback is what ends the AnimateOpen state.
		m_pIntroPopup.SetOnCloseDelegate(FinishState);
		m_pIntroPopup.SetTexts(MGName);
	}

	protected void ShowResultPopup(string sResult)
	{
		// The text goes into the static m_sResult first. End then starts the close tree, and the
		// Result state advances only when that tree calls back.
		m_sResult = sResult;
		End();

		// Trigger on minigame result
		OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigameShowResult.ToString(), Stars);
	}

	protected void End()
	{
		// The close tree calls the delegate passed under this key, which is the only place where
		// FinishState ends the Result state.
		Dictionary<string, object> myDict = new Dictionary<string, object>();
		myDict.Add(
				 // Name of the node and parameter
				 "ActionDelegate:DelegateToRun",
				 // System.Action, just like for a behaviour node
				 (System.Action<object[]>)((objs) => { FinishState(); })
			 );
		Solmevio.CoroutineTrees.OktCoroutineTrees pCoroutineTrees = FindObjectOfType<Solmevio.CoroutineTrees.OktCoroutineTrees>();
		pCoroutineTrees.ExecuteTree("TreeCloseMinigame", "MG_BaseTreeClose", null, null, myDict);
	}

	//-------------------------/
	//
	// Public methods
	//----/
	// Must be called by the extended class, on start mini game method
	public void AfterStartMinigame()
	{
		// LoadData runs before activation and before OnMinigameStart fires, so listeners see
		// loaded settings.
		LoadData();
		gameObject.SetActive(true);
		OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigameStart.ToString(), this);
	}

	protected virtual void FinishMinigame()
	{
		OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigameFinish.ToString());
		if (!m_bTestInScene)
		{
			MinigameManager.FinishMinigame(Score, Stars);
		}
	}

	protected virtual void CameraFollow(GameObject go)
	{
		// Only x follows the target; the camera keeps its own y and z.
		Vector3 orig = m_pCamera.gameObject.transform.position;
		orig.x = go.transform.position.x;
		m_pCamera.gameObject.transform.position = orig;
	}

	/// <summary>
	/// Four one-second steps show localized texts and fire countdown events 3, 2, 1 and 0.
	/// FinishState is called on the last step, so Playing is entered about four seconds after
	/// CountDown, and the message is cleared one second later.
	/// </summary>
	protected virtual IEnumerator UpdateCountDown()
	{
		yield return new WaitForSeconds(1.0f);
		ShowCountDown(Lokaki.GetText(569));
		OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigameCountDown.ToString(), 3);
		yield return new WaitForSeconds(1.0f);
		ShowCountDown(Lokaki.GetText(570));
		OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigameCountDown.ToString(), 2);
		yield return new WaitForSeconds(1.0f);
		ShowCountDown(Lokaki.GetText(571));
		OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigameCountDown.ToString(), 1);
		yield return new WaitForSeconds(1.0f);
		ShowCountDown(Lokaki.GetText(572));
		FinishState();
		OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigameCountDown.ToString(), 0);
		yield return new WaitForSeconds(1.0f);
		ShowCountDown(string.Empty);
		yield break;
	}

	protected void ShowCountDown(string sMessage)
	{
		m_pWindow.SetMessageLabel(sMessage, 1.0f);
	}

	// Load mg data settings based on current game object name
	public void LoadData()
	{
		// An empty MGName only logs a warning and loads nothing, so MGName must be set before this
		// call.
		if (string.IsNullOrEmpty(MGName))
		{
			Debug.LogWarning(name + " Still have not set MGName! please, call this code after set the MGName!", gameObject);
		}
		else
		{
			LoadData(MGName);
		}
	}

	// Load mg data settings based on the name
	public void LoadData(string sDataName)
	{
		// When no data is found it logs an error and keeps the previous settings.
		MinigameData pData = GameDataReaderUtility.GetMinigameData(sDataName);
		if (pData == null)
		{
			Debug.LogError("Data not found for \"" + sDataName + "\" in MinigameSettings.xml!");
		}
		else
		{
			LoadData(pData);
		}
	}

	// Load mg data settings based on MinigameData
	public virtual void LoadData(MinigameData pMinigameData)
	{
		// Medal thresholds are stored as raw values; subclasses compare results against them with
		// >=.
		m_fGoldMedalValue = pMinigameData.GetScoreRangeGold();
		m_fSilverMedalValue = pMinigameData.GetScoreRangeSilver();
		m_fBronzeMedalValue = pMinigameData.GetScoreRangeBronze();
		m_fDistance = pMinigameData.GetDistance();
	}

	public abstract IEnumerator StartMinigame(); // Implement here the SpawnMinigame and Destroy if needed
}
