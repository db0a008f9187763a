// Stand-in for UnityEngine.Purchasing (Unity IAP). Billing is not rebuilt: InitiatePurchase answers
// OnPurchaseFailed (unpaid), unless a test has called UnityPurchasing.TestPayNextPurchase; a paid
// purchase gets a Google Play receipt that the store keeps for the device (the save folder).
// Initialize answers OnInitialized with the products added and the device's receipts (none unless
// a test paid); with no network (Application.internetReachability) it does not answer, as Unity
// IAP waits for the network.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Subscription }
    public enum PurchaseProcessingResult { Complete }
    public enum InitializationFailureReason { }
    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> mProducts = new List<Product>();

        /// <summary>
        /// The modules are ignored here, and Initialize always answers through this file's own
        /// Store; Unity IAP picks its store from the module it is given.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            mProducts.Add(new Product { definition = new ProductDefinition { id = id, storeSpecificId = id, type = type } });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
        public ProductType type { get; internal set; }
    }

    public class ProductMetadata
    {
        /// <summary>
        /// These are always empty strings here; Unity IAP fills them with the title, description
        /// and price that the store returns at initialization.
        /// </summary>
        public string localizedTitle { get; } = "";
        public string localizedDescription { get; } = "";
        public string localizedPriceString { get; } = "";
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; } = new ProductMetadata();
        /// <summary>
        /// This is always true here; Unity IAP sets it from the store's answer at initialization.
        /// </summary>
        public bool availableToPurchase => true;
        public string receipt { get; internal set; }
        public bool hasReceipt => !string.IsNullOrEmpty(receipt);
        public string transactionID { get; internal set; }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; internal set; }
    }

    public static class UnityPurchasing
    {
        private static bool sPayNext;
        // Receipts by device (persistentDataPath), then by product id.
        private static readonly Dictionary<string, Dictionary<string, string>> sReceipts = new Dictionary<string, Dictionary<string, string>>();

        /// <summary>TEST-ONLY switch: the NEXT InitiatePurchase answers ProcessPurchase with a receipt
        /// instead of OnPurchaseFailed. Only tests call it; never src/ or the player.</summary>
        public static void TestPayNextPurchase() { sPayNext = true; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (Application.internetReachability == NetworkReachability.NotReachable)
                return;
            if (!sReceipts.TryGetValue(Application.persistentDataPath, out Dictionary<string, string> owned))
                sReceipts[Application.persistentDataPath] = owned = new Dictionary<string, string>();
            foreach (Product p in builder.mProducts)
                p.receipt = owned.GetValueOrDefault(p.definition.id);
            Store store = new Store { mListener = listener, mOwned = owned, products = new ProductCollection { all = builder.mProducts.ToArray() } };
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal IStoreListener mListener;
            internal Dictionary<string, string> mOwned;
            public ProductCollection products { get; internal set; }

            public void InitiatePurchase(Product product)
            {
                if (!sPayNext)
                {
                    mListener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                sPayNext = false;
                product.transactionID = Guid.NewGuid().ToString("N");
                string json = "{\"orderId\":\"" + product.transactionID + "\",\"productId\":\"" + product.definition.id + "\",\"purchaseState\":0}";
                string payload = "{\"json\":" + JsonSerializer.Serialize(json) + "}";
                product.receipt = mOwned[product.definition.id] = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"" + product.transactionID
                    + "\",\"Payload\":" + JsonSerializer.Serialize(payload) + "}";
                mListener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
            }

            public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

            /// <summary>No store account here: nothing is restored.</summary>
            public void RestoreTransactions(Action<bool> callback) { callback(false); }
        }
    }
}
