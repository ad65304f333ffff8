/*
 * Moves the javelin thrower along x through the Preparing, Running, Throwing, Stopping and Result
 * states. While the state is Running, Update raises the speed toward the maximum and speeds the
 * animation up to match. Once the run distance is reached, it advances the state, fires
 * OnPlayerReadyToThrow once, and switches the animator to throwing. The throw animation event
 * fires OnPlayerThrowing once and zeroes the speed. The position is rebuilt every frame from the
 * start point plus the distance covered.
 */
using UnityEngine;

public class JavelinPlayer : BaseMinigamePlayer
{
    [SerializeField]
    protected Animator m_pAnimator;

    [SerializeField, Tooltip("meter that player needs to run before throwing the spear")]
    protected float m_fRunDistance = 20.0f;
    protected Vector3 m_vInitialPosition;
    public System.Action OnPlayerReadyToThrow;
    public System.Action OnPlayerThrowing;

    public float GetRunDistance()
    {
        return m_fRunDistance;
    }

    public override void Initialize()
    {
        // The start point is recorded first, because Update places the player at this point plus
        // m_fDistance.
        m_vInitialPosition = transform.position;

        base.Initialize();

        m_lPlayerStates.Add(PLAYER_STATE.Preparing); 
        m_lPlayerStates.Add(PLAYER_STATE.Running);
        m_lPlayerStates.Add(PLAYER_STATE.Throwing);
        m_lPlayerStates.Add(PLAYER_STATE.Stopping);
        m_lPlayerStates.Add(PLAYER_STATE.Result);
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

        // The animation stays frozen until running begins.
        m_pAnimator.speed = 0.0f;
        GoToNextState();
    }

    public void OnEnterPlayerRunState()
    {
        GoToNextState();
    }

    public void OnEnterPlayerThrowState()
    {

    }

    public void OnThrowAnimationEvent()
    {
        if (OnPlayerThrowing != null)
        {
            OnPlayerThrowing();
            OnPlayerThrowing = null;
            // The callback is cleared so a repeated animation event does nothing. Setting the
            // speed to 0 stops the Throwing branch of Update from adding more distance.
            m_pAnimator.speed = 1.5f;
            m_fCurSpeed = 0;
        }
    }

    void Update()
    {
        if (GetState() == PLAYER_STATE.Running)
        {
            // At 50 fps, deltaTime is 0.02, so each frame adds 0.5, which is 25 per second. The
            // last step can go past m_fMaxSpeed.
            if(m_fCurSpeed < m_fMaxSpeed)
            {
                // Speed rises by 0.5 per 50 fps frame, scaled by the frame's time.
                m_fCurSpeed += 0.5f * (Time.deltaTime * 50);
            }

            // For example, a speed of 9 gives an animation speed of 1.5.
            m_pAnimator.speed = 1.0f + (m_fCurSpeed * 0.5f / 9.0f);
            m_fDistance += m_fCurSpeed * Time.deltaTime;

            if (m_fDistance >= m_fRunDistance)
            {
                GoToNextState();

                if (OnPlayerReadyToThrow != null)
                {
                    OnPlayerReadyToThrow();
                    m_pAnimator.SetBool("throwing", true);
                    OnPlayerReadyToThrow = null;
                }
            }
        }

        else if (GetState() == PLAYER_STATE.Throwing)
        {
            // Slows by 1 unit per second, moving the player only until the throw event zeroes the
            // speed.
            if (m_fCurSpeed > 0)
            {
                m_fCurSpeed -= (1.0f * Time.deltaTime);
                m_fDistance += m_fCurSpeed * Time.deltaTime;
            }
        }

        // Only x is driven, from the distance covered; y and z keep the transform's current
        // values.
        Vector3 vPosition =  m_vInitialPosition;
        vPosition.x = vPosition.x + m_fDistance;
        vPosition.z = gameObject.transform.position.z;
        vPosition.y = gameObject.transform.position.y;
        gameObject.transform.position = vPosition;
    }
}
