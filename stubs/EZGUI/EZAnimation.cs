// Stand-in for the EZ GUI animation engine's core (EZAnimation, EZAnimator), written from the game's calls only,
// with the maker's additions (ANIM_TYPE.ClbFade, EZAnimation.EZAnimator as the type of Do results,
// EZAnimator.Cancel). Animations run on the engine's frames: a driver behaviour steps them by Time.deltaTime.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One running animation of a subject. Subclasses (here and the maker's Clb* animations) read the subject's
/// start value in OnBegin and set the subject in Apply; Begin registers the animation with the animator.
/// </summary>
public abstract class EZAnimation : EZAnimation.EZAnimator
{
	/// <summary>What the Do(...) methods hand back (the maker's addition).</summary>
	public interface EZAnimator
	{
	}

	public enum ANIM_MODE
	{
		/// <summary>From the current value by an amount.</summary>
		By,
		/// <summary>From the current value to a value.</summary>
		To,
		/// <summary>From one value to another.</summary>
		FromTo,
	}

	public enum ANIM_TYPE
	{
		AnimatePosition,
		AnimateScale,
		AnimateRotationEuler,
		AnimateFloatValue,
		PunchPosition,
		ShakeRotation,
		ClbFade,
	}

	/// <summary>The value at fTime of a change from fStart by fDelta that lasts fDuration.</summary>
	public delegate float Interpolator(float fTime, float fStart, float fDelta, float fDuration);

	public delegate void CompletionDelegate(EZAnimation pAnimation);

	/// <summary>A looping animation (negative duration) runs back and forth instead of starting over.</summary>
	public bool pingPong = true;

	protected object m_pSubject;
	protected ANIM_TYPE m_eType;
	protected ANIM_MODE m_eMode;
	protected Interpolator m_pInterpolator;
	/// <summary>Seconds; negative: loops forever, each turn lasting the opposite.</summary>
	protected float m_fDuration;
	protected float m_fDelay;
	protected float m_fTime;
	protected CompletionDelegate m_pOnStart;
	protected CompletionDelegate m_pOnEnd;

	internal bool m_bAlive;
	private bool m_bRunning;
	private bool m_bBackwards;

	public object GetSubject()
	{
		return m_pSubject;
	}

	internal ANIM_TYPE type
	{
		get { return m_eType; }
	}

	/// <summary>Reads the start value when the animation starts (after its delay).</summary>
	protected abstract void OnBegin();

	/// <summary>Sets the subject at fFraction of the way (the interpolator's shape: it may overshoot 0..1).</summary>
	protected abstract void Apply(float fFraction);

	/// <summary>A loop turn without ping-pong: By animations go on from where they are.</summary>
	protected virtual void OnLoop()
	{
	}

	/// <summary>
	/// Starts the animation: it replaces an animation of the same type on the same subject, starts after fDelay,
	/// and ends after fDuration (at once when 0; never when negative).
	/// </summary>
	protected void Begin(ANIM_TYPE eType, object pSubject, ANIM_MODE eMode, Interpolator pInterpolator, float fDuration,
		float fDelay, CompletionDelegate pOnStart, CompletionDelegate pOnEnd)
	{
		m_eType = eType;
		m_pSubject = pSubject;
		m_eMode = eMode;
		m_pInterpolator = pInterpolator ?? linear;
		m_fDuration = fDuration;
		m_fDelay = fDelay;
		m_pOnStart = pOnStart;
		m_pOnEnd = pOnEnd;
		global::EZAnimator.instance.Add(this);
	}

	internal bool IsOn(object pSubject)
	{
		return ReferenceEquals(m_pSubject, pSubject);
	}

	internal bool IsOn(object pSubject, ANIM_TYPE eType)
	{
		return m_eType == eType && ReferenceEquals(m_pSubject, pSubject);
	}

	/// <summary>Starts at once when there is no delay; false when that already ended it.</summary>
	internal bool StartIfDue()
	{
		if (m_fDelay <= 0f)
			Run();
		return m_bAlive;
	}

	/// <summary>Moves the animation on by fDelta seconds; false once it has ended.</summary>
	internal bool Step(float fDelta)
	{
		if (!m_bAlive)
			return false;
		if (m_pSubject is UnityEngine.Object pObject && pObject == null)
		{
			m_bAlive = false;
			return false;
		}
		if (!m_bRunning)
		{
			m_fDelay -= fDelta;
			if (m_fDelay > 0f)
				return true;
			fDelta = -m_fDelay;
			Run();
			if (!m_bAlive)
				return false;
		}
		m_fTime += fDelta;
		if (m_fDuration < 0f)
		{
			float fTurn = -m_fDuration;
			while (m_fTime >= fTurn)
			{
				m_fTime -= fTurn;
				if (pingPong)
					m_bBackwards = !m_bBackwards;
				else
					OnLoop();
			}
		}
		else if (m_fTime >= m_fDuration)
		{
			End(true);
			return false;
		}
		float fFraction = m_pInterpolator(m_fTime, 0f, 1f, Math.Abs(m_fDuration));
		Apply(m_bBackwards ? 1f - fFraction : fFraction);
		return true;
	}

