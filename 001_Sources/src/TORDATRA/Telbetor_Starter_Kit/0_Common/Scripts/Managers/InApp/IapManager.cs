/*
 * Wraps the plugin's IAP component so the game can buy products and restore purchases. Buy and
 * RestorePurchases each record one pending callback and optionally show a popup. The plugin
 * callbacks then settle that request, update the popup and raise the public events. On Android,
 * plugin callbacks are queued under a lock and replayed on Unity's main thread by a polling
 * coroutine, and owned purchases are kept as a set of product names saved comma-joined in
 * PlayerPrefs. On other platforms the Apple receipt is parsed for transaction ids and subscription
 * expiry, which is stored per product as epoch seconds and compared with the UTC clock by
 * IsSubscriptionValid. ProductDesc is a serializable product description with field-by-field
 * equality.
 */
using Sdkbox;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Purchasing.Security;
using TORDATRA.TelbetorStarterKit.Tracking;
using Debug = UnityEngine.Debug;
using System.Diagnostics;

namespace TORDATRA.TelbetorStarterKit.InApp
{
  /// <summary>
  /// Unity adds an IAP component alongside this one, so the GetComponent call in OnAwake finds it.
  /// </summary>
  [RequireComponent(typeof(IAP))]
  public class IapManager : SingletonMB<IapManager>
  {
    /// <summary>
    /// On success the error is string.Empty; the id passed by this class is the product name, not
    /// the store id.
    /// </summary>
    public delegate void PurchaseCompleteCallback(bool result, string id, string error);
    public delegate void PurchaseRestoredCallback(bool result, string message);
    public delegate void ProductRestoredCallback(string productName);
    public delegate void StoreInitCallback(string[] purchases);

    public static SimulationMode simulationMode = SimulationMode.ReturnSuccess;

    public event Action onProductsLoaded;
    public event StoreInitCallback onStoreInitialized;
    public event PurchaseCompleteCallback onPurchased;
    public event ProductRestoredCallback onRestored;

    /// <summary>
    /// Unix epoch in UTC, the base for ToEpoch and for decoding the expiry seconds stored in
    /// PlayerPrefs.
    /// </summary>
    readonly DateTime EPOCH_START = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    /// <summary>
    /// Followed by the product name to form the PlayerPrefs key holding that product's subscription
    /// expiry as epoch seconds; zero or absent means none.
    /// </summary>
    const string SUBSCRIPTION_KEY_PREFIX = "subscription_exp_";
    /// <summary>
    /// PlayerPrefs key for the comma-joined names of owned Google Play products.
    /// </summary>
    const string GP_PURCHASES_KEY = "gp_purchases";
    
    /// <summary>
    /// Keyed by product name; when a name is loaded again the first Product stays and later ones
    /// are ignored.
    /// </summary>
    Dictionary<string, Product> _products = new Dictionary<string, Product>();
    /// <summary>
    /// Names reported by the current Android restore; cleared when RestorePurchases starts and
    /// copied into _gpPurchases only when the restore completes successfully.
    /// </summary>
    List<string> _restoredGpPurchases = new List<string>();

    IapPopup _popup;
    IAP _iap;
    /// <summary>
    /// A restore counts as pending while either this or _purchaseRestoredCallback is non-null;
    /// OnRestoreComplete clears both.
    /// </summary>
    PurchaseCompleteCallback _currentRestoredPurchaseHandler;
    PurchaseCompleteCallback _purchaseCompleteCallback;
    PurchaseRestoredCallback _purchaseRestoredCallback;
    /// <summary>
    /// Live owned set, created lazily by AddGpPurchase; IsSubscriptionValid falls back to
    /// _savedGpPurchases (loaded at startup) only while this is still null.
    /// </summary>
    HashSet<string> _gpPurchases;
    HashSet<string> _savedGpPurchases;
    StringBuilder _gpPurchasesSerializer;

