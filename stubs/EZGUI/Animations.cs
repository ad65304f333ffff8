// Stand-in for the EZ GUI animations that the game starts (AnimatePosition, AnimateScale, PunchPosition,
// ShakeRotation, and the maker's AnimateRotationEuler and AnimateFloatValue), written from the game's calls only.
// Each Do(...) starts an animation on the animator and hands it back.
using System;
using UnityEngine;

/// <summary>
/// An animation of a Vector3 of a transform: from the start value to the end value (By, To or FromTo).
/// </summary>
public abstract class EZAnimateVector : EZAnimation
{
	protected Transform m_tSubject;
	protected Vector3 m_vFrom;
	protected Vector3 m_vTo;
	protected Vector3 m_vStart;
	protected Vector3 m_vEnd;

	/// <summary>The animated value of the transform.</summary>
	protected abstract Vector3 Current { get; set; }

	protected void Begin(ANIM_TYPE eType, GameObject pSubject, ANIM_MODE eMode, Vector3 vFrom, Vector3 vTo,
		Interpolator pInterpolator, float fDuration, float fDelay, CompletionDelegate pOnStart, CompletionDelegate pOnEnd)
	{
		m_tSubject = pSubject.transform;
		m_vFrom = vFrom;
		m_vTo = vTo;
		if (eMode == ANIM_MODE.FromTo)
			Current = vFrom;
		Begin(eType, pSubject, eMode, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
	}

	protected override void OnBegin()
	{
		m_vStart = m_eMode == ANIM_MODE.FromTo ? m_vFrom : Current;
		m_vEnd = m_eMode == ANIM_MODE.By ? m_vStart + m_vTo : m_vTo;
	}

	protected override void Apply(float fFraction)
	{
		Current = m_vStart + (m_vEnd - m_vStart) * fFraction;
	}

	protected override void OnLoop()
	{
		if (m_eMode != ANIM_MODE.By)
			return;
		Vector3 vDelta = m_vEnd - m_vStart;
		m_vStart = m_vEnd;
		m_vEnd = m_vEnd + vDelta;
	}
}

/// <summary>
/// Moves a game object (its local position).
/// </summary>
public class AnimatePosition : EZAnimateVector
{
	protected override Vector3 Current
	{
		get { return m_tSubject.localPosition; }
		set { m_tSubject.localPosition = value; }
	}

