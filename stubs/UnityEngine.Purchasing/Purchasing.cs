// Stand-in for Unity IAP (UnityEngine.Purchasing): not a store. A billing stand-in that initialises with
// the game's product catalog (IAPProductCatalog.json next to the game's code) and answers on the next
// frame, as a store answers. Every purchase answers unpaid (PaymentDeclined); only a test's own call,
// StoreStandIn.PayNextPurchase(), makes the next one pay, with a receipt that no validation accepts by
// itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable = 0, NonConsumable = 1, Subscription = 2 }
    public enum FakeStoreUIMode { Default = 0, StandardUser = 1, DeveloperUser = 2 }
    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable, AppNotKnown }
    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, SignatureInvalid, UserCancelled,
        PaymentDeclined, DuplicateTransaction, Unknown
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }

        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedDescription { get; internal set; }
        public string localizedPriceString { get; internal set; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get { return true; } }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }
        public string receipt { get; internal set; }
        public string transactionID { get; internal set; }

        internal Product(ProductCatalogItem item)
        {
            definition = new ProductDefinition(item.id, item.type);
            metadata = new ProductMetadata { localizedTitle = item.title, localizedDescription = item.description, localizedPriceString = item.price };
        }
    }

    public class ProductCollection
    {
        internal readonly List<Product> all = new List<Product>();

        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    /// <summary>One product of the catalog: "id", "type" and the store texts, as the catalog file lists them.</summary>
    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
        public string title;
        public string description;
        public string price;
    }

    public class ProductCatalog
    {
        public List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public ICollection<ProductCatalogItem> allProducts { get { return products; } }

        /// <summary>Reads IAPProductCatalog.json ({"products":[{"id":...}]}) that ships with the game's code.</summary>
        public static ProductCatalog LoadDefaultCatalog()
        {
            var path = Path.Combine(AppContext.BaseDirectory, "IAPProductCatalog.json");
            return File.Exists(path) ? JsonConvert.DeserializeObject<ProductCatalog>(File.ReadAllText(path)) : new ProductCatalog();
        }
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public static ConfigurationBuilder Instance(IPurchasingModule first) { return new ConfigurationBuilder(); }
    }

    public static class IAPConfigurationHelper
    {
        public static void PopulateConfigurationBuilder(ref ConfigurationBuilder builder, ProductCatalog catalog)
        {
            builder.products.AddRange(catalog.allProducts);
        }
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
        void InitiatePurchase(string productId);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreExtension { }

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
        /// <summary>Answers on the next frame: initialised with the builder's products, or failed when there are none.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            StoreStandIn.Answer(() =>
            {
                if (builder.products.Count == 0)
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                    return;
                }
                var store = new StoreStandIn(listener);
                store.products.all.AddRange(builder.products.Select(p => new Product(p)));
                listener.OnInitialized(store, store);
            });
        }
    }

    /// <summary>The store: a purchase is declined unless a test paid it; a paid purchase stays pending until confirmed.</summary>
    public class StoreStandIn : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private static readonly List<Action> pending = new List<Action>();
        private static int paidPurchases;
        private static Updater updater;

        private readonly IStoreListener listener;
        private readonly List<Product> unconfirmed = new List<Product>();

        public ProductCollection products { get; private set; }

        internal StoreStandIn(IStoreListener listener)
        {
            this.listener = listener;
            products = new ProductCollection();
        }

        /// <summary>A test's call: the next purchase is paid (with a receipt that still has to be validated).</summary>
        public static void PayNextPurchase() { paidPurchases++; }

        /// <summary>Forgets paid purchases and unanswered calls, as a new run of the game.</summary>
        public static void Reset() { paidPurchases = 0; pending.Clear(); }

        public void InitiatePurchase(string productId)
        {
            var product = products.WithID(productId);
            Answer(() =>
            {
                if (product == null) return;
                if (paidPurchases == 0)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                paidPurchases--;
                product.transactionID = Guid.NewGuid().ToString("N");
                product.receipt = Receipt(product);
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending)
                    unconfirmed.Add(product);
            });
        }

        public void ConfirmPendingPurchase(Product product) { unconfirmed.Remove(product); }

        public T GetExtension<T>() where T : IStoreExtension { return this is T ? (T)(object)this : default(T); }

        /// <summary>Nothing was bought on this machine, so there is nothing to restore.</summary>
        public void RestoreTransactions(Action<bool> callback) { Answer(() => callback(true)); }

        /// <summary>A unified receipt as the store writes it, with an unsigned payload.</summary>
        private static string Receipt(Product product)
        {
            var order = JsonConvert.SerializeObject(new Dictionary<string, object>
            {
                { "orderId", product.transactionID }, { "productId", product.definition.id },
                { "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseToken", product.transactionID }
            });
            var payload = JsonConvert.SerializeObject(new Dictionary<string, string> { { "json", order }, { "signature", "" } });
            return JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "Store", "GooglePlay" }, { "TransactionID", product.transactionID }, { "Payload", payload }
            });
        }

        internal static void Answer(Action answer)
        {
            if (updater == null)
            {
                var go = new GameObject("StoreStandIn");
                Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<Updater>();
            }
            pending.Add(answer);
        }

        /// <summary>Calls each answer on the next frame.</summary>
        internal class Updater : MonoBehaviour
        {
            private void Update()
            {
                var now = pending.ToArray();
                pending.Clear();
                foreach (var a in now) a();
            }
        }
    }
}

namespace UnityEngine.Purchasing.MiniJSON { internal class Marker { } }
