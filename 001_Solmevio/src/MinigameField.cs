/*
 * Sets the texture tiling of the sky, bleachers and floor from the sky's width, so the textures
 * repeat instead of stretching.
 */
using UnityEngine;

public class MinigameField : MonoBehaviour
{
    [SerializeField]
    protected Renderer m_pSky;

    [SerializeField]
    protected Renderer m_pBleachers;

    [SerializeField]
    protected Renderer m_pFloor;

    [SerializeField, Tooltip("original image width divided by 100, used to calculate material tilling to not stretch the texture")]
    protected float m_fTextureScale = 34.98f;

    public void Initialize()
    {
        if (m_pSky != null)
        {
            // For example, a sky scale of 69.96 gives 69.96 / 34.98 = 2 horizontal repeats. Only
            // the sky is null-checked, and its factor is used for all three renderers.
            float fScaleFactor = m_pSky.transform.localScale.x / m_fTextureScale;

            m_pSky.material.mainTextureScale = new Vector2(fScaleFactor, 1);
            m_pBleachers.material.mainTextureScale = new Vector2(fScaleFactor, 1);
            m_pFloor.material.mainTextureScale = new Vector2(fScaleFactor, 1);
        }
    }
}
