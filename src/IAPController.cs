using System;

/// <summary>
/// Front for the real-money store: Init builds the MobileIAPManager, which sets up the store once
/// the profiles are loaded, and its purchase results are handed on.
/// </summary>
public static class IAPController
{
    private static IAPManagerBase _iapManager;

    public static event Action PurchaseSucceeded;
    public static event Action PurchaseFailed;

    public static void Init()
    {
        if (_iapManager != null)
        {
            return;
        }
        _iapManager = new MobileIAPManager();
        _iapManager.PurchaseSucceeded += () => PurchaseSucceeded?.Invoke();
        _iapManager.PurchaseFailed += () => PurchaseFailed?.Invoke();
        _iapManager.Initialize();
    }

    public static void BuyProduct(string productId)
    {
        _iapManager.BuyProduct(productId);
    }
}
