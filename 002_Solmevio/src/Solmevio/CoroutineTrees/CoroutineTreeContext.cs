using System.Collections.Generic;
using System.Reflection;

namespace Solmevio.CoroutineTrees
{
	/// <summary>
	/// The keyed values the nodes of a tree run pass on to each other. A key of the form
	/// "NodeName:Member" is a parameter of the node of that name: the node's field or property
	/// Member takes the value when the node starts.
	/// </summary>
	public class CoroutineTreeContext
	{
		#region Fields
		protected Dictionary<string, object> m_vValues;
		#endregion

		#region Constructors
		public CoroutineTreeContext()
		{
			m_vValues = new Dictionary<string, object>();
		}

		/// <summary>
		/// Starts with a copy of vValues (may be null).
		/// </summary>
		public CoroutineTreeContext(Dictionary<string, object> vValues)
		{
			m_vValues = (vValues == null) ? new Dictionary<string, object>() : new Dictionary<string, object>(vValues);
		}
		#endregion

		#region Values
		public object this[string sKey]
		{
			get { return m_vValues[sKey]; }
			set { m_vValues[sKey] = value; }
		}

		public bool ContainsKey(string sKey)
		{
			return m_vValues.ContainsKey(sKey);
		}

		/// <summary>
		/// The value as T, or default(T) when the key is missing.
		/// </summary>
		public T GetValue<T>(string sKey)
		{
			object pValue;
			if (m_vValues.TryGetValue(sKey, out pValue))
			{
				return (T)pValue;
			}
			return default(T);
		}

		/// <summary>
		/// Sets the "NodeName:Member" parameters of pNode on its fields or properties.
		/// </summary>
		public void ApplyParameters(BaseCoroutineNode pNode)
		{
			string sPrefix = pNode.Name + ":";
			BindingFlags eFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			foreach (KeyValuePair<string, object> pEntry in m_vValues)
			{
				if (pEntry.Key.StartsWith(sPrefix))
				{
					string sMember = pEntry.Key.Substring(sPrefix.Length);
					FieldInfo pField = pNode.GetType().GetField(sMember, eFlags);
					if (pField != null)
					{
						pField.SetValue(pNode, pEntry.Value);
					}
					else
					{
						PropertyInfo pProperty = pNode.GetType().GetProperty(sMember, eFlags);
						if (pProperty != null)
						{
							pProperty.SetValue(pNode, pEntry.Value, null);
						}
					}
				}
			}
		}
		#endregion
	}
}
