using System;
using System.Linq;

/// <summary>
/// INetworkPurchasingProxy on the title's cloud script PurchaseGameItem, which debits the wallet
/// and grants the item on the server. Its result comes back through CloudCodeManager, where
/// PurchasingManager reads it.
/// </summary>
public class PlayFabPurchasingProxy : INetworkPurchasingProxy
{
    public event Action<string, Enums.CurrencyType> PurchaseGameItemSucceeded;
    public event Action<string> PurchaseGameItemFailed;

    /// <summary>
    /// Pays the first price, the one shown. An item in a fetched store is bought from that store,
    /// whose price is the one its profile carries.
    /// </summary>
    public void PurchaseGameItem(BaseProfile profile)
    {
        StoreData store = Constants.ItemShopConstants.ShopIds.Select(StoreManager.GetStore)
            .FirstOrDefault(s => s != null && s.Items.Any(item => item.GameItemId == profile.GameItemId));
        PurchaseGameItem(profile, profile.FirstCostType, profile.FirstCostAmount, store == null ? null : store.ID);
    }

    /// <summary>
    /// The server refuses the purchase when the amount is not the item's price (the store's price
    /// when a store is named).
    /// </summary>
    public void PurchaseGameItem(BaseProfile profile, Enums.CurrencyType currency, int amount, string storeId)
    {
        CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.PurchaseGameItem,
            new { gameItemId = profile.GameItemId, currency = currency.ToString(), price = amount, storeId });
    }

    /// <summary>
    /// Pays the item's catalog price in that currency.
    /// </summary>
    public void PurchaseGameItem(string gameItemId, Enums.CurrencyType currency)
    {
        CloudCodeManager.RunCloudScript(Enums.CloudCodeFunctionNames.PurchaseGameItem,
            new { gameItemId, currency = currency.ToString() });
    }
}