    /// <summary>
    /// Non-null from an accepted Buy until the purchase succeeds or fails, and Buy rejects new
    /// purchases in between.
    /// </summary>
    string _purchasingProductName;
    /// <summary>
    /// Tracks the Android recheck where a failed non-consumable purchase is looked for among
    /// restored purchases.
    /// </summary>
    SubPurchaseCheckState _checkSubPurchaseState;
    bool _isInitialized;
    /// <summary>
    /// Set when a popup is shown for the current operation; the callback that finishes it updates
    /// the popup and clears the flag.
    /// </summary>
    bool _isShowingPopup;

    protected override void OnAwake()
    {
      _iap = GetComponent<IAP>();
      _isInitialized = false;

      if (Application.platform == RuntimePlatform.Android)
      {
        // NOTE: On Android the plugin's Init and GetProducts calls cause the UI 
        // thread to freeze for a couple of seconds on some devices (like an LG TV).
        // This is a workaround so our stuff can run on UI thread and move Sdkbox
        // calls to a background thread.
        LoadSavedGpPurchases();
        // Plugin events are routed through the queues here instead of the direct listeners used on
        // other platforms.
        InitThreadedCallbacksRelay();
      }
      else
      {
        _iap.callbacks.onInitialized.AddListener(OnStoreInit);
        _iap.callbacks.onProductRequestSuccess.AddListener(OnProductsLoaded);
        _iap.callbacks.onProductRequestFailure.AddListener(OnProductsLoadFailed);
        _iap.callbacks.onSuccess.AddListener(OnProductSuccess);
        _iap.callbacks.onFailure.AddListener(OnProductFailed);
        _iap.callbacks.onCanceled.AddListener(OnProductCanceled);
        _iap.callbacks.onRestored.AddListener(OnRestored);
        _iap.callbacks.onRestoreComplete.AddListener(OnRestoreComplete);
      }
    }

    /// <summary>
    /// Runs on the main thread; on Android it arrives through CheckCallbacks.
    /// </summary>
    void OnStoreInit(bool result)
    {
      Debug.LogFormat("Store init: {0}", result);

      _isInitialized = true;

      // The silent restore rebuilds _gpPurchases from the account when it completes.
      if (Application.platform == RuntimePlatform.Android)
      {
        // Automatically restore on Android.
        RestorePurchases(null, null, false);
      }
    }

    /// <summary>
    /// A null or empty array is reported as a load failure and leaves _isInitialized unchanged.
    /// </summary>
    void OnProductsLoaded(Product[] products)
    {
      if (products == null || products.Length == 0)
      {
        OnProductsLoadFailed("No products could be loaded.");
        return;
      }

      foreach (Product product in products)
      {
        if (!_products.ContainsKey(product.name))
        {
          _products.Add(product.name, product);
        }
      }

      _isInitialized = true;

      if (onProductsLoaded != null)
      {
        onProductsLoaded();
      }
    }

    void OnProductsLoadFailed(string error)
    {
      Debug.LogError(error);
    }

    /// <summary>
    /// Also reached from OnRestored when the Android recheck finds the failed product, so the
    /// outcome is the same as a direct success.
    /// </summary>
    void OnProductSuccess(Product product)
    {
      string transactionId;
      string receiptPayload, receiptSignature;

      if (Application.platform == RuntimePlatform.Android)
      {
        // Consumables join the in-memory set but are only written when a later save runs, e.g.
        // after a non-consumable purchase or a successful restore.
        AddGpPurchase(product.name);

        if (product.type != Product.Type.CONSUMABLE)
          SaveGpPurchases();

        receiptPayload = product.receipt;
        receiptSignature = product.receiptCipheredPayload;
        transactionId = null;
      }
      else
      {
        receiptPayload = product.receiptCipheredPayload;
        receiptSignature = null;

        // The payload is base64 text; Convert.FromBase64String throws FormatException on text that
        // isn't.
        byte[] data = Convert.FromBase64String(product.receiptCipheredPayload);
        transactionId = CheckSubscriptionAndGetTransactionId(product.name, data);
      }

      if (!string.IsNullOrEmpty(_purchasingProductName))
      {
        TransactionData tt;

        tt.productId = product.id;
        tt.currencyCode = product.currencyCode;
        tt.quantity = 1;
        tt.receipt = receiptPayload;
        tt.signature = receiptSignature;
        tt.transactionId = transactionId;
        tt.unitPrice = product.priceValue;       
      }

      // The pending callback is invoked on any success, even one that does not match
      // _purchasingProductName.
      if (_purchaseCompleteCallback != null)
        _purchaseCompleteCallback(true, product.name, string.Empty);

      // Clears the pending purchase so Buy accepts the next one.
      if (_purchasingProductName != null)
      {
        _purchaseCompleteCallback = null;
        _purchasingProductName = null;
      }

      if (_isShowingPopup)
      {
        _popup.UpdatePopup(IapPopupType.Purchase);
        _isShowingPopup = false;
      }

      if (onPurchased != null)
        onPurchased(true, product.name, string.Empty);
    }

