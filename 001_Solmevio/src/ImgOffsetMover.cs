using Solmevio;
using Solmevio.Audio;
using Solmevio.Patterns;
using Solmevio.Localization;
using Solmevio.UI.Serialization;
using Solmevio.UI;
using Solmevio.Animation;
using Solmevio.Resolution;
using Solmevio.Serialization.Config;
using UnityEngine;

/// <summary>
/// Scrolls a material's main texture horizontally at a fixed speed.
/// </summary>
public class ImgOffsetMover : MonoBehaviour {

    public float m_Velocity;
	public Renderer m_Renderer; //Assign the image's renderer in the inspector

	Material m_Material;

	void Start()
	{
		// Renderer.material gives this renderer its own material copy, so other users of the
		// shared one are unaffected.
		if (m_Renderer) { m_Material = m_Renderer.material; }

	}

	void Update () {

        if (m_Material == null) { return; }

        Vector2 offset = m_Material.GetTextureOffset("_MainTex");
        // The step is per 50 fps frame, scaled by the frame's time.
        offset.x += m_Velocity * (Time.deltaTime * 50);
		// Wraps once past one full texture width; the texture is expected to repeat.
		if (offset.x > 1.0f) { offset.x = 0;}
		m_Material.SetTextureOffset ("_MainTex", offset);
		
	}
}
