/*
 * Runs one racer in a side-scrolling race. Inspector-tuned speed values are changed by taps,
 * hurdle hits and per-frame decay, and Update turns speed into distance along x, measured from the
 * position saved in Initialize. States are appended in the order Preparing, Running, Stopping,
 * Result, and most input methods act only while Running. Floor contact comes from the collision
 * callbacks and gates both jumping and speeding up. Reaching the total distance starts stopping,
 * fires the finish callback once and raises a trigger event.
 */
using System;
using Solmevio.Trigger;
using UnityEngine;
using ExtensionsDotNET;

public class RacePlayer : BaseMinigamePlayer
{
	public float CurrentSpeedPercent { get { return m_fCurSpeed / m_fMaxSpeed; } }

	public float GetAnimatorSpeed()
	{
		return (m_pAnimator != null) ? m_pAnimator.speed : 0;
	}

	protected float m_fSpeedPercent;
	protected float m_fTotalDistance;
	protected Vector3 m_vInitialPosition;
	[SerializeField] protected Animator m_pAnimator;

	public Action OnPlayerCrossedFinishLine;
	public Action OnPlayerCollisionHurdle;

	public void SetTotalDistance(float fDistance)
	{
		m_fTotalDistance = fDistance;
	}

	public override void Initialize()
	{
		// Saved before base.Initialize so every later distance is measured from the spawn point.
		m_vInitialPosition = transform.position;
		base.Initialize();

		m_lPlayerStates.Add(PLAYER_STATE.Preparing);
		m_lPlayerStates.Add(PLAYER_STATE.Running);
		m_lPlayerStates.Add(PLAYER_STATE.Stopping);
		m_lPlayerStates.Add(PLAYER_STATE.Result);
	}

	public override void ShowResult()
	{
		base.ShowResult();
		m_pAnimator.speed = 0;
	}

	public void OnEnterStartState() {
		// Speed, distance and animator are all reset here, and then the state advances at once.
		m_fCurSpeed = 0;
		if (m_pAnimator == null)
		{
			m_pAnimator = GetComponent<Animator>();
		}
		m_pAnimator.SetBool("running", false);
		m_pAnimator.SetBool("preparing", false);
		m_pAnimator.SetBool("stopping", false);
		m_pAnimator.speed = 0;
		m_fDistance = 0;
		GoToNextState();
	}

	public void OnEnterPreparingState() {
		m_pAnimator.speed = 1;
		m_pAnimator.SetBool("preparing", true);
		m_pAnimator.SetBool("running", false);
	}

	public void OnEnterPlayingState() {
		m_pAnimator.SetBool("preparing", false);
		m_pAnimator.SetBool("running", true);
		GoToNextState();
	}

	public void SetSpeed(float fPercent)
	{
		// For example, 0.5 with a max speed of 10 gives a current speed of 5.
		m_fCurSpeed = m_fMaxSpeed * fPercent;
		m_fSpeedPercent = fPercent;
	}

	public void UpdateSpeed(float fTime)
	{
		if (GetState() == PLAYER_STATE.Running)
		{
			if (m_fCurSpeed > m_fMinSpeed)
			{
				// Decays 20% per second in proportion to speed: at speed 10, a 0.1 s step removes
				// 0.2.
				m_fCurSpeed -= m_fCurSpeed * 0.2f * fTime;
			}

			if (m_fCurSpeed < m_fMinSpeed)
			{
				m_fCurSpeed = m_fMinSpeed;
			}
		}
		else if (GetState() == PLAYER_STATE.Stopping)
		{
			// Stopping drains 0.1 per 50 fps frame, scaled by the frame's time.
			m_fCurSpeed -= 0.1f * (fTime * 50);
			if (m_fCurSpeed < 0)
			{
				m_fCurSpeed = 0;
				GoToNextState();
			}
		}

	}

	public void IncreaseSpeed()
	{
		// A tap counts only while Running and touching the floor, so taps in mid-air are ignored.
		if (GetState() == PLAYER_STATE.Running && m_bIsCollidingWithFloor)
		{
			m_fCurSpeed += m_fIncreaseSpeed;
			if (m_fCurSpeed > m_fMaxSpeed)
			{
				m_fCurSpeed = m_fMaxSpeed;
			}
		}
    }

