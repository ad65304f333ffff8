using System.Collections.Generic;
using Solmevio.Crypto;

namespace Solmevio.Persistency
{
	/// <summary>
	/// One row of a table: its column values by name, the columns it maps and the table it lives in.
	/// </summary>
	public interface IOktModel
	{
		/// <summary>
		/// The mapped columns; without the primary key when bWithPrimaryKey is false.
		/// </summary>
		string[] GetFields(bool bWithPrimaryKey);

		string GetTableName();

		string GetPrimaryKey();

		/// <summary>
		/// Takes the values of the mapped columns found in dData.
		/// </summary>
		void Load(Dictionary<string, string> dData);

		/// <summary>
		/// A copy of the values that are set, by column name.
		/// </summary>
		Dictionary<string, string> ToDictonary();

		void PrepareforInsert();

		void PrepareforSave();

		void SetDataManager(IOktDataManager pDataManager);

		void SetEncryptionProvider(IEncryption pEncryptionProvider);
	}
}
