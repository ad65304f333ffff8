/*
 * Reads a country's id, flag and lokaki attributes from an XML node and turns them into a
 * CountryData. SetXmlNode must run first; otherwise the getters return field defaults.
 */
using UnityEngine;
using System.Xml;

using Solmevio.Patterns;
using Solmevio.XML;

public class CountryMetaData : BaseXMLData
{
	protected int m_iId;
	protected string m_sFlag;
	protected int m_iLokaki;

	public CountryMetaData()
		: base()
	{ 
	}

	public override void SetXmlNode(XmlNode pNode)
	{
		base.SetXmlNode(pNode);

		if(pNode != null)
		{
			m_iId = GetIntAttribute("id");
			m_sFlag = GetStringAttribute("flag");
			m_iLokaki = GetIntAttribute("lokaki");
		}
	}

	public int GetId()
	{
		return m_iId;
	}
	
	public string GetFlag()
	{
		return m_sFlag;
	}

	public int GetLokaki()
	{
		return m_iLokaki;
	}

	public CountryData ToCountryData()
	{
		return new CountryData()
		{
			Id = GetId(),
			Flag = GetFlag(),
			NameLokakiId = GetLokaki()
		};
	}
}
