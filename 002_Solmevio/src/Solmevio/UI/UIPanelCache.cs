using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The panels a manager has loaded, by type: a panel not loaded yet is instantiated from its prefab
/// (UIOktPanel.GetPanelPrefab) and left closed.
/// </summary>
internal static class UIPanelCache
{
	/// <summary>
	/// The panel of type pType; with bExistingOnly null when it is not loaded yet, else it is loaded
	/// (null, with an error logged, when it has no prefab).
	/// </summary>
	public static TPanel Get<TPanel>(Dictionary<Type, TPanel> vLoaded, Type pType, bool bExistingOnly) where TPanel : UIOktPanel
	{
		TPanel pPanel;
		vLoaded.TryGetValue(pType, out pPanel);
		// Compared as UIOktPanel, so a destroyed panel counts as not loaded.
		if ((UIOktPanel)pPanel == null && !bExistingOnly)
		{
			TPanel pPrefab = UIOktPanel.GetPanelPrefab(pType) as TPanel;
			if ((UIOktPanel)pPrefab == null)
			{
				UnityEngine.Debug.LogError("No prefab for the panel " + pType.Name);
				return null;
			}
			pPanel = UnityEngine.Object.Instantiate(pPrefab);
			pPanel.gameObject.SetActive(false);
			vLoaded[pType] = pPanel;
		}
		return ((UIOktPanel)pPanel != null) ? pPanel : null;
	}
}