    /// <summary>
    /// The message starts with "Cancel", which keeps cancellations out of the Android recheck
    /// branch in OnProductFailed.
    /// </summary>
    void OnProductCanceled(Product product)
    {
      OnProductFailed(product, string.Format("Cancelled purchase of '{0}'", product.name));
    }

    /// <summary>
    /// A failed Android non-consumable purchase that isn't a cancellation triggers a silent restore
    /// instead of being reported. If the product comes back in OnRestored it becomes a success;
    /// otherwise OnRestoreComplete calls here again while the state is Checking, which skips this
    /// first branch and reports the failure.
    /// </summary>
    void OnProductFailed(Product product, string error)
    {
      if (Application.platform == RuntimePlatform.Android
        && product.type == Product.Type.NON_CONSUMABLE
        && !error.StartsWith("Cancel")
        && _checkSubPurchaseState != SubPurchaseCheckState.Checking)
      {
        // Restore processed purchases and check if the one
        // that failed reaches the OnRestored callback.
        _checkSubPurchaseState = SubPurchaseCheckState.Checking;
        RestorePurchases(null, null, false);
      }
      else if (product.name.Equals(_purchasingProductName))
      {
        if (_purchaseCompleteCallback != null)
          _purchaseCompleteCallback(false, _purchasingProductName, error);

        _purchaseCompleteCallback = null;
        _purchasingProductName = null;

        if (_isShowingPopup)
        {
          _popup.UpdatePopup(IapPopupType.Error);
          _isShowingPopup = false;
        }
      }
    }

    /// <summary>
    /// On Android the name is only collected, to be committed when the restore completes. Elsewhere
    /// the receipt refreshes the stored subscription expiry.
    /// </summary>
    void OnRestored(Product product)
    {
      Debug.LogFormat("Product '{0}' restored", product.name);
      Debug.Log(JsonUtility.ToJson(product));

      if (Application.platform == RuntimePlatform.Android)
      {
        _restoredGpPurchases.Add(product.name);
      }
      else
      {
        byte[] data = Convert.FromBase64String(product.receiptCipheredPayload);
        CheckSubscriptionAndGetTransactionId(product.name, data);
      }
            
      // A recheck match is turned into a purchase success and returns early, so neither the
      // restore handler nor onRestored sees this product.
      if (_checkSubPurchaseState == SubPurchaseCheckState.Checking && product.name.Equals(_purchasingProductName))
      {
        _checkSubPurchaseState = SubPurchaseCheckState.Found;
        OnProductSuccess(product);
        return;
      }
      else if (_currentRestoredPurchaseHandler != null)
      {
        _currentRestoredPurchaseHandler(true, product.name, string.Empty);
      }

      if (onRestored != null)
        onRestored(product.name);
    }

