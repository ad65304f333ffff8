using System.Collections.Generic;

namespace Solmevio.Persistency
{
	/// <summary>
	/// Stores models and runs queries on the databases they live in.
	/// </summary>
	public interface IOktDataManager
	{
		/// <summary>
		/// Opens the databases; a null config makes the manager load its own.
		/// </summary>
		bool Connect(Dictionary<string, string> dConfig);

		void Disconnect();

		bool IsConnected();

		/// <summary>
		/// Every row the query returns, each loaded into a new T. The values bind in order to the "?" of sCondition.
		/// </summary>
		List<T> Find<T>(string sCondition, params string[] vParameters) where T : IOktModel, new();

		/// <summary>
		/// The first row the query returns loaded into a new T, or null when there is none.
		/// </summary>
		T GetOne<T>(string sCondition, params string[] vParameters) where T : IOktModel, new();

		/// <summary>
		/// Adds the model as a new row and returns the row id the database gave it.
		/// </summary>
		long Insert(IOktModel pModel);

		/// <summary>
		/// Writes the model's values into the row its primary key names.
		/// </summary>
		bool Save(IOktModel pModel);

		/// <summary>
		/// Removes the row the model's primary key names.
		/// </summary>
		bool Delete(IOktModel pModel);

		/// <summary>
		/// Runs one statement and returns its first row by column name.
		/// </summary>
		Dictionary<string, string> ExecuteQuery(string sQuery, params string[] vParameters);
	}
}
