/*
 * Runner for the high jump or the long jump, chosen by m_bHighJump. While the state is Running and
 * the runner is not paused, Update moves it along x at a speed set from outside through SetSpeed.
 * SetSpeed also stores the percent that Jump later turns into a force between that jump type's
 * minimum and maximum strength. Three trigger colliders report progress (the jump zone, the foul
 * line and the measure zone), and each fires its callback once before clearing it. The height and
 * distance reported are the world position, clamped at zero.
 */
using UnityEngine;

public class JumpPlayer : BaseMinigamePlayer
{
    [SerializeField]
    protected bool m_bHighJump;

    [SerializeField]
    protected Animator m_pAnimator;

    protected Vector3 m_vInitialPosition;

    [SerializeField]
    protected BoxCollider2D m_pJumpTrigger;
    [SerializeField]
    protected BoxCollider2D m_pFoulLineTrigger;
    [SerializeField]
    protected BoxCollider2D m_pMeasureTrigger;

    [SerializeField]
    protected Rigidbody2D m_pRigidbody2d;

    public System.Action OnPlayerEnterJumpTrigger;
    public System.Action OnPlayerEnterFoulLineTrigger;
    public System.Action OnPlayerEnterDistanceTrigger;

    protected bool m_bPaused = false;
    protected float m_fSpeedPercent;

    public bool HasJumped()
    {
        return GetState() == PLAYER_STATE.Jumping;
    }

    public void Pause()
    {
        // This freezes both the movement and the animation of the run; Initialize is what clears
        // it.
        m_bPaused = true;
    }

    public float GetJumpHeight()
    {
        // A height below zero is reported as 0; GetJumpDistance clamps x the same way.
        return (transform.position.y > 0) ? transform.position.y : 0;
    }

    public float GetJumpDistance()
    {
        return (transform.position.x > 0) ? transform.position.x : 0; 
    }

    public override void Initialize()
    {
        m_vInitialPosition = transform.position;
        // Gravity is restored on every Initialize, so a new attempt starts with normal physics.
        m_pRigidbody2d.gravityScale = 1;

        base.Initialize();

        m_lPlayerStates.Add(PLAYER_STATE.Preparing);
        m_lPlayerStates.Add(PLAYER_STATE.Running);
        m_lPlayerStates.Add(PLAYER_STATE.Jumping);
        m_lPlayerStates.Add(PLAYER_STATE.Result);

        // Cleared so that a new attempt runs instead of staying frozen.
        m_bPaused = false;
    }

    public override void ShowResult()
    {
        base.ShowResult();

        m_pAnimator.speed = 0.0f;
    }

    public void OnEnterStartState()
    {
        if (m_pAnimator == null)
        {
            m_pAnimator = GetComponent<Animator>();
        }

        m_pAnimator.speed = 0.0f;
        GoToNextState();
    }

    public void OnEnterPlayingState()
    {
        GoToNextState();
    }

    void Update()
    {
        if (GetState() == PLAYER_STATE.Running)
        {
            if (!m_bPaused)
            {
                m_pAnimator.speed = 1.0f + (m_fCurSpeed * 0.5f / 9.0f);
                m_fDistance += m_fCurSpeed * Time.deltaTime;

                // y comes from the start point, so the runner stays at its starting height while
                // running; once the state leaves Running, only physics moves it.
                Vector3 vPosition = m_vInitialPosition;
                vPosition.x = vPosition.x + m_fDistance;
                vPosition.z = transform.position.z;
                gameObject.transform.position = vPosition;
            }

            else
            {
                // While paused, the animation is frozen and the position is not updated.
                m_pAnimator.speed = 0;
            }
        }
    }

    /// <summary>
    /// Force ranges interpolated by the speed percent: 340–400 for the high jump and 400–570 for
    /// the long jump.
    /// </summary>
    protected float MIN_HIGH_STRENGTH = 340;
    protected float MAX_HIGH_STRENGTH = 400;
    protected float MIN_LONG_STRENGTH = 400;
    protected float MAX_LONG_STRENGTH = 570;

    public void SetSpeed(float fPercent)
    {
        // A percent of 0.5 gives half of m_fMaxSpeed; Jump uses the stored percent for its force.
        m_fCurSpeed = m_fMaxSpeed * fPercent;
        m_fSpeedPercent = fPercent;
    }

