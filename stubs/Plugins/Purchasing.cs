// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing plug-in: a store that answers unpaid.
// UnityPurchasing.Initialize answers OnInitialized at the next frame with the products added to the builder
// (available, no receipt, a placeholder price); InitiatePurchase answers OnPurchaseFailed at the next frame.
// Only a test's own call, StandInStore.CompletePurchaseForTest, completes a purchase (ProcessPurchase runs).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PaymentDeclined }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public static class AppleAppStore { public const string Name = "AppleAppStore"; }

    public static class GooglePlay { public const string Name = "GooglePlay"; }

    /// <summary>Store-specific ids of one product: { id, store names... }.</summary>
    public class IDs : IEnumerable
    {
        internal readonly Dictionary<string, string> idOfStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) idOfStore[store] = id;
        }

        public IEnumerator GetEnumerator() { return idOfStore.GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        public static ConfigurationBuilder Instance(IPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            RuntimePlatform platform = Application.platform;
            string store = platform == RuntimePlatform.IPhonePlayer || platform == RuntimePlatform.OSXPlayer ? AppleAppStore.Name : GooglePlay.Name;
            string storeId;
            if (storeIDs == null || !storeIDs.idOfStore.TryGetValue(store, out storeId)) storeId = id;
            // Every product gets the fixed price "$0.99" in USD, is available and has no receipt
            // in this stub; Unity IAP takes these from the store.
            products.Add(new Product
            {
                definition = new ProductDefinition { id = id, storeSpecificId = storeId },
                metadata = new ProductMetadata { localizedPriceString = "$0.99", isoCurrencyCode = "USD" },
                availableToPurchase = true,
            });
            return this;
        }
    }

    public class ProductDefinition
    {
        public string id { get; internal set; }
        public string storeSpecificId { get; internal set; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; internal set; }
        public string isoCurrencyCode { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; internal set; }
        public ProductMetadata metadata { get; internal set; }
        public bool availableToPurchase { get; internal set; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> all;

        internal ProductCollection(List<Product> all) { this.all = all; }

        public Product WithID(string id) { return all.Find(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

        public Product purchasedProduct { get; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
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

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StandInStore store = new StandInStore(listener, new ProductCollection(builder.products));
            StandInStore.current = store;
            // This stub always answers OnInitialized and never OnInitializeFailed, whereas Unity
            // IAP can fail to initialize.
            EngineLoop.NextFrame(() => listener.OnInitialized(store, store));
        }
    }

    /// <summary>The store behind UnityPurchasing: its controller and its extensions.</summary>
    public class StandInStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal static StandInStore current;
        private readonly IStoreListener listener;

        internal StandInStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            // Every purchase ends in OnPurchaseFailed with PaymentDeclined at the next frame;
            // Unity IAP goes through the store's payment and can call ProcessPurchase instead.
            EngineLoop.NextFrame(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }

        public T GetExtension<T>() where T : IStoreExtension { return this is T t ? t : default(T); }

        // Nothing was ever bought here, so there is nothing to restore.
        public void RestoreTransactions(Action<bool> callback) { EngineLoop.NextFrame(() => callback?.Invoke(true)); }

        /// <summary>For tests only, never called by the program: completes a purchase of the product, so the
        /// listener's ProcessPurchase runs now. False before UnityPurchasing.Initialize or for an unknown product.</summary>
        public static bool CompletePurchaseForTest(string productId)
        {
            Product product = current?.products.WithID(productId);
            if (product == null) return false;
            current.listener.ProcessPurchase(new PurchaseEventArgs(product));
            return true;
        }
    }
}
