/*
 * Holds a tap-driven bar value between 0 and 1 and mirrors every change to an optional
 * UIProgressBar. While the bar is moving, Update drains the value each frame and Increase adds a
 * fixed step per tap. The drain stops at 0.25 unless SetDecreaseToZero was called. Play clears
 * that flag, so SetDecreaseToZero has to be called after Play.
 */
using UnityEngine;

public class SpeedBar : MonoBehaviour
{
	protected enum BarState
	{
		Stop,
		Move
	}

	public void SetUIProgressBar(UIProgressBar pProgressBar)
	{
		m_pbrSlider = pProgressBar;
	}

	public bool IsMoving()
	{
		return m_eState != BarState.Stop;
	}

	public void SetDecreaseToZero()
	{
		m_bAllowZero = true;
	}

	public float GetValue()
	{
		return m_fValue;
	}

	public void Reset()
	{
		m_eState = BarState.Stop;
		// The slider is not updated here, so it keeps showing the old value until the next change.
		m_fValue = 0;
	}

	public void Stop()
	{
		m_eState = BarState.Stop;
	}

	public void Play()
	{
		m_bAllowZero = false;
		m_eState = BarState.Move;
	}

	public void ResetAndPlay()
	{
		Reset();
		Play();
	}

	/// <summary>
	/// Each call (a tap) adds the increase rate, whatever the frame rate; the value is capped at 1.
	/// </summary>
	public void Increase()
	{
		if (m_eState == BarState.Move)
		{
			if (m_fValue < MAX_VALUE)
			{
				m_fValue += m_fIncreaseSpeed;
				if (m_fValue > MAX_VALUE)
				{
					m_fValue = MAX_VALUE;
				}
				if (m_pbrSlider != null)
				{
					m_pbrSlider.value = m_fValue;
				}
			}
		}
	}

	void Update()
	{
		if (m_eState == BarState.Move)
		{
			if (m_bAllowZero)
			{
				if (m_fValue > 0)
				{
					// The drain is scaled to a 50 fps frame: the default 0.01 removes 0.5 per
					// second.
					m_fValue -= (m_fDecreaseSpeed * (Time.deltaTime * 50));
					if (m_fValue < 0)
					{
						m_fValue = 0;
					}
					if (m_pbrSlider != null)
					{
						m_pbrSlider.value = m_fValue;
					}
				}
			}
			else if (m_fValue > MIN_VALUE)
			{
				m_fValue -= (m_fDecreaseSpeed * (Time.deltaTime * 50));
				if (m_fValue < MIN_VALUE)
				{
					m_fValue = MIN_VALUE;
				}
				if (m_pbrSlider != null)
				{
					m_pbrSlider.value = m_fValue;
				}
			}
		}
	}

	public void Show(bool bShow = true)
	{
		gameObject.SetActive(bShow);
	}

	/// <summary>
	/// Drops the value by 0.95 at once, and the slider with it.
	/// </summary>
	public void ForceDecrease()
	{
		m_fValue -= 0.95f;
		if (m_fValue < 0)
		{
			m_fValue = 0;
		}
		if (m_pbrSlider != null)
		{
			m_pbrSlider.value = m_fValue;
		}
	}

	protected BarState m_eState;

	[SerializeField] protected float m_fValue;
	protected UIProgressBar m_pbrSlider;
	protected bool m_bAllowZero;
	protected const float MAX_VALUE = 1.0f;
	/// <summary>
	/// Floor for the drain while zero is not allowed.
	/// </summary>
	protected const float MIN_VALUE = 0.25f;

	[Range(0.01f, 1.0f)]
	[SerializeField]
	protected float m_fDecreaseSpeed = 0.01f;

	[Range(0.01f, 1.0f)]
	[SerializeField]
	protected float m_fIncreaseSpeed = 0.1f;
}
