// Stand-in for NGUI's UIRect (base of widgets and panels), written from the game's calls only.
// Plain state, no drawing: the life cycle hands on to the virtual OnInit/OnStart/OnUpdate that game classes override.
using UnityEngine;

/// <summary>
/// Base of UIWidget and UIPanel: cached transform, alpha, root, anchors and the life cycle hooks.
/// </summary>
public abstract class UIRect : MonoBehaviour
{
	/// <summary>
	/// One side's anchor. Nothing anchors to a target in the stand-in, so only the offset is kept.
	/// </summary>
	public class AnchorPoint
	{
		public int absolute;
	}

	public AnchorPoint topAnchor = new AnchorPoint();

	private UIRoot m_pRoot;

	public Transform cachedTransform { get { return transform; } }

	public GameObject cachedGameObject { get { return gameObject; } }

	public abstract float alpha { get; set; }

	/// <summary>The UIRoot above this rect (itself included), or null.</summary>
	public UIRoot root
	{
		get
		{
			if (m_pRoot == null)
				m_pRoot = NGUITools.FindInParents<UIRoot>(gameObject);
			return m_pRoot;
		}
	}

	/// <summary>Called after a re-parenting: forgets what was found above.</summary>
	public virtual void ParentHasChanged()
	{
		m_pRoot = null;
	}

	/// <summary>Anchors have no targets here: the rect stays where it is.</summary>
	public void UpdateAnchors()
	{
	}

	public void ResetAndUpdateAnchors()
	{
		ParentHasChanged();
		UpdateAnchors();
	}

	protected virtual void Awake()
	{
	}

	protected virtual void OnEnable()
	{
		OnInit();
	}

	protected virtual void Start()
	{
		OnStart();
	}

	public virtual void Update()
	{
		OnUpdate();
	}

	protected virtual void OnInit()
	{
	}

	protected virtual void OnStart()
	{
	}

	protected virtual void OnUpdate()
	{
	}
}
