/*
 * Runs in-app purchases and the store setup for the game as a scene singleton that registers
 * itself in Awake. A successful config download triggers DownloadStoreInfo. That call builds a
 * store config from the IAP product list grouped by store type and initializes the shared store
 * manager, and its completion marks the shop as initialized. StartStorePurchase keeps the caller's
 * callbacks in fields and asks the store to buy. The store answers through OnPurchaseSuccess,
 * OnPurchaseFail or OnPurchaseCancel, which call those callbacks, and OnPurchaseFinish then clears
 * all three. A separate coroutine path loads an order config from a downloaded XML file, posts a
 * virtual store order priced in cents, and polls each frame until the web callback reports that it
 * is done.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using Solmevio.Store;
using Solmevio.Web;
using Solmevio.Crypto;
using Solmevio.JSON;
using Solmevio.Utils;
using Solmevio.Patterns;
using Solmevio.AsyncStore;
using QuizSyvelix;

public class ShopManager : MonoBehaviour, IPausable
{
	/// <summary>
	/// Returns whichever component ran Awake last, or null if none has run yet.
	/// </summary>
	public static ShopManager GetInstance()
	{
		return m_pInstance;
	}

	protected void Awake()
	{
		m_pInstance = this;

		// These subscriptions are removed in OnDestroy. The shop stays unusable until the config
		// download event reports success.
		TriggerManager.OnPreLoadDownloadFinish += OnConfigDownloaded;
		TriggerManager.OnConnectionStatusChanged += OnConnectionStatusChanged;

		m_bIsInitialized = false;
		m_bIsBuyingItem = false;
	}

	void OnDestroy()
	{
		TriggerManager.OnPreLoadDownloadFinish -= OnConfigDownloaded;
		TriggerManager.OnConnectionStatusChanged -= OnConnectionStatusChanged;
	}

	void OnGUI()
	{
		// Test buttons are drawn only while the shop popup is open. Each one starts a purchase of
		// one unit of a fixed product name, with an empty success callback.
		if (UIPopupManager.IsOpen<ShopPopup>())
		{
			GUILayout.Space(200);

			if (GUILayout.Button("Buy Fortumo", GUILayout.Width(100), GUILayout.Height(100)))
			{
				StartStorePurchase("fortumo.pack1", 1, delegate(string sResp) { }, null, null);
			}

			if (GUILayout.Button("Buy OS Store", GUILayout.Width(100), GUILayout.Height(100)))
			{
				StartStorePurchase("coin.pack1", 1, delegate(string sResp) { }, null, null);
			}
		}
	}

	#region store

	/// <summary>
	/// Groups the products by StoreType. For example, products p1 and p2 of type "AppleStore" and
	/// p3 of type "GoogleIAB" give {AppleStore: [p1, p2], GoogleIAB: [p3]}. Only three named keys
	/// are copied into the config; groups under any other StoreType are dropped.
	/// </summary>
	public OktStoreConfig GenerateStoreConfig()
	{
		OktStoreConfig pConfig = new OktStoreConfig();
		List<OktStoreProduct> pPackages = GameDataReaderUtility.GetIAPInfo();
		Dictionary<string, List<OktStoreProduct>> pProducts = new Dictionary<string, List<OktStoreProduct>>();

		foreach (OktStoreProduct pStoreProduct in pPackages)
		{
			string sStoreType = pStoreProduct.StoreType;

			if (!pProducts.ContainsKey(sStoreType))
			{
				pProducts.Add(sStoreType, new List<OktStoreProduct>());
			}

			pProducts[sStoreType].Add(pStoreProduct);
		}

		if (pProducts.ContainsKey("FortumoStore"))
		{
			pConfig.ProductDictionary.Add("FortumoStore", pProducts["FortumoStore"]);
		}

		if (pProducts.ContainsKey("AppleStore"))
		{
			pConfig.ProductDictionary.Add("AppleStore", pProducts["AppleStore"]);
		}

		if (pProducts.ContainsKey("GoogleIAB"))
		{
			pConfig.ProductDictionary.Add("GoogleIAB", pProducts["GoogleIAB"]);
		}

		// The editor store key gets the whole list, whatever the StoreType of each product.
		pConfig.ProductDictionary.Add("UnityEditorStore", pPackages);
		// The validator comes from a QuizPurchaseValidator on the same GameObject and is null if
		// that component is absent.
		pConfig.PurchaseValidator = gameObject.GetComponent<QuizPurchaseValidator>() as IPurchaseValidator;

		return pConfig;
	}

	void ValidateGooglePurchase(OktWebRequestCallback callback, params object[] args)
	{
		// Needs at least two string arguments, which are passed in order to the receipt call.
		// Anything else sends VALIDATION_FAILED to the pending fail callback and clears it, so
		// that callback cannot run a second time.
		if (args != null && args.Length > 1 && args[0] is string && args[1] is string)
		{
			GameWebService.GetInstance().CallProcessGoogleReceipt((string)args[0], (string)args[1], callback);
		}
		else
		{
			if ( m_delOnPurchaseFailed != null )
			{
				m_delOnPurchaseFailed("VALIDATION_FAILED");
				m_delOnPurchaseFailed = null;
			}
		}
	}

	void ValidateApplePurchase(OktWebRequestCallback callback, params object[] args)
	{
		// Same rule as the Google path, but it needs only one string argument.
		if (args != null && args.Length > 0 && args[0] is string)
		{
			GameWebService.GetInstance().CallProcessAppleReceipt((string)args[0], callback);
		}
		else
		{
			if ( m_delOnPurchaseFailed != null )
			{
				m_delOnPurchaseFailed("VALIDATION_FAILED");
				m_delOnPurchaseFailed = null;
			}
		}
	}

	public void StartStorePurchase(string sName, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail = null, Action<string> delOnCancel = null)
	{
		// Before the store is initialized, the purchase fails at once with PURCHASE_FAILED and no
		// loading screen is shown.
		if ( !m_bIsInitialized )
		{
			m_bIsBuyingItem = false;
			if ( delOnFail != null )
			{
				delOnFail("PURCHASE_FAILED");
			}
			return;
		}

		Loading.ShowLoading();

		OktStoreManager pManager = OktDirect.Store;

		if (pManager != null)
		{
			// The callbacks are stored before the store call because the store's answer arrives
			// through OnPurchaseSuccess, OnPurchaseFail or OnPurchaseCancel, and these read the
			// fields.
			m_delOnPurchaseSucceeded = delOnSuccess;
			m_delOnPurchaseFailed = delOnFail;
			m_delOnPurchaseCanceled = delOnCancel;
			OktStoreManager oktStoreManager = OktDirect.Store;
			// Stays true until OnPurchaseFinish runs; IsExecuting reports it to the pause system.
			m_bIsBuyingItem = true;
			pManager.PurchaseProductByProductName(sName, iAmount, OnPurchaseSuccess, OnPurchaseFail, OnPurchaseCancel);
		}
		else
		{
			Debug.LogError("Store manager not initialized");
			if ( delOnFail != null )
			{
				delOnFail("INVALID_PRODUCT");
			}
			m_bIsBuyingItem = false;
		}
	}

	/// <summary>
	/// Calls the caller's cancel callback, if there is one, then drops the current item, closes the
	/// loading screen and clears the purchase state.
	/// </summary>
	void OnPurchaseCancel(string obj)
	{
		if ( m_delOnPurchaseCanceled != null )
		{
			m_delOnPurchaseCanceled(obj);
		}

		m_pCurrentItemData = null;

		Loading.CloseLoading();

		OnPurchaseFinish();
	}

	void OnPurchaseFail(string obj)
	{
		if ( m_delOnPurchaseFailed != null )
		{
			m_delOnPurchaseFailed(obj);
		}

		m_pCurrentItemData = null;

		Loading.CloseLoading();

		OnPurchaseFinish();
	}

	void OnPurchaseSuccess(string sData)
	{
		// All purchases are validated before the caller hears of the success.
		OktDirect.Store.ValidateAllPurchases("Sequential");

		if ( m_delOnPurchaseSucceeded != null )
		{
			m_delOnPurchaseSucceeded(sData);
			m_delOnPurchaseSucceeded = null;
		}

		IOktStore pLastStore = OktDirect.Store.GetLastStore();

		if (pLastStore != null)
		{
			OktStoreProduct pLastProduct = pLastStore.PurchasingProduct;
		}

		OnPurchaseFinish();
	}

	/// <summary>
	/// Clears every stored callback so that a later store answer cannot reach an earlier caller,
	/// and ends the buying state.
	/// </summary>
	void OnPurchaseFinish()
	{
		m_delOnPurchaseCanceled = null;
		m_delOnPurchaseFailed = null;
		m_delOnPurchaseSucceeded = null;
		m_bIsBuyingItem = false;
	}

	/// <summary>
	/// GoogleIAB, AmazonIAB and AppleStore pass through without action. Any other store type, or an
	/// exception, goes to OnPurchaseFail with an empty message.
	/// </summary>
	void ValidatePurchase(AvailableStore eStoreType, string sReceiptData)
	{
		try
		{
			switch (eStoreType)
			{
				case AvailableStore.GoogleIAB:
				case AvailableStore.AmazonIAB:
				case AvailableStore.AppleStore:
				break;
				default:
				{
					OnPurchaseFail(string.Empty);
				}
				break;
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e.StackTrace);
			OnPurchaseFail(string.Empty);
		}
	}

	/// <summary>
	/// The first parameter is read as the download's success flag. On success the store info
	/// download starts. On failure, or when the parameters are not in that form, the shop stays
	/// uninitialized.
	/// </summary>
	void OnConfigDownloaded(TriggerManager.EVENT eEvent, params object[] parameters)
	{
		if ( ( parameters != null ) && ( parameters[ 0 ] is bool ) )
		{
			bool bSuccess = (bool)parameters[ 0 ];

			if( bSuccess )
			{
				// instance a store manager
				OktStoreManager pManager = OktDirect.Store;
				
				if ( pManager != null )
				{
					// initializes the store manager
					DownloadStoreInfo(OnStoreInfoDownloaded);
				}
				else
				{
					Debug.LogError("StoreManager not found! (report this)");
				}
			}
			else
			{
				m_bIsInitialized = false;
			}
		}
		else 
		{
			m_bIsInitialized = false;
		}
	}
	
	void OnStoreInfoDownloaded()
	{
		m_bIsInitialized = true;
	}

	/// <summary>
	/// Stores the completion callback, registers this object with the pause system, and initializes
	/// the store with a newly generated config. OnRequestComplete then runs the stored callback.
	/// </summary>
	public void DownloadStoreInfo(Action pOnDownloadComplete)
	{
		InitializePausable();

		m_pOnDownloadComplete = pOnDownloadComplete;

		OktStoreManager pManager = OktDirect.Store;

		// define the config to handle the store
		OktStoreConfig config = GenerateStoreConfig();

		// initializes the store manager
		pManager.Initialize(config, OnRequestComplete);
	}
	
	/// <summary>
	/// The completion runs whatever bError holds, and it is then cleared, so a second call does
	/// nothing.
	/// </summary>
	public void OnRequestComplete(bool bError, string sMessage)
	{
		if ( m_pOnDownloadComplete != null )
		{
			m_pOnDownloadComplete();
		}

		m_pOnDownloadComplete = null;
	}
	#endregion

	#region IPausable
	public void InitializePausable()
	{
		OktPausable.GetInstance().AddPausable(this);
	}

	public bool IsExecuting()
	{
		return m_bIsBuyingItem;
	}
	#endregion

	public OktStoreProduct GetProductByName(string sProductName)
	{
		OktStoreManager pManager = OktDirect.Store;

		if (pManager != null)
		{
			OktStoreProduct pProduct = pManager.GetProductByName(sProductName);

			return pProduct;
		}

		Debug.LogError("Store manager not initialized");

		return null;
	}

	public void SetCurrentPurchaseData(ShopItemData pData)
	{
		m_pCurrentItemData = pData;
	}

	public ShopItemData GetCurrentPurchaseData()
	{
		return m_pCurrentItemData;
	}

	void Clear()
	{
		m_delOnPurchaseCanceled = null;
		m_delOnPurchaseFailed = null;
		m_delOnPurchaseSucceeded = null;
		m_pCurrentItemData = null;
		m_pOnDownloadComplete = null;
	}

	public bool IsShopAvailable()
	{
		return m_bIsInitialized;
	}

	/// <summary>
	/// Tries the store download again only when the first parameter is false, the second is true,
	/// and the shop is not initialized yet.
	/// </summary>
	void OnConnectionStatusChanged( TriggerManager.EVENT eEvent, params object[] parameters )
	{
		if ( ( parameters.Length > 1 ) && ( parameters[ 0 ] is bool ) && ( parameters[ 1 ] is bool ) )
		{
			bool bNetworkReachable = (bool)parameters[ 0 ];
			bool bNetworkWifi = (bool)parameters[ 1 ];

			if ( ( !bNetworkReachable ) && ( bNetworkWifi ) && ( !m_bIsInitialized ) )
			{
				DownloadStoreInfo(OnStoreInfoDownloaded);
			}
		}
	}

	/// <summary>
	/// Resets each non-null store and initializes it again with the product list for its own
	/// StoreType. A new config is generated for every store in the loop.
	/// </summary>
	void ResetStores()
	{
		OktStoreManager pManager = OktDirect.Store;

		if (pManager != null)
		{
			IOktStore[] pStores = pManager.Stores;
			for (int i = 0; i < pStores.Length; i++)
			{
				if (pStores[i] != null)
				{
					string sType = pStores[i].StoreType;
					pStores[i].Reset();
					pStores[i].Initialize(GenerateStoreConfig().ProductDictionary[sType], OnRequestComplete);
				}
			}
		}
		else
		{
			Debug.LogError("Null Store Manager! (NoooooOOooOooOoOoO)");
		}
	}

	/// <summary>
	/// Sets a new order: m_sOrder is cleared first and set from the "order" field of the response's
	/// "result" object. If the price cannot be parsed, the coroutine ends without calling
	/// delOnNewOrderCreated. A failed request or a failed parse passes an empty string to it.
	/// </summary>
	IEnumerator CreateNewOrder(OktStoreProduct pStoreProduct, Action<string> delOnNewOrderCreated)
	{
		m_sOrder = null;

		if ( pStoreProduct != null )
		{
			float fPrice;

			// float.TryParse without a culture argument uses the current culture's number format.
			bool bPricePassed = float.TryParse( pStoreProduct.Price, out fPrice );

			if (!bPricePassed)
			{
				yield break;
			}

			// Converts to whole cents, for example "4.99" gives 4.99 * 100 = 499.
			int price = Mathf.RoundToInt(fPrice * 100);

			int game_id = m_pBoaCompraConfig.GameID;
			string currency_code = pStoreProduct.CurrencyCode;
			string description = pStoreProduct.Description;
			string product_identifier = pStoreProduct.ProductIdentifier;
			Hashtable pOrderItem = new Hashtable();

			// An empty description is replaced with "Package " followed by the product title.
			if (string.IsNullOrEmpty(description))
				description = "Package " + pStoreProduct.Title;

			pOrderItem.Add("item_description", description);
			pOrderItem.Add("item_price", price); // IN CENTS
			pOrderItem.Add("product_identifier", pStoreProduct.ProductIdentifier);

			ArrayList lArray = new ArrayList();
			lArray.Add(pOrderItem);
			// order_data is a JSON array that holds this one item.
			string order_data = Solmevio.JSON.MiniJSON.JsonEncode(lArray);

			// The request callback sets this flag back to true after it has handled the response;
			// the loop below waits on it.
			m_bHasRequestCompleted = false;

			GameWebService.GetInstance().CreateNewVirtualStoreOrder(game_id, price, currency_code, description, order_data, product_identifier, delegate ( OktWebRequestData pRequest, OktWebRequestResponse pResponse )
			{
				if ( !pResponse.IsError() && pResponse.Passed() )
				{
					try
					{
						JsonObjectHelper pParsedResponse = GameWebService.GetJsonObjectResponse( pResponse );
						JsonObjectHelper pResult = new JsonObjectHelper ( pParsedResponse.GetHastable ( "result" ) );

						m_sOrder = pResult.GetString ("order", null);

						if ( delOnNewOrderCreated != null )
						{
							delOnNewOrderCreated(m_sOrder);
						}
					}
					catch
					{
						m_sOrder = null;

						if ( delOnNewOrderCreated != null )
						{
							delOnNewOrderCreated(string.Empty);
						}
					}
				}
				else
				{
					if ( delOnNewOrderCreated != null )
					{
						delOnNewOrderCreated(string.Empty);
					}
				}

				m_bHasRequestCompleted = true;
			} );

			// Yields one frame at a time, so the coroutine finishes only after the web callback
			// has run.
			while ( !m_bHasRequestCompleted )
			{
				yield return null;
			}
		}
	}

	/// <summary>
	/// Loads the order config the first time it is needed. If it is still null, no order is created
	/// and the callback is never called.
	/// </summary>
	public void CreateNewVirtualStoreOrder(OktStoreProduct pStoreProduct, Action<string> delOnNewOrderCreated )
	{
		if ( m_pBoaCompraConfig == null )
		{
			LoadBoaCompraConfig();
		}

		if ( m_pBoaCompraConfig != null )
		{
			StartCoroutine( CreateNewOrder( pStoreProduct, delOnNewOrderCreated ) );
		}
	}

	/// <summary>
	/// Parses the downloaded config file as XML into the config object. Parse exceptions are passed
	/// on to the caller.
	/// </summary>
	bool LoadBoaCompraConfig()
	{
		if ( m_pBoaCompraConfig == null )
		{
			string sFile = GameDataDownloader.GetInstance().GetFile(GameDataDownloader.FILES.BoaCompraConfig);
			m_pBoaCompraConfig = new OktBoaCompraConfig();

			// parses to Xml
			XDocument pDoc = XDocument.Parse( sFile );

			// converts to object
			m_pBoaCompraConfig.FromXml( pDoc );

			return true;
		}

		return (m_pBoaCompraConfig != null);
	}

	public void OpenCheckoutPage(string orderIdentifier)
	{
	}

	#region LOG
	/// <summary>
	/// Because of the Conditional attribute, calls to this method are removed from builds where
	/// DEBUG is not defined.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	private void Log(string sMessage)
	{
	}
	#endregion

	#region Singleton
	private static ShopManager m_pInstance = null;
	#endregion

	private Action<string> m_delOnPurchaseSucceeded = null;
	private Action<string> m_delOnPurchaseFailed = null;
	private Action<string> m_delOnPurchaseCanceled = null;
	private Action m_pOnDownloadComplete = null;
	private bool m_bIsInitialized = false;
	private bool m_bIsBuyingItem = false;
	private ShopItemData m_pCurrentItemData = null;
	public bool m_bFailQuery = false;
	private string m_sOrder = null;
	private OktBoaCompraConfig m_pBoaCompraConfig = null;
	/// <summary>
	/// Shared by the CreateNewOrder coroutine and its web callback to signal that the response has
	/// been handled.
	/// </summary>
	private bool m_bHasRequestCompleted = false;
}
