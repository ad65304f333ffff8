/*
 * Validates one purchase or a batch. Callbacks pass a success flag with the purchase data, and a
 * batch also signals completion.
 */
using System;
using System.Collections.Generic;

namespace Solmevio.Store {

    public interface IPurchaseValidator {

        void ValidatePurchase (PurchaseValidationData dPurchaseParameters, Action<bool, PurchaseValidationData> dDone = null);

        void ValidatePurchases (List<PurchaseValidationData> lPurchases, Action<bool, PurchaseValidationData> dStepFinished = null, Action dDone = null);
    }
}
