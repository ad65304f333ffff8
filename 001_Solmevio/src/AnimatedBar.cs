/*
 * Moves a value between 0 and 1 and back again, one step per frame while playing. Each step is
 * copied to an optional progress bar. Stop saves the current direction so that Play can resume it.
 * Reset clears the value and sets the next Play to rise.
 */
using UnityEngine;

public class AnimatedBar : MonoBehaviour
{
    protected const float MAX_VALUE = 1.0f;
    protected const float MIN_VALUE = 0.0f;

    protected enum BarState
    {
        Stop,
        Up,
        Down
    }

    protected BarState m_eState = BarState.Stop;
    /// <summary>
    /// Play restores this direction. It starts as Up so that the first Play after a Reset climbs
    /// from zero.
    /// </summary>
    protected BarState m_eLastState = BarState.Up;

    [SerializeField]
    protected float m_fValue = 0.0f;
    [SerializeField]
    [Range(0.01f, 1.0f)]
    protected float m_fSpeed = 0.01f;
    
    protected UIProgressBar m_pbrSlider;
    public void SetUIProgressBar(UIProgressBar pProgressBar)
    {
        m_pbrSlider = pProgressBar;
    }
        
    public bool IsMoving()
    {
        return m_eState != BarState.Stop;
    }
    public float GetValue()
    {
        return m_fValue;
    }

    public void Reset()
    {
        m_eState = BarState.Stop;
        m_eLastState = BarState.Up;
        m_fValue = 0.0f;
    }
    public void Stop()
    {
        m_eLastState = m_eState;
        m_eState = BarState.Stop;
    }
    public void Play()
    {
        // The value stays where Stop left it.
        m_eState = m_eLastState;
    }
    public void ResetAndPlay()
    {
        Reset();
        Play();
    }

    void Update ()
    {
        if (m_eState == BarState.Up) {
            if (m_fValue < MAX_VALUE) {
                // With speed 0.01 at 50 fps, each frame adds 0.01 (0.5 per second), so the bar
                // goes from 0 to 1 in two seconds.
                m_fValue += m_fSpeed * (Time.deltaTime * 50f);
                if (m_fValue > MAX_VALUE) {
                    m_fValue = MAX_VALUE;
                }
                if (m_pbrSlider != null) {
                    m_pbrSlider.value = m_fValue;
                }
            } else {
                // The bar turns one frame after it is clamped to 1, so it rests at the limit for
                // that frame.
                m_eState = BarState.Down;
            }
        } else if (m_eState == BarState.Down) {
            if (m_fValue > MIN_VALUE) {
                m_fValue -= m_fSpeed * (Time.deltaTime * 50f);
                if (m_fValue < MIN_VALUE) {
                    m_fValue = MIN_VALUE;
                }
                if (m_pbrSlider != null) {
                    m_pbrSlider.value = m_fValue;
                }
            } else {
                m_eState = BarState.Up;
            }
        }
    }

    public void Show(bool bShow = true)
    {
        this.gameObject.SetActive(bShow);
    }
}
