using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solmevio.Store
{
	/// <summary>
	/// The common part of the stores. Initialize takes the store's products and asks for their data
	/// (RequestProductData); the store is initialized, and so available, when that ends without
	/// error (OnFinishRequestProductData). A purchase asks the store (PurchaseProduct) and ends in
	/// exactly one of its callbacks through OnPurchaseSuccess, OnPurchaseFail or OnPurchaseCancel. A
	/// paid purchase leaves its validation data (SavePurchaseValidationData) with OktStoreManager,
	/// which has it validated.
	/// </summary>
	public abstract class OktBaseStore : MonoBehaviour, IOktStore
	{
		#region Fields
		protected List<OktStoreProduct> m_lProducts = new List<OktStoreProduct>();
		protected OnRequestProductCallback m_dOnRequestProduct;
		protected Action<string> m_delOnSuccess;
		protected Action<string> m_delOnFail;
		protected Action<string> m_delOnCancel;
		private bool m_bInitialized;
		#endregion

		#region Properties
		public virtual bool IsInitialized
		{
			get { return m_bInitialized; }
			set { m_bInitialized = value; }
		}

		public virtual bool IsAvailable
		{
			get { return IsInitialized; }
		}

		public bool IsPurchasing { get; set; }

		public abstract string StoreType { get; }

		public List<OktStoreProduct> AvailableProducts
		{
			get { return m_lProducts; }
		}

		public OktStoreProduct PurchasingProduct { get; protected set; }
		#endregion

		#region Methods
		public void Initialize(List<OktStoreProduct> lProducts, OnRequestProductCallback dRequestProductInfoHandler = null)
		{
			m_lProducts = lProducts;
			m_dOnRequestProduct = dRequestProductInfoHandler;
			RequestProductData(lProducts.ConvertAll(p => p.ProductIdentifier).ToArray());
		}

		public void Reset()
		{
			IsInitialized = false;
			IsPurchasing = false;
			PurchasingProduct = null;
			m_lProducts = new List<OktStoreProduct>();
			m_delOnSuccess = m_delOnFail = m_delOnCancel = null;
		}

		public OktStoreProduct GetProductByName(string sName)
		{
			return m_lProducts.Find(p => p.Name == sName);
		}

		public OktStoreProduct GetProductByIdentifier(string sIdentifier)
		{
			return m_lProducts.Find(p => p.ProductIdentifier == sIdentifier);
		}

		public void Purchase(string sProductName, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail, Action<string> delOnCancel)
		{
			Purchase(GetProductByName(sProductName), iAmount, delOnSuccess, delOnFail, delOnCancel);
		}

		/// <summary>
		/// Fails at once with "INVALID_PRODUCT" for no product and "STORE_NOT_AVAILABLE" while the
		/// store is not available.
		/// </summary>
		public void Purchase(OktStoreProduct pProduct, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail, Action<string> delOnCancel)
		{
			if (pProduct == null || !IsAvailable)
			{
				if (delOnFail != null)
				{
					delOnFail(pProduct == null ? "INVALID_PRODUCT" : "STORE_NOT_AVAILABLE");
				}
				return;
			}
			m_delOnSuccess = delOnSuccess;
			m_delOnFail = delOnFail;
			m_delOnCancel = delOnCancel;
			PurchasingProduct = pProduct;
			IsPurchasing = true;
			PurchaseProduct(pProduct, iAmount);
		}

		/// <summary>
		/// The validation data of a paid purchase: the store type, the product and the receipt.
		/// </summary>
		public virtual PurchaseValidationData SavePurchaseValidationData(string sProductIdentifier, string sTransactionReceipt)
		{
			PurchaseValidationData dPurchaseData = new PurchaseValidationData();
			dPurchaseData.Add(PurchaseValidationData.KEY_STORE_TYPE, StoreType);
			dPurchaseData.Add(PurchaseValidationData.KEY_PRODUCT_IDENTIFIER, sProductIdentifier);
			dPurchaseData.Add(PurchaseValidationData.KEY_TRANSACTION_RECEIPT, sTransactionReceipt);
			return dPurchaseData;
		}

		/// <summary>
		/// A purchase of this store was validated.
		/// </summary>
		public virtual void OnPurchaseValidated(PurchaseValidationData dPurchaseData)
		{
		}

		/// <summary>
		/// A round of validations has ended.
		/// </summary>
		public virtual void OnValidationFinished()
		{
		}
		#endregion

		#region Store Steps
		/// <summary>
		/// Asks the store for the data of the products; it answers with OnFinishRequestProductData.
		/// </summary>
		protected virtual void RequestProductData(string[] sProductsIdentifiers)
		{
		}

		protected void OnFinishRequestProductData(bool bError, string sMessage)
		{
			IsInitialized = !bError;
			OnRequestProductCallback dCallback = m_dOnRequestProduct;
			m_dOnRequestProduct = null;
			if (dCallback != null)
			{
				dCallback(bError, sMessage);
			}
		}

		/// <summary>
		/// Asks the store to sell iAmount of pStoreProduct; it answers with OnPurchaseSuccess,
		/// OnPurchaseFail or OnPurchaseCancel.
		/// </summary>
		protected virtual void PurchaseProduct(OktStoreProduct pStoreProduct, int iAmount)
		{
		}

		protected void OnPurchaseSuccess(string sTransactionReceipt)
		{
			OktDirect.Store.AddPurchaseValidationData(SavePurchaseValidationData(PurchasingProduct.ProductIdentifier, sTransactionReceipt));
			EndPurchase(m_delOnSuccess, sTransactionReceipt);
		}

		protected void OnPurchaseFail(string sError)
		{
			EndPurchase(m_delOnFail, sError);
		}

		protected void OnPurchaseCancel(string sError)
		{
			EndPurchase(m_delOnCancel, sError);
		}

		private void EndPurchase(Action<string> dCallback, string sMessage)
		{
			m_delOnSuccess = m_delOnFail = m_delOnCancel = null;
			IsPurchasing = false;
			if (dCallback != null)
			{
				dCallback(sMessage);
			}
		}
		#endregion
	}
}
