using System;
using System.Collections.Generic;
using UnityEngine;
using Solmevio.JSON;

namespace Solmevio.Store
{
	/// <summary>
	/// The stores of the game and the validation of their purchases. Initialize sets up the store of
	/// the platform (OktBillingStore) with its products from the config. A paid purchase leaves its
	/// validation data here, kept in the player prefs until the config's validator has validated it
	/// (ValidateAllPurchases).
	/// </summary>
	public class OktStoreManager : MonoBehaviour
	{
		#region Constants
		private const string PENDING_VALIDATIONS_KEY = "OktStoreManager.PendingValidations";
		#endregion

		#region Fields
		protected OktStoreConfig m_pConfig;
		protected IOktStore[] m_vStores = new IOktStore[0];
		protected IOktStore m_pLastStore;
		protected List<PurchaseValidationData> m_lPending;
		/// <summary>
		/// The pending purchases handed to the validator and not answered yet.
		/// </summary>
		protected readonly List<PurchaseValidationData> m_lValidating = new List<PurchaseValidationData>();
		#endregion

		#region Properties
		public IOktStore[] Stores
		{
			get { return m_vStores; }
		}
		#endregion

		#region Methods
		/// <summary>
		/// Sets the stores up with pConfig (each with its store type's products);
		/// dOnRequestComplete gets the last store's answer once every store has answered.
		/// </summary>
		public void Initialize(OktStoreConfig pConfig, OnRequestProductCallback dOnRequestComplete)
		{
			m_pConfig = pConfig;
			if (m_vStores.Length == 0)
			{
				OktBillingStore pStore = gameObject.AddComponent<OktBillingStore>();
				pStore.Store = OktBillingStore.GetPlatformStore();
				m_vStores = new IOktStore[] { pStore };
			}
			int iWaiting = m_vStores.Length;
			foreach (IOktStore pStore in m_vStores)
			{
				List<OktStoreProduct> lProducts;
				if (!pConfig.ProductDictionary.TryGetValue(pStore.StoreType, out lProducts))
				{
					lProducts = new List<OktStoreProduct>();
				}
				pStore.Reset();
				pStore.Initialize(lProducts, (bError, sMessage) =>
				{
					if (--iWaiting == 0 && dOnRequestComplete != null)
					{
						dOnRequestComplete(bError, sMessage);
					}
				});
			}
		}

		public bool IsStoreAvailable()
		{
			return Array.Exists(m_vStores, p => p.IsAvailable);
		}

		/// <summary>
		/// The store of the last purchase, or null.
		/// </summary>
		public IOktStore GetLastStore()
		{
			return m_pLastStore;
		}

		/// <summary>
		/// The product named sName of the first store that has it, or null.
		/// </summary>
		public OktStoreProduct GetProductByName(string sName)
		{
			foreach (IOktStore pStore in m_vStores)
			{
				OktStoreProduct pProduct = pStore.GetProductByName(sName);
				if (pProduct != null)
				{
					return pProduct;
				}
			}
			return null;
		}

		/// <summary>
		/// Buys iAmount of the product sName from the first available store that has it; without
		/// one, delOnFail gets "INVALID_PRODUCT" at once.
		/// </summary>
		public void PurchaseProductByProductName(string sName, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail, Action<string> delOnCancel)
		{
			IOktStore pStore = Array.Find(m_vStores, p => p.IsAvailable && p.GetProductByName(sName) != null);
			if (pStore == null)
			{
				if (delOnFail != null)
				{
					delOnFail("INVALID_PRODUCT");
				}
				return;
			}
			m_pLastStore = pStore;
			pStore.Purchase(sName, iAmount, delOnSuccess, delOnFail, delOnCancel);
		}

		/// <summary>
		/// Keeps the validation data of a paid purchase until it is validated.
		/// </summary>
		public void AddPurchaseValidationData(PurchaseValidationData dPurchaseData)
		{
			GetPending().Add(dPurchaseData);
			SavePending();
		}

		/// <summary>
		/// Hands the purchases waiting for validation to the config's validator: with "Sequential"
		/// as one batch validated in turn, else each on its own. A purchase the validator reports as
		/// validated is done (its store's OnPurchaseValidated); one reported false waits for the next
		/// call. When all have answered the stores get OnValidationFinished.
		/// </summary>
		public void ValidateAllPurchases(string sMode = null)
		{
			List<PurchaseValidationData> lPurchases = GetPending().FindAll(p => !m_lValidating.Contains(p));
			if (m_pConfig == null || m_pConfig.PurchaseValidator == null || lPurchases.Count == 0)
			{
				return;
			}
			m_lValidating.AddRange(lPurchases);
			int iWaiting = lPurchases.Count;
			Action<bool, PurchaseValidationData> dStep = (bValidated, dPurchaseData) =>
			{
				m_lValidating.Remove(dPurchaseData);
				if (bValidated)
				{
					m_lPending.Remove(dPurchaseData);
					SavePending();
					string sStoreType;
					dPurchaseData.TryGetValue(PurchaseValidationData.KEY_STORE_TYPE, out sStoreType);
					IOktStore pStore = Array.Find(m_vStores, p => p.StoreType == sStoreType);
					if (pStore != null)
					{
						pStore.OnPurchaseValidated(dPurchaseData);
					}
				}
				if (--iWaiting == 0)
				{
					Array.ForEach(m_vStores, p => p.OnValidationFinished());
				}
			};
			if (sMode == "Sequential")
			{
				m_pConfig.PurchaseValidator.ValidatePurchases(lPurchases, dStep);
			}
			else
			{
				foreach (PurchaseValidationData dPurchaseData in lPurchases)
				{
					m_pConfig.PurchaseValidator.ValidatePurchase(dPurchaseData, dStep);
				}
			}
		}
		#endregion

		#region Persistence
		protected List<PurchaseValidationData> GetPending()
		{
			if (m_lPending == null)
			{
				m_lPending = new List<PurchaseValidationData>();
				List<object> lSaved = MiniJSON.Deserialize(PlayerPrefs.GetString(PENDING_VALIDATIONS_KEY, "[]")) as List<object>;
				foreach (Dictionary<string, object> vSaved in lSaved ?? new List<object>())
				{
					PurchaseValidationData dPurchaseData = new PurchaseValidationData();
					foreach (KeyValuePair<string, object> pValue in vSaved)
					{
						dPurchaseData.Add(pValue.Key, pValue.Value as string);
					}
					m_lPending.Add(dPurchaseData);
				}
			}
			return m_lPending;
		}

		protected void SavePending()
		{
			PlayerPrefs.SetString(PENDING_VALIDATIONS_KEY, MiniJSON.Serialize(m_lPending));
			PlayerPrefs.Save();
		}
		#endregion
	}
}
