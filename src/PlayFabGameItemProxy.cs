/*
 * Fetches the whole catalog in one request, maps it item by item through ToGameItem, and raises
 * one success event with the full list. Missing optional parts become empty values: custom data
 * becomes "{}", prices and bundled currencies become empty maps, and bundled ids become an empty
 * list. Consumers therefore get no nulls from these fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// NetworkGameItemProxy on PlayFab's catalog: each catalog item becomes a GameItem whose ItemType
/// is the item class, with its prices, bundled currencies and bundled items.
/// </summary>
public class PlayFabGameItemProxy : NetworkGameItemProxy
{
    public override event Action<List<GameItem>> FetchGameItemsSucceeded;
    public override event Action<string> FetchGameItemsFailed;

    public override void FetchAllGameItems()
    {
        PlayFabClientAPI.GetCatalogItems(new GetCatalogItemsRequest(),
            result => FetchGameItemsSucceeded?.Invoke(result.Catalog.Select(ToGameItem).ToList()),
            error => FetchGameItemsFailed?.Invoke(error.Error.ToString()));
    }

    private static GameItem ToGameItem(CatalogItem item)
    {
        return new GameItem
        {
            GameItemId = item.ItemId,
            CatalogName = item.CatalogVersion,
            ItemType = item.ItemClass,
            Title = item.DisplayName,
            Description = item.Description,
            CustomData = string.IsNullOrEmpty(item.CustomData) ? "{}" : item.CustomData,
            Cost = ToCurrencies(item.VirtualCurrencyPrices),
            Attributes = new List<GameItemAttribute>(),
            CurrencyBundle = ToCurrencies(item.Bundle == null ? null : item.Bundle.BundledVirtualCurrencies),
            BundledItemIds = item.Bundle == null || item.Bundle.BundledItems == null
                ? new List<string>() : new List<string>(item.Bundle.BundledItems)
        };
    }

    /// <summary>
    /// Currency codes that name no CurrencyType are left out.
    /// </summary>
    private static Dictionary<Enums.CurrencyType, uint> ToCurrencies(Dictionary<string, uint> amounts)
    {
        var currencies = new Dictionary<Enums.CurrencyType, uint>();
        // A null price or bundle map yields an empty dictionary.
        foreach (KeyValuePair<string, uint> amount in amounts ?? new Dictionary<string, uint>())
        {
            Enums.CurrencyType type;
            // Enum.TryParse also accepts numeric strings such as "7" even when no member has that
            // value, and IsDefined rejects those; a code such as "XX" that names no member fails
            // TryParse and is dropped.
            if (Enum.TryParse(amount.Key, out type) && Enum.IsDefined(typeof(Enums.CurrencyType), type))
            {
                currencies.Add(type, amount.Value);
            }
        }
        return currencies;
    }
}
