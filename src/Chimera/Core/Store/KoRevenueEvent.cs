using System;

namespace Chimera.Core.Store
{
    /// <summary>
    /// A real-money store transaction, for analytics: the product, its price and the store's receipt.
    /// </summary>
    public class KoRevenueEvent
    {
        public enum Kind
        {
            Purchase,
            Restore
        }

        public Kind kind;
        public string unmodifiedProductMasterID;
        public string metaISOCurrencyCode;
        public decimal metaLocalizedPrice;
        public string transactionID;
        /// <summary>
        /// The App Store receipt.
        /// </summary>
        public string receiptPayload;
        /// <summary>
        /// The Google Play purchase data and its signature.
        /// </summary>
        public string androidReceiptJson;
        public string androidReceiptSignature;
    }

    /// <summary>
    /// One in-app purchase handed to an IIAPStore: the store calls onInAppPurchaseIDFinalized once the
    /// product is settled, then onInAppPurchaseCompleted with the outcome.
    /// </summary>
    public class KoRevenuePurchaseContext
    {
        public readonly string iapID;
        public readonly string purchaseOrigin;
        public readonly string purchaseReason;

        public Action<KoRevenueEvent> onInAppPurchaseIDFinalized;
        public Action<KoRevenueEvent, KoPurchaseResult> onInAppPurchaseCompleted;

        public KoRevenuePurchaseContext(string iapID, string purchaseOrigin, string purchaseReason)
        {
            this.iapID = iapID;
            this.purchaseOrigin = purchaseOrigin;
            this.purchaseReason = purchaseReason;
        }
    }
}
