/*
 * A store backend that reports itself as never available and only keeps an initialized flag that
 * callers can set. Its purchase validation callbacks do nothing.
 */
using UnityEngine;
using Solmevio.Store;


public class RenrenorAppleStore : OktBaseStore
{
	
    public const string STORE_TYPE_NAME = "AppleStore";

    /// <summary>
    /// Both constants carry the ValidationDataKey attribute and name the transaction identifier and
    /// quantity entries.
    /// </summary>
    [ValidationDataKey]
    public const string VALIDATION_DATA_KEY_TRANS_IDENTIFIER = "Store_TransactionIdentifier";
    [ValidationDataKey]
    public const string VALIDATION_DATA_KEY_TRANS_QUANTITY = "Store_TransactionQuantity";

    private bool m_bInitialized = false;
    
    /// <summary>
    /// This is false whether or not the store is initialized.
    /// </summary>
    public override bool IsAvailable { get { return false; } }
    public override bool IsInitialized { get { return m_bInitialized; } set { m_bInitialized = value; } }
    public override string StoreType { get { return STORE_TYPE_NAME; ; } }
    
    public override void OnPurchaseValidated(PurchaseValidationData dPurchaseData)
    {
    }

    public override void OnValidationFinished()
    {
    }
    
}
