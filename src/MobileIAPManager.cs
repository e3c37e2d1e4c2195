/*
 * Connects the game's purchase flow to Unity IAP on mobile. Once profiles are loaded, it registers
 * every IAP profile id as a consumable product, starts purchases, and has receipts validated
 * before reporting success. Unity Purchasing calls back through the IStoreListener methods, and
 * results reach the rest of the game through the base class's RaisePurchaseSucceeded and
 * RaisePurchaseFailed. The store controller is static, so once it is set, later initialization
 * calls on any instance return early. The nested classes parse the Android receipt, whose Payload
 * field is itself JSON that in turn wraps another JSON string.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class MobileIAPManager : IAPManagerBase, IStoreListener
{
    /// <summary>
    /// Shared across instances and null until OnInitialized runs, which is what IsInitialized
    /// tests.
    /// </summary>
    private static IStoreController _storeController; //The Unity Purchasing system
    private IAppleExtensions _appleExtensions;

    public MobileIAPManager()
    {
    }

    private bool IsInitialized()
    {
        return _storeController != null;
    }

    /// <summary>
    /// Waits for profiles when they are not loaded yet, since the product ids come from them.
    /// </summary>
    public override void Initialize()
    {
        if (ProfileManager.Instance.HasPopulated)
        {
            InitializeIAPs();
        }
        else
        {
            ProfileManager.Instance.LoadProfilesCompleted += InitializeIAPs;
        }
    }

    private void InitializeIAPs()
    {
        // Unsubscribes first so the handler runs once, whether it was called directly or from the
        // load event.
        ProfileManager.Instance.LoadProfilesCompleted -= InitializeIAPs;

        if (IsInitialized())
        {
            return;
        }

        //Create Configuration builder
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        //Add Products to builder

        Dictionary<string, IAPProfile> iapProfiles = ProfileManager.Instance.IAPProfiles;
        foreach (string id in iapProfiles.Keys)
        {
            Debug.Log("[IAPManager] Adding ProductID - " + id);
            builder.AddProduct(id, UnityEngine.Purchasing.ProductType.Consumable);
        }

        // Asynchronous: the result arrives in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("[IAPManager] IAP Manager Initialized");

        _storeController = controller;

        // Apple extensions are fetched only on iPhone. ProcessPurchase's iOS branch reads the
        // receipt through them.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            _appleExtensions = extensions.GetExtension<IAppleExtensions>();
            _appleExtensions.RegisterPurchaseDeferredListener(OnDeferred);
        }
    }

    public void OnInitializeFailed(UnityEngine.Purchasing.InitializationFailureReason error)
    {
        Debug.LogError("[IAPManager] IAP Initialize Failed - FailureReason:" + error);
    }

    /// <summary>
    /// Reports failure immediately when the store is not ready or the product is unknown or
    /// unavailable. Otherwise the outcome arrives later in ProcessPurchase or OnPurchaseFailed.
    /// </summary>
    public override void BuyProduct(string productId)
    {
        if (IsInitialized())
        {
            Product prod = _storeController.products.WithID(productId);
            if (prod != null && prod.availableToPurchase)
            {
                Debug.Log("[IAPManager] Purchasing product: " + prod.definition.id);
                _storeController.InitiatePurchase(prod);
            }
            else
            {
                Debug.Log("[IAPManager] BuyProduct: FAIL. Not purchasing product, either is not found or is not available for purchase");
                RaisePurchaseFailed();
            }
        }
        else
        {
            Debug.Log("[IAPManager] BuyProduct FAIL. Not initialized.");
            RaisePurchaseFailed();
        }
    }

    /// <summary>
    /// Every path returns Complete, so the store treats the transaction as finished as soon as this
    /// returns. The validation result is reported afterwards through the validator's callbacks.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (IsInitialized() == false)
        {
            Debug.LogWarning("[IAPManager] Attempted to process purchase but is not initialized");
            RaisePurchaseFailed();
            return PurchaseProcessingResult.Complete;
        }

        if (args.purchasedProduct == null)
        {
            Debug.LogWarning("[IAPManager] Attempted to process purchase with unknown product. Ignoring");
            RaisePurchaseFailed();
            return PurchaseProcessingResult.Complete;
        }

        if (string.IsNullOrEmpty(args.purchasedProduct.receipt))
        {
            Debug.LogWarning("[IAPManager] Attempted to process purchase with no receipt: ignoring");
            RaisePurchaseFailed();
            return PurchaseProcessingResult.Complete;
        }

        Debug.Log("[IAPManager] Processing transaction: " + args.purchasedProduct.transactionID);

        //Analytics
        string currencyCode = args.purchasedProduct.metadata.isoCurrencyCode;
        // Price in hundredths of the local currency, e.g. 4.99 becomes 499. decimal.ToInt32
        // truncates toward zero, so 4.995 also gives 499.
        int price = decimal.ToInt32(args.purchasedProduct.metadata.localizedPrice * 100);
        string transactionId = args.purchasedProduct.transactionID;
        // The lambda below captures these variables, so it sees the receipt and signature assigned
        // in the platform branches.
        string receipt = string.Empty;
        string signature = string.Empty;

        Action validateSuccess = () =>
        {
            RaisePurchaseSucceeded();

            IAPProfile profile = ProfileManager.Instance.GetIAPProfile(args.purchasedProduct.definition.id);

            Analytics.AnalyticsManager.RecordEvent(new Analytics.Schemas.IAPCompleted(profile,
                                                                          transactionId,
                                                                          receipt,
                                                                          signature));
        };

        //Android set up
        if (Application.platform == RuntimePlatform.Android)
        {
            // The raw receipt is parsed to get the signature and the inner purchase JSON, which
            // are passed to the validator together with the currency and price.
            receipt = args.purchasedProduct.receipt;
            GooglePurchase purchase = GooglePurchase.FromJson(receipt);
            signature = purchase.PayloadData.signature;
            PlayFabIAPValidator.ValidateGPPurchase(currencyCode, price, purchase.PayloadData.json, signature, validateSuccess, RaisePurchaseFailed);
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            // Uses the receipt from the Apple extensions rather than the receipt on the purchase
            // arguments.
            receipt = _appleExtensions.GetTransactionReceiptForProduct(args.purchasedProduct);
            PlayFabIAPValidator.ValidateIOSPurchase(currencyCode, price, receipt, validateSuccess, RaisePurchaseFailed);
        }

        // On platforms other than Android and iPhone neither branch runs, so neither success nor
        // failure is raised here.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.LogErrorFormat("[IAPManager] Purchase Failed. Product: {0}, Reason: {1}", product.definition.storeSpecificId, failureReason);
        RaisePurchaseFailed();
    }

    private void OnDeferred(Product item)
    {
        Debug.Log("[IAPManager] Purchase deferred: " + item.definition.id);
    }

    /// <summary>
    /// Field names mirror the keys of the purchase JSON. JsonUtility maps fields by exact,
    /// case-sensitive name.
    /// </summary>
    public class JsonData
	{
		// JSON Fields, ! Case-sensitive
		public string orderId;
		public string packageName;
		public string productId;
		public long purchaseTime;
		public int purchaseState;
		public string purchaseToken;
	} 

	public class PayloadData
	{
		public JsonData JsonData;
		// JSON Fields, ! Case-sensitive
		public string signature;
		public string json;

		/// <summary>
		/// Two-stage parse: the outer object holds signature and a json string, and that string is
		/// parsed again into JsonData.
		/// </summary>
		public static PayloadData FromJson(string json)
		{
			var payload = JsonUtility.FromJson<PayloadData>(json);
			payload.JsonData = JsonUtility.FromJson<JsonData>(payload.json);
			return payload;
		}
	}

	public class GooglePurchase
	{
		public PayloadData PayloadData;

		// JSON Fields, ! Case-sensitive
		public string Store;
		public string TransactionID;
		public string Payload;


		/// <summary>
		/// Parse chain for an Android receipt: receipt, then GooglePurchase, then PayloadData from
		/// the Payload string, then JsonData.
		/// </summary>
		public static GooglePurchase FromJson(string json)
		{
			var purchase = JsonUtility.FromJson<GooglePurchase>(json);
			purchase.PayloadData = PayloadData.FromJson(purchase.Payload);
			return purchase;
		}
	}
}