	public void DecreaseSpeed()
	{
		if (GetState() == PLAYER_STATE.Running)
		{
			// Hurdle penalty, 12 by default; the result never drops below the minimum speed.
			m_fCurSpeed -= m_fDecreaseSpeed;
			if (m_fCurSpeed < m_fMinSpeed)
			{
				m_fCurSpeed = m_fMinSpeed;
			}
		}
	}

	public void Jump()
	{
		if (GetState() == PLAYER_STATE.Running && m_bIsCollidingWithFloor)
		{
			m_bRigidbody2d.AddForce(Vector2.up * m_fJumpSpeed);
			if (m_pAnimator != null)
				m_pAnimator.SetBool("jumping", true);
		}
	}

	public bool isJumping()
	{
		return !m_bIsCollidingWithFloor;
	}

	void OnCollisionEnter2D(Collision2D coll) {
		// Any 2D collision counts as floor contact, not only contact with the ground.
		m_bIsCollidingWithFloor = true;
		if (m_pAnimator != null)
			m_pAnimator.SetBool("jumping", false);
	}

	void OnCollisionStay2D(Collision2D coll) {
		m_bIsCollidingWithFloor = true;
		if (m_pAnimator != null)
			m_pAnimator.SetBool("jumping", false);
	}

	void OnCollisionExit2D(Collision2D coll) {
		m_bIsCollidingWithFloor = false;
    }

	void OnTriggerEnter2D(Collider2D other) {
		Transform t = other.transform;
		if (t.parent != null)
			t = t.parent;
		// Rotates the hurdle, or its parent if it has one, to -90 degrees about z.
		t.rotation = Quaternion.Euler(0, 0, -90);

		if (OnPlayerCollisionHurdle != null)
		{
			OnPlayerCollisionHurdle();
		}

		// Disabling the collider stops the same hurdle from triggering again.
		other.enabled = false;

		OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigamePlayerCollide.ToString(), new object[] { this, other });
	}

	public void ForceCrossTheLineNow()
	{
    }

	protected bool CrossedFinishLine()
	{
		return m_fDistance >= m_fTotalDistance;
	}

	public void Update()
	{
		if (m_pAnimator != null)
		{
			if (GetState() == PLAYER_STATE.Running)
			{
				// Animation speed grows by 0.5 for every 9 units above the minimum: at 9 above, it
				// plays at 1.5.
				m_pAnimator.speed = 1 + (m_fCurSpeed - m_fMinSpeed) * 0.5f / 9f;
				m_fDistance += (m_fCurSpeed * Time.deltaTime);
				// With a total distance of 0 (never set), the first Running frame already counts
				// as crossed.
				if (CrossedFinishLine())
				{
					m_pAnimator.SetBool("running", false);
					m_pAnimator.SetBool("stopping", true);
					GoToNextState();

					// Check events
					if (OnPlayerCrossedFinishLine != null)
					{
						OnPlayerCrossedFinishLine();
						// Cleared after the call, so subscribers are invoked only for the first
						// crossing.
						OnPlayerCrossedFinishLine = null;
					}

					OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigamePlayerActionFinish.ToString(), new object[] {});
				}

			}
			else if (GetState() == PLAYER_STATE.Stopping)
			{
				// The stopping animation waits until the jump animation flag is cleared.
				if (!m_pAnimator.GetBool("jumping") && !m_pAnimator.GetBool("stopping"))
				{
					m_pAnimator.SetBool("stopping", true);
				}

				m_fDistance += (m_fCurSpeed * Time.deltaTime);
				if (m_fCurSpeed <= 0)
				{
					m_fCurSpeed = 0;
					GoToNextState();
				}
			}
			Vector3 vPos = m_vInitialPosition;
			vPos.x += m_fDistance;
			// Only x is driven by distance; y and z keep the current transform, so Rigidbody jumps
			// still show.
			vPos.y = gameObject.transform.position.y;
			vPos.z = gameObject.transform.position.z;
			gameObject.transform.position = vPos;
		}
	}

	[SerializeField] protected float m_fJumpSpeed = 100;
	[SerializeField] protected Rigidbody2D m_bRigidbody2d;
	/// <summary>
	/// Set by the collision callbacks; isJumping simply reports the inverse.
	/// </summary>
	private bool m_bIsCollidingWithFloor;

	[SerializeField]
	[Tooltip("Amount of speed increased by a tap")]
	protected float m_fIncreaseSpeed = 1f;

	[SerializeField]
	[Tooltip("Amount of speed decreased when player hits a hurdle")]
	protected float m_fDecreaseSpeed = 12f;
}
