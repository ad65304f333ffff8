/*
 * Fills one pooled shop entry's labels and sprites from a ShopItemData. SetItem is the entry
 * point: it writes quantity, name and price through SetItemType, then styles the entry one way for
 * coin items and another way for every other type. For non-coin items it also replaces the reward
 * text with localized text. ResetItem reapplies the stored data, and the pool callbacks do
 * nothing.
 */
using System;
using UnityEngine;
using Solmevio.Utils;
using Solmevio.Spawnpool;
using Solmevio.Localization;
using Solmevio.Patterns;

namespace QuizSyvelix
{
	/// <summary>
	/// This is an obsolete class from Quiz Syvelix! don't use! See the newer class with same name outside the QuizSyvelix namespace!
	/// </summary>
	[Obsolete("This is an obsolete class from Quiz Syvelix! don't use! See the newer class with same name outside the QuizSyvelix namespace!")]
	public class ShopItemDataView : AutoReferenceMonoBehaviour, IPoolObject
	{
		/// <summary>
		/// Style index used by coin items; ENERGY_INDEX is used for every other item type, through
		/// SetItem's else branch.
		/// </summary>
		const int COIN_INDEX = 0;
		const int ENERGY_INDEX = 1;

		new public ShopItemData ShopData{ get{ return m_pData;}}

		ShopItemData m_pData;
		
		Vector2 m_vOriginalSize;
		[SerializeField] UIOktLabel m_labelBuyReward;
		[SerializeField] UIOktLabel m_labelItemName;
		[SerializeField] UIOktLabel m_labelPrice;
		[SerializeField] UIOktButton m_buttonBuy;
		
		
		[SerializeField] UIOktSprite m_imageItemBg;
		[SerializeField] UIOktSprite m_imageReward;
		[SerializeField] UIOktSprite m_imagePriceBg;
		[SerializeField] UIOktSprite m_imageItem;

		[SerializeField] UIWidget m_pContainer;

		readonly string SHOP_RESOURCE_STYLE = "ButtonShopResourceType";
		readonly string COIN_SPRITE_STYLE = "ButtonShopCoinPack";
		readonly string ENERGY_SPRITE_STYLE = "ButtonShopEnergyPack";

		public void OnSpawn()
		{
		}
		
		public void OnDespawn()
		{
		}
		
		public void OnDespawnIn(float fTime)
		{
		}
		
		public IPool PoolOwner { get; set; }

		/// <summary>
		/// Step order matters: SetItemType first puts the formatted quantity on m_labelBuyReward,
		/// and for non-coin items the else branch then overwrites that same label, so swapping the
		/// two would change what is shown.
		/// </summary>
		public void SetItem(ShopItemData pData)
		{
			m_pData = pData;

			string sName = Lokaki.GetText(pData.GetLokaki());
			// For example, localized text "<value> coins" with quantity 500 becomes "500 coins".
			sName = sName.Replace("<value>", pData.GetQuantity().ToString());

			SetItemType(m_pData.GetItemType(), pData.GetQuantity(), pData.GetFormatedPrice(), sName);

			if(pData.GetItemType() == ITEM_TYPE.Coin)
			{
				if(m_imagePriceBg != null)
				{
					m_imagePriceBg.ApplyStyleIndex(COIN_INDEX);
				}

				if(m_imageReward != null)
				{
					m_imageReward.ApplyStyleIndex(COIN_INDEX);
				}

				if(m_imageItem != null)
				{
					// The coin sprite style is set by name here, and SetItemImage then applies the
					// order index on top of it.
					m_imageItem.SetStyle(COIN_SPRITE_STYLE);
				}

				// The item's order picks the background and image style indexes, so entries of the
				// same type can look different.
				SetItemBg(pData.GetOrder());
				SetItemImage(pData.GetOrder());
			}
			else
			{
				if(m_imagePriceBg != null)
				{
					m_imagePriceBg.ApplyStyleIndex(ENERGY_INDEX);
				}

				if(m_imageReward != null)
				{
					m_imageReward.ApplyStyleIndex(ENERGY_INDEX);
				}

				if(m_labelBuyReward != null)
				{
					// A Lokaki id of zero or below selects fixed text 206 instead of the quantity
					// text.
					if(pData.GetLokaki() > 0)
					{
						string sReplace = Lokaki.GetText(pData.GetLokaki());
						m_labelBuyReward.text = sReplace.Replace("<quantity>",pData.GetQuantity().ToString());
					}
					else
					{
						m_labelBuyReward.text = Lokaki.GetText(206);//INFINITE ENERGY ONLY FOR VIPS
					}
				}
			}
		}
		
		private void SetItemType(ITEM_TYPE eType,int iBuyReward,string sPrice,string sItemName)
		{
			if(m_labelBuyReward != null)
			{
				m_labelBuyReward.text = iBuyReward.ThousandFormat(false);
			}

			if(m_labelItemName != null)
			{
				m_labelItemName.text = sItemName;
			}
			
			if(m_labelPrice != null)
			{
				m_labelPrice.text = sPrice;
			}
		}

		private void SetItemBg(int index)
		{
			if(m_imageItemBg != null)
			{
				m_imageItemBg.ApplyStyleIndex(-1);

				m_imageItemBg.ApplyStyleIndex(index);
			}
		}

		private void SetItemImage(int index)
		{
			if(m_imageItem != null)
			{
				m_imageItem.ApplyStyleIndex(-1);

				m_imageItem.ApplyStyleIndex(index);
			}
		}

		/// <summary>
		/// Sizes the buy button's BoxCollider to the container's local size with a depth of 1, then
		/// resets the anchors of every child UIWidget so they follow the new layout.
		/// </summary>
		void UpdateButtonCollider()
		{
			if(m_buttonBuy != null)
			{
				BoxCollider pCollider = m_buttonBuy.GetComponent<BoxCollider>();
				if(pCollider != null)
				{
					pCollider.size = new Vector3(m_pContainer.localSize.x,m_pContainer.localSize.y,1);
				}
			}

			UIWidget[] aWidgets = this.GetComponentsInChildren<UIWidget>();
			for(int i=0;i < aWidgets.Length; i++)
			{			
				aWidgets[i].ResetAndUpdateAnchors();
			}
		}

		#region OTHERS
		/// <summary>
		/// Does nothing before the first SetItem, because m_pData starts as null.
		/// </summary>
		public void ResetItem()
		{
			if(m_pData != null)
			{
				SetItem(m_pData);
			}
		}
		#endregion
	}
}
