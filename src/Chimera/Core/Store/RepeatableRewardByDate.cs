using System;
using System.Collections.Generic;

namespace Chimera.Core.Store
{
    /// <summary>
    /// A reward the player claims again and again until it runs out.
    /// </summary>
    public interface IRepeatableReward
    {
        string id { get; }
        int usesRemaining { get; }
        bool isExpired { get; }
        bool IsClaimableNow();
        IEnumerable<KoReward> Claim();
    }

    /// <summary>
    /// A purchase item's rewards given one a day, in order: the first on any day, each next one on a
    /// later calendar day.
    /// </summary>
    public class RepeatableRewardByDate : IRepeatableReward
    {
        private readonly List<KoReward> _rewards;
        private int _claimed;
        private DateTime? _lastClaimDate;

        public RepeatableRewardByDate(KoPurchaseItem item)
        {
            id = item.ID;
            _rewards = item.Rewards ?? new List<KoReward>();
        }

        public string id { get; private set; }

        public int usesRemaining
        {
            get { return _rewards.Count - _claimed; }
        }

        public bool isExpired
        {
            get { return usesRemaining <= 0; }
        }

        public bool IsClaimableNow()
        {
            return !isExpired && (_lastClaimDate == null || _lastClaimDate.Value < DateTime.Now.Date);
        }

        /// <summary>
        /// Today's reward, or nothing when it is not claimable now.
        /// </summary>
        public IEnumerable<KoReward> Claim()
        {
            if (!IsClaimableNow())
            {
                return new KoReward[0];
            }
            _lastClaimDate = DateTime.Now.Date;
            return new[] { _rewards[_claimed++] };
        }
    }

    /// <summary>
    /// Passes the repeatable rewards that are (or, with false, are not) claimable now.
    /// </summary>
    public class KoRepeatableRewardClaimableRestriction : KoInventoryRestriction
    {
        private readonly bool _claimable;

        public KoRepeatableRewardClaimableRestriction(bool claimable)
        {
            _claimable = claimable;
        }

        public override bool Allows(object item)
        {
            var reward = item as IRepeatableReward;
            return reward != null && reward.IsClaimableNow() == _claimable;
        }
    }
}
