// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service. Its products and prices come
// from catalog.json beside it; it answers unpaid, unless a test's own call sets UnityPurchasing.Paid.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum InitializationFailureReason { NoProductsAvailable }

    public enum PurchaseFailureReason { PaymentDeclined }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal List<string> ids = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

        public void AddProduct(string id, ProductType type) => ids.Add(id);
    }

    public class ProductDefinition { public string storeSpecificId; }

    public class ProductMetadata { public string localizedPriceString; }

    public class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool availableToPurchase;
        public string receipt;
    }

    public class ProductCollection
    {
        public Product[] all;
        public Product WithID(string id) => all.FirstOrDefault(product => product.definition.storeSpecificId == id);
    }

    public class PurchaseEventArgs { public Product purchasedProduct; }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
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
        public static bool Paid;
        // The Google Play receipts (json and signature) that the store issued.
        internal static Dictionary<string, string> Receipts = new Dictionary<string, string>();

        // The store answers on the next frame, as the real one answers later.
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            EngineLoop.Later(() =>
            {
                Dictionary<string, CatalogItem> catalog = StubData.Read().Catalog;
                Product[] products = builder.ids.Select(id => new Product
                {
                    definition = new ProductDefinition { storeSpecificId = id },
                    availableToPurchase = catalog.ContainsKey(id),
                    metadata = new ProductMetadata { localizedPriceString = catalog.TryGetValue(id, out CatalogItem item) ? item.Price : "" }
                }).ToArray();
                if (products.Any(product => product.availableToPurchase))
                {
                    var store = new Store { listener = listener, products = new ProductCollection { all = products } };
                    listener.OnInitialized(store, store);
                }
                else
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
            });
        }
    }

    class Store : IStoreController, IExtensionProvider, IAppleExtensions
    {
        internal IStoreListener listener;
        public ProductCollection products { get; internal set; }

        /// <summary>
        /// The purchase succeeds or fails before this returns, and availableToPurchase is not
        /// checked; Unity IAP answers later and fails an unavailable product.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            if (!UnityPurchasing.Paid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            string orderId = "GPA." + Guid.NewGuid();
            string json = JsonSerializer.Serialize(new { orderId, productId = product.definition.storeSpecificId, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
            string signature = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
            UnityPurchasing.Receipts[json] = signature;
            product.receipt = JsonSerializer.Serialize(new { Store = "GooglePlay", TransactionID = orderId, Payload = JsonSerializer.Serialize(new { json, signature }) });
            // The listener's result is ignored; in Unity IAP a Pending result keeps the
            // transaction open.
            listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
        }

        public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

        // Nothing was paid, so nothing is restored.
        public void RestoreTransactions(Action<bool> callback) => callback(true);
    }

    public static class MiniJsonExtensions
    {
        public static Dictionary<string, object> HashtableFromJson(string json) =>
            (Dictionary<string, object>)Value(JsonDocument.Parse(json).RootElement);

        static object Value(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object: return element.EnumerateObject().ToDictionary(property => property.Name, property => Value(property.Value));
                case JsonValueKind.Array: return element.EnumerateArray().Select(Value).ToList();
                case JsonValueKind.String: return element.GetString();
                // Every number becomes a double, whereas MiniJson gives a long for numbers without
                // a fraction, so purchaseTime arrives as a double.
                case JsonValueKind.Number: return element.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }
    }

    // catalog.json: the store's products with their prices and display names, and the title data.
    class StubData
    {
        public Dictionary<string, CatalogItem> Catalog { get; set; }
        public Dictionary<string, string> TitleData { get; set; }

        internal static StubData Read() =>
            JsonSerializer.Deserialize<StubData>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.json")));
    }

    class CatalogItem
    {
        public string DisplayName { get; set; }
        public string Price { get; set; }
    }
}
