// Stand-in for NGUI's UIScrollView, UICenterOnChild and SpringPanel, written from the game's calls only.
// A scroll view moves its panel (dragged only by the host's drag); a spring panel moves its object to a target
// a little each frame.
using System;
using UnityEngine;

/// <summary>
/// Moves the panel on its object to scroll the content under it.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
	[SerializeField] private bool m_bHorizontal;
	[SerializeField] private bool m_bVertical = true;

	private UIPanel m_pPanel;
	private Vector3 m_vStartPosition;
	private bool m_bDragging;

	/// <summary>The momentum of a drag, or what is set on it.</summary>
	public Vector3 currentMomentum { get; set; }

	/// <summary>Dragged by a finger in this frame.</summary>
	public bool isDragging { get { return m_bDragging; } }

	public bool canMoveHorizontally { get { return m_bHorizontal; } }

	public bool canMoveVertically { get { return m_bVertical; } }

	public UIPanel panel
	{
		get
		{
			if (m_pPanel == null)
				m_pPanel = GetComponent<UIPanel>();
			return m_pPanel;
		}
	}

	/// <summary>The bounds of the widgets under the panel, in the panel's space.</summary>
	public Bounds bounds
	{
		get
		{
			UIWidget[] vWidgets = GetComponentsInChildren<UIWidget>(false);
			if (vWidgets.Length == 0)
				return new Bounds(Vector3.zero, Vector3.zero);
			Transform tPanel = transform;
			Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			for (int i = 0; i < vWidgets.Length; ++i)
			{
				Vector3 vCenter = tPanel.InverseTransformPoint(vWidgets[i].cachedTransform.position);
				Vector3 vHalf = (Vector3)vWidgets[i].localSize * 0.5f;
				vMin = Vector3.Min(vMin, vCenter - vHalf);
				vMax = Vector3.Max(vMax, vCenter + vHalf);
			}
			return new Bounds((vMin + vMax) * 0.5f, vMax - vMin);
		}
	}

	/// <summary>Back to the position the view had when it woke up.</summary>
	public void ResetPosition()
	{
		currentMomentum = Vector3.zero;
		transform.localPosition = m_vStartPosition;
	}

	/// <summary>Moves the content by fDelta along the direction it can move in.</summary>
	public void Scroll(float fDelta)
	{
		Vector3 vMove = canMoveVertically ? new Vector3(0f, fDelta, 0f) : new Vector3(fDelta, 0f, 0f);
		transform.localPosition = transform.localPosition + vMove;
	}

	/// <summary>Moves the content back within the panel; true when it had to move.</summary>
	public bool RestrictWithinBounds(bool bInstant)
	{
		Bounds pBounds = bounds;
		Vector3 vOffset = panel.CalculateConstrainOffset(pBounds.min, pBounds.max);
		if (!canMoveHorizontally)
			vOffset.x = 0f;
		if (!canMoveVertically)
			vOffset.y = 0f;
		if (vOffset.sqrMagnitude <= 0.1f)
			return false;
		Vector3 vTarget = transform.localPosition + vOffset;
		if (bInstant)
			transform.localPosition = vTarget;
		else
			SpringPanel.Begin(gameObject, vTarget, 13f);
		return true;
	}

	/// <summary>
	/// A finger's drag by fDelta along the view's direction: the view is dragging for this frame, with the drag as its
	/// momentum and its content moved by it; at the frame's end the finger lets go and the content springs back within
	/// the panel, or, under a UICenterOnChild, onto the child nearest the centre.
	/// </summary>
	public void Drag(float fDelta)
	{
		m_bDragging = true;
		currentMomentum = canMoveVertically ? new Vector3(0f, fDelta, 0f) : new Vector3(fDelta, 0f, 0f);
		Scroll(fDelta);
	}

	protected virtual void Awake()
	{
		m_vStartPosition = transform.localPosition;
	}

	protected virtual void LateUpdate()
	{
		if (m_bDragging)
		{
			m_bDragging = false;
			UICenterOnChild pCenter = GetComponentInChildren<UICenterOnChild>();
			if (pCenter != null)
				pCenter.Recenter();
			else
				RestrictWithinBounds(false);
		}
	}
}

/// <summary>
/// Centres the scroll view above it on a child.
/// </summary>
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	/// <summary>Raised with the object that is centred.</summary>
	public Action<GameObject> onCenter;

	private GameObject m_pCentered;

	public GameObject centeredObject { get { return m_pCentered; } }

	/// <summary>Springs the scroll view's panel so that tTarget sits at its centre.</summary>
	public void CenterOn(Transform tTarget)
	{
		UIScrollView pScrollView = ScrollView();
		if (pScrollView != null && tTarget != null)
		{
			Transform tPanel = pScrollView.panel.cachedTransform;
			Vector3 vTarget = -tPanel.InverseTransformPoint(tTarget.position);
			if (!pScrollView.canMoveHorizontally)
				vTarget.x = tPanel.localPosition.x;
			if (!pScrollView.canMoveVertically)
				vTarget.y = tPanel.localPosition.y;
			SpringPanel.Begin(pScrollView.panel.cachedGameObject, vTarget, springStrength);
		}
		m_pCentered = tTarget != null ? tTarget.gameObject : null;
		if (onCenter != null)
			onCenter(m_pCentered);
	}

	/// <summary>The scroll view on this object or above it, looked up without making one on a placeholder.</summary>
	private UIScrollView ScrollView()
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			UIScrollView[] vViews = t.GetComponents<UIScrollView>();
			if (vViews.Length > 0)
				return vViews[0];
		}
		return null;
	}

	/// <summary>Centres the active child nearest to the scroll view's centre, as when a drag ends.</summary>
	public void Recenter()
	{
		UIScrollView pScrollView = ScrollView();
		if (pScrollView == null)
			return;
		Transform tPanel = pScrollView.panel.cachedTransform;
		Transform tNearest = null;
		float fNearest = float.MaxValue;
		foreach (Transform tChild in transform)
		{
			float fDistance = (tPanel.InverseTransformPoint(tChild.position) + tPanel.localPosition).sqrMagnitude;
			if (tChild.gameObject.activeInHierarchy && fDistance < fNearest)
			{
				tNearest = tChild;
				fNearest = fDistance;
			}
		}
		CenterOn(tNearest);
	}
}

/// <summary>
/// Moves its object's local position towards a target a little each frame, then turns itself off.
/// </summary>
public class SpringPanel : MonoBehaviour
{
	private Vector3 m_vTarget;
	private float m_fStrength = 10f;

	/// <summary>Starts (or retargets) the spring on pObject.</summary>
	public static SpringPanel Begin(GameObject pObject, Vector3 vTarget, float fStrength)
	{
		SpringPanel pSpring = NGUITools.AddMissingComponent<SpringPanel>(pObject);
		pSpring.m_vTarget = vTarget;
		pSpring.m_fStrength = fStrength;
		pSpring.enabled = true;
		return pSpring;
	}

	protected void Update()
	{
		Transform tTransform = transform;
		float fStep = 1f - (float)Math.Exp(-m_fStrength * Time.deltaTime);
		Vector3 vPosition = tTransform.localPosition + (m_vTarget - tTransform.localPosition) * fStep;
		if ((m_vTarget - vPosition).sqrMagnitude < 0.01f)
		{
			vPosition = m_vTarget;
			enabled = false;
		}
		tTransform.localPosition = vPosition;
	}
}
