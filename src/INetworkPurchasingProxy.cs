using System;

/// <summary>
/// What a network solution provides to PurchasingManager: buying a game item with game currency.
/// </summary>
public interface INetworkPurchasingProxy
{
    event Action<string, Enums.CurrencyType> PurchaseGameItemSucceeded;
    event Action<string> PurchaseGameItemFailed;

    void PurchaseGameItem(BaseProfile profile);
    void PurchaseGameItem(BaseProfile profile, Enums.CurrencyType currency, int amount, string storeId);
    void PurchaseGameItem(string gameItemId, Enums.CurrencyType currency);
}
