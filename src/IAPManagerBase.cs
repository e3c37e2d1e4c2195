using System;

/// <summary>
/// A platform's real-money store: set up, buy a product, and tell how a purchase ended.
/// </summary>
public abstract class IAPManagerBase
{
    public event Action PurchaseSucceeded;
    public event Action PurchaseFailed;

    public abstract void Initialize();

    public abstract void BuyProduct(string productId);

    protected void RaisePurchaseSucceeded()
    {
        PurchaseSucceeded?.Invoke();
    }

    protected void RaisePurchaseFailed()
    {
        PurchaseFailed?.Invoke();
    }
}
