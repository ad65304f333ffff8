using UnityEngine;

public class UIAnimationLoop : MonoBehaviour 
{
	// Parameters exposed to the editor
	[SerializeField][Tooltip("(degrees) rotation per second")] protected float m_fRotationSpeed	= 0f;

	// State maintained
	protected Transform m_tTransform;

	// Parameters exposed to the editor
	[SerializeField][Tooltip("scaling animation. When 0.5, animates 100% → 50% → 100% in loop. Default = 1")]
	protected float m_fScale				= 1;
	[Tooltip("Total duration of scale animation loop.")]
	[SerializeField] protected float m_fScaleDuration		= 1;

	//-----------------------------------------------------
	protected void OnEnable()
	{
		RestartAnimation();
	}

	//-----------------------------------------------------
	protected void OnDisable()
	{
		CancelAnimation();
	}

	//-----------------------------------------------------
	protected void OnValidate()
	{
		// Restarts only in play mode on an active object, so Inspector edits apply live.
		if(Application.isPlaying == true &&
			this.gameObject.activeInHierarchy == true)
		{
			CancelAnimation();
			RestartAnimation();
		}
	}

	//-----------------------------------------------------
	public Transform GetTransform()
	{
		if(m_tTransform == null)
		{
			m_tTransform = transform;
		}

		return m_tTransform;
	}

	//-----------------------------------------------------
	public void ResetTransformToDefault()
	{
		// Ensure object is in default state for easy scaling, rotation & resizing Inspector view
		GetTransform().localScale = Vector3.one;
		GetTransform().localRotation = Quaternion.identity;
	}

	//-----------------------------------------------------
	public void RestartAnimation()
	{
		// Resets scale and rotation so restarting does not build on a half-finished state.
		ResetTransformToDefault();

		// if either animation is non-default...
		if (!Mathf.Approximately(m_fRotationSpeed, 0f))
		{
			StartRotation();
		}

		if(!Mathf.Approximately(m_fScale, 1f))
		{
			StartScale();
		}
	}

	//-----------------------------------------------------
	public void CancelAnimation()
	{
		EZAnimator.instance.Cancel( this.gameObject);
	}

	//-----------------------------------------------------
	protected void StartRotation()
	{
		Vector3 vDelta = new Vector3(0f, 0f, m_fRotationSpeed);
		AnimateRotationEuler anim = AnimateRotationEuler.Do(
			gameObject, EZAnimation.ANIM_MODE.By, vDelta, EZAnimation.linear);
		anim.pingPong = false;
	}

	//-----------------------------------------------------
	protected void StartScale()
	{
		// Except for the z-axis, which is kept at 1, always scale along both 
		// x and y uniformly so as not to distort our sizes.
		Vector3 vFrom		= Vector3.one;
		Vector3 vScale  	= new Vector3(m_fScale, m_fScale, 1);

		float fOneWayDuration = m_fScaleDuration / 2f;

		// Setting the duration for every loop, not for the whole animation.
		fOneWayDuration		= Mathf.Max(m_fScaleDuration, 0.1f);	//Avoiding zero scaling speed
		// The negative duration is passed for every loop, as the comment above notes; 1 to
		// m_fScale on x and y while z stays 1.
		AnimateScale anim	= AnimateScale.Do(gameObject, EZAnimation.ANIM_MODE.FromTo, vFrom, vScale, EZAnimation.linear, -fOneWayDuration);
	}
}
