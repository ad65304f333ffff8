/*
 * Holds a quality level and the screen size ranges it applies to. These are loaded from a JSON
 * array laid out as quality, then two X range values, then two Y range values. IsMatchScreen asks
 * OfferRequisitesDataClass.IsInRange whether width and height each fall in their range, using the
 * current screen size by default.
 */
using Solmevio.JSON;

using UnityEngine;
using System.Diagnostics;

[DebuggerDisplay("Quality = {m_iQuality}, {_debugDisplay}")]
public class ResolutionData : JsonObjectData
{
    // Variables
    protected int m_iQuality;
    protected int[] m_vRangeX;
    protected int[] m_vRangeY;

    public ResolutionData() { }

    public override void FromJsonObject(JsonObjectHelper pData)
    {
        if (pData.IsInitialized())
        {
            var pArray = pData.ToArray();
            if (pArray != null)
            {
                // The range arrays exist only after a JSON array was read. Any range value missing
                // from it is set to -1; for example, [2, 640, 1280] leaves both Y values at -1.
                m_vRangeX = new int[2];
                m_vRangeY = new int[2];

                if (pArray.Count > 0)
                {
                    // Quality keeps its previous value when the array is empty.
                    m_iQuality = int.Parse(pArray[0].ToString());
                }
                if (pArray.Count > 1)
                {
                    m_vRangeX[0] = int.Parse(pArray[1].ToString());
                }
                else m_vRangeX[0] = -1;
                if (pArray.Count > 2)
                {
                    m_vRangeX[1] = int.Parse(pArray[2].ToString());
                }
                else m_vRangeX[1] = -1;
                if (pArray.Count > 3)
                {
                    m_vRangeY[0] = int.Parse(pArray[3].ToString());
                }
                else m_vRangeY[0] = -1;
                if (pArray.Count > 4)
                {
                    m_vRangeY[1] = int.Parse(pArray[4].ToString());
                }
                else m_vRangeY[1] = -1;
            }
        }
    }

    public int GetQuality() { return m_iQuality; }
    public bool IsMatchScreen(int x, int y)
    {
        if (OfferRequisitesDataClass.IsInRange(m_vRangeX, x) &&
            OfferRequisitesDataClass.IsInRange(m_vRangeY, y))
        {
            return true;
        }
        return false;
    }
    public bool IsMatchScreen() { return IsMatchScreen(Screen.width, Screen.height); }

    #region DebugDisplay
    string _debugDisplay {
        get {
            return string.Format("RangeX = {0}-{1}, RangeY = {2}-{3}", m_vRangeX[0], m_vRangeX[1], m_vRangeY[0], m_vRangeY[1]);
        }
    }
    #endregion
}
