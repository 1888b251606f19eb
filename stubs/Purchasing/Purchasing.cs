// Stand-in for the Unity IAP billing SDK: initialises, lists products and answers every purchase unpaid unless a test pays the next one, prints one line per call.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    /// <summary>
    /// Only two of Unity IAP's failure reasons are kept here, so their numeric values differ from
    /// the real enum.
    /// </summary>
    public enum PurchaseFailureReason
    {
        PaymentDeclined,
        ProductUnavailable
    }

    public sealed class ProductCollection
    {
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<Product> items)
        {
            foreach (Product item in items)
            {
                byId[item.definition.id] = item;
            }
        }

        public Product WithID(string id)
        {
            if (id == null)
            {
                return null;
            }
            return byId.TryGetValue(id, out Product product) ? product : null;
        }
    }

    public sealed class Product
    {
        public ProductDefinition definition;
        public ProductMetadata metadata;
        public bool hasReceipt;
        public string receipt;
    }

    public sealed class ProductDefinition
    {
        public string id;
    }

    public sealed class ProductMetadata
    {
        public decimal localizedPrice;
        public string isoCurrencyCode;
    }

    public sealed class PurchaseEventArgs
    {
        public Product purchasedProduct;
    }

    internal sealed class StoreController : IStoreController
    {
        private readonly IStoreListener listener;

        internal StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                Console.WriteLine($"[billing] purchase {productId} unavailable");
                listener?.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                return;
            }

            if (UnityPurchasing.TakePaidFlag())
            {
                product.hasReceipt = true;
                product.receipt = UnityPurchasing.BuildReceipt(productId);
                Console.WriteLine($"[billing] purchase {productId} paid");
                // Here this runs before InitiatePurchase returns, and its result is dropped; Unity
                // IAP calls it later, and a Pending result there holds the purchase until
                // ConfirmPendingPurchase.
                listener?.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
                return;
            }

            Console.WriteLine($"[billing] purchase {productId} refused: unpaid");
            listener?.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }

    public static class UnityPurchasing
    {
        private static StoreController controller;
        private static bool payNext;

        public static void Initialize(IStoreListener listener, params string[] productIds)
        {
            string[] ids = productIds ?? Array.Empty<string>();
            Console.WriteLine($"[billing] initialised: {string.Join(", ", ids)}");

            List<Product> items = new List<Product>();
            foreach (string id in ids)
            {
                // Here every product is priced 2.99 EUR and has no receipt, whereas real metadata
                // comes from the store.
                items.Add(new Product
                {
                    definition = new ProductDefinition { id = id },
                    metadata = new ProductMetadata { localizedPrice = 2.99m, isoCurrencyCode = "EUR" },
                    hasReceipt = false,
                    receipt = null
                });
            }

            controller = new StoreController(listener, new ProductCollection(items));
            payNext = false;
            // Here this is called before Initialize returns, whereas Unity IAP reports
            // initialisation asynchronously once the store answers.
            listener?.OnInitialized(controller);
        }

        // Only a test's own call may use this: the game itself never makes a purchase paid.
        public static void PayNextPurchase()
        {
            payNext = true;
        }

        internal static bool TakePaidFlag()
        {
            bool paid = payNext;
            payNext = false;
            return paid;
        }

        internal static string BuildReceipt(string productId)
        {
            string transactionId = Guid.NewGuid().ToString();

            string json = new JsonObject
            {
                ["orderId"] = transactionId,
                ["productId"] = productId,
                ["purchaseState"] = 0
            }.ToJsonString();

            // This is a plain SHA-256 digest of the JSON, not a signature made with Google Play's
            // key.
            string signature = Convert.ToBase64String(SHA256.HashData(Encoding.UTF8.GetBytes(json)));

            string payload = new JsonObject
            {
                ["json"] = json,
                ["signature"] = signature
            }.ToJsonString();

            return new JsonObject
            {
                ["Store"] = "GooglePlay",
                ["TransactionID"] = transactionId,
                ["Payload"] = payload
            }.ToJsonString();
        }
    }
}
