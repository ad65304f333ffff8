using System;
using System.Globalization;
using System.Xml;

namespace Solmevio.XML
{
	/// <summary>
	/// Base of the data objects read from one XML element: values of its child elements
	/// (<c>&lt;Distance&gt;100&lt;/Distance&gt;</c>) and of its attributes, each with a default when
	/// absent or not a number. Arrays are comma-separated (<c>10,20,30</c>).
	/// </summary>
	public class BaseXMLData
	{
		#region Fields
		/// <summary>
		/// The element the values are read from.
		/// </summary>
		protected XmlNode m_pNode;
		#endregion

		public BaseXMLData()
		{
		}

		#region Methods
		public virtual void SetXmlNode(XmlNode pNode)
		{
			m_pNode = pNode;
		}

		/// <summary>
		/// The text of the first child element named sName.
		/// </summary>
		public string GetString(string sName, string sDefault = null)
		{
			XmlElement pElement = m_pNode != null ? m_pNode[sName] : null;
			return pElement != null ? pElement.InnerText : sDefault;
		}

		public int GetInt(string sName, int iDefault = 0)
		{
			return ToInt(GetString(sName), iDefault);
		}

		public float GetFloat(string sName, float fDefault = 0f)
		{
			return ToFloat(GetString(sName), fDefault);
		}

		/// <summary>
		/// The comma-separated ints of a child element; empty when absent. An item that is not a
		/// number reads as 0.
		/// </summary>
		public int[] GetIntArray(string sName)
		{
			string[] vItems = Split(GetString(sName));
			return Array.ConvertAll(vItems, s => ToInt(s, 0));
		}

		/// <summary>
		/// The comma-separated floats of a child element; empty when absent.
		/// </summary>
		public float[] GetFloatArray(string sName)
		{
			string[] vItems = Split(GetString(sName));
			return Array.ConvertAll(vItems, s => ToFloat(s, 0f));
		}

		public string GetStringAttribute(string sName, string sDefault = null)
		{
			XmlAttribute pAttribute = m_pNode != null && m_pNode.Attributes != null ? m_pNode.Attributes[sName] : null;
			return pAttribute != null ? pAttribute.Value : sDefault;
		}

		public int GetIntAttribute(string sName, int iDefault = 0)
		{
			return ToInt(GetStringAttribute(sName), iDefault);
		}
		#endregion

		#region Helpers
		private static string[] Split(string sValue)
		{
			return string.IsNullOrWhiteSpace(sValue) ? new string[0] : sValue.Split(',');
		}

		private static int ToInt(string sValue, int iDefault)
		{
			int iValue;
			return int.TryParse(sValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out iValue) ? iValue : iDefault;
		}

		private static float ToFloat(string sValue, float fDefault)
		{
			float fValue;
			return float.TryParse(sValue, NumberStyles.Float, CultureInfo.InvariantCulture, out fValue) ? fValue : fDefault;
		}
		#endregion
	}
}
