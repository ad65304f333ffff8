// Stand-in for NGUI's NGUITools helpers, written from the game's calls only.
using UnityEngine;

/// <summary>
/// Helpers for NGUI hierarchies.
/// </summary>
public static class NGUITools
{
	/// <summary>Instantiates pPrefab under pParent with a neutral local transform.</summary>
	public static GameObject AddChild(GameObject pParent, GameObject pPrefab)
	{
		GameObject pObject = Object.Instantiate(pPrefab);
		if (pParent != null)
		{
			Transform tChild = pObject.transform;
			tChild.parent = pParent.transform;
			tChild.localPosition = Vector3.zero;
			tChild.localRotation = Quaternion.identity;
			tChild.localScale = Vector3.one;
			pObject.layer = pParent.layer;
		}
		return pObject;
	}

	/// <summary>The T on pObject, added when it has none.</summary>
	public static T AddMissingComponent<T>(this GameObject pObject) where T : Component
	{
		T pComponent = pObject.GetComponent<T>();
		if (pComponent == null)
			pComponent = pObject.AddComponent<T>();
		return pComponent;
	}

	/// <summary>The first T on pObject or above it, or null.</summary>
	public static T FindInParents<T>(GameObject pObject) where T : Component
	{
		return pObject != null ? FindInParents<T>(pObject.transform) : null;
	}

	/// <summary>The first T on tTransform or above it, or null.</summary>
	public static T FindInParents<T>(Transform tTransform) where T : Component
	{
		for (Transform t = tTransform; t != null; t = t.parent)
		{
			T pComponent = t.GetComponent<T>();
			if (pComponent != null)
				return pComponent;
		}
		return null;
	}

	/// <summary>
	/// Raises the depths of the widgets of pObject so that they all lie above the other widgets of its panel.
	/// </summary>
	public static void BringForward(GameObject pObject)
	{
		UIWidget[] vOwn = pObject.GetComponentsInChildren<UIWidget>(true);
		if (vOwn.Length == 0)
			return;
		UIPanel pPanel = FindInParents<UIPanel>(pObject);
		Transform tTop = pPanel != null ? pPanel.transform : pObject.transform.root;
		int iMaxOther = int.MinValue;
		foreach (UIWidget pWidget in tTop.GetComponentsInChildren<UIWidget>(true))
		{
			if (System.Array.IndexOf(vOwn, pWidget) < 0 && pWidget.depth > iMaxOther)
				iMaxOther = pWidget.depth;
		}
		int iMinOwn = int.MaxValue;
		foreach (UIWidget pWidget in vOwn)
			iMinOwn = Mathf.Min(iMinOwn, pWidget.depth);
		if (iMaxOther == int.MinValue || iMinOwn > iMaxOther)
			return;
		int iShift = iMaxOther - iMinOwn + 1;
		foreach (UIWidget pWidget in vOwn)
			pWidget.depth += iShift;
	}

	/// <summary>Tells the NGUI rects under pObject that their parents changed.</summary>
	public static void MarkParentAsChanged(GameObject pObject)
	{
		foreach (UIRect pRect in pObject.GetComponentsInChildren<UIRect>(true))
			pRect.ParentHasChanged();
	}
}
