// Stand-in for NGUI's UIWidgetContainer, UIButtonColor and UIButton, written from the game's calls only.
// A button keeps its state, colours, sprite names and onClick list; OnClick runs the list.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of the NGUI components that hold widgets.
/// </summary>
public class UIWidgetContainer : MonoBehaviour
{
}

/// <summary>
/// Gives the target widget a colour per state.
/// </summary>
public class UIButtonColor : UIWidgetContainer
{
	public enum State
	{
		Normal,
		Hover,
		Pressed,
		Disabled,
	}

	public GameObject tweenTarget;
	public Color hover = new Color(0.88f, 0.88f, 0.88f, 1f);
	public Color pressed = new Color(0.72f, 0.72f, 0.72f, 1f);
	public Color disabledColor = Color.grey;
	public float duration = 0.2f;

	/// <summary>The widget on the tween target.</summary>
	protected UIWidget mWidget;

	private State m_eState = State.Normal;
	private Color m_pDefaultColor = Color.white;
	private bool m_bInitDone;

	public State state
	{
		get { return m_eState; }
		set { SetState(value, false); }
	}

	/// <summary>Sets the state and gives the widget that state's colour.</summary>
	public virtual void SetState(State eState, bool bImmediate)
	{
		if (!m_bInitDone)
			Init();
		m_eState = eState;
		if (mWidget != null)
			mWidget.color = GetStateColor(eState);
	}

	protected virtual void Awake()
	{
		if (!m_bInitDone)
			Init();
	}

	/// <summary>Finds the widget and keeps its colour as the normal one.</summary>
	protected virtual void OnInit()
	{
		if (tweenTarget == null)
			tweenTarget = gameObject;
		mWidget = tweenTarget.GetComponent<UIWidget>();
		if (mWidget != null)
			m_pDefaultColor = mWidget.color;
	}

	private void Init()
	{
		m_bInitDone = true;
		OnInit();
	}

	private Color GetStateColor(State eState)
	{
		switch (eState)
		{
			case State.Hover:		return hover;
			case State.Pressed:		return pressed;
			case State.Disabled:	return disabledColor;
		}
		return m_pDefaultColor;
	}
}

/// <summary>
/// A clickable button: swaps sprites per state and runs onClick when clicked while enabled.
/// </summary>
public class UIButton : UIButtonColor
{
	public List<EventDelegate> onClick = new List<EventDelegate>();
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;
	public string disabledSprite;

	private bool m_bEnabled = true;

	/// <summary>A disabled button shows the disabled state and ignores clicks.</summary>
	public bool isEnabled
	{
		get { return m_bEnabled; }
		set
		{
			if (m_bEnabled == value)
				return;
			m_bEnabled = value;
			SetState(value ? State.Normal : State.Disabled, false);
		}
	}

	public override void SetState(State eState, bool bImmediate)
	{
		base.SetState(eState, bImmediate);
		UISprite pSprite = mWidget as UISprite;
		if (pSprite == null)
			return;
		string sSprite = normalSprite;
		switch (eState)
		{
			case State.Hover:		sSprite = hoverSprite; break;
			case State.Pressed:		sSprite = pressedSprite; break;
			case State.Disabled:	sSprite = disabledSprite; break;
		}
		if (!string.IsNullOrEmpty(sSprite))
			pSprite.spriteName = sSprite;
	}

	protected override void OnInit()
	{
		base.OnInit();
		UISprite pSprite = mWidget as UISprite;
		if (pSprite != null && string.IsNullOrEmpty(normalSprite))
			normalSprite = pSprite.spriteName;
	}

	/// <summary>The click message: runs onClick while enabled.</summary>
	protected virtual void OnClick()
	{
		if (isEnabled)
			EventDelegate.Execute(onClick);
	}
}
