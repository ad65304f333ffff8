// Stand-in for NGUI's UIPanel and UIRoot, written from the game's calls only, with the maker's IColorable
// on the panel. A panel keeps its depth and colour and, when its prefab gives it one, a clipping region that
// scroll views keep their content in; nothing is drawn.
using UnityEngine;

/// <summary>
/// A group of widgets drawn together, with a depth and an alpha of its own.
/// </summary>
public class UIPanel : UIRect, IColorable
{
	/// <summary>The clipping region (centre x, y, size z, w) in the panel's space where the panel started; no size: none.</summary>
	public Vector4 baseClipRegion;

	private Color m_pColor = Color.white;
	private int m_iDepth;
	private Vector3 m_vStartPosition;

	public int depth
	{
		get { return m_iDepth; }
		set { m_iDepth = value; }
	}

	public override float alpha
	{
		get { return m_pColor.a; }
		set { m_pColor.a = value; }
	}

	/// <summary>IColorable: the panel's colour (its alpha is the panel's alpha).</summary>
	public Color Color
	{
		get { return m_pColor; }
		set { m_pColor = value; }
	}

	/// <summary>The size of the panel's view: with no clipping region, the screen's.</summary>
	public Vector2 GetViewSize()
	{
		return new Vector2(Screen.width, Screen.height);
	}

	/// <summary>IColorable: sets only the alpha.</summary>
	public void SetColorAlpha(float fAlpha)
	{
		alpha = fAlpha;
	}

	/// <summary>
	/// How far content spanning vMin..vMax (in the panel's space) must move to fill the clipping region, as NGUI
	/// constrains it: content smaller than the region stays inside it, larger content covers it. The region stays put
	/// while a scroll view moves the panel (NGUI's clip offset). Without a clipping region content always fits.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 vMin, Vector2 vMax)
	{
		if (baseClipRegion.z <= 0f || baseClipRegion.w <= 0f)
			return Vector3.zero;
		Vector3 vMoved = cachedTransform.localPosition - m_vStartPosition;
		return new Vector3(Constrain(vMin.x, vMax.x, baseClipRegion.x - vMoved.x, baseClipRegion.z),
			Constrain(vMin.y, vMax.y, baseClipRegion.y - vMoved.y, baseClipRegion.w), 0f);
	}

	protected override void Awake()
	{
		base.Awake();
		m_vStartPosition = cachedTransform.localPosition;
	}

	/// <summary>One axis: content fMin..fMax in the region fCentre +- fSize / 2, grown by as much as the content is larger.</summary>
	private static float Constrain(float fMin, float fMax, float fCentre, float fSize)
	{
		float fHalf = fSize * 0.5f + Mathf.Max(0f, fMax - fMin - fSize);
		return (fMin < fCentre - fHalf ? fCentre - fHalf - fMin : 0f) - (fMax > fCentre + fHalf ? fMax - fCentre - fHalf : 0f);
	}
}

/// <summary>
/// The top of an NGUI hierarchy. The stand-in's root is pixel-perfect: one unit is one pixel.
/// </summary>
public class UIRoot : MonoBehaviour
{
	/// <summary>Units per screen pixel under the root above pObject (1 without a root).</summary>
	public static float GetPixelSizeAdjustment(GameObject pObject)
	{
		return 1f;
	}
}
