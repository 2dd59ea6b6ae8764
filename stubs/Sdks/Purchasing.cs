// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid; nothing is owned, no purchase goes through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        UserCancelled,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable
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

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IPurchasingModule
    {
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance()
        {
            return instance;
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

    public static class MacAppStore
    {
        public const string Name = "MacAppStore";
    }

    /// <summary>A product's id in each store, by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        private readonly Dictionary<string, string> idsByStore = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores)
            {
                idsByStore[store] = id;
            }
        }

        internal string IdIn(string store, string fallback)
        {
            return idsByStore.TryGetValue(store, out var id) ? id : fallback;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator()
        {
            return idsByStore.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class ProductDefinition
    {
        public readonly string id;
        public readonly string storeSpecificId;

        internal ProductDefinition(string id, string storeSpecificId)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }
    }

    public class ProductMetadata
    {
        public readonly string localizedPriceString;
        public readonly string isoCurrencyCode;
        public readonly decimal localizedPrice;

        internal ProductMetadata(string localizedPriceString, string isoCurrencyCode, decimal localizedPrice)
        {
            this.localizedPriceString = localizedPriceString;
            this.isoCurrencyCode = isoCurrencyCode;
            this.localizedPrice = localizedPrice;
        }
    }

    /// <summary>A store product; it is owned only while a test has marked it so (UnityPurchasing.SetOwnedForTest).</summary>
    public class Product
    {
        public readonly ProductDefinition definition;
        public readonly ProductMetadata metadata;

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            // The store never answers with a price, so the price is a placeholder.
            metadata = new ProductMetadata("N/A", "", 0m);
        }

        /// <summary>
        /// Always true here; in Unity IAP it is false for a product that the store did not return.
        /// </summary>
        public bool availableToPurchase => true;

        public bool hasReceipt => receipt != null;

        public string receipt => UnityPurchasing.OwnedReceipt(definition.id);

        // No store transaction ever takes place.
        public string transactionID => null;
    }

    public class ProductCollection
    {
        private readonly Product[] products;

        internal ProductCollection(IEnumerable<ProductDefinition> definitions)
        {
            products = definitions.Select(definition => new Product(definition)).ToArray();
        }

        public Product WithID(string id)
        {
            return products.FirstOrDefault(product => product.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public readonly Product purchasedProduct;

        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class ConfigurationBuilder
    {
        private readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public IReadOnlyList<ProductDefinition> products => definitions;

        /// <summary>
        /// The modules are ignored here; in Unity IAP they choose which store implementation is
        /// used.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            // The product type is dropped and only the Google Play id is kept (the plain id when
            // none is given for that store), whatever the platform; Unity IAP uses the id for the
            // store actually in use.
            definitions.Add(new ProductDefinition(id, storeIDs.IdIn(GooglePlay.Name, id)));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static readonly Dictionary<string, string> ownedReceipts = new Dictionary<string, string>();

        /// <summary>Calls listener.OnInitialized on a later frame with the builder's products, none owned.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            Debug.Log("Store: initialising with " + builder.products.Count + " product(s)");
            var store = new Store(listener, builder.products);
            // OnInitializeFailed is never called here, unlike Unity IAP, which calls it when
            // purchasing is unavailable or the store returns no products.
            SdkDispatcher.Later(() => listener.OnInitialized(store, store));
        }

        /// <summary>
        /// For tests only (nothing in the game calls it): marks the product owned with this receipt in every store,
        /// now and later; a null receipt makes it unowned again. The validator still refuses every receipt.
        /// </summary>
        public static void SetOwnedForTest(string productId, string receipt)
        {
            if (receipt == null)
            {
                ownedReceipts.Remove(productId);
            }
            else
            {
                ownedReceipts[productId] = receipt;
            }

            Debug.Log("Store: " + productId + (receipt == null ? " no longer owned" : " marked owned by a test"));
        }

        internal static string OwnedReceipt(string productId)
        {
            return ownedReceipts.TryGetValue(productId, out var receipt) ? receipt : null;
        }

        private sealed class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public Store(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
            {
                this.listener = listener;
                products = new ProductCollection(definitions);
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(Product product)
            {
                Debug.Log("Store: purchase of " + product.definition.storeSpecificId + " unavailable");
                // Every purchase fails a frame later with PurchasingUnavailable; Unity IAP opens
                // the store's purchase flow and calls ProcessPurchase when a purchase succeeds.
                SdkDispatcher.Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default(T);
            }

            /// <summary>Finds nothing to restore: the request succeeds and no ProcessPurchase follows.</summary>
            public void RestoreTransactions(Action<bool> callback)
            {
                Debug.Log("Store: restore found nothing");
                SdkDispatcher.Later(() => callback(true));
            }
        }
    }

    /// <summary>JSON reading as Unity IAP's MiniJson does it, handed on to System.Text.Json.</summary>
    public static class MiniJson
    {
        /// <summary>Objects as Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, integral numbers as long,
        /// other numbers as double; null for text that is not JSON.</summary>
        public static object JsonDecode(string json)
        {
            if (json == null)
            {
                return null;
            }

            try
            {
                using (var document = JsonDocument.Parse(json))
                {
                    return ToObject(document.RootElement);
                }
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static object ToObject(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    return element.EnumerateObject().ToDictionary(property => property.Name, property => ToObject(property.Value));
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(ToObject).ToList();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out var integral) ? integral : (object)element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }
}