    public void Jump(float fAngle)
    {
        m_pRigidbody2d.gravityScale = 1;
        m_pRigidbody2d.angularVelocity = 0;
        m_pRigidbody2d.velocity = Vector2.zero;

        Vector3 vDirection = Quaternion.AngleAxis(fAngle, Vector3.forward) * Vector3.right;

        if (m_bHighJump)
        {
            // Above 62 degrees, both axes shrink by 0.01 per degree. At 70 degrees, (0.342, 0.940)
            // becomes about (0.262, 0.860).
            if (fAngle > 62.0f)
            {
                vDirection.x -= (0.01f * (fAngle - 62.0f));
                vDirection.y -= (0.01f * (fAngle - 62.0f));
            }

            // For example, a percent of 0.5 gives 60 * 0.5 + 340 = 370.
            float fForce = (MAX_HIGH_STRENGTH - MIN_HIGH_STRENGTH) * m_fSpeedPercent + MIN_HIGH_STRENGTH;

            m_pRigidbody2d.AddForce(vDirection * fForce);
        }

        else
        {
            // Above 25 degrees, x drops by 0.02 and y by 0.01 per degree. At 30 degrees, (0.866,
            // 0.5) becomes (0.766, 0.45).
            if (fAngle > 25.0f)
            {
                vDirection.x -= (0.02f * (fAngle - 25.0f));
                vDirection.y -= (0.01f * (fAngle - 25.0f));
            }

            // For example, a percent of 0.5 gives 170 * 0.5 + 400 = 485.
            float fForce = (MAX_LONG_STRENGTH - MIN_LONG_STRENGTH) * m_fSpeedPercent + MIN_LONG_STRENGTH;

            m_pRigidbody2d.AddForce(vDirection * fForce);
        }

        GoToNextState();
    }

    /// <summary>
    /// Shapes the angle the same way as Jump, but applies the caller's raw force and does not
    /// change the state.
    /// </summary>
    public void TestJump(float fAngle, float fStrength)
    {
        m_pRigidbody2d.gravityScale = 1;
        m_pRigidbody2d.angularVelocity = 0;
        m_pRigidbody2d.velocity = Vector2.zero;

        Vector3 vDirection = Quaternion.AngleAxis(fAngle, Vector3.forward) * Vector3.right;

        if (m_bHighJump)
        {
            if (fAngle > 62.0f)
            {
                vDirection.x -= (0.01f * (fAngle - 62.0f));
                vDirection.y -= (0.01f * (fAngle - 62.0f));
            }
        }

        else
        {
            if (fAngle > 25.0f)
            {
                vDirection.x -= (0.02f * (fAngle - 25.0f));
                vDirection.y -= (0.01f * (fAngle - 25.0f));
            }
        }

        m_pRigidbody2d.AddForce(vDirection * fStrength);
    }

    private void PrepareToJump()
    {
        if (OnPlayerEnterJumpTrigger != null)
        {
            OnPlayerEnterJumpTrigger();
            OnPlayerEnterJumpTrigger = null;
        }
    }

    private void SetFoulLine()
    {
        if (OnPlayerEnterFoulLineTrigger != null)
        {
            OnPlayerEnterFoulLineTrigger();
            OnPlayerEnterFoulLineTrigger = null;
        }
    }

    private void SetFinished()
    {
        if (OnPlayerEnterDistanceTrigger != null)
        {
            OnPlayerEnterDistanceTrigger();
            OnPlayerEnterDistanceTrigger = null;
        }

        // In the long jump, the body stops dead at the measure zone so the landing x can be read;
        // in the high jump it keeps moving.
        if (!m_bHighJump)
        {
            m_pRigidbody2d.velocity = Vector2.zero;
            m_pRigidbody2d.angularVelocity = 0;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Triggers are told apart by collider instance ID; any other collider is ignored.
        int nInstanceID = other.GetInstanceID();

        if (nInstanceID == m_pJumpTrigger.GetInstanceID())
        {
            PrepareToJump();
        }

        else if (nInstanceID == m_pFoulLineTrigger.GetInstanceID())
        {
            // Crossing the foul line only counts before the jump.
            if (!HasJumped())
            {
                SetFoulLine();
            }
        }

        else if (nInstanceID == m_pMeasureTrigger.GetInstanceID())
        {
            SetFinished();
        }
    }
}
