/*
 * Defines the analytics event types on top of DeltaDNA's GameEvent. Each subclass passes its
 * AnalyticsEventNames value to BaseAnalyticsEvent. Its constructor first adds the common
 * parameters: client version, Facebook id, play time, time-zone offset, title id, and fixed payer,
 * server version and skill values. The subclass constructor body then adds its own parameters.
 * AddParam turns enum keys into their names. ToDictionary pulls the "eventParams" entry out of
 * GameEvent's dictionary so AnalyticsManager can send the parameters alone. The subclasses are
 * grouped into session, hub, purchase, inventory, matchmaking, match and store events.
 */
using DeltaDNA;
using PlayFab;
using System.Collections.Generic;
using UnityEngine;

namespace Analytics.Schemas
{
    public abstract class BaseAnalyticsEvent : GameEvent
    {
        /// <summary>
        /// Filled on first use from the offset in effect at that moment. The formatted string is
        /// never empty, so it is not recomputed, and a time-zone change while the game runs is not
        /// picked up.
        /// </summary>
        private static string _timeZoneOffsetCache;
        private static string _timeZoneOffset
        {
            get
            {
                if (string.IsNullOrEmpty(_timeZoneOffsetCache))
                {
                    var tzOffset = System.DateTimeOffset.Now.Offset;
                    var tzOffsetStr = tzOffset.ToString();
                    // TimeSpan.ToString gives "hh:mm:ss" with a leading "-" when negative. A +5:30
                    // offset gives "05:30:00", which splits to "05" and "30" and becomes "+0530".
                    // A -8:00 offset gives "-08:00:00", which becomes "-0800". A zero offset
                    // becomes "+0000", since TotalHours >= 0 adds the plus sign.
                    var unsigned = tzOffsetStr.Split(':');
                    _timeZoneOffsetCache = string.Format("{0}{1}{2}", (tzOffset.TotalHours >= 0 ? "+" : string.Empty), unsigned[0], unsigned[1]);
                }

                return _timeZoneOffsetCache;
            }
        }

        /// <summary>
        /// The enum name becomes the event name, e.g. AnalyticsEventNames.loggedIn is sent as
        /// "loggedIn". This body runs before any subclass constructor body, so the common
        /// parameters are always added first.
        /// </summary>
        public BaseAnalyticsEvent(AnalyticsEventNames eventName) : base(eventName.ToString()) 
        {
            AddParam(AnalyticsParameters.clientVersion, Snails.GameManager.PhotonNetworkGameVersion.ToString());
            // Read when the event is built, so every event depends on UserManager.CurrentUser
            // being set at that moment.
            AddParam(AnalyticsParameters.facebook_id, UserManager.CurrentUser.FacebookId);
            AddParam(AnalyticsParameters.payer, false);
            AddParam(AnalyticsParameters.serverVersion, "1");
            // Reported as 0 until the tracker has a value.
            AddParam(AnalyticsParameters.time_played_minutes, TotalTimePlayedTracker.TotalTimePlayed != null ? TotalTimePlayedTracker.TotalTimePlayed.Value : 0);
            AddParam(AnalyticsParameters.timezoneOffset, _timeZoneOffset);
            AddParam(AnalyticsParameters.title_id, PlayFabSettings.TitleId);
            AddParam(AnalyticsParameters.user_skill, 0);
        }

        /// <summary>
        /// Returns this so calls can be chained. The key is passed on by its enum name, e.g.
        /// AnalyticsParameters.hub_time becomes "hub_time".
        /// </summary>
        protected BaseAnalyticsEvent AddParam(AnalyticsParameters name, object value) { base.AddParam(name.ToString(), value); return this; }

        public Dictionary<string, object> ToDictionary()
        {
            // The as cast yields null rather than throwing when the "eventParams" entry is not a
            // Dictionary<string, object>.
            return AsDictionary()["eventParams"] as Dictionary<string, object>;
        }
    }

    public class GameEndedEvent : BaseAnalyticsEvent
    {
        /// <summary>
        /// Recorded by AnalyticsManager.DeInit, after the logout event.
        /// </summary>
        public GameEndedEvent() : base(AnalyticsEventNames.gameEnded) { }
    }

