using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Prime31;

public class IAPAndroid : IAPBase
{
  protected bool            m_isPurchaseComsumable;
  protected string[]        m_shopIdentifiers;
  protected string          m_androidDeveloperPayload;
  protected Dictionary<string, GooglePurchase> m_restoreQueues;

  /// <summary>
  /// Handlers attach to static events, so each constructed instance adds a further set that also
  /// receives every billing event.
  /// </summary>
  public IAPAndroid() : base()
  {
    // Listen to all billing events
    GoogleIABManager.billingSupportedEvent += onBillingSupportedEvent;
    GoogleIABManager.billingNotSupportedEvent += onBillingNotSupportedEvent;
    GoogleIABManager.queryInventorySucceededEvent += onQueryInventorySucceededEvent;
    GoogleIABManager.queryInventoryFailedEvent += onQueryInventoryFailedEvent;
    GoogleIABManager.purchaseCompleteAwaitingVerificationEvent += onPurchaseCompleteAwaitingVerificationEvent;
    GoogleIABManager.purchaseSucceededEvent += onPurchaseSucceededEvent;
    GoogleIABManager.purchaseFailedEvent += onPurchaseFailedEvent;
    GoogleIABManager.consumePurchaseSucceededEvent += onConsumePurchaseSucceededEvent;
    GoogleIABManager.consumePurchaseFailedEvent += onConsumePurchaseFailedEvent;

    // Starts as a non-consumable flow; the purchase and consume entry points overwrite this before
    // each request.
    m_isPurchaseComsumable = false;
    // Keyed by productId and holding at most one purchase per product; filled by inventory queries
    // and by purchases awaiting verification.
    m_restoreQueues = new Dictionary<string, GooglePurchase>();
  }

  #region Public-Abstract-Function
  public override void init(Action<IAPCode, string> callback)
  {
    // log
    if (IAPSetting.isLogging)
    {
      Debug.Log(string.Format("initialization"));
    }

    // c heck the init state
    if (!this.precheckInit(callback))
    {
      return;
    }

    // store callback for asynchronous
    m_initCallback = callback;

    // decrypt GPlay Key
    string key;
    // Only an empty or null key stops init here; no billing event will follow, so the callback is
    // answered and cleared on this path.
    m_isec.TryDecryptS(IAPSetting.GPublicKey, out key);
    if (string.IsNullOrEmpty(key))
    {
      // Error for unable to get the Encrypted GPlay Public Key 
      m_initCallback(IAPCode.INITIALIZATION_INCOMPLETE, "GPlay Key is EMPTY!");
      // clear
      m_initCallback = null;
    }
    else
    {
      // Fetching...Pricing for Shop List Items
      GoogleIAB.init(key);
    }
  }

  /// <summary>
  /// Store results arrive through onQueryInventorySucceededEvent or onQueryInventoryFailedEvent,
  /// which answer and clear m_queryCallback.
  /// </summary>
  public override void requestIAPProduct(string[] _identifiers, Action<IAPCode, string, List<IAPProduct>, List<string>> callback)
  {
    // log
    if (IAPSetting.isLogging)
    {
      Debug.Log(string.Format("requestIAPProduct=> identifiers count: {0}", _identifiers.Length));
    }

    // check the query state is valid
    if (!this.precheckQuery(callback))
    {
      return;
    }

    // store callback for asynchronous
    m_queryCallback = callback;

    // Store the identifier to use for restoration
    m_shopIdentifiers = _identifiers;

    // Fetching...Pricing for Shop List Items
    GoogleIAB.queryInventory(m_shopIdentifiers);
  }

  public override void purchaseComsumableItem(string _identifier, Action<IAPCode, string, string, string, string[]> callback)
  {
    // log
    if (IAPSetting.isLogging)
    {
      Debug.Log(string.Format("purchaseComsumableItem=> identifiers: {0}", _identifier));
    }

    // check the input
    if (!this.precheckPurchaseItem(callback))
    {
      return;
    }

    m_purchasingId = _identifier;
    m_purchaseCallback = callback;

    // Set Purchase Flag to special
    m_isPurchaseComsumable = true;

    // Check the server for valid connection
    if (IAPSetting.isUseVerification)
    {
      // Purchase starts only once preCheckServer succeeds; otherwise handlePurchaseServerDown
      // handles it.
      AbstractManager.coroutineSurrogate.StartCoroutine(preCheckServer(callPurchaseConsumable, handlePurchaseServerDown));
    }
    else
    {
      // apply
      callPurchaseConsumable();
    }
  }