	/// <summary>Ends the animation; bFinish sets the end value and calls the completion delegate.</summary>
	internal void End(bool bFinish)
	{
		if (!m_bAlive)
			return;
		m_bAlive = false;
		if (!bFinish)
			return;
		if (!m_bRunning)
		{
			m_bRunning = true;
			OnBegin();
		}
		Apply(m_bBackwards ? 0f : 1f);
		if (m_pOnEnd != null)
			m_pOnEnd(this);
	}

	private void Run()
	{
		m_bRunning = true;
		OnBegin();
		if (m_pOnStart != null)
			m_pOnStart(this);
		if (m_fDuration == 0f)
			End(true);
	}

	#region Easing
	public static float linear(float t, float b, float c, float d)
	{
		return c * t / d + b;
	}

	public static float quadraticIn(float t, float b, float c, float d)
	{
		t /= d;
		return c * t * t + b;
	}

	public static float quadraticOut(float t, float b, float c, float d)
	{
		t /= d;
		return -c * t * (t - 2f) + b;
	}

	public static float quarticInOut(float t, float b, float c, float d)
	{
		t /= d * 0.5f;
		if (t < 1f)
			return c * 0.5f * t * t * t * t + b;
		t -= 2f;
		return -c * 0.5f * (t * t * t * t - 2f) + b;
	}

	public static float backIn(float t, float b, float c, float d)
	{
		const float s = 1.70158f;
		t /= d;
		return c * t * t * ((s + 1f) * t - s) + b;
	}

	public static float backOut(float t, float b, float c, float d)
	{
		const float s = 1.70158f;
		t = t / d - 1f;
		return c * (t * t * ((s + 1f) * t + s) + 1f) + b;
	}

	public static float bounceOut(float t, float b, float c, float d)
	{
		t /= d;
		if (t < 1f / 2.75f)
			return c * (7.5625f * t * t) + b;
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return c * (7.5625f * t * t + 0.75f) + b;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return c * (7.5625f * t * t + 0.9375f) + b;
		}
		t -= 2.625f / 2.75f;
		return c * (7.5625f * t * t + 0.984375f) + b;
	}

	public static float expIn(float t, float b, float c, float d)
	{
		return t == 0f ? b : c * (float)Math.Pow(2.0, 10.0 * (t / d - 1.0)) + b;
	}

	public static float expOut(float t, float b, float c, float d)
	{
		return t >= d ? b + c : c * (1f - (float)Math.Pow(2.0, -10.0 * t / d)) + b;
	}
	#endregion
}

/// <summary>
/// Keeps the running animations and steps them each frame.
/// </summary>
public class EZAnimator
{
	public static readonly EZAnimator instance = new EZAnimator();

	private readonly List<EZAnimation> m_vAnimations = new List<EZAnimation>();
	private EZAnimatorDriver m_pDriver;

	/// <summary>Stops the animations of that type on pSubject; bEnd finishes them (end value, completion delegate).</summary>
	public void Stop(object pSubject, EZAnimation.ANIM_TYPE eType, bool bEnd)
	{
		foreach (EZAnimation pAnimation in m_vAnimations.ToArray())
		{
			if (pAnimation.IsOn(pSubject, eType))
				Remove(pAnimation, bEnd);
		}
	}

	/// <summary>Stops every animation on pSubject where it is, without completion (the maker's addition).</summary>
	public void Cancel(object pSubject)
	{
		foreach (EZAnimation pAnimation in m_vAnimations.ToArray())
		{
			if (pAnimation.IsOn(pSubject))
				Remove(pAnimation, false);
		}
	}

	internal void Add(EZAnimation pAnimation)
	{
		foreach (EZAnimation pOther in m_vAnimations.ToArray())
		{
			if (pOther.IsOn(pAnimation.GetSubject(), pAnimation.type))
				Remove(pOther, false);
		}
		pAnimation.m_bAlive = true;
		if (!pAnimation.StartIfDue())
			return;
		m_vAnimations.Add(pAnimation);
		if (m_pDriver == null)
		{
			GameObject pObject = new GameObject("EZAnimator");
			UnityEngine.Object.DontDestroyOnLoad(pObject);
			m_pDriver = pObject.AddComponent<EZAnimatorDriver>();
		}
	}

	internal void Step(float fDelta)
	{
		foreach (EZAnimation pAnimation in m_vAnimations.ToArray())
		{
			if (!pAnimation.Step(fDelta))
				m_vAnimations.Remove(pAnimation);
		}
	}

	private void Remove(EZAnimation pAnimation, bool bFinish)
	{
		m_vAnimations.Remove(pAnimation);
		pAnimation.End(bFinish);
	}
}

/// <summary>
/// The behaviour that steps the animator on the engine's frames.
/// </summary>
internal class EZAnimatorDriver : MonoBehaviour
{
	protected void Update()
	{
		EZAnimator.instance.Step(Time.deltaTime);
	}
}
