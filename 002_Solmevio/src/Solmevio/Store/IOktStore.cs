/*
 * Declares a store facade. Initialize takes the product list and an optional product-info
 * callback, and Purchase, by name or by product, reports through separate success, fail and cancel
 * delegates. Products can be looked up by name or identifier. Validation data is built from a
 * product identifier and a transaction receipt, then reported through OnPurchaseValidated and
 * OnValidationFinished.
 */
using System;
using System.Collections.Generic;

namespace Solmevio.Store {
   
    public interface IOktStore {

        void Initialize (List<OktStoreProduct> lProducts, OnRequestProductCallback dRequestProductInfoHandler = null);

        /// <summary>
        /// IsInitialized has a setter, unlike IsAvailable, so code outside the store can change the
        /// initialized state.
        /// </summary>
        bool IsInitialized {
            get;
            set;
        }

        bool IsAvailable {
            get;
        }

        bool IsPurchasing {
            get;
            set;
        }

        string StoreType {
            get;
        }

        void Purchase (string sProductName, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail, Action<string> delOnCancel);

        void Purchase (OktStoreProduct pProduct, int iAmount, Action<string> delOnSuccess, Action<string> delOnFail, Action<string> delOnCancel);

        void Reset ();

        List<OktStoreProduct> AvailableProducts {
            get;
        }

        OktStoreProduct PurchasingProduct {
            get;
        }

        OktStoreProduct GetProductByName (string sName);
        OktStoreProduct GetProductByIdentifier (string sIdentifier);


        PurchaseValidationData SavePurchaseValidationData (string sProductIdentifier, string sTransactionReceipt);

        void OnPurchaseValidated (PurchaseValidationData dPurchaseData);

        void OnValidationFinished ();
    }
}