  public override void consumeConsumableItem(string _identifier, Action<IAPCode, string, string, string, string[]> callback)
  {
    // log
    if (IAPSetting.isLogging)
    {
      Debug.Log(string.Format("consumeConsumableItem=> identifiers: {0}", _identifier));
    }

    // check the input
    if (!this.precheckPurchaseItem(callback))
    {
      return;
    }

    m_purchasingId = _identifier;
    m_purchaseCallback = callback;

    // Set Purchase Flag to special
    m_isPurchaseComsumable = true;

    GoogleIAB.consumeProduct(_identifier);
  }

  public override void purchaseNonConsumableItem(string _identifier, Action<IAPCode, string, string, string, string[]> callback)
  {
    // log
    if (IAPSetting.isLogging)
    {
      Debug.Log(string.Format("purchaseNonConsumableItem=> identifiers: {0}", _identifier));
    }

    // check the input
    if (!this.precheckPurchaseItem(callback))
    {
      return;
    }

    m_purchasingId = _identifier;
    m_purchaseCallback = callback;

    // Set Purchase Flag to Normal
    m_isPurchaseComsumable = false;

    // Check the server for valid connection
    if (IAPSetting.isUseVerification)
    {
      AbstractManager.coroutineSurrogate.StartCoroutine(preCheckServer(callPurchaseNonConsumable, handlePurchaseServerDown));
    }
    else
    {
      // apply
      callPurchaseNonConsumable();
    }
  }
  public override void restorePurchases(Action<IAPCode, string, List<string>> callback)
  {
    // log
    if (IAPSetting.isLogging)
    {
      Debug.Log(string.Format("restorePurchases"));
    }

    // check the restore state is valid
    if (!this.precheckRestore(callback))
    {
      return;
    }

    // store callback for asynchronous
    m_restoreCallback = callback;

    // Set Restore Flag
    m_isRestoring = true;

    // Check the server for valid connection
    if (IAPSetting.isUseVerification)
    {
      AbstractManager.coroutineSurrogate.StartCoroutine(preCheckServer(callRestore, handleRestoreServerDown));
    }
    else
    {
      // apply
      callRestore();
    }
  }
  #endregion

  #region Protected-Overriding-Function
  /// <summary>
  /// A consumable already owned but not consumed sits in the restore queue; it is re-verified or
  /// returned from there instead of starting a new purchase flow.
  /// </summary>
  protected override void callPurchaseConsumable()
  {
    // Check existence at local restore queue
    if (m_restoreQueues.ContainsKey(m_purchasingId))
    {
      // check content data
      if (IAPSetting.isUseVerification)
      {
        // verify the purchase
        AbstractManager.coroutineSurrogate.StartCoroutine(verifyPurchases(m_restoreQueues[m_purchasingId]));
      }
      else
      {
        // If not verify return details to developer

        // check for requirement of Callback
        if (m_purchaseCallback != null)
        {
          // Everything fine, return result
          m_purchaseCallback(IAPCode.SUCCESS, string.Empty, m_purchasingId,
            m_restoreQueues[m_purchasingId].orderId, 
            new string[] { m_restoreQueues[m_purchasingId].originalJson, m_restoreQueues[m_purchasingId].signature });
            
          // clear callback
          m_purchaseCallback = null;

          // clear restore queue
          removeRestoreQueue(m_purchasingId);
        }
        else
        {
          // Warning No Call Back
          Debug.LogWarning("No Purchase Callback");
        }
      }
    }
    else
    {
      // Purchasing Consumable Item...
      m_androidDeveloperPayload = Guid.NewGuid().ToString();
      GoogleIAB.purchaseProduct(m_purchasingId, m_androidDeveloperPayload);
    }
  }

