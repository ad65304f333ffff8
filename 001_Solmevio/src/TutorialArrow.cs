/*
 * Keeps a sprite arrow pinned beside a chosen target transform and pointed at one of its four
 * sides. SetTarget stores the target and clears both offsets, then looks for a UIWidget on it and
 * calls SetArrowPosition. SetArrowPosition rotates the arrow sprite about z and works out a local
 * offset of half the widget's size toward the chosen side. Each LateUpdate moves this object's
 * root to the target's world position plus m_vOffset, then places the arrow child at that side
 * offset. Colour and alpha calls go straight to the arrow sprite.
 */
using UnityEngine;
using Solmevio.Utils;
using Solmevio.Spawnpool;

[AddComponentMenu("Tutorial/Tutorial Arrow")]
public class TutorialArrow : AutoReferenceMonoBehaviour, IColorable
{
    /// <summary>
    /// Side of the target the arrow sits on; SetArrowPosition maps each value to a z rotation and a
    /// half-size offset.
    /// </summary>
    public enum ARROW_POSITION
    {
        TOP    = 0,
        RIGHT  = 1,
        BOTTOM = 2,
        LEFT   = 3,
    }

    /// <summary>
    /// GetTransformArrow reads this sprite's transform with no null check, so SetArrowPosition
    /// needs it assigned in the inspector.
    /// </summary>
    [SerializeField] protected UISprite m_spriteArrow;

    protected Transform m_tArrow;
    /// <summary>
    /// Set from the target in SetTarget; null when the target has no UIWidget, and then the side
    /// offset is zero.
    /// </summary>
    protected UIWidget m_pUITargetRenderer;

    /// <summary>
    /// While this is null, LateUpdate leaves the arrow where it is.
    /// </summary>
    protected Transform m_tTarget;
    private Transform m_tTransform;

    protected static float? m_fPosZ = null;

    protected float     m_fTimerAnimation;
    /// <summary>
    /// Local position of the arrow sprite under the root, recomputed by SetArrowPosition and zeroed
    /// by SetTarget.
    /// </summary>
    protected Vector3   m_vPositionOffset;

    protected ARROW_POSITION m_eArrowPosition;
    protected static float ANIMATION_ARROW_MOVE_AMOUNT = 15.0f;
    /// <summary>
    /// World-space shift added to the target position every frame, e.g. target at (100,50,0) with
    /// offset (0,10,0) puts the root at (100,60,0).
    /// </summary>
    protected Vector3   m_vOffset    = Vector3.zero;
    protected Vector3   m_vPreOffset = Vector3.zero;

    /// <summary>
    /// Runs after Update, so a target moved during this frame is followed without a frame of lag.
    /// </summary>
    protected void LateUpdate()
    {
        if(m_tTarget != null)
        {
            UpdatePositionInGUI();
        }
    }

    protected Transform GetTransform()
    {
        if(m_tTransform == null)
        {
            m_tTransform = transform;
        }

        return m_tTransform;
    }

    protected void UpdatePositionInGUI()
    {
        if(m_tTarget == null || m_spriteArrow == null)
        {
            return;
        }

        Vector3 vPosition = GetTargetPosition();
        vPosition    += m_vOffset;

        GetTransform().position = vPosition;
        // Scale is forced back to one each frame, so any scale set on the root does not last.
        GetTransform().localScale = Vector3.one;

        GetTransformArrow().localPosition = m_vPositionOffset;
    }

    protected Vector3 GetTargetPosition()
    {
        // Uses the target's UIWidget when present; a target without one falls back to its own transform.
        if(m_pUITargetRenderer == null)
        {
            return m_tTarget.position;
        }
        return m_pUITargetRenderer.cachedTransform.position;
    }