    public class LoggedInEvent : BaseAnalyticsEvent
    {
        /// <summary>
        /// Recorded by AnalyticsManager.SetProfileId once the user id is stored.
        /// </summary>
        public LoggedInEvent() : base(AnalyticsEventNames.loggedIn) { }
    }

    public class LoggedOutEvent : BaseAnalyticsEvent
    {
        public LoggedOutEvent() : base(AnalyticsEventNames.loggedOut) { }
    }


    #region Location Time

    public class EnteredHUBEvent : BaseAnalyticsEvent
    {
        /// <summary>
        /// Carries only the common parameters. AnalyticsNotifyHUBPresenseUpdated records it when it
        /// wakes.
        /// </summary>
        public EnteredHUBEvent() : base(AnalyticsEventNames.enteredHUB) { }
    }

    public class ExitedHUBEvent : BaseAnalyticsEvent
    {
        /// <summary>
        /// Sent as the member name through ToString, so renaming a member changes the reported
        /// value.
        /// </summary>
        public enum HubExitReason { matching, game_end };

        public ExitedHUBEvent(float time, HubExitReason reason) : base(AnalyticsEventNames.exitedHUB)
        {
            // AnalyticsNotifyHUBPresenseUpdated passes seconds measured with
            // Time.realtimeSinceStartup.
            AddParam(AnalyticsParameters.hub_time, time);
            AddParam(AnalyticsParameters.hub_exit_reason, reason.ToString());
        }
    }

    #endregion

    #region IAP

    public class IAPCompleted : BaseAnalyticsEvent
    {
        // https://developers.deltadna.com/api/v2/#!/REST_API/Events_collect
        public IAPCompleted(IAPProfile iapProfile, string transactionId, string transactionReceipt, string transactionReceiptSignature) : base(AnalyticsEventNames.transaction)
        {
            // Records a purchase as a transaction with a fixed type of "PURCHASE", the store's
            // transaction id, the receipt and its signature, and the item id as productID.
            AddParam(AnalyticsParameters.transactionName, iapProfile.Name);
            AddParam(AnalyticsParameters.transactionType, "PURCHASE");
            AddParam(AnalyticsParameters.transactionID, transactionId);
            AddParam(AnalyticsParameters.transactionReceipt, transactionReceipt);
            AddParam(AnalyticsParameters.transactionReceiptSignature, transactionReceiptSignature);
            AddParam(AnalyticsParameters.productID, iapProfile.GameItemId);
            // What the player gets is listed as a virtual currency named after the profile, of
            // type "PREMIUM", in the profile's coin amount.
            AddParam(AnalyticsParameters.productsReceived, new Product().AddVirtualCurrency(iapProfile.Name, "PREMIUM", iapProfile.CoinAmount));
            // What the player pays is listed as FirstCostAmount in the real currency "USD".
            AddParam(AnalyticsParameters.productsSpent, new Product().SetRealCurrency("USD", iapProfile.FirstCostAmount));
        }
    }

    #endregion


    #region Inventory

    public class InventoryOpenedEvent : BaseAnalyticsEvent
    {
        public InventoryOpenedEvent() : base(AnalyticsEventNames.inventoryOpened) { }
    }

    public class InventoryClosedEvent : BaseAnalyticsEvent
    {
        public InventoryClosedEvent(string loadoutOnClose) : base(AnalyticsEventNames.inventoryClosed)
        {
            // Carries the loadout as it stands when the inventory closes.
            AddParam(AnalyticsParameters.newLoadout, loadoutOnClose);
        }
    }

    public class InventorySortedEvent : BaseAnalyticsEvent
    {
        public InventorySortedEvent(Constants.ItemType itemType) : base(AnalyticsEventNames.inventorySorted)
        {
            // The item type is sent as its enum name.
            AddParam(AnalyticsParameters.itemType, itemType.ToString());
        }
    }

    #endregion


    #region Matchmaking

