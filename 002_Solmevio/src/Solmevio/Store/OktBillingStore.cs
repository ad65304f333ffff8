using OutsideServices;
using UnityEngine;

namespace Solmevio.Store
{
	/// <summary>
	/// The store of the platform's billing (BillingService): Google Play billing (GoogleIAB), the App
	/// Store (AppleStore), or the test store of the other platforms (PCTest), which sells the
	/// products of the config's "UnityEditorStore" list. The billing has no catalogue to ask: the
	/// products' settings describe them. A paid purchase is validated with its receipt (and, but for
	/// the App Store, the receipt's JSON and signature as Google keys).
	/// </summary>
	public class OktBillingStore : OktBaseStore
	{
		#region Constants
		[ValidationDataKey]
		public const string VALIDATION_DATA_KEY_GOOGLE_JSON = "Google_Trans_Json";
		[ValidationDataKey]
		public const string VALIDATION_DATA_KEY_GOOGLE_SIGNATURE = "Google_Trans_Sign";
		#endregion

		#region Fields
		private string m_sSignature;
		#endregion

		#region Properties
		public AvailableStore Store { get; set; }

		public override string StoreType
		{
			get { return Store == AvailableStore.PCTest ? "UnityEditorStore" : Store.ToString(); }
		}
		#endregion

		#region Methods
		/// <summary>
		/// The store of this platform.
		/// </summary>
		public static AvailableStore GetPlatformStore()
		{
			switch (Application.platform)
			{
				case RuntimePlatform.Android:
					return AvailableStore.GoogleIAB;
				case RuntimePlatform.IPhonePlayer:
					return AvailableStore.AppleStore;
				default:
					return AvailableStore.PCTest;
			}
		}

		public override PurchaseValidationData SavePurchaseValidationData(string sProductIdentifier, string sTransactionReceipt)
		{
			PurchaseValidationData dPurchaseData = base.SavePurchaseValidationData(sProductIdentifier, sTransactionReceipt);
			if (Store != AvailableStore.AppleStore)
			{
				dPurchaseData.Add(VALIDATION_DATA_KEY_GOOGLE_JSON, sTransactionReceipt);
				dPurchaseData.Add(VALIDATION_DATA_KEY_GOOGLE_SIGNATURE, m_sSignature);
			}
			return dPurchaseData;
		}

		protected override void RequestProductData(string[] sProductsIdentifiers)
		{
			base.RequestProductData(sProductsIdentifiers);
			OnFinishRequestProductData(false, "Success");
		}

		protected override void PurchaseProduct(OktStoreProduct pStoreProduct, int iAmount)
		{
			base.PurchaseProduct(pStoreProduct, iAmount);
			BillingService.Purchase(pStoreProduct.ProductIdentifier, iAmount, (eResult, sReceipt, sSignature) =>
			{
				switch (eResult)
				{
					case PurchaseResult.Paid:
						m_sSignature = sSignature;
						OnPurchaseSuccess(sReceipt);
						break;
					case PurchaseResult.Cancelled:
						OnPurchaseCancel("PURCHASE_CANCELLED");
						break;
					default:
						OnPurchaseFail("PURCHASE_FAILED");
						break;
				}
			});
		}
		#endregion
	}
}
