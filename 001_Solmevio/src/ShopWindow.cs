/*
 * Shop window that lists the items of one ITEM_TYPE section in a pooled scrolling grid. Open(type)
 * opens the window and fills it through SetScrollItems, which loads that section's ShopItemData,
 * spawns one view per entry and then sizes cells and views from GetItemSize. Views come from
 * m_poolShopItem and go back to it. m_lShopItems holds the live views until ClearScroll despawns
 * them. Each grid reposition resets the scroll view's position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Solmevio;
using Solmevio.UI;
using Solmevio.Audio;
using Solmevio.Spawnpool;
using Solmevio.Patterns;
using Solmevio.Gameplay;
using Solmevio.Trigger;
using Solmevio.Analytics;
using Solmevio.Localization;
using Solmevio.Utils;
using Solmevio.Resolution;
using Solmevio.Serialization.Config;

public class ShopWindow : UIWindow
{
	[SerializeField]
	protected UILabel m_labelTitle;
	#region Scroll List

	[Header("Scroll List Stuff")]
	[SerializeField]
	protected ManagedSpawnPool m_poolShopItem;
	[SerializeField]
	protected UIScrollView m_scrollShopItem;
	[SerializeField]
	protected UIGrid m_gridShopItem;

	protected List<ShopItemDataView> m_lShopItems;

	#endregion

	protected ITEM_TYPE m_eCurrentSection;

	public ShopWindow()
	{
	}

	protected void Awake()
	{
		// Hooked only when both grid and scroll view exist, since the handler moves the scroll
		// view.
		if (m_gridShopItem != null && m_scrollShopItem != null)
		{
			m_gridShopItem.onReposition += OnGridChanged;
		}
	}

	protected override void OnWake()
	{
		base.OnWake();
	}

	protected override void AfterWake()
	{
		base.AfterWake();
		if (m_eCurrentSection == ITEM_TYPE.Coin)
		{
			OktDirect.AdSystem.ShowAd("FreeCoinEvent");
		}
		if (m_eCurrentSection == ITEM_TYPE.EnergyRefill)
		{
			OktDirect.AdSystem.ShowAd("FreeEnergyEvent");
		}
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	protected override void OnSleep()
	{
		base.OnSleep();
	}

	public void Open(ITEM_TYPE eItemType)
	{
		Open();
		SetScrollItems(eItemType);
	}

	public void ClearScroll()
	{
		if (m_lShopItems != null)
		{
			if (m_gridShopItem != null)
			{
				m_gridShopItem.repositionNow = true;
			}
			for (Int32 i = 0; i < m_lShopItems.Count; i++)
			{
				m_lShopItems[i].Despawn();
			}
			m_lShopItems = null;
		}
	}

	public void SetScrollItems(ITEM_TYPE eItemType)
	{
		// Asking for the section already shown keeps the current views and title as they are.
		if (m_eCurrentSection == eItemType)
		{
			return;
		}

		if (m_labelTitle != null)
		{
			m_labelTitle.text = QuizUtility.GetEnumLokakiText(eItemType);
		}

		m_eCurrentSection = eItemType;

		ShopItemData[] vShopItemData = GameDataReaderUtility.GetAllShopItemData(eItemType);
		SetScrollItems(vShopItemData);
		SetItemSize(GetItemSize(eItemType));
	}

	protected void SetScrollItems(ShopItemData[] vShopItemData)
	{
		if (m_scrollShopItem == null)
		{
			return;
		}
		if (m_gridShopItem == null)
		{
			return;
		}
		if (m_poolShopItem == null)
		{
			return;
		}
		m_gridShopItem.repositionNow = true;
		// ClearScroll leaves m_lShopItems null, so a fresh list sized to the new data is made
		// below.
		ClearScroll();
		if (m_lShopItems == null)
		{
			m_lShopItems = new List<ShopItemDataView>(vShopItemData.Length);
		}
		Transform pContainer = m_gridShopItem.transform;
		for (Int32 iNew = 0; iNew < vShopItemData.Length; iNew++)
		{
			ShopItemData pShopItemData = vShopItemData[iNew];
			ShopItemDataView pShopItemView = m_poolShopItem.Spawn<ShopItemDataView>();
			// A failed spawn skips that entry, so view names keep the data index and can have
			// gaps.
			if (pShopItemView != null)
			{
				pShopItemView.SetShopItemData(pShopItemData);
				Solmevio.Utils.OktNGUITools.Reparent(pContainer, pShopItemView.transform);
				pShopItemView.name = "m_lShopItems[" + iNew + "]";
				m_lShopItems.Add(pShopItemView);
			}
		}
	}

	public static Vector2 GetItemSize(ITEM_TYPE eItemType)
	{
		Vector2 vSize = Vector2.zero;
		// Only the width is set and the height stays 0. Coin items are 428 wide, Energy and
		// EnergyRefill are 660, and any other type gets a zero size.
		switch(eItemType)
		{
			case ITEM_TYPE.Coin:
				vSize.x = 428f;
				break;

			case ITEM_TYPE.Energy:
			case ITEM_TYPE.EnergyRefill:
				vSize.x = 660f;
				break;

			default:
				break;
		}
		return vSize;
	}

	public void SetItemSize(Vector2 vSize)
	{
		if (m_gridShopItem != null)
		{
			m_gridShopItem.repositionNow = true;
			// Cells are 7% larger than the items: 428 gives a cell width of 457.96 and 660 gives
			// 706.2. A zero height gives a zero cell height.
			const Single BASE = 1.07f;
			m_gridShopItem.cellWidth = vSize.x * BASE;
			m_gridShopItem.cellHeight = vSize.y * BASE;
		}

		if (m_lShopItems != null)
		{
			for (Int32 i = 0; i < m_lShopItems.Count; i++)
			{
				m_lShopItems[i].SetSize(vSize);
			}
		}
	}

	protected void OnGridChanged()
	{
		if (m_scrollShopItem != null)
		{
			m_scrollShopItem.ResetPosition();
		}
	}
}
