// The maker's interface for things whose colour can be faded (NGUI widgets and panels, TutorialArrow),
// kept beside the NGUI stand-in because UIWidget and UIPanel implement it. Written from its callers.
using UnityEngine;

/// <summary>
/// Something with a colour and an alpha that an animation (ClbFade) can drive.
/// </summary>
public interface IColorable
{
	/// <summary>The colour, alpha included.</summary>
	Color Color { get; set; }

	/// <summary>Sets only the alpha of the colour.</summary>
	void SetColorAlpha(float fAlpha);
}