    /// <summary>
    /// The restore callbacks and popup are settled here once per restore, after all OnRestored
    /// calls.
    /// </summary>
    void OnRestoreComplete(bool result, string message)
    {
      Debug.LogFormat("Restore has {0}: {1}", result ? "completed" : "failed", message);      

      if (_checkSubPurchaseState == SubPurchaseCheckState.Checking)
      {
        // Still Checking means the failed product was not restored; the lookup relies on Buy
        // having accepted only names present in _products.
        OnProductFailed(_products[_purchasingProductName], 
          string.Format("{0} was not found in purchased products.", _purchasingProductName));
      }

      _checkSubPurchaseState = SubPurchaseCheckState.NotChecking;

      // On success the owned set is replaced by exactly the restored names; on failure the
      // previous set is kept. SaveGpPurchases is Conditional, so the save call is only compiled
      // into UNITY_ANDROID builds.
      if (result)
      {
        if (_gpPurchases != null)
          _gpPurchases.Clear();

        foreach (string productName in _restoredGpPurchases)
        {
          AddGpPurchase(productName);
        }

        SaveGpPurchases();
      }

      if (_purchaseRestoredCallback != null)
        _purchaseRestoredCallback(result, message);

      _currentRestoredPurchaseHandler = null;
      _purchaseRestoredCallback = null;

      if (_isShowingPopup)
      {
        _popup.UpdatePopup(result ? IapPopupType.Restore : IapPopupType.Error);
        _isShowingPopup = false;
      }
    }

    /// <summary>
    /// Returns null for names not in _products. A receipt entry with a default (year 1) expiry is a
    /// one-time purchase, and its transaction id is returned without touching PlayerPrefs.
    /// Otherwise it keeps the matching entry with the latest expiry not earlier than the stored
    /// one, and writes that expiry back. Example: stored 1000, entries expiring at 900 and 2000
    /// give 2000. If no entry qualifies, the stored value is rewritten unchanged and null is
    /// returned.
    /// </summary>
    string CheckSubscriptionAndGetTransactionId(string id, byte[] receiptData)
    {
      string transactionId = null;

      if (!_products.ContainsKey(id))
      {
        return null;
      }

      // Get the expiration date we stored on PlayerPrefs or default to zero.
      string key = string.Format("{0}{1}", SUBSCRIPTION_KEY_PREFIX, id);      
      // Despite its name this starts as the stored expiry and is raised to each newer one found.
      DateTime now = EPOCH_START.AddSeconds(PlayerPrefs.GetInt(key, 0));
      DateTime? cancellationDate = null;

      // Parse data with AppleReceiptParser to get info about subscription.
      var receipt = new AppleReceiptParser().Parse(receiptData);

      foreach (var purchaseReceipt in receipt.inAppPurchaseReceipts)
      {
        // Receipt entries use the store id, so the product name is first mapped through _products.
        if (!string.Equals(purchaseReceipt.productID, _products[id].id)) continue;

        DateTime expireDate = purchaseReceipt.subscriptionExpirationDate;

        if (expireDate.Year == 1)
        {
          // This is not a subscription, no need to do anything else.
          return purchaseReceipt.transactionID;
        }
        else if (expireDate >= now)
        {
          // Checking if there are up-to-date receipt.           
          transactionId = purchaseReceipt.transactionID;
          now = expireDate;
          cancellationDate = purchaseReceipt.cancellationDate;
        }
      }

      if (cancellationDate.HasValue)
      {
        // Check if subscription is cancelled.
        DateTime utc = DateTime.UtcNow;

        // A year-1 cancellation date is the default, meaning not cancelled.
        if (cancellationDate.Value.Year > 1)
        {
          if (cancellationDate.HasValue && cancellationDate.GetValueOrDefault() <= utc)
          {
            // A past cancellation stores the current time as expiry, so IsSubscriptionValid
            // returns false once the clock moves past it.
            now = utc;
          }
        }
      }

      // Store the up-to-date expiration date, as epoch.
      PlayerPrefs.SetInt(key, ToEpoch(now));

      return transactionId;
    }

    /// <summary>
    /// Seconds since the epoch, truncated to an int: 90.7 seconds after the epoch gives 90.
    /// </summary>
    int ToEpoch(DateTime date)
    {
      return (int)(date - EPOCH_START).TotalSeconds;
    }

