// Stand-in for NGUI's UIPanel and UIRoot, written from the game's calls only, with the maker's IColorable
// on the panel. A panel keeps its depth and colour; it clips nothing, as nothing is drawn.
using UnityEngine;

/// <summary>
/// A group of widgets drawn together, with a depth and an alpha of its own.
/// </summary>
public class UIPanel : UIRect, IColorable
{
	private Color m_pColor = Color.white;
	private int m_iDepth;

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
	/// How far content spanning vMin..vMax must move to sit within the clipping region. The stand-in's
	/// panels have no clipping region, so content always fits.
	/// </summary>
	public Vector3 CalculateConstrainOffset(Vector2 vMin, Vector2 vMax)
	{
		return Vector3.zero;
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
