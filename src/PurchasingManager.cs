/*
 * Static front for purchases that hands requests to a network proxy and re-raises outcomes as its
 * own events. Outcomes come from two sources: the proxy's events, and cloud script results for the
 * PurchaseGameItem function, parsed from JSON. Init must run before listeners receive anything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PhotonHashTable = ExitGames.Client.Photon.Hashtable;
using Snails;

/// <summary>
/// Purchasing Manager.
/// Wrapper for purchasing network functionality,
/// this exists as a network prody adaptation layer.
/// </summary>
public static class PurchasingManager {
    private static INetworkPurchasingProxy _purchasingProxy = new PlayFabPurchasingProxy();

    private static event Action<string, Enums.CurrencyType> _purchaseGameItemSucceeded;
    public static event Action<string, Enums.CurrencyType> PurchaseGameItemSucceeded {
        add { _purchaseGameItemSucceeded += value; }
        remove { _purchaseGameItemSucceeded -= value; }
    }

    private static event Action<string> _purchaseGameItemFailed;
    public static event Action<string> PurchaseGameItemFailed {
        add { _purchaseGameItemFailed += value; }
        remove { _purchaseGameItemFailed -= value; }
    }

    public static void Init() {
        // Removing each handler before adding it lets Init be called repeatedly without double
        // subscriptions.
        _purchasingProxy.PurchaseGameItemSucceeded -= HandlePurchaseGameItemSucceeded;
        _purchasingProxy.PurchaseGameItemFailed -= RaisePurchaseGameItemFailed;
        CloudCodeManager.RunCloudScriptSucceeded -= OnCloudCodeScriptSuccess;
        // Failures from any cloud script, not only purchase scripts, are reported to listeners as
        // purchase failures.
        CloudCodeManager.RunCloudScriptFailed -= RaisePurchaseGameItemFailed;

        _purchasingProxy.PurchaseGameItemSucceeded += HandlePurchaseGameItemSucceeded;
        _purchasingProxy.PurchaseGameItemFailed += RaisePurchaseGameItemFailed;
        CloudCodeManager.RunCloudScriptSucceeded += OnCloudCodeScriptSuccess;
        CloudCodeManager.RunCloudScriptFailed += RaisePurchaseGameItemFailed;
    }

    public static void PurchaseGameItem(BaseProfile profile) {
        _purchasingProxy.PurchaseGameItem(profile);
    }

    /// <summary>
    /// Charges the first entry of profile.Cost. With several currencies, which entry counts as
    /// first depends on dictionary enumeration order. An empty Cost throws
    /// InvalidOperationException from First. The uint amount is cast to int, so values above
    /// int.MaxValue become negative in an unchecked context.
    /// </summary>
    public static void PurchaseGameItem(BaseProfile profile, string storeId) {
        Dictionary<Enums.CurrencyType, uint> cost = profile.Cost;
        Enums.CurrencyType currency = cost.Keys.First();
        int amount = (int)cost.Values.First();
        _purchasingProxy.PurchaseGameItem(profile, currency, amount, storeId);
    }

    public static void PurchaseGameItem(string gameItemId, Enums.CurrencyType currency) {
        _purchasingProxy.PurchaseGameItem(gameItemId, currency);
    }

    /// <summary>
    /// Only results from the PurchaseGameItem function are handled, and a cloud-side success is
    /// always reported with GP as the currency.
    /// </summary>
    private static void OnCloudCodeScriptSuccess(Enums.CloudCodeFunctionNames function, string jsonResult) {

        switch (function) {
            case Enums.CloudCodeFunctionNames.PurchaseGameItem:
                PurchaseResult result = JsonUtility.FromJson<PurchaseResult>(jsonResult);
                if (result.success) {
                    HandlePurchaseGameItemSucceeded(result.gameItemId, Enums.CurrencyType.GP);
                }
                else {
                    RaisePurchaseGameItemFailed(result.message);
                }
                break;
            default:
                break;
        }
    }

    private static void HandlePurchaseGameItemSucceeded(string gameItemId, Enums.CurrencyType currrency) {
        if (_purchaseGameItemSucceeded != null) {
            _purchaseGameItemSucceeded(gameItemId, currrency);
        }
    }

    private static void RaisePurchaseGameItemFailed(string error) {
        if (_purchaseGameItemFailed != null) {
            _purchaseGameItemFailed(error);
        }
    }

    /// <summary>
    /// JsonUtility fills public fields by name, so these field names must match the keys in the
    /// script's JSON result.
    /// </summary>
    private struct PurchaseResult {
        // ReSharper disable InconsistentNaming
        public bool success;
        public string message;
        public string gameItemId;

    }
}
