/*
 * FetchStores starts one independent request per configured store id. Each reply becomes a
 * StoreData, which is cached by id and raised on its own, so replies may arrive in any order.
 * GetStore reads only that cache and returns null until the store's reply has arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// INetworkStoreProxy on PlayFab's stores. Each store item is the catalog profile at the store's
/// price (OverrideCost), in display order; items the catalogue has no profile for are left out.
/// </summary>
public class PlayFabStoreProxy : INetworkStoreProxy
{
    /// <summary>
    /// A later fetch of the same id replaces its cached entry.
    /// </summary>
    private readonly Dictionary<string, StoreData> _stores = new Dictionary<string, StoreData>();

    public event Action<string, StoreData> StoreFetchSucceded;
    public event Action<string> StoreFetchFailed;

    public void FetchStores()
    {
        foreach (string storeId in Constants.ItemShopConstants.ShopIds)
        {
            FetchStore(storeId);
        }
    }

    public void FetchStore(string storeId)
    {
        PlayFabClientAPI.GetStoreItems(new GetStoreItemsRequest { StoreId = storeId }, result =>
        {
            var items = new List<BaseProfile>();
            // Items without a display position sort last; OrderBy is stable, so those items keep
            // the server's order among themselves.
            foreach (StoreItem storeItem in result.Store.OrderBy(item => item.DisplayPosition ?? uint.MaxValue))
            {
                BaseProfile profile = ProfileManager.Instance.GetUnknownProfile(storeItem.ItemId);
                if (profile == null)
                {
                    Debug.LogWarningFormat("Store {0}: no profile for {1}", storeId, storeItem.ItemId);
                    continue;
                }
                // The store's prices replace the profile's cost only when the store lists at least
                // one price; otherwise the catalog price stands.
                if (storeItem.VirtualCurrencyPrices != null && storeItem.VirtualCurrencyPrices.Count > 0)
                {
                    profile.OverrideCost(storeItem.VirtualCurrencyPrices);
                }
                items.Add(profile);
            }
            // Marketing data is optional, so the store's name and description may be null.
            string name = result.MarketingData == null ? null : result.MarketingData.DisplayName;
            string description = result.MarketingData == null ? null : result.MarketingData.Description;
            var store = new StoreData(storeId, items, name, description);
            _stores[storeId] = store;
            StoreFetchSucceded?.Invoke(storeId, store);
        }, error => StoreFetchFailed?.Invoke(error.Error.ToString()));
    }

    public StoreData GetStore(string storeId)
    {
        StoreData store;
        // An id that has not been fetched yet leaves store null, and null is what the method
        // returns.
        _stores.TryGetValue(storeId, out store);
        return store;
    }
}