    /// <summary>
    /// Always returns false so Buy can return its result directly. With no callback it only logs
    /// and shows no popup.
    /// </summary>
    bool HandleImmediatePurchaseError(string productName, string errorMsg, PurchaseCompleteCallback callback, bool showPopup)
    {
      Debug.LogError(errorMsg);

      if (callback == null) return false;

      if (showPopup)
      {
        _popup.ShowErrorPopup();
      }

      callback(false, productName, errorMsg);

      return false;
    }

    /// <summary>
    /// Waits one second of real time, so a zero timeScale does not stall it, then reports success
    /// and updates the popup as a purchase.
    /// </summary>
    IEnumerator SimulateDelayedCallback(PurchaseCompleteCallback callback, string productId)
    {
      yield return new WaitForSecondsRealtime(1);

      if (callback != null)
        callback(true, productId, string.Empty);

      if (_isShowingPopup)
      {
        _popup.UpdatePopup(IapPopupType.Purchase);
        _isShowingPopup = false;
      }
    }

    /// <summary>
    /// Same as the purchase variant but reports a restore with a null message.
    /// </summary>
    IEnumerator SimulateDelayedCallback(PurchaseRestoredCallback callback)
    {
      yield return new WaitForSecondsRealtime(1);

      if (callback != null)
        callback(true, null);

      if (_isShowingPopup)
      {
        _popup.UpdatePopup(IapPopupType.Restore);
        _isShowingPopup = false;
      }
    }

    void AddGpPurchase(string productName)
    {
      if (_gpPurchases == null)
        _gpPurchases = new HashSet<string>();

      if (!_gpPurchases.Contains(productName))
        _gpPurchases.Add(productName);
    }

    /// <summary>
    /// Reads the string written by SaveGpPurchases: "a,b" becomes {"a","b"}. It only fills
    /// _savedGpPurchases, not the live set.
    /// </summary>
    void LoadSavedGpPurchases()
    {
      if (!PlayerPrefs.HasKey(GP_PURCHASES_KEY))
        return;

      string data = PlayerPrefs.GetString(GP_PURCHASES_KEY);
      string[] array = data.Split(',');
      _savedGpPurchases = new HashSet<string>(array);

      foreach (string productName in _savedGpPurchases)
      {
        Debug.Log("Already purchased: " + productName);
      }
    }

    /// <summary>
    /// Consumable Google Play Store purchases require query for
    /// purchases once in a while, because some purchases fail after
    /// successfully made, for some reason:
    /// <see href="https://developer.android.com/google/play/billing/billing_overview#a-purchase-that-fails-after-it-is-made"/>
    ///
    /// Saving the purchases in PlayerPrefs as a fallback.
    /// </summary>
    [Conditional("UNITY_ANDROID")]
    void SaveGpPurchases()
    {
      // Deleting the key on an empty set means a later load finds no key rather than an empty
      // string.
      if (_gpPurchases == null || _gpPurchases.Count == 0)
      {
        PlayerPrefs.DeleteKey(GP_PURCHASES_KEY);
        return;
      }

      if (_gpPurchasesSerializer == null)
        _gpPurchasesSerializer = new StringBuilder();

      _gpPurchasesSerializer.Length = 0;

      foreach (string productName in _gpPurchases)
      {
        _gpPurchasesSerializer.Append(productName);
        _gpPurchasesSerializer.Append(',');        
      }

      // The set is non-empty here, so there is always a trailing comma to drop: "a,b," becomes
      // "a,b".
      _gpPurchasesSerializer.Length--;
      PlayerPrefs.SetString(GP_PURCHASES_KEY, _gpPurchasesSerializer.ToString());
    }

