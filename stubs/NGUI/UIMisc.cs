// Stand-in for NGUI's UISpriteAnimation, UIEventTrigger, UICamera, UIAtlas and UIFont, written from the game's
// calls only (with the maker's UISpriteAnimation.GetSprite). Nothing is drawn and no input arrives.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steps the sprite of its object through an atlas's frames. There is no atlas here, so it keeps only its
/// place in the animation.
/// </summary>
[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	private int m_iFrame;
	private float m_fFrameTime;

	/// <summary>The maker's addition: the animated sprite.</summary>
	public UISprite GetSprite()
	{
		return GetComponent<UISprite>();
	}

	/// <summary>Back to the first frame.</summary>
	public void ResetToBeginning()
	{
		m_iFrame = 0;
		m_fFrameTime = 0f;
	}
}

/// <summary>
/// Runs its lists when its object is pressed and released.
/// </summary>
public class UIEventTrigger : MonoBehaviour
{
	public List<EventDelegate> onPress = new List<EventDelegate>();
	public List<EventDelegate> onRelease = new List<EventDelegate>();

	/// <summary>The press message that the event system sends.</summary>
	protected void OnPress(bool bPressed)
	{
		EventDelegate.Execute(bPressed ? onPress : onRelease);
	}
}

/// <summary>
/// The event system's camera; it knows the touch being handled (none: no input arrives).
/// </summary>
public class UICamera : MonoBehaviour
{
	/// <summary>A touch or the mouse.</summary>
	public class MouseOrTouch
	{
		/// <summary>How far it moved since it went down.</summary>
		public Vector2 totalDelta;
	}

	/// <summary>The touch whose event is being handled, or null.</summary>
	public static MouseOrTouch currentTouch;
}

/// <summary>
/// A sprite atlas; may hand on to a replacement atlas.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	public UIAtlas replacement { get; set; }
}

/// <summary>
/// A bitmap font; may hand on to a replacement font.
/// </summary>
public class UIFont : MonoBehaviour
{
	public UIFont replacement { get; set; }
}
