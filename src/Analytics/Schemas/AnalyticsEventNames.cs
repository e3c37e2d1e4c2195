/*
 * Lists the analytics event names in one enum, so each event is spelled in one place and a
 * misspelt name fails to compile.
 */
namespace Analytics.Schemas
{
    /// <summary>
    /// The DeltaDNA event names: each member's name is the name sent.
    /// </summary>
    public enum AnalyticsEventNames
    {
        /// <summary>
        /// No member sets a value, so each is numbered by position from 0; inserting a member
        /// renumbers every later one.
        /// </summary>
        gameEnded,
        loggedIn,
        loggedOut,
        enteredHUB,
        exitedHUB,
        transaction,
        inventoryOpened,
        inventoryClosed,
        inventorySorted,
        joinedMatchmaking,
        leftMatchmaking,
        joinedMatch,
        matchPlayed,
        playerKill,
        playerDeath,
        shopOpened,
        shopClosed,
        shopItemDetailsOpened,
        shopItemDetailsClosed,
        shopItemPurchased,
        shopKitDetailsOpened,
        shopKitDetailsClosed,
        shopKitPurchased
    }
}
