/*
 * Makes an NGUI button take its colors, sprites, scale and label look from a named SpriteStyle
 * held by SpriteStyleManager, with button states mapped to style slots 0 to 3. SetStyle fetches
 * the style and copies its colors and sprite names into the base button fields. Each state change
 * then goes through ApplyStyleState, which runs the base transition, restyles the label and
 * rescales the tween target. When that target is scaled, its BoxCollider is counter-scaled from a
 * stored base size so the hit area stays the same. A click runs the base handler, an optional eval
 * line and a trigger event, on release or, with m_bEventOnPress, on press.
 */
using UnityEngine;
using Solmevio.Trigger;
using Solmevio.UI;

[AddComponentMenu("NGUI/Solmevio/OktButton")]
public class UIOktButton : UIButton, IStyledSprite
{
	[SerializeField] private SpriteStyle			m_pSpriteStyle					= null;

	// text label associated with this button
	[SerializeField] public UIOktLabel 				m_pTextLabel					= null;

	// eval expression on overridden OnClick
	[SerializeField] protected string 				m_sOnClickEval					= null;

	// fires the click event already on press, ignoring regular Click events
	[SerializeField] protected bool 				m_bEventOnPress					= false;

	// hidden property for serialization
	[SerializeField, HideInInspector] private string m_sStyleName 					= "ButtonDefault";


	// internal members
	protected bool									m_bAllowOnClick					= false;
	/// <summary>
	/// Last style index applied; ApplyStyleIndex skips a repeat of the same index, and null lets
	/// the next call through.
	/// </summary>
	protected int?									m_iLatestState					= null;
	/// <summary>
	/// Collider size at unit scale: scaled states divide it, and unit-scale states restore it.
	/// </summary>
	protected Vector3?								m_vColliderSize					= null;
	protected Transform								m_tTweenTransform				= null;
	protected BoxCollider							m_pCollider						= null;



	//! Text text
	public string text 
	{
		get
		{
			if (m_pTextLabel != null)
				return m_pTextLabel.text;

			return null;
		}
		set
		{
			if (m_pTextLabel != null)
				m_pTextLabel.text = value;
		}
	}

	//! Name of currently active style. Sets both style and active state.
	public string SpriteStyleName 
	{ 
		get { return m_sStyleName; }
		set
		{ 
			SetStyle(value);
		}
	}

	//! Eval line to evaluate on click
	public string OnClickEval
	{
		get { return m_sOnClickEval; }
		set { m_sOnClickEval = value; }
	}



	protected override void OnInit()
	{
		base.OnInit();

		// styles
		SetStyle(GetStyleName());
		if (m_pSpriteStyle != null)
		{
			UpdateStateColors(m_pSpriteStyle);
			UpdateSpriteNames(m_pSpriteStyle);
		}
	}


	//! Sets normal color state. Called by style system.
	public override void SetState(UIButtonColor.State state, bool immediate)
	{
		ApplyStyleState(state, immediate);

		// spawn OnClick immediately
		if (state == UIButtonColor.State.Pressed && m_bEventOnPress)
		{
			// OnClick rejects calls in press mode unless this flag is set, so it is raised only
			// around this call and the later release click is dropped.
			m_bAllowOnClick = true;
			OnClick();
			m_bAllowOnClick = false;
		}
	}

	protected override void OnClick()
	{
		bool bAllow = true;

		// prevent unwanted on-clicks
		if (m_bEventOnPress && !m_bAllowOnClick)
			bAllow = false;

		if (bAllow)
		{
			base.OnClick();

			// eval script line
			if (!string.IsNullOrEmpty(m_sOnClickEval))
				Solmevio.OktEval.Eval(m_sOnClickEval);

			// trigger callback
			OktTriggerManager.TriggerEvent("OktNGUI_TRIGGER.OnClickButton", new object[] { this });
		}
	}
	



	/// <summary>
	/// In play mode a cached index is cleared before it is reapplied, so the same-index check in
	/// ApplyStyleIndex does not skip it; in the editor slot 0 is applied. Colors and sprite names
	/// are refreshed in both cases, and a null style is ignored by those updates.
	/// </summary>
	public void SetStyle(string sTyle)
	{
		// get style from manager
		m_sStyleName = sTyle;
		m_pSpriteStyle = SpriteStyleManager.GetInstance().GetStyle(m_sStyleName);

		// styles
		if (Application.isPlaying)
		{
			if (m_iLatestState != null)
			{
				int iLatestState = m_iLatestState.Value;
				m_iLatestState = null;
				ApplyStyleIndex(iLatestState);
			}
			else
			{
				m_iLatestState = null;
			}
		}
		else
		{
			m_iLatestState = null;
			ApplyStyleIndex(0);
		}
		UpdateStateColors(m_pSpriteStyle);
		UpdateSpriteNames(m_pSpriteStyle);
	}

	public string GetStyleName()
	{
		return m_sStyleName;
	}

	public bool HasStyleName()
	{
		return !string.IsNullOrEmpty(GetStyleName());
	}

	protected SpriteStyle GetSpriteStyle()
	{
		// Unlike SetStyle, this checks for a manager instance first and returns null when there is
		// none.
		if (SpriteStyleManager.HasInstance())
		{
			SpriteStyle pCell = SpriteStyleManager.GetInstance().GetStyle(m_sStyleName);
			return pCell;
		}

		return null;
	}


	//! Sets normal color state. Called by style system.
	public virtual void ApplyStyleState(UIButtonColor.State eState, bool bImmediate = false)
	{
		base.SetState (eState, bImmediate);

		ApplyStyleIndex(StateToIndex());

		// text
		ApplyStyleStateToLabel(state);
	}
	