	public static AnimatePosition Do(GameObject pSubject, ANIM_MODE eMode, Vector3 vDest, Interpolator pInterpolator,
		float fDuration, float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		return Do(pSubject, eMode, pSubject.transform.localPosition, vDest, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
	}

	public static AnimatePosition Do(GameObject pSubject, ANIM_MODE eMode, Vector3 vFrom, Vector3 vDest, Interpolator pInterpolator,
		float fDuration, float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		AnimatePosition pAnimation = new AnimatePosition();
		pAnimation.Begin(ANIM_TYPE.AnimatePosition, pSubject, eMode, vFrom, vDest, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
		return pAnimation;
	}
}

/// <summary>
/// Scales a game object (its local scale).
/// </summary>
public class AnimateScale : EZAnimateVector
{
	protected override Vector3 Current
	{
		get { return m_tSubject.localScale; }
		set { m_tSubject.localScale = value; }
	}

	public static AnimateScale Do(GameObject pSubject, ANIM_MODE eMode, Vector3 vDest, Interpolator pInterpolator,
		float fDuration, float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		return Do(pSubject, eMode, pSubject.transform.localScale, vDest, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
	}

	public static AnimateScale Do(GameObject pSubject, ANIM_MODE eMode, Vector3 vFrom, Vector3 vDest, Interpolator pInterpolator,
		float fDuration, float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		AnimateScale pAnimation = new AnimateScale();
		pAnimation.Begin(ANIM_TYPE.AnimateScale, pSubject, eMode, vFrom, vDest, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
		return pAnimation;
	}
}

/// <summary>
/// Turns a game object (its local Euler angles). Without a duration it turns for ever, one turn a second.
/// </summary>
public class AnimateRotationEuler : EZAnimateVector
{
	protected override Vector3 Current
	{
		get { return m_tSubject.localEulerAngles; }
		set { m_tSubject.localEulerAngles = value; }
	}

	public static AnimateRotationEuler Do(GameObject pSubject, ANIM_MODE eMode, Vector3 vDest, Interpolator pInterpolator,
		float fDuration = -1f, float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		return Do(pSubject, eMode, pSubject.transform.localEulerAngles, vDest, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
	}

	public static AnimateRotationEuler Do(GameObject pSubject, ANIM_MODE eMode, Vector3 vFrom, Vector3 vDest, Interpolator pInterpolator,
		float fDuration, float fDelay = 0f, CompletionDelegate pOnStart = null, CompletionDelegate pOnEnd = null)
	{
		AnimateRotationEuler pAnimation = new AnimateRotationEuler();
		pAnimation.Begin(ANIM_TYPE.AnimateRotationEuler, pSubject, eMode, vFrom, vDest, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
		return pAnimation;
	}
}

/// <summary>
/// Knocks a game object away by a magnitude; it swings back and comes to rest where it was.
/// </summary>
public class PunchPosition : EZAnimateVector
{
	protected override Vector3 Current
	{
		get { return m_tSubject.localPosition; }
		set { m_tSubject.localPosition = value; }
	}

	protected override void Apply(float fFraction)
	{
		Current = m_vStart + m_vTo * ((float)Math.Sin(fFraction * Math.PI * 3.0) * (1f - fFraction));
	}

	public static PunchPosition Do(GameObject pSubject, Vector3 vMagnitude, float fDuration, float fDelay = 0f)
	{
		PunchPosition pAnimation = new PunchPosition();
		pAnimation.Begin(ANIM_TYPE.PunchPosition, pSubject, ANIM_MODE.By, Vector3.zero, vMagnitude, linear, fDuration, fDelay, null, null);
		return pAnimation;
	}
}

/// <summary>
/// Shakes a game object's rotation by a magnitude, fOscillations times, dying down to where it was.
/// </summary>
public class ShakeRotation : EZAnimateVector
{
	private float m_fOscillations;

	protected override Vector3 Current
	{
		get { return m_tSubject.localEulerAngles; }
		set { m_tSubject.localEulerAngles = value; }
	}

	protected override void Apply(float fFraction)
	{
		Current = m_vStart + m_vTo * ((float)Math.Sin(fFraction * Math.PI * 2.0 * m_fOscillations) * (1f - fFraction));
	}

	public static ShakeRotation Do(GameObject pSubject, Vector3 vMagnitude, float fOscillations, float fDuration)
	{
		ShakeRotation pAnimation = new ShakeRotation();
		pAnimation.m_fOscillations = fOscillations;
		pAnimation.Begin(ANIM_TYPE.ShakeRotation, pSubject, ANIM_MODE.By, Vector3.zero, vMagnitude, linear, fDuration, 0f, null, null);
		return pAnimation;
	}
}

/// <summary>
/// Animates a float of a subject (the maker's addition; for the game, a progress bar's Value).
/// </summary>
public class AnimateFloatValue : EZAnimation
{
	private Func<float> m_pGet;
	private Action<float> m_pSet;
	private float m_fFrom;
	private float m_fTo;
	private float m_fStart;
	private float m_fEnd;

	public static AnimateFloatValue Do(UIProgressBar pBar, ANIM_MODE eMode, float fDest, Interpolator pInterpolator,
		float fDuration, float fDelay = 0f)
	{
		return Do(pBar, ANIM_TYPE.AnimateFloatValue, () => pBar.Value, fValue => pBar.Value = fValue,
			eMode, pBar.Value, fDest, pInterpolator, fDuration, fDelay, null, null);
	}

	/// <summary>Animates the float that pGet reads and pSet writes, as an animation of eType on pSubject.</summary>
	internal static AnimateFloatValue Do(object pSubject, ANIM_TYPE eType, Func<float> pGet, Action<float> pSet, ANIM_MODE eMode,
		float fFrom, float fTo, Interpolator pInterpolator, float fDuration, float fDelay, CompletionDelegate pOnStart, CompletionDelegate pOnEnd)
	{
		AnimateFloatValue pAnimation = new AnimateFloatValue();
		pAnimation.m_pGet = pGet;
		pAnimation.m_pSet = pSet;
		pAnimation.m_fFrom = fFrom;
		pAnimation.m_fTo = fTo;
		if (eMode == ANIM_MODE.FromTo)
			pSet(fFrom);
		pAnimation.Begin(eType, pSubject, eMode, pInterpolator, fDuration, fDelay, pOnStart, pOnEnd);
		return pAnimation;
	}

	protected override void OnBegin()
	{
		m_fStart = m_eMode == ANIM_MODE.FromTo ? m_fFrom : m_pGet();
		m_fEnd = m_eMode == ANIM_MODE.By ? m_fStart + m_fTo : m_fTo;
	}

	protected override void Apply(float fFraction)
	{
		m_pSet(m_fStart + (m_fEnd - m_fStart) * fFraction);
	}

	protected override void OnLoop()
	{
		if (m_eMode != ANIM_MODE.By)
			return;
		float fDelta = m_fEnd - m_fStart;
		m_fStart = m_fEnd;
		m_fEnd += fDelta;
	}
}
