// Stand-in for Unity's in-app purchasing (the billing service): Initialize answers OnInitialized with
// the builder's products priced from this stand-in's own catalogue; a purchase answers unpaid
// (OnPurchaseFailed with PaymentDeclined) and a restore answers true and restores nothing. Only a
// test's own call to ApprovePurchasesForTest lets a purchase through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription,
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown,
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown,
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending,
    }

    public interface IStoreExtension
    {
    }

    public interface IStoreConfiguration
    {
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class AppleAppStore
    {
        public const string Name = "AppleAppStore";
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public class IDs : IEnumerable
    {
        private readonly Dictionary<string, string> storeIds = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (string store in stores) storeIds[store] = id;
        }

        public string For(string store) => storeIds.TryGetValue(store, out string id) ? id : null;

        public IEnumerator GetEnumerator() => storeIds.GetEnumerator();
    }

    public class ProductDefinition
    {
        public string id;
        public string storeSpecificId;
        public ProductType type;
    }

    public class ProductMetadata
    {
        public string localizedPriceString;
        public string isoCurrencyCode;
    }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase;
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder : IGooglePlayConfiguration
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public T Configure<T>() where T : IStoreConfiguration => (T)(IStoreConfiguration)this;

        public void SetPublicKey(string key)
        {
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string store = Application.platform == RuntimePlatform.Android ? GooglePlay.Name : AppleAppStore.Name;
            definitions.Add(new ProductDefinition { id = id, storeSpecificId = storeIDs.For(store) ?? id, type = type });
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // This stand-in's own catalogue: a price for each kind of product.
        private static readonly Dictionary<ProductType, string> prices = new Dictionary<ProductType, string>
        {
            { ProductType.Consumable, "$0.99" }, { ProductType.NonConsumable, "$1.99" }, { ProductType.Subscription, "$2.99" },
        };

        private static bool approvePurchases;

        // For a test's own call only: the purchases that follow go through as paid.
        public static void ApprovePurchasesForTest(bool approve) => approvePurchases = approve;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener);
            foreach (ProductDefinition d in builder.definitions)
            {
                store.products.all.Add(new Product
                {
                    definition = d,
                    metadata = new ProductMetadata { localizedPriceString = prices[d.type], isoCurrencyCode = "USD" },
                    availableToPurchase = true,
                });
            }
            // This stub calls OnInitialized before Initialize returns; Unity's Initialize answers
            // later, once the store has replied.
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public Store(IStoreListener listener)
            {
                this.listener = listener;
            }

            public ProductCollection products { get; } = new ProductCollection();

            public void InitiatePurchase(Product product)
            {
                // The result of ProcessPurchase is ignored here; in Unity a Pending result keeps
                // the transaction open until it is confirmed.
                if (approvePurchases) listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                else listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }

            public T GetExtension<T>() where T : IStoreExtension => (T)(IStoreExtension)this;

            public void RestoreTransactions(Action<bool> callback)
            {
                Console.WriteLine("[store] restore: nothing to restore");
                callback(true);
            }
        }
    }
}
