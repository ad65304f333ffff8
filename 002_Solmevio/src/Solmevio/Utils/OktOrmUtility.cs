using System.Collections;
using System.Collections.Generic;
using Solmevio.Persistency;

namespace Solmevio.Utils
{
	/// <summary>
	/// Builds the insert, update and delete statements of a model. Every value goes in as a "?"
	/// parameter; pBinding holds the values in the order of the "?" in sQuery. sQuery is empty when
	/// there is nothing to write.
	/// </summary>
	public static class OktOrmUtility
	{
		#region Builders
		/// <summary>
		/// insert into table (a, b) values (?, ?), with the fields of vFields that hold a value.
		/// </summary>
		public static void BuildInsertQuery(IOktModel pModel, string[] vFields, out string sQuery, out ArrayList pBinding)
		{
			Dictionary<string, string> vData = pModel.ToDictonary();
			List<string> vColumns = new List<string>();
			List<string> vMarks = new List<string>();
			pBinding = new ArrayList();
			foreach (string sField in vFields)
			{
				string sValue;
				if (vData.TryGetValue(sField, out sValue) && sValue != null)
				{
					vColumns.Add(sField);
					vMarks.Add("?");
					pBinding.Add(sValue);
				}
			}
			sQuery = (vColumns.Count == 0) ? string.Empty :
				"insert into " + pModel.GetTableName() + " (" + string.Join(", ", vColumns) + ") values (" + string.Join(", ", vMarks) + ")";
		}

		/// <summary>
		/// update table set a=?, b=NULL where key=?, with the fields of vFields that are set (other
		/// than the primary key); the key's value binds last. Empty when the key has no value.
		/// </summary>
		public static void BuildUpdateQuery(IOktModel pModel, string[] vFields, out string sQuery, out ArrayList pBinding)
		{
			Dictionary<string, string> vData = pModel.ToDictonary();
			string sKey = pModel.GetPrimaryKey();
			string sKeyValue;
			List<string> vSets = new List<string>();
			pBinding = new ArrayList();
			sQuery = string.Empty;
			if (vData.TryGetValue(sKey, out sKeyValue) == false || string.IsNullOrEmpty(sKeyValue))
			{
				return;
			}
			foreach (string sField in vFields)
			{
				string sValue;
				if (sField != sKey && vData.TryGetValue(sField, out sValue))
				{
					if (sValue == null)
					{
						vSets.Add(sField + "=NULL");
					}
					else
					{
						vSets.Add(sField + "=?");
						pBinding.Add(sValue);
					}
				}
			}
			if (vSets.Count > 0)
			{
				pBinding.Add(sKeyValue);
				sQuery = "update " + pModel.GetTableName() + " set " + string.Join(", ", vSets) + " where " + sKey + "=?";
			}
		}

		/// <summary>
		/// delete from table where key=?; the row is named by the primary key alone. Empty when the
		/// key has no value.
		/// </summary>
		public static void BuildDeleteQuery(IOktModel pModel, string[] vFields, out string sQuery, out ArrayList pBinding)
		{
			string sKey = pModel.GetPrimaryKey();
			string sKeyValue;
			pBinding = new ArrayList();
			sQuery = string.Empty;
			if (pModel.ToDictonary().TryGetValue(sKey, out sKeyValue) && string.IsNullOrEmpty(sKeyValue) == false)
			{
				pBinding.Add(sKeyValue);
				sQuery = "delete from " + pModel.GetTableName() + " where " + sKey + "=?";
			}
		}
		#endregion
	}
}
