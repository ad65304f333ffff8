using System.Collections.Generic;

namespace Solmevio.Store
{
	/// <summary>
	/// What a store keeps of a purchase to have it validated: named values (product identifier,
	/// receipt, and the keys of the store that sold it).
	/// </summary>
	public class PurchaseValidationData : Dictionary<string, string>
	{
		public const string KEY_STORE_TYPE = "Store_Type";
		public const string KEY_PRODUCT_IDENTIFIER = "Store_ProductIdentifier";
		public const string KEY_TRANSACTION_RECEIPT = "Store_TransactionReceipt";
	}
}