    public void SetTarget( TutorialArrowSetting pSetting )
    {
        // A null setting clears the target; the BOTTOM value is not applied, because
        // SetArrowPosition only runs for a non-null target.
        if(pSetting == null)
        {
            this.SetTarget(null, ARROW_POSITION.BOTTOM);
            return;
        }

        this.SetTarget( pSetting.m_tTarget, pSetting.m_eArrowPosition );

        // IsTargetUIObject returns true, so the setting's offset goes to m_vOffset through
        // SetOffset.
        if(IsTargetUIObject())
        {
            this.SetOffset( pSetting.m_vOffset );
        }
        else
        {
            this.SetPreOffset( pSetting.m_vOffset );
        }
    }

    public void SetTarget( Transform tTarget, ARROW_POSITION eArrowPosition)
    {
        // When tTarget is null, the earlier widget reference and rotation stay as they were, but
        // LateUpdate stops moving the arrow.
        m_tTarget = tTarget;

        m_vOffset          = Vector3.zero;
        m_vPositionOffset  = Vector3.zero;

        if(tTarget != null)
        {
            m_pUITargetRenderer = tTarget.GetComponent<UIWidget>();
            SetArrowPosition(eArrowPosition);
        }
    }

    public void SetArrowPosition(ARROW_POSITION eArrowPosition)
    {
        m_eArrowPosition = eArrowPosition;
        Vector3 vRotation = Vector3.zero;
        Vector3 vSize     = Vector3.zero;

        if(IsTargetUIObject() && m_pUITargetRenderer != null)
        {
            // Example: a 200x80 widget gives vSize (100,40); RIGHT then yields offset (100,0,0)
            // with a -90 degree rotation.
            vSize = m_pUITargetRenderer.localSize * 0.5f;
        }

        switch(eArrowPosition)
        {
            case ARROW_POSITION.TOP:
                // TOP uses no rotation, so the sprite as drawn is the TOP arrow; the other sides
                // are quarter and half turns of it.
                vRotation = new Vector3( 0.0f, 0.0f, 0.0f );
                m_vPositionOffset = new Vector3(0.0f, vSize.y, 0.0f);
                break;

            case ARROW_POSITION.RIGHT:
                vRotation = new Vector3( 0.0f, 0.0f, -90.0f );
                m_vPositionOffset = new Vector3(vSize.x, 0.0f, 0.0f);
                break;

            case ARROW_POSITION.BOTTOM:
                vRotation = new Vector3( 0.0f, 0.0f, 180.0f );
                m_vPositionOffset = new Vector3(0.0f, -vSize.y, 0.0f);
                break;

            case ARROW_POSITION.LEFT:
                vRotation = new Vector3( 0.0f, 0.0f, 90.0f );
                m_vPositionOffset = new Vector3(-vSize.x, 0.0f, 0.0f);
                break;

            default:
                break;
        }

        // Only the sprite child is rotated, so the root's world-space m_vOffset is not turned with
        // it.
        GetTransformArrow().localEulerAngles = vRotation;
    }

    protected bool IsTargetUIObject()
    {
        return true;
    }

    protected Transform GetTransformArrow()
    {
        if(m_tArrow == null)
        {
            m_tArrow = m_spriteArrow.transform;
        }

        return m_tArrow;
    }

    public void SetOffset( Vector3 vOffset )
    {
        m_vOffset = vOffset;
    }

    public void SetPreOffset( Vector3 vOffset )
    {
        m_vPreOffset = vOffset;
    }

    public void SetColorAlpha(float a)
    {
        // Skipped when no sprite is assigned.
        if(null != m_spriteArrow)
            m_spriteArrow.SetColorAlpha(a);
    }

    /// <summary>
    /// Reads white and ignores writes when there is no arrow sprite.
    /// </summary>
    public Color Color
    {
        get
        {
            if(null != m_spriteArrow)
                return m_spriteArrow.Color;
            return Color.white;
        }
        set
        {
            if(null != m_spriteArrow)
                m_spriteArrow.Color = value;
        }
    }
}