    /// <summary>
    /// Tries to buy a product.
    /// </summary>
    /// <param name="productName">Product name.</param>
    /// <param name="callback">Method called on purchase callback.</param>
    /// <param name="showPopup">Should a popup be shown?</param>
    public bool Buy(string productName, PurchaseCompleteCallback callback, bool showPopup = true)
    {
      // The popup is fetched once and cached, and only when a popup is requested.
      if (showPopup && _popup == null)
      {
        _popup = PopupView.GetPopup<IapPopup>();
      }

      // Checked in this order: pending purchase, then initialization, then product lookup.
      if (_purchasingProductName != null)
      {
        return HandleImmediatePurchaseError(productName, "A purchase is already pending.", callback, showPopup);
      }
      else if (!_isInitialized)
      {
        return HandleImmediatePurchaseError(productName, string.Format("Cannot buy'{0}': store is not initialized", productName), callback, showPopup);
      }
      else if (_products.ContainsKey(productName))
      {
        if (showPopup)
        {
          _isShowingPopup = true;
          PopupView.ShowPopup<IapPopup>();
        }

        _purchaseCompleteCallback = callback;
        _purchasingProductName = productName;

        // Returns true once the purchase has started; the outcome arrives later through the plugin
        // callbacks.
        _iap.purchase(productName);

        return true;
      }
      else
      {
        return HandleImmediatePurchaseError(productName, string.Format("Cannot buy'{0}': product was not found", productName), callback, showPopup);
      }
    }

    public void RestorePurchases(PurchaseCompleteCallback restoredPurchasesHandler, 
      PurchaseRestoredCallback restoreCompleteCallback = null, bool showPopup = true)
    {
      if (showPopup && _popup == null)
      {
        _popup = PopupView.GetPopup<IapPopup>();
      }

      // Cleared before the checks below, so a rejected restore also drops names collected by one
      // still running.
      if (Application.platform == RuntimePlatform.Android)
        _restoredGpPurchases.Clear();

      if (!_isInitialized)
      {
        Debug.LogError("RestorePurchases FAIL. Not initialized.");

        if (restoreCompleteCallback != null)
          restoreCompleteCallback(false, "RestorePurchases FAIL. Not initialized.");

        // Relies on _popup having been fetched above when showPopup is true.
        if (showPopup)
        {
          _popup.ShowErrorPopup();
        }

        return;
      }
      else if (_purchaseRestoredCallback != null || _currentRestoredPurchaseHandler != null)
      {
        Debug.LogError("A restore is already pending.");

        if (restoreCompleteCallback != null)
          restoreCompleteCallback(false, "A restore is already pending.");

        return;
      }

      _purchaseRestoredCallback = restoreCompleteCallback;
      _currentRestoredPurchaseHandler = restoredPurchasesHandler;

      if (showPopup)
      {
        _isShowingPopup = true;
        PopupView.ShowPopup<IapPopup>();
      }

      _iap.restore();
    }

    /// <summary>
    /// On Android this is a membership test on the live owned set, or on the saved set before one
    /// exists. Elsewhere it refreshes the stored expiry from the receipt file, then compares it
    /// with now: a stored 1000 is valid at 999 and not at 1000.
    /// </summary>
    public bool IsSubscriptionValid(string id)
    {
      if (Application.platform == RuntimePlatform.Android)
      {
        if (_gpPurchases == null)
        {
          if (_savedGpPurchases != null)
            return _savedGpPurchases.Contains(id);
          
          return false;
        }

        return _gpPurchases.Contains(id);
      }
      else
      {
        var receiptPath = ReceiptLocator.GetReceiptPath();

        if (System.IO.File.Exists(receiptPath))
        {
          var data = System.IO.File.ReadAllBytes(receiptPath);
          CheckSubscriptionAndGetTransactionId(id, data);
        }
        else
        {
          Debug.LogWarning("The receipt was not found (fresh install?)");
        }

        // If a subscription was never set or ended, exp date will be zero.
        int exp = PlayerPrefs.GetInt(SUBSCRIPTION_KEY_PREFIX + id, 0);

        if (exp == 0)
            return false;

        int now = ToEpoch(DateTime.UtcNow);

        return now < exp;
      }
    }

