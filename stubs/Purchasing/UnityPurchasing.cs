// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that lists the products added, each at a
// plain price, and answers every purchase unpaid (OnPurchaseFailed, UserCancelled). Only a test's own
// call UnityPurchasing.TestPayNextPurchase() makes the next purchase pay: ProcessPurchase then gets the
// product with a Google Play style receipt {"Store","TransactionID","Payload":{"json","signature"}}.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        UserCancelled
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> m_Ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) m_Ids[store] = id;
        }

        internal string First()
        {
            foreach (KeyValuePair<string, string> kv in m_Ids) return kv.Value;
            return null;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_Ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return m_Ids.GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId = storeIDs == null ? null : storeIDs.First();
            products.Add(new ProductDefinition(id, storeId ?? id, type));
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, string storeSpecificId, ProductType type)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
            this.type = type;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
        public decimal localizedPrice { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            metadata = new ProductMetadata
            {
                localizedPrice = 0.99m,
                localizedPriceString = "$0.99",
                isoCurrencyCode = "USD",
                localizedTitle = definition.id,
                localizedDescription = string.Empty
            };
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; private set; }

        internal ProductCollection(Product[] all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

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

    public interface IStoreExtension
    {
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public static class UnityPurchasing
    {
        private static readonly JsonSerializerOptions s_Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static bool s_payNext;
        private static int s_orderCount;

        // Test-only: the next InitiatePurchase pays and reaches ProcessPurchase with a receipt.
        public static void TestPayNextPurchase()
        {
            s_payNext = true;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Product[] products = builder.products.ConvertAll(d => new Product(d)).ToArray();
            Store store = new Store(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener m_Listener;

            public ProductCollection products { get; private set; }

            public Store(IStoreListener listener, ProductCollection products)
            {
                m_Listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(Product product)
            {
                if (!s_payNext)
                {
                    Debug.Log("[Purchasing] " + product.definition.id + " not paid");
                    m_Listener.OnPurchaseFailed(product, PurchaseFailureReason.UserCancelled);
                    return;
                }
                s_payNext = false;
                s_orderCount++;
                string orderId = "TEST.ORDER." + s_orderCount;
                string json = JsonSerializer.Serialize(new Dictionary<string, object>
                {
                    { "orderId", orderId },
                    { "productId", product.definition.storeSpecificId },
                    { "purchaseTime", UnityEngine.Engine.now },
                    { "purchaseState", 0 },
                    { "purchaseToken", "test-token-" + s_orderCount }
                }, s_Json);
                string payload = JsonSerializer.Serialize(new Dictionary<string, string> { { "json", json }, { "signature", "test-signature" } }, s_Json);
                product.transactionID = orderId;
                product.receipt = JsonSerializer.Serialize(new Dictionary<string, string>
                {
                    { "Store", GooglePlay.Name },
                    { "TransactionID", orderId },
                    { "Payload", payload }
                }, s_Json);
                m_Listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            public void RestoreTransactions(Action<bool> callback)
            {
                if (callback != null) callback(true);
            }
        }
    }
}
