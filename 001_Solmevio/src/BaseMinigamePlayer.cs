/*
 * Tracks a player's position in an ordered list of PLAYER_STATE values, along with its speed
 * limits, current speed and distance. Initialize resets the list to only None, so subclasses
 * append their own states after it. GoToNextState steps forward one entry and, on reaching Result,
 * fires OnPlayerFinishStates once and then clears it. The animation-event method forwards each
 * step as a trigger event.
 */
using UnityEngine;
using System.Collections.Generic;
using Solmevio.Trigger;

public class BaseMinigamePlayer : MonoBehaviour 
{
	public enum PLAYER_STATE
	{
		None,
		Preparing,
		Running,
		Throwing,
		Jumping,
		Stopping,
		Result
	}


	protected int m_iStateIndex;
	protected List<PLAYER_STATE> m_lPlayerStates;

	public System.Action OnPlayerFinishStates;

	[SerializeField, Tooltip("Minimum speed")]
	protected float m_fMinSpeed = 3.0f;
	[SerializeField, Tooltip("Maximum speed")]
	protected float m_fMaxSpeed = 12.0f;

	protected float m_fCurSpeed;
	protected float m_fDistance;

	// Properties
	public float MinSpeed { get { return m_fMinSpeed; } }
	public float MaxSpeed { get { return m_fMaxSpeed; } }
	public float CurrentSpeed { get { return m_fCurSpeed; } }

	// Methods
	public float GetCurrentDistance() { return m_fDistance; }
	public PLAYER_STATE GetState()
	{
		// Returns None until Initialize creates the list.
		return m_lPlayerStates != null ? m_lPlayerStates[m_iStateIndex] : PLAYER_STATE.None;
	}
	public void GoToNextState()
	{
		// At the last entry it logs an error and the index stays where it is.
		if (m_iStateIndex < (m_lPlayerStates.Count - 1))
		{
			m_iStateIndex++;
			if(m_lPlayerStates[m_iStateIndex] == PLAYER_STATE.Result)
			{
				ShowResult();
			}
		}
		else
		{
			Debug.LogError("Player::GoToNextState -> no more states!");
		}
	}

	public virtual void ShowResult()
	{
		if(OnPlayerFinishStates != null)
		{
			OnPlayerFinishStates();
			// Cleared after the call, so a later ShowResult does not notify again.
			OnPlayerFinishStates = null;
		}
	}

	public virtual void Initialize()
	{
		m_iStateIndex = 0;
		m_lPlayerStates = new List<PLAYER_STATE>();
		m_lPlayerStates.Add(PLAYER_STATE.None);
	}

	// AnimationEvent callback
	public void OnAnimationTriggerStep()
	{ OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigamePlayerStep.ToString(), this); }
}
