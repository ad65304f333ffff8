using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Solmevio.Crypto;

namespace Solmevio.Persistency
{
	/// <summary>
	/// Base of the table models. A subclass names its table, primary key and columns in its
	/// constructor; the values are kept as text by column name, as the database hands them over.
	/// A new model starts with the values of LoadDefaultData.
	/// </summary>
	public class OktModelBase : IOktModel
	{
		#region Fields
		/// <summary>
		/// The mapped column names.
		/// </summary>
		protected string[] m_vFields;

		protected string m_sTableName;

		protected string m_sPrimaryKey;

		/// <summary>
		/// The values that are set, by column name; a value may be null (a NULL column).
		/// </summary>
		protected Dictionary<string, string> m_vData = new Dictionary<string, string>();

		protected IOktDataManager m_pDataManager;

		protected IEncryption m_pEncryptionProvider;
		#endregion

		#region Constructor
		public OktModelBase()
		{
			LoadDefaultData();
		}
		#endregion

		#region IOktModel
		public string[] GetFields(bool bWithPrimaryKey)
		{
			if (bWithPrimaryKey)
			{
				return m_vFields;
			}
			return System.Array.FindAll(m_vFields, sField => sField != m_sPrimaryKey);
		}

		public string GetTableName()
		{
			return m_sTableName;
		}

		public string GetPrimaryKey()
		{
			return m_sPrimaryKey;
		}

		/// <summary>
		/// Sets the mapped columns found in dData and keeps the other values; keys that are not
		/// columns of the model are ignored.
		/// </summary>
		public void Load(Dictionary<string, string> dData)
		{
			foreach (string sField in m_vFields)
			{
				string sValue;
				if (dData.TryGetValue(sField, out sValue))
				{
					m_vData[sField] = sValue;
				}
			}
		}

		public Dictionary<string, string> ToDictonary()
		{
			return new Dictionary<string, string>(m_vData);
		}

		/// <summary>
		/// Runs before the model is inserted; the base does nothing.
		/// </summary>
		public virtual void PrepareforInsert()
		{
		}

		/// <summary>
		/// Runs before the model is saved; the base does nothing.
		/// </summary>
		public virtual void PrepareforSave()
		{
		}

		public void SetDataManager(IOktDataManager pDataManager)
		{
			m_pDataManager = pDataManager;
		}

		public void SetEncryptionProvider(IEncryption pEncryptionProvider)
		{
			m_pEncryptionProvider = pEncryptionProvider;
		}
		#endregion

		#region Data
		/// <summary>
		/// Sets the values a new model starts with. It runs in the base constructor, before the
		/// subclass constructor; the base sets none.
		/// </summary>
		public virtual void LoadDefaultData()
		{
		}

		/// <summary>
		/// Loads the mapped columns from a Hashtable, each value as its text.
		/// </summary>
		public void FromHashtable(Hashtable pHash)
		{
			Dictionary<string, string> dData = new Dictionary<string, string>();
			foreach (DictionaryEntry pEntry in pHash)
			{
				dData[pEntry.Key.ToString()] = (pEntry.Value == null) ? null : pEntry.Value.ToString();
			}
			Load(dData);
		}

		public void SetData(string sKey, string sValue)
		{
			m_vData[sKey] = sValue;
		}

		/// <summary>
		/// Removes the value, so the column is left out of inserts and saves.
		/// </summary>
		public void UnsetData(string sKey)
		{
			m_vData.Remove(sKey);
		}

		/// <summary>
		/// The value, or an empty string when it is not set or NULL.
		/// </summary>
		public string GetString(string sKey)
		{
			string sValue;
			m_vData.TryGetValue(sKey, out sValue);
			return sValue ?? string.Empty;
		}

		public int GetInt(string sKey)
		{
			return (int)GetLong(sKey);
		}

		/// <summary>
		/// The value as a number; 0 when it is not set, NULL or not a number. A decimal value is
		/// cut to its whole part.
		/// </summary>
		public long GetLong(string sKey)
		{
			string sValue = GetString(sKey);
			long iValue;
			if (long.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue))
			{
				return iValue;
			}
			double fValue;
			if (double.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue))
			{
				return (long)fValue;
			}
			return 0;
		}
		#endregion
	}
}