  protected override void callPurchaseNonConsumable()
  {
    // Check whether Non-consumable is purchased or not ...
    if (m_purchases.Contains(m_purchasingId))
    {
      // Return Message ID Cannot Launch Already Purchased
      if (m_purchaseCallback != null)
      {
        m_purchaseCallback(IAPCode.ITEM_ALREADY_PURCHASED, "Item already purchased. Click Restore to restore purchases!", m_purchasingId, string.Empty, null);
        // clear
        m_purchaseCallback = null;
        m_purchasingId = string.Empty;
      }
      else
      {
        Debug.LogWarning("No Purchase Callback");
      }
    }
    else
    {
      // Start the Purchase flow
      m_androidDeveloperPayload = Guid.NewGuid().ToString();
      GoogleIAB.purchaseProduct(m_purchasingId, m_androidDeveloperPayload);
    }
  }

  /// <summary>
  /// Runs the same inventory query as requestIAPProduct, using the identifiers stored there.
  /// </summary>
  protected override void callRestore()
  {
    // Execute
    GoogleIAB.queryInventory(m_shopIdentifiers);
  }
  #endregion

  #region Callback_Listening_Event
  void onBillingSupportedEvent()
  {
    if (IAPSetting.isLogging)
    {
      Debug.Log("onBillingSupportedEvent");
    }
    // for validation
    if (m_initCallback != null)
    {
      // Only a pending init request changes the init state; billing events with no callback
      // waiting are logged and ignored.
      m_isInit = true;

      // return success
      m_initCallback(IAPCode.SUCCESS, string.Empty);
      m_initCallback = null;
    }
  }

  void onBillingNotSupportedEvent(string error)
  {
    if (IAPSetting.isLogging)
    {
      Debug.Log("onBillingNotSupportedEvent: " + error);
    }
    // set the callback
    if (m_initCallback != null)
    {
      m_isInit = false;

      // return fail
      m_initCallback(IAPCode.PLUGIN_ERROR_MSG, error);
      m_initCallback = null;
    }
  }

