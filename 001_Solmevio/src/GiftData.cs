/*
 * Holds one gift or reward grant: its id, item type, reward name, quantity, silent flag and
 * sender. It exposes these through IRewardItem so a gift can be handled like any other reward. A
 * gift comes from a server-style Hashtable through FromHashtable, from local code through the
 * typed constructor, or from the debug fakes. ToHashtable writes the scalar fields back under the
 * same keys. The consumed flag lives only in memory: FromHashtable clears it, Consume sets it, and
 * ToHashtable does not write it.
 */
using Solmevio.Persistency;
using UnityEngine;

[System.Diagnostics.DebuggerDisplayAttribute("Type = {m_eItemType}, Name = {m_sRewardName} x{m_iQuantity} (id={m_iGiftId})")]
public class GiftData : IOktHashObject, IRewardItem {

    protected long m_iGiftId;
    protected ITEM_TYPE m_eItemType;
    protected string m_sRewardName;
    protected int m_iQuantity;
    /// <summary>
    /// Filled by SetSenderData, or by FromHashtable when sender_id is positive and a sender table
    /// is present; otherwise it stays null.
    /// </summary>
    protected PlayerData m_pSender;
    protected long m_iSenderId;
    protected bool m_bSilent;
    protected bool m_bConsumed;

    public GiftData() {
        m_bConsumed = false;
    }

    /// <summary>
    /// A null table leaves every field at its default, so consumed is false.
    /// </summary>
    public GiftData(System.Collections.Hashtable pHash) {
        FromHashtable(pHash);
    }

    public GiftData(ITEM_TYPE eType, string sRewardName, int iQuantity, bool bSilent = false) {
        // Locally made gifts take the current UTC tick count as their id. Their sender id is -2,
        // which is not positive, so they carry no sender unless SetSenderData supplies one.
        this.m_iGiftId = (long)System.DateTime.UtcNow.Ticks;
        this.m_iSenderId = -2;
        this.m_eItemType = eType;
        this.m_sRewardName = sRewardName;
        this.m_iQuantity = iQuantity;
        this.m_bSilent = bSilent;
        this.m_bConsumed = false;
    }

    public long GetGiftId() {
        return m_iGiftId;
    }

    public void SetSenderData(PlayerData pSender) {
        m_pSender = pSender;
    }

    public PlayerData GetSenderData() {
        return m_pSender;
    }

    public long GetSenderId() {
        return m_iSenderId;
    }

    public bool IsSilent() {
        return m_bSilent;
    }

    // Inherited from IRewardItem. 
    public ITEM_TYPE GetRewardType() {
        return m_eItemType;
    }

    public string GetRewardName() {
        return m_sRewardName;
    }

    public int GetRewardQuantity()
    {
        return m_iQuantity;
    }

    /// <summary>
    /// IOktHashObject implementations.
    /// </summary>
    /// <param name="pHash"></param>
    public void FromHashtable(System.Collections.Hashtable pHash) {
        if (pHash == null) return;
        // A missing key keeps its current value, so calling this on an existing gift updates only
        // the fields present. Values are parsed from their string form, and a non-numeric id,
        // quantity, silent or sender_id value throws from Parse.
        m_bConsumed = false;

        string sKey = "id";
        if (pHash.ContainsKey(sKey)) {
            m_iGiftId = long.Parse(pHash[sKey].ToString());
        }

        sKey = "item_type";
        if (pHash.ContainsKey(sKey)) {
            m_eItemType = UtilityScript.ConvertEnum<ITEM_TYPE>(pHash[sKey].ToString());
        }

        sKey = "item_name";
        if (pHash.ContainsKey(sKey)) {
            m_sRewardName = pHash[sKey].ToString();
        }

        sKey = "quantity";
        if (pHash.ContainsKey(sKey)) {
            m_iQuantity = int.Parse(pHash[sKey].ToString());
        }

        sKey = "silent";
        if (pHash.ContainsKey(sKey)) {
            // Only the value 1 means silent; 0 or any other integer clears the flag.
            m_bSilent = int.Parse(pHash[sKey].ToString()) == 1;
        }

        sKey = "sender_id";
        if (pHash.ContainsKey(sKey)) {
            m_iSenderId = long.Parse(pHash[sKey].ToString());
        }

        // The nested sender table is read only for a positive sender id, so this check must come
        // after the sender_id parse above.
        if (m_iSenderId > 0) {
            sKey = "sender";
            if (pHash.ContainsKey(sKey)) {
                Player pSender = new Player();
                pSender.FromHashtable((System.Collections.Hashtable)pHash[sKey]);
                m_pSender = new PlayerData(pSender);
            }
        }
    }

    /// <summary>
    /// Only the scalar fields are written; the sender object and the consumed flag are left out.
    /// </summary>
    public System.Collections.Hashtable ToHashtable() {
        System.Collections.Hashtable pHash = new System.Collections.Hashtable();
        pHash["id"] = m_iGiftId;
        pHash["item_type"] = m_eItemType.ToString();
        pHash["item_name"] = m_sRewardName;
        pHash["quantity"] = m_iQuantity;
        pHash["silent"] = m_bSilent ? 1 : 0;
        pHash["sender_id"] = m_iSenderId;
        return pHash;
    }

    // My own methods. 
    public void Consume() {
        m_bConsumed = true;
    }

    public bool IsConsumed() {
        return m_bConsumed;
    }
    
    //-- Debug
    public static GiftData[] _testCreateFake(int iAmount = 0) {
        // Random.Range with int bounds excludes the upper bound, so a non-positive request yields
        // 0 to 11 gifts and can return an empty array.
        if(iAmount <= 0) {
            iAmount = Random.Range(0, 12);
        }

        GiftData[] amGifts = new GiftData[iAmount];
        ITEM_TYPE[] amValues = new ITEM_TYPE[] {
            ITEM_TYPE.PowerUp,
            ITEM_TYPE.Energy,
            ITEM_TYPE.Coin
        };
        for(int i = 0; i < amGifts.Length; i++) {
            GiftData pNewGift = new GiftData();
            pNewGift._testSetFake(UtilityScript.GetRandomValue<ITEM_TYPE>(amValues));
            amGifts[i] = pNewGift;
        }
        return amGifts;
    }

    public void _testSetFake(ITEM_TYPE eItemType) {
        m_eItemType = eItemType;
        // Quantities also exclude the upper bound: power-ups get 1 to 9, energy 1 to 4, and coins
        // 500 to 4500 in steps of 500. Any other type keeps the previous name and quantity.
        if (eItemType == ITEM_TYPE.PowerUp) {
            m_sRewardName = UtilityScript.GetRandomValue<POWER_UP>(UtilityScript.GetEnumValues<POWER_UP>()).ToString();
            m_iQuantity = Random.Range(1, 10);
        } else if (eItemType == ITEM_TYPE.Energy) {
            m_sRewardName = "Energy";
            m_iQuantity = Random.Range(1, 5);
        } else if (eItemType == ITEM_TYPE.Coin) {
            m_sRewardName = "Coin";
            m_iQuantity = Random.Range(1, 10) * 500;
        }
    }
}
