// Stand-in for Unity IAP (UnityEngine.Purchasing): the store as the game's Purchaser uses it.
// It is a billing stand-in and answers UNPAID: UnityPurchasing.Initialize reports OnInitialized
// with the added products, and InitiatePurchase on its controller reports
// OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined). Only a test's own call to
// TestStore.AllowPurchases(true) makes a purchase succeed (see TestStore.cs).
// Every answer to the listener is delivered on the NEXT frame, as the real store answers
// asynchronously: a hidden object "IAPUtil" (kept across scene loads) holds the queued answers and
// delivers them from its Update once a later frame has begun.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Purchasing.Extension;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }

    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product, string payload);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IGooglePlayConfiguration : IStoreConfiguration
    {
        void SetPublicKey(string key);
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        internal ProductType type;
    }

    public class Product
    {
        internal Product(ProductDefinition definition, bool available) { this.definition = definition; availableToPurchase = available; }
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        /// <summary>Null until a purchase of it has been processed; then TestStore.Receipt.</summary>
        public string receipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly List<Product> list;
        internal ProductCollection(List<Product> list) { this.list = list; }
        /// <summary>The product with that id or store-specific id; null when there is none.</summary>
        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id || p.definition.storeSpecificId == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        private static StandardPurchasingModule instance;
        private StandardPurchasingModule() { }
        public static StandardPurchasingModule Instance() { return instance ?? (instance = new StandardPurchasingModule()); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        private readonly StoreConfiguration configuration = new StoreConfiguration();

        private ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public T Configure<T>() where T : IStoreConfiguration { return (T)(object)configuration; }

        /// <summary>Adds a product; adding an id again is ignored.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (!products.Any(p => p.id == id)) products.Add(new ProductDefinition(id, type));
            return this;
        }

        private class StoreConfiguration : IGooglePlayConfiguration
        {
            internal string publicKey;
            public void SetPublicKey(string key) { publicKey = key; }
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Answers on the next frame: OnInitialized with every added product available.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null) throw new ArgumentNullException("listener");
            List<ProductDefinition> definitions = builder.products.ToList();
            StoreAnswers.Queue(() =>
            {
                TestStoreController controller = new TestStoreController(listener, definitions);
                listener.OnInitialized(controller, controller);
            });
        }
    }

    /// <summary>The store's controller: it declines every payment unless a test has allowed purchases.</summary>
    internal class TestStoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;
        private readonly List<Product> list;

        internal TestStoreController(IStoreListener listener, List<ProductDefinition> definitions)
        {
            this.listener = listener;
            list = definitions.Select(d => new Product(d, true)).ToList();
            products = new ProductCollection(list);
        }

        public ProductCollection products { get; private set; }

        /// <summary>
        /// Next frame: OnPurchaseFailed(ProductUnavailable) for a product not of this store,
        /// OnPurchaseFailed(PaymentDeclined) when purchases are not allowed; otherwise the product
        /// gets TestStore.Receipt and ProcessPurchase is called. A Pending answer keeps the purchase
        /// pending until ConfirmPendingPurchase.
        /// </summary>
        public void InitiatePurchase(Product product, string payload)
        {
            StoreAnswers.Queue(() =>
            {
                if (product == null || !list.Contains(product))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!TestStore.purchasesAllowed)
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                // Pending from the start, so a confirmation made inside ProcessPurchase counts.
                product.receipt = TestStore.Receipt;
                TestStore.pending.Add(product.definition.id);
                PurchaseProcessingResult result = listener.ProcessPurchase(new PurchaseEventArgs(product));
                if (result == PurchaseProcessingResult.Complete && TestStore.pending.Remove(product.definition.id))
                    TestStore.completed.Add(product.definition.id);
            });
        }

        public void ConfirmPendingPurchase(Product product)
        {
            if (product == null) return;
            if (TestStore.pending.Remove(product.definition.id)) TestStore.completed.Add(product.definition.id);
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        /// <summary>There is never anything to restore: answers true next frame and redelivers nothing.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null) StoreAnswers.Queue(() => callback(true));
        }
    }

    /// <summary>Holds the store's answers until the next frame.</summary>
    internal class StoreAnswers : MonoBehaviour
    {
        private static StoreAnswers instance;
        private readonly List<KeyValuePair<int, Action>> queue = new List<KeyValuePair<int, Action>>();

        internal static void Queue(Action answer)
        {
            if (instance == null)
            {
                GameObject go = new GameObject("IAPUtil");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<StoreAnswers>();
            }
            instance.queue.Add(new KeyValuePair<int, Action>(Time.frameCount, answer));
        }

        private void Update()
        {
            List<KeyValuePair<int, Action>> due = queue.Where(e => e.Key < Time.frameCount).ToList();
            foreach (KeyValuePair<int, Action> e in due)
            {
                queue.Remove(e);
                e.Value();
            }
        }
    }
}
