// Stand-in for NGUI's UIGrid and UITable, written from the game's calls only. Reposition lays the children out
// (grid: cells of cellWidth x cellHeight, maxPerLine per row, in child order or by onCustomSort; table: one column).
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays its children out in rows of equal cells.
/// </summary>
public class UIGrid : UIWidgetContainer
{
	public enum Sorting
	{
		None,
		Custom,
	}

	public float cellWidth = 200f;
	public float cellHeight = 200f;
	/// <summary>Cells per row; 0 puts every child in one row.</summary>
	public int maxPerLine;
	/// <summary>Leaves inactive children out of the layout.</summary>
	public bool hideInactive = true;
	/// <summary>When set, the grid repositions on its next update.</summary>
	public bool repositionNow;
	public Sorting sorting = Sorting.None;
	public Comparison<Transform> onCustomSort;
	/// <summary>Raised after each Reposition.</summary>
	public Action onReposition;

	/// <summary>The children that take part in the layout, in layout order.</summary>
	public List<Transform> GetChildList()
	{
		List<Transform> vList = new List<Transform>();
		Transform tGrid = transform;
		for (int i = 0; i < tGrid.childCount; ++i)
		{
			Transform tChild = tGrid.GetChild(i);
			if (!hideInactive || tChild.gameObject.activeSelf)
				vList.Add(tChild);
		}
		if (sorting == Sorting.Custom && onCustomSort != null)
			vList.Sort(onCustomSort);
		return vList;
	}

	/// <summary>The child at iIndex of the layout order, or null.</summary>
	public Transform GetChild(int iIndex)
	{
		List<Transform> vList = GetChildList();
		return iIndex >= 0 && iIndex < vList.Count ? vList[iIndex] : null;
	}

	public void AddChild(Transform tChild)
	{
		AddChild(tChild, true);
	}

	/// <summary>Puts tChild under the grid; bReposition lays the grid out at once.</summary>
	public void AddChild(Transform tChild, bool bReposition)
	{
		if (tChild == null)
			return;
		tChild.parent = transform;
		if (bReposition)
			Reposition();
		else
			repositionNow = true;
	}

	/// <summary>Moves every child to its cell: left to right, then the next row below.</summary>
	public void Reposition()
	{
		repositionNow = false;
		List<Transform> vList = GetChildList();
		for (int i = 0; i < vList.Count; ++i)
		{
			int iColumn = maxPerLine > 0 ? i % maxPerLine : i;
			int iRow = maxPerLine > 0 ? i / maxPerLine : 0;
			float fZ = vList[i].localPosition.z;
			vList[i].localPosition = new Vector3(iColumn * cellWidth, -iRow * cellHeight, fZ);
		}
		if (onReposition != null)
			onReposition();
	}

	protected virtual void Start()
	{
		Reposition();
	}

	protected virtual void Update()
	{
		if (repositionNow)
			Reposition();
	}
}

/// <summary>
/// Lays its active children out in one column, each below the previous one's widget.
/// </summary>
public class UITable : UIWidgetContainer
{
	public void Reposition()
	{
		float fY = 0f;
		Transform tTable = transform;
		for (int i = 0; i < tTable.childCount; ++i)
		{
			Transform tChild = tTable.GetChild(i);
			if (!tChild.gameObject.activeSelf)
				continue;
			tChild.localPosition = new Vector3(tChild.localPosition.x, fY, tChild.localPosition.z);
			UIWidget pWidget = tChild.GetComponent<UIWidget>();
			if (pWidget != null)
				fY -= pWidget.height;
		}
	}
}
