using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The user's wallet (ST, GP, GM, PT), filled from each inventory fetch. CurrencyChanged is raised
/// for each balance the fetch changed, and for all of them on the first fetch after a login.
/// </summary>
public static class CurrencyManager
{
    private const string CurrencyImagePath = "CurrencyIcons/{0}";

    private static readonly Enums.CurrencyType[] WalletCurrencies =
    {
        Enums.CurrencyType.ST, Enums.CurrencyType.GP, Enums.CurrencyType.GM, Enums.CurrencyType.PT
    };

    private static readonly Dictionary<Enums.CurrencyType, int> _balances = new Dictionary<Enums.CurrencyType, int>();

    public static bool IsFullyLoaded { get; private set; }

    public static event Action<Enums.CurrencyType, int> CurrencyChanged;

    public static void Init()
    {
        IsFullyLoaded = false;
        LoginManager.UserLoginSucceeded -= OnUserLoginSucceeded;
        UserInventoryManager.VirtualCurrencyFetched -= OnVirtualCurrencyFetched;

        LoginManager.UserLoginSucceeded += OnUserLoginSucceeded;
        UserInventoryManager.VirtualCurrencyFetched += OnVirtualCurrencyFetched;
    }

    /// <summary>
    /// 0 for a currency the wallet does not hold, such as real money.
    /// </summary>
    public static int GetCurrencyByType(Enums.CurrencyType type)
    {
        int balance;
        return _balances.TryGetValue(type, out balance) ? balance : 0;
    }

    public static bool CanAfford(Enums.CurrencyType type, int amount)
    {
        return GetCurrencyByType(type) >= amount;
    }

    /// <summary>
    /// Checks the profile's first price, the one shown and charged; an item without a price cannot
    /// be bought.
    /// </summary>
    public static bool CanAfford(BaseProfile profile)
    {
        return profile.Cost.Count > 0 && CanAfford(profile.FirstCostType, profile.FirstCostAmount);
    }

    public static Sprite GetCurrencyImage(Enums.CurrencyType type)
    {
        return Resources.Load<Sprite>(string.Format(CurrencyImagePath, type));
    }

    private static void OnUserLoginSucceeded(string playFabId)
    {
        IsFullyLoaded = false;
        _balances.Clear();
    }

    private static void OnVirtualCurrencyFetched(Dictionary<string, int> virtualCurrency)
    {
        var changed = new List<Enums.CurrencyType>();
        foreach (Enums.CurrencyType type in WalletCurrencies)
        {
            int balance;
            virtualCurrency.TryGetValue(type.ToString(), out balance);
            if (!IsFullyLoaded || GetCurrencyByType(type) != balance)
            {
                _balances[type] = balance;
                changed.Add(type);
            }
        }
        IsFullyLoaded = true;

        foreach (Enums.CurrencyType type in changed)
        {
            CurrencyChanged?.Invoke(type, _balances[type]);
        }
    }
}
