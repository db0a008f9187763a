/*
 * Wraps Unity IAP for three subscription products and tracks whether the player counts as VIP.
 * InitializePurchasing registers the products and starts the store; Unity IAP then answers through
 * OnInitialized or OnInitializeFailed, which report to the stored init callback. OnInitialized
 * also reads the receipt of each owned product to set isVip. BuyProductID stores its callback
 * before starting a purchase, and ProcessPurchase or OnPurchaseFailed later answer through that
 * stored callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using Newtonsoft.Json;

public class IAPManager : Singleton<IAPManager>, IStoreListener
{
    /// <summary>
    /// Static, so the references outlive this instance. Both are set only in OnInitialized, and
    /// together they mark the store as initialized.
    /// </summary>
    private static IStoreController m_StoreController;
    private static IExtensionProvider m_StoreExtensionProvider;

    public static string weeklyGooglePlaySubscription = "colorpixel.weekly";
    public static string monthlyGooglePlaySubscription = "monthly_package_699";
    public static string yearlyGooglePlaySubscription = "yealy_package_699";

    /// <summary>
    /// Maps each product's store-specific id to its raw receipt JSON, or to an empty string when
    /// the product has no receipt.
    /// </summary>
    Dictionary<string, string> m_localReceipt = new Dictionary<string, string>();

    /// <summary>
    /// Set to true by an owned receipt in OnInitialized or by a purchase in ProcessPurchase.
    /// Nothing sets it back to false after Awake.
    /// </summary>
    bool isVip = false;
    public bool ready { get; private set; }

    /// <summary>
    /// Only the latest callbacks are kept, so a second call made before the store answers replaces
    /// the first.
    /// </summary>
    Callback<bool> onInitCallback;
    Callback<bool, string, string> onPurchaseCallback;

    void Awake()
    {
        ready = false;
        isVip = false;
    }

    public void InitializePurchasing(Callback<bool> callback)
    {
        // The callback is stored even when the store is already initialized, but the early return
        // means it is not called in that case.
        onInitCallback = callback;
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(weeklyGooglePlaySubscription, ProductType.Subscription);
        builder.AddProduct(monthlyGooglePlaySubscription, ProductType.Subscription);
        builder.AddProduct(yearlyGooglePlaySubscription, ProductType.Subscription);
        
        // Initialization is asynchronous; the result arrives later through OnInitialized or
        // OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public bool IsVIP()
    {
        return isVip;
    }

    public Product GetProductByID(string productId)
    {
        // Stays null until the store has initialized, or when no product has that id.
        Product product = null;
        if (IsInitialized())
        {
            product = m_StoreController.products.WithID(productId);
        }
        return product;
    }

    public void BuyProductID(string productId, Callback<bool, string, string> purchaseCallback)
    {
        // Stored before any check, so a later ProcessPurchase or OnPurchaseFailed answers this
        // caller. On an early failure the callback is called at once with false.
        this.onPurchaseCallback = purchaseCallback;

        if (IsInitialized())
        {
            var product = m_StoreController.products.WithID(productId);
            // A product that is unknown or not available for purchase fails at once, without
            // starting a store request.
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                m_StoreController.InitiatePurchase(product);
            }
            else
            {
                if (purchaseCallback != null)
                {
                    purchaseCallback(false, productId, "BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        else
        {
            if (purchaseCallback != null)
            {
                purchaseCallback(false, productId, "BuyProductID FAIL. Not initialized.");
            }
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }

    public void RestorePurchases()
    {
        if (!IsInitialized())
        {
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }
        // Restoring is attempted only on macOS and iOS players, through the Apple extension; on
        // other platforms it only logs.
        if (Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Debug.Log("RestorePurchases started ...");

            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Unity IAP delivers restored transactions through ProcessPurchase; this callback only
            // logs the result flag.
            apple.RestoreTransactions((result) => {
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        else
        {
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        m_StoreController = controller;
        m_StoreExtensionProvider = extensions;

        Debug.Log("OnInitialized: PASS, count: " + m_StoreController.products.all.Length);

        foreach (var item in m_StoreController.products.all)
        {
            Debug.Log("OnInitialized Product: " + item.metadata.localizedTitle + ", desc: " + item.metadata.localizedDescription
                      + ", price: " + item.metadata.localizedPriceString
                      + ", has receipt: " + item.hasReceipt);


            if (item.hasReceipt)
            {
                // The receipt is unwrapped in three JSON layers: the outer wrapper, its Payload
                // string, and that payload's json string, which holds the order data.
                GooglePlayReceipt receiptWrapper = JsonConvert.DeserializeObject<GooglePlayReceipt>(item.receipt);
                Debug.Log("GooglePlayReceipt 1: " + receiptWrapper.Store);
                Payload payloadDeserialized = JsonConvert.DeserializeObject<Payload>(receiptWrapper.Payload);
                Debug.Log("GooglePlayReceipt 2: " + payloadDeserialized.json);
                PayloadJson payloadJsonDeserialized = JsonConvert.DeserializeObject<PayloadJson>(payloadDeserialized.json);
                Debug.Log("GooglePlayReceipt 3: " + payloadJsonDeserialized.orderId);
                
                // A purchaseState of 0 on any owned product makes the player VIP.
                if (payloadJsonDeserialized.purchaseState == 0)
                {
                    isVip = true;
                }
                
                Debug.Log("OnInitialized GooglePlayReceipt " + receiptWrapper.Store +", orderId: " + payloadJsonDeserialized.orderId + ", state: " + payloadJsonDeserialized.purchaseState);
                m_localReceipt[item.definition.storeSpecificId] = item.receipt;
            }
            else
            {
                m_localReceipt[item.definition.storeSpecificId] = string.Empty;
            }
        }
        // ready is set only after every product has been examined, just before the success
        // callback.
        ready = true;
        if (onInitCallback != null)
        {
            onInitCallback(true);
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        if (onInitCallback != null)
        {
            onInitCallback(false);
        }
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        Debug.Log("IAP Success: " + args.purchasedProduct.definition.storeSpecificId);
        Debug.Log("IAP Success transactionID: " + args.purchasedProduct.transactionID);
        // isVip is set only when a purchase callback is registered. Every purchase returns
        // Complete, so the store does not deliver it again.
        if (onPurchaseCallback != null)
        {
            isVip = true;
            onPurchaseCallback(true, args.purchasedProduct.definition.id, PurchaseProcessingResult.Complete.ToString());
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;

    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        if (onPurchaseCallback != null)
        {
            // Failure reports the store-specific id, while success reports definition.id.
            onPurchaseCallback(false, product.definition.storeSpecificId, failureReason.ToString());
        }
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// PayloadJson, Payload and GooglePlayReceipt mirror the nested receipt JSON that OnInitialized
    /// deserializes; their field names match the JSON keys.
    /// </summary>
    public class PayloadJson
    {
        public string orderId;
        public string packageName;
        public string productId;
        public long purchaseTime;
        public int purchaseState;

    }

    public class Payload
    {
        public string json;

    }

    public class GooglePlayReceipt
    {
        public string Store;
        public string TransactionID;
        public string Payload;
    }
}
