/*
 * Keeps the player's inventory in memory as item names mapped to InventoryData, and turns it back
 * into Inventory rows for saving. Rows are loaded at construction, changed by the item and
 * power-up methods, and rebuilt by ToInventoryList. Power-ups are items whose key is the POWER_UP
 * name.
 */
using Solmevio.Persistency;
using Solmevio.Utils;
using Solmevio.Patterns;

using System;
using System.Collections.Generic;
using UnityEngine;


public class InventoryManager {
    private long m_iPlayerId;  
    /// <summary>
    /// Keyed by item name, so each name has at most one entry.
    /// </summary>
    private Dictionary<string, InventoryData> m_lInventoryList;


    public InventoryManager(long iPlayerId, List<Inventory> lInventoryList)
    {
        m_iPlayerId         = iPlayerId;
        m_lInventoryList    = new Dictionary<string, InventoryData>(); 
        LoadInventory(lInventoryList);
    }

    /// <summary>
    /// Merges rows in. A name already present keeps its first entry, and the later row is only
    /// logged.
    /// </summary>
    public void LoadInventory(List<Inventory> lInventoryList)
    {
        foreach (Inventory mInventory in lInventoryList)
        {    
            if(!m_lInventoryList.ContainsKey(mInventory.item)){
                m_lInventoryList.Add(mInventory.item, new InventoryData(mInventory.id, mInventory.item, mInventory.item_type, mInventory.quantity)); 
            } else {
                Debug.LogWarning("Inventory have duplicated entries");
            }    
        }
    }

    public List<Inventory> ToInventoryList()
    {
        List<Inventory> lInventoryList = new List<Inventory>();

        foreach (KeyValuePair<string, InventoryData> pData in m_lInventoryList)
        {
            Inventory mInventory    = new Inventory();
            mInventory.player_id    = m_iPlayerId;
            mInventory.id           = pData.Value.GetId();
            mInventory.quantity     = pData.Value.Quantity;
            mInventory.item         = pData.Value.GetName();
            mInventory.item_type    = pData.Value.GetType();
            // sid is the player id followed by the item name, so 42 and "bomb" give "42bomb", the
            // same form UpdateLocalReferences writes.
            mInventory.sid          = m_iPlayerId + string.Empty + pData.Value.GetName();
            lInventoryList.Add(mInventory);   
        }

        return lInventoryList;
    }

	public int GetItem(string sItemID)
	{
        int iQuantity = 0;
        if (m_lInventoryList.ContainsKey(sItemID))
            iQuantity = m_lInventoryList[sItemID].Quantity;

        return iQuantity;
	}

	/// <summary>
	/// Throws when the item is absent; otherwise the quantity is clamped at 0, so having 3 and
	/// consuming 5 leaves 0.
	/// </summary>
	public void ConsumeItem(string sItemID, int iQuantity = 1)
	{
		if(!m_lInventoryList.ContainsKey(sItemID))
            throw new Exception("TRYING TO CONSUME A ITEM THAT PLAYER DONT HAVE");

        int iAvailableQuantity = GetItem(sItemID);
		m_lInventoryList[sItemID].Quantity = Mathf.Max(0, (iAvailableQuantity - iQuantity));
	}
	
	/// <summary>
	/// A new item starts with id 0 and the given type. For an existing item, eType is ignored and
	/// iQuantity is added.
	/// </summary>
	public void AddItem(string sItemID, ITEM_TYPE eType, int iQuantity)
	{
        if (!m_lInventoryList.ContainsKey(sItemID)) {
            m_lInventoryList.Add(sItemID, new InventoryData(0, sItemID, eType.ToString(), iQuantity));
        } else {
            m_lInventoryList[sItemID].Quantity += iQuantity;
        }
	}

    /// <summary>
    /// Like AddItem, except that an existing quantity is replaced rather than added to.
    /// </summary>
    public void SetItem(string sItemID, ITEM_TYPE eType, int iQuantity)
    {
        if (!m_lInventoryList.ContainsKey(sItemID))
        {
            m_lInventoryList.Add(sItemID, new InventoryData(0, sItemID, eType.ToString(), iQuantity));
        } else {
            m_lInventoryList[sItemID].Quantity = iQuantity;
        }
		
    }
	

    public int GetPowerupAvailable(POWER_UP ePowerUp)
    {
        int iAvailableQuantity = GetItem(ePowerUp.ToString());
		
        return iAvailableQuantity;
    }

    public void ConsumePowerup(POWER_UP ePowerUp, int iQuantity = 1)
    {
        ConsumeItem(ePowerUp.ToString(), iQuantity);
    }
    public void ConsumePowerup(string sPowerUp, int iQuantity = 1)
    {
        // Unlike AddPowerup(string), there is no Enum.IsDefined check; the name goes straight to
        // ConvertEnum.
        POWER_UP ePowerUp = UtilityScript.ConvertEnum<POWER_UP>(sPowerUp);
        ConsumeItem(ePowerUp.ToString(), iQuantity);
    }

    public void AddPowerup(POWER_UP ePowerUp, int iQuantity)
    {
        AddItem(ePowerUp.ToString(), ITEM_TYPE.PowerUp, iQuantity);
    }

    public void AddPowerup(string sPowerUp, int iQuantity)
    {
        // Enum.IsDefined matches names exactly, so an unknown or differently cased name is ignored
        // without error.
        if( Enum.IsDefined(typeof(POWER_UP), sPowerUp))
        {
            POWER_UP ePowerUp = UtilityScript.ConvertEnum<POWER_UP>(sPowerUp);
            AddPowerup(ePowerUp, iQuantity);
        }
    }

    public void SetPowerup(POWER_UP ePowerUp, int iQuantity)
    {
        SetItem(ePowerUp.ToString(), ITEM_TYPE.PowerUp, iQuantity);
    }

    public void SetPowerup(string sPowerUp, int iQuantity)
    {
        POWER_UP ePowerUp = UtilityScript.ConvertEnum<POWER_UP>(sPowerUp);
        SetPowerup(ePowerUp, iQuantity);
    }
}
