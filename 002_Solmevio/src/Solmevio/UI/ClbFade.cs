using UnityEngine;

/// <summary>
/// The maker's fade over EZ GUI: animates the colour, or only the alpha, of anything IColorable
/// (NGUI widgets and panels). It runs as an animation of type ClbFade on its target, so a new fade
/// of the same target replaces the running one, and EZAnimator.Stop(target, ClbFade) stops it.
/// </summary>
public class ClbFade : EZAnimation
{
	#region Fields
	protected IColorable m_pTarget;
	protected Color m_cFrom;
	protected Color m_cTo;
	protected Color m_cStart;
	protected Color m_cEnd;
	/// <summary>
	/// Only the alpha is animated (DoAlpha).
	/// </summary>
	protected bool m_bAlphaOnly;
	/// <summary>
	/// The colour animation also animates the alpha; when false the target keeps its alpha.
	/// </summary>
	protected bool m_bAlpha;
	#endregion

	#region Do
	/// <summary>
	/// Fades the alpha of pTarget to fTo (By: by fTo), from its alpha when the fade starts.
	/// </summary>
	public static EZAnimator DoAlpha(IColorable pTarget, ANIM_MODE eMode, float fTo, Interpolator pInterpolator, float fDuration,
		float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		return DoAlpha(pTarget, eMode, pTarget.Color.a, fTo, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
	}

	/// <summary>
	/// Fades the alpha of pTarget from fFrom (FromTo; other modes start from the current alpha) to fTo.
	/// A negative duration fades back and forth for ever, each way lasting the opposite.
	/// </summary>
	public static EZAnimator DoAlpha(IColorable pTarget, ANIM_MODE eMode, float fFrom, float fTo, Interpolator pInterpolator,
		float fDuration, float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		Color cFrom = pTarget.Color;
		Color cTo = cFrom;
		cFrom.a = fFrom;
		cTo.a = fTo;
		return Create(pTarget, eMode, cFrom, cTo, true, true, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
	}

	/// <summary>
	/// Fades the alpha of each target (null entries are skipped); returns the fade of the last one (null for none).
	/// </summary>
	public static EZAnimator DoAlpha(IColorable[] vTargets, ANIM_MODE eMode, float fTo, Interpolator pInterpolator, float fDuration,
		float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		EZAnimator pLast = null;
		foreach (IColorable pTarget in vTargets)
		{
			if (pTarget != null)
			{
				pLast = DoAlpha(pTarget, eMode, fTo, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
			}
		}
		return pLast;
	}

	public static EZAnimator DoAlpha(IColorable[] vTargets, ANIM_MODE eMode, float fFrom, float fTo, Interpolator pInterpolator,
		float fDuration, float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		EZAnimator pLast = null;
		foreach (IColorable pTarget in vTargets)
		{
			if (pTarget != null)
			{
				pLast = DoAlpha(pTarget, eMode, fFrom, fTo, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
			}
		}
		return pLast;
	}

	/// <summary>
	/// Fades the colour of pTarget to cTo (By: by cTo); without bAlpha the target keeps its alpha.
	/// </summary>
	public static EZAnimator Do(IColorable pTarget, ANIM_MODE eMode, Color cTo, Interpolator pInterpolator, float fDuration,
		float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null, bool bAlpha = true)
	{
		return Create(pTarget, eMode, pTarget.Color, cTo, false, bAlpha, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
	}

	private static ClbFade Create(IColorable pTarget, ANIM_MODE eMode, Color cFrom, Color cTo, bool bAlphaOnly, bool bAlpha,
		Interpolator pInterpolator, float fDuration, float fDelay, CompletionDelegate pOnStart, CompletionDelegate pOnEnd)
	{
		ClbFade pFade = new ClbFade();
		pFade.m_pTarget = pTarget;
		pFade.m_cFrom = cFrom;
		pFade.m_cTo = cTo;
		pFade.m_bAlphaOnly = bAlphaOnly;
		pFade.m_bAlpha = bAlpha;
		if (eMode == ANIM_MODE.FromTo)
		{
			pFade.m_cStart = cFrom;
			pFade.m_cEnd = cFrom;
			pFade.Apply(0f);
		}
		pFade.Begin(ANIM_TYPE.ClbFade, pTarget, eMode, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
		return pFade;
	}
	#endregion

	#region EZAnimation
	protected override void OnBegin()
	{
		m_cStart = (m_eMode == ANIM_MODE.FromTo) ? m_cFrom : m_pTarget.Color;
		m_cEnd = m_cTo;
		if (m_eMode == ANIM_MODE.By)
		{
			m_cEnd = new Color(m_cStart.r + m_cTo.r, m_cStart.g + m_cTo.g, m_cStart.b + m_cTo.b, m_cStart.a + m_cTo.a);
		}
	}

	protected override void Apply(float fFraction)
	{
		float fAlpha = m_cStart.a + (m_cEnd.a - m_cStart.a) * fFraction;
		if (m_bAlphaOnly)
		{
			m_pTarget.SetColorAlpha(fAlpha);
			return;
		}
		m_pTarget.Color = new Color(
			m_cStart.r + (m_cEnd.r - m_cStart.r) * fFraction,
			m_cStart.g + (m_cEnd.g - m_cStart.g) * fFraction,
			m_cStart.b + (m_cEnd.b - m_cStart.b) * fFraction,
			m_bAlpha ? fAlpha : m_pTarget.Color.a);
	}
	#endregion
}
