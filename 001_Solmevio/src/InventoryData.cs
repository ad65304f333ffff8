/*
 * Plain holder for one inventory entry: an id, a name and a type string fixed at construction, and
 * a quantity that callers read and overwrite through the Quantity property.
 */
using Solmevio.Persistency;
using UnityEngine;

public class InventoryData  {

    private long m_iId = 0;
    private string m_sType = null;
    private string m_sName = null;
    private int m_iQuantity = 0;

    public InventoryData(long iId, string sName, string sType, int iQuantity = 0)
    {
        m_iId       = iId;
        m_sName     = sName;
        m_sType     = sType;
        m_iQuantity = iQuantity;
    }

    public int Quantity
    {
        get { return m_iQuantity; }
        set { m_iQuantity = value; }
    }

    /// <summary>
    /// Returns the stored type string, and hides object.GetType for references typed as this class.
    /// </summary>
    public string GetType()
    {
        return m_sType;
    }

    public string GetName()
    {
        return m_sName;
    }

    public long GetId()
    {
        return m_iId;
    }


}
