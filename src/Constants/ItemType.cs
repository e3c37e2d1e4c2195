namespace Constants
{
    /// <summary>
    /// Item categories; each name is the PlayFab catalog ItemClass (case-sensitive).
    /// </summary>
    public enum ItemType
    {
        weapon,
        helmet,
        face,
        ears,
        eyes,
        bag,
        healthPickup,
        tombstone,
        lootbox,
        shellSkin,
        bundle,
        inAppPurchase
    }

    public enum LootBoxLevel
    {
        Common,
        Rare,
        Epic,
        Legendary
    }

    public enum Emote
    {
        Death,
        Bleh
    }
}