    public class JoinedMatchmakingEvent : BaseAnalyticsEvent
    {
        public JoinedMatchmakingEvent(uint groupSize, bool isPrivate, MatchType matchType) : base(AnalyticsEventNames.joinedMatchmaking)
        {
            // The group size is added as an unsigned count.
            AddParam(AnalyticsParameters.groupSize, groupSize);
            AddParam(AnalyticsParameters.is_private, isPrivate);
            AddParam(AnalyticsParameters.match_type, matchType.ToString());
        }
    }

    public class LeftMatchmakingEvent : BaseAnalyticsEvent
    {
        /// <summary>
        /// Sent as the member name, so user_abandon and match_start are the reported text.
        /// </summary>
        public enum Reason { user_abandon, match_start };

        public LeftMatchmakingEvent(uint groupSize, Reason reason, bool isPrivate, MatchType matchType, float waitTime) : base(AnalyticsEventNames.leftMatchmaking)
        {
            AddParam(AnalyticsParameters.is_private, isPrivate);
            AddParam(AnalyticsParameters.match_type, matchType.ToString());
            // Wait time is passed in by the caller as a float. Its unit is set by the caller.
            AddParam(AnalyticsParameters.wait_time, waitTime);
            AddParam(AnalyticsParameters.left_matching_reason, reason.ToString());
            AddParam(AnalyticsParameters.groupSize, groupSize);
        }
    }

    #endregion


    #region Match

    public class JoinedMatchEvent : BaseAnalyticsEvent
    {
        public JoinedMatchEvent(bool isPrivate, string matchId, MatchType matchType, string mapId, int usersInMatch) : base(AnalyticsEventNames.joinedMatch)
        {
            AddParam(AnalyticsParameters.is_private, isPrivate);
            AddParam(AnalyticsParameters.match_ID, matchId);
            AddParam(AnalyticsParameters.match_type, matchType.ToString());
            AddParam(AnalyticsParameters.mapId, mapId);
            // The user count is supplied directly by the caller here, while MatchPlayedEvent
            // derives it.
            AddParam(AnalyticsParameters.users_in_match, usersInMatch);
        }
    }

    public class MatchPlayedEvent : BaseAnalyticsEvent
    {
        public MatchPlayedEvent(MatchStats matchStats) : base(AnalyticsEventNames.matchPlayed)
        {
            // Copies a MatchStats snapshot field by field into the event parameters.
            AddParam(AnalyticsParameters.battleWon, matchStats.battleWon);
            AddParam(AnalyticsParameters.damageDealt, matchStats.damageDealt);
            AddParam(AnalyticsParameters.deaths, matchStats.deaths);
            AddParam(AnalyticsParameters.is_private, matchStats.isPrivate);
            AddParam(AnalyticsParameters.kills, matchStats.kills);
            AddParam(AnalyticsParameters.mapId, matchStats.map);
            AddParam(AnalyticsParameters.match_end_reason, matchStats.matchEndedReason.ToString());
            AddParam(AnalyticsParameters.match_ID, matchStats.matchId);
            AddParam(AnalyticsParameters.match_time, matchStats.matchTime);
            AddParam(AnalyticsParameters.match_type, matchStats.matchType);
            AddParam(AnalyticsParameters.opp_team_cnt, matchStats.numOpponents);
            AddParam(AnalyticsParameters.shotsTaken, matchStats.shotsTaken);
            AddParam(AnalyticsParameters.team_cnt, matchStats.numAllies);
            // Derived as opponents plus allies, e.g. 5 opponents and 4 allies give 9.
            AddParam(AnalyticsParameters.users_in_match, matchStats.numOpponents + matchStats.numAllies);
            AddParam(AnalyticsParameters.weaponId, matchStats.weaponId);
        }
    }

    public class PlayerKillEvent : BaseAnalyticsEvent
    {
        public PlayerKillEvent(bool isPrivate, string matchId, MatchType matchType, string mapId, string weaponId, Vector3 position) : base(AnalyticsEventNames.playerKill)
        {
            AddParam(AnalyticsParameters.is_private, isPrivate);
            AddParam(AnalyticsParameters.match_ID, matchId);
            AddParam(AnalyticsParameters.match_type, matchType.ToString());
            AddParam(AnalyticsParameters.mapId, mapId);
            AddParam(AnalyticsParameters.weapon_used, weaponId);
            // The position is split into three scalar parameters, one per axis.
            AddParam(AnalyticsParameters.x_pos, position.x);
            AddParam(AnalyticsParameters.y_pos, position.y);
            AddParam(AnalyticsParameters.z_pos, position.z);
        }
    }

