using System;
using System.Collections.Generic;

namespace Chimera.Core.LiveOps
{
    /// <summary>
    /// A server's amends to the player: rewards with a localizable title and description, and mail
    /// options (payload) for the letter that brings it.
    /// </summary>
    public class KoCompensation
    {
        public uint guid;
        public DateTime sentTime;
        public string titleID;
        public string descriptionID;
        public IList<KoReward> rewards;
        public IDictionary<string, object> payload;
    }

    /// <summary>
    /// An offer to try another game (the target), optionally with rewards for it.
    /// </summary>
    public struct KoCrossPromotion
    {
        public uint guid;
        public string target;
        public DateTime? expiration;
        public List<KoReward> rewards;
    }
}