    /// <summary>
    /// On a miss, product is a default-constructed Product and false is returned.
    /// </summary>
    public bool TryGetProduct(string productName, out Product product)
    {
      if (_products == null)
      {
        product = new Product();
        return false;
      }
      else if (_products.ContainsKey(productName))
      {
        product = _products[productName];
        return true;
      }

      product = new Product();
      return false;
    }

    /// <summary>
    /// Does nothing before initialization; the results arrive in OnProductsLoaded or
    /// OnProductsLoadFailed.
    /// </summary>
    public void LoadProducts()
    {
      if (!_isInitialized) return;      

      if (_iap != null)
      {
        _iap.getProducts();
      }
    }

    #region In-thread callback relay for Android.

    /// <summary>
    /// Pairs one queued plugin argument with the handler to run on the main thread.
    /// </summary>
    struct Callback<T>
    {
      public T arg;
      public Action<T> function;
    }

    struct Callback<T0, T1>
    {
      public T0 arg0;
      public T1 arg1;
      public Action<T0, T1> function;
    }

    /// <summary>
    /// The Sdkbox SDK freezes the UI thread while performing some calls.
    /// The freezes are abnormally long on certain devices, like LG TVs.
    /// Using a thread to make the IAP calls to resolve the issue,
    /// using callbacks to bring back the main thread to Unity.
    /// </summary>
    void InitThreadedCallbacksRelay()
    {
      // One queue per callback signature; the lock guards all of them together with the flag and
      // the stored init result.
      _callbacksLock = new System.Object();
      _productsLoadedCallbacks = new List<Callback<Product[]>>();
      _stringCallbacks = new List<Callback<string>>();
      _productCallbacks = new List<Callback<Product>>();
      _productStringCallbacks = new List<Callback<Product, string>>();
      _boolStringCallbacks = new List<Callback<bool, string>>();

      // Hook all callbacks.
      var callbacks = _iap.callbacks;

      // The init result is kept in one field rather than queued, so only the latest unprocessed
      // result survives.
      callbacks.onInitialized.AddListener(OnStoreInitThreaded);
      callbacks.onProductRequestSuccess.AddListener((arg) =>
        AddCallback(_productsLoadedCallbacks, arg, OnProductsLoaded));
      callbacks.onProductRequestFailure.AddListener((arg) =>
        AddCallback(_stringCallbacks, arg, OnProductsLoadFailed));
      callbacks.onSuccess.AddListener((arg) =>
        AddCallback(_productCallbacks, arg, OnProductSuccess));
      callbacks.onFailure.AddListener((arg0, arg1) =>
        AddCallback(_productStringCallbacks, arg0, arg1, OnProductFailed));
      callbacks.onCanceled.AddListener((arg) =>
        AddCallback(_productCallbacks, arg, OnProductCanceled));
      callbacks.onRestored.AddListener((arg) =>
        AddCallback(_productCallbacks, arg, OnRestored));
      callbacks.onRestoreComplete.AddListener((arg0, arg1) =>
        AddCallback(_boolStringCallbacks, arg0, arg1, OnRestoreComplete));

      // Polls every half second of real time.
      StartCoroutine(CheckCallbacks(0.5f));
    }

    void OnStoreInitThreaded(bool result)
    {
      lock (_callbacksLock)
      {
        _storeInitResult = result;

        _callbacksFlag = true;
      }
    }

    void AddCallback<T>(List<Callback<T>> list, T arg, Action<T> function)
    {
      lock (_callbacksLock)
      {
        Callback<T> callback;

        callback.arg = arg;
        callback.function = function;

        list.Add(callback);

        _callbacksFlag = true;
      }
    }

    void AddCallback<T0, T1>(List<Callback<T0, T1>> list, 
      T0 arg0, T1 arg1, Action<T0, T1> function)
    {
      lock (_callbacksLock)
      {
        Callback<T0, T1> callback;

        callback.arg0 = arg0;
        callback.arg1 = arg1;
        callback.function = function;

        list.Add(callback);

        _callbacksFlag = true;
      }
    }

    void ProcessCallbacks<T>(List<Callback<T>> callbacks)
    {
      for (int i = 0; i < callbacks.Count; i++)
      {
        var cb = callbacks[i];

        cb.function(cb.arg);
      }

      callbacks.Clear();
    }

