// Stand-in for the game's modified Prime31 Google Play billing plug-in (GoogleIAB, GoogleIABManager events, GooglePurchase,
// GoogleSkuInfo). It answers unpaid: billing is supported and the inventory lists the asked SKUs with a price, but every
// purchase fails as cancelled by the user, unless a test calls PayNextPurchase first. It never grants anything by itself.
// Its answers come at once, inside the call, as events of GoogleIABManager.
using System;
using System.Collections.Generic;

namespace Prime31
{
    public static class GoogleIAB
    {
        // What the device answers to init; a test may set it false
        public static bool s_device_supports_billing = true;
        // One entry per call, "method(arg,...)"
        public static readonly List<string> s_calls = new List<string>();

        static bool s_billing_supported;
        static bool s_pay_next;
        static int s_purchase_count;
        static readonly List<GooglePurchase> s_owned = new List<GooglePurchase>();

        // Test hook: the next purchaseProduct reports success, as if the user had paid
        public static void PayNextPurchase()
        {
            s_pay_next = true;
        }

        public static void Reset()
        {
            s_device_supports_billing = true;
            s_billing_supported = s_pay_next = false;
            s_owned.Clear();
            s_calls.Clear();
        }

        static void Record(string method, params object[] args)
        {
            s_calls.Add(method + "(" + string.Join(",", args) + ")");
        }

        public static void init(string public_key)
        {
            Record("init", public_key);
            if (s_device_supports_billing)
            {
                GoogleIABManager.OnBillingSupported();
            }
            else
            {
                GoogleIABManager.OnBillingNotSupported("Billing service unavailable on device.");
            }
        }

        public static bool isBillingSupported()
        {
            return s_billing_supported;
        }

        public static void setBillingSupported(bool supported)
        {
            s_billing_supported = supported;
        }

        public static void queryInventory(string[] skus)
        {
            Record("queryInventory", string.Join(" ", skus));
            if (!s_device_supports_billing)
            {
                GoogleIABManager.OnQueryInventoryFailed("Billing service unavailable on device.");
                return;
            }
            List<GoogleSkuInfo> infos = new List<GoogleSkuInfo>();
            foreach (string sku in skus)
            {
                // no real store prices: one plain price for every SKU
                infos.Add(new GoogleSkuInfo(sku, "US$0.99") { priceCurrencyCode = "USD" });
            }
            // The owned list holds only what purchaseProduct paid here and consumeProduct has not
            // yet removed, not the account's purchases from the store.
            GoogleIABManager.OnQueryInventorySucceeded(new List<GooglePurchase>(s_owned), infos);
        }

        public static void purchaseProduct(string sku, string developer_payload, string old_sku)
        {
            Record("purchaseProduct", sku, developer_payload, old_sku);
            if (!s_pay_next)
            {
                GoogleIABManager.OnPurchaseFailed("User canceled.", 1);
                return;
            }
            s_pay_next = false;
            GooglePurchase purchase = new GooglePurchase(new Dictionary<string, object>
            {
                { "productId", sku },
                { "developerPayload", developer_payload },
                { "purchaseToken", "test-token-" + (++s_purchase_count) },
                { "packageName", "com.game.test" }
            });
            s_owned.Add(purchase);
            GoogleIABManager.OnPurchaseSucceeded(purchase);
        }

        public static void consumeProduct(string sku)
        {
            Record("consumeProduct", sku);
            // Only purchases paid here since the last Reset can be consumed; any other SKU fails,
            // since nothing owned on a real account is known.
            GooglePurchase owned = s_owned.Find(p => p.productId == sku);
            if (owned == null)
            {
                GoogleIABManager.OnConsumePurchaseFailed("Item not owned: " + sku);
                return;
            }
            s_owned.Remove(owned);
            GoogleIABManager.OnConsumePurchaseSucceeded(owned);
        }
    }

    public static class GoogleIABManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        /// <summary>
        /// Never raised by this stub, and no signature is ever produced; Prime31 raises it with the
        /// purchase data and signature of a completed purchase.
        /// </summary>
        public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
        public static event Action<GooglePurchase> purchaseSucceededEvent;
        public static event Action<string, int> purchaseFailedEvent;
        public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;

        internal static void OnBillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void OnBillingNotSupported(string error) { billingNotSupportedEvent?.Invoke(error); }
        internal static void OnQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus) { queryInventorySucceededEvent?.Invoke(purchases, skus); }
        internal static void OnQueryInventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
        internal static void OnPurchaseSucceeded(GooglePurchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
        internal static void OnPurchaseFailed(string error, int response) { purchaseFailedEvent?.Invoke(error, response); }
        internal static void OnConsumePurchaseSucceeded(GooglePurchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
        internal static void OnConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
    }

    public class GooglePurchase
    {
        public enum GooglePurchaseState
        {
            Purchased
        }

        public string packageName;
        public string orderId;
        public string productId;
        public string developerPayload;
        public string purchaseToken;
        /// <summary>
        /// The constructor never reads purchaseState, so it stays Purchased; Prime31's
        /// GooglePurchase takes it from the purchase data.
        /// </summary>
        public GooglePurchaseState purchaseState;

        public GooglePurchase(Dictionary<string, object> dict)
        {
            object v;
            packageName = dict.TryGetValue("packageName", out v) ? v as string : null;
            orderId = dict.TryGetValue("orderId", out v) ? v as string : null;
            productId = dict.TryGetValue("productId", out v) ? v as string : null;
            developerPayload = dict.TryGetValue("developerPayload", out v) ? v as string : null;
            purchaseToken = dict.TryGetValue("purchaseToken", out v) ? v as string : null;
        }
    }

    public class GoogleSkuInfo
    {
        public string productId;
        public string price;
        public string priceCurrencyCode;

        public GoogleSkuInfo(string product_id, string price)
        {
            productId = product_id;
            this.price = price;
        }
    }
}
