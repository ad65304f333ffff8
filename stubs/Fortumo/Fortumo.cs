// Stand-in for the Fortumo carrier-billing SDK (namespace mp), written from the game's calls. Billing
// can't be had here: no price is ever fetched, no operator is supported, and a payment is never
// sent: it is answered with MessageStatus.NotSent, so nothing is ever bought.
using System;
using System.Collections.Generic;

namespace mp
{
	public enum ProductType
	{
		Consumable
	}

	public enum MessageStatus
	{
		Billed,
		Failed,
		NotSent
	}

	public class PaymentRequest
	{
		public string serviceId;
		public string appSecret;
		public string displayString;
		public string productName;
		public ProductType productType;
	}

	public class PaymentResponse
	{
		public string serviceId;
		public MessageStatus billingStatus;
		public string userId;
		public string paymentCode;
	}

	public static class MpUtils
	{
		private static long s_iLastMessageId;
		private static readonly Queue<long> s_vBroadcast = new Queue<long>();
		private static readonly Dictionary<long, PaymentResponse> s_vResponses = new Dictionary<long, PaymentResponse>();

		public static void FetchPaymentData(string sServiceId, string sAppSecret)
		{
		}

		/// <summary>The fetched prices: none, as nothing can be fetched here.</summary>
		public static string[] GetFetchedPriceData(string sServiceId, string sAppSecret)
		{
			return null;
		}

		public static void IsSupportedOperator(string sServiceId, string sAppSecret, Action<bool> pCallback)
		{
			pCallback(false);
		}

		/// <summary>The id of the next payment message waiting, or 0 when there is none.</summary>
		public static long PullBroadcastMessageId()
		{
			return s_vBroadcast.Count > 0 ? s_vBroadcast.Dequeue() : 0;
		}

		/// <summary>The payment can't be sent: its message says NotSent.</summary>
		public static void MakePayment(PaymentRequest pRequest)
		{
			long iId = ++s_iLastMessageId;
			s_vResponses[iId] = new PaymentResponse { serviceId = pRequest.serviceId, billingStatus = MessageStatus.NotSent };
			s_vBroadcast.Enqueue(iId);
		}

		/// <summary>Answers with the message of that id, or null when there is none.</summary>
		public static void QueryPaymentResponse(long iMessageId, Action<PaymentResponse> pCallback)
		{
			PaymentResponse pResponse;
			s_vResponses.TryGetValue(iMessageId, out pResponse);
			pCallback(pResponse);
		}
	}
}
