/*
 * Describes one shop item, filled either through the full constructor or by SetAttributes from the
 * attributes of an XML element. Most values sit in anti-cheat Obscured types, and the getters cast
 * them back to plain types. SetAttributes first restores defaults with Clear, then overrides each
 * attribute that is present. Finally it takes the price from the store product of the same name,
 * falling back to the XML price. CompareTo orders items by their order value.
 */
using System;
using System.Xml;
using CodeStage.AntiCheat.ObscuredTypes;
using Solmevio;
using UnityEngine;

[System.Diagnostics.DebuggerDisplay("ItemType = {m_eItemType}")]
public class ShopItemData : IComparable<ShopItemData> {
    #region VARIABLEs
    // DADOS XML
    private ObscuredInt m_iID;
    private ObscuredInt m_iOrder;
    private ObscuredInt m_iQuantity;
    private ObscuredString m_sName;
    private ObscuredString m_sOfferProductName;
    private ObscuredString m_sCarrierName;
    private ObscuredString m_sCarrierOfferName;
    private ObscuredBool m_bDiscountEnabled;
    private ObscuredString m_sData;
    private ObscuredFloat m_fPrice;
    /// <summary>
    /// Kept as a plain int, unlike the XML values above; it is -1 when no lokaki attribute is
    /// given.
    /// </summary>
    private int m_iLokakiId;

    private ITEM_TYPE m_eType;
    private SHOP_ITEM_CLASS m_eClass;
    private SHOP_ITEM_CURRENCY m_eCurrency;
    /// <summary>
    /// Display price. It comes from the store's formatted price, the XML fallback, a value passed
    /// to SetFormatedPrice, or the placeholder set by Clear.
    /// </summary>
    private string m_sFormatedPrice;
    private string[] m_vViewData;

    #endregion

    #region METODOS

    /// <summary>
    /// This constructor sets no price, carrier names, lokaki id or view data, so those keep their
    /// field defaults.
    /// </summary>
    public ShopItemData(int iId, int iOrder, int iQuantity, string sName, string sOfferProductName, bool bDiscountEnabled, string sData, SHOP_ITEM_CLASS eClass, SHOP_ITEM_CURRENCY eCurrency, ITEM_TYPE eType) {
        this.m_iID = iId;
        this.m_iOrder = iOrder;
        this.m_iQuantity = iQuantity;
        this.m_sName = sName;
        this.m_sOfferProductName = sOfferProductName;
        this.m_bDiscountEnabled = bDiscountEnabled;
        this.m_sData = sData;

        this.m_eClass = eClass;
        this.m_eCurrency = eCurrency;
        this.m_eType = eType;
    }

    public ShopItemData() {
        Clear();
    }

    public void SetFormatedPrice(string sFormatedPrice) {
        m_sFormatedPrice = sFormatedPrice;
    }

    public string GetFormatedPrice() {
        return m_sFormatedPrice;
    }

    public int GetId() {
        return (int)m_iID;
    }

    public int GetOrder() {
        return (int)m_iOrder;
    }

    public int GetQuantity() {
        return (int)m_iQuantity;
    }

    public int GetLokaki() {
        return m_iLokakiId;
    }

    public float GetPrice() {
        return (float)m_fPrice;
    }

    public string GetProductName() {
        return GetName();
    }

    public string GetName() {
        return (string)m_sName;
    }

    public string GetOfferProductName() {
        return (string)m_sOfferProductName;
    }

    public string GetCarrierName() {
        return (string)m_sCarrierName;
    }

    public string GetCarrierOfferName() {
        return (string)m_sCarrierOfferName;
    }

    public string GetData() {
        return (string)m_sData;
    }

    public SHOP_ITEM_CLASS GetItemClass() {
        return this.m_eClass;
    }

    public SHOP_ITEM_CURRENCY GetItemCurrency() {
        return this.m_eCurrency;
    }

    public ITEM_TYPE GetItemType() {
        return this.m_eType;
    }

    public string[] GetViewDatas() {
        return m_vViewData;
    }

    public string GetViewData(int iIndex) {
        // An index outside the array, or no view data at all, gives an empty string rather than an
        // exception.
        if ((m_vViewData == null) || (iIndex < 0) || (iIndex >= m_vViewData.Length)) return string.Empty;
        return m_vViewData[iIndex];
    }