    public class PlayerDeathEvent : BaseAnalyticsEvent
    {
        public PlayerDeathEvent(bool isPrivate, bool aiKill, string matchId, MatchType matchType, string mapId, string weaponId, Vector3 position) : base(AnalyticsEventNames.playerDeath)
        {
            AddParam(AnalyticsParameters.is_private, isPrivate);
            // Always reported as false by this constructor, whatever the kill.
            AddParam(AnalyticsParameters.is_suicide, false);
            // True when the kill came from AI, as passed by the caller.
            AddParam(AnalyticsParameters.from_ai, aiKill);
            AddParam(AnalyticsParameters.match_ID, matchId);
            AddParam(AnalyticsParameters.match_type, matchType.ToString());
            AddParam(AnalyticsParameters.mapId, mapId);
            AddParam(AnalyticsParameters.weapon_used, weaponId);
            AddParam(AnalyticsParameters.x_pos, position.x);
            AddParam(AnalyticsParameters.y_pos, position.y);
            AddParam(AnalyticsParameters.z_pos, position.z);
        }
    }

    #endregion

    #region Store
    public class ShopOpenedEvent : BaseAnalyticsEvent
    {
        public ShopOpenedEvent(string shopId) : base(AnalyticsEventNames.shopOpened)
        {
            // Store events carry the shop id. Kit events below carry only the item id.
            AddParam(AnalyticsParameters.shopId, shopId);
        }
    }

    public class ShopClosedEvent : BaseAnalyticsEvent
    {
        public ShopClosedEvent(string shopId) : base(AnalyticsEventNames.shopClosed)
        {
            AddParam(AnalyticsParameters.shopId, shopId);
        }
    }

    public class ShopItemDetailsOpenedEvent : BaseAnalyticsEvent
    {
        public ShopItemDetailsOpenedEvent(string shopId, string itemId) : base(AnalyticsEventNames.shopItemDetailsOpened)
        {
            AddParam(AnalyticsParameters.shopId, shopId);
            AddParam(AnalyticsParameters.itemId, itemId);
        }
    }

    public class ShopItemDetailsClosedEvent : BaseAnalyticsEvent
    {
        public ShopItemDetailsClosedEvent(string shopId, string itemId) : base(AnalyticsEventNames.shopItemDetailsClosed)
        {
            AddParam(AnalyticsParameters.shopId, shopId);
            AddParam(AnalyticsParameters.itemId, itemId);
        }
    }

    public class ShopItemPurchasedEvent : BaseAnalyticsEvent
    {
        public ShopItemPurchasedEvent(string shopId, string itemId) : base(AnalyticsEventNames.shopItemPurchased)
        {
            AddParam(AnalyticsParameters.shopId, shopId);
            AddParam(AnalyticsParameters.itemId, itemId);
        }
    }

    public class ShopKitDetailsOpenedEvent : BaseAnalyticsEvent
    {
        public ShopKitDetailsOpenedEvent(string itemId) : base(AnalyticsEventNames.shopKitDetailsOpened)
        {
            // Kit events have no shop id parameter, unlike the shop item events above.
            AddParam(AnalyticsParameters.itemId, itemId);
        }
    }

    public class ShopKitDetailsClosedEvent : BaseAnalyticsEvent
    {
        public ShopKitDetailsClosedEvent(string itemId) : base(AnalyticsEventNames.shopKitDetailsClosed)
        {
            AddParam(AnalyticsParameters.itemId, itemId);
        }
    }

    public class ShopKitPurchasedEvent : BaseAnalyticsEvent
    {
        public ShopKitPurchasedEvent(string itemId) : base(AnalyticsEventNames.shopKitPurchased)
        {
            AddParam(AnalyticsParameters.itemId, itemId);
        }
    }
    #endregion
}
