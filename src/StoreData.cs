using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Store contents with a per-item cost; Items is copied so later changes to the caller's list do
/// not affect the store.
/// </summary>
public class StoreData
{
    public StoreData(string id, List<BaseProfile> storeItems, string name, string description)
    {
        ID = id;
        Items = new List<BaseProfile>(storeItems);
        Name = name;
        Description = description;
    }

    /// <summary>
    /// Gets the dictionary of resources and values needed to purchase an item
    /// </summary>
    /// <param name="profile">The BaseProfile you are attempting to purchase</param>
    /// <returns>The cost for the provided profile</returns>
    public Dictionary<Enums.CurrencyType, uint> CostOf(BaseProfile profile)
    {
        // Items are matched by GameItemId, not by reference, so an equal-id profile from another
        // source still finds its price.
        BaseProfile inStoreItem = Items.FirstOrDefault(item => item.GameItemId == profile.GameItemId);

        if (inStoreItem == null)
        {
            Debug.LogErrorFormat("{0} is not in store {1}", profile.GameItemId, ID);
            // An item missing from the store reports a cost of one GP after logging an error, so
            // callers always get a price.
            return new Dictionary<Enums.CurrencyType, uint> {{Enums.CurrencyType.GP, 1}};
        }

        return inStoreItem.Cost;
    }

    public readonly string ID;

    public readonly IList<BaseProfile> Items;

    public readonly string Name;

    public readonly string Description;
}