    public void SetAttributes(XmlAttributeCollection attributes) {
        // Clear resets id, order, names, discount, data, lokaki id, formatted price and the three
        // enums. It does not reset quantity, price, carrier names or view data.
        Clear();

        XmlAttribute pIdAttribute = attributes["id"];
        if (pIdAttribute != null) {
            // int.Parse and Enum.Parse throw on text they cannot read, so any attribute after a
            // failing one is not applied.
            m_iID = int.Parse(pIdAttribute.InnerText);
        }
        pIdAttribute = attributes["order"];
        if (pIdAttribute != null) {
            m_iOrder = int.Parse(pIdAttribute.InnerText);
        }
        pIdAttribute = attributes["item_type"];
        if (pIdAttribute != null) {
            m_eType = (ITEM_TYPE)Enum.Parse(typeof(ITEM_TYPE), pIdAttribute.InnerText);
        }
        pIdAttribute = attributes["item_class"];
        if (pIdAttribute != null) {
            m_eClass = (SHOP_ITEM_CLASS)Enum.Parse(typeof(SHOP_ITEM_CLASS), pIdAttribute.InnerText);
        }
        pIdAttribute = attributes["quantity"];
        if (pIdAttribute != null) {
            m_iQuantity = int.Parse(pIdAttribute.InnerText);
        }
        pIdAttribute = attributes["currency"];
        if (pIdAttribute != null) {
            m_eCurrency = (SHOP_ITEM_CURRENCY)Enum.Parse(typeof(SHOP_ITEM_CURRENCY), pIdAttribute.InnerText);
        }
        pIdAttribute = attributes["product_name"];
        if (pIdAttribute != null) {
            // The text is split at ';'. The first part is the product name used for the store
            // lookup, and the second, when present and not empty, is the carrier name. "a;b" gives
            // a and b, while "a" gives a for both.
            string[] sData = pIdAttribute.InnerText.Split(';');
            if (sData != null) {
                m_sName = sData[0];

                if ((sData.Length > 1) && !string.IsNullOrEmpty(sData[1])) {
                    this.m_sCarrierName = sData[1];
                } else {
                    this.m_sCarrierName = m_sName;
                }
            } else {
                m_sName = pIdAttribute.InnerText;
            }
        }
        pIdAttribute = attributes["offer_product_name"];
        if (pIdAttribute != null) {
            string[] sData = pIdAttribute.InnerText.Split(';');
            if (sData != null) {
                m_sOfferProductName = sData[0];
                // Unlike the carrier name, the carrier offer name is set only when a non-empty
                // second part is present.
                if ((sData.Length > 1) && !string.IsNullOrEmpty(sData[1])) {
                    m_sCarrierOfferName = sData[1];
                }
            } else {
                m_sOfferProductName = pIdAttribute.InnerText;
            }
        }
        pIdAttribute = attributes["discount_enabled"];
        if (pIdAttribute != null) {
            // true.ToString() is "True", so only "True" or "1" enable the discount; "true" or any
            // other text leaves it false.
            if ((pIdAttribute.InnerText == true.ToString()) || (pIdAttribute.InnerText == "1")) {
                this.m_bDiscountEnabled = true;
            }
        }
        pIdAttribute = attributes["data"];
        if (pIdAttribute != null) {
            m_sData = pIdAttribute.InnerText;
        }

        // A store product found under m_sName overrides any XML price. Otherwise the "price"
        // attribute is parsed with the current culture and shown with an "R$" prefix.
        var pProduct = OktDirect.Store.GetProductByName(m_sName);
        if (pProduct != null) {
            this.m_fPrice = pProduct.Price.ToFloat();
            this.m_sFormatedPrice = pProduct.FormattedPrice;
            
            Debug.Log("Price Found [" + m_sFormatedPrice + "]");
        } else {
            pIdAttribute = attributes["price"];
            if ((pIdAttribute != null) && !string.IsNullOrEmpty(pIdAttribute.InnerText)) {
                this.m_fPrice = float.Parse(pIdAttribute.InnerText);
                this.m_sFormatedPrice = "R$" + m_fPrice.ToString();
                Debug.Log("Price not Found [" + m_sFormatedPrice + "]");
            }
        }
                
        pIdAttribute = attributes["lokaki"];
        if ((pIdAttribute != null) && !string.IsNullOrEmpty(pIdAttribute.InnerText)) {
            this.m_iLokakiId = int.Parse(pIdAttribute.InnerText);
        }

        pIdAttribute = attributes["view_data"];
        if (pIdAttribute != null) {
            string sData = pIdAttribute.Value;
            // Empty view data returns early, which skips nothing because this is the last step.
            // Values are split at commas and trimmed, so "a, b" becomes "a" and "b".
            if (string.IsNullOrEmpty(sData)) return;

            m_vViewData = sData.Split(',');
            for (int i = 0; i < m_vViewData.Length; i++) {
                m_vViewData[i] = m_vViewData[i].Trim();
            }
        }

    }

    private void Clear() {
        this.m_iID = -1;
        this.m_iOrder = -1;
        this.m_sName = String.Empty;
        this.m_sOfferProductName = string.Empty;
        this.m_bDiscountEnabled = false;
        this.m_sData = String.Empty;

        this.m_iLokakiId = -1;
        this.m_sFormatedPrice = "U$000,00";

        this.m_eClass = SHOP_ITEM_CLASS.POWER_UP;
        this.m_eCurrency = SHOP_ITEM_CURRENCY.IAP;
        this.m_eType = ITEM_TYPE.Energy;
    }

    public int CompareTo(ShopItemData other) {
        // Sorts by order ascending, e.g. order 2 comes before order 5; equal orders compare as 0.
        if (m_iOrder < other.m_iOrder) return -1;
        else if (m_iOrder == other.m_iOrder) return 0;
        else return 1;
    }
    #endregion
}
