/*
 * Loads one minigame's settings from an XML node: its name attribute, score thresholds, distance,
 * several integer values and an icon name. Score ranges are read by position, with bronze, silver
 * and gold at indexes 0, 1 and 2.
 */
using Solmevio.XML;
using UnityEngine;

[System.Diagnostics.DebuggerDisplayAttribute("{DebuggerDisplay}")]
public class MinigameData : BaseXMLData
{
	protected string m_sName;
	protected float[] m_vScoreRanges;
	protected float m_fDistance;
	protected int m_iLokakiName;
	protected int[] m_vLokakiTip;
	protected int[] m_vLokakiScores;
	protected int m_iLokakiResult;
	protected string m_sIconName;

	public MinigameData()
	{
	}

	public override void SetXmlNode(System.Xml.XmlNode pNode)
	{
		base.SetXmlNode(pNode);
		// A null node still goes to the base class but leaves all of these fields unset.
		if (pNode != null)
		{
			m_sName = GetStringAttribute("name");
			m_vScoreRanges = GetFloatArray("ScoreRanges");
			m_fDistance = GetFloat("Distance");
			m_iLokakiName = GetInt("LokakiName");
			m_vLokakiTip = GetIntArray("LokakiTip");
			m_vLokakiScores = GetIntArray("LokakiScore");
			m_iLokakiResult = GetInt("LokakiResult");
			m_sIconName= GetString("IconName");
		}
	}

	public string GetName()
	{
		return m_sName;
	}

	public float[] GetScoreRanges()
	{
		return m_vScoreRanges;
	}

	public float GetDistance()
	{
		return m_fDistance;
	}

	public int GetLokakiName()
	{
		return m_iLokakiName;
	}

	public int[] GetLokakiTips()
	{
		return m_vLokakiTip;
	}

	public int[] GetLokakiScores()
	{
		return m_vLokakiScores;
	}

	public int GetLokakiResult()
	{
		return m_iLokakiResult;
	}

	public string GetIconName()
	{
		return m_sIconName;
	}

	public float GetScoreRange(int iIndex)
	{
		float fRange = 0;

		// A missing array or an out-of-range index gives 0 instead of throwing. For example,
		// ranges {10, 20} make GetScoreRangeGold return 0.
		if (m_vScoreRanges == null || iIndex < 0 || iIndex >= m_vScoreRanges.Length)
		{

		}
		else
		{
			fRange = m_vScoreRanges[iIndex];
		}

		return fRange;
	}

	public float GetScoreRangeGold()
	{
		return GetScoreRange(2);
	}

	public float GetScoreRangeSilver()
	{
		return GetScoreRange(1);
	}

	public float GetScoreRangeBronze()
	{
		return GetScoreRange(0);
	}

	public string DebuggerDisplay
	{
		get
		{
			return string.Format(	"name = \"{0}\"", m_sName);
		}
	}
}