    void ProcessCallbacks<T0, T1>(List<Callback<T0, T1>> callbacks)
    {
      for (int i = 0; i < callbacks.Count; i++)
      {
        var cb = callbacks[i];

        cb.function(cb.arg0, cb.arg1);
      }

      callbacks.Clear();
    }

    /// <summary>
    /// Runs while the GameObject is active in the hierarchy and ends once it is not. Each pass
    /// skips work unless the flag is set, and tries the lock for at most 16 ms, retrying on the
    /// next pass if that fails. Handlers run while the lock is held, so plugin threads wait in
    /// AddCallback until the batch finishes. Init runs first, then the queues in a fixed order.
    /// Success, cancel and restored events share one queue in arrival order, and restore
    /// completions run after the restored products of the same batch.
    /// </summary>
    IEnumerator CheckCallbacks(float checkInterval = 0)
    {
      int millis = 16;

      while (gameObject.activeInHierarchy)
      {
        if (_callbacksFlag && System.Threading.Monitor.TryEnter(_callbacksLock, millis))
        {
          try
          {
            if (_storeInitResult.HasValue)
            {
              // _isInitialized is changed to true when store is initialized.
              OnStoreInit(_storeInitResult.Value);

              // Set to null, when isInit = false (if restored later) it can call
              // it again.
              _storeInitResult = null;
            }

            ProcessCallbacks(_productsLoadedCallbacks);
            ProcessCallbacks(_stringCallbacks);
            ProcessCallbacks(_productCallbacks);
            ProcessCallbacks(_productStringCallbacks);
            ProcessCallbacks(_boolStringCallbacks);
          }
          finally
          {
            // Cleared in finally so a throwing handler does not leave the flag set; events added
            // after the lock is released set it again.
            _callbacksFlag = false;
            System.Threading.Monitor.Exit(_callbacksLock);
          }
        }

        yield return new WaitForSecondsRealtime(checkInterval);
      }
    }

    List<Callback<Product[]>> _productsLoadedCallbacks;
    List<Callback<string>> _stringCallbacks;
    List<Callback<Product>> _productCallbacks;
    List<Callback<Product, string>> _productStringCallbacks;
    List<Callback<bool, string>> _boolStringCallbacks;

    System.Object _callbacksLock;
    /// <summary>
    /// Volatile so the coroutine's unlocked read sees writes made on the plugin's threads.
    /// </summary>
    volatile bool _callbacksFlag;
    bool? _storeInitResult;

    /// <summary>
    /// NotChecking becomes Checking in OnProductFailed and Found in OnRestored, and
    /// OnRestoreComplete always resets it to NotChecking.
    /// </summary>
    enum SubPurchaseCheckState { NotChecking, Checking, Found }
    #endregion
  }

  [System.Serializable]
  public struct ProductDesc
  {
    public string id;
    public BuyType[] buyTypes;
    public IapType type;
    public int amountVideo;
    public int amountCurrency;
    public string fakePrice;
    public SkinData skin;
    public Sprite spriteItemNotSkin;
    public bool isBuyableMultipleTime;

    /// <summary>
    /// Compares every field except amountVideo, and compares buyTypes element by element, so both
    /// arrays must be non-null.
    /// </summary>
    public override bool Equals(object obj)
    {
      if (!(obj is ProductDesc)) return false;

      var p = (ProductDesc)obj;

      if (p.id != id
        || p.type != type
        || p.amountCurrency != amountCurrency
        || p.fakePrice != fakePrice
        || p.skin != skin
        || p.spriteItemNotSkin != spriteItemNotSkin
        || p.isBuyableMultipleTime != isBuyableMultipleTime)
        return false;

      if (p.buyTypes.Length != buyTypes.Length)
        return false;

      for (int i = 0; i < buyTypes.Length; i++)
        if (p.buyTypes[i] != buyTypes[i])
          return false;

      return true;
    }
  }
}
