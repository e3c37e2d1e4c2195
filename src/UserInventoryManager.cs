using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;

/// <summary>
/// The logged-in user's items, fetched from PlayFab after each login and each purchase. Copies of
/// the same item are kept together, one list per item. The same call brings the wallet, which is
/// handed on through VirtualCurrencyFetched before FetchInventorySucceeded is raised.
/// </summary>
public static class UserInventoryManager
{
    private static List<List<InventoryItem>> _inventory = new List<List<InventoryItem>>();

    public static bool IsFullyLoaded { get; private set; }

    public static List<List<InventoryItem>> Inventory
    {
        get { return _inventory; }
    }

    public static event Action FetchInventorySucceeded;
    public static event Action FetchInventoryFailed;
    /// <summary>
    /// The balance of each virtual currency code, from the latest fetch.
    /// </summary>
    public static event Action<Dictionary<string, int>> VirtualCurrencyFetched;

    public static void Init()
    {
        IsFullyLoaded = false;
        LoginManager.UserLoginSucceeded -= OnUserLoginSucceeded;
        PurchasingManager.PurchaseGameItemSucceeded -= OnPurchaseGameItemSucceeded;

        LoginManager.UserLoginSucceeded += OnUserLoginSucceeded;
        PurchasingManager.PurchaseGameItemSucceeded += OnPurchaseGameItemSucceeded;
    }

    public static void FetchUserInventory()
    {
        PlayFabClientAPI.GetUserInventory(new GetUserInventoryRequest(), OnFetchInventorySucceeded, error =>
        {
            UnityEngine.Debug.LogError("Inventory fetch failed: " + error.ErrorMessage);
            FetchInventoryFailed?.Invoke();
        });
    }

    public static bool HasGameItem(string gameItemId)
    {
        return _inventory.Any(items => items[0].GameItemId == gameItemId);
    }

    public static bool HasGameItem(BaseProfile profile)
    {
        return HasGameItem(profile.GameItemId);
    }

    private static void OnUserLoginSucceeded(string playFabId)
    {
        IsFullyLoaded = false;
        _inventory = new List<List<InventoryItem>>();
        FetchUserInventory();
    }

    private static void OnPurchaseGameItemSucceeded(string gameItemId, Enums.CurrencyType currency)
    {
        FetchUserInventory();
    }

    private static void OnFetchInventorySucceeded(GetUserInventoryResult result)
    {
        VirtualCurrencyFetched?.Invoke(result.VirtualCurrency);

        _inventory = result.Inventory
            .Select(item => new InventoryItem(item))
            .GroupBy(item => item.GameItemId)
            .Select(items => items.ToList())
            .ToList();
        IsFullyLoaded = true;
        FetchInventorySucceeded?.Invoke();
    }
}
