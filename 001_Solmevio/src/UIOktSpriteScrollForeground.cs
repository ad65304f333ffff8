using UnityEngine;

public class UIOktSpriteScrollForeground : UIOktSprite 
{
	[SerializeField]
	protected float m_fFadeDuration = 0.5f;

	[SerializeField]
	protected UIScrollView m_pScrollTarget;

	/// <summary>
	/// Runs each frame after scrolling has moved the panel. It copies the panel position with y
	/// negated, so (0, 120, 0) gives (0, -120, 0).
	/// </summary>
	protected void LateUpdate()
	{
		if (m_pScrollTarget != null)
		{
			Vector3 vTargetPos = m_pScrollTarget.panel.cachedTransform.localPosition;
			vTargetPos.y *= -1;  
			cachedTransform.localPosition = vTargetPos;
		}
	}

	/// <summary>
	/// Sets the object visible (including fade animations).
	/// </summary>
	public void SetVisible(bool bVisible, bool bFadeAnimation = false)
	{
		if (bFadeAnimation)
		{
			if (bVisible)
			{
				// Alpha is reset to 0 only when the object was inactive, so a visible one fades
				// from its current alpha.
				if (!gameObject.activeSelf)
				{
					gameObject.SetActive(true);
					alpha = 0.0f;
				}

				ClbFade.DoAlpha(this, EZAnimation.ANIM_MODE.To, 1.0f, EZAnimation.linear, m_fFadeDuration);
			}else
			{
				// Fading out leaves the object active at alpha 0; only the non-animated path
				// deactivates it.
				if (gameObject.activeSelf)
				{
					ClbFade.DoAlpha(this, EZAnimation.ANIM_MODE.To, 0.0f, EZAnimation.linear, m_fFadeDuration);
				}
			}
		}else
		{
			if (bVisible)
			{
				gameObject.SetActive(true);
				alpha = 1.0f;
			}else
			{
				gameObject.SetActive(false);
				alpha = 0.0f;
			}
		}

	}

	/// <summary>
	/// Sets the fade duration.
	/// </summary>
	/// <param name="fFadeDuration">F fade duration.</param>
	public void SetFadeDuration(float fFadeDuration)
	{
		m_fFadeDuration = fFadeDuration;
	}

	/// <summary>
	/// Gets the fade duration.
	/// </summary>
	/// <returns>The fade duration.</returns>
	public float GetFadeDuration()
	{
		return m_fFadeDuration;
	}
}
