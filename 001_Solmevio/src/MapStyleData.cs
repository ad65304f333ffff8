/*
 * Holds one map style read from an XML element: SetXmlNode fills the id, asset name, six colors
 * and a line JSON text, and the getters return them. The colors are read from attributes of the
 * Colors child through GetNodeValue. A missing id attribute, Colors child or Line child leaves
 * those fields as they were. The asset name is always set.
 */
using UnityEngine;
using System.Xml;

public class MapStyleData
{
	protected int 				m_iId;
	protected string 			m_sAssetName;
	
	protected Color				m_cMainLine;
	protected Color				m_cShadowLine;
	protected Color				m_cThemeIcon;
	protected Color				m_cMinigameThemeIcon;
	protected Color				m_cMissionComplete;
	protected Color				m_cMissionLocked;
	
	protected string			m_sJSon;
	
	public int	GetId()										{return m_iId;}
	public string GetAssetName() 							{return m_sAssetName;}
	
	public Color GetColorMainLine() 						{return m_cMainLine;}
	public Color GetColorShadowLine() 						{return m_cShadowLine;}
	public Color GetColorThemeIcon() 						{return m_cThemeIcon;}
	public Color GetColorMinigameThemeIcon() 				{return m_cMinigameThemeIcon;}
	public Color GetColorMissionComplete() 					{return m_cMissionComplete;}
	public Color GetColorMissionLocked() 					{return m_cMissionLocked;}
	public string GetLineJson()								{return m_sJSon;}

	
	public void SetXmlNode(XmlNode pNode)
	{
		if(pNode == null) return;
		
		XmlAttribute pAtt = pNode.Attributes["id"];
		if(pAtt != null)
		{
			// An id that fails to parse becomes -1. A missing id attribute leaves m_iId unchanged,
			// which is 0 on a fresh object.
			int iId = -1;
			if(int.TryParse(pAtt.InnerText, out iId))
			{
				m_iId = iId;
			}
			else
			{
				m_iId = -1;
			}
		}
		
		pAtt = pNode.Attributes["AssetName"];
		if(pAtt != null)
		{
			m_sAssetName  = pAtt.InnerText;
		}
		else
		{
			// Without AssetName the id text is used. For example, id "12" gives the asset name
			// "12", and an unparsable id gives "-1".
			m_sAssetName = m_iId.ToString();
		}
		
		XmlNode pColorNode = pNode.SelectSingleNode("Colors");
		if(pColorNode != null)
		{
			m_cMainLine 			= new OktColor(GetNodeValue(pColorNode, "MainLine"));;
			m_cShadowLine 			= new OktColor(GetNodeValue(pColorNode, "ShadowLine"));;
			m_cMissionComplete 		= new OktColor(GetNodeValue(pColorNode, "MissionComplete"));;
			m_cMissionLocked 		= new OktColor(GetNodeValue(pColorNode, "MissionLocked"));
		
			// ThemeIcon and MinigameThemeIcon are optional. Each falls back to the MainLine color
			// when its attribute is missing or empty.
			string sColor1 = GetNodeValue(pColorNode, "ThemeIcon");
			if(string.IsNullOrEmpty(sColor1))
			{
				m_cThemeIcon = m_cMainLine;
			}
			else
			{
				m_cThemeIcon	 		= new OktColor(sColor1);
			}
			
			string sColor2 = GetNodeValue(pColorNode, "MinigameThemeIcon");
			if(string.IsNullOrEmpty(sColor2))
			{
				m_cMinigameThemeIcon = m_cMainLine;
			}
			else
			{
				m_cMinigameThemeIcon	= new OktColor(sColor2);
			}
		}

		XmlNode pLineNode = pNode.SelectSingleNode("Line");
		if(pLineNode != null)
		{
			m_sJSon = pLineNode.InnerText;
		}
	}
	
	/// <summary>
	/// Returns the attribute's text, or sDefault when the attribute is missing; sDefault is null
	/// unless the caller passes one.
	/// </summary>
	protected string GetNodeValue(XmlNode pNode, string sKey, string sDefault = null)
	{
		XmlAttribute pAtt = pNode.Attributes[sKey];
		if(pAtt != null)
			return pAtt.InnerText;
		return sDefault;
	}
}
