using System.Collections.Generic;
using System.Linq;

namespace Chimera.Core.Store
{
    /// <summary>
    /// What a purchase item costs: nothing, amounts of currencies, a real-money product or an advert.
    /// </summary>
    public class Cost
    {
        public enum Kind
        {
            Free,
            Currency,
            InAppPurchase,
            Advert
        }

        public Kind kind;
        /// <summary>
        /// The store's product ID when the kind is InAppPurchase.
        /// </summary>
        public string iapID;

        public Dictionary<HashedString, double> Currencies { get; set; } = new Dictionary<HashedString, double>();

        /// <summary>
        /// The same cost with every currency amount scaled.
        /// </summary>
        public static Cost operator *(Cost cost, double scalar)
        {
            return new Cost
            {
                kind = cost.kind,
                iapID = cost.iapID,
                Currencies = cost.Currencies.ToDictionary(pair => pair.Key, pair => pair.Value * scalar)
            };
        }
    }
}
