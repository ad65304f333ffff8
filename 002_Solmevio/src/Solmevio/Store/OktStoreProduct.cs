using System.Collections.Generic;

namespace Solmevio.Store
{
	/// <summary>
	/// A product of a store. The header (name, store type, identifier) says which product it is; the
	/// rest are named values (this[key]): the body that SetProductBody sets (Title, Description,
	/// Price, CurrencySymbol, CurrencyCode, LocalizedTitle) and any extra data of the product's
	/// settings. A product can be bought once its price is known.
	/// </summary>
	public class OktStoreProduct
	{
		#region Fields
		protected readonly Dictionary<string, string> m_vValues = new Dictionary<string, string>();
		#endregion

		#region Properties
		public string Name { get; protected set; }
		public string StoreType { get; protected set; }
		public string ProductIdentifier { get; protected set; }

		public string Title
		{
			get { return this["Title"]; }
		}

		public string Description
		{
			get { return this["Description"]; }
		}

		/// <summary>
		/// The price as a plain number ("0.99").
		/// </summary>
		public string Price
		{
			get { return this["Price"]; }
		}

		public string CurrencySymbol
		{
			get { return this["CurrencySymbol"]; }
		}

		public string CurrencyCode
		{
			get { return this["CurrencyCode"]; }
		}

		/// <summary>
		/// The price with its currency: "$0.99" with a currency symbol, else "USD 0.99"; empty while
		/// the price is unknown.
		/// </summary>
		public string FormattedPrice
		{
			get
			{
				if (string.IsNullOrEmpty(Price))
				{
					return string.Empty;
				}
				return string.IsNullOrEmpty(CurrencySymbol) ? (CurrencyCode + " " + Price).Trim() : CurrencySymbol + Price;
			}
		}

		/// <summary>
		/// The value named sKey, or null.
		/// </summary>
		public string this[string sKey]
		{
			get
			{
				string sValue;
				m_vValues.TryGetValue(sKey, out sValue);
				return sValue;
			}
			set { m_vValues[sKey] = value; }
		}
		#endregion

		#region Methods
		public void SetProductHeader(string sName, string sStoreType, string sProductIdentifier)
		{
			Name = sName;
			StoreType = sStoreType;
			ProductIdentifier = sProductIdentifier;
		}

		public void SetProductBody(string sTitle, string sDescription, string sPrice, string sCurrencySymbol, string sCurrencyCode, string sLocalizedTitle)
		{
			this["Title"] = sTitle;
			this["Description"] = sDescription;
			this["Price"] = sPrice;
			this["CurrencySymbol"] = sCurrencySymbol;
			this["CurrencyCode"] = sCurrencyCode;
			this["LocalizedTitle"] = sLocalizedTitle;
		}

		public string GetFormattedPrice()
		{
			return FormattedPrice;
		}

		public bool IsEnabled()
		{
			return !string.IsNullOrEmpty(Price);
		}
		#endregion
	}
}
