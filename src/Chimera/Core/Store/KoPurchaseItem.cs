using System.Collections.Generic;

namespace Chimera.Core.Store
{
    public enum KoPurchaseRewardBehaviour
    {
        Unassigned,
        /// <summary>
        /// The rewards are awarded at once.
        /// </summary>
        Immediate,
        /// <summary>
        /// The rewards are claimed one a day (RepeatableRewardByDate).
        /// </summary>
        ClaimOnDate
    }

    /// <summary>
    /// Something the shop sells: its cost, its rewards and its tags (counted per purchase).
    /// </summary>
    public class KoPurchaseItem
    {
        public string ID { get; set; }
        public Cost UnmodifiedCost { get; set; }
        public KoPurchaseRewardBehaviour RewardBehaviour { get; set; }
        public List<KoReward> Rewards { get; set; }
        public List<string> Tags { get; set; }
    }

    /// <summary>
    /// What a purchase starts from: the item, the cost scalar, and where and why it was bought.
    /// </summary>
    public class KoPurchaseInit
    {
        public KoPurchaseItem purchaseItem;
        public double costScalar = 1.0;
        public string purchaseOrigin;
        public string purchaseReason;
    }

    /// <summary>
    /// A purchase's outcome: result code 0 is success (see PurchaseResultConstants).
    /// </summary>
    public struct KoPurchaseResult
    {
        public int resultCode;
        public Cost currencySpent;

        public bool isSuccessful
        {
            get { return resultCode == 0; }
        }
    }

    public static class PurchaseResultConstants
    {
        private static readonly Dictionary<int, string> _names = new Dictionary<int, string>
        {
            { 0, "Success" },
            { 1001, "NotEnoughCurrency" },
            { 1002, "PurchaseInProgress" },
            { 1003, "NullItem" },
            { 1004, "InvalidRewardBehaviour" },
            { 1101, "NoIAPStore" },
            { 1104, "AdvertsUnsupported" },
            { 2001, "IAPStoreNotInitialized" },
            { 2002, "Timeout" }
        };

        public static string GetResultCodeName(int resultCode)
        {
            string name;
            return _names.TryGetValue(resultCode, out name) ? name : resultCode.ToString();
        }
    }
}
