using System.Collections.Generic;

namespace Solmevio.Store
{
	/// <summary>
	/// What OktStoreManager sets the stores up with: the products of each store type and the
	/// validator of their purchases.
	/// </summary>
	public class OktStoreConfig
	{
		public OktStoreConfig()
		{
			ProductDictionary = new Dictionary<string, List<OktStoreProduct>>();
		}

		/// <summary>
		/// Store type (IOktStore.StoreType) to its products.
		/// </summary>
		public Dictionary<string, List<OktStoreProduct>> ProductDictionary { get; private set; }

		public IPurchaseValidator PurchaseValidator { get; set; }
	}
}
