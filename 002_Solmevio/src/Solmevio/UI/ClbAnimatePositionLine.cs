using UnityEngine;
using Solmevio.Utils;

/// <summary>
/// The maker's move along a line over EZ GUI: moves a game object (its local position) along the
/// line of an ILineDrawer, from one distance on it to another. It runs as a position animation of
/// the object, replacing any other.
/// </summary>
public class ClbAnimatePositionLine : EZAnimation
{
	#region Fields
	protected Transform m_tSubject;
	protected ILineDrawer m_pLine;
	protected float m_fFrom;
	protected float m_fTo;
	#endregion

	#region Do
	/// <summary>
	/// Moves pSubject along pLine from distance fFrom to fTo (By: to fFrom + fTo).
	/// </summary>
	public static ClbAnimatePositionLine Do(GameObject pSubject, ANIM_MODE eMode, float fFrom, float fTo, ILineDrawer pLine,
		Interpolator pInterpolator, float fDuration, float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		ClbAnimatePositionLine pAnimation = new ClbAnimatePositionLine();
		pAnimation.m_tSubject = pSubject.transform;
		pAnimation.m_pLine = pLine;
		pAnimation.m_fFrom = fFrom;
		pAnimation.m_fTo = (eMode == ANIM_MODE.By) ? fFrom + fTo : fTo;
		pAnimation.Begin(ANIM_TYPE.AnimatePosition, pSubject, eMode, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
		return pAnimation;
	}
	#endregion

	#region EZAnimation
	protected override void OnBegin()
	{
	}

	protected override void Apply(float fFraction)
	{
		m_tSubject.localPosition = m_pLine.GetPositionAtDistance(m_fFrom + (m_fTo - m_fFrom) * fFraction);
	}
	#endregion
}
