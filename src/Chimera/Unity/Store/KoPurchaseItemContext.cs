/*
 * Holds per-item interaction and purchase counters and timestamps, serialized with Json.NET. The
 * parameterless constructor is a compile error to call and exists for the serializer and
 * Activator; code in this assembly builds instances with an item ID.
 */
using System;
using Chimera.Newtonsoft.Json;

namespace Chimera.Unity.Store
{
    public sealed class KoPurchaseItemContext
    {
        /// <summary>
        /// JsonProperty lets the serializer fill the ID despite its private setter.
        /// </summary>
        [JsonProperty]
        public string purchaseItemID { get; private set; }
        public int timesInteracted;
        public int timesPurchased;
        public DateTime lastTimeInteracted;
        public DateTime lastTimePurchased;

#pragma warning disable RECS0154
        [Obsolete("Reserved for JSON.net and Activator only", true)]
        public KoPurchaseItemContext()
        {
        }
#pragma warning restore RECS0154

        internal KoPurchaseItemContext(string purchaseItemID)
        {
            this.purchaseItemID = purchaseItemID;
        }
    }
}
