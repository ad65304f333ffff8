/*
 * A store backend built on OktBaseStore that sells through MpUtils payment calls.
 * RequestProductData starts a price fetch for each product and runs a SetPrice coroutine for it.
 * That coroutine polls for the fetched price, asks whether the operator is supported, and records
 * the outcome in that product's Availability slot. CheckAvailability polls all the slots and then
 * reports the result of the request. PurchaseProduct sends a PaymentRequest and marks a payment as
 * started. Update and OnApplicationPause pull broadcast message ids, and ProcessMessage turns the
 * matching response into success, failure or cancel, keeping the user id and amount for
 * SavePurchaseValidationData.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Text.RegularExpressions;
using Solmevio.Store;
using mp;
using Solmevio.Utils;
using Solmevio.Localization;

public class RenrenorFortumoStore : OktBaseStore
{
	/// <summary>
	/// RequestProductData sets each slot to Waiting, and SetPrice later moves it to Available or
	/// NotAvailable.
	/// </summary>
	private enum Availability
 	{
 		None,
 		Available,
 		NotAvailable,
 		Waiting
 	}
 	
    public const string STORE_TYPE_NAME = "FortumoStore";
    /// <summary>
    /// This is the polling interval for both coroutines, so their try limits give waits of at least
    /// about 10 s and 5 s.
    /// </summary>
    private const float TIME_BETWEEN_SET_PRICES = 0.01f;

    private const string PAYMENT_NOT_SENT   = "Payment not sent.";
    private const string PAYMENT_FAILD      =  "Payment failed.";
    private const string PAYMENT_BILLED     = "Payment billed.";

    public const string FORTUMO_VALIDATION_KEY_USER_ID  = "UserId";
    public const string FORTUMO_VALIDATION_KEY_AMOUNT   = "Amount";

    public const string PROD_EXTRA_DATA_KEY_IN_APP_SECRET   = "InAppSecret";
    public const string PROD_EXTRA_DATA_KEY_LOKAKI_ID       = "LokakiId";

    /// <summary>
    /// The slots follow the order of the identifiers given to RequestProductData, and every request
    /// replaces the array.
    /// </summary>
    private Availability[] m_RequestProductRequest;
    
    public override bool IsAvailable { get { return IsInitialized; } }
    
    /// <summary>
    /// A resume while this is set and no message is waiting counts as a cancelled purchase.
    /// </summary>
    private bool m_bPaymentStarted = false;

    protected bool m_bFortumoInitialized;
    public override bool IsInitialized { get { return m_bFortumoInitialized; } set { m_bFortumoInitialized = value; } }
    public override string StoreType { get { return STORE_TYPE_NAME; } }
    
    protected bool m_bIsOperatorSupported = false;

    /// <summary>
    /// Both values come from the last Billed response and are added to the validation data.
    /// </summary>
    protected string m_sValidationDataUserId;
    protected int m_iValidationDataAmount = 0;

    public override void OnPurchaseValidated(PurchaseValidationData dPurchaseData)
    {
    }

    public override void OnValidationFinished()
    {
    }

    /// <summary>
    /// The base data gets the user id and amount, the amount stored as text such as "1".
    /// </summary>
    public override PurchaseValidationData SavePurchaseValidationData(string sProductIdentifier, string sTransactionReceipt)
    {
        PurchaseValidationData dPurchaseData = base.SavePurchaseValidationData(sProductIdentifier, sTransactionReceipt);
        dPurchaseData.Add(FORTUMO_VALIDATION_KEY_USER_ID, m_sValidationDataUserId);
        dPurchaseData.Add(FORTUMO_VALIDATION_KEY_AMOUNT, m_iValidationDataAmount.ToString());
        return dPurchaseData;
    }

    protected override void RequestProductData(string[] sProductsIdentifiers)
    {
        base.RequestProductData(sProductsIdentifiers);

        m_RequestProductRequest = new Availability[sProductsIdentifiers.Length];
		
        for(int i = 0; i < sProductsIdentifiers.Length; i++)
        {
			// The index goes to SetPrice so its operator callback writes only this product's slot.
			int iIdx = i;
			
			string sProduct = sProductsIdentifiers[iIdx];
			
			m_RequestProductRequest[iIdx] = Availability.Waiting;
			
			OktStoreProduct pProd = GetProductByIdentifier(sProduct);

			// Fetch prices async
			MpUtils.FetchPaymentData(pProd.ProductIdentifier, pProd[PROD_EXTRA_DATA_KEY_IN_APP_SECRET].ToString());
			Scheduler.Execute(SetPrice(pProd, iIdx));
        }

        // Product data is reported only after the slots settle or the tries run out.
        StartCoroutine(CheckAvailability());
    }
    
    private IEnumerator CheckAvailability()
    {
    	// The loop runs at most 999 passes, because the counter is decremented before it is
    	// tested.
    	int numOfTries = 1000;
    	bool bHasSupportedServices = false;
    	
    	WaitForSeconds dWaitForNextTry = new WaitForSeconds(TIME_BETWEEN_SET_PRICES);
    	
		while (--numOfTries > 0)
		{
			if (m_RequestProductRequest != null)
			{
		    	// The flag is reset on every pass, so only the last pass decides the result.
		    	bHasSupportedServices = false;
		    	
		    	bool bQuit = true;
		    	// The loop ends once no slot is Waiting, and any slot other than NotAvailable
		    	// counts as supported.
		    	for(int i = 0; i < m_RequestProductRequest.Length; i++)
        		{
        			if (m_RequestProductRequest[i] == Availability.Waiting)
        			{
        				bQuit = false;
        			}
        			else if (m_RequestProductRequest[i] != Availability.NotAvailable)
        			{
        				bHasSupportedServices = true;
        			}
        		}
        	
        		if (bQuit)
        		{
        			break;
        		}
        	}
        	else
        	{
        		break;
        	}
        	
			yield return dWaitForNextTry;
		}
        
        string sDebug = string.Empty;
        for(int i = 0; i < m_RequestProductRequest.Length; i++)
        {
        	sDebug += i + ". st[" + m_RequestProductRequest[i] + "]  ";
        }
        
        // Success is reported when at least one slot is supported, even if others timed out while
        // still Waiting.
        if(bHasSupportedServices)
       	{
       		OnFinishRequestProductData(false, "Success");
       	}
       	else
       	{
       		OnFinishRequestProductData(true, "Has some unsupported services");
       	}
    }
    
    private IEnumerator SetPrice(OktStoreProduct pProd, int iIdx)
    {
		WaitForSeconds dWaitForNextTry = new WaitForSeconds(TIME_BETWEEN_SET_PRICES);

		string[] sPrices = null;
		// The do-while reads the price up to 500 times with 499 waits between reads.
		int numOfTries = 500;
		do
		{
			sPrices = MpUtils.GetFetchedPriceData(pProd.ProductIdentifier, pProd[PROD_EXTRA_DATA_KEY_IN_APP_SECRET].ToString());
			if (sPrices != null && sPrices.Length > 0)
			{
				break;
			}
		
			yield return dWaitForNextTry;
		}
		while (--numOfTries > 0);

		// If no price ever arrives, the slot stays Waiting and CheckAvailability runs until its
		// own limit.
		if (sPrices != null && sPrices.Length > 0)
		{
			MpUtils.IsSupportedOperator(pProd.ProductIdentifier, pProd[PROD_EXTRA_DATA_KEY_IN_APP_SECRET].ToString(), (bool bSupported) =>
			{
				if (bSupported)
				{
					if (m_RequestProductRequest == null || m_RequestProductRequest.Length <= 0)
					{
						//state already changed or not in this session  
						return;
					}
					m_RequestProductRequest[iIdx] = Availability.Available;
				// The first fetched price goes through GetFloatFromString before it is stored, so
				// "4,99" becomes "4.99".
				pProd.SetProductBody(
						pProd.Title,
						pProd.Description,
						GetFloatFromString(sPrices[0]).ToString(),
						pProd.CurrencySymbol,
						pProd.CurrencyCode,
						pProd.Title);
				}
				else
				{
					m_RequestProductRequest[iIdx] = Availability.NotAvailable;
				}
			});
		}
    }
    
    /// <summary>
    /// This polls every frame, and an id of zero or less means no response is waiting.
    /// </summary>
    private void Update()
    {
        long lBroadcastMessageId = MpUtils.PullBroadcastMessageId();

        if (lBroadcastMessageId > 0)
        {
            ProcessMessage(lBroadcastMessageId);
        }
    }

    // android 
    void OnApplicationPause(bool paused)
    {
        if(!IsInitialized)
            return;
            
        // The id is pulled even while pausing, but it is acted on only when resuming with a
        // payment started.
        long lBroadcastMessageId = MpUtils.PullBroadcastMessageId();

        if (!paused && m_bPaymentStarted)
        {
            if (lBroadcastMessageId > 0)
            {
                ProcessMessage(lBroadcastMessageId);
            }
            else
            {       
                m_bPaymentStarted = false;
                OnPurchaseCancel("purchase cancelled"); 
            }
        }
    }

    /// <summary>
    /// LokakiId must parse as an int, or int.Parse throws before any request is sent.
    /// </summary>
    protected override void PurchaseProduct(OktStoreProduct pStoreProduct, int iAmount)
    {
        base.PurchaseProduct(pStoreProduct, iAmount);

    	PaymentRequest request = new PaymentRequest();

	    request.serviceId = pStoreProduct.ProductIdentifier;
	    request.appSecret = pStoreProduct[PROD_EXTRA_DATA_KEY_IN_APP_SECRET].ToString();
		request.displayString = pStoreProduct.Title;
		request.productName = Lokaki.GetText(int.Parse(pStoreProduct[PROD_EXTRA_DATA_KEY_LOKAKI_ID].ToString()));
		request.productType = ProductType.Consumable;

        // The flag is set before MakePayment so that resume handling sees a pending payment.
        m_bPaymentStarted = true;
        
        // Issue a payment request.
        MpUtils.MakePayment(request);
    }

    private void ProcessMessage(long lMessageId)
    {
        if (lMessageId > 0)
        {       
            MpUtils.QueryPaymentResponse(lMessageId, (PaymentResponse response) =>
            {
                // A null response, or a response for another service, returns early and leaves
                // m_bPaymentStarted set.
                if (response == null)
                {
                    return;
                }
				
				if (!String.Equals(response.serviceId, PurchasingProduct.ProductIdentifier))
				{
					return;
				}
				
                switch (response.billingStatus)
                {	
                	case MessageStatus.Billed:
                	{
                    	// The user id and amount are recorded before OnPurchaseSuccess, and each
                    	// billed message counts as one.
                    	m_sValidationDataUserId = response.userId.ToString();
                   		m_iValidationDataAmount = 1;
                        OnPurchaseSuccess(response.paymentCode.ToString());
                	}
                    break;
                    case MessageStatus.Failed:
                        OnPurchaseFail(PAYMENT_FAILD);
                        break;
                    case MessageStatus.NotSent:
                        OnPurchaseCancel(PAYMENT_NOT_SENT);
                        break;
                    // Any status that is not listed is reported as a failure.
                    default:
                        OnPurchaseFail(PAYMENT_FAILD);
                        break;
                }

               m_bPaymentStarted = false;
            });
        }
    }

	/// <summary>
	/// The method strips every non-digit and treats the last two digits as cents, so "$4.99"
	/// becomes 499 and then 4.99, and "12.5" becomes 1.25. A string with no digits leaves an empty
	/// string, which float.Parse rejects.
	/// </summary>
	public float GetFloatFromString(string sString)
	{
	    string sFinal = null;
		  try
		  {
		       Regex oRegex = new Regex(@"[^\d]");
		       sFinal = oRegex.Replace(sString, string.Empty);
		      }
		  catch (ArgumentException)
		  {
		  }

		float fVal = float.Parse(sFinal);
		fVal = fVal / 100;
		return fVal ;
	}  
}
