using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

/// <summary>
/// Has PlayFab validate a store receipt; PlayFab grants the bought item when it accepts it.
/// </summary>
public static class PlayFabIAPValidator
{
    /// <summary>
    /// receiptJson and signature are Google Play's purchase data and its signature; the price is in
    /// hundredths.
    /// </summary>
    public static void ValidateGPPurchase(string currencyCode, int price, string receiptJson, string signature, Action onSuccess, Action onFailure)
    {
        var request = new ValidateGooglePlayPurchaseRequest
        {
            CurrencyCode = currencyCode,
            PurchasePrice = (uint)price,
            ReceiptJson = receiptJson,
            Signature = signature
        };
        PlayFabClientAPI.ValidateGooglePlayPurchase(request, result => onSuccess(), error => OnValidationFailed(error, onFailure));
    }

    public static void ValidateIOSPurchase(string currencyCode, int price, string receipt, Action onSuccess, Action onFailure)
    {
        var request = new ValidateIOSReceiptRequest
        {
            CurrencyCode = currencyCode,
            PurchasePrice = price,
            ReceiptData = receipt
        };
        PlayFabClientAPI.ValidateIOSReceipt(request, result => onSuccess(), error => OnValidationFailed(error, onFailure));
    }

    private static void OnValidationFailed(PlayFabError error, Action onFailure)
    {
        Debug.LogErrorFormat("[PlayFabIAPValidator] Receipt refused: {0} {1}", error.Error, error.ErrorMessage);
        onFailure();
    }
}
