// The platform store behind the Unity IAP stand-in (not Unity IAP API). It sells each product at the real-money
// price (RM, in hundredths of USD) of the PlayFab title's catalog item of that id, and answers every purchase
// unpaid (PaymentDeclined) unless a test's own call set NextPurchaseSucceeds. A paid purchase issues a receipt and
// registers it in PlayFabTitle.IssuedReceipts, so PlayFab's receipt validation accepts that receipt only.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using PlayFab;
using PlayFab.ClientModels;

namespace UnityEngine.Purchasing
{
    public static class StandInStore
    {
        private const string PackageName = "com.standin.game";
        private static int s_lastOrderNumber;

        /// <summary>The next purchase is paid (then this goes back to false); set only by a test's own call.</summary>
        public static bool NextPurchaseSucceeds { get; set; }

        internal static void Initialize(IStoreListener listener, List<ProductDefinition> definitions)
        {
            var controller = new StoreController(listener, definitions.Select(ToProduct).ToList());
            Answer(() =>
            {
                if (controller.products.AnyAvailable)
                {
                    listener.OnInitialized(controller, controller);
                }
                else
                {
                    listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                }
            });
        }

        private static Product ToProduct(ProductDefinition definition)
        {
            CatalogItem item = PlayFabTitle.FindCatalogItem(null, definition.storeSpecificId);
            uint cents = 0;
            bool sold = item != null && item.VirtualCurrencyPrices != null && item.VirtualCurrencyPrices.TryGetValue("RM", out cents);
            return new Product(definition, new ProductMetadata("USD", cents / 100m), sold);
        }

        private static void Purchase(StoreController controller, Product product)
        {
            if (product == null || !product.availableToPurchase)
            {
                controller.Listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!NextPurchaseSucceeds)
            {
                controller.Listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            NextPurchaseSucceeds = false;
            IssueReceipt(controller, product);
            // The PurchaseProcessingResult that ProcessPurchase returns is ignored here, so a
            // purchase left Pending is never delivered again, whereas Unity IAP keeps a Pending
            // purchase and delivers it again at a later initialization until it is confirmed.
            controller.Listener.ProcessPurchase(new PurchaseEventArgs(product));
        }

        /// <summary>
        /// The receipt as the platform's store writes it; what is registered is the part that the game sends to
        /// PlayFab: Google Play's purchase data, the App Store's receipt, or elsewhere the whole receipt.
        /// </summary>
        private static void IssueReceipt(StoreController controller, Product product)
        {
            int order = ++s_lastOrderNumber;
            string productId = product.definition.storeSpecificId;
            string issued;
            if (Application.platform == RuntimePlatform.Android)
            {
                product.transactionID = string.Format("GPA.0000-0000-0000-{0:00000}", order);
                issued = JsonConvert.SerializeObject(new
                {
                    orderId = product.transactionID,
                    packageName = PackageName,
                    productId,
                    purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds(),
                    purchaseState = 0,
                    purchaseToken = Guid.NewGuid().ToString("N")
                });
                string signature = Convert.ToBase64String(Guid.NewGuid().ToByteArray());
                product.receipt = UnifiedReceipt("GooglePlay", product.transactionID,
                    JsonConvert.SerializeObject(new { json = issued, signature }));
            }
            else if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                product.transactionID = (1000000000L + order).ToString(CultureInfo.InvariantCulture);
                issued = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(productId + ":" + product.transactionID + ":" + Guid.NewGuid().ToString("N")));
                controller.AppleReceipts[product] = issued;
                product.receipt = UnifiedReceipt("AppleAppStore", product.transactionID, issued);
            }
            else
            {
                product.transactionID = Guid.NewGuid().ToString();
                product.receipt = UnifiedReceipt("fake", product.transactionID, "ThisIsFakeReceiptData");
                issued = product.receipt;
            }
            PlayFabTitle.IssuedReceipts[issued] = productId;
        }

        private static string UnifiedReceipt(string store, string transactionId, string payload)
        {
            return JsonConvert.SerializeObject(new { Store = store, TransactionID = transactionId, Payload = payload });
        }

        private static void Answer(Action answer)
        {
            StoreRunner.Instance.StartCoroutine(AnswerNextFrame(answer));
        }

        private static IEnumerator AnswerNextFrame(Action answer)
        {
            yield return null;
            answer();
        }

        private sealed class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
        {
            internal readonly IStoreListener Listener;
            internal readonly Dictionary<Product, string> AppleReceipts = new Dictionary<Product, string>();
            private readonly ProductCollection _products;

            internal StoreController(IStoreListener listener, List<Product> products)
            {
                Listener = listener;
                _products = new ProductCollection(products);
            }

            public ProductCollection products
            {
                get { return _products; }
            }

            public void InitiatePurchase(Product product)
            {
                Answer(() => Purchase(this, product));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            /// <summary>
            /// The callback is dropped here, so no purchase is ever reported as deferred, whereas
            /// Unity IAP keeps it and calls it when an App Store purchase waits for approval, as
            /// with Ask to Buy.
            /// </summary>
            public void RegisterPurchaseDeferredListener(Action<Product> callback)
            {
            }

            public string GetTransactionReceiptForProduct(Product product)
            {
                string receipt;
                return AppleReceipts.TryGetValue(product, out receipt) ? receipt : string.Empty;
            }
        }

        /// <summary>The hidden object on which the store's answers wait for the next frame.</summary>
        private sealed class StoreRunner : MonoBehaviour
        {
            private static StoreRunner s_instance;

            internal static StoreRunner Instance
            {
                get
                {
                    if (s_instance == null)
                    {
                        var go = new GameObject("StandInStore");
                        go.hideFlags = HideFlags.HideInHierarchy;
                        DontDestroyOnLoad(go);
                        s_instance = go.AddComponent<StoreRunner>();
                    }
                    return s_instance;
                }
            }
        }
    }
}
