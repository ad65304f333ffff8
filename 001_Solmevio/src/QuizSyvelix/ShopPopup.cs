/*
 * Popup that lists shop items of one type, coin or energy, spawning entry views from two pools
 * into a grid. Open stores the mode, and CheckShopConnection then loads data through
 * GetShopItemData, rebuilds the list with SetItems and refreshes the VIP block with CheckVip. On a
 * device that is online while the store is not yet available, SetItems shows a loading screen and
 * starts a coroutine. That coroutine waits for a product price and then rebuilds the list, giving
 * up after GETSHOP_TIMEOUT. OnWake and OnSleep pair the event subscriptions, and purchases go
 * through ShopManager with callbacks that show confirmation popups.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Solmevio.Localization;
using Solmevio.Spawnpool;
using Solmevio.Store;
using Solmevio.Utils;
using Solmevio.Patterns;
using UnityEngine;
using Solmevio.JSON;


namespace QuizSyvelix
{
	/// <summary>
	/// This is an obsolete class from Quiz Syvelix! don't use! Use ShopWindow!
	/// </summary>
	[Obsolete("This is an obsolete class from Quiz Syvelix! don't use! Use ShopWindow!")]
	public class ShopPopup : QuizBasePopup
	{
		#region MEMBERS
		const int COIN_INDEX = 0;
		const int ENERGY_INDEX = 1;
		
		/// <summary>
		/// Seconds the store polling coroutine keeps waiting, measured from its start, before
		/// closing the loading screen.
		/// </summary>
		const float GETSHOP_TIMEOUT = 15.0f;

		/// <summary>
		/// Only x is used: it is the grid cell width for coin items, and energy items use twice
		/// that width.
		/// </summary>
		[SerializeField] Vector2 m_vCellSize;

		[SerializeField] UIOktButton m_buttonRestoreVip;
		[SerializeField] UIOktButton m_buttonVip;
		[SerializeField] UIOktLabel m_labelVipBtn;
		[SerializeField] UIOktLabel m_labelVipInfo;
		[SerializeField] UIOktLabel m_labelVipBonusInfo;
		[SerializeField] UIOktLabel m_labelShopTitle;
		[SerializeField] UIOktLabel m_labelRestoreInfo;
		[SerializeField] UIOktLabel m_labelShopUnavailable;
		[SerializeField] UIOktSprite m_imageTitleRewardType;
		
		[SerializeField] UIGrid m_gridThemes;
		[SerializeField] UIScrollView m_scrollShopItems;
		[SerializeField] SpawnPool m_poolShopItems;
		[SerializeField] SpawnPool m_poolShopItemLife;

		//TUTO SHOP
		[SerializeField] UIOktLabel m_labelTutorialInfo;
		[SerializeField] UIOktButton m_buttonTutorialContinue;		
		[SerializeField] GameObject m_pContainerTutorial;
		[SerializeField] UIOktButton m_buttonReconnect;

		ShopItemData m_pCurrentData;
		/// <summary>
		/// Set by Open and read by the list rebuild, the polling coroutine and the tutorial code;
		/// OnSleep resets it to None.
		/// </summary>
		ITEM_TYPE m_eCurrentType;
		#endregion
		
		#region UNITY_EVENTS
		protected override void Awake()
		{
			base.Awake();
		}
		protected override void AfterWake()
		{
			base.AfterWake();

			// ShowShopTutorial needs children in the grid, so a tutorial starts here only if
			// entries have already been spawned.
			ShowShopTutorial();
		}
		protected override void OnWake()
		{
			// These subscriptions are removed in OnSleep; if either side is dropped, a sleeping
			// popup would keep receiving events.
			TriggerManager.OnConnectionStatusChanged += OnGameConnectionStatusChanged;
			TriggerManager.OnVipStart += OnVipStart;

			m_buttonReconnect.gameObject.SetActive(false);

			base.OnWake();
		}	
		protected override void OnSleep()
		{
			TriggerManager.OnConnectionStatusChanged -= OnGameConnectionStatusChanged;
			TriggerManager.OnVipStart -= OnVipStart;

			// The coroutine is stopped before the list is cleared, so polling cannot rebuild
			// entries after sleep.
			this.StopAllCoroutines();
			CleanList();
			base.OnSleep();

			m_pCurrentData = null;
			m_eCurrentType = ITEM_TYPE.None;
		}
		#endregion

		public void Open(ITEM_TYPE eMode)
		{
			// The mode must be stored before CheckShopConnection, because GetShopItemData reads
			// it.
			m_eCurrentType = eMode;

			if(m_pContainerTutorial != null)
				m_pContainerTutorial.SetActive(false);

			base.Open();	
			CheckShopAvailability();
			SetTitle(m_eCurrentType);
			CheckShopConnection();
		}
		#region OTHERS
		private void CheckVip()
		{
			bool bVip = PlayerDataManager.GetData().IsVIP();
			if(bVip)
			{
				if(m_buttonVip != null)
				{
					m_buttonVip.gameObject.SetActive(false);
				}

				if(m_buttonRestoreVip != null)
				{
					m_buttonRestoreVip.gameObject.SetActive(false);
				}

				if(m_labelRestoreInfo != null)
				{
					m_labelRestoreInfo.gameObject.SetActive(false);
				}

				long nExpiryTime = PlayerDataManager.Data.GetSubscriptionExpireTime();
				// Negative ticks are clamped to 0, because the DateTime(long) constructor throws
				// for negative values.
				nExpiryTime = nExpiryTime < 0 ? 0 : nExpiryTime;
				DateTime expiryDate = new DateTime(nExpiryTime);
				// trial is bonus time not just regular time
				if(PlayerDataManager.GetData().GetRemainingTimeTrial() > 0)
				{
					// The remaining trial time, in ticks, is added to the current UTC time; for
					// example, one day of ticks gives tomorrow's date.
					expiryDate = DateTime.UtcNow;
					expiryDate = expiryDate.AddTicks(PlayerDataManager.GetData().GetRemainingTimeTrial());
					m_labelVipBonusInfo.text = Lokaki.GetText(109).Replace("<value>",expiryDate.ToString("dd/MM/yyyy"));
				}
				else if(m_labelVipBonusInfo != null)
				{
					m_labelVipBonusInfo.text = Lokaki.GetText(109).Replace("<value>",expiryDate.ToString("dd/MM/yyyy"));
				}
			}
			else
			{
				if(m_buttonVip != null)
				{
					m_buttonVip.gameObject.SetActive(true);
				}

				if(m_buttonRestoreVip != null)
				{
					m_buttonRestoreVip.gameObject.SetActive(true);
				}

				if(m_labelVipInfo != null)
				{
					m_labelVipInfo.LokakiID = 102;
				}

				if(m_labelVipBonusInfo != null)
				{
					int nCoin = GameManager.GetSettings().GetWeeklyVipRewardCoin();
					// The weekly coin reward is inserted with thousand formatting, for example
					// 10000 formatted by ThousandFormat.
					m_labelVipBonusInfo.text = Lokaki.GetText(103).Replace("<WeeklyReward>",nCoin.ThousandFormat(false));
				}

				if(m_labelRestoreInfo != null)
				{
					m_labelRestoreInfo.gameObject.SetActive(true);
				}	

				if(m_labelVipBtn != null)
				{
					if( PlayerDataManager.GetData().MayTryTrial() )
					{
						m_labelVipBtn.LokakiID = 105;//ACTIVATE TRIAL
					}
					else
					{
						m_labelVipBtn.LokakiID = 104;//JOIN
					}
				}
			}
		}

		/// <summary>
		/// With null data or no coin pool, only the "unavailable" label is updated and no entries
		/// are spawned.
		/// </summary>
		private void SetItems(ShopItemData[] pDatas)
		{
			if(pDatas == null)
			{
				CheckShopAvailability();
				return;
			}

			if(m_poolShopItems == null)
			{
				CheckShopAvailability();
				return;
			}			

			Solmevio.Store.OktStoreManager pStoreMgr = OktDirect.Store;
			// The retry path runs only outside the macOS and Windows editors, when the shop is not
			// yet available and the game is online.
			if(Application.platform != RuntimePlatform.OSXEditor && Application.platform != RuntimePlatform.WindowsEditor
			    && !ShopManager.GetInstance().IsShopAvailable() && SingletonComponent<GameManager>.GetInstance().IsOnline())
			{
				if(!Loading.IsShowLoading())
				{
					Loading.ShowLoadingWithTimeout("RetryingShopDownload",10.0f);
				}
				SingletonClass<TriggerManager>.GetInstance().TriggerOnPreLoadFinishDownload(true);

				StopCoroutine(_StartStoreDataDownloadFinish());
				StartCoroutine(_StartStoreDataDownloadFinish());
			}

			m_scrollShopItems.ResetPosition();			
			// Old entries are despawned before new ones are spawned, so repeated calls do not
			// duplicate items.
			CleanList();

			// If there is no store manager, nothing is spawned and CheckShopAvailability shows the
			// "unavailable" label.
			if(pStoreMgr != null)
			{
				for(int i=0;i < pDatas.Length;i++)
				{
					if(ShopManager.GetInstance() != null)
					{
						OktStoreProduct pProduct = pStoreMgr.GetProductByName(pDatas[i].GetName());
						// Disabled products are skipped, while items with no matching store
						// product are still shown with whatever formatted price they already hold.
						if(pProduct != null)
						{
							if(!pProduct.IsEnabled() || !pProduct.IsEnabled())
							{
								continue;
							}

							string sPrice = pProduct.GetFormattedPrice();
							
							if(string.IsNullOrEmpty(sPrice))
							{
								// When the store returns no price text, it is built from a fixed
								// prefix and the item's own price.
								sPrice = "R$" + pDatas[i].GetPrice();
							}
							pDatas[i].SetFormatedPrice(sPrice);
						}

						ShopItemDataView pShopItemData = null;
						// Coin items come from m_poolShopItems and all other types from
						// m_poolShopItemLife.
						if(pDatas[i].GetItemType() == ITEM_TYPE.Coin)
						{
							pShopItemData = m_poolShopItems.Spawn<ShopItemDataView>();
						}
						else
						{
							pShopItemData = m_poolShopItemLife.Spawn<ShopItemDataView>();
						}

						if(pShopItemData != null)
						{
							pShopItemData.SetItem(pDatas[i]);
							
							OktNGUITools.Reparent(m_gridThemes.transform,pShopItemData.transform);
							
							pShopItemData.gameObject.SetActive(true);
						}
					}
				}
			}
						
			// The grid is repositioned only after every entry has been reparented, and the scroll
			// is reset so the list starts at its beginning.
			m_gridThemes.Reposition();
			m_scrollShopItems.ResetPosition();
			
			CheckShopAvailability();
		}

		/// <summary>
		/// Called by the polling coroutine once a price is known; it reloads the data for the
		/// current mode, rebuilds the list and closes the loading screen.
		/// </summary>
		void OnShopInfoDownloadRetry()
		{
			ShopItemData[] pDatas = GetShopItemData(m_eCurrentType);
			CleanList();

			CheckShopAvailability();
			SetItems(pDatas);

			if(Loading.IsShowLoading())
			{
				Loading.CloseLoading();
			}
		}

		void CheckShopAvailability()
		{
			if(m_labelShopUnavailable != null && m_gridThemes != null)
			{
				// The label is shown exactly when the grid has no children.
				m_labelShopUnavailable.gameObject.SetActive(m_gridThemes.GetChildList().Count <= 0);
			}
		}

		void CleanList()
		{
			if(m_gridThemes != null)
				m_gridThemes.GetChildList().Clear();	

			if(m_poolShopItems != null)
				m_poolShopItems.DespawnAll();	

			if(m_poolShopItemLife != null)
				m_poolShopItemLife.DespawnAll();	
		}
		private void SetTitle(ITEM_TYPE eType)
		{
			if(m_labelShopTitle != null)
			{
				if(eType == ITEM_TYPE.Coin)
				{
					m_labelShopTitle.text = Lokaki.GetText(202);
				}
				else
				{
					m_labelShopTitle.text = Lokaki.GetText(203);
				}
			}

			if(m_imageTitleRewardType != null)
			{
				if(eType == ITEM_TYPE.Coin)
				{
					m_imageTitleRewardType.ApplyStyleIndex(COIN_INDEX);
				}
				else
				{
					m_imageTitleRewardType.ApplyStyleIndex(ENERGY_INDEX);
				}
			}
		}
		#endregion
		
		#region BUTTON_EVENTS
		/// <summary>
		/// Does nothing while a tutorial runs; when offline it shows the no-connection popup
		/// instead. The purchase data is stored before the purchase of quantity 1 starts.
		/// </summary>
		public void OnClickBuy(ShopItemDataView pBtn)
		{
			if(Tutorial.IsRunning())
				return;

			if(SingletonComponent<GameManager>.GetInstance().IsOnline())
			{
				if(ShopManager.GetInstance() != null)
				{
					ShopManager.GetInstance().SetCurrentPurchaseData(pBtn.ShopData);
					ShopManager.GetInstance().StartStorePurchase(pBtn.ShopData.GetName(),1,OnBuyItemComplete,OnBuyFailed,OnBuyCancel);
				}
			}
			else
			{
				GenericPopup pPopup = QuizUtility.GetNoConnectionPopup();
				pPopup.Show();			
			}
		}

		public void OnClickReconnect()
		{
			CheckShopConnection();
		}
		#endregion

		#region CALLBACKS

		/// <summary>
		/// The VIP block is refreshed before closing, and the confirmation popup is shown only
		/// after the close.
		/// </summary>
		void OnBuyVIPComplete(string pData)
		{
			m_pCurrentData = null;

			CheckVip();

			CloseAndDoSomething(delegate {
				GenericPopup pPopup = GenericPopup.Spawn();
				
				pPopup.ShowConfirm(string.Empty, Lokaki.GetText(115));
			});
		}

		void OnBuyItemComplete(string sData)
		{
			m_pCurrentData = null;

			CloseAndDoSomething(delegate {
				GenericPopup pPopup = GenericPopup.Spawn();
				
				pPopup.ShowConfirm(string.Empty, Lokaki.GetText(115));
			});
		}

		void OnWatchAdForLife()
		{
			OktDirect.AdSystem.ShowRewardAd("Ad_For_Life", null, null);
		}

		void OnBuyCancel(string sMsg)
		{
			m_pCurrentData = null;
			GenericPopup pPopup = GenericPopup.Spawn();
			pPopup.ShowConfirm(string.Empty, Lokaki.GetText(217));
		}

		void OnBuyFailed(string sMsg)
		{
			m_pCurrentData = null;
			OnBuyFinish();
			GenericPopup pPopup = GenericPopup.Spawn();
			string sLoka = Lokaki.GetText(218);
			pPopup.ShowConfirm(string.Empty,sLoka);
		}

		void OnVipRestoreFail(string obj)
		{
			m_pCurrentData = null;
			OnBuyFinish();

			// result: 2 = used transaction, 3 = invalid PIN, 4 = max list attempts
			
			string sMsg = Lokaki.GetText(239) ;

			// A JSON reply needs both "status" and "result"; result codes 2, 3 and 4 select their
			// own messages, and any other code keeps text 239.
			JsonObjectHelper jsonHelper = new JsonObjectHelper(obj);
			
			if(jsonHelper.IsInitialized())
			{
				// server updated with new ok result
				if(jsonHelper.ContainsKey("status") && jsonHelper.ContainsKey("result"))
				{
					// A missing or unreadable result yields -1, which keeps the default message.
					int iResult = jsonHelper.GetInt("result", -1);
					
					if(iResult == 2)
					{
						sMsg = Lokaki.GetText(268);
					}
					else if(iResult == 3)
					{
						sMsg = Lokaki.GetText(269);
					}
					else if(iResult == 4)
					{
						sMsg = Lokaki.GetText(270);
					}
				}
			}
			else
			{
				// server old message method
				if(obj.ToLower().Contains("invalid_pin"))
				{
					sMsg = Lokaki.GetText(269);
				}
			}

			GenericPopup pPopup = GenericPopup.Spawn();
			pPopup.ShowConfirm(Lokaki.GetText(187),sMsg);
		}

		void OnVipRestoreSuccess(string obj)
		{
			m_pCurrentData = null;
			CheckVip();
			OnBuyFinish();

			CloseAndDoSomething(delegate {

				GenericPopup pPopup = GenericPopup.Spawn();
				pPopup.ShowConfirm(Lokaki.GetText(140),Lokaki.GetText(220));	
			});
		}

		void OnBuyFinish()
		{

		}
		#endregion
		
		#region TEST
		
		[System.Diagnostics.Conditional("DEBUG")]
		private void Log(string sMsg)
		{
		}
		
		#endregion

		#region TUTORIAL SHOP
		/// <summary>
		/// A tutorial needs an available shop and a non-empty list, and TutorialTriggerer must
		/// allow it for the current mode; other modes show nothing.
		/// </summary>
		void ShowShopTutorial()
		{
			bool bHasChildren = m_gridThemes.GetChildList().Count > 0;

			if(ShopManager.GetInstance() != null && ShopManager.GetInstance().IsShopAvailable() && bHasChildren)
			{
				if(m_eCurrentType == ITEM_TYPE.Coin)
				{
					bool bMayShowShopTutorial = SingletonComponent<TutorialTriggerer>.GetInstance() != null && SingletonComponent<TutorialTriggerer>.GetInstance().MayShowShopTutorial(ITEM_TYPE.Coin);
					if(TutorialMisc.GetInstance()!= null && bMayShowShopTutorial)
					{
						StartShopTutorial();
						TutorialMisc.GetInstance().StartTutorial(TUTORIAL_TYPE.ShopCoin);
					}
				}
				else if(m_eCurrentType == ITEM_TYPE.Energy)
				{
					bool bMayShowShopTutorial = SingletonComponent<TutorialTriggerer>.GetInstance() != null && SingletonComponent<TutorialTriggerer>.GetInstance().MayShowShopTutorial(ITEM_TYPE.Energy);
					if(TutorialMisc.GetInstance()!= null && bMayShowShopTutorial)
					{
						StartShopTutorial();
						TutorialMisc.GetInstance().StartTutorial(TUTORIAL_TYPE.ShopEnergy);
					}
				}
			}
		}

		public void StartShopTutorial()
		{
			// The continue button is placed at y -480 for energy and -600 otherwise, then faded
			// from 0 to 1 over 0.3 seconds.
			Vector3 pButtonPosition;
			if(m_eCurrentType == ITEM_TYPE.Energy)
			{
				pButtonPosition = new Vector3(0,-480);
			}
			else
			{
				pButtonPosition = new Vector3(0,-600);
			}

			if(m_pContainerTutorial != null)
				m_pContainerTutorial.SetActive(true);
	
			if(m_buttonTutorialContinue != null)
			{
				m_buttonTutorialContinue.gameObject.SetActive(true);
				m_buttonTutorialContinue.transform.localPosition = pButtonPosition;
				
				ClbFade.DoAlpha(m_buttonTutorialContinue.tweenTarget.GetComponent<UIWidget>() ,EZAnimation.ANIM_MODE.FromTo,0f, 1f, new EZAnimation.Interpolator(EZAnimation.linear), 0.3f, 0.0f);
			}
		}
		
		public void EndShoptutorial()
		{
			if(m_pContainerTutorial != null)
				m_pContainerTutorial.SetActive(false);
		}
		
		public void EndCoinTutorialStep()
		{
		}
		
		public UIOktButton GetTutorialBtn()
		{
			return m_buttonTutorialContinue;
		}
		
		public UIGrid GetShopItems()
		{
			return m_gridThemes;
		}
		
		/// <summary>
		/// Finishes whichever shop tutorial step is running, then fades the continue button from 1
		/// to 0 over 0.3 seconds.
		/// </summary>
		public void OnClickTutorialOk()
		{
			if(Tutorial.IsRunning("ShopCoin_Step",false))
			{
				TutorialMisc.Finish(new string[]{"ShopCoin_Step"});
			}
			else if(Tutorial.IsRunning("ShopEnergy_Step",false))
			{
				TutorialMisc.Finish(new string[]{"ShopEnergy_Step"});
			}
			
			if(m_buttonTutorialContinue != null)
			{
				ClbFade.DoAlpha(m_buttonTutorialContinue.tweenTarget.GetComponent<UIWidget>() ,EZAnimation.ANIM_MODE.FromTo,1f, 0f, new EZAnimation.Interpolator(EZAnimation.linear), 0.3f, 0.0f);
			}
		}
		#endregion

		/// <summary>
		/// Waits one frame, then checks every 0.1 seconds, but only when pTimer.MayEndFrame(true)
		/// allows it. When the first item's product has a non-empty price, it waits 0.2 seconds and
		/// rebuilds the list. It also ends when the data is null or ShopManager is gone.
		/// </summary>
		IEnumerator _StartStoreDataDownloadFinish()
		{
			yield return null;

			ClbTimingChecker pTimer = new ClbTimingChecker(30);
			float fStartTime = Time.time;

			while(true)
			{			
				yield return new WaitForSeconds(0.1f);
				if(pTimer.MayEndFrame(true))
				{
					if(ShopManager.GetInstance() != null && ShopManager.GetInstance().IsShopAvailable())
					{
						Solmevio.Store.OktStoreManager storeManager = OktDirect.Store;
						ShopItemData[] pDatas = GetShopItemData(m_eCurrentType);
						if(pDatas != null)
						{
							if(storeManager != null)
							{
								Solmevio.Store.OktStoreProduct pProduct =  storeManager.GetProductByName(pDatas[0].GetName());
								if(pProduct != null && !string.IsNullOrEmpty(pProduct.GetFormattedPrice()))
								{
									yield return new WaitForSeconds(0.2f);
									OnShopInfoDownloadRetry();

									yield break;
								}
							}

							// The timeout is checked only while the shop is available; for
							// example, a start at time 100 ends at 115.0, since 15 >= 15, and
							// closes the loading screen.
							float fTimeDiff = Time.time - fStartTime;
							if(fTimeDiff >= GETSHOP_TIMEOUT)
							{
								if(Loading.IsShowLoading())
								{
									Loading.CloseLoading("RetryingShopDownload");
								}
								yield break;
							}
						}
						else
						{
							yield break;
						}
					}
					else if(ShopManager.GetInstance() == null )
					{
						yield break;
					}
				}
			}
		}

		/// <summary>
		/// Besides returning the data, this sets the grid cell width for the mode; any mode other
		/// than coin or energy returns null and leaves the width unchanged.
		/// </summary>
		ShopItemData[] GetShopItemData(ITEM_TYPE eMode)
		{
			ShopItemData[] pDatas = null;

			if(eMode == ITEM_TYPE.Coin)
			{
				pDatas = GameDataReaderUtility.GetAllShopItemData(ITEM_TYPE.Coin);

				if(m_gridThemes != null)
				{
					m_gridThemes.cellWidth = m_vCellSize.x;
				}
			}
			else if(eMode == ITEM_TYPE.Energy)
			{
				pDatas = GameDataReaderUtility.GetAllShopItemData(ITEM_TYPE.Energy);

				if(m_gridThemes != null)
				{
					m_gridThemes.cellWidth = m_vCellSize.x * 2.0f;
				}
			}

			return pDatas;
		}

		/// <summary>
		/// When offline, asks the web service to recheck the connection, but the list is rebuilt
		/// and the VIP block refreshed in either case.
		/// </summary>
		void CheckShopConnection()
		{
			bool bConnected = SingletonComponent<GameManager>.GetInstance().IsOnline();	
			SetShopConnection(bConnected);

			if(!bConnected)
			{							
				GameWebService.GetInstance().CheckConnection(true, false); // check to be sure the connection was really lost	
			}
			m_labelShopUnavailable.text = string.Empty;	
			
			ShopItemData[] pDatas = GetShopItemData(m_eCurrentType);
			SetItems(pDatas);

			CheckVip();
		}
		
		public void SetShopConnection(bool bConnected)
		{
		}
		
		private void OnGameConnectionStatusChanged(TriggerManager.EVENT eEvent, params object[] parameters)
		{
			// Needs at least two bool parameters, otherwise the event is ignored; the shop is then
			// rechecked whatever the values are.
			if(parameters.Length > 1 && parameters[0] is bool && parameters[1] is bool)
			{
				bool bPrevious = (bool)parameters[0];
				bool bCurrent = (bool)parameters[1];
				CheckShopConnection();
			}
		}
		
		private void OnVipStart(TriggerManager.EVENT eEvent, params object[] parameters)
		{
			CheckVip();
		}
	}
}
