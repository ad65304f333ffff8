// Stand-in for the platform billing behind the game's stores (Google Play billing, the App Store, the
// editor's test store). Billing can't be had here: every purchase is answered unpaid, as cancelled by
// the user, so nothing is ever bought. Only a test's own call to AnswerNextPurchase changes the answer
// to the next purchase.
using System;

namespace OutsideServices
{
	/// <summary>How a purchase ended.</summary>
	public enum PurchaseResult
	{
		Paid,
		Cancelled,
		Failed
	}

	public static class BillingService
	{
		private static PurchaseResult s_eNextResult = PurchaseResult.Cancelled;
		private static string s_sNextReceipt;
		private static string s_sNextSignature;

		/// <summary>
		/// Asks the user to pay for iQuantity of sProductId. dOnDone gets the result, and when paid the
		/// receipt and its signature. Answered at once: cancelled, unless a test set another answer.
		/// </summary>
		public static void Purchase(string sProductId, int iQuantity, Action<PurchaseResult, string, string> dOnDone)
		{
			PurchaseResult eResult = s_eNextResult;
			string sReceipt = s_sNextReceipt;
			string sSignature = s_sNextSignature;
			AnswerNextPurchase(PurchaseResult.Cancelled);
			dOnDone(eResult, sReceipt, sSignature);
		}

		/// <summary>For tests: the next purchase ends with eResult (and this receipt and signature).</summary>
		public static void AnswerNextPurchase(PurchaseResult eResult, string sReceipt = null, string sSignature = null)
		{
			s_eNextResult = eResult;
			s_sNextReceipt = eResult == PurchaseResult.Paid ? sReceipt : null;
			s_sNextSignature = eResult == PurchaseResult.Paid ? sSignature : null;
		}
	}
}
