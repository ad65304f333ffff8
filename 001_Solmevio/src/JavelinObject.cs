/*
 * Simulates a thrown spear with a 2D rigidbody. Launch resets the body's physics, places and
 * rotates the spear, and pushes it with a force scaled from the given strength along the given
 * angle. While the spear is in flight, Update tilts it in proportion to its vertical speed so its
 * nose follows the arc. Any trigger contact freezes the body, raises the land and finish events,
 * and runs OnSpearLand once after 1.5 seconds.
 */
using UnityEngine;

public class JavelinObject : MonoBehaviour
{
    /// <summary>
    /// Turns the caller's strength into the force passed to AddForce; for example, strength 50
    /// gives a force of 810.
    /// </summary>
    protected const float m_fStrengthScale = 16.2f;
    protected float m_fAngle;
    protected float m_fStrength;
    protected Vector3 m_vPosition;
    [SerializeField]
    protected Rigidbody2D m_pRigidbody2d;
    private bool m_bLaunched = false;
    private bool m_bGotFirstSpeed = false;
    private float m_fAngleScale = 0.0f;

    public System.Action OnSpearLand;   // called shortly after the spear hits the floor

    public void Launch(Vector3 vInitialPos, float fStrength, float fAngle)
    {
        // Detaches the spear from its parent so it moves in world space, apart from whatever held
        // it.
        transform.parent = null;
        // Clears leftover motion and restores dynamic simulation with normal gravity, undoing the
        // frozen state that landing leaves.
        m_pRigidbody2d.velocity = new Vector2(0, 0);
        m_pRigidbody2d.isKinematic = false;
        m_pRigidbody2d.angularVelocity = 0;
        m_pRigidbody2d.gravityScale = 1;

        // Keeps the spear's own depth, so only the x and y of the start point are used.
        vInitialPos.z = transform.position.z;
        m_vPosition = vInitialPos;
        transform.position = vInitialPos;
        m_fStrength = fStrength;

        float fForce = fStrength * m_fStrengthScale;

        m_fAngle = fAngle;
        transform.eulerAngles = new Vector3(0, 0, m_fAngle);

        // Rotates the unit x vector about z; an angle of 45 gives about (0.707, 0.707).
        Vector3 vDirection = Quaternion.AngleAxis(m_fAngle, Vector3.forward) * Vector3.right;
        m_pRigidbody2d.AddForce(vDirection * fForce);

        m_bLaunched = true;
        // Cleared so that Update works out the tilt scale again for this throw.
        m_bGotFirstSpeed = false;
        m_fAngleScale = 0.0f;

        Solmevio.Trigger.OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigamePlayerActionStart.ToString());
        Solmevio.Trigger.OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigameJavelinLaunch.ToString(), this);
    }

    // Update is called once per frame
    void Update()
    {
        if (m_bLaunched)
        {
            if (!m_bGotFirstSpeed)
            {
                // The ratio is only taken once the spear rises, so the scale never comes from a
                // zero or downward speed.
                if (m_pRigidbody2d.velocity.y > 0)
                {
                    m_bGotFirstSpeed = true;
                    // Maps the launch angle to the current vertical speed. At 45 degrees and vy 10
                    // the scale is 4.5; vy 0 at the apex then gives 0 degrees, and vy -10 gives
                    // -45 degrees.
                    m_fAngleScale = m_fAngle / m_pRigidbody2d.velocity.y;
                }
            }

            else
            {
                float fAngle = m_pRigidbody2d.velocity.y * m_fAngleScale;
                transform.eulerAngles = new Vector3(0, 0, fAngle);
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        // Stops the tilting and makes the body kinematic, so it stays where it hit.
        m_bLaunched = false;
        m_pRigidbody2d.velocity = Vector2.zero;
        m_pRigidbody2d.angularVelocity = 0;
        m_pRigidbody2d.gravityScale = 0;
        m_pRigidbody2d.isKinematic = true;
        if (OnSpearLand != null)
        {
            // After 1.5 s the callback is checked again, called, and cleared, so one subscription
            // fires at most once even if several triggers are entered.
            Solmevio.Utils.Scheduler.Execute(() => 
            {
                if (OnSpearLand != null)
                {
                    OnSpearLand();
                    OnSpearLand = null;
                }
            }
            , 1.5f);
        }

        Solmevio.Trigger.OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigameJavelinLand.ToString(), this);
        Solmevio.Trigger.OktTriggerManager.TriggerEvent(TriggerManager.EVENT.OnMinigamePlayerActionFinish.ToString());
    }

    public float GetCurrentDistance()
    {
        // This is the world x, not the distance from the launch point.
        return transform.position.x;
    }
}