  /// <summary>
  /// One inventory result serves both pending callbacks: the restore callback is answered first,
  /// then the product query callback.
  /// </summary>
  void onQueryInventorySucceededEvent(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
  {
    if (IAPSetting.isLogging)
    {
      Debug.Log(string.Format("onQueryInventorySucceededEvent. total purchases: {0}, total skus: {1}", purchases.Count, skus.Count));
      Utils.logObject(purchases);
      Utils.logObject(skus);
    }

    // Convert skus List to Products
    List<IAPProduct> products = new List<IAPProduct>();
    for (int i = 0; i < skus.Count; i++)
    {
      // priceAmountMicros holds millionths of the price, e.g. 990000 gives 0.99.
      products.Add(new IAPProduct { m_id = skus[i].productId, m_name = skus[i].title, m_description = skus[i].description,
            m_formattedPrice = skus[i].price, m_currencyCode = skus[i].priceCurrencyCode, m_currencyAmount = (skus[i].priceAmountMicros / 1000000.0)});
    }

    // Local Restore Purchase
    for (int i = 0; i < purchases.Count; i++)
    {
      // add into restore queue
      addRestoreQueue(purchases[i]);

      // add content to local purchase list
      m_purchases.Add(purchases[i].productId);
    }

    // check Restore Callback Not Empty
    if (m_restoreCallback != null)
    {
      // check content data
      if (IAPSetting.isUseVerification)
      {
        // verify the purchase
        AbstractManager.coroutineSurrogate.StartCoroutine(verifyRestorePurchases());
      }
      else
      {
        // If not verify return result in OPEN EXPOSED STORE SCHEME

        // Everything fine, return result
        m_restoreCallback(IAPCode.SUCCESS, string.Empty, m_purchases);

        // clear
        m_restoreCallback = null;
      }
    }

    // Check ShopPricing Not Empty
    if (m_queryCallback != null)
    {
      // check content data
      if (IAPSetting.isUseVerification)
      {
        // verify the purchase
        AbstractManager.coroutineSurrogate.StartCoroutine(verifyQueryInventory(products));
      }
      else
      {
        // If not verify return result in OPEN EXPOSED STORE SCHEME
        m_isShopLoaded = true;

        // Everything fine, return result
        m_queryCallback(IAPCode.SUCCESS, string.Empty, products, m_purchases);

        // clear
        m_queryCallback = null;
      }
    }
  }

  /// <summary>
  /// Both a product request and a restore may be waiting on the same query, so both are failed.
  /// </summary>
  void onQueryInventoryFailedEvent(string error)
  {
    if (IAPSetting.isLogging)
    {
      Debug.Log("onQueryInventoryFailedEvent: " + error);
    }
    // fail on query store
    if (m_queryCallback != null)
    {
      // return fail
      m_queryCallback(IAPCode.PLUGIN_ERROR_MSG, error, null, null);
      m_queryCallback = null;
    }

    // fail on restore purchase
    if (m_restoreCallback != null)
    {
      // set falg off
      m_isRestoring = false;
      m_restoreCallback(IAPCode.PLUGIN_ERROR_MSG, error, null);
      m_restoreCallback = null;
    }
  }

  void onPurchaseCompleteAwaitingVerificationEvent(string purchaseData, string signature)
  {
    if (IAPSetting.isLogging)
    {
      Debug.Log("onPurchaseCompleteAwaitingVerificationEvent. purchaseData: " + purchaseData + ", signature: " + signature);
    }
  }

  // The developer payload will be checked
  void onPurchaseSucceededEvent(GooglePurchase purchase)
  {
    // Check Purchase State
    if (IAPSetting.isLogging)
    {
      Debug.Log("onPurchaseSucceededEvent: " + purchase);
    }

    // Check Developer Payload
    if (String.Compare(purchase.developerPayload, m_androidDeveloperPayload) != 0)
    {
      // clean the payload
      m_androidDeveloperPayload = string.Empty;

      // Error callback
      if (m_purchaseCallback != null)
      {
        // Reutrn error
        m_purchaseCallback(IAPCode.DEVELOPER_PAYLOAD_NOTMACH, "error in developer payload", m_purchasingId, string.Empty, null);
        // Clear
        m_purchasingId = string.Empty;
        m_purchaseCallback = null;
      }
      else
      {
        Debug.LogWarning("No Purchase Callback");
      }
      return;
    }

    // Add to purchase list 
    m_purchases.Add(purchase.productId);

    // clean the payload
    m_androidDeveloperPayload = string.Empty;

    if (IAPSetting.isUseVerification)
    {
      // verify the purchase
      AbstractManager.coroutineSurrogate.StartCoroutine(verifyPurchases(purchase));
    }
    else
    {
      // If not verify return the details to developer
      if (m_purchaseCallback != null)
      {
        // Everything fine, return result
        m_purchaseCallback(IAPCode.SUCCESS, string.Empty, m_purchasingId, 
                           purchase.orderId, new string[] { purchase.originalJson, purchase.signature });
        // clear
        m_purchaseCallback = null;
      }
      else
      {
        Debug.LogWarning("No Purchase Callback");
      }
    }
  }

  void onPurchaseFailedEvent(string error, int responseId)
  {
    if (IAPSetting.isLogging)
    {
      Debug.Log("onPurchaseFailedEvent: " + error + ", id: " + responseId);
    }
    // Check Callback
    if (m_purchaseCallback != null)
    {
      // Check Response id
      if (responseId == -1005 || responseId == 1)
      {
        // User cancelled
        m_purchaseCallback(IAPCode.PLAYER_CANCEL, error, m_purchasingId, string.Empty, null);
      }
      else if (responseId == -1002)
      {
        // Null Result found
        m_purchaseCallback(IAPCode.IAP_NULL_RESULT, error, m_purchasingId, string.Empty, null);
      }
      else if (responseId == 7)
      {
        // Item already purchased
        m_purchaseCallback(IAPCode.ITEM_ALREADY_PURCHASED, error, m_purchasingId, string.Empty, null);
      }
      else
      {
        // possible Plugin related error in Google Play
        m_purchaseCallback(IAPCode.PLUGIN_ERROR_MSG, error, m_purchasingId, string.Empty, null);
      }
      // Clear
      m_purchasingId = string.Empty;
      m_purchaseCallback = null;
    }
    else
    {
      Debug.LogWarning("No Purchase Callback");
    }
  }

  /// <summary>
  /// Removing the product from m_purchases and the restore queue lets the consumable be bought
  /// again through a new purchase flow.
  /// </summary>
  void onConsumePurchaseSucceededEvent(GooglePurchase purchase)
  {
    if (IAPSetting.isLogging)
    {
      Debug.Log("onConsumePurchaseSucceededEvent: " + purchase);
    }

    // update purchasing queue
    if (m_purchases.Contains(purchase.productId))
    {
      m_purchases.Remove(purchase.productId);
    }

    // remove product from restore queue
    removeRestoreQueue(purchase.productId);

    // Sucess comsume the item
    if (m_purchaseCallback != null)
    {
      m_purchaseCallback(IAPCode.SUCCESS, string.Empty, m_purchasingId, purchase.orderId, new string[] { purchase.originalJson, purchase.signature });
      // Clear
      m_purchasingId = string.Empty;
      m_purchaseCallback = null;
    }
    else
    {
      Debug.LogWarning("No Purchase Callback");
    }
  }

  void onConsumePurchaseFailedEvent(string error)
  {
    if (IAPSetting.isLogging)
    {
      Debug.Log("onConsumePurchaseFailedEvent: " + error);
    }

    // Failure comsume the item
    if (m_purchaseCallback != null)
    {
      m_purchaseCallback(IAPCode.CONSUME_ERROR, error, m_purchasingId, string.Empty, null);
      // Clear
      m_purchasingId = string.Empty;
      m_purchaseCallback = null;
    }
    else
    {
      Debug.LogWarning("No Purchase Callback");
    }
  }
  #endregion

  #region Protected_Member_Function
  /// <summary>
  /// Queued before verification so a failed attempt can be retried from callPurchaseConsumable on
  /// the next purchase of the same product.
  /// </summary>
  private IEnumerator verifyPurchases(GooglePurchase purchase)
  {
    // keep restore to cache for verify reconnect 
    addRestoreQueue(purchase);
    // The form carries a single purchase, so only the first verify result is read below.
    yield return AbstractManager.coroutineSurrogate.StartCoroutine(validateIAP(getVerifyForm(new [] {purchase}, false, true)));

    // Check return code
    if (m_verifyIAPCode == IAPCode.SUCCESS)
    {
      // list of verify result
      List<IAPVerifyResult> _verifyResult = Json.decode<List<IAPVerifyResult>>(m_verifyReturnResult, null);
      // for purchase result
      if (_verifyResult[0].result == IAPCode.SUCCESS || _verifyResult[0].result == IAPCode.ITEM_ALREADY_PURCHASED)
      {
        // Remove restore to cache for verify reconnect 
        removeRestoreQueue(_verifyResult[0].productId);

        // Consumable need to apply Consume function for allow re-purchase
        if (m_isPurchaseComsumable)
        {
          // Consumables are answered from the consume events, not here, so the callback stays
          // pending until consumption finishes.
          GoogleIAB.consumeProduct(_verifyResult[0].productId);
        }
        else
        {
          // else is NonConsumable purchase !

          // Everything fine, return result
          if (m_purchaseCallback != null)
          {                                            
            m_purchaseCallback(IAPCode.SUCCESS, string.Empty, _verifyResult[0].productId, 
                               IAPVerifyProduct.productFromJsonObject(_verifyResult[0].product as Dictionary<string, System.Object>).transactionId, 
                               new string[] { purchase.originalJson, purchase.signature });
            // Clear
            m_purchasingId = string.Empty;
            m_purchaseCallback = null;
          }
          else
          {
            Debug.LogWarning("No Purchase Callback");
          }
        }
      }
      else // !SUCCESS
      {
        // Remove restore to cache for verify reconnect
        if (_verifyResult[0].result != IAPCode.VERIFY_DATABASE_ERROR)
        {
          removeRestoreQueue(_verifyResult[0].productId);
        }

        // error handle
        if (m_purchaseCallback != null)
        {
          m_purchaseCallback(_verifyResult[0].result, string.Empty, _verifyResult[0].productId, string.Empty, null);
          // Clear
          m_purchasingId = string.Empty;
          m_purchaseCallback = null;
        }
        else
        {
          Debug.LogWarning("No Purchase Callback");
        }
      }
    }
    else
    {
      // Log
      if (IAPSetting.isLogging)
      {
        Debug.Log("VerifyError=> Error Code: " + m_verifyIAPCode + ", Message: " + m_verifyReturnResult);
      }

      // Remove restore to cache for verify reconnect 
      if (m_verifyIAPCode != IAPCode.CLIENT_ERROR)
      {
        removeRestoreQueue(purchase.productId);
      }

      // error handle
      if (m_purchaseCallback != null)
      {
        m_purchaseCallback(m_verifyIAPCode, m_verifyReturnResult, m_purchasingId, string.Empty, null);
        // Clear
        m_purchasingId = string.Empty;
        m_purchaseCallback = null;
      }
      else
      {
        Debug.LogWarning("No Purchase Callback");
      }
    }
  }

  /// <summary>
  /// Sends every queued purchase to the verify server and reports only the products it confirms.
  /// </summary>
  private IEnumerator verifyRestorePurchases()
  {
    List<string> _purchases = new List<string>();

    // Empty purchase
    if (m_restoreQueues.Count == 0)
    {
      // set falg off
      m_isRestoring = false;
      m_restoreCallback(IAPCode.SUCCESS, string.Empty, _purchases);
      m_restoreCallback = null;
      yield break;
    }

    // create Purchase 
    m_purchases.Clear();

    // Create Verification Structure
    GooglePurchase[] queueValues = new GooglePurchase[m_restoreQueues.Count];

    // restore serialization former queues (product + orderId)
    m_restoreQueues.Values.CopyTo(queueValues, 0);

    // call verify
    yield return AbstractManager.coroutineSurrogate.StartCoroutine(validateIAP(getVerifyForm(queueValues, true, false)));

    // all cache except error
    m_restoreQueues.Clear();

    // Success network return
    if (m_verifyIAPCode == IAPCode.SUCCESS)
    {
      // list of verify result
      List<IAPVerifyResult> _verifyResult = Json.decode<List<IAPVerifyResult>>(m_verifyReturnResult, null);
      // check every items of verify result
      for (int i=0; i<_verifyResult.Count; i++)
      {
        // for purchase result
        if (_verifyResult[i].result == IAPCode.SUCCESS)
        {
          m_purchases.Add(_verifyResult[i].productId);
        }

        // Remove restore to cache for verify reconnect
        if (_verifyResult[i].result != IAPCode.VERIFY_DATABASE_ERROR)
        {
          removeRestoreQueue(_verifyResult[i].productId);
        }
      }

      // set falg off
      m_isRestoring = false;
      m_restoreCallback(IAPCode.SUCCESS, string.Empty, m_purchases);
      m_restoreCallback = null;
    }
    else // Backend Server Error...
    {
      // display Error Message in Log
      if (IAPSetting.isLogging)
      {
        Debug.Log("VerifyError Code: " + m_verifyIAPCode + ", Message: " + m_verifyReturnResult);
      }

      // clean all cache to re-verify next restore
      if (m_verifyIAPCode != IAPCode.CLIENT_ERROR)
      {
        m_restoreQueues.Clear();
      }

      // set falg off
      m_isRestoring = false;
      // On a server error the caller gets an empty list, not the earlier purchases.
      m_restoreCallback(m_verifyIAPCode, m_verifyReturnResult, _purchases);
      m_restoreCallback = null;
    }
  }

  /// <summary>
  /// Same verification as a restore, but the product list is always returned so the shop can load.
  /// </summary>
  private IEnumerator verifyQueryInventory(List<IAPProduct> _listOfProducts)
  {
    List<string> _purchases = new List<string>();

    // Empty purchase
    if (m_restoreQueues.Count == 0)
    {
      m_isShopLoaded = true;
      m_queryCallback(IAPCode.SUCCESS, string.Empty, _listOfProducts, _purchases);
      m_queryCallback = null;
      yield break;
    }

    // create Purchase 
    m_purchases.Clear();

    // Create Verification Structure
    GooglePurchase[] queueValues = new GooglePurchase[m_restoreQueues.Count];

    // copy the queued purchases for the verify form
    m_restoreQueues.Values.CopyTo(queueValues, 0);

    // call verify
    yield return AbstractManager.coroutineSurrogate.StartCoroutine(validateIAP(getVerifyForm(queueValues, true, false)));

    // Success network return
    if (m_verifyIAPCode == IAPCode.SUCCESS)
    {
      // list of verify result
      List<IAPVerifyResult> _verifyResult = Json.decode<List<IAPVerifyResult>>(m_verifyReturnResult, null);
      // check every items of verify result
      for (int i=0; i<_verifyResult.Count; i++)
      {
        // for purchase result
        if (_verifyResult[i].result == IAPCode.SUCCESS)
        {
          m_purchases.Add(_verifyResult[i].productId);
        }

        // Remove restore to cache for verify reconnect
        if (_verifyResult[i].result != IAPCode.VERIFY_DATABASE_ERROR)
        {
          removeRestoreQueue(_verifyResult[i].productId);
        }
      }

      m_isShopLoaded = true;
      m_queryCallback(IAPCode.SUCCESS, string.Empty, _listOfProducts, m_purchases);
      m_queryCallback = null;
    }
    else // Backend Server Error...
    {
      // display Error Message in Log
      if (IAPSetting.isLogging)
      {
        Debug.Log("VerifyError Code: " + m_verifyIAPCode + ", Message: " + m_verifyReturnResult);
      }

      // clean all cache to re-verify next restore
      if (m_verifyIAPCode != IAPCode.CLIENT_ERROR)
      {
        m_restoreQueues.Clear();
      }
      m_isShopLoaded = true;
      // A backend error is still reported as SUCCESS with the products; the error text goes in the
      // message and the owned list is empty.
      m_queryCallback(IAPCode.SUCCESS, m_verifyReturnResult, _listOfProducts, _purchases);
      m_queryCallback = null;
    }
  }

  protected byte[] getVerifyForm(GooglePurchase[] purchases, bool isRestore, bool isPurchase)
  {
    IAPVerifyContents verifyBody = new IAPVerifyContents();
    verifyBody.userid = this.m_userId;
    verifyBody.os = "googlePlay";
    verifyBody.restore = isRestore;

    // content preparation
    //   totalCount = purchases.Length * GooglePurchase.(3) 
    verifyBody.contents = new string[ purchases.Length * 3 ];

    // using counter method
    for (int i = 0; i < purchases.Length; i++)
    {
      verifyBody.contents[i*3 + 0] = purchases[i].productId;
      verifyBody.contents[i*3 + 1] = purchases[i].originalJson;
      verifyBody.contents[i*3 + 2] = purchases[i].signature;
    }

    // Per-Json Format Store Log
    if (IAPSetting.isLogging)
    {
      Debug.Log(JsonUtility.ToJson(verifyBody));
    }

    // Encryption
    return m_isec.Encrypt(JsonUtility.ToJson(verifyBody));
  }

  /// <summary>
  /// Keeps the first purchase seen for a product; later ones with the same productId are ignored.
  /// </summary>
  protected void addRestoreQueue(GooglePurchase purchase)
  {
    // prevent collision
    if (!m_restoreQueues.ContainsKey(purchase.productId))
    {
      m_restoreQueues.Add(purchase.productId, purchase);
    }
  }

  protected void removeRestoreQueue(string id)
  {
    // remove if contained
    if (m_restoreQueues.ContainsKey(id))
    {
      m_restoreQueues.Remove(id);
    }
  }
  #endregion
}