	protected virtual void ApplyStyleStateToLabel(UIButtonColor.State eState)
	{
		// text
		if (m_pTextLabel != null)
		{
			m_pTextLabel.ApplyStyleIndex(StateToIndex(eState));
		}
	}

	/// <summary>
	/// iIndex only decides whether the work is skipped; the label and scale are chosen from the
	/// button's current state.
	/// </summary>
	public virtual void ApplyStyleIndex(int iIndex)
	{
		if (string.IsNullOrEmpty(m_sStyleName))
			return;

		// skip if same already
		if (m_iLatestState != null && m_iLatestState.Value == iIndex)
			return;
		m_iLatestState = iIndex;

		// text
		ApplyStyleStateToLabel(state);

		// tween-scale workarounds
		if (state == UIButtonColor.State.Pressed && m_tTweenTransform != null)
		{
			BoxCollider pBoxCollider = GetTargetCollider();
			// Takes the base collider size at the moment of pressing, but only while the target is
			// still at unit scale.
			if (pBoxCollider != null && m_tTweenTransform.localScale == Vector3.one)
				m_vColliderSize = pBoxCollider.size;
		}

		UpdateStateScale(m_pSpriteStyle);
	}

	private void UpdateStateColors(SpriteStyle pStyle)
	{
		if (pStyle == null)
			return;

		// values
		if (pStyle.HasDuration())
			duration = pStyle.GetDuration();
		// Slot 0 goes straight to the widget color, while slots 1 to 3 feed the base button's
		// transition colors.
		if (mWidget != null)
			mWidget.color = pStyle.GetColor(0);

		hover = pStyle.GetColor(1);
		pressed = pStyle.GetColor(2);
		disabledColor = pStyle.GetColor(3);
	}

	protected void UpdateSpriteNames(SpriteStyle pStyle)
	{
		if (pStyle == null)
			return;

		// Sprite names are applied only when the widget is a UISprite.
		if (mWidget != null && mWidget is UISprite)
		{
			UISprite pSprite = (UISprite)mWidget;

			if (pStyle.HasSpriteName(0))
			{
				pSprite.spriteName = pStyle.GetSpriteName(0);
				
				// workaround
				if (Application.isPlaying)
					normalSprite = pSprite.spriteName;
			}
			if (pStyle.HasSpriteName(1))
				hoverSprite = pStyle.GetSpriteName(1);
			if (pStyle.HasSpriteName(2))
				pressedSprite = pStyle.GetSpriteName(2);
			if (pStyle.HasSpriteName(3))
				disabledSprite = pStyle.GetSpriteName(3);
		}
	}

	protected void UpdateStateScale(SpriteStyle pStyle)
	{
		if (pStyle == null)
			return;
		if (tweenTarget == null)
			return;

		int iState = StateToIndex();

		// scale
		Vector3 vScale = Vector3.one;
		// A state with no scale in the style falls back to unit scale.
		if (pStyle.HasScale(iState))
			vScale = pStyle.GetScale(iState);

		// apply to target
		// NGUI workaround
		if (m_tTweenTransform == null)
			m_tTweenTransform = tweenTarget.transform;

		if (m_tTweenTransform != null)
		{
			// update box-collider
			BoxCollider pBoxCollider = GetTargetCollider();
			if (pBoxCollider != null)
			{
				if (vScale == Vector3.one)
				{
					// base size
					if (m_vColliderSize != null)
						pBoxCollider.size = m_vColliderSize.Value;
					else
						m_vColliderSize = pBoxCollider.size;
				}
				else
				{
					// calc scaled size
					if (m_vColliderSize != null)
					{
						Vector3 vColliderSize = m_vColliderSize.Value;
						// Only x and y are divided, so the collider keeps its world size: base
						// (200, 60) with scale 1.1 gives (181.8, 54.5), which times 1.1 is back to
						// 200 by 60. z keeps the base value.
						for (int i = 0; i < 2; ++i)
							vColliderSize[i] /= vScale[i];
						
						pBoxCollider.size = vColliderSize;
					}
				}
			}

			// apply scale to self-transform
			m_tTweenTransform.localScale = vScale;
		}
	}

	protected int StateToIndex()
	{
		return StateToIndex(state);
	}

	/// <summary>
	/// The slot order matches the SpriteStyle colors and sprite names: 0 normal, 1 hover, 2
	/// pressed, 3 disabled. Any other state uses 0.
	/// </summary>
	protected int StateToIndex(UIButtonColor.State eState)
	{
		switch (eState)
		{
			case UIButtonColor.State.Normal: 	return 0;
			case UIButtonColor.State.Hover:  	return 1;
			case UIButtonColor.State.Pressed: 	return 2;
			case UIButtonColor.State.Disabled:	return 3;
		}

		return 0; // default
	}



	//! Accesor to box-collider, as used by the button control.
	public BoxCollider GetTargetCollider()
	{
		// The result is cached after the first non-null lookup, and the tween transform's collider
		// takes priority over this object's own. A call made before m_tTweenTransform is set can
		// therefore cache this object's collider.
		if (m_pCollider != null)
			return m_pCollider;

		BoxCollider pCollider = null;
		if (m_tTweenTransform != null)
			pCollider = m_tTweenTransform.GetComponent<BoxCollider>();	

		if (pCollider == null)
			pCollider = GetComponent<BoxCollider>();	

		m_pCollider = pCollider;
		return m_pCollider;
	}
}
