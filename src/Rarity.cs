/// <summary>
/// How rare an item is, from least to most; the catalog names these in each item's Rarity.
/// </summary>
public enum Rarity
{
    Common,
    Rare,
    Epic,
    Legendary
}
