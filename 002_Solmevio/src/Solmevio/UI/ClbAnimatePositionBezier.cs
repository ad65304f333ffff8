using UnityEngine;

/// <summary>
/// The maker's move along a curve over EZ GUI: moves a game object (its local position) to a
/// destination along a quadratic Bezier curve whose control point lies vControl away from the
/// middle of the way, so (0, d, 0) makes an arch of height d. It runs as a position animation of
/// the object, replacing any other.
/// </summary>
public class ClbAnimatePositionBezier : EZAnimation
{
	#region Fields
	protected Transform m_tSubject;
	protected Vector3 m_vDest;
	protected Vector3 m_vControl;
	protected Vector3 m_vStart;
	protected Vector3 m_vEnd;
	#endregion

	#region Do
	/// <summary>
	/// Moves pSubject from where it is to vDest (By: by vDest).
	/// </summary>
	public static ClbAnimatePositionBezier Do(GameObject pSubject, ANIM_MODE eMode, Vector3 vDest, Vector3 vControl, Interpolator pInterpolator,
		float fDuration, float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		ClbAnimatePositionBezier pAnimation = new ClbAnimatePositionBezier();
		pAnimation.m_tSubject = pSubject.transform;
		pAnimation.m_vDest = vDest;
		pAnimation.m_vControl = vControl;
		pAnimation.Begin(ANIM_TYPE.AnimatePosition, pSubject, eMode, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
		return pAnimation;
	}
	#endregion

	#region EZAnimation
	protected override void OnBegin()
	{
		m_vStart = m_tSubject.localPosition;
		m_vEnd = (m_eMode == ANIM_MODE.By) ? m_vStart + m_vDest : m_vDest;
	}

	protected override void Apply(float fFraction)
	{
		Vector3 vControl = (m_vStart + m_vEnd) * 0.5f + m_vControl;
		float fRest = 1f - fFraction;
		m_tSubject.localPosition = m_vStart * (fRest * fRest) + vControl * (2f * fRest * fFraction) + m_vEnd * (fFraction * fFraction);
	}
	#endregion
}
